/*
 * Visual behaviour for a tool button. Awake applies the texture, creates an optional hidden
 * description child and records the base z and scale. ButtonHover, ButtonPressed and
 * ButtonUntouched shift the button along local z and scale it, and a press counts only from Hover.
 * SetDescriptionActive sets a state that Update animates by growing or shrinking the description's
 * z scale. Subclasses hook in through the virtual On methods.
 */
using UnityEngine;

public class BaseToolButton : MonoBehaviour {

	public Texture2D m_ButtonTexture;
	public bool m_ToggleButton = false;
	protected bool m_ToggleActive = false;
	/// <summary>
	/// Mirrored into the material's _Activated float by SetButtonSelected.
	/// </summary>
	protected bool m_ButtonSelected;

	public string m_ButtonDescription;
	public string m_ButtonDescriptionExtra;
	protected enum ClickState
	{
		Untouched,
		Hover,
		Clicked
	};
	/// <summary>
	/// Untouched to Hover to Clicked. Re-hovering a clicked button returns it to Hover.
	/// </summary>
	protected ClickState m_ClickState;
	protected float m_ZAdjustBase;
	public float m_ZAdjustHover = -0.02f;
	public float m_ZAdjustClick = 0.05f;
	protected Vector3 m_ScaleBase;
	public float m_HoverScale = 1.1f;
	protected bool m_UseScale;

	public GameObject m_DescriptionPrefab;
	protected GameObject m_Description;
	protected ButtonDescriptionScript m_DescriptionScript;
	/// <summary>
	/// Runs from 0 to 1 and is written directly as the description's z scale.
	/// </summary>
	protected float m_DescriptionActivateTimer = 0.0f;
	public float m_DescriptionActivateSpeed = 12.0f;
	protected enum DescriptionActiveState
	{
		Deactivated,
		Activating,
		Active,
		Deactivating
	};
	protected DescriptionActiveState m_CurrentDescriptionState;

	void Awake()
	{
		m_ButtonSelected = false;

		renderer.material.mainTexture = m_ButtonTexture;

		if(m_DescriptionPrefab != null)
		{
			m_Description = (GameObject) Instantiate(m_DescriptionPrefab, transform.position, transform.rotation);
			m_Description.transform.parent = transform;
			m_Description.transform.localScale = Vector3.one;
			
			m_DescriptionScript = m_Description.GetComponent<ButtonDescriptionScript>();
			if(m_DescriptionScript)
			{
				m_DescriptionScript.SetDescription(m_ButtonDescription, m_ButtonDescriptionExtra);
			}
			m_Description.SetActive(false);
		}

		m_ClickState = ClickState.Untouched;
		m_ZAdjustBase = transform.localPosition.z;
		m_ScaleBase = transform.localScale;
		// Scaling is skipped when the hover scale is within 0.001 of 1. For example, 1.0005
		// disables it.
		m_UseScale = (Mathf.Abs(m_HoverScale - 1.0f) > 0.001f);
	}

	/// <summary>
	/// Re-captures the scale and replaces the z base recorded in Awake, for buttons repositioned
	/// after creation.
	/// </summary>
	public virtual void LateInitButton(float fZBase)
	{
		m_ScaleBase = transform.localScale;
		m_ZAdjustBase = fZBase;
	}

	public void SetButtonTexture(ref Texture2D rTexture)
	{
		m_ButtonTexture = rTexture;
		renderer.material.mainTexture = rTexture;
	}

	public virtual void SetButtonSelected(bool bSelected)
	{
		m_ButtonSelected = bSelected;

		if (bSelected)
		{
			renderer.material.SetFloat("_Activated", 1.0f);
		}
		else
		{
			renderer.material.SetFloat("_Activated", 0.0f);
		}
	}

