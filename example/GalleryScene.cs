// The start's scene: builds in code, with blank placeholder art, the objects the engine would load
// from the gallery's scene, sets every field the scripts read and wakes them in dependency order.
// The example and the tests share it.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the scene in code and keeps handles to its main parts in static fields, which stay null
/// until Build has run.
/// </summary>
public static class GalleryScene
{
	/// <summary>
	/// Set by Build and read by Turn, so Turn needs Build to have run first.
	/// </summary>
	public static Transform m_Head;
	/// <summary>
	/// The canvas root; Program's Report walks its children and prints their vertex or particle
	/// counts.
	/// </summary>
	public static Transform m_Canvas;
	public static GameObject m_SketchSurface;
	public static BrushesPanel m_BrushesPanel;
	public static ColorPickerPanel m_ColorPickerPanel;
	public static AppStateMachine m_AppStateMachine;

	// The viewer stands 4 units in front of the canvas.
	static readonly Vector3 m_ViewerPosition = new Vector3(0.0f, 0.0f, -4.0f);
	/// <summary>
	/// Every material Rend makes is given these two property names; BaseToolSlider.SetSliderColor
	/// sets "_Color" on the materials of a slider and its nob.
	/// </summary>
	static readonly string[] m_MaterialProperties = { "_Color", "_MainTex" };

