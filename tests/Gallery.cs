using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps its objects in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the start's own scene (GalleryScene) and input (Program) for the tests.
/// </summary>
static class Gallery
{
	public const float m_Step = 1.0f / 30.0f;

	public static void Start(bool bSkipIntro)
	{
		StandIn.Reset();
		Cardboard.SDK.CardboardTriggered = false;
		GalleryScene.Build(bSkipIntro);
	}

	/// <summary>
	/// Runs the start's input commands, one a line, as `dotnet run --project example` reads them.
	/// </summary>
	public static void Input(string sCommands)
	{
		Program.Feed(new StringReader(sCommands));
	}

	public static void Run(float fSeconds)
	{
		Program.Run(fSeconds);
	}

	/// <summary>
	/// Runs frames until bDone holds, failing the test past fMaxSeconds.
	/// </summary>
	public static void RunUntil(Func<bool> bDone, float fMaxSeconds)
	{
		for (float fTime = 0.0f; !bDone(); fTime += m_Step)
		{
			Assert.True(fTime < fMaxSeconds, "timed out");
			StandIn.RunFrame(m_Step);
		}
	}

	public static AppStateMachine.AppState State
	{
		get { return Private<AppStateMachine.AppState>(AppStateMachine.m_Instance, "m_CurrentAppState"); }
	}

	public static T Private<T>(object rObject, string sField)
	{
		for (Type tType = rObject.GetType(); tType != null; tType = tType.BaseType)
		{
			FieldInfo rField = tType.GetField(sField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (rField != null)
			{
				return (T)rField.GetValue(rObject);
			}
		}
		throw new ArgumentException(sField);
	}

	/// <summary>
	/// The meshes of the sketch shown under the canvas.
	/// </summary>
	public static MeshFilter[] Shown()
	{
		Transform rParent = GalleryScene.m_Canvas.Cast<Transform>().First(rChild => rChild.name == "ImportObject");
		return rParent.Cast<Transform>().Select(rObject => rObject.GetComponent<MeshFilter>()).ToArray();
	}

	/// <summary>
	/// The guid the start's catalog gives its brush number iId.
	/// </summary>
	public static string BrushGuid(int iId)
	{
		return string.Format("5ca1ab1e-0000-4000-8000-{0:x12}", iId);
	}

	public static string[] OutputLines()
	{
		return OutputWindowScript.m_Instance.m_Text.text.Split('\n');
	}

	/// <summary>
	/// The repository's folder, for files the start reads such as example/paint.txt.
	/// </summary>
	public static string RepoPath(string sRelative)
	{
		string sDir = AppContext.BaseDirectory;
		while (!File.Exists(Path.Combine(sDir, "README.md")))
		{
			sDir = Path.GetDirectoryName(sDir.TrimEnd(Path.DirectorySeparatorChar));
		}
		return Path.Combine(sDir, sRelative);
	}
}
