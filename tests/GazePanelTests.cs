using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// The gaze panels in the controls, through the start's scene and input.
/// </summary>
public class GazePanelTests
{
	static void Near(Color rExpected, Color rActual, float fTolerance = 1e-3f)
	{
		Assert.True(Mathf.Abs(rExpected.r - rActual.r) + Mathf.Abs(rExpected.g - rActual.g) + Mathf.Abs(rExpected.b - rActual.b) < fTolerance, rExpected + " != " + rActual);
	}

	static BaseGazePanel Active()
	{
		return SketchControlsScript.m_Instance.GetActivePanel();
	}

	/// <summary>Job 1: the toggle, the slider in both spaces, picking, the swatches and the pointer snap.</summary>
	[Fact]
	public void ColorPickerTogglesSlidesPicksAndSnaps()
	{
		Gallery.Start(true);
		ColorPickerPanel rPanel = GalleryScene.m_ColorPickerPanel;
		ColorPickerSelector rSelector = rPanel.m_ColorPickerSelector;
		ColorSpaceToggle rToggle = rPanel.m_ColorSpaceToggle;
		Transform rHighlight = rPanel.m_CurrentColorHighlight.transform;
		PointerScript rPointer = PointerScript.m_Instance;
		Gallery.Input("turn 35 0\nwait 0.3");
		Assert.Same(rPanel, Active());
		Assert.Same(Gallery.Private<Texture2D>(rSelector, "m_HSLColorTexture"), rSelector.renderer.material.mainTexture);
		Assert.Same(rToggle.m_ColorSpaceRGBTexture, rToggle.renderer.material.mainTexture);

		Color rGrey = rSelector.GetColorFromPosition(rHighlight.position, false);
		Gallery.Input("mouse 60 20\npress\nwait 0.1\nrelease\nwait 0.1");
		Color rLighter = rPointer.GetCurrentColor();
		Assert.True(rLighter.r > rGrey.r + 0.1f, rGrey + " -> " + rLighter);
		Near(rSelector.GetColorFromPosition(rHighlight.position, false), rLighter);

		Gallery.Input("mouse 0 40\npress\nwait 0.1\nrelease\nwait 0.1");
		Assert.Same(Gallery.Private<Texture2D>(rSelector, "m_RGBColorTexture"), rSelector.renderer.material.mainTexture);
		Assert.Same(rToggle.m_ColorSpaceHSLTexture, rToggle.renderer.material.mainTexture);

		Color rBlueish = rPointer.GetCurrentColor();
		Gallery.Input("mouse 0 -80\npress\nwait 0.1\nrelease\nwait 0.1");
		Color rGreenish = rPointer.GetCurrentColor();
		Assert.True(rBlueish.b > rBlueish.g && rGreenish.g > rGreenish.b, rBlueish + " -> " + rGreenish);
		Near(rSelector.GetColorFromPosition(rHighlight.position, true), rGreenish);

		Vector3 vHighlight = rHighlight.position;
		Gallery.Input("mouse -40 -10\npress\nwait 0.1\nrelease\nwait 0.1");
		Assert.True(Vector3.Distance(vHighlight, rHighlight.position) > 0.1f);
		Assert.NotEqual(rGreenish, rPointer.GetCurrentColor());
		Near(rSelector.GetColorFromPosition(rHighlight.position, true), rPointer.GetCurrentColor());

		Assert.Equal(0.0f, rSelector.transform.InverseTransformPoint(rPointer.transform.position).z, 2);
		Assert.True(Vector3.Dot(rPointer.transform.forward, -rSelector.transform.forward) > 0.999f);
		Assert.True(Gallery.Private<Renderer>(rPanel, "m_ColorSwatchCurrentRenderer").enabled);
		Assert.True(Gallery.Private<Renderer>(rPanel, "m_ColorSwatchPreviousRenderer").enabled);
		Assert.True(Gallery.Private<Renderer>(rPanel, "m_PanelDescriptionRenderer").enabled);
	}

