/*
 * Drives the app through a one-second fade, a two-second version banner, an intro that loads,
 * draws, pauses and rewinds each listed sketch in turn, and user-triggered imports, all ending in
 * Standard. Callers request a state with SetDesiredState, and Update applies it through
 * SwitchState at the start of the next frame. SwitchState runs the exit action of the old state
 * and the entry action of the new one. Update then ticks the current state, either counting down
 * m_AppStateCountdown or polling SketchMemoryScript for import, draw or rewind progress, to choose
 * the next desired state.
 */
using UnityEngine;

public class AppStateMachine : MonoBehaviour
{
	public enum AppState
	{
		FadeFromBlack,
		Init,
		IntroSequenceLoad,
		IntroSequenceShow,
		IntroSequencePause,
		IntroSequenceRewind,
		ImportingRewind,
		ImportingLoad,
		ImportingShow,
		Standard,
	}

	/// <summary>
	/// Set in Awake, so the last instance to wake wins.
	/// </summary>
	static public AppStateMachine m_Instance = null;

	public string m_VersionNumber;
	public bool m_SkipIntro;

	public GameObject m_SketchSurface;
	public GameObject m_Options;
	public GameObject m_Sketches;

	/// <summary>
	/// Parallel arrays indexed by m_IntroSequenceIndex. The pause and speed arrays need at least as
	/// many entries as the filenames, and the filenames need at least one unless m_SkipIntro is
	/// set.
	/// </summary>
	public string[] m_IntroFilenames;
	public float[] m_IntroPauseDurations;
	public float[] m_IntroDrawSpeeds;
	int m_IntroSequenceIndex = 0;

	/// <summary>
	/// Shared timer: 1 s for the fade from Start, 2 s for Init, and the per-sketch pause length in
	/// IntroSequencePause.
	/// </summary>
	float m_AppStateCountdown = 0.0f;

	public float m_LoadingInterval = 0.0f;
	float m_LoadingCountdown = 0;

	public GoogleAnalyticsV3 m_GoogleAnalyticsV3;

	/// <summary>
	/// The two differ only between a request and the next Update, which calls SwitchState to bring
	/// them back in line.
	/// </summary>
	AppState m_CurrentAppState	= AppState.FadeFromBlack;
	AppState m_DesiredAppState	= AppState.FadeFromBlack;

	string m_SketchToLoad;

	void Awake()
	{
		m_Instance = this;
	}

	void Start()
	{
		m_CurrentAppState = AppState.FadeFromBlack;
		m_DesiredAppState = AppState.FadeFromBlack;
		m_IntroSequenceIndex = 0;
		m_AppStateCountdown = 1.0f;

		// Both states are FadeFromBlack here, so this runs only the FadeFromBlack exit action and
		// starts the fade at once.
		SwitchState();
	}

	public bool IsAppStarting()
	{
		return (
			m_CurrentAppState == AppState.FadeFromBlack	||
			m_CurrentAppState == AppState.Init
		);
	}

	public bool IsImporting()
	{
		return (
			m_CurrentAppState == AppState.ImportingRewind	||
			m_CurrentAppState == AppState.ImportingLoad		||
			m_CurrentAppState == AppState.ImportingShow
		);
	}

	public bool IsDrawing()
	{
		return (m_CurrentAppState == AppState.ImportingShow);
	}

	public bool IsStandard()
	{
		return (m_CurrentAppState == AppState.Standard);
	}

	/// <summary>
	/// Blocks a new import while a rewind or a file load is running. Drawing, pausing and Standard
	/// all allow it.
	/// </summary>
	public bool CanLoadImport()
	{
		return (
			m_CurrentAppState != AppState.ImportingRewind		&&
			m_CurrentAppState != AppState.ImportingLoad			&&
			m_CurrentAppState != AppState.IntroSequenceLoad	&&
			m_CurrentAppState != AppState.IntroSequenceRewind
		);
	}

	public void SetSketchToLoad( string sFilename )
	{
		m_SketchToLoad = sFilename;
	}

	public void SetDesiredState( AppState rDesiredState )
	{
		m_DesiredAppState = rDesiredState;
	}

