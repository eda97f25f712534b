using System;
using System.Linq;
using UnityEngine;
using Xunit;
using AppState = AppStateMachine.AppState;

/// <summary>
/// The pointer, and painting with each brush class through it.
/// </summary>
public class BrushTests
{
	const string m_Drag = "turn -6 0\npress\nwait 0.1\nturn -3 0\nwait 0.1\nturn 0 0\nwait 0.1\nturn 3 0\nwait 0.1\nrelease\nwait 0.1";
	static readonly Color m_Paint = new Color(1.0f, 0.2f, 0.0f);
	// The drag's pointer x on the sketch surface, from its start.
	static readonly float[] m_Path = { 0.0f, 4.0f * (Mathf.Tan(-3.0f * Mathf.Deg2Rad) - Mathf.Tan(-6.0f * Mathf.Deg2Rad)),
		-4.0f * Mathf.Tan(-6.0f * Mathf.Deg2Rad), 4.0f * (Mathf.Tan(3.0f * Mathf.Deg2Rad) - Mathf.Tan(-6.0f * Mathf.Deg2Rad)) };

	static Transform Paint(int iCategory, int iIndex)
	{
		PointerScript.m_Instance.SetBrush(iCategory, iIndex);
		int iChildren = GalleryScene.m_Canvas.childCount;
		Gallery.Input(m_Drag);
		Assert.False(PointerScript.m_Instance.IsPainting());
		Assert.Equal(iChildren + 1, GalleryScene.m_Canvas.childCount);
		Transform rStroke = GalleryScene.m_Canvas.GetChild(iChildren);
		Assert.Equal(BrushCatalog.m_Instance.m_BrushCategories[iCategory].m_Brushes[iIndex].m_BrushPrefab.name + "(Clone)", rStroke.name);
		return rStroke;
	}

	static Transform StartAndPaint(int iCategory, int iIndex)
	{
		Gallery.Start(true);
		Gallery.Run(0.2f);
		PointerScript.m_Instance.SetColor(m_Paint);
		return Paint(iCategory, iIndex);
	}

	/// <summary>A finished mesh stroke holds only its quads, six own vertices each, in the paint colour; a ribbon's last quad spans the size across the drag.</summary>
	static Mesh Finalized(Transform rStroke, float fSize)
	{
		Mesh rMesh = rStroke.GetComponent<MeshFilter>().sharedMesh;
		int iQuads = Gallery.Private<int>(rStroke.GetComponent<BaseBrushScript>(), "m_QuadIndex");
		Assert.InRange(iQuads, 3, 8);
		Assert.Equal(Enumerable.Range(0, iQuads * 6), rMesh.triangles);
		Assert.Equal(iQuads * 6, rMesh.vertexCount);
		Color32 rColor = m_Paint;
		rColor.a = 255;
		Assert.All(rMesh.colors32, rVertex => Assert.Equal(rColor, rVertex));
		Vector3[] aVerts = rMesh.vertices;
		Assert.True(fSize == 0.0f || Vector3.Distance(new Vector3(0.0f, -fSize, 0.0f), aVerts[iQuads * 6 - 1] - aVerts[iQuads * 6 - 2]) < 1e-3f);
		return rMesh;
	}

