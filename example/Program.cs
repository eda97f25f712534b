// The start: does the engine's part and no more. It builds the gallery's scene (GalleryScene), runs
// frames at a fixed step through the stand-in and feeds the viewer's input from standard input, one
// command a line; it prints, in place of the screen, the output window's lines and at the end what
// the viewer would see.
//   dotnet run --project example [-- --skip-intro] [< input.txt]
// Commands ('#' starts a comment): turn <yawDeg> <pitchDeg> (absolute; right and up positive),
// press, release (the trigger), mouse <dx> <dy>, wheel <d> (for the next frame), wait <seconds>.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Program
{
	const float m_Step = 1.0f / 30.0f;
	static string[] m_ShownLines = new string[0];
	static int m_PrintedTextSets;
	static bool m_bTriggerPending;

	public static int Main(string[] asArgs)
	{
		GalleryScene.Build(Array.IndexOf(asArgs, "--skip-intro") >= 0);
		if (Feed(Console.IsInputRedirected ? Console.In : TextReader.Null))
		{
			Run(0.5f);
		}
		else
		{
			// No input: the intro and the first gallery sketch, until a second after "Loaded!".
			float fTime = 0.0f;
			while (fTime < 60.0f && Array.IndexOf(m_ShownLines, "Loaded!") < 0)
			{
				Run(m_Step);
				fTime += m_Step;
			}
			Run(1.0f);
		}
		Report();
		return 0;
	}

	// Runs the commands read from rInput, a line at a time; false when there were none.
	public static bool Feed(TextReader rInput)
	{
		bool bAnyInput = false;
		string sLine;
		while ((sLine = rInput.ReadLine()) != null)
		{
			string[] asWords = sLine.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (asWords.Length > 0)
			{
				bAnyInput = true;
				Execute(asWords);
			}
		}
		return bAnyInput;
	}

	static void Execute(string[] asWords)
	{
		float fA = 0.0f;
		float fB = 0.0f;
		if ((asWords.Length > 1 && !float.TryParse(asWords[1], NumberStyles.Float, CultureInfo.InvariantCulture, out fA)) ||
			(asWords.Length > 2 && !float.TryParse(asWords[2], NumberStyles.Float, CultureInfo.InvariantCulture, out fB)))
		{
			Console.WriteLine("? not a number: " + string.Join(" ", asWords));
			return;
		}
		switch (asWords[0])
		{
		case "turn":
			GalleryScene.Turn(fA, fB);
			break;
		case "press":
			Input.SetMouseButton(0, true);
			m_bTriggerPending = true;
			break;
		case "release":
			Input.SetMouseButton(0, false);
			break;
		case "mouse":
			Input.SetAxis("Mouse X", fA);
			Input.SetAxis("Mouse Y", fB);
			break;
		case "wheel":
			Input.SetAxis("Mouse ScrollWheel", fA);
			break;
		case "wait":
			Run(fA);
			break;
		default:
			Console.WriteLine("? not a command: " + string.Join(" ", asWords));
			break;
		}
	}

	// Runs frames for fSeconds (at least one), printing each new output-window line.
	public static void Run(float fSeconds)
	{
		int iFrames = Math.Max(1, (int)Math.Round(fSeconds / m_Step));
		for (int iFrame = 0; iFrame < iFrames; ++iFrame)
		{
			Cardboard.SDK.CardboardTriggered = m_bTriggerPending;
			m_bTriggerPending = false;
			StandIn.RunFrame(m_Step);
			Cardboard.SDK.CardboardTriggered = false;
			PrintNewLines();
		}
	}

	// The window keeps its last few lines and sets its text once a line: each new set is a new line.
	static void PrintNewLines()
	{
		TextMesh rText = OutputWindowScript.m_Instance.m_Text;
		string[] asLines = string.IsNullOrEmpty(rText.text) ? new string[0] : rText.text.Split('\n');
		for (int iLine = Math.Max(0, asLines.Length - (rText.textSets - m_PrintedTextSets)); iLine < asLines.Length; ++iLine)
		{
			Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[{0,5:0.0}s] {1}", Time.time, asLines[iLine]));
		}
		m_PrintedTextSets = rText.textSets;
		m_ShownLines = asLines;
	}

	static void Report()
	{
		object rState = typeof(AppStateMachine).GetField("m_CurrentAppState", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppStateMachine.m_Instance);
		Console.WriteLine("State: " + rState);
		string sGuid = PointerScript.m_Instance.GetCurrentBrushGuid();
		BrushCatalog.Brush rBrush = BrushCatalog.m_Instance.GetBrush(sGuid);
		Color rColor = PointerScript.m_Instance.GetCurrentColor();
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "Pointer: colour ({0:0.00}, {1:0.00}, {2:0.00}) brush {3} {4}",
			rColor.r, rColor.g, rColor.b, sGuid, rBrush == null ? "?" : rBrush.m_Description));
		BaseGazePanel rPanel = SketchControlsScript.m_Instance.GetActivePanel();
		Console.WriteLine("Active panel: " + (rPanel == null ? "none" : rPanel.name));
		if (rPanel != null)
		{
			foreach (InfoText rText in rPanel.m_InfoTexts)
			{
				if (rText.m_Renderer.enabled)
				{
					Console.WriteLine("  \"" + rText.m_TextMesh.text + "\"");
				}
			}
		}
		Console.WriteLine("Canvas:");
		ListObjects(GalleryScene.m_Canvas, "  ");
	}

	static void ListObjects(Transform rParent, string sIndent)
	{
		foreach (Transform rChild in rParent)
		{
			MeshFilter rMeshFilter = rChild.GetComponent<MeshFilter>();
			ParticleSystem rParticles = rChild.GetComponent<ParticleSystem>();
			string sCount = rMeshFilter != null ? rMeshFilter.sharedMesh == null ? ": no mesh" : ": " + rMeshFilter.sharedMesh.vertexCount + " vertices"
				: rParticles != null ? ": " + rParticles.particleCount + " particles" : "";
			Console.WriteLine(sIndent + rChild.gameObject.name + sCount);
			ListObjects(rChild, sIndent + "  ");
		}
	}
}
