/*
 * Holds a colour as hue, saturation and luminosity in doubles and converts it to and from Unity's
 * Color. Hue is stored in sixths of the circle, from 0 to 6, rather than in degrees: ToRGB divides
 * it by 6, and callers pass the angle divided by 60.
 */
using UnityEngine;
using System;

public class HSLColor
{
	public double m_Hue;
	public double m_Saturation;
	public double m_Luminosity;

	public void SetHSL( double H, double S, double L)
	{
		m_Hue = H;
		m_Saturation = S;
		m_Luminosity = L;
	}

	public static HSLColor FromRGB(Color rColor)
	{
		double fRed = rColor.r;
		double fGreen = rColor.g;
		double fBlue = rColor.b;

		double fHue = 0.0f;
		double fSaturation = 0.0f;
		double fLuminance = 0.0f;

		// Formula for conversion from RGB to HSL inside of the HSL color space.  Modified slightly to mimic the RGB to the HSL tool.
		// Complete explanation: http://en.wikipedia.org/wiki/HSL_color_space#Conversion_from_RGB_to_HSL_or_HSV
		double fMin = Math.Min(Math.Min(fRed, fGreen), fBlue);
		double fMax = Math.Max(Math.Max(fRed, fGreen), fBlue);
		double fChroma = fMax - fMin;

		fLuminance = (fMax + fMin) * 0.5f;
		if(fChroma != 0.0f)
		{
			if(fLuminance < 0.5)
				fSaturation = (float)(fChroma / (fMax + fMin)); 
			else
				fSaturation = (float)(fChroma / (2.0f - fMax - fMin));

			if(fRed == fMax)
			{
				// For red-dominant colours this can be negative; for example, (1, 0, 0.5) gives
				// -0.5, and ColorCalc wraps such values back into range.
				fHue = (fGreen - fBlue) / fChroma;
			}
			else if(fGreen == fMax)
			{
				fHue = 2.0f + (fBlue - fRed) / fChroma;
			}
			else if(fBlue == fMax)
			{
				fHue = 4.0f + (fRed - fGreen) / fChroma;
			}
		}

		HSLColor rHSLColor = new HSLColor();
		rHSLColor.SetHSL(fHue, fSaturation, fLuminance);
		
		return rHSLColor;
	}

	public Color ToRGB()
	{
		float fRed, fGreen, fBlue;

		if(m_Saturation == 0.0)
		{
			fRed = (float)m_Luminosity;
			fGreen = (float)m_Luminosity;
			fBlue = (float)m_Luminosity;
		}
		else
		{
			double fTemp1;
			double fTemp2;
			double fTempRed;
			double fTempGreen;
			double fTempBlue;

			// Worked case: hue 0, saturation 1 and luminosity 0.5 give fTemp1 1 and fTemp2 0. Red
			// at 1/3 returns fTemp1, while green at 0 and blue at 2/3 (after -1/3 wraps) return 0,
			// so the result is pure red.
			double fNormalizedHue = m_Hue / 6.0;

			if(m_Luminosity < 0.5)
			{
				fTemp1 = m_Luminosity * (1.0 + m_Saturation);
			}
			else
			{
				fTemp1 = m_Luminosity + m_Saturation - m_Luminosity * m_Saturation;
			}
			fTemp2 = 2.0 * m_Luminosity - fTemp1;

			fTempRed = fNormalizedHue + (1.0 / 3.0);
			fTempGreen = fNormalizedHue;
			fTempBlue = fNormalizedHue - (1.0 / 3.0);

			fTempRed = ColorCalc(fTempRed, fTemp2, fTemp1);
			fTempGreen = ColorCalc(fTempGreen, fTemp2, fTemp1);
			fTempBlue = ColorCalc(fTempBlue, fTemp2, fTemp1);

			fRed = (float)fTempRed;
			fGreen = (float)fTempGreen;
			fBlue = (float)fTempBlue;
		}
		// The three-argument Color constructor sets alpha to 1.
		return new Color(fRed, fGreen, fBlue);
	}

	private static double ColorCalc(double dChannel, double dTemp2, double dTemp1)
	{
		// A single wrap in each direction brings hue / 6, shifted by plus or minus 1/3, back into
		// 0..1.
		if(dChannel < 0.0)
		{
			dChannel += 1.0;
		}
			
		if(dChannel > 1.0)
		{ 
			dChannel -= 1.0;
		}

		// The ramp rises from dTemp2 to dTemp1 over 0..1/6, holds dTemp1 up to 1/2, falls back
		// over 1/2..2/3, and returns dTemp2 after that.
		if((6.0 * dChannel) < 1.0)
		{
			return (dTemp2 + (dTemp1 - dTemp2) * 6.0 * dChannel);
		}

		if((2.0 * dChannel) < 1.0)
		{
			return dTemp1;
		}

		if((3.0 * dChannel) < 2.0)
		{
			return (dTemp2 + (dTemp1 - dTemp2) * ((2.0/3.0) - dChannel) * 6.0);
		}

		return dTemp2;
	}
}