	/// <summary>The pointer is white after start-up; playing forward while a sketch draws, backward while it rewinds, then silent; on the newest quad.</summary>
	[Fact]
	public void PointerIsWhitePlaysPlaybackAndFollowsNewestQuad()
	{
		Gallery.Start(false);
		PointerScript rPointer = PointerScript.m_Instance;
		AudioSource rAudio = rPointer.GetComponent<AudioSource>();
		Gallery.RunUntil(() => Gallery.State == AppState.IntroSequenceShow, 10.0f);
		Assert.True(rAudio.isPlaying && rAudio.loop);
		Assert.Equal(1.0f, rAudio.pitch);
		Assert.NotEqual(Color.white, rPointer.GetCurrentColor());
		Assert.Equal(rPointer.GetCurrentColor(), rPointer.renderer.material.color);
		Gallery.RunUntil(() => Gallery.State == AppState.IntroSequencePause, 20.0f);
		Assert.False(rAudio.isPlaying);
		Gallery.RunUntil(() => Gallery.State == AppState.IntroSequenceRewind, 5.0f);
		Assert.True(rAudio.isPlaying);
		Assert.Equal(-1.0f, rAudio.pitch);
		Gallery.RunUntil(() => Gallery.State == AppState.Standard, 30.0f);
		Assert.False(rAudio.isPlaying);
		Assert.Equal(Color.white, rPointer.GetCurrentColor());
		Assert.Equal(Color.white, rPointer.renderer.material.color);

		Gallery.RunUntil(() => Gallery.State == AppState.ImportingShow, 20.0f);
		float fWorst = 0.0f;
		for (Gallery.Run(Gallery.m_Step); Gallery.State == AppState.ImportingShow; Gallery.Run(Gallery.m_Step))
		{
			Vector3 vPointer = rPointer.transform.position;
			fWorst = Mathf.Max(fWorst, GalleryScene.m_Canvas.Cast<Transform>().First(rChild => rChild.name == "ImportObject").Cast<Transform>().Min(rObject =>
			{
				Vector3[] aVerts = rObject.GetComponent<MeshFilter>().sharedMesh.vertices;
				int iLast = Array.FindLastIndex(aVerts, vPos => vPos != Vector3.zero);
				return iLast < 0 ? float.MaxValue : Vector3.Distance(rObject.TransformPoint(aVerts[iLast / 6 * 6]), vPointer);
			}));
		}
		Assert.False(rAudio.isPlaying);
		Assert.True(fWorst < 1e-3f, "pointer " + fWorst + " from the newest quad");
	}

	/// <summary>QuadStripBrush: a ribbon whose U is stretched from 1 to 0 over the quads since the last break.</summary>
	[Fact]
	public void QuadStripBrushStretchesUFromOneToZero()
	{
		Mesh rMesh = Finalized(StartAndPaint(0, 0), 0.065f);
		Vector2[] aUVs = rMesh.uv;
		int iQuads = aUVs.Length / 6;
		int iStart = Enumerable.Range(0, iQuads).Last(iQuad => aUVs[iQuad * 6].x == 1.0f);
		Assert.True(iStart < iQuads - 1);
		for (int iQuad = iStart; iQuad < iQuads; ++iQuad)
		{
			Assert.Equal(1.0f - (iQuad - iStart) / (float)(iQuads - iStart), aUVs[iQuad * 6].x, 4);
			Assert.Equal(1.0f - (iQuad - iStart + 1) / (float)(iQuads - iStart), aUVs[iQuad * 6 + 5].x, 4);
		}
	}

	/// <summary>QuadStripBrushDistanceUV: U grows by the spawn interval (0.025 + size 0.1 * 0.025) times the tile rate per quad.</summary>
	[Fact]
	public void DistanceUVBrushGrowsUWithLength()
	{
		Vector2[] aUVs = Finalized(StartAndPaint(0, 2), 0.1f).uv;
		for (int iQuad = 0; iQuad < aUVs.Length / 6; ++iQuad)
		{
			Assert.Equal(iQuad * 0.0275f, aUVs[iQuad * 6].x, 4);
			Assert.Equal((iQuad + 1) * 0.0275f, aUVs[iQuad * 6 + 1].x, 4);
		}
	}