	/// <summary>After the slider moves, a pick reads the colour under the pointer at the slider's luminosity, and the selector stays within the panel's face.</summary>
	[Fact]
	public void PickAfterSliderMoveReadsColourUnderPointer()
	{
		Gallery.Start(true);
		ColorPickerPanel rPanel = GalleryScene.m_ColorPickerPanel;
		Transform rMesh = rPanel.m_Mesh.transform;
		Transform rSelector = rPanel.m_ColorPickerSelector.transform;
		Gallery.Input("turn 35 0\nwait 0.3\nmouse -20 -20\npress\nwait 0.1\nrelease\nmouse 75 55\npress\nwait 0.1\nrelease");
		Gallery.Input("mouse -40 -55\npress\nwait 0.1\nrelease\nwait 0.034");

		// The disk is drawn centred on the panel's face, a hue angle clockwise from up.
		Vector3 vOnFace = rMesh.InverseTransformPoint(PointerScript.m_Instance.transform.position) / rSelector.lossyScale.x;
		float fAngle = Vector2.Angle(Vector2.up, new Vector2(vOnFace.x, vOnFace.y));
		HSLColor rExpected = new HSLColor();
		rExpected.m_Hue = (vOnFace.x < 0.0f ? 360.0f - fAngle : fAngle) / 60.0f;
		rExpected.m_Saturation = new Vector2(vOnFace.x, vOnFace.y).magnitude / 0.5f;
		rExpected.m_Luminosity = rPanel.m_ColorPickerSlider.GetYFromPosition(rPanel.m_CurrentSliderHighlight.transform.position);
		Assert.InRange(rExpected.m_Luminosity, 0.8, 0.95);
		Near(rExpected.ToRGB(), PointerScript.m_Instance.GetCurrentColor(), 0.03f);
		Vector3 vCentre = rMesh.InverseTransformPoint(rSelector.position);
		Assert.True(Mathf.Abs(vCentre.x) < 0.8f && Mathf.Abs(vCentre.y) < 0.7f, "selector left the face at " + vCentre);
	}

	/// <summary>Job 2: the brushes panel takes the gaze and the mouse moves the pointer on it.</summary>
	[Fact]
	public void BrushesPanelTakesGazeAndMouse()
	{
		Gallery.Start(true);
		BrushesPanel rPanel = GalleryScene.m_BrushesPanel;
		Gallery.Input("turn -35 0\nwait 0.3\nmouse 30 -50\nwait 0.034");
		Assert.Same(rPanel, Active());
		Vector3 vExpected = rPanel.transform.position + rPanel.m_Mesh.transform.rotation * new Vector3(0.3f, -0.5f, 0.0f);
		Assert.True(Vector3.Distance(vExpected, PointerScript.m_Instance.transform.position) < 1e-3f);
	}