	void Update()
	{
		if (m_CurrentAppState != m_DesiredAppState)
		{
			// Runs before the per-state logic, so a new state's entry actions always run before
			// its first tick.
			SwitchState();
		}
		SketchControlsScript.m_Instance.UpdateControls();
		switch (m_CurrentAppState)
		{
		case AppState.FadeFromBlack:
			if (m_SkipIntro)
			{
				m_DesiredAppState = AppState.Standard;
			}
			else 
			{
				m_AppStateCountdown -= Time.deltaTime;
				if (m_AppStateCountdown <= 0)
				{
					m_DesiredAppState = AppState.Init;
				}
			}
			break;
		case AppState.Init:
			m_AppStateCountdown -= Time.deltaTime;
			if (m_AppStateCountdown <= 0)
			{
				m_DesiredAppState = AppState.IntroSequenceLoad;
			}
			break;
		case AppState.IntroSequenceLoad:
			if (SketchMemoryScript.m_Instance.IsAsyncImportFinished())
			{
				if (SketchMemoryScript.m_Instance.DidAsyncImportFail())
				{
					OutputWindowScript.m_Instance.AddNewLine("Failed to load.", OutputWindowScript.LineType.Standard);
					// A failed intro file still goes to the pause, so the sequence moves on to the
					// next file.
					m_DesiredAppState = AppState.IntroSequencePause;
				}
				else if (SketchMemoryScript.m_Instance.TimeslicedImportPrep())
				{
					m_DesiredAppState = AppState.IntroSequenceShow;
				}
			}
			break;
		case AppState.IntroSequenceShow:
			if (!SketchMemoryScript.m_Instance.ContinueDrawingImport())
			{
				m_DesiredAppState = AppState.IntroSequencePause;
			}
			break;
		case AppState.IntroSequencePause:
			m_AppStateCountdown -= Time.deltaTime;
			if (m_AppStateCountdown <= 0)
			{
				// What's the next IntroSequence step?
				m_IntroSequenceIndex++;
				// With three filenames, the third pause raises the index to 3, which ends the
				// intro and turns on autoplay.
				if (m_IntroSequenceIndex >= m_IntroFilenames.Length)
				{
					SketchControlsScript.m_Instance.EnableAutoPlay();
					m_DesiredAppState = AppState.Standard;
				}
				else
				{
					m_DesiredAppState = AppState.IntroSequenceRewind;
				}
			}
			break;
		case AppState.IntroSequenceRewind:
			if (!SketchMemoryScript.m_Instance.ContinueRewindingImport())
			{
				m_DesiredAppState = AppState.IntroSequenceLoad;
			}
			break;
		case AppState.ImportingRewind:
			if (!SketchMemoryScript.m_Instance.ContinueRewindingImport())
			{
				m_DesiredAppState = AppState.ImportingLoad;
			}
			break;
		case AppState.ImportingLoad:
			// Display "Loading..." every m_LoadingInterval seconds.
			m_LoadingCountdown -= Time.deltaTime;
			// With m_LoadingInterval 2, the first message appears after 1 s and then every 2 s.
			if (m_LoadingCountdown <= 0)
			{
				OutputWindowScript.m_Instance.AddNewLine("Loading...", OutputWindowScript.LineType.Standard);
				m_LoadingCountdown = m_LoadingInterval;
			}

			if (SketchMemoryScript.m_Instance.IsAsyncImportFinished())
			{
				if (SketchMemoryScript.m_Instance.DidAsyncImportFail())
				{
					OutputWindowScript.m_Instance.AddNewLine("Failed to load.", OutputWindowScript.LineType.Standard);
					// A failed user import returns straight to Standard without drawing anything.
					m_DesiredAppState = AppState.Standard;
				}
				else if (SketchMemoryScript.m_Instance.TimeslicedImportPrep())
				{
					m_DesiredAppState = AppState.ImportingShow;
				}
			}
			break;
		case AppState.ImportingShow:
			if (!SketchMemoryScript.m_Instance.ContinueDrawingImport())
			{
				OutputWindowScript.m_Instance.AddNewLine("Loaded!", OutputWindowScript.LineType.SpecialWithSound);
				m_DesiredAppState = AppState.Standard;
			}
			break;
		}
	}

	void SwitchState()
	{
		// Exit actions, chosen by the state being left.
		switch(m_CurrentAppState)
		{
		case AppState.FadeFromBlack:
			SketchControlsScript.m_Instance.StartFadeFromInit();
			break;
		}

		switch (m_DesiredAppState)
		{
		case AppState.Init:
			OutputWindowScript.m_Instance.AddNewLine("Version: " + m_VersionNumber + " (beta)", OutputWindowScript.LineType.StandardNoSound);
			OutputWindowScript.m_Instance.AddNewLine("TiltBrush Gallery", OutputWindowScript.LineType.StandardNoSound);
			m_AppStateCountdown = 2;
			m_IntroSequenceIndex = 0;
			break;
		case AppState.IntroSequenceLoad:
			PointerScript.m_Instance.gameObject.SetActive(true);
			SaveLoadScript.m_Instance.ImportFromResources(m_IntroFilenames[m_IntroSequenceIndex]);
			SketchMemoryScript.m_Instance.SetDrawSpeed(m_IntroDrawSpeeds[m_IntroSequenceIndex], 30);
			break;
		case AppState.IntroSequenceShow:
			SketchMemoryScript.m_Instance.BeginDrawingImport();
			break;
		case AppState.IntroSequencePause:
			// What's the IntroSequence duration?
			m_AppStateCountdown = m_IntroPauseDurations[m_IntroSequenceIndex];
			break;
		case AppState.IntroSequenceRewind:
			SketchMemoryScript.m_Instance.BeginRewindingImport();
			break;
		case AppState.ImportingRewind:
			SketchMemoryScript.m_Instance.BeginRewindingImport();
			break;
		case AppState.ImportingLoad:
			SaveLoadScript.m_Instance.ImportFromResources(m_SketchToLoad);
			// Show the first "Loading..." after half an interval rather than a full m_LoadingInterval.
			m_LoadingCountdown = m_LoadingInterval * 0.5f;
			break;
		case AppState.ImportingShow:
			SketchMemoryScript.m_Instance.BeginDrawingImport();
			break;
		case AppState.Standard:
			SketchControlsScript.m_Instance.ResetDrawSpeed();
			PointerScript.m_Instance.SetColor(Color.white);
			break;
		}

		// Assigned last, so the exit switch above still sees the old state.
		m_CurrentAppState = m_DesiredAppState;
	}
}
