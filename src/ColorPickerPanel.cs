/*
 * Drives the colour picker panel. Each frame the pointer's ray is tested against the space toggle,
 * then the slider, then the selector, and the first hit decides what a mouse press does. The
 * slider sets the base colour (RGB) or the luminosity (HSL) that the selector rebuilds its texture
 * from. The selector pixel under m_CurrentColorHighlight gives the pointer colour, and in HSL mode
 * that hue is fed back to rebuild the slider gradient. The two highlight objects hold the
 * selection, so a mode switch recomputes the colour from where they sit. Current and previous
 * swatches swing and fade with the description text spring.
 */
using UnityEngine;

public class ColorPickerPanel : BaseGazePanel
{
	public static ColorPickerPanel m_Instance;

	public ColorPickerSelector m_ColorPickerSelector;
	public ColorPickerSlider m_ColorPickerSlider;
	public ColorSpaceToggle m_ColorSpaceToggle;

	public Renderer m_ColorPickerSelectorBorderCube;
	public Renderer m_ColorPickerSelectorBorderCylinder;

	public GameObject m_ColorSwatchPrefab;
	public GameObject m_CurrentColorHighlight;
	public GameObject m_CurrentSliderHighlight;

	private GameObject m_ColorSwatchCurrent;
	private GameObject m_ColorSwatchPrevious;
	/// <summary>
	/// Fractions of m_Bounds, on x and y only, that place each swatch relative to the panel mesh;
	/// the z of the bounds is used unscaled.
	/// </summary>
	public Vector3 m_ColorSwatchCurrentOffset;
	public Vector3 m_ColorSwatchPreviousOffset;
	private Renderer m_ColorSwatchCurrentRenderer;
	private Renderer m_ColorSwatchPreviousRenderer;
	/// <summary>
	/// Colours last shown on each swatch; Update overwrites only their alpha, so the RGB part comes
	/// from the picking code.
	/// </summary>
	private Color m_ColorSwatchCurrentColor;
	private Color m_ColorSwatchPreviousColor;

	/// <summary>
	/// True for RGB mode (square swatch, hue slider), false for HSL mode (disk swatch, luminosity
	/// slider).
	/// </summary>
	private bool m_RGB;

	void Awake()
	{
		// The single instance other code reaches through m_Instance; a second panel's Awake would
		// replace it.
		m_Instance = this;

		InitPanel();

		// Instantiate two color swatches
		m_ColorSwatchCurrent = (GameObject)GameObject.Instantiate(m_ColorSwatchPrefab);
		// Both swatches start at the mesh pose and are parented to the panel; Update moves them to
		// their offsets while the description is showing.
		m_ColorSwatchCurrent.transform.position = m_Mesh.transform.position;
		m_ColorSwatchCurrent.transform.rotation = m_Mesh.transform.rotation;
		m_ColorSwatchCurrent.transform.parent = transform;
		m_ColorSwatchCurrentRenderer = m_ColorSwatchCurrent.transform.GetChild(0).renderer;
		// Kept hidden until SetActive(true) turns the swatches on.
		m_ColorSwatchCurrentRenderer.enabled = false;
	
		m_ColorSwatchPrevious = (GameObject)GameObject.Instantiate(m_ColorSwatchPrefab);
		m_ColorSwatchPrevious.transform.position = m_Mesh.transform.position;
		m_ColorSwatchPrevious.transform.rotation = m_Mesh.transform.rotation;
		m_ColorSwatchPrevious.transform.parent = transform;
		m_ColorSwatchPreviousRenderer = m_ColorSwatchPrevious.transform.GetChild(0).renderer;
		m_ColorSwatchPreviousRenderer.enabled = false;
	}

	// Use this for initialization
	void Start()
	{
		// Called in Start rather than Awake so the slider and selector have already built their
		// textures in their own Awake; the panel starts in HSL mode.
		SetColorMode(false);

		m_ColorPickerSelector.SetTintColor(m_GazeHighlightInactiveColor);
		m_ColorPickerSlider.SetTintColor(m_GazeHighlightInactiveColor);
		m_ColorSpaceToggle.SetButtonColor(m_GazeHighlightInactiveColor);

		m_ColorPickerSelectorBorderCube.material.SetColor("_Color", m_GazeHighlightInactiveColor);
		m_ColorPickerSelectorBorderCylinder.material.SetColor("_Color", m_GazeHighlightInactiveColor);
	}

