/*
 * Drives a gaze-operated panel. A subclass calls InitPanel once, which records the base scale,
 * computes bounds and creates the pointer, panel description, info texts, decor renderers and
 * positioning data. Each frame, Update recomputes the bounds, animates the description texts on
 * damped springs, and tilts, scales and tints the mesh toward the last gaze hit. SetActive opens
 * or closes the descriptions. UpdatePanel, fed the gaze ray and hit point, moves the pointer and
 * sets the tilt axis and angle. To lay panels out, call InitForPanelMovement, then each step call
 * InitForCollisionDetection on every panel, CalculateDepenetration per pair and
 * UpdatePositioningForces.
 */
using UnityEngine;

public class BaseGazePanel : MonoBehaviour {

	public Collider m_Collider;
	public float m_PanelSensitivity = 1.0f;
	public GameObject m_Mesh;
	public Renderer m_Border;

	protected AudioSource m_AudioSource;
	public GameObject m_CustomPointerPrefab;
	protected GameObject m_CustomPointer;
	public GameObject m_CustomPointerInputPrefab;
	public AudioClip m_ActivatePanelSound;
	public AudioClip m_DeactivatePanelSound;
	public AudioClip[] m_ItemHoverSounds;
	private int m_ItemHoverSoundIndex = 0;
	public float m_PanelActivationVolume;

	public string m_PanelDescription;
	public GameObject m_PanelDescriptionPrefab;
	protected GameObject m_PanelDescriptionObject;
	protected Renderer m_PanelDescriptionRenderer;
	public Vector3 m_PanelDescriptionOffset;
	public Color m_PanelDescriptionColor;
	public InfoText[] m_InfoTexts;
	public float m_DescriptionOpenAngle;
	public enum DescriptionState {
		Open,
		Closing,
		Closed
	}
	/// <summary>
	/// Damped spring on one angle in degrees. Velocity gains stiffness times the gap minus damping
	/// times velocity on each call, without deltaTime scaling. Only the angle step uses
	/// Time.deltaTime.
	/// </summary>
	public class TextSpring
	{
		public float m_CurrentAngle;
		public float m_DesiredAngle;
		public float m_Velocity;

		public TextSpring() {}

		/// <summary>
		/// Example with current -90, desired 0, velocity 0, fK 4, fDampen 0.2: acceleration is 360,
		/// velocity becomes 360, and with deltaTime 0.016 the angle moves 5.76 to -84.24.
		/// </summary>
		public void Update(float fK, float fDampen)
		{
			float fXDiff = m_DesiredAngle - m_CurrentAngle;
			fXDiff *= fK;
			float fVDiff = m_Velocity * fDampen;
			
			float fAcceleration = fXDiff - fVDiff;
			m_Velocity += fAcceleration;
			m_CurrentAngle += (m_Velocity * Time.deltaTime);
		}
	};
	public float m_DescriptionSpringK = 4.0f;
	public float m_DescriptionSpringDampen = 0.2f;
	/// <summary>
	/// The closed angle is the alpha reference. Text alpha is (|current - closed| /
	/// m_DescriptionAlphaDistance) squared, capped at 1.
	/// </summary>
	public float m_DescriptionClosedAngle = -90.0f;
	public float m_DescriptionAlphaDistance = 90.0f;
	
	protected Vector3 m_BaseScale;
	public float m_GazeHighlightScaleMultiplier = 1.1f;
	public Color m_GazeHighlightActiveColor;
	public Color m_GazeHighlightInactiveColor;

	//Additional decor
	public GameObject[] m_Decor;
	private Renderer[] m_DecorRenderers;
	private int m_NumDecor;

	protected TextSpring m_PanelDescriptionTextSpring;
	protected TextSpring m_ItemDescriptionTextSpring;
	public bool m_ClampToBounds = false;
	public Vector3 m_PointerBounds;
	/// <summary>
	/// Pointer offset in the panel plane. It accumulates input deltas until ResetPointerOffset, and
	/// GetPointerTransform rotates it into the mesh's orientation.
	/// </summary>
	protected Vector3 m_PointerOffset;
	/// <summary>
	/// Half extents of the scaled pointer area with z forced to 0. CalculateBounds rebuilds it
	/// every frame.
	/// </summary>
	protected Vector3 m_Bounds;

