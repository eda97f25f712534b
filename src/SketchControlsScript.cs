using UnityEngine;

/// <summary>
/// The viewer's controls, run by AppStateMachine every frame: the fade from black, gallery
/// auto-play, the gaze panels and painting on the sketch surface.
/// </summary>
public class SketchControlsScript : MonoBehaviour
{
	public static SketchControlsScript m_Instance = null;

	public Transform m_Canvas;
	public GameObject m_SketchSurface;
	public Transform m_Head;

	public Renderer m_FadeRenderer;
	public float m_FadeDuration = 1.0f;

	public float m_DrawSpeed;
	public float m_MaxDrawTime = 30.0f;
	public float m_RewindSpeed;

	public string[] m_GallerySketches = new string[0];
	public float m_AutoPlayPause;

	public BaseGazePanel[] m_Panels = new BaseGazePanel[0];

	Vector3 m_CanvasHomePosition;

	bool m_FadeStarted;
	bool m_Fading;
	float m_FadeTimer;

	bool m_AutoPlay;
	float m_AutoPlayTimer;
	int m_GalleryIndex;

	BaseGazePanel m_ActivePanel;

	void Awake()
	{
		m_Instance = this;
		m_CanvasHomePosition = m_Canvas.position;
	}

	void Start()
	{
		SketchMemoryScript.m_Instance.SetRewindSpeed(m_RewindSpeed);
		for (int i = 0; i < m_Panels.Length; ++i)
		{
			m_Panels[i].InitForPanelMovement();
		}
	}

	/// <summary>
	/// AppStateMachine calls this from Start and again on leaving FadeFromBlack; only the first
	/// call starts the fade, so it runs once.
	/// </summary>
	public void StartFadeFromInit()
	{
		if (!m_FadeStarted)
		{
			m_FadeStarted = true;
			m_Fading = true;
			m_FadeTimer = 0.0f;
			SetFadeAlpha(1.0f);
		}
	}

	void SetFadeAlpha(float fAlpha)
	{
		Color rColor = m_FadeRenderer.material.color;
		rColor.a = fAlpha;
		m_FadeRenderer.material.color = rColor;
	}

	public void ResetDrawSpeed()
	{
		SketchMemoryScript.m_Instance.SetDrawSpeed(m_DrawSpeed, m_MaxDrawTime);
	}

	public void SetSketchOrigin(Vector3 vOrigin)
	{
		m_Canvas.position = vOrigin;
	}

	public void ResetSketchOrigin()
	{
		m_Canvas.position = m_CanvasHomePosition;
	}

	public void EnableAutoPlay()
	{
		m_AutoPlay = true;
		m_AutoPlayTimer = 0.0f;
	}

	public BaseGazePanel GetActivePanel()
	{
		return m_ActivePanel;
	}

	public void UpdateControls()
	{
		UpdateFade();
		UpdateAutoPlay();
		UpdatePanels();
		UpdatePainting();
	}

	void UpdateFade()
	{
		if (m_Fading)
		{
			m_FadeTimer += Time.deltaTime;
			float fAlpha = (m_FadeDuration > 0.0f) ? 1.0f - Mathf.Clamp01(m_FadeTimer / m_FadeDuration) : 0.0f;
			SetFadeAlpha(fAlpha);
			if (fAlpha <= 0.0f)
			{
				m_Fading = false;
				m_FadeRenderer.enabled = false;
			}
		}
	}

	/// <summary>
	/// The pause counts only while an import may start; any import or intro step restarts it.
	/// </summary>
	void UpdateAutoPlay()
	{
		AppStateMachine rApp = AppStateMachine.m_Instance;
		if (!m_AutoPlay || m_GallerySketches.Length == 0 || !rApp.CanLoadImport() || rApp.IsImporting())
		{
			m_AutoPlayTimer = 0.0f;
			return;
		}

		m_AutoPlayTimer += Time.deltaTime;
		if (m_AutoPlayTimer >= m_AutoPlayPause)
		{
			rApp.SetSketchToLoad(m_GallerySketches[m_GalleryIndex]);
			rApp.SetDesiredState(AppStateMachine.AppState.ImportingRewind);
			m_GalleryIndex = (m_GalleryIndex + 1) % m_GallerySketches.Length;
			m_AutoPlayTimer = 0.0f;
		}
	}

