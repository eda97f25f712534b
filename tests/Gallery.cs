using System;
using System.IO;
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
		get { return (AppStateMachine.AppState)Private(AppStateMachine.m_Instance, "m_CurrentAppState"); }
	}

	public static object Private(object rObject, string sField)
	{
		for (Type tType = rObject.GetType(); tType != null; tType = tType.BaseType)
		{
			FieldInfo rField = tType.GetField(sField, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
			if (rField != null)
			{
				return rField.GetValue(rObject);
			}
		}
		throw new ArgumentException(sField);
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