	protected DescriptionState m_PanelDescriptionState;
	protected DescriptionState m_ItemDescriptionState;
	/// <summary>
	/// One percent of the open-to-closed span. With open 0 and closed -90, a closing spring within
	/// 0.9 degrees of its target counts as closed.
	/// </summary>
	protected float m_CloseAngleThreshold = 0.0f;

	protected bool m_Active = false;
	protected bool m_PointerShouldBeHidden = false;
	protected bool m_Available;
	protected GameObject m_ActiveInputObject;

	//--- Panel positioning
	public float m_BorderSphereHighlightRadius;
	/// <summary>
	/// Coarse radius for the broad test in CalculateDepenetration: the largest x or y of any sphere
	/// centre, as stored, plus one sphere diameter.
	/// </summary>
	private float m_PositioningExtent;
	public float m_PositioningSphereRadius;
	public Vector3[] m_PositioningSpheres;
	[HideInInspector]
	public Vector3[] m_PositioningSpheresTransformed;

	private Vector3 m_PositioningHome;
    private Vector3 m_PositioningVelocity;
	/// <summary>
	/// Home spring stiffness and damping, applied per call. m_DepenetrationScalar sets how hard
	/// overlapping spheres push apart.
	/// </summary>
	private float m_PositioningK = 0.5f;
	private float m_PositioningDampen = 0.1f;
	private float m_DepenetrationScalar = 200.0f;

	//--- Gaze behavior
	public bool m_UseGazeRotation;
	public float m_MaxGazeRotation = 20.0f;
    /// <summary>
    /// Set once in InitPanel from the bounds magnitude. A gaze hit this far from the panel centre
    /// gives the full m_MaxGazeRotation.
    /// </summary>
    protected float m_MaxGazeOffsetDistance;
    protected Vector3 m_GazeRotationAxis;
    protected float m_GazeRotationAngle;
    public float m_GazeActivateSpeed = 8.0f;
    /// <summary>
    /// Ramps between 0 and 1 at m_GazeActivateSpeed per second toward m_Active. It blends tilt,
    /// border colour and scale.
    /// </summary>
    protected float m_GazeActivePercent = 0.0f;

	public Vector3 GetBounds()
	{
		return m_Bounds;
	}

	public float GetPositioningExtent()
	{
		return m_PositioningExtent;
	}

	public bool ShouldPointerBeHidden()
	{
		return m_PointerShouldBeHidden;
	}

	public bool IsAvailable()
	{
		return m_Available;
	}

	/// <summary>
	/// Halves the pointer bounds after scaling x and y by the local scale. For example, pointer
	/// bounds (2, 1) at scale (1.5, 1.5) give (1.5, 0.75, 0). Because this runs every frame, the
	/// bounds follow the highlight scale.
	/// </summary>
	protected virtual void CalculateBounds()
	{
		Vector3 vLocalScale = transform.localScale;
		m_Bounds = m_PointerBounds;
		m_Bounds.x *= vLocalScale.x;
		m_Bounds.y *= vLocalScale.y;
		m_Bounds *= 0.5f;
		m_Bounds.z = 0.0f;
	}