	/// <summary>
	/// The nearest available panel under the view ray holds the gaze and places the pointer. Then
	/// every panel is pushed apart from the others and pulled back toward its home.
	/// </summary>
	void UpdatePanels()
	{
		Ray rViewRay = new Ray(m_Head.position, m_Head.forward);
		BaseGazePanel rNewPanel = null;
		RaycastHit rPanelHit = new RaycastHit();
		RaycastHit rHit;
		for (int i = 0; i < m_Panels.Length; ++i)
		{
			if (m_Panels[i].IsAvailable() && m_Panels[i].m_Collider.Raycast(rViewRay, out rHit, float.MaxValue))
			{
				if (rNewPanel == null || rHit.distance < rPanelHit.distance)
				{
					rNewPanel = m_Panels[i];
					rPanelHit = rHit;
				}
			}
		}

		if (rNewPanel != m_ActivePanel)
		{
			if (m_ActivePanel != null)
			{
				m_ActivePanel.SetActive(false);
			}
			if (rNewPanel != null)
			{
				rNewPanel.SetActive(true);
				rNewPanel.ResetPointerOffset();
			}
			m_ActivePanel = rNewPanel;
		}

		bool bHidePointer = false;
		if (m_ActivePanel != null)
		{
			m_ActivePanel.UpdatePointerOffset(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
			Vector3 vPos;
			Vector3 vForward;
			m_ActivePanel.GetPointerTransform(out vPos, out vForward);
			PointerScript.m_Instance.transform.position = vPos;
			PointerScript.m_Instance.transform.forward = vForward;
			m_ActivePanel.UpdatePanel(rViewRay.direction, rPanelHit.point);
			bHidePointer = m_ActivePanel.ShouldPointerBeHidden();
		}
		PointerScript.m_Instance.renderer.enabled = !bHidePointer;

		for (int i = 0; i < m_Panels.Length; ++i)
		{
			m_Panels[i].InitForCollisionDetection();
		}
		for (int i = 0; i < m_Panels.Length; ++i)
		{
			for (int j = 0; j < m_Panels.Length; ++j)
			{
				if (i != j)
				{
					BaseGazePanel rOther = m_Panels[j];
					m_Panels[i].CalculateDepenetration(ref rOther);
				}
			}
		}
		for (int i = 0; i < m_Panels.Length; ++i)
		{
			m_Panels[i].UpdatePositioningForces();
		}
	}

	/// <summary>
	/// With no panel in the gaze and the app in its Standard state, the pointer sits on the sketch
	/// surface and the trigger paints: a stroke begins on the first held frame, follows the pointer
	/// on each held frame and ends on release or when painting stops being allowed.
	/// </summary>
	void UpdatePainting()
	{
		PointerScript rPointer = PointerScript.m_Instance;
		AppStateMachine rApp = AppStateMachine.m_Instance;
		bool bPaint = false;
		Vector3 vSurfaceNormal = -m_SketchSurface.transform.forward;

		if (m_ActivePanel == null && rApp.IsStandard())
		{
			RaycastHit rHit;
			Ray rViewRay = new Ray(m_Head.position, m_Head.forward);
			if (m_SketchSurface.collider.Raycast(rViewRay, out rHit, float.MaxValue))
			{
				rPointer.transform.position = rHit.point;
				rPointer.transform.forward = vSurfaceNormal;
				bPaint = Input.GetMouseButton(0);
			}
		}

		if (!bPaint)
		{
			rPointer.EndStroke();
		}
		else if (rPointer.IsPainting())
		{
			rPointer.UpdateStroke(vSurfaceNormal);
		}
		else
		{
			rPointer.BeginStroke();
		}
	}
}