	/// <summary>Job 3: every panel opens, tilts, highlights, grows and sounds on gaze, spawns the input indicator, and closes when left.</summary>
	[Fact]
	public void EveryPanelReactsToGazeAndTrigger()
	{
		Gallery.Start(true);
		Gallery.Run(0.2f);
		BaseGazePanel[] aPanels = { GalleryScene.m_BrushesPanel, GalleryScene.m_ColorPickerPanel };
		float[] aYaws = { -35.0f, 35.0f };
		for (int iPanel = 0; iPanel < aPanels.Length; ++iPanel)
		{
			BaseGazePanel rPanel = aPanels[iPanel];
			AudioSource rAudio = rPanel.GetComponent<AudioSource>();
			Renderer rDescription = Gallery.Private<Renderer>(rPanel, "m_PanelDescriptionRenderer");
			Assert.False(rDescription.enabled);
			Near(rPanel.m_GazeHighlightInactiveColor, rPanel.m_Border.material.GetColor("_Color"));
			// The brushes panel announces its category with an item sound right after the panel's
			// own; the stand-in keeps only the last one-shot, so the announcement is left out.
			typeof(BrushesPanel).GetField("m_ActiveCategoryName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(GalleryScene.m_BrushesPanel, null);
			GalleryScene.Turn(aYaws[iPanel] + 6.0f, 6.0f);
			Gallery.Input("mouse 0 -60\nwait 0.034");
			Assert.Same(rPanel, Active());
			Assert.Same(rPanel.m_ActivatePanelSound, rAudio.lastOneShotClip);
			Gallery.Run(0.5f);
			Assert.True(rDescription.enabled);
			Assert.True(Vector3.Dot(rPanel.m_Mesh.transform.forward, rPanel.transform.forward) < 0.9998f);
			Near(rPanel.m_GazeHighlightActiveColor, rPanel.m_Border.material.GetColor("_Color"));
			Assert.True(rPanel.transform.localScale.x > 1.05f);

			Gallery.Input("press\nwait 0.034\nrelease");
			Object[] aIndicators = Object.FindObjectsOfType(typeof(InputIndicatorBehavior));
			Assert.Single(aIndicators);
			Transform rIndicator = ((Component)aIndicators[0]).transform;
			Assert.True(rIndicator.localScale.x < 0.05f);
			Gallery.Run(0.1f);
			Assert.InRange(rIndicator.localScale.x, 0.05f, 0.19f);
			Gallery.Run(0.3f);
			Assert.Empty(Object.FindObjectsOfType(typeof(InputIndicatorBehavior)));

			Gallery.Input("turn 0 0\nwait 0.034");
			Assert.Null(Active());
			Assert.Same(rPanel.m_DeactivatePanelSound, rAudio.lastOneShotClip);
			Gallery.RunUntil(() => !rDescription.enabled, 5.0f);
		}
	}

	/// <summary>A panel with no description object and no hover clips still shows its pointer, sounds and names its category.</summary>
	[Fact]
	public void PanelWithoutDescriptionOrHoverClipsStillOpens()
	{
		Gallery.Start(true);
		BrushesPanel rPanel = GalleryScene.m_BrushesPanel;
		// As InitPanel leaves a panel with no description prefab.
		typeof(BaseGazePanel).GetField("m_PanelDescriptionObject", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rPanel, null);
		typeof(BaseGazePanel).GetField("m_PanelDescriptionRenderer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rPanel, null);
		rPanel.m_ItemHoverSounds = new AudioClip[0];
		Gallery.Input("turn -35 0\nwait 0.3");
		Assert.Same(rPanel, Active());
		Assert.True(Gallery.Private<GameObject>(rPanel, "m_CustomPointer").activeSelf);
		Assert.Same(rPanel.m_ActivatePanelSound, rPanel.GetComponent<AudioSource>().lastOneShotClip);
		Assert.Equal("All Brushes", rPanel.m_InfoTexts[0].m_TextMesh.text);
	}

	/// <summary>Job 3: a panel moved onto another is pushed off it, then both spring back home.</summary>
	[Fact]
	public void OverlappingPanelsPushApartAndReturnHome()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		Transform rBrushes = GalleryScene.m_BrushesPanel.transform;
		Transform rPicker = GalleryScene.m_ColorPickerPanel.transform;
		Vector3 vBrushesHome = rBrushes.position;
		Vector3 vPickerHome = rPicker.position;
		rPicker.position = vBrushesHome + rBrushes.right * 0.1f;
		Gallery.Run(0.2f);
		Assert.True(Vector3.Dot(rBrushes.position - vBrushesHome, -rBrushes.right) > 0.2f);
		Assert.True(Vector3.Distance(rPicker.position, rBrushes.position) > 0.5f);
		Gallery.Run(8.0f);
		Assert.True(Vector3.Distance(rPicker.position, vPickerHome) < 0.01f);
		Assert.True(Vector3.Distance(rBrushes.position, vBrushesHome) < 0.01f);
	}

	/// <summary>The pointer offset stops at the bounds while m_ClampToBounds is set, and not otherwise.</summary>
	[Fact]
	public void PointerOffsetClampedToBounds()
	{
		Gallery.Start(true);
		BrushesPanel rPanel = GalleryScene.m_BrushesPanel;
		Gallery.Input("turn -35 0\nwait 0.5\nmouse 500 -500\nwait 0.034");
		Vector3 vBounds = rPanel.GetBounds();
		Vector3 vOffset = Gallery.Private<Vector3>(rPanel, "m_PointerOffset");
		Assert.Equal(vBounds.x, vOffset.x, 4);
		Assert.Equal(-vBounds.y, vOffset.y, 4);
		rPanel.m_ClampToBounds = false;
		Gallery.Input("mouse 100 0\nwait 0.034");
		Assert.Equal(vBounds.x + 1.0f, Gallery.Private<Vector3>(rPanel, "m_PointerOffset").x, 4);
	}

	/// <summary>A colour highlight off the HSL disk is pulled in to radius 0.49 in its direction and reads an opaque colour.</summary>
	[Fact]
	public void HslHighlightOffDiskClampedInside()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		ColorPickerPanel rPanel = GalleryScene.m_ColorPickerPanel;
		ColorPickerSelector rSelector = rPanel.m_ColorPickerSelector;
		Transform rHighlight = rPanel.m_CurrentColorHighlight.transform;
		rHighlight.localPosition = new Vector3(0.45f, 0.3f, 0.0f);
		Assert.True(rSelector.GetColorFromPosition(rHighlight.position, false).a < 0.2f);
		rPanel.ResetPointerColor();
		Vector3 vLocal = rHighlight.localPosition;
		Assert.Equal(0.49f, vLocal.magnitude, 3);
		Assert.Equal(1.5f, vLocal.x / vLocal.y, 3);
		Color rColor = rSelector.GetColorFromPosition(rHighlight.position, false);
		Assert.Equal(1.0f, rColor.a);
		Near(rColor, PointerScript.m_Instance.GetCurrentColor());
	}