	/// <summary>
	/// Must run before the first Update, because the description springs used there are created
	/// here. m_InfoTexts, m_Decor and m_PositioningSpheres are read by Length, and m_Mesh is needed
	/// whenever a pointer, description or info text is created.
	/// </summary>
	protected void InitPanel()
	{
		m_BaseScale = transform.localScale;
		CalculateBounds();

		if(m_CustomPointerPrefab)
		{
			m_CustomPointer = (GameObject) Instantiate(m_CustomPointerPrefab);
			// Parenting to the mesh makes the pointer tilt with the mesh, and UpdatePanel's local
			// clamp acts in mesh space.
			m_CustomPointer.transform.parent = m_Mesh.transform;
			m_CustomPointer.SetActive(false);
		}
		
		if(m_PanelDescriptionPrefab != null)
		{
			m_PanelDescriptionObject = (GameObject) Instantiate(m_PanelDescriptionPrefab);
			m_PanelDescriptionObject.transform.position = m_Mesh.transform.position;
			m_PanelDescriptionObject.transform.rotation = m_Mesh.transform.rotation;
			m_PanelDescriptionObject.transform.parent = transform;
			m_PanelDescriptionRenderer = m_PanelDescriptionObject.renderer;
			m_PanelDescriptionRenderer.material.SetColor("_Color", m_PanelDescriptionColor);
			m_PanelDescriptionRenderer.enabled = false;

			TextMesh textMesh = m_PanelDescriptionObject.GetComponent<TextMesh>();
			textMesh.text = m_PanelDescription;
		}

		//Create item description texts
		for(int i = 0; i < m_InfoTexts.Length; ++i)
		{
			m_InfoTexts[i].m_Object = (GameObject) Instantiate(m_InfoTexts[i].m_Prefab);
			m_InfoTexts[i].m_Object.transform.position = m_Mesh.transform.position;
			m_InfoTexts[i].m_Object.transform.rotation = m_Mesh.transform.rotation;
			m_InfoTexts[i].m_Object.transform.parent = transform;
			m_InfoTexts[i].m_Renderer = m_InfoTexts[i].m_Object.renderer;
			m_InfoTexts[i].m_Renderer.material.SetColor("_Color", m_InfoTexts[i].m_Color);
			m_InfoTexts[i].m_Renderer.enabled = false;
			m_InfoTexts[i].m_TextMesh = m_InfoTexts[i].m_Object.GetComponent<TextMesh>();
		}

		// The springs start at angle 0 aiming at the closed angle. In the Closing state,
		// UpdateDescriptions lets them settle and then marks them Closed.
		m_PanelDescriptionState = DescriptionState.Closing;
		m_ItemDescriptionState = DescriptionState.Closing;
		m_CloseAngleThreshold = Mathf.Abs(m_DescriptionOpenAngle - m_DescriptionClosedAngle) * 0.01f;

		m_PanelDescriptionTextSpring = new TextSpring();
		m_PanelDescriptionTextSpring.m_DesiredAngle = m_DescriptionClosedAngle;
		m_ItemDescriptionTextSpring = new TextSpring();
		m_ItemDescriptionTextSpring.m_DesiredAngle = m_DescriptionClosedAngle;

		m_NumDecor = m_Decor.Length;
		if(m_NumDecor > 0)
		{
			m_DecorRenderers = new Renderer[m_NumDecor];
			for(int i = 0; i < m_NumDecor; ++i)
			{
				m_DecorRenderers[i] = m_Decor[i].renderer;
			}
		}

		m_AudioSource = GetComponent<AudioSource>();
				
		m_Active = false;
		m_Available = true;
		m_ActiveInputObject = null;

		// Holds world-space sphere centres. InitForCollisionDetection fills them before each
		// depenetration pass.
		m_PositioningSpheresTransformed = new Vector3[m_PositioningSpheres.Length];
		for(int i = 0; i < m_PositioningSpheresTransformed.Length; i++)
		{
			m_PositioningSpheresTransformed[i] = new Vector3();
			m_PositioningExtent = Mathf.Max( m_PositioningExtent, 
				Mathf.Max(m_PositioningSpheres[i].x, m_PositioningSpheres[i].y) );
		}
		// Example with spheres at (0.5, 0.2) and (-0.5, 0.3) and radius 0.1: the maximum is 0.5,
		// plus 0.2 gives an extent of 0.7.
		m_PositioningExtent += m_PositioningSphereRadius * 2.0f;

		m_MaxGazeOffsetDistance = m_Bounds.magnitude;
	}

	public void ResetPointerOffset()
	{
		m_PointerOffset = Vector3.zero;
	}

	/// <summary>
	/// Deltas are scaled by m_PanelSensitivity. Clamping to plus or minus the bounds happens only
	/// when m_ClampToBounds is set. For example, with sensitivity 2 and bounds x 1.5, a delta of 1
	/// from x 0.5 clamps to 1.5.
	/// </summary>
	public void UpdatePointerOffset(float fXDelta, float fYDelta)
	{
		m_PointerOffset.x = m_PointerOffset.x + (fXDelta * m_PanelSensitivity);
		m_PointerOffset.y = m_PointerOffset.y + (fYDelta * m_PanelSensitivity);

		if(m_ClampToBounds)
		{
			m_PointerOffset.x = Mathf.Clamp(m_PointerOffset.x, -m_Bounds.x, m_Bounds.x);
			m_PointerOffset.y = Mathf.Clamp(m_PointerOffset.y, -m_Bounds.y, m_Bounds.y);
		}
	}