	/// <summary>
	/// Builds the scene; returns the viewer's head (the camera), which looks along +z from 4 units before the canvas.
	/// </summary>
	public static Transform Build(bool bSkipIntro)
	{
		// The viewer's head.
		GameObject rHead = Make("Head", null, m_ViewerPosition, Vector3.one);
		// A 60 degree view with a square aspect; the canvas 4 units ahead lies well inside the 0.1
		// to 1000 clip range.
		Camera rCamera = rHead.AddComponent<Camera>();
		rCamera.fieldOfView = 60.0f;
		rCamera.aspect = 1.0f;
		rCamera.nearClipPlane = 0.1f;
		rCamera.farClipPlane = 1000.0f;
		rCamera.backgroundColor = Color.black;
		rHead.AddComponent<CameraProjection>();
		rHead.AddComponent<CameraToWorldScript>();
		// The fade quad is a child 0.2 units ahead of the head, so it stays in front of the view
		// through every Turn; SketchControlsScript gets its renderer.
		GameObject rFade = Make("Fade", rHead.transform, new Vector3(0.0f, 0.0f, 0.2f), Vector3.one);
		Renderer rFadeRenderer = Rend(rFade, "Fade");
		// Each Rend call makes a new material, so tinting this one black changes the fade quad
		// only.
		rFadeRenderer.sharedMaterial.color = Color.black;
		m_Head = rHead.transform;

		// The canvas the sketches hang under, with the two lights the sketches set. It stands at the
		// origin, as the sketches' import parent is made there and keeps that pose under the canvas.
		GameObject rCanvas = Make("Canvas", null, Vector3.zero, Vector3.one);
		CanvasScript rCanvasScript = rCanvas.AddComponent<CanvasScript>();
		// Both lights are canvas children, toward the viewer and to either side of the canvas
		// centre: one at (2, 3, -2), the other at (-2, -1, -2).
		rCanvasScript.m_PrimaryLight1 = Make("Light1", rCanvas.transform, new Vector3(2.0f, 3.0f, -2.0f), Vector3.one).AddComponent<Light>();
		rCanvasScript.m_PrimaryLight2 = Make("Light2", rCanvas.transform, new Vector3(-2.0f, -1.0f, -2.0f), Vector3.one).AddComponent<Light>();
		m_Canvas = rCanvas.transform;

		// The surface the viewer paints on, facing the viewer at the canvas depth.
		m_SketchSurface = Make("SketchSurface", null, Vector3.zero, Vector3.one);
		// A 6 by 4 box, 0.01 deep, at the origin with no renderer, so the viewer at z -4 faces it
		// from 4 units away.
		m_SketchSurface.AddComponent<BoxCollider>().size = new Vector3(6.0f, 4.0f, 0.01f);

		// The pointer.
		GameObject rPointer = Make("Pointer", null, Vector3.zero, Vector3.one * 0.05f);
		Rend(rPointer, "Pointer");
		rPointer.AddComponent<AudioSource>().clip = new AudioClip("PointerLoop");
		rPointer.AddComponent<PointerScript>().m_MaxQuadsPerStroke = 200;

		// The output window below the view.
		GameObject rOutput = Make("OutputWindow", null, m_ViewerPosition + new Vector3(0.0f, -1.2f, 3.0f), Vector3.one * 0.1f);
		Rend(rOutput, "Text");
		OutputWindowScript rOutputScript = rOutput.AddComponent<OutputWindowScript>();
		// Program's PrintNewLines reads this TextMesh's text and how often it was set, taking each
		// set as one new line.
		rOutputScript.m_Text = rOutput.AddComponent<TextMesh>();
		rOutput.AddComponent<AudioSource>();
		rOutputScript.m_StandardSound = new AudioClip("Beep");
		rOutputScript.m_SpecialSound = new AudioClip("Chime");
		rOutputScript.m_MaxLines = 6;

		GameObject rSaveLoad = Make("SaveLoad", null, Vector3.zero, Vector3.one);
		rSaveLoad.AddComponent<SaveLoadScript>();

		// The import stroke template carries a mesh filter and a Stroke renderer; templates are
		// not in the wake order below.
		GameObject rStrokePrefab = StandIn.CreatePrefab("ImportStroke");
		rStrokePrefab.AddComponent<MeshFilter>();
		Rend(rStrokePrefab, "Stroke");
		GameObject rMemory = Make("SketchMemory", null, Vector3.zero, Vector3.one);
		SketchMemoryScript rMemoryScript = rMemory.AddComponent<SketchMemoryScript>();
		rMemoryScript.m_ImportStrokePrefab = rStrokePrefab;
		rMemoryScript.m_DoNotRenderMaterialList = new string[] { "Guide" };

		GameObject rCatalog = Make("BrushCatalog", null, Vector3.zero, Vector3.one);
		// The categories are filled before the catalog wakes, so BrushCatalog.Awake publishes a
		// complete list.
		rCatalog.AddComponent<BrushCatalog>().m_BrushCategories = BuildCategories();

		// Both panels exist before the controls are made, whose m_Panels holds them brushes first,
		// then colours.
		m_BrushesPanel = BuildBrushesPanel();
		m_ColorPickerPanel = BuildColorPickerPanel();

		GameObject rControls = Make("SketchControls", null, Vector3.zero, Vector3.one);
		SketchControlsScript rControlsScript = rControls.AddComponent<SketchControlsScript>();
		rControlsScript.m_Canvas = rCanvas.transform;
		rControlsScript.m_SketchSurface = m_SketchSurface;
		rControlsScript.m_Head = rHead.transform;
		rControlsScript.m_FadeRenderer = rFadeRenderer;
		rControlsScript.m_FadeDuration = 1.0f;
		rControlsScript.m_DrawSpeed = 2.0f;
		rControlsScript.m_MaxDrawTime = 6.0f;
		rControlsScript.m_RewindSpeed = 8.0f;
		rControlsScript.m_GallerySketches = new string[] { "Gallery1", "Gallery2", "Gallery3" };
		rControlsScript.m_AutoPlayPause = 2.0f;
		rControlsScript.m_Panels = new BaseGazePanel[] { m_BrushesPanel, m_ColorPickerPanel };

		// Music bars that scroll past below the view.
		GameObject rMusic = Make("CanvasMusic", null, new Vector3(0.0f, -3.0f, 0.0f), Vector3.one);
		rMusic.AddComponent<CanvasMusicController>().m_Speed = 0.05f;
		for (int iBar = 0; iBar < 4; ++iBar)
		{
			// The bars sit at x -1.5, -0.5, 0.5 and 1.5 and z 0, 5, 10 and 15 for iBar 0 to 3,
			// each 0.2 units across.
			Rend(Make("Bar" + iBar, rMusic.transform, new Vector3(iBar - 1.5f, 0.0f, iBar * 5.0f), Vector3.one * 0.2f), "Bar");
		}

		GameObject rApp = Make("AppStateMachine", null, Vector3.zero, Vector3.one);
		m_AppStateMachine = rApp.AddComponent<AppStateMachine>();
		m_AppStateMachine.m_VersionNumber = "0.1";
		m_AppStateMachine.m_SkipIntro = bSkipIntro;
		m_AppStateMachine.m_SketchSurface = m_SketchSurface;
		// Each of the three intro arrays holds two entries, one per intro file name.
		m_AppStateMachine.m_IntroFilenames = new string[] { "Intro1", "Intro2" };
		m_AppStateMachine.m_IntroPauseDurations = new float[] { 2.0f, 2.0f };
		m_AppStateMachine.m_IntroDrawSpeeds = new float[] { 3.0f, 3.0f };
		m_AppStateMachine.m_LoadingInterval = 0.5f;
		m_AppStateMachine.m_GoogleAnalyticsV3 = rApp.AddComponent<GoogleAnalyticsV3>();

		// Awake in dependency order: the lights and controls before the memory, which parents under
		// the canvas and looks up the cameras; the catalog and pointer before the panels; the state
		// machine last.
		GameObject[] aOrder = { rHead, rCanvas, m_SketchSurface, rControls, rOutput, rSaveLoad, rMemory, rCatalog,
			rPointer, m_BrushesPanel.gameObject, m_ColorPickerPanel.gameObject, rMusic, rApp };
		// Each root was made inactive, so activating it here runs Awake for it and its children;
		// children such as Fade, the lights and the bars wake with their root.
		foreach (GameObject rObject in aOrder)
		{
			rObject.SetActive(true);
		}
		return m_Head;
	}

