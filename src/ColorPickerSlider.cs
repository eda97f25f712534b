/*
 * Builds 512 by 512 slider textures whose colour changes only along local y. In RGB mode this is a
 * fixed hue ramp. In HSL mode it is a gradient from black through a base colour to white, which
 * SetHSLBaseColor rebuilds. Positions are read by mapping world points to local y plus 0.5, giving
 * 0 at the bottom and 1 at the top. Lookups sample column 0, since every row holds a single
 * colour.
 */
using UnityEngine;
using System.Collections.Generic;                   // Required to use Lists

public class ColorPickerSlider : MonoBehaviour
{
	int m_Width;
	int m_Height;

	Texture2D m_RGBColorTexture;
	Texture2D m_HSLColorTexture;
	Color[] m_RGBColors;
	Color[] m_HSLColors;

	void Awake()
	{
		m_Width = 512;
		m_Height = 512;

		m_RGBColors = new Color[m_Width * m_Height];
		m_HSLColors = new Color[m_Width * m_Height];

		m_RGBColorTexture = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
		m_RGBColorTexture.wrapMode = TextureWrapMode.Clamp;

		m_HSLColorTexture = new Texture2D(m_Width, m_Height, TextureFormat.ARGB32, false);
		m_HSLColorTexture.wrapMode = TextureWrapMode.Clamp;

		Color rPreColor = Color.white;
		for(int iX = 0; iX < m_Width; iX++)
		{
			for(int iY = 0; iY < m_Height; iY++)
			{
				int iIdx = iY * m_Width + iX;

				// Every column gets the same colour, so only y matters.
				float fYPosition = (float)iY / m_Height;

				// Creation logic from: http://www.lighthouse3d.com/opengl/glsl/index.php?octree6b5
				float fInterval = 1.0f / 6.0f;
				// The y range is split into six equal bands that step red, yellow, green, cyan,
				// blue, magenta and back to red, with one channel ramping in each band. For
				// example, y 0.25 lies halfway through the second band and gives (0.5, 1, 0).
				if(fYPosition < fInterval)
				{
					rPreColor.r = 1.0f; 
					rPreColor.g = Mathf.Lerp(0.0f, 1.0f, fYPosition / fInterval);
					rPreColor.b = 0.0f;
				}
				else if(fYPosition < (fInterval * 2.0f))
				{
					rPreColor.r = Mathf.Lerp(1.0f, 0.0f, (fYPosition - fInterval) / fInterval);
					rPreColor.g = 1.0f;
					rPreColor.b = 0.0f;
				}
				else if(fYPosition < (fInterval * 3.0f))
				{
					rPreColor.r = 0.0f;
					rPreColor.g = 1.0f;
					rPreColor.b = Mathf.Lerp(0.0f, 1.0f, (fYPosition - fInterval * 2.0f) / fInterval);
				}
				else if(fYPosition < (fInterval * 4.0f))
				{
					rPreColor.r = 0.0f;
					rPreColor.g = Mathf.Lerp(1.0f, 0.0f, (fYPosition - fInterval * 3.0f) / fInterval);
					rPreColor.b = 1.0f;
				}
				else if(fYPosition < (fInterval * 5.0f))
				{
					rPreColor.r = Mathf.Lerp(0.0f, 1.0f, (fYPosition - fInterval * 4.0f) / fInterval);
					rPreColor.g = 0.0f;
					rPreColor.b = 1.0f;
				}
				else
				{
					rPreColor.r = 1.0f;
					rPreColor.g = 0.0f;
					rPreColor.b = Mathf.Lerp(1.0f, 0.0f, (fYPosition - fInterval * 5.0f) / fInterval);
				}

				rPreColor.a = 1.0f;

				m_RGBColors[iIdx] = rPreColor;
			}
		}

		m_RGBColorTexture.SetPixels(m_RGBColors);
		m_RGBColorTexture.Apply();

		// The HSL gradient starts around blue, as the selector's RGB square does.
		SetHSLBaseColor(Color.blue);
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

	public void SetHSLBaseColor(Color rColor)
	{
		for(int i = 0; i < m_Height; i++)
		{
			float fYRatio = (float)i / m_Height;

			// The color for this texture coordinate.
			Color rTempColor = Color.white;

			// Calculate colors from black through the base color to white.
			if(fYRatio < 0.5f)
			{
				// The lower half runs from black to the base colour and the upper half from the
				// base colour to white; a ratio of 0.75 gives a colour halfway between the base
				// and white.
				rTempColor = Color.Lerp(Color.black, rColor, fYRatio * 2.0f);
			}
			else
			{
				rTempColor = Color.Lerp(rColor, Color.white, (fYRatio - 0.5f) * 2.0f);
			}

			for(int j = 0 ; j < m_Width; j++)
			{
				int iIdx = (i * m_Width) + j;

				m_HSLColors[iIdx] = rTempColor;
			}
		}

		m_HSLColorTexture.SetPixels(m_HSLColors);
		m_HSLColorTexture.Apply();
	}

	private Color GetHSLPixelColor(float fYRatio)
	{
		// Out-of-range ratios clamp to the bottom or top row.
		int iYPosition = Mathf.Clamp((int)(fYRatio * m_Height), 0, m_Height - 1);
		int iIdx = iYPosition * m_Width;

		return m_HSLColors[iIdx];
	}

	private Color GetRGBPixelColor(float fYRatio)
	{
		int iYPosition = Mathf.Clamp((int)(fYRatio * m_Height), 0, m_Height - 1);
		int iIdx = iYPosition * m_Width;

		return m_RGBColors[iIdx];
	}

	public Color GetRGBColorFromPosition(Vector3 vPos)
	{
		Vector3 vPosition = transform.InverseTransformPoint(vPos);
		vPosition.y += 0.5f;

		return GetRGBPixelColor(vPosition.y);
	}

	public float GetYFromPosition(Vector3 vPos)
	{
		// The result is not clamped, so points beyond the slider ends give values below 0 or above
		// 1, which the panel passes on as luminosity.
		Vector3 vPosition = transform.InverseTransformPoint(vPos);
		vPosition.y += 0.5f;

		return vPosition.y;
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