	/// <summary>
	/// The offset is rotated by the mesh rotation but added to the root's position. The forward
	/// direction points out of the mesh's back face.
	/// </summary>
	public virtual void GetPointerTransform(out Vector3 vPos, out Vector3 vForward)
	{
		Vector3 pointerOffset = m_Mesh.transform.rotation * m_PointerOffset;
		vPos = transform.position + pointerOffset;
		vForward = -m_Mesh.transform.forward;
	}

	void Update()
	{
		// Bounds come first so the description placement below uses this frame's scale.
		CalculateBounds();
		UpdateDescriptions();
		UpdateGazeBehavior();
	}

	protected void UpdateDescriptions()
	{
		//Update panel description
		if(m_PanelDescriptionState != DescriptionState.Closed &&
		   m_PanelDescriptionObject != null)
		{
			// Runs only until the text reaches Closed, so closed panels skip the spring and
			// material work.
			m_PanelDescriptionTextSpring.Update(m_DescriptionSpringK, m_DescriptionSpringDampen);
			
			Quaternion rot = Quaternion.Euler(0.0f, m_PanelDescriptionTextSpring.m_CurrentAngle, 0.0f);
			m_PanelDescriptionObject.transform.rotation = m_Mesh.transform.rotation * rot;
			
			// Bounds times offset fractions. Offset (1, 1.2) with bounds (1.5, 0.75) puts the text
			// at (1.5, 0.9) in mesh space.
			Vector3 pos = m_Bounds;
			pos.x *= m_PanelDescriptionOffset.x;
			pos.y *= m_PanelDescriptionOffset.y;
			Vector3 offset = m_Mesh.transform.rotation * pos;
			m_PanelDescriptionObject.transform.position = m_Mesh.transform.position + offset;
			
			float fColorDiff = Mathf.Abs(m_PanelDescriptionTextSpring.m_CurrentAngle - m_DescriptionClosedAngle);
			Color col = m_PanelDescriptionColor;
			// Example: angle -45 with closed -90 and alpha distance 90 gives a ratio of 0.5 and an
			// alpha of 0.25.
			float fAlphaRatio = fColorDiff / m_DescriptionAlphaDistance;
			col.a = Mathf.Min(fAlphaRatio * fAlphaRatio, 1.0f);
			m_PanelDescriptionRenderer.material.SetColor("_Color", col);
			
			if(m_PanelDescriptionState == DescriptionState.Closing)
			{
				float fAngleDiff = m_PanelDescriptionTextSpring.m_DesiredAngle - m_PanelDescriptionTextSpring.m_CurrentAngle;
				// The renderer is disabled only once the spring is near its target, so the
				// fade-out plays fully first.
				if(Mathf.Abs(fAngleDiff) <= m_CloseAngleThreshold)
				{
					m_PanelDescriptionRenderer.enabled = false;
					m_PanelDescriptionState = DescriptionState.Closed;
				}
			}
		}

		//Update item description
		if(m_ItemDescriptionState != DescriptionState.Closed)
		{
			m_ItemDescriptionTextSpring.Update(m_DescriptionSpringK, m_DescriptionSpringDampen);
			
			//Update color
			float fColorDiff = Mathf.Abs(m_ItemDescriptionTextSpring.m_CurrentAngle - m_DescriptionClosedAngle);
			float fAlphaRatio = fColorDiff / m_DescriptionAlphaDistance;
			float fAlpha = Mathf.Min(fAlphaRatio * fAlphaRatio, 1.0f);

			// All info text rows share one spring, one rotation and one alpha. Only their
			// positions differ.
			Quaternion rot = m_Mesh.transform.rotation * Quaternion.Euler(0.0f, m_ItemDescriptionTextSpring.m_CurrentAngle, 0.0f);
			for(int i = 0; i < m_InfoTexts.Length; ++i)
			{
				Vector3 pos = m_Bounds;
				pos.x *= m_InfoTexts[i].m_Offset.x;
				pos.y *= m_InfoTexts[i].m_Offset.y;
				Vector3 offset = m_Mesh.transform.rotation * pos;

				m_InfoTexts[i].m_Object.transform.position = m_Mesh.transform.position + offset;
				m_InfoTexts[i].m_Object.transform.rotation = rot;

				Color col = m_InfoTexts[i].m_Color;
				col.a = fAlpha;
				m_InfoTexts[i].m_Renderer.material.SetColor("_Color", col);
			}
			
			if(m_ItemDescriptionState == DescriptionState.Closing)
			{
				float fAngleDiff = m_ItemDescriptionTextSpring.m_DesiredAngle - m_ItemDescriptionTextSpring.m_CurrentAngle;
				if(Mathf.Abs(fAngleDiff) <= m_CloseAngleThreshold)
				{
					for(int i = 0; i < m_InfoTexts.Length; ++i)
					{
						m_InfoTexts[i].m_Renderer.enabled = false;
					}
					m_ItemDescriptionState = DescriptionState.Closed;
				}
			}
		}
	}

