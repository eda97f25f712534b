using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Tool buttons, HSL colours, keys, music, camera matrices and the colour-space toggle, in the
/// start's scene where it has them.
/// </summary>
public class BehaviourTests
{
	static BrushTypeButton Button(int iIndex)
	{
		return Gallery.Private<List<BrushesPanel.BrushButton>>(GalleryScene.m_BrushesPanel, "m_BrushButtons")[iIndex].m_ButtonScript;
	}

	static void Near(Color rExpected, Color rActual)
	{
		Assert.True(Mathf.Abs(rExpected.r - rActual.r) + Mathf.Abs(rExpected.g - rActual.g) + Mathf.Abs(rExpected.b - rActual.b) < 1e-4f, rExpected + " != " + rActual);
	}

	static void Same(Matrix4x4 mExpected, Matrix4x4 mActual)
	{
		for (int iCell = 0; iCell < 16; ++iCell)
		{
			Assert.Equal(mExpected[iCell / 4, iCell % 4], mActual[iCell / 4, iCell % 4], 4);
		}
	}

	/// <summary>Job 1: a hovered brush button moves in z and grows, its description pops out sized to the longer line, a press registers.</summary>
	[Fact]
	public void ToolButtonHoversPopsDescriptionAndPresses()
	{
		Gallery.Start(true);
		Gallery.Run(0.2f);
		BrushTypeButton rButton = Button(1);
		Transform rTransform = rButton.transform;
		float fZ = rTransform.localPosition.z;
		Vector3 vScale = rTransform.localScale;
		GameObject rDescription = Gallery.Private<GameObject>(rButton, "m_Description");
		Assert.False(rDescription.activeSelf);

		Gallery.Input("turn -35 0\nwait 0.034");
		Assert.Equal(fZ + rButton.m_ZAdjustHover, rTransform.localPosition.z, 4);
		Assert.Equal(vScale.x * rButton.m_HoverScale, rTransform.localScale.x, 4);
		Assert.True(rDescription.activeSelf);
		Gallery.Run(Gallery.m_Step);
		float fPopZ = rDescription.transform.localScale.z;
		Assert.True(fPopZ > 0.0f && fPopZ < 1.0f);
		Gallery.Run(0.2f);
		Assert.Equal(1.0f, rDescription.transform.localScale.z);
		ButtonDescriptionScript rScript = rDescription.GetComponent<ButtonDescriptionScript>();
		Assert.Equal("Marker", rScript.m_ButtonDescription.text);
		Assert.Equal(14 * rScript.m_CharacterWidth * 0.1f, rScript.m_ButtonDescriptionBG.localScale.x, 4);

		Gallery.Input("press\nwait 0.034\nrelease");
		Assert.Equal(fZ + rButton.m_ZAdjustClick, rTransform.localPosition.z, 4);
		Assert.Equal("5ca1ab1e-0000-4000-8000-000000000002", PointerScript.m_Instance.GetCurrentBrushGuid());
	}