	/// <summary>
	/// Turns the head to an absolute yaw (degrees, right positive) and pitch (degrees, up positive).
	/// </summary>
	public static void Turn(float fYaw, float fPitch)
	{
		// The angles are absolute, so each call replaces the last turn rather than adding to it;
		// pitch is negated because a positive x angle tilts the forward axis down. Turn(-35, 0)
		// faces the brushes panel.
		m_Head.rotation = Quaternion.Euler(-fPitch, fYaw, 0.0f);
	}

	// A new object: a root is made inactive so that its fields can be set before Awake.
	static GameObject Make(string sName, Transform rParent, Vector3 vLocalPos, Vector3 vScale)
	{
		// A new object starts active, so a root is switched off before any component is added,
		// holding its Awake until Build's wake loop.
		GameObject rObject = new GameObject(sName);
		if (rParent == null)
		{
			rObject.SetActive(false);
		}
		else
		{
			// A child keeps its own flag on but stays inactive in the hierarchy while its root is,
			// so it wakes with the root; the pose below is set after parenting, so it is local to
			// the parent.
			rObject.transform.parent = rParent;
		}
		rObject.transform.localPosition = vLocalPos;
		rObject.transform.localRotation = Quaternion.identity;
		rObject.transform.localScale = vScale;
		return rObject;
	}

	static Renderer Rend(GameObject rObject, string sMaterial)
	{
		MeshRenderer rRenderer = rObject.AddComponent<MeshRenderer>();
		rRenderer.sharedMaterial = new Material(sMaterial, m_MaterialProperties);
		return rRenderer;
	}

	// A template with a text mesh, as the panels' description and info texts.
	static GameObject TextPrefab(string sName)
	{
		GameObject rPrefab = StandIn.CreatePrefab(sName);
		Rend(rPrefab, "Text");
		rPrefab.AddComponent<TextMesh>();
		return rPrefab;
	}

	/// <summary>
	/// A gaze part: an object whose renderer's material is named after it, a box collider added
	/// before T, and T itself.
	/// </summary>
	static T Part<T>(string sName, Transform rParent, Vector3 vLocalPos, Vector3 vScale) where T : Component
	{
		GameObject rObject = Make(sName, rParent, vLocalPos, vScale);
		Rend(rObject, sName);
		rObject.AddComponent<BoxCollider>();
		return rObject.AddComponent<T>();
	}