	protected void UpdateGazeBehavior()
	{
		if(m_UseGazeRotation && m_Mesh)
		{
			float fOldGazePercent = m_GazeActivePercent;
			
			// Example: at speed 8 the ramp goes from 0 to 1 in 0.125 seconds.
			float fDelta = m_GazeActivateSpeed * Time.deltaTime;
			if(m_Active)
			{
				m_GazeActivePercent = Mathf.Min(m_GazeActivePercent + fDelta, 1.0f);
			}
			else
			{
				m_GazeActivePercent = Mathf.Max(m_GazeActivePercent - fDelta, 0.0f);
			}
			
			// Uses the previous value, so nothing is touched on the frame the ramp leaves 0. After
			// the frame that brings it back to 0, the mesh is left alone.
			if(fOldGazePercent > 0)
			{
				//Update rotation
				float fNewRotAngle = m_GazeRotationAngle * m_GazeActivePercent;
				Quaternion newRot = Quaternion.AngleAxis(fNewRotAngle, m_GazeRotationAxis);
				// Tilt is applied on top of the root rotation, so the mesh leans relative to the
				// panel.
				m_Mesh.transform.rotation = newRot * transform.rotation;
				
				Color col = Color.Lerp(m_GazeHighlightInactiveColor, m_GazeHighlightActiveColor, m_GazeActivePercent);
				m_Border.material.SetColor("_Color", col);
				
				//Update scale
				if(fOldGazePercent < 1.0f)
				{
					float fScale = m_GazeActivePercent * (m_GazeHighlightScaleMultiplier - 1.0f);
					transform.localScale = m_BaseScale * (1.0f + fScale);
				}

				OnUpdateGazeBehavior(col);

				//Update additional decoration materials
				if(m_NumDecor > 0)
				{
					for(int i = 0; i < m_NumDecor; ++i)
					{
						m_DecorRenderers[i].material.SetColor("_Color", col);
					}
				}
			}
		}
	}

	protected virtual void OnUpdateGazeBehavior(Color rPanelColor) {}

	/// <summary>
	/// Opening the description runs on every true call. The pointer and sound change only on a real
	/// off-to-on or on-to-off edge. Deactivating also closes the item texts.
	/// </summary>
	public virtual void SetActive(bool bActive)
	{
		bool bOldActive = m_Active;
		m_Active = bActive;
		// Without a description object, activation still shows the pointer and plays the sound.
		if(bActive)
		{
			m_PanelDescriptionState = DescriptionState.Open;
			m_PanelDescriptionTextSpring.m_DesiredAngle = m_DescriptionOpenAngle;
			if(m_PanelDescriptionRenderer)
			{
				m_PanelDescriptionRenderer.enabled = true;
			}

			if(!bOldActive && m_Active)
			{
				if(m_CustomPointer)
				{
					m_CustomPointer.SetActive(true);
				}
				if(m_AudioSource)
				{
					m_AudioSource.PlayOneShot(m_ActivatePanelSound, m_PanelActivationVolume);
				}
			}
		}
		else
		{
			m_PanelDescriptionState = DescriptionState.Closing;
			m_PanelDescriptionTextSpring.m_DesiredAngle = m_DescriptionClosedAngle;
			ClearItemText();
			if(bOldActive && !m_Active)
			{
				if(m_CustomPointer)
				{
					m_CustomPointer.SetActive(false);
				}
				if(m_AudioSource)
				{
					m_AudioSource.PlayOneShot(m_DeactivatePanelSound, m_PanelActivationVolume);
				}
				m_ActiveInputObject = null;
			}
		}
	}