	/// <summary>A press counts only from hover, not from untouched nor again while clicked.</summary>
	[Fact]
	public void ToolButtonPressNeedsHover()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		BrushTypeButton rButton = Button(0);
		float fZ = rButton.transform.localPosition.z;
		Assert.False(rButton.ButtonPressed());
		Assert.Equal(fZ, rButton.transform.localPosition.z);
		rButton.ButtonHover();
		Assert.True(rButton.ButtonPressed());
		Assert.False(rButton.ButtonPressed());
	}

	/// <summary>A description reactivated while fading back resumes from its current z scale.</summary>
	[Fact]
	public void ToolDescriptionResumesMidFade()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		BrushTypeButton rButton = Button(0);
		Transform rDescription = Gallery.Private<GameObject>(rButton, "m_Description").transform;
		rButton.SetDescriptionActive(true);
		StandIn.RunFrame(0.1f);
		Assert.Equal(1.0f, rDescription.localScale.z);
		rButton.SetDescriptionActive(false);
		StandIn.RunFrame(0.05f);
		Assert.Equal(0.4f, rDescription.localScale.z, 4);
		rButton.SetDescriptionActive(true);
		StandIn.RunFrame(0.01f);
		Assert.Equal(0.52f, rDescription.localScale.z, 4);
		Assert.True(rDescription.gameObject.activeSelf);
	}

	/// <summary>Job 2: RGB to HSL and back.</summary>
	[Fact]
	public void HslRoundTrip()
	{
		Gallery.Start(true);
		HSLColor rBlue = HSLColor.FromRGB(Color.blue);
		Assert.Equal(4.0, rBlue.m_Hue, 5);
		Assert.Equal(1.0, rBlue.m_Saturation, 5);
		Assert.Equal(0.5, rBlue.m_Luminosity, 5);
		foreach (Color rColor in new Color[] { Color.blue, new Color(0.2f, 0.6f, 0.4f), new Color(0.3f, 0.1f, 0.4f) })
		{
			Near(rColor, HSLColor.FromRGB(rColor).ToRGB());
		}
	}

	/// <summary>Grey has no saturation, a red-dominant negative hue wraps, luminosity above 0.5.</summary>
	[Fact]
	public void HslEdgeCases()
	{
		Gallery.Start(true);
		HSLColor rGrey = HSLColor.FromRGB(new Color(0.3f, 0.3f, 0.3f));
		Assert.Equal(0.0, rGrey.m_Saturation);
		Near(new Color(0.3f, 0.3f, 0.3f), rGrey.ToRGB());
		HSLColor rPink = HSLColor.FromRGB(new Color(1.0f, 0.0f, 0.5f));
		Assert.Equal(-0.5, rPink.m_Hue, 5);
		Near(new Color(1.0f, 0.0f, 0.5f), rPink.ToRGB());
		HSLColor rPale = HSLColor.FromRGB(new Color(0.9f, 0.8f, 0.6f));
		Assert.Equal(0.75, rPale.m_Luminosity, 5);
		Assert.Equal(0.6, rPale.m_Saturation, 5);
		Near(new Color(0.9f, 0.8f, 0.6f), rPale.ToRGB());
	}

	/// <summary>Job 3: a key flashes to its active colours, fades back at its speed, and Show hides both parts.</summary>
	[Fact]
	public void KeyFlashesFadesAndHides()
	{
		Gallery.Start(true);
		GameObject rKey = new GameObject("Key");
		Renderer rText = rKey.AddComponent<MeshRenderer>();
		GameObject rBG = new GameObject("BG");
		rBG.transform.parent = rKey.transform;
		Renderer rBGRenderer = rBG.AddComponent<MeshRenderer>();
		KeyScript rScript = rKey.AddComponent<KeyScript>();
		rScript.SetFadeSpeed(2.0f);
		rScript.SetColors(Color.black, Color.white, Color.red, Color.blue);
		StandIn.RunFrame(0.1f);
		Near(Color.Lerp(Color.black, Color.white, 0.8f), rText.material.GetColor("_TintColor"));
		Near(Color.Lerp(Color.red, Color.blue, 0.8f), rBGRenderer.material.GetColor("_TintColor"));
		StandIn.RunFrame(0.4f);
		Near(Color.black, rText.material.GetColor("_TintColor"));
		Near(Color.red, rBGRenderer.material.GetColor("_TintColor"));
		rScript.KeyPressed();
		StandIn.RunFrame(0.25f);
		Near(Color.Lerp(Color.black, Color.white, 0.5f), rText.material.GetColor("_TintColor"));
		rScript.Show(false);
		Assert.False(rText.enabled || rBGRenderer.enabled);
		rScript.Show(true);
		Assert.True(rText.enabled && rBGRenderer.enabled);
	}

	/// <summary>Job 4: the music bars move toward the viewer each fixed step and jump back once past z -5.</summary>
	[Fact]
	public void MusicBarsScrollAndWrap()
	{
		Gallery.Start(true);
		CanvasMusicController rMusic = (CanvasMusicController)Object.FindObjectsOfType(typeof(CanvasMusicController))[0];
		Transform rFirst = rMusic.transform.GetChild(0);
		Transform rSecond = rMusic.transform.GetChild(1);
		rFirst.position = new Vector3(rFirst.position.x, rFirst.position.y, -4.98f);
		float fSecondZ = rSecond.position.z;
		StandIn.RunFrame(0.021f);
		Assert.Equal(fSecondZ - rMusic.m_Speed, rSecond.position.z, 4);
		Assert.Equal(-4.98f - rMusic.m_Speed + 25.0f, rFirst.position.z, 4);
	}

	/// <summary>Job 5: the head camera's matrices become shader globals each frame and follow a head turn.</summary>
	[Fact]
	public void CameraMatricesSetAsShaderGlobals()
	{
		Gallery.Start(true);
		Camera rCamera = GalleryScene.m_Head.camera;
		Gallery.Input("turn 0 0\nwait 0.034");
		Same(rCamera.projectionMatrix, Shader.GetGlobalMatrix("_CameraProjection"));
		Matrix4x4 mStraight = rCamera.cameraToWorldMatrix;
		Gallery.Input("turn 90 20\nwait 0.034");
		Assert.NotEqual(mStraight[0, 0], rCamera.cameraToWorldMatrix[0, 0], 2);
		Same(rCamera.cameraToWorldMatrix, Shader.GetGlobalMatrix("_CameraToWorldMatrix"));
		Same(rCamera.worldToCameraMatrix, Shader.GetGlobalMatrix("_WorldToCameraMatrix"));
		Same(rCamera.cameraToWorldMatrix, Shader.GetGlobalMatrix("_Camera2World"));
	}

	/// <summary>Job 6: the toggle shows the texture of the space a click switches to.</summary>
	[Fact]
	public void ColorSpaceToggleShowsOtherSpace()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		ColorSpaceToggle rToggle = GalleryScene.m_ColorPickerPanel.m_ColorSpaceToggle;
		Assert.Same(rToggle.m_ColorSpaceRGBTexture, rToggle.renderer.material.mainTexture);
		rToggle.SetColorSpace(true);
		Assert.Same(rToggle.m_ColorSpaceHSLTexture, rToggle.renderer.material.mainTexture);
		rToggle.SetColorSpace(false);
		Assert.Same(rToggle.m_ColorSpaceRGBTexture, rToggle.renderer.material.mainTexture);
	}
}