	// The gaze panel's common fields; the panel sits at yaw fYaw, 2.5 units away, facing the viewer.
	static T MakePanel<T>(string sName, float fYaw, string sDescription, int iInfoTexts) where T : BaseGazePanel
	{
		// Rotating (0, 0, 2.5) by fYaw puts the panel 2.5 units from the viewer: about (-1.43, 0,
		// -1.95) for -35 degrees and (1.43, 0, -1.95) for 35.
		GameObject rObject = Make(sName, null, m_ViewerPosition + Quaternion.Euler(0.0f, fYaw, 0.0f) * new Vector3(0.0f, 0.0f, 2.5f), Vector3.one);
		// The panel takes the same yaw, so its local z runs along the ray from the viewer and
		// parts at negative local z sit on the viewer's side.
		rObject.transform.rotation = Quaternion.Euler(0.0f, fYaw, 0.0f);
		GameObject rMesh = Make("Mesh", rObject.transform, Vector3.zero, Vector3.one);
		// The border sits 0.01 behind the mesh and matches the 1.6 by 1.4 collider below.
		GameObject rBorder = Make("Border", rMesh.transform, new Vector3(0.0f, 0.0f, 0.01f), new Vector3(1.6f, 1.4f, 0.01f));
		rObject.AddComponent<AudioSource>();
		BoxCollider rCollider = rObject.AddComponent<BoxCollider>();
		rCollider.size = new Vector3(1.6f, 1.4f, 0.05f);

		T rPanel = rObject.AddComponent<T>();
		rPanel.m_Collider = rCollider;
		rPanel.m_PanelSensitivity = 0.01f;
		rPanel.m_Mesh = rMesh;
		rPanel.m_Border = Rend(rBorder, "Border");
		// Each panel gets its own pointer and input indicator templates.
		GameObject rPointer = StandIn.CreatePrefab("PanelPointer");
		Rend(rPointer, "PanelPointer");
		rPanel.m_CustomPointerPrefab = rPointer;
		GameObject rInput = StandIn.CreatePrefab("InputIndicator");
		// The indicator grows from scale zero.
		rInput.transform.localScale = Vector3.zero;
		Rend(rInput, "InputIndicator");
		InputIndicatorBehavior rIndicator = rInput.AddComponent<InputIndicatorBehavior>();
		rIndicator.m_MaxScale = 0.2f;
		rIndicator.m_GrowSpeed = 1.0f;
		rPanel.m_CustomPointerInputPrefab = rInput;
		rPanel.m_ActivatePanelSound = new AudioClip("PanelOpen");
		rPanel.m_DeactivatePanelSound = new AudioClip("PanelClose");
		rPanel.m_ItemHoverSounds = new AudioClip[] { new AudioClip("Hover1"), new AudioClip("Hover2") };
		rPanel.m_PanelActivationVolume = 0.5f;
		rPanel.m_PanelDescription = sDescription;
		rPanel.m_PanelDescriptionPrefab = TextPrefab("PanelDescription");
		rPanel.m_PanelDescriptionOffset = new Vector3(0.0f, 1.2f, 0.0f);
		rPanel.m_PanelDescriptionColor = Color.white;
		// iInfoTexts sets the array length: 2 for the brushes panel, 1 for the colour picker.
		rPanel.m_InfoTexts = new InfoText[iInfoTexts];
		for (int iText = 0; iText < iInfoTexts; ++iText)
		{
			rPanel.m_InfoTexts[iText] = new InfoText();
			rPanel.m_InfoTexts[iText].m_Prefab = TextPrefab("InfoText");
			// Info texts stack downward 0.2 apart: iText 0 at y -1.2, iText 1 at y -1.4, while the
			// description sits 1.2 above.
			rPanel.m_InfoTexts[iText].m_Offset = new Vector3(0.0f, -1.2f - 0.2f * iText, 0.0f);
			rPanel.m_InfoTexts[iText].m_Color = Color.white;
		}
		rPanel.m_DescriptionOpenAngle = 0.0f;
		rPanel.m_GazeHighlightActiveColor = new Color(0.4f, 0.8f, 1.0f);
		rPanel.m_GazeHighlightInactiveColor = new Color(0.3f, 0.3f, 0.3f);
		// The border starts in the inactive highlight colour.
		rPanel.m_Border.sharedMaterial.color = rPanel.m_GazeHighlightInactiveColor;
		rPanel.m_Decor = new GameObject[0];
		rPanel.m_ClampToBounds = true;
		// The pointer bounds of 1.5 by 1.3 lie just inside the 1.6 by 1.4 collider.
		rPanel.m_PointerBounds = new Vector3(1.5f, 1.3f, 0.0f);
		rPanel.m_BorderSphereHighlightRadius = 0.1f;
		rPanel.m_PositioningSphereRadius = 0.3f;
		// Four spheres of radius 0.3, one at each corner of a 1 by 0.8 rectangle around the panel
		// centre.
		rPanel.m_PositioningSpheres = new Vector3[] { new Vector3(-0.5f, 0.4f, 0.0f), new Vector3(0.5f, 0.4f, 0.0f),
			new Vector3(-0.5f, -0.4f, 0.0f), new Vector3(0.5f, -0.4f, 0.0f) };
		rPanel.m_UseGazeRotation = true;
		return rPanel;
	}