	void SetColorMode(bool bRGB)
	{
		m_RGB = bRGB;
		m_ColorPickerSlider.SetColorMode(m_RGB);
		m_ColorPickerSelector.SetColorMode(m_RGB);

		// The cube border frames the square RGB swatch and the cylinder border frames the round
		// HSL disk, so exactly one of them is shown.
		m_ColorPickerSelectorBorderCube.enabled = m_RGB;
		m_ColorPickerSelectorBorderCylinder.enabled = !m_RGB;

		m_ColorSpaceToggle.SetColorSpace(m_RGB);

		// Recomputes the pointer colour from the highlights' current positions in the new colour
		// space.
		ResetPointerColor();
	}

	public void SetPreviousColor(Color rColor)
	{
		m_ColorSwatchPreviousColor = rColor;
	}
	
	public void ResetPointerColor()
	{
		// Reset the color picker color for where we turned off the panel.
		if(m_RGB == true)
		{
			// The selector texture is rebuilt from the slider highlight first, because
			// GetColorFromPosition reads the selector's pixel arrays.
			Color rSelectorColor = m_ColorPickerSlider.GetRGBColorFromPosition(m_CurrentSliderHighlight.gameObject.transform.position);
			m_ColorPickerSelector.SetRGBBaseColor(rSelectorColor);
		}
		else
		{
			float fLuminosity = m_ColorPickerSlider.GetYFromPosition(m_CurrentSliderHighlight.gameObject.transform.position);
			m_ColorPickerSelector.BuildHSLTexture(fLuminosity);
		}

		Color rPointerColor = m_ColorPickerSelector.GetColorFromPosition(m_CurrentColorHighlight.gameObject.transform.position, m_RGB);
		
		// If our color highlight is somewhere outside of our viable color space, move it inside and then go back and get the color.
		if(rPointerColor.a < 0.2f)
		{
			// HSL pixels outside the disk have alpha 0, so alpha below 0.2 means the highlight is
			// off the disk; the clamp puts it at radius 0.49, just inside the 0.5 edge, and the
			// colour is read again.
			m_CurrentColorHighlight.gameObject.transform.localPosition = m_ColorPickerSelector.ClampPositionForHSLColor(m_CurrentColorHighlight.gameObject.transform.position);
			rPointerColor = m_ColorPickerSelector.GetColorFromPosition(m_CurrentColorHighlight.gameObject.transform.position, m_RGB);
		}

		m_ColorSwatchCurrentColor = rPointerColor;
		// Previous is set equal to current, so right after a reset both swatches show the same
		// colour until SetPreviousColor changes it.
		m_ColorSwatchPreviousColor = m_ColorSwatchCurrentColor;
		
		PointerScript.m_Instance.SetColor(m_ColorSwatchCurrentColor);

		if(m_RGB == false)
		{
			// In HSL mode the slider gradient is rebuilt around the highlight's colour at
			// luminosity 0.5, so the slider runs from black through that colour to white.
			Color rHSLColor = m_ColorPickerSelector.GetPureHSLColorFromPosition(m_CurrentColorHighlight.gameObject.transform.position);
			m_ColorPickerSlider.SetHSLBaseColor(rHSLColor);
		}
	}