	/// <summary>
	/// Row 0 of m_InfoTexts holds the main text. Null or empty text, or no rows, starts closing the
	/// item texts unless they are already closed.
	/// </summary>
	protected void SetItemMainText(string sText, bool bPlayAudio = true)
	{
		int numRows = m_InfoTexts.Length;
		if(sText != null && !sText.Equals(string.Empty) && numRows > 0)
		{
			// A hover sound plays only when the text opens or changes, and only with an audio
			// source and at least one clip in m_ItemHoverSounds.
			if(bPlayAudio && m_AudioSource && m_ItemHoverSounds.Length > 0 && (m_ItemDescriptionState != DescriptionState.Open ||
			   !sText.Equals(m_InfoTexts[0].m_TextMesh.text)))
			{
				m_AudioSource.PlayOneShot(m_ItemHoverSounds[m_ItemHoverSoundIndex]);
				m_ItemHoverSoundIndex++;
				// The hover clip index wraps, so with three clips they play in the order 0, 1, 2,
				// 0.
				m_ItemHoverSoundIndex %= m_ItemHoverSounds.Length;
			}

			m_InfoTexts[0].m_TextMesh.text = sText;

			m_ItemDescriptionState = DescriptionState.Open;
			m_ItemDescriptionTextSpring.m_DesiredAngle = m_DescriptionOpenAngle;
			m_InfoTexts[0].m_Renderer.enabled = true;
		}
		else
		{
			//Hide description
			if(m_ItemDescriptionState != DescriptionState.Closed)
			{
				m_ItemDescriptionState = DescriptionState.Closing;
				m_ItemDescriptionTextSpring.m_DesiredAngle = m_DescriptionClosedAngle;
			}
		}
	}

	/// <summary>
	/// Rows past the last one are ignored.
	/// </summary>
	protected void SetItemExtraText(string sText, int iRow)
	{
		int numRows = m_InfoTexts.Length;
		if(numRows > 0 && iRow <= numRows - 1)
		{
		    m_InfoTexts[iRow].m_TextMesh.text = sText;
        	m_InfoTexts[iRow].m_Renderer.enabled = true;
		}
	}

	public void ClearItemText()
	{
		SetItemMainText(null, true);
		ClearItemExtraText();
	}

	/// <summary>
	/// Starts at 1 because row 0 belongs to SetItemMainText. Every extra row gets an empty string.
	/// </summary>
	protected void ClearItemExtraText()
	{
		for(int i = 1; i < m_InfoTexts.Length; i++)
		{
			SetItemExtraText(string.Empty, i);
		}
	}

	public virtual void UpdatePanel(Vector3 vToPanel, Vector3 vHitPoint)
	{
		// With the trigger up, the active input object is dropped, ending any slider drag. With it
		// down, an input prefab is spawned at the pointer, or at the pointer's first child if it
		// has one.
		if(!Cardboard.SDK.CardboardTriggered)
		{
			m_ActiveInputObject = null;
		}
		else
		{
			if(m_CustomPointer != null && m_CustomPointerInputPrefab != null)
			{
				Vector3 vPointerWorldPos = m_CustomPointer.transform.position;
				Quaternion qPointerWorldRot = m_CustomPointer.transform.rotation;

				if(m_CustomPointer.transform.childCount > 0)
				{
					vPointerWorldPos = m_CustomPointer.transform.GetChild(0).position;
					qPointerWorldRot = m_CustomPointer.transform.GetChild(0).rotation;
				}
				Instantiate(m_CustomPointerInputPrefab, vPointerWorldPos, qPointerWorldRot);
			}
		}
		if(m_CustomPointer != null)
		{
			m_CustomPointer.transform.position = vHitPoint;
			m_CustomPointer.transform.rotation = m_Border.transform.rotation;
			
			//Soft clamp position
			Vector3 vLocalPos = m_CustomPointer.transform.localPosition;
			vLocalPos.x = Mathf.Clamp(vLocalPos.x, -0.9f, 0.9f);
			vLocalPos.y = Mathf.Clamp(vLocalPos.y, -0.9f, 0.9f);
			vLocalPos.z = 0.0f;
			m_CustomPointer.transform.localPosition = vLocalPos;
		}

		if(m_UseGazeRotation)
		{
			Vector3 vToIntersection = vHitPoint - transform.position;
			float fOffsetAmount = vToIntersection.magnitude;
			vToIntersection.Normalize();
			// Axis is perpendicular to both the reversed gaze ray and the direction from centre to
			// hit.
			m_GazeRotationAxis = Vector3.Cross(-vToPanel, vToIntersection);
			m_GazeRotationAxis.Normalize();
			// Example: a hit 0.75 from centre, with max distance 1.5 and max rotation 20, tilts 10
			// degrees.
			m_GazeRotationAngle = (fOffsetAmount / m_MaxGazeOffsetDistance) * m_MaxGazeRotation;
		}
	}

