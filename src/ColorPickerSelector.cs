/*
 * Generates the picker's swatch area as two 256 by 256 pixel sets, kept in arrays and uploaded to
 * textures. One is an RGB square shaded from white to a base colour across and from black upward.
 * The other is an HSL disk whose angle gives hue and whose radius gives saturation at a chosen
 * luminosity. Lookups map a world point into the local unit square centred on the object and read
 * the arrays, so they always match the last build.
 */
using UnityEngine;
using System.Collections.Generic;					// Required to use Lists

public class ColorPickerSelector : MonoBehaviour
{
	int m_Width;
	int m_Height;

	Texture2D m_RGBColorTexture;
	Texture2D m_HSLColorTexture;
	/// <summary>
	/// CPU copies of the texture pixels, stored row by row with index y * width + x; lookups read
	/// these instead of the textures.
	/// </summary>
	Color[] m_RGBColors;
	Color[] m_HSLColors;

	void Awake()
	{
		m_Width = 256;
		m_Height = 256;

		m_RGBColors = new Color[m_Width * m_Height];
		m_HSLColors = new Color[m_Width * m_Height];

		m_RGBColorTexture = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
		m_RGBColorTexture.wrapMode = TextureWrapMode.Clamp;

		m_HSLColorTexture = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
		m_HSLColorTexture.wrapMode = TextureWrapMode.Clamp;

		// Both arrays are filled here so that lookups work before any slider input.
		SetRGBBaseColor(Color.blue);
		BuildHSLTexture(0.5f);

		renderer.material.mainTexture = m_HSLColorTexture;
	}

	public void SetColorMode(bool bRGB)
	{
		if(bRGB == true)
		{
			renderer.material.mainTexture = m_RGBColorTexture;
		}
		else
		{
			renderer.material.mainTexture = m_HSLColorTexture;
		}
	}

	public void SetRGBBaseColor(Color rColor)
	{
		float fXRatio;
		float fYRatio;
		Color rTempColor;

		for(int iX = 0 ; iX < m_Width; iX++)
		{
			// For example, with base blue, column 128 gets a colour halfway from white to blue;
			// row 0 of that column is black and higher rows approach that colour.
			fXRatio = (float)iX / m_Width;
			rTempColor = Color.Lerp(Color.white, rColor, fXRatio);

			for(int iY = 0 ; iY < m_Height; iY++)
			{
				fYRatio = (float)iY / m_Height;

				int iIdx = iY * m_Width + iX;
				m_RGBColors[iIdx] = Color.Lerp(Color.black, rTempColor, fYRatio);
			}
		}

		m_RGBColorTexture.SetPixels(m_RGBColors);
		m_RGBColorTexture.Apply();
	}

	public void BuildHSLTexture(double dLuminosity)
	{
		Vector2 vCenterToPoint = Vector2.zero;
		HSLColor rHSLColor = new HSLColor();
		float fMaxDistance = 0.5f;

		for(int iX = 0; iX < m_Width; iX++)
		{
			float fX = (float)iX / m_Width;
			for(int iY = 0; iY < m_Height; iY++)
			{
				int iIdx = iY * m_Width + iX;
				float fY = (float)iY / m_Height;

				vCenterToPoint.x = fX - 0.5f;
				vCenterToPoint.y = fY - 0.5f;

				float fDistanceFromCenter = vCenterToPoint.magnitude;
				// Pixels beyond radius 0.5 get only alpha 0 and keep their previous RGB; that zero
				// alpha is how the panel tells that a point is off the disk.
				if(fDistanceFromCenter > fMaxDistance)
				{
					// Slam the alpha to 0 for all pixels outside the color pallette.
					m_HSLColors[iIdx].a = 0.0f;
					continue;
				}

				float fClampedLength = Mathf.Min(fDistanceFromCenter, fMaxDistance);
				vCenterToPoint.Normalize();

				// Vector2.Angle is unsigned, so points left of centre are mirrored to 180..360,
				// measured clockwise from up. Dividing by 60 stores hue in sixths, 0..6. For
				// example, pixel (192, 128) lies 0.25 right of centre, giving angle 90, hue 1.5
				// and saturation 0.5.
				float fAngle = Vector2.Angle(Vector2.up, vCenterToPoint);
				if(vCenterToPoint.x < 0.0f)
				{
					fAngle = 360.0f - fAngle;
				}

				rHSLColor.m_Hue = fAngle / 60.0;
				rHSLColor.m_Saturation = fClampedLength / fMaxDistance;
				rHSLColor.m_Luminosity = dLuminosity;

				m_HSLColors[iIdx] = rHSLColor.ToRGB();
			}
		}

		m_HSLColorTexture.SetPixels(m_HSLColors);
		m_HSLColorTexture.Apply();
	}

	public Color GetColorFromPosition(Vector3 vPos, bool bRGB)
	{
		Vector3 vPosition = transform.InverseTransformPoint(vPos);
		// The mesh is taken as a unit square centred on the local origin, so adding 0.5 maps it to
		// 0..1; local (0.25, -0.5) becomes pixel (192, 0). Points outside the square clamp to the
		// edge pixels.
		vPosition.x += 0.5f;
		vPosition.y += 0.5f;

		int iX = Mathf.Clamp((int)(vPosition.x * m_Width), 0, m_Width - 1);
		int iY = Mathf.Clamp((int)(vPosition.y * m_Height), 0, m_Height - 1);
		int iIdx = iY * m_Width + iX;

		if(bRGB == true)
		{
			return m_RGBColors[iIdx];
		}
		else
		{
			return m_HSLColors[iIdx];
		}
	}

	public Color GetPureHSLColorFromPosition(Vector3 vPos)
	{
		Vector3 vPosition = transform.InverseTransformPoint(vPos);
		// Doubling the local position makes saturation reach 1 at local radius 0.25 and stay at 1
		// beyond that. Dropping z means only in-plane distance counts, and luminosity is fixed at
		// 0.5.
		vPosition.x *= 2.0f;
		vPosition.y *= 2.0f;
		vPosition.z = 0.0f;

		float fMaxDistance = 0.5f;

		float fDistanceFromCenter = vPosition.magnitude;

		vPosition.Normalize();

		float fAngle = Vector2.Angle(Vector2.up, vPosition);
		if(vPosition.x < 0.0f)
		{
			fAngle = 360.0f - fAngle;
		}

		HSLColor rHSLColor = new HSLColor();
		rHSLColor.m_Hue = fAngle / 60.0;
		rHSLColor.m_Saturation = Mathf.Min(fDistanceFromCenter, fMaxDistance) / fMaxDistance;
		rHSLColor.m_Luminosity = 0.5f;

		return rHSLColor.ToRGB();
	}

	public Vector3 ClampPositionForHSLColor(Vector3 vPos)
	{
		Vector3 vPosition = transform.InverseTransformPoint(vPos);
		// Returns a local-space point in the disk's plane at radius 0.49, just inside the disk
		// edge, in the direction of vPos.
		vPosition.z = 0.0f;
		vPosition.Normalize();
		vPosition *= 0.49f;

		return vPosition;
	}

	public void SetTintColor(Color rColor)
	{
		renderer.material.SetColor("_Color", rColor);

		// Every child is tinted as well, so each child needs a renderer.
		for(int iChild = 0; iChild < transform.childCount; iChild++)
		{
			transform.GetChild(iChild).renderer.material.SetColor("_Color", rColor);
		}
	}
}