	// Update is called once per frame
	void Update()
	{
		CalculateBounds();

		// Swatch placement and fading run only while the description is open or closing; once it
		// is Closed, this block is skipped until SetActive reopens it.
		if(m_PanelDescriptionState != DescriptionState.Closed)
		{
			m_PanelDescriptionTextSpring.Update(m_DescriptionSpringK, m_DescriptionSpringDampen);

			// The spring angle swings the text and both swatches about the mesh's local Y axis.
			Quaternion quatRotation = Quaternion.Euler(0.0f, m_PanelDescriptionTextSpring.m_CurrentAngle, 0.0f);
			Quaternion quatFinalRotation = m_Mesh.transform.rotation * quatRotation;
			m_PanelDescriptionObject.transform.rotation = quatFinalRotation;

			m_ColorSwatchCurrent.transform.rotation = quatFinalRotation;
			m_ColorSwatchPrevious.transform.rotation = quatFinalRotation;

			Vector3 vOffset = m_Bounds;
			vOffset.x *= m_PanelDescriptionOffset.x;
			vOffset.y *= m_PanelDescriptionOffset.y;

			Vector3 vRotatedOffset = m_Mesh.transform.rotation * vOffset;
			m_PanelDescriptionObject.transform.position = m_Mesh.transform.position + vRotatedOffset;

			Vector3 vCurrentSwatchOffset = m_Bounds;
			vCurrentSwatchOffset.x *= m_ColorSwatchCurrentOffset.x;
			vCurrentSwatchOffset.y *= m_ColorSwatchCurrentOffset.y;

			Vector3 vRotatedCurrentSwatchOffset = m_Mesh.transform.rotation * vCurrentSwatchOffset;
			m_ColorSwatchCurrent.transform.position = m_Mesh.transform.position + vRotatedCurrentSwatchOffset;

			Vector3 vPreviousSwatchOffset = m_Bounds;
			vPreviousSwatchOffset.x *= m_ColorSwatchPreviousOffset.x;
			vPreviousSwatchOffset.y *= m_ColorSwatchPreviousOffset.y;

			Vector3 vRotatedPreviousSwatchOffset = m_Mesh.transform.rotation * vPreviousSwatchOffset;
			m_ColorSwatchPrevious.transform.position = m_Mesh.transform.position + vRotatedPreviousSwatchOffset;

			// Alpha grows with the square of the spring's distance from the closed angle and is
			// capped at 1. For example, with m_DescriptionAlphaDistance 30 and the angle 15 from
			// closed, fFade is 0.5 and alpha is 0.25.
			float fAngleToClosing = Mathf.Abs(m_PanelDescriptionTextSpring.m_CurrentAngle - m_DescriptionClosedAngle);
			Color rTextColor = m_PanelDescriptionColor;
			float fFade = fAngleToClosing / m_DescriptionAlphaDistance;
			float fAlpha = Mathf.Min((fFade * fFade), 1.0f);

			rTextColor.a = fAlpha;
			m_PanelDescriptionRenderer.material.SetColor("_Color", rTextColor);

			m_ColorSwatchCurrentColor.a = fAlpha;
			m_ColorSwatchCurrentRenderer.material.SetColor("_Color", m_ColorSwatchCurrentColor);

			m_ColorSwatchPreviousColor.a = fAlpha;
			m_ColorSwatchPreviousRenderer.material.SetColor("_Color", m_ColorSwatchPreviousColor);

			if(m_PanelDescriptionState == DescriptionState.Closing)
			{
				float fAngleToClose = m_PanelDescriptionTextSpring.m_DesiredAngle - m_PanelDescriptionTextSpring.m_CurrentAngle;
				// When the spring comes within m_CloseAngleThreshold of its target, the text and
				// swatches are hidden and the state becomes Closed.
				if(Mathf.Abs(fAngleToClose) <= m_CloseAngleThreshold)
				{
					m_PanelDescriptionRenderer.enabled = false;
					m_ColorSwatchCurrentRenderer.enabled = false;
					m_ColorSwatchPreviousRenderer.enabled = false;

					m_PanelDescriptionState = DescriptionState.Closed;
				}
			}
		}

		// Runs every frame, whether or not the description is showing.
		UpdateGazeBehavior();
	}