	/// <summary>QuadStripNormalizedUVBrush: every quad maps the whole texture.</summary>
	[Fact]
	public void NormalizedUVBrushMapsWholeTexturePerQuad()
	{
		Vector2[] aUVs = Finalized(StartAndPaint(0, 3), 0.1125f).uv;
		Vector2[] aQuad = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(0, 0), new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0) };
		Assert.Equal(Enumerable.Repeat(aQuad, aUVs.Length / 6).SelectMany(aCorners => aCorners), aUVs);
	}

	/// <summary>QuadStripWorldUVBrush: UV is the world position over the size (0.1375) in the surface's frame.</summary>
	[Fact]
	public void WorldUVBrushTakesUVFromWorldPosition()
	{
		Transform rStroke = StartAndPaint(0, 4);
		Mesh rMesh = Finalized(rStroke, 0.1375f);
		Vector3[] aVerts = rMesh.vertices;
		Vector2[] aUVs = rMesh.uv;
		for (int iVert = 0; iVert < aVerts.Length; ++iVert)
		{
			Vector3 vWorld = rStroke.TransformPoint(aVerts[iVert]) / 0.1375f;
			Assert.Equal(vWorld.x, aUVs[iVert].x, 3);
			Assert.Equal(vWorld.y, aUVs[iVert].y, 3);
		}
	}

	/// <summary>QuadBatchBrush: separate quads centred on the pointer's steps, each on one cell of the 2x2 atlas.</summary>
	[Fact]
	public void QuadBatchBrushPlacesSeparateQuads()
	{
		Mesh rMesh = Finalized(StartAndPaint(1, 1), 0.0f);
		Vector3[] aVerts = rMesh.vertices;
		Vector2[] aUVs = rMesh.uv;
		Assert.Equal(m_Path.Length * 6, aVerts.Length);
		for (int iQuad = 0; iQuad < m_Path.Length; ++iQuad)
		{
			int iBase = iQuad * 6;
			Assert.Equal(aVerts[iBase + 1], aVerts[iBase + 4]);
			Assert.Equal(aVerts[iBase + 2], aVerts[iBase + 3]);
			Assert.True(iQuad == 0 || Vector3.Distance(aVerts[iBase], aVerts[iBase + 5]) > 0.05f);
			Assert.True(Vector3.Distance(new Vector3(m_Path[iQuad], 0.0f, 0.0f), (aVerts[iBase + 1] + aVerts[iBase + 2]) * 0.5f) < 1e-3f);
			Assert.Equal(new Vector2(0.5f, 0.5f), aUVs[iBase + 5] - aUVs[iBase]);
			Assert.Contains(aUVs[iBase].x, new[] { 0.0f, 0.5f });
			Assert.Contains(aUVs[iBase].y, new[] { 0.0f, 0.5f });
		}
	}

	/// <summary>ParticleBrush: lasting particles of the brush size (0.2) in the paint colour, placed on the drag.</summary>
	[Fact]
	public void ParticleBrushEmitsParticlesOnTheDrag()
	{
		ParticleSystem rSystem = StartAndPaint(1, 2).GetComponent<ParticleSystem>();
		ParticleSystem.Particle[] aParticles = new ParticleSystem.Particle[rSystem.particleCount];
		rSystem.GetParticles(aParticles);
		Assert.InRange(aParticles.Length, 3, 8);
		Assert.InRange(aParticles.Select(rParticle => (int)(rParticle.position.x * 100.0f + 0.5f)).Distinct().Count(), 3, 4);
		Color32 rColor = m_Paint;
		foreach (ParticleSystem.Particle rParticle in aParticles)
		{
			Assert.Contains(m_Path, fX => Vector3.Distance(new Vector3(fX, 0.0f, 0.0f), rParticle.position) < 1e-3f);
			Assert.Equal(0.2f, rParticle.size, 4);
			Assert.Equal(rColor, rParticle.color);
			Assert.True(rParticle.lifetime >= 1000.0f);
		}
	}

	/// <summary>TrailBrush: the trail follows the pointer, in the paint colour, as wide as the size (0.065).</summary>
	[Fact]
	public void TrailBrushFollowsPointerAtBrushWidth()
	{
		Transform rStroke = StartAndPaint(1, 4);
		TrailRenderer rTrail = rStroke.GetComponent<TrailRenderer>();
		Assert.Equal(0.065f, rTrail.startWidth, 4);
		Assert.Equal(0.065f, rTrail.endWidth, 4);
		Assert.Equal(m_Paint, rTrail.material.color);
		Assert.Same(BrushCatalog.m_Instance.m_BrushCategories[1].m_Brushes[4].m_MainTexture, rTrail.material.mainTexture);
		Assert.Equal(PointerScript.m_Instance.transform.position, rStroke.position);
	}

	/// <summary>SinglePointLightBrush: a point light of range = size (1.375) in the paint colour, left at the drag's end under the stroke; the next stroke's light replaces it.</summary>
	[Fact]
	public void PointLightBrushPlacesLightAtEnd()
	{
		Transform rStroke = StartAndPaint(2, 0);
		Light rLight = rStroke.GetChild(0).GetComponent<Light>();
		Assert.Equal(LightType.Point, rLight.type);
		Assert.Equal(1.375f, rLight.range, 4);
		Assert.Equal(m_Paint, rLight.color);
		Assert.True(Vector3.Distance(PointerScript.m_Instance.transform.position, rLight.transform.position) < 1e-4f);
		Paint(2, 0);
		Assert.Equal(0, rStroke.childCount);
	}

	/// <summary>SingleSpotLightBrush: a spot light at the drag's start, aimed along the drag.</summary>
	[Fact]
	public void SpotLightBrushAimsAlongDrag()
	{
		Transform rStroke = StartAndPaint(2, 1);
		Light rLight = rStroke.GetChild(0).GetComponent<Light>();
		Assert.Equal(LightType.Spot, rLight.type);
		Assert.Equal(m_Paint, rLight.color);
		Assert.True(Vector3.Distance(rStroke.position, rLight.transform.position) < 1e-4f);
		Assert.True(Vector3.Dot(rLight.transform.forward, Vector3.right) > 0.999f);
	}

	/// <summary>SetBrush: -1 counts through every category in catalog order; an index outside keeps the brush.</summary>
	[Fact]
	public void SetBrushCountsAcrossCategories()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		PointerScript rPointer = PointerScript.m_Instance;
		rPointer.SetBrush(-1, 7);
		Assert.Equal(Gallery.BrushGuid(8), rPointer.GetCurrentBrushGuid());
		rPointer.SetBrush(-1, 13);
		Assert.Equal(Gallery.BrushGuid(14), rPointer.GetCurrentBrushGuid());
		rPointer.SetBrush(1, 4);
		Assert.Equal(Gallery.BrushGuid(12), rPointer.GetCurrentBrushGuid());
		rPointer.SetBrush(-1, 14);
		rPointer.SetBrush(2, 2);
		rPointer.SetBrush(0, -1);
		Assert.Equal(Gallery.BrushGuid(12), rPointer.GetCurrentBrushGuid());
	}

	/// <summary>SetBrushSizeByPercent: 0 and 1 give the ends of the size range, and the percent carries to the next brush.</summary>
	[Fact]
	public void SizePercentSpansSizeRange()
	{
		Gallery.Start(true);
		Gallery.Run(0.1f);
		PointerScript.m_Instance.SetBrushSizeByPercent(0.0f);
		Assert.Equal(0.02f, Paint(1, 4).GetComponent<TrailRenderer>().startWidth, 5);
		PointerScript.m_Instance.SetBrushSizeByPercent(1.0f);
		Assert.Equal(0.2f, Paint(1, 4).GetComponent<TrailRenderer>().startWidth, 5);
		Assert.Equal(4.0f, Paint(2, 0).GetChild(0).GetComponent<Light>().range, 5);
	}

	/// <summary>No painting while starting, while a panel holds the gaze or while importing; a panel taking the gaze ends a stroke.</summary>
	[Fact]
	public void NoPaintingWhileStartingOnPanelOrImporting()
	{
		Gallery.Start(false);
		Transform rCanvas = GalleryScene.m_Canvas;
		int iChildren = rCanvas.childCount;
		Gallery.Input(m_Drag);
		Assert.Equal(iChildren, rCanvas.childCount);

		Gallery.RunUntil(() => Gallery.State == AppState.Standard, 30.0f);
		Gallery.Input("turn 0 0\npress\nwait 0.1\nturn 3 0\nwait 0.1");
		Assert.True(PointerScript.m_Instance.IsPainting());
		Gallery.Input("turn -35 0\nwait 0.1");
		Assert.False(PointerScript.m_Instance.IsPainting());
		Assert.Equal(iChildren + 1, rCanvas.childCount);
		Gallery.Input("release\nwait 0.1\npress\nwait 0.1\nturn -30 0\nwait 0.1\nrelease");
		Assert.Equal(iChildren + 1, rCanvas.childCount);

		Gallery.RunUntil(() => AppStateMachine.m_Instance.IsImporting(), 5.0f);
		Gallery.Input(m_Drag);
		Assert.True(AppStateMachine.m_Instance.IsImporting());
		Assert.Equal(iChildren + 1, rCanvas.childCount);
	}
}