	static BrushesPanel BuildBrushesPanel()
	{
		// The brushes panel stands 35 degrees left of straight ahead.
		BrushesPanel rPanel = MakePanel<BrushesPanel>("BrushesPanel", -35.0f, "Brushes", 2);
		Transform rMesh = rPanel.m_Mesh.transform;
		rPanel.m_AllBrushesIcon = new Texture2D(4, 4);

		GameObject rIcon = StandIn.CreatePrefab("CategoryIcon");
		rIcon.transform.localScale = new Vector3(0.25f, 0.25f, 0.02f);
		Rend(rIcon, "Icon");
		rIcon.AddComponent<BoxCollider>();
		rIcon.AddComponent<BrushCategoryButton>();
		rPanel.m_CategoryIconPrefab = rIcon;
		rPanel.m_CategoryIconCenter = new Vector3(0.0f, 0.5f, -0.02f);
		rPanel.m_CategoryIconSpacing = 0.35f;
		rPanel.m_CategoryIconCount = 5;
		rPanel.m_CategoryIconAdjustmentSpeed = 2.0f;

		// The pop-out description: a background and two lines of text.
		GameObject rDescription = StandIn.CreatePrefab("ButtonDescription");
		// The background is shifted 1 unit right; the two text lines sit 0.1 above and below
		// centre, 0.01 in front of it.
		GameObject rBG = Make("BG", rDescription.transform, new Vector3(1.0f, 0.0f, 0.0f), new Vector3(1.0f, 0.5f, 0.01f));
		GameObject rText = Make("Text", rDescription.transform, new Vector3(0.6f, 0.1f, -0.01f), Vector3.one * 0.1f);
		GameObject rExtra = Make("Extra", rDescription.transform, new Vector3(0.6f, -0.1f, -0.01f), Vector3.one * 0.1f);
		Rend(rBG, "DescriptionBG");
		Rend(rText, "Text");
		Rend(rExtra, "Text");
		ButtonDescriptionScript rDescriptionScript = rDescription.AddComponent<ButtonDescriptionScript>();
		rDescriptionScript.m_ButtonDescriptionBG = rBG.transform;
		rDescriptionScript.m_ButtonDescription = rText.AddComponent<TextMesh>();
		rDescriptionScript.m_ButtonDescriptionExtra = rExtra.AddComponent<TextMesh>();
		rDescriptionScript.m_CharacterWidth = 0.5f;

		GameObject rButton = StandIn.CreatePrefab("BrushButton");
		rButton.transform.localScale = new Vector3(0.25f, 0.25f, 0.02f);
		// The preview's local -1 depth becomes 0.02 under the button's 0.02 depth scale, just in
		// front of the button.
		GameObject rPreview = Make("Preview", rButton.transform, new Vector3(0.0f, 0.0f, -1.0f), Vector3.one);
		Rend(rButton, "Button");
		rButton.AddComponent<BoxCollider>();
		BrushTypeButton rButtonScript = rButton.AddComponent<BrushTypeButton>();
		rButtonScript.m_PreviewQuad = Rend(rPreview, "Preview");
		rButtonScript.m_DescriptionPrefab = rDescription;
		rButtonScript.m_ButtonDescription = "Brush";
		rPanel.m_BrushButtonPrefab = rButton;
		// 3 columns by 2 rows make 6 buttons, one fewer than the first category's 7 brushes.
		rPanel.m_BrushButtonGridCount = new Vector2(3.0f, 2.0f);
		rPanel.m_BrushButtonOffset = new Vector3(-0.4f, 0.05f, -0.02f);
		rPanel.m_BrushButtonSpacing = new Vector2(0.4f, 0.3f);
		rPanel.m_BrushButtonMaxRollAngle = 45.0f;
		rPanel.m_BrushButtonAdjustmentSpeed = 2.0f;
		rPanel.m_ScrollWheelSpeed = 2.0f;

		// The grid's slider runs down the right edge, the category slider under the icons.
		Slider<BrushCategorySlider>(rMesh, new Vector3(0.0f, 0.3f, -0.02f), 0.0f, 1.2f);
		// A roll of -90 degrees turns the slider's length, its local x, to run vertically, so the
		// 0.5 unit bar stands at x 0.7, centred 0.15 below the mesh centre.
		Slider<BrushButtonSlider>(rMesh, new Vector3(0.7f, -0.15f, -0.02f), -90.0f, 0.5f);
		return rPanel;
	}

