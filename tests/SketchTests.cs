using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;
using AppState = AppStateMachine.AppState;

public class SketchTests
{
	static void Request(string sName)
	{
		AppStateMachine.m_Instance.SetSketchToLoad(sName);
		AppStateMachine.m_Instance.SetDesiredState(AppState.ImportingRewind);
		Gallery.Run(Gallery.m_Step);
	}

	static void Show(string sName)
	{
		Request(sName);
		Gallery.RunUntil(() => Gallery.State == AppState.Standard, 30.0f);
	}

	static int Placed(IEnumerable<MeshFilter> aFilters)
	{
		return aFilters.Sum(rFilter => rFilter.sharedMesh.vertices.Count(vPos => vPos != Vector3.zero));
	}

	static bool Near(Color cA, Color cB)
	{
		Color cD = cA - cB;
		return Mathf.Abs(cD.r) + Mathf.Abs(cD.g) + Mathf.Abs(cD.b) + Mathf.Abs(cD.a) < 1e-3f;
	}

	static bool OnNewestQuad(MeshFilter[] aShown)
	{
		Vector3 vPointer = PointerScript.m_Instance.transform.position;
		return aShown.Any(rFilter =>
		{
			Vector3[] aVerts = rFilter.sharedMesh.vertices;
			int iLast = Array.FindLastIndex(aVerts, vPos => vPos != Vector3.zero);
			return iLast >= 0 && (rFilter.transform.TransformPoint(aVerts[iLast / 6 * 6]) - vPointer).magnitude < 1e-3f;
		});
	}

	static int Total(IEnumerable<MeshFilter> aFilters)
	{
		return aFilters.Sum(rFilter => rFilter.sharedMesh.vertexCount);
	}

	// A sketch file with one object and one stroke of iStrokeVerts zero verts; the counts may overrun it.
	static string WriteSketch(int iObjects, int iObjectVerts, int iTextureBytes, int iStrokes, int iLights, int iStrokeObject = 0, int iStrokeVerts = 6)
	{
		string sPath = Path.GetTempFileName();
		using (BinaryWriter rWriter = new BinaryWriter(File.Create(sPath)))
		{
			rWriter.Write(1);
			rWriter.Write(0);
			rWriter.Write(iObjects);
			rWriter.Write(iObjectVerts);
			rWriter.Write("Ink");
			rWriter.Write(iTextureBytes);
			if (iTextureBytes > 0)
			{
				rWriter.Write(8L);
			}
			rWriter.Write(0L);
			rWriter.Write(iStrokes);
			rWriter.Write(iStrokeObject);
			rWriter.Write(iStrokeVerts);
			rWriter.Write(new byte[52 * iStrokeVerts]);
			rWriter.Write(iLights);
			rWriter.Write(new byte[61 * 2 + 16 + 16 + 1 + 32]);
		}
		return sPath;
	}

	static bool ImportFails(string sPath)
	{
		SketchMemoryScript.m_Instance.RequestAsyncImport(sPath, false);
		Gallery.RunUntil(() => SketchMemoryScript.m_Instance.IsAsyncImportFinished(), 5.0f);
		File.Delete(sPath);
		return SketchMemoryScript.m_Instance.DidAsyncImportFail();
	}

	/// <summary>
	/// A requested sketch rewinds what is shown, prints "Loading...", draws and
	/// prints "Loaded!" with the special sound; a missing one prints "Failed to load.".
	/// </summary>
	[Fact]
	public void RequestedSketchRewindsLoadsAndDraws()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		AppStateMachine.m_Instance.m_LoadingInterval = 0.01f;
		Show("Gallery1");
		MeshFilter[] aFirst = Gallery.Shown();
		Assert.Equal(Total(aFirst), Placed(aFirst));

		Request("Gallery2");
		Assert.Equal(AppState.ImportingRewind, Gallery.State);
		Gallery.RunUntil(() => Gallery.State != AppState.ImportingRewind, 10.0f);
		Assert.Equal(0, Placed(aFirst));
		Assert.Equal("Loading...", Gallery.OutputLines().Last());
		Gallery.RunUntil(() => Gallery.State == AppState.Standard, 30.0f);
		Assert.Equal("Loaded!", Gallery.OutputLines().Last());
		Assert.Same(OutputWindowScript.m_Instance.m_SpecialSound, OutputWindowScript.m_Instance.GetComponent<AudioSource>().lastOneShotClip);
		Assert.Equal(3, Gallery.Shown().Length);

		Show("NoSuchSketch");
		Assert.Equal(new[] { "Loading...", "Failed to load." }, Gallery.OutputLines().Skip(Gallery.OutputLines().Length - 2));
		Assert.Equal(AppState.Standard, Gallery.State);