	public override void UpdatePanel(Vector3 vToPanel, Vector3 vHitPoint)
	{
		base.UpdatePanel(vToPanel, vHitPoint);

		Vector3 vSource = PointerScript.m_Instance.transform.position;

		RaycastHit rHit;
		// The ray starts one unit behind the pointer along the panel's forward and points along
		// it, so a pointer lying on the panel surface still hits the parts.
		Ray rRay = new Ray(vSource - transform.forward, transform.forward);
		// Only the first hit, in the order toggle, slider, selector, is handled in a frame.
		if(m_ColorSpaceToggle.collider.Raycast(rRay, out rHit, 100.0f))
		{
			// GetMouseButtonDown is true only on the press frame, so holding the button flips the
			// mode once.
			if(Input.GetMouseButtonDown(0) == true)
			{
				SetColorMode(!m_RGB);
			}
		}
        else if(m_ColorPickerSlider.collider.Raycast(rRay, out rHit, 100.0f))
		{
			// GetMouseButton is true on every held frame, so the slider follows a drag.
			if(Input.GetMouseButton(0) == true)
			{
				m_CurrentSliderHighlight.gameObject.transform.position = rHit.point;

				// Zeroing local x keeps the slider highlight on the slider's centre line; only its
				// height carries a value.
				Vector3 vPos = m_CurrentSliderHighlight.gameObject.transform.localPosition;
				vPos.x = 0.0f;
				m_CurrentSliderHighlight.gameObject.transform.localPosition = vPos;

				Vector3 vSelectorPos = m_ColorPickerSelector.gameObject.transform.localPosition;
				vSelectorPos.y = vPos.y * 1.98f;		// Putting 0.99f in the slider makes the picker slip out of the cylinder space.
				m_ColorPickerSelector.gameObject.transform.localPosition = vSelectorPos;

				if(m_RGB == true)
				{
					Color rColor = m_ColorPickerSlider.GetRGBColorFromPosition(rHit.point);
					m_ColorPickerSelector.SetRGBBaseColor(rColor);
				}
				else
				{
					float fLuminosity = m_ColorPickerSlider.GetYFromPosition(rHit.point);
					m_ColorPickerSelector.BuildHSLTexture(fLuminosity);
				}

				// The selector texture has changed but m_CurrentColorHighlight has not moved, so
				// the colour under it is read again and sent to the pointer.
				m_ColorSwatchCurrentColor = m_ColorPickerSelector.GetColorFromPosition(m_CurrentColorHighlight.gameObject.transform.position, m_RGB);
				PointerScript.m_Instance.SetColor(m_ColorSwatchCurrentColor);
			}
		}
        else if(m_ColorPickerSelector.collider.Raycast(rRay, out rHit, 100.0f))
		{
			// Hovering alone stores the colour under the ray in the current swatch, while a press
			// also moves the highlight and recolours the pointer. Alpha above 0.2 skips HSL pixels
			// outside the disk.
			Color rHitPointColor = m_ColorPickerSelector.GetColorFromPosition(rHit.point, m_RGB);
			if(rHitPointColor.a > 0.2f)
			{
				m_ColorSwatchCurrentColor = rHitPointColor;

				if(Input.GetMouseButton(0))
				{
					m_CurrentColorHighlight.gameObject.transform.position = rHit.point;
					PointerScript.m_Instance.SetColor(m_ColorSwatchCurrentColor);

					if(m_RGB == false)
					{
						// Picking in HSL mode rebuilds the slider gradient around the picked
						// colour at luminosity 0.5.
						Color rHSLColor = m_ColorPickerSelector.GetPureHSLColorFromPosition(rHit.point);
						m_ColorPickerSlider.SetHSLBaseColor(rHSLColor);
					}
				}
			}
		}
	}

	public override void SetActive(bool bActive) 
	{
		// Comparing with the previous state means each sound plays only on a real change, not on
		// repeated calls with the same value.
		bool bPreviouslyActive = m_Active;
		m_Active = bActive;

		if(bActive)
		{
			m_PanelDescriptionState = DescriptionState.Open;
			m_PanelDescriptionTextSpring.m_DesiredAngle = m_DescriptionOpenAngle;
			m_PanelDescriptionRenderer.enabled = true;
			m_ColorSwatchCurrentRenderer.enabled = true;
			m_ColorSwatchPreviousRenderer.enabled = true;

			if(!bPreviouslyActive && m_Active && m_AudioSource)
			{
				m_AudioSource.PlayOneShot(m_ActivatePanelSound);
			}
		}
		else
		{
			// The renderers stay on while the panel is closing; Update hides them once the spring
			// reaches the closed angle.
			m_PanelDescriptionState = DescriptionState.Closing;
			m_PanelDescriptionTextSpring.m_DesiredAngle = m_DescriptionClosedAngle;

			ClearItemText();

			if(bPreviouslyActive && !m_Active && m_AudioSource)
			{
				m_AudioSource.PlayOneShot(m_DeactivatePanelSound);
			}
		}
	}

	public override void GetPointerTransform(out Vector3 vPos, out Vector3 vForward)
	{
		// The default pointer pose sits at m_PointerOffset, rotated with the mesh, and faces out
		// of the panel.
		Vector3 vRotatedOffset = m_Mesh.transform.rotation * m_PointerOffset;
		vPos = transform.position + vRotatedOffset;
		vForward = -m_Mesh.transform.forward;

		RaycastHit rHit;
		Ray rRay = new Ray(vPos - transform.forward, transform.forward);
		// If the ray from that pose hits the selector, the pointer snaps onto the selector surface
		// and faces out of it.
		if(m_ColorPickerSelector.collider.Raycast(rRay, out rHit, 100.0f))
		{
			vPos = rHit.point;
			vForward = -m_ColorPickerSelector.transform.forward;
		}
	}

	protected override void OnUpdateGazeBehavior(Color rPanelColor)
	{
		// Applies the given tint to every part, as Start does with the inactive colour.
		m_ColorPickerSelector.SetTintColor(rPanelColor);
		m_ColorPickerSlider.SetTintColor(rPanelColor);
		m_ColorSpaceToggle.SetButtonColor(rPanelColor);

		m_ColorPickerSelectorBorderCube.material.SetColor("_Color", rPanelColor);
		m_ColorPickerSelectorBorderCylinder.material.SetColor("_Color", rPanelColor);
	}
}