	/// <summary>Holding the button over the mode toggle flips the mode once; a new press flips it back.</summary>
	[Fact]
	public void ModeToggleFiresOncePerPress()
	{
		Gallery.Start(true);
		ColorPickerPanel rPanel = GalleryScene.m_ColorPickerPanel;
		Gallery.Input("turn 35 0\nwait 0.3\nmouse 60 60\npress");
		for (int iFrame = 0; iFrame < 4; ++iFrame)
		{
			Gallery.Run(Gallery.m_Step);
			Assert.True(Gallery.Private<bool>(rPanel, "m_RGB"));
		}
		Gallery.Input("release\nwait 0.1\npress\nwait 0.2");
		Assert.False(Gallery.Private<bool>(rPanel, "m_RGB"));
	}

	/// <summary>Depenetration changes only this panel's velocity, along the line between the centres.</summary>
	[Fact]
	public void DepenetrationPushesAlongCentres()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		BaseGazePanel rThis = GalleryScene.m_ColorPickerPanel;
		BaseGazePanel rOther = GalleryScene.m_BrushesPanel;
		rThis.transform.position = rOther.transform.position + new Vector3(0.3f, 0.2f, 0.1f);
		rThis.InitForCollisionDetection();
		rOther.InitForCollisionDetection();
		Vector3 vBefore = Gallery.Private<Vector3>(rThis, "m_PositioningVelocity");
		Vector3 vOtherBefore = Gallery.Private<Vector3>(rOther, "m_PositioningVelocity");
		rThis.CalculateDepenetration(ref rOther);
		Vector3 vPush = Gallery.Private<Vector3>(rThis, "m_PositioningVelocity") - vBefore;
		Vector3 vCentres = (rThis.transform.position - rOther.transform.position).normalized;
		Assert.True(vPush.magnitude > 0.1f);
		Assert.True(Vector3.Dot(vPush.normalized, vCentres) > 0.9999f);
		Assert.Equal(vOtherBefore, Gallery.Private<Vector3>(rOther, "m_PositioningVelocity"));
	}
}