		// A sketch whose only stroke is empty loads and finishes at once.
		string sEmpty = Path.Combine(AppContext.BaseDirectory, "Resources", "Sketches", "EmptyStroke.bytes");
		File.Move(WriteSketch(1, 6, 0, 1, 2, 0, 0), sEmpty, true);
		try
		{
			Show("EmptyStroke");
		}
		finally
		{
			File.Delete(sEmpty);
		}
		Assert.Equal("Loaded!", Gallery.OutputLines().Last());
	}

	/// <summary>
	/// Meshes, materials and textures; quads placed over time at the draw speed with
	/// the pointer on the newest; lights, background, ambient and fog from the sketch; the canvas at
	/// its origin; rewinding removes the quads back to front and blends to black.
	/// </summary>
	[Fact]
	public void SketchIsBuiltDrawnAndRewound()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		Request("Gallery3");
		Gallery.RunUntil(() => Gallery.State == AppState.ImportingShow, 10.0f);
		MeshFilter[] aShown = Gallery.Shown();
		Assert.Equal(new[] { 288, 204, 96 }, aShown.Select(rFilter => rFilter.sharedMesh.vertexCount));
		Assert.Equal(new[] { "Ink", "Marker", "Glow" }, aShown.Select(rFilter => rFilter.renderer.material.name));
		Material rInk = aShown[0].renderer.material;
		foreach (Texture rTexture in new[] { rInk.mainTexture, rInk.GetTexture("_HeightMap"), rInk.GetTexture("_BumpMap") })
		{
			Assert.True(Array.Exists(((Texture2D)rTexture).GetPixels(), rPixel => rPixel.a > 0.0f), "texture not decoded");
		}
		Assert.Equal(new Vector3(1.0f, 0.0f, 0.5f), GalleryScene.m_Canvas.position);
		Light rLight1 = CanvasScript.m_Instance.m_PrimaryLight1;
		Light rLight2 = CanvasScript.m_Instance.m_PrimaryLight2;
		Assert.Equal(LightType.Point, rLight1.type);
		Assert.True(Near(new Color(1.0f, 0.7f, 0.35f), rLight1.color));
		Assert.Equal(new Vector3(0.0f, 0.0f, -0.2f), rLight1.transform.localPosition);
		Assert.Equal(LightType.Directional, rLight2.type);
		Assert.Equal(0.25f, rLight2.intensity);

		Camera rCamera = GalleryScene.m_Head.GetComponent<Camera>();
		int iFrames = 1;
		int iTotal = Total(aShown);
		Assert.InRange(Placed(aShown), 1, iTotal / 4);
		for (int iPlaced = 0; Gallery.State == AppState.ImportingShow; ++iFrames)
		{
			Gallery.Run(Gallery.m_Step);
			int iNow = Placed(aShown);
			Assert.True(iNow >= iPlaced);
			if (iPlaced < iTotal / 2 && iNow >= iTotal / 2)
			{
				Assert.False(Near(Color.black, rCamera.backgroundColor) || Near(new Color(0.03f, 0.02f, 0.02f), rCamera.backgroundColor));
			}
			iPlaced = iNow;
			Assert.True(Gallery.State != AppState.ImportingShow || iNow == iTotal || OnNewestQuad(aShown), "pointer not on the newest quad");
		}
		Assert.Equal(iTotal, Placed(aShown));
		float fLength = aShown.Sum(rFilter =>
		{
			Vector3[] aVerts = rFilter.sharedMesh.vertices;
			return Enumerable.Range(0, aVerts.Length / 6).Sum(iQuad => (aVerts[6 * iQuad] - aVerts[6 * iQuad + 1]).magnitude);
		});
		Assert.InRange(iFrames * Gallery.m_Step, fLength / 2.0f * 0.9f, fLength / 2.0f * 1.1f);
		Assert.True(Near(new Color(0.03f, 0.02f, 0.02f), rCamera.backgroundColor));
		Assert.True(Near(new Color(0.15f, 0.1f, 0.08f), RenderSettings.ambientLight));
		Assert.True(Near(new Color(0.03f, 0.02f, 0.02f), RenderSettings.fogColor));
		Assert.Equal(30.0f, RenderSettings.fogEndDistance);

		Request("NoSuchSketch");
		while (Gallery.State == AppState.ImportingRewind)
		{
			Assert.All(aShown, rFilter => Assert.True(rFilter.sharedMesh.vertices.SkipWhile(vPos => vPos != Vector3.zero).All(vPos => vPos == Vector3.zero)));
			Gallery.Run(Gallery.m_Step);
			Assert.True(Time.time < 20.0f, "rewind stalled");
		}
		Assert.Equal(0, Placed(aShown));
		Assert.True(Near(Color.black, rCamera.backgroundColor));
	}

	/// <summary>
	/// A missing resource and counts that overrun the data fail the import; a
	/// well-formed file imports; after a failure the next gallery import still loads.
	/// </summary>
	[Fact]
	public void MissingOrOverrunningSketchFailsImport()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		SketchMemoryScript rMemory = SketchMemoryScript.m_Instance;
		rMemory.RequestAsyncImport("NoSuchSketch", true);
		Assert.True(rMemory.IsAsyncImportFinished() && rMemory.DidAsyncImportFail());

		Assert.False(ImportFails(WriteSketch(1, 6, 0, 1, 2)));
		Assert.True(ImportFails(WriteSketch(-1, 6, 0, 1, 2)));
		Assert.True(ImportFails(WriteSketch(1000000, 6, 0, 1, 2)));
		Assert.True(ImportFails(WriteSketch(1, 6, 100000, 1, 2)));
		Assert.True(ImportFails(WriteSketch(1, 6, 0, 1000, 2)));
		Assert.True(ImportFails(WriteSketch(1, 3, 0, 1, 2)));
		Assert.True(ImportFails(WriteSketch(1, 6, 0, 1, 1000)));
		// A file that isn't there, and one that ends inside its fog settings.
		Assert.True(ImportFails(Path.Combine(Path.GetTempPath(), "NoSuchSketch.bytes")));
		string sTruncated = WriteSketch(1, 6, 0, 1, 2);
		File.WriteAllBytes(sTruncated, File.ReadAllBytes(sTruncated)[..^20]);
		Assert.True(ImportFails(sTruncated));

		// Gallery2 shown and rewound, then a sketch that fails among its objects: the next import
		// must not rewind Gallery2's strokes against the failed sketch's objects.
		Show("Gallery2");
		Show("NoSuchSketch");
		Assert.True(ImportFails(WriteSketch(1, 6, 100000, 1, 2)));
		try
		{
			Show("Gallery1");
			Assert.Equal("Loaded!", Gallery.OutputLines().Last());
			// A sketch that fails inside its strokes, at an object index out of range.
			Assert.True(ImportFails(WriteSketch(1, 6, 0, 1, 2, 5)));
			Show("Gallery2");
			Assert.Equal("Loaded!", Gallery.OutputLines().Last());
			Assert.Equal(Total(Gallery.Shown()), Placed(Gallery.Shown()));
		}
		finally
		{
			// Leaves the importer's static data whole for the next test.
			string sPath = WriteSketch(1, 6, 0, 1, 2);
			rMemory.RequestAsyncImport(sPath, false);
			SpinWait.SpinUntil(rMemory.IsAsyncImportFinished, 5000);
			File.Delete(sPath);
		}
	}

	/// <summary>
	/// The intro's playback keeps the pointer: it stays on the newest quad on every drawing
	/// frame, and a trigger held through the intro paints nothing.
	/// </summary>
	[Fact]
	public void IntroKeepsPointerAndIgnoresTrigger()
	{
		Gallery.Start(false);
		Gallery.Input("press");
		int iDrawingFrames = 0;
		for (int iPauses = 0; iPauses < 2; )
		{
			AppState eBefore = Gallery.State;
			Gallery.Run(Gallery.m_Step);
			Assert.True(Time.time < 30.0f, "intro stalled");
			MeshFilter[] aShown = Gallery.Shown();
			if (Gallery.State == AppState.IntroSequenceShow && Placed(aShown) > 0 && Placed(aShown) < Total(aShown))
			{
				Assert.True(OnNewestQuad(aShown), "pointer not on the newest quad");
				++iDrawingFrames;
			}
			iPauses += (Gallery.State == AppState.IntroSequencePause && eBefore != AppState.IntroSequencePause) ? 1 : 0;
		}
		Gallery.Input("turn 5 3\nwait 0.5\nrelease\nwait 0.1");
		Assert.True(iDrawingFrames > 30);
		Assert.DoesNotContain(GalleryScene.m_Canvas.Cast<Transform>(), rChild => rChild.name != "ImportObject" && rChild.GetComponent<MeshFilter>() != null);
	}

	/// <summary>
	/// Gallery2's guide object, on the do-not-render list, gets an empty mesh while
	/// the others are whole and rewind; its origin places the canvas, and Gallery1, with none, puts
	/// it back home.
	/// </summary>
	[Fact]
	public void DoNotRenderObjectIsEmptyAndOriginIsSetAndReset()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		Vector3 vHome = GalleryScene.m_Canvas.position;
		Show("Gallery2");
		MeshFilter[] aShown = Gallery.Shown();
		Assert.Equal(3, aShown.Length);
		Assert.Equal(0, aShown[2].sharedMesh.vertexCount);
		MeshFilter[] aWhole = aShown.Take(2).ToArray();
		Assert.True(Total(aWhole) > 0);
		Assert.Equal(Total(aWhole), Placed(aWhole));
		Assert.Equal(new Vector3(0.0f, 0.5f, 1.0f), GalleryScene.m_Canvas.position);

		Request("Gallery1");
		Gallery.RunUntil(() => Gallery.State != AppState.ImportingRewind, 10.0f);
		Assert.Equal(0, Placed(aWhole));
		Gallery.RunUntil(() => Gallery.State == AppState.Standard, 30.0f);
		Assert.Equal(vHome, GalleryScene.m_Canvas.position);
	}

	/// <summary>
	/// A long sketch at a low speed is sped up to finish within about the cap.
	/// </summary>
	[Fact]
	public void DrawTimeIsCapped()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		SketchMemoryScript.m_Instance.SetDrawSpeed(0.5f, 2.0f);
		Request("Gallery1");
		Gallery.RunUntil(() => Gallery.State == AppState.ImportingShow, 10.0f);
		float fStart = Time.time;
		Gallery.RunUntil(() => Gallery.State != AppState.ImportingShow, 2.5f);
		Assert.True(Time.time - fStart > 1.7f);
	}
}