	/// <summary>
	/// Moves the knob to vPos, then clamps it onto the slider's local x axis. Example: mesh scale 2
	/// and local x 0.5 give a value of 0.75. The slider then becomes the active input object until
	/// the trigger is released.
	/// </summary>
	protected void SelectAndPositionSlider(ref BaseToolSlider rSlider, ref Vector3 vPos)
	{
		rSlider.m_Nob.transform.position = vPos;

		//Clamp to slider
		Vector3 vTestPos = rSlider.m_Nob.transform.localPosition;
		float fHalfScale = 0.5f * rSlider.m_MeshScale.x;
		vTestPos.x = Mathf.Clamp(vTestPos.x, -fHalfScale, fHalfScale);
		vTestPos.y = 0.0f;
		vTestPos.z = 0.0f;
		rSlider.m_Nob.transform.localPosition = vTestPos;

		//Update slider value
		float fSliderValue = (vTestPos.x / rSlider.m_MeshScale.x) + 0.5f;
		rSlider.UpdateValue(fSliderValue);
		
		//Store active slider
		m_ActiveInputObject = rSlider.gameObject;
	}

	public void InitForPanelMovement()
	{
		// Current position becomes home, and UpdatePositioningForces springs back to it.
		m_PositioningHome = transform.position;
		m_PositioningVelocity.Set(0.0f, 0.0f, 0.0f);
	}

	/// <summary>
	/// Must run on every panel before any CalculateDepenetration in the same step, because that
	/// method reads the other panel's transformed spheres.
	/// </summary>
	public void InitForCollisionDetection()
	{
		//Transform positioning spheres
		for(int i = 0; i < m_PositioningSpheresTransformed.Length; i++)
		{
			m_PositioningSpheresTransformed[i] = transform.TransformPoint(m_PositioningSpheres[i]);
		}
	}

	/// <summary>
	/// Pushes only this panel, so both orderings of a pair must be called. After the broad extent
	/// test, every overlapping sphere pair adds a push along the centre-to-centre line. Example:
	/// radii 0.1 each at distance 0.15 overlap by 0.05, adding 0.05 × 200 × deltaTime.
	/// </summary>
	public void CalculateDepenetration(ref BaseGazePanel rOther)
	{
		Vector3 vDiff = transform.position - rOther.transform.position;
		
		Vector3 vToThis = vDiff;
		// If the two panels share a position, Normalize leaves a zero vector and no push is added.
		vToThis.Normalize();

		float fDistRadius = m_PositioningExtent + rOther.GetPositioningExtent();
		if(vDiff.sqrMagnitude < fDistRadius * fDistRadius)
		{
			float fTotalRadii = m_PositioningSphereRadius + rOther.m_PositioningSphereRadius;
			float fTotalRadiiSq = fTotalRadii * fTotalRadii;
			for(int i = 0; i < m_PositioningSpheresTransformed.Length; i++)
			{
				for(int j = 0; j < rOther.m_PositioningSpheresTransformed.Length; j++)
				{
					Vector3 vSphereDiff = rOther.m_PositioningSpheresTransformed[j] - m_PositioningSpheresTransformed[i];
					if(vSphereDiff.sqrMagnitude < fTotalRadiiSq)
					{
						float fSphereDist = vSphereDiff.magnitude;
						float fSphereDepenetrationDist = fTotalRadii - fSphereDist;
						
						m_PositioningVelocity += (vToThis * fSphereDepenetrationDist * m_DepenetrationScalar * Time.deltaTime);
					}
				}
			}
		}
	}

	/// <summary>
	/// Spring pull toward home minus damping is added to velocity per call, then position moves by
	/// velocity times deltaTime. Depenetration velocity gathered this step is consumed here.
	/// </summary>
	public void UpdatePositioningForces()
	{
		Vector3 force = m_PositioningHome - this.transform.position;
		force *= m_PositioningK;
		
		Vector3 dampeningForce = m_PositioningVelocity * m_PositioningDampen;
		
		Vector3 vAcceleration = force - dampeningForce;
		
		m_PositioningVelocity += vAcceleration;
		
		Vector3 pos = transform.position;
		pos += (m_PositioningVelocity * Time.deltaTime);
		transform.position = pos;
	}
}
