/*
 * Tests that drive the app through the Gallery harness: each one starts it with the intro on or
 * skipped, advances simulated time, then checks output-window lines, the AppStateMachine state,
 * shown mesh filters, pointer colour or canvas children. The All and Length helpers read
 * shared-mesh vertices to tell whether a sketch is drawn or rewound, and how long its strokes are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using AppState = AppStateMachine.AppState;

public class StartTests
{
	/// <summary>
	/// True when every vertex of every filter is non-zero (bPlaced) or every vertex is zero (not
	/// bPlaced); empty inputs pass either way.
	/// </summary>
	static bool All(MeshFilter[] aFilters, bool bPlaced)
	{
		return aFilters.All(rFilter => rFilter.sharedMesh.vertices.All(vPos => (vPos != Vector3.zero) == bPlaced));
	}

	static float Length(MeshFilter[] aFilters)
	{
		float fLength = 0.0f;
		foreach (MeshFilter rFilter in aFilters)
		{
			Vector3[] aVerts = rFilter.sharedMesh.vertices;
			// Takes vertices iVert and iVert + 1 from each group of six and adds their distance,
			// so 12 vertices give two segments, at indexes 0 and 6.
			for (int iVert = 0; iVert + 1 < aVerts.Length; iVert += 6)
			{
				fLength += (aVerts[iVert] - aVerts[iVert + 1]).magnitude;
			}
		}
		return fLength;
	}

	/// <summary>
	/// With no input the start runs the intro, then auto-play shows the first gallery sketch.
	/// </summary>
	[Fact]
	public void NoInputRunsIntroAndAutoPlay()
	{
		Gallery.Start(false);
		Gallery.RunUntil(() => Gallery.OutputLines().Contains("Loaded!"), 60.0f);
		Gallery.Run(0.2f);
		string[] asLines = Gallery.OutputLines();
		Assert.StartsWith("Version: ", asLines[0]);
		// Past the two banner lines, any number of "Loading..." lines may appear, but exactly one
		// other line, "Loaded!".
		Assert.Equal(new[] { "Loaded!" }, asLines.Skip(2).Where(sLine => sLine != "Loading..."));
		Assert.Equal(AppState.Standard, Gallery.State);
		MeshFilter[] aShown = Gallery.Shown();
		Assert.NotEmpty(aShown);
		Assert.All(aShown, rFilter => Assert.True(rFilter.sharedMesh.vertexCount > 0));
	}

	/// <summary>
	/// The README's input picks a colour and paints a stroke with it under the canvas.
	/// </summary>
	[Fact]
	public void PaintInputPaintsStrokeInPickedColour()
	{
		Gallery.Start(true);
		Gallery.Input(File.ReadAllText(Gallery.RepoPath("example/paint.txt")));
		Color rColor = PointerScript.m_Instance.GetCurrentColor();
		Assert.NotEqual(Color.white, rColor);
		// Exactly one canvas child other than ImportObject may carry a MeshFilter, or Single
		// fails.
		MeshFilter rStroke = Assert.Single(GalleryScene.m_Canvas.Cast<Transform>(),
			rChild => rChild.name != "ImportObject" && rChild.GetComponent<MeshFilter>() != null).GetComponent<MeshFilter>();
		Assert.True(rStroke.sharedMesh.vertexCount > 0);
		// Every vertex colour must equal the picked colour converted to Color32.
		Assert.All(rStroke.sharedMesh.colors32, rColor32 => Assert.Equal((Color32)rColor, rColor32));
	}

	/// <summary>
	/// Fade-in, a silent two-line banner, each intro sketch loaded, drawn at its
	/// speed, paused and rewound, then Standard with auto-play on and the pointer white.
	/// </summary>
	[Fact]
	public void StartFadesInShowsBannerAndPlaysEachIntro()
	{
		Gallery.Start(false);
		Renderer rFade = SketchControlsScript.m_Instance.m_FadeRenderer;
		Gallery.Run(Gallery.m_Step);
		Assert.True(rFade.material.color.a > 0.9f && rFade.enabled);

		List<AppState> aStates = new List<AppState>();
		List<int[]> aCounts = new List<int[]>();
		MeshFilter[] aShown = null;
		int iShowFrames = 0;
		float fLength = 0.0f;
		while (Gallery.State != AppState.Standard)
		{
			// Fails rather than looping forever if there are 20 state changes or simulated time
			// reaches 40 seconds.
			Assert.True(aStates.Count < 20 && Time.time < 40.0f, "intro stalled");
			AppState eBefore = Gallery.State;
			Gallery.Run(Gallery.m_Step);
			AppState eState = Gallery.State;
			// Counts steps spent in IntroSequenceShow for the first sketch only, since aCounts
			// stays empty until its first pause.
			iShowFrames += (eBefore == AppState.IntroSequenceShow && aCounts.Count == 0) ? 1 : 0;
			// Only state changes are recorded and checked.
			if (eState == eBefore)
			{
				continue;
			}
			aStates.Add(eState);
			if (eState == AppState.Init)
			{
				Assert.Equal(2, Gallery.OutputLines().Length);
				Assert.StartsWith("Version: ", Gallery.OutputLines()[0]);
				Assert.Null(OutputWindowScript.m_Instance.GetComponent<AudioSource>().lastOneShotClip);
			}
			else if (eState == AppState.IntroSequencePause)
			{
				aShown = Gallery.Shown();
				Assert.True(All(aShown, true), "intro not fully drawn");
				aCounts.Add(aShown.Select(rFilter => rFilter.sharedMesh.vertexCount).ToArray());
				// Keeps the stroke length of the first sketch only, matching the frames counted
				// above.
				fLength = aCounts.Count == 1 ? Length(aShown) : fLength;
			}
			else if (eState == AppState.IntroSequenceLoad && aShown != null)
			{
				Assert.True(All(aShown, false), "intro not rewound");
			}
		}

		Assert.Equal(new[] { AppState.Init, AppState.IntroSequenceLoad, AppState.IntroSequenceShow, AppState.IntroSequencePause,
			AppState.IntroSequenceRewind, AppState.IntroSequenceLoad, AppState.IntroSequenceShow, AppState.IntroSequencePause,
			AppState.Standard }, aStates);
		Assert.Equal(new[] { 288, 144 }, aCounts[0]);
		Assert.Equal(new[] { 156, 144 }, aCounts[1]);
		Assert.True(rFade.material.color.a == 0.0f && !rFade.enabled);
		Assert.Equal(Color.white, PointerScript.m_Instance.GetCurrentColor());

		// The first sketch must draw at about three length units per second: a length of 30 allows
		// 9 to 11 seconds of show time.
		Assert.InRange(iShowFrames * Gallery.m_Step, fLength / 3.0f * 0.9f, fLength / 3.0f * 1.1f);
		// Within 3 seconds of reaching Standard, the state must move on to ImportingRewind.
		Gallery.RunUntil(() => Gallery.State == AppState.ImportingRewind, 3.0f);
	}

	/// <summary>
	/// m_SkipIntro goes straight to Standard, with no banner and no intro sketch.
	/// </summary>
	[Fact]
	public void SkipIntroGoesStraightToStandard()
	{
		Gallery.Start(true);
		Gallery.Run(0.2f);
		Assert.Equal(AppStateMachine.AppState.Standard, Gallery.State);
		// A null text counts as empty.
		Assert.Equal("", OutputWindowScript.m_Instance.m_Text.text ?? "");
		Assert.Empty(Gallery.Shown());
		Assert.Equal(Color.white, PointerScript.m_Instance.GetCurrentColor());
	}
}