	/// <summary>
	/// Only reverses a state heading the other way, and the timer carries over, so toggling
	/// mid-fade continues from the current size. The activation hook runs only if a description
	/// object exists.
	/// </summary>
	public void SetDescriptionActive(bool bActive)
	{
		if(!bActive)
		{
			if(m_CurrentDescriptionState == DescriptionActiveState.Activating ||
			   m_CurrentDescriptionState == DescriptionActiveState.Active)
			{
				m_CurrentDescriptionState = DescriptionActiveState.Deactivating;
			}
		}
		else
		{
			if(m_CurrentDescriptionState == DescriptionActiveState.Deactivating ||
				m_CurrentDescriptionState == DescriptionActiveState.Deactivated)
			{
				m_CurrentDescriptionState = DescriptionActiveState.Activating;
				if(m_Description)
				{
					m_Description.SetActive(true);
					OnDescriptionActivated();
				}
			}
		}
	}

	protected virtual void OnDescriptionActivated() {}
	protected virtual void OnDescriptionDeactivated() {}

	private void Update()
	{
		OnUpdate();

		if(m_Description)
		{
			// At speed 12 a full open or close takes about 0.083 seconds.
			float fDelta = m_DescriptionActivateSpeed * Time.deltaTime;
			if(m_CurrentDescriptionState == DescriptionActiveState.Activating)
			{
				m_DescriptionActivateTimer = Mathf.Min(m_DescriptionActivateTimer + fDelta, 1.0f);
				
				Vector3 vScale = m_Description.transform.localScale;
				vScale.z = m_DescriptionActivateTimer;
				m_Description.transform.localScale = vScale;
				
				if(m_DescriptionActivateTimer >= 1.0f)
				{
					m_CurrentDescriptionState = DescriptionActiveState.Active;
				}
			}
			else if(m_CurrentDescriptionState == DescriptionActiveState.Deactivating)
			{
				m_DescriptionActivateTimer = Mathf.Max(m_DescriptionActivateTimer - fDelta, 0.0f);
				
				Vector3 vScale = m_Description.transform.localScale;
				vScale.z = m_DescriptionActivateTimer;
				m_Description.transform.localScale = vScale;
				
				if(m_DescriptionActivateTimer <= 0.0f)
				{
					m_CurrentDescriptionState = DescriptionActiveState.Deactivated;
					// Hidden only once fully shrunk, so the close animation completes first.
					m_Description.SetActive(false);
					OnDescriptionDeactivated();
				}
			}
		}
	}

	protected virtual void OnUpdate() {}

	public void SetButtonColor(Color rColor)
	{
		renderer.material.SetColor("_Color", rColor);
	}

	public void ButtonHover()
	{
		if(m_ClickState != ClickState.Hover)
		{
			Vector3 vPos = transform.localPosition;
			vPos.z = m_ZAdjustBase + m_ZAdjustHover;
			transform.localPosition = vPos;
			if(m_UseScale)
			{
				transform.localScale = m_ScaleBase * m_HoverScale;
			}
			m_ClickState = ClickState.Hover;
		}
	}

	/// <summary>
	/// Returns true only from Hover. A second press without a new hover returns false and leaves
	/// the button unchanged.
	/// </summary>
	public bool ButtonPressed()
	{
		if(m_ClickState == ClickState.Hover)
		{
			OnButtonPressed();

			Vector3 vPos = transform.localPosition;
			vPos.z = m_ZAdjustBase + m_ZAdjustClick;
			transform.localPosition = vPos;

			if(m_UseScale)
			{
				transform.localScale = m_ScaleBase * m_HoverScale;
			}
			m_ClickState = ClickState.Clicked;
			return true;
		}
		return false;
	}

	protected virtual void OnButtonPressed() {}

	/// <summary>
	/// Restores the base z and scale once. Repeated calls while untouched do nothing.
	/// </summary>
	public void ButtonUntouched()
	{
		if(m_ClickState != ClickState.Untouched)
		{
			Vector3 vPos = transform.localPosition;
			vPos.z = m_ZAdjustBase;
			transform.localPosition = vPos;
			if(m_UseScale)
			{
				transform.localScale = m_ScaleBase;
			}
			m_ClickState = ClickState.Untouched;
		}
	}
}