	static void Slider<T>(Transform rParent, Vector3 vLocalPos, float fRoll, float fLength) where T : BaseToolSlider
	{
		// The object, and so its material, is named after the slider type, e.g. BrushButtonSlider.
		T rSlider = Part<T>(typeof(T).Name, rParent, vLocalPos, Vector3.one);
		rSlider.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, fRoll);
		// The collider takes m_MeshScale in the slider's rolled frame, e.g. 1.2 by 0.06 by 0.02
		// for the category slider.
		rSlider.m_MeshScale = new Vector3(fLength, 0.06f, 0.02f);
		((BoxCollider)rSlider.collider).size = rSlider.m_MeshScale;
		rSlider.m_Collider = rSlider.collider;
		// The nob needs a renderer before the slider wakes, since BaseToolSlider.Awake calls
		// SetActive, which switches the slider's and the nob's renderers.
		rSlider.m_Nob = Make("Nob", rSlider.transform, Vector3.zero, Vector3.one * 0.08f);
		Rend(rSlider.m_Nob, "Nob");
		// Set before Awake, so Awake's SetActive(m_Active) shows slider and nob from the start.
		rSlider.m_Active = true;
	}

	static ColorPickerPanel BuildColorPickerPanel()
	{
		// The colour picker stands 35 degrees right of straight ahead.
		ColorPickerPanel rPanel = MakePanel<ColorPickerPanel>("ColorPickerPanel", 35.0f, "Colors", 1);
		Transform rMesh = rPanel.m_Mesh.transform;
		// The selector is a slice through a colour volume before the panel: the volume's local y
		// runs along the panel's depth toward the viewer, so the slider moves the selector nearer
		// or farther, up to 0.2 units from the volume's centre, while the selector faces the viewer.
		GameObject rVolume = Make("SelectorVolume", rMesh, new Vector3(0.0f, 0.0f, -0.22f), new Vector3(1.0f, 0.2f, 1.0f));
		// Rotating -90 degrees about x maps the volume's local y to the mesh's -z, toward the
		// viewer, so its 0.2 y scale spans the panel's depth.
		rVolume.transform.localRotation = Quaternion.Euler(-90.0f, 0.0f, 0.0f);
		rPanel.m_ColorPickerSelector = Part<ColorPickerSelector>("Selector", rVolume.transform, Vector3.zero, new Vector3(0.9f, 0.9f, 0.01f));
		// The selector's +90 degrees about x undoes the volume's -90, leaving the selector in the
		// panel's plane, facing the viewer.
		rPanel.m_ColorPickerSelector.transform.localRotation = Quaternion.Euler(90.0f, 0.0f, 0.0f);
		// The selector is a flat quad: the picker reads it as a unit square in its own plane.
		((BoxCollider)rPanel.m_ColorPickerSelector.collider).size = new Vector3(1.0f, 1.0f, 0.0f);
		// The slider stands 0.55 right of centre, the space toggle above it at y 0.55.
		rPanel.m_ColorPickerSlider = Part<ColorPickerSlider>("Slider", rMesh, new Vector3(0.55f, 0.0f, -0.02f), new Vector3(0.1f, 0.9f, 0.01f));
		rPanel.m_ColorSpaceToggle = Part<ColorSpaceToggle>("SpaceToggle", rMesh, new Vector3(0.55f, 0.55f, -0.02f), new Vector3(0.15f, 0.15f, 0.01f));
		rPanel.m_ColorSpaceToggle.m_ColorSpaceRGBTexture = new Texture2D(4, 4);
		rPanel.m_ColorSpaceToggle.m_ColorSpaceHSLTexture = new Texture2D(4, 4);
		rPanel.m_ColorPickerSelectorBorderCube = Rend(Make("BorderCube", rMesh, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.95f, 0.95f, 0.01f)), "BorderCube");
		rPanel.m_ColorPickerSelectorBorderCylinder = Rend(Make("BorderCylinder", rMesh, new Vector3(0.0f, 0.0f, 0.0f), new Vector3(0.95f, 0.95f, 0.01f)), "BorderCylinder");
		// The highlights are the selector's and slider's children; both tint every child renderer.
		rPanel.m_CurrentColorHighlight = Make("ColorHighlight", rPanel.m_ColorPickerSelector.transform, Vector3.zero, Vector3.one * 0.05f);
		Rend(rPanel.m_CurrentColorHighlight, "Highlight");
		// Under the slider's 0.1 by 0.9 scale this becomes a bar about 0.12 by 0.027, and its
		// local z of -0.5 puts it 0.005 in front.
		rPanel.m_CurrentSliderHighlight = Make("SliderHighlight", rPanel.m_ColorPickerSlider.transform, new Vector3(0.0f, 0.0f, -0.5f), new Vector3(1.2f, 0.03f, 1.0f));
		Rend(rPanel.m_CurrentSliderHighlight, "Highlight");
		GameObject rSwatch = StandIn.CreatePrefab("ColorSwatch");
		// The swatch's 0.2 quad is a child, so the template root keeps unit scale.
		Rend(Make("Quad", rSwatch.transform, Vector3.zero, Vector3.one * 0.2f), "Swatch");
		rPanel.m_ColorSwatchPrefab = rSwatch;
		// The current swatch sits 0.4 above the previous one, both 1.2 left of centre.
		rPanel.m_ColorSwatchCurrentOffset = new Vector3(-1.2f, 0.8f, 0.0f);
		rPanel.m_ColorSwatchPreviousOffset = new Vector3(-1.2f, 0.4f, 0.0f);
		return rPanel;
	}

	// The catalog: three categories; the first holds more brushes than the 3x2 grid shows.
	static List<BrushCatalog.Category> BuildCategories()
	{
		List<BrushCatalog.Category> rCategories = new List<BrushCatalog.Category>();
		// Ids 1 to 14 run on across all three categories, so every brush gets its own guid.
		rCategories.Add(Category("Strokes",
			MakeBrush(1, "Ink", typeof(QuadStripBrush), "Ink", 0.02f, 0.2f),
			MakeBrush(2, "Marker", typeof(QuadStripBrush), "Marker", 0.05f, 0.3f),
			MakeBrush(3, "Tape", typeof(QuadStripBrushDistanceUV), "Ink", 0.05f, 0.25f),
			MakeBrush(4, "Ribbon", typeof(QuadStripNormalizedUVBrush), "Marker", 0.05f, 0.3f),
			MakeBrush(5, "Paper", typeof(QuadStripWorldUVBrush), "Ink", 0.05f, 0.4f),
			MakeBrush(6, "Wire", typeof(QuadStripBrushDistanceUV), "Glow", 0.01f, 0.05f),
			MakeBrush(7, "Glow", typeof(QuadStripBrush), "Glow", 0.05f, 0.3f)));
		rCategories.Add(Category("Effects",
			MakeBrush(8, "Spray", typeof(QuadBatchBrush), "Spray", 0.05f, 0.3f),
			MakeBrush(9, "Confetti", typeof(QuadBatchBrush), "Spray", 0.05f, 0.2f),
			MakeBrush(10, "Smoke", typeof(ParticleBrush), "Particle", 0.1f, 0.5f),
			MakeBrush(11, "Embers", typeof(ParticleBrush), "Particle", 0.02f, 0.1f),
			MakeBrush(12, "Comet", typeof(TrailBrush), "Trail", 0.02f, 0.2f)));
		rCategories.Add(Category("Lights",
			MakeBrush(13, "Point Light", typeof(SinglePointLightBrush), "Light", 0.5f, 4.0f),
			MakeBrush(14, "Spot Light", typeof(SingleSpotLightBrush), "Light", 0.5f, 4.0f)));
		// Indexes count from zero: category 1 is Effects, its brush 1 is Confetti, which gets an
		// atlas and random rotation and size; brush 3 is Embers.
		rCategories[1].m_Brushes[1].m_TextureAtlas = true;
		rCategories[1].m_Brushes[1].m_RotationVariance = 180.0f;
		rCategories[1].m_Brushes[1].m_SizeVariance = 0.5f;
		rCategories[1].m_Brushes[3].m_ParticleSeedAlpha = true;
		return rCategories;
	}

	static BrushCatalog.Category Category(string sName, params BrushCatalog.Brush[] aBrushes)
	{
		BrushCatalog.Category rCategory = new BrushCatalog.Category();
		rCategory.m_Name = sName;
		rCategory.m_IconTexture = new Texture2D(4, 4);
		rCategory.m_Brushes = new List<BrushCatalog.Brush>(aBrushes);
		return rCategory;
	}

	static BrushCatalog.Brush MakeBrush(int iId, string sName, Type tScript, string sMaterial, float fMinSize, float fMaxSize)
	{
		BrushCatalog.Brush rBrush = new BrushCatalog.Brush();
		// The id fills the last 12 hex digits: id 14 ends in 00000000000e; distinct ids give
		// distinct guids, which GetBrush matches on.
		rBrush.m_Guid = new Guid(string.Format("5ca1ab1e-0000-4000-8000-{0:x12}", iId));
		rBrush.m_Description = sName;
		// The second description line names the brush script's type, e.g. QuadStripBrush.
		rBrush.m_DescriptionExtra = tScript.Name;
		rBrush.m_ButtonTexture = new Texture2D(4, 4);
		rBrush.m_PreviewTexture = new Texture2D(4, 4);
		rBrush.m_MainTexture = new Texture2D(4, 4);
		// Loaded by path, e.g. "BrushMaterials/Ink"; Resources.Load gives null when nothing is
		// there.
		rBrush.m_Material = (Material)Resources.Load("BrushMaterials/" + sMaterial, typeof(Material));
		rBrush.m_TileRate = 1.0f;
		rBrush.m_Opacity = 1.0f;
		rBrush.m_BrushSizeRange = new Vector2(fMinSize, fMaxSize);
		rBrush.m_PressureSizeRange = new Vector2(0.2f, 1.0f);
		rBrush.m_PressureOpacityRange = new Vector2(0.5f, 1.0f);
		rBrush.m_SprayRateMultiplier = 1.0f;
		rBrush.m_ParticleRate = 0.5f;
		rBrush.m_ParticleSpeed = 0.01f;
		rBrush.m_ParticleInitialRotationRange = 360.0f;

		// The stroke's prefab: what the brush script needs beside it.
		GameObject rPrefab = StandIn.CreatePrefab(sName.Replace(" ", ""));
		// ParticleBrush gets a particle system and a mesh renderer; TrailBrush a trail renderer
		// only; the two light brushes, whose type names start with Single, a mesh renderer only;
		// every other brush a mesh filter and a mesh renderer.
		if (tScript == typeof(ParticleBrush))
		{
			rPrefab.AddComponent<ParticleSystem>();
		}
		else if (tScript == typeof(TrailBrush))
		{
			rPrefab.AddComponent<TrailRenderer>().sharedMaterial = rBrush.m_Material;
		}
		else if (!tScript.Name.StartsWith("Single"))
		{
			rPrefab.AddComponent<MeshFilter>();
		}
		if (tScript != typeof(TrailBrush))
		{
			rPrefab.AddComponent<MeshRenderer>().sharedMaterial = rBrush.m_Material;
		}
		// The script is added by type; then a QuadStripBrush or QuadBatchBrush gets the material,
		// and a light brush a light template of its own type.
		Component rScript = rPrefab.AddComponent(tScript);
		if (rScript is QuadStripBrush)
		{
			((QuadStripBrush)rScript).m_Material = rBrush.m_Material;
		}
		else if (rScript is QuadBatchBrush)
		{
			((QuadBatchBrush)rScript).m_Material = rBrush.m_Material;
		}
		else if (rScript is SinglePointLightBrush)
		{
			((SinglePointLightBrush)rScript).m_LightPrefab = LightPrefab(LightType.Point);
		}
		else if (rScript is SingleSpotLightBrush)
		{
			((SingleSpotLightBrush)rScript).m_LightPrefab = LightPrefab(LightType.Spot);
		}
		rBrush.m_BrushPrefab = rPrefab;
		return rBrush;
	}

	static Light LightPrefab(LightType eType)
	{
		// The template is named from the enum, e.g. "PointLight" for LightType.Point; both kinds
		// get range 2, and the 40 degree cone applies to spot lights.
		Light rLight = StandIn.CreatePrefab(eType + "Light").AddComponent<Light>();
		rLight.type = eType;
		rLight.range = 2.0f;
		rLight.spotAngle = 40.0f;
		return rLight;
	}
}
