/*
 * Sets the toggle button's texture and tint; in RGB mode it shows the HSL texture and in HSL mode
 * the RGB one, which is the space a click switches to.
 */
using UnityEngine;

public class ColorSpaceToggle : MonoBehaviour
{
	public Texture m_ColorSpaceRGBTexture;
	public Texture m_ColorSpaceHSLTexture;

	public void SetColorSpace(bool bRGB)
	{
		if(bRGB == true)
		{
			renderer.material.mainTexture = m_ColorSpaceHSLTexture;
		}
		else
		{
			renderer.material.mainTexture = m_ColorSpaceRGBTexture;
		}
	}

	public void SetButtonColor(Color rColor)
	{
		renderer.material.SetColor("_Color", rColor);
	}
}
