/*
 * Loads a binary sketch file on a worker thread into static arrays of objects, strokes and lights.
 * It then builds one mesh per object on the main thread in short time slices, and replays the
 * strokes quad by quad, drawing forward or erasing backward. Calls go in this order:
 * RequestAsyncImport, then poll IsAsyncImportFinished, then call TimeslicedImportPrep until it
 * returns true, then BeginDrawingImport, then ContinueDrawingImport each frame until it returns
 * false; rewinding pairs BeginRewindingImport with ContinueRewindingImport the same way. The
 * worker thread writes only static fields, and the main thread learns the outcome from
 * m_CurrentImportingState. During playback each object's m_VertIndex is the cursor into its mesh,
 * and background, ambient and fog values are blended in step with the fraction of vertices
 * handled.
 */
using UnityEngine;
using System;
using System.IO;
using System.Threading;
using System.Diagnostics;

public class SketchMemoryScript : MonoBehaviour
{
	// Imported file structures
	struct ImportedBrushStroke
	{
		/// <summary>
		/// Index into m_ImportedObjects of the mesh this stroke's quads go into; checked against
		/// the object count during import when the stroke has vertices.
		/// </summary>
		public int m_ObjectIndex;
		/// <summary>
		/// Vertex count divided by 6, rounded down, since a quad is two triangles of three vertices
		/// each; zero marks a stroke that baking and playback pass over.
		/// </summary>
		public int m_NumQuads;
		public Vector3[] m_Vertices;
		public Vector3[] m_Normals;
		public Vector2[] m_UVs;
		public Color32[] m_Colors;
		public Vector4[] m_Tangents;
	};

	/// <summary>
	/// One light record of 61 bytes in the file; only records 0 and 1 are applied, to the canvas's
	/// two primary lights.
	/// </summary>
	struct ImportedLight
	{
		public bool		m_Active;
		public Vector3	m_Position;
		public Quaternion	m_Orient;
		public int		m_Type;
		public float	m_Range;
		public float	m_SpotAngle;
		public float	m_Intensity;
		public Color	m_Color;
	};

	/// <summary>
	/// Per-mesh state: texture bytes read by the worker become textures during prep, and the arrays
	/// below become the mesh's buffers that playback edits in place.
	/// </summary>
	struct ImportedObject
	{
		// General data
		public GameObject	m_Object;
		/// <summary>
		/// False when the file gave no vertices or when prep finds the material on the
		/// do-not-render list; such objects get zero-length arrays.
		/// </summary>
		public bool			m_ValidObject;

		// Material (and sub textures)
		public string		m_MaterialName;
		public bool			m_MaterialChecked;
		
		public int			m_MainTextureWidth;
		public int			m_MainTextureHeight;
		public byte[]		m_MainTextureBytes;
		/// <summary>
		/// Advances one step per TimeslicedImportPrep call: NotCreated, Created, Loaded, Set.
		/// </summary>
		public TextureImportState	m_MainTextureState;
		public Texture2D	m_MainTexture;
		
		public int			m_HeightTextureWidth;
		public int			m_HeightTextureHeight;
		public byte[]		m_HeightTextureBytes;
		public TextureImportState	m_HeightTextureState;
		public Texture2D	m_HeightTexture;

		public int			m_NormalTextureWidth;
		public int			m_NormalTextureHeight;
		public byte[]		m_NormalTextureBytes;
		public TextureImportState	m_NormalTextureState;
		public Texture2D	m_NormalTexture;

		// Mesh
		public bool			m_MeshInitialized;
		public int			m_NumVerts;
		/// <summary>
		/// During baking this marks where the next stroke's attributes go; it is then reset to 0,
		/// and during playback it points one past the last quad drawn for this object.
		/// </summary>
		public int			m_VertIndex;
		/// <summary>
		/// Set for each object whose positions changed this frame, so only those meshes get their
		/// vertices re-uploaded.
		/// </summary>
		public bool			m_Dirty;

		/// <summary>
		/// Same array the mesh was given; positions start at zero, so every triangle is collapsed
		/// until playback copies its quad in.
		/// </summary>
		public Vector3[]	m_Vertices;
		public Vector3[]	m_Normals;
		public Vector2[]	m_UVs;
		public Color32[]	m_Colors;
		public Vector4[]	m_Tangents;
	};
	
	/// <summary>
	/// Written by the worker thread and read on the main thread through IsAsyncImportFinished and
	/// DidAsyncImportFail.
	/// </summary>
	private enum ImportingState
	{
		Ready,
		Importing,
		Finished,
		Failed
	};

	enum TextureImportState
	{
		NotCreated,
		Created,
		Loaded,
		Set
	};

	// Fields
	// Singleton
	public static SketchMemoryScript	m_Instance = null;

	// Prefab to instantiate for each imported stroke
	public bool m_DXTCompression;
	/// <summary>
	/// Instantiated once per imported object under m_ImportParent; prep and playback use its
	/// MeshFilter and renderer.
	/// </summary>
	public GameObject		m_ImportStrokePrefab;
	GameObject				m_ImportParent;

	/// <summary>
	/// Names are matched case-insensitively against each object's material name; a match leaves
	/// that object unrendered.
	/// </summary>
	public string[]			m_DoNotRenderMaterialList;

	/// <summary>
	/// Static because AsyncImport is static and runs on another thread; the reader and streams are
	/// closed when the import finishes or fails.
	/// </summary>
	static string			m_AsyncImportFilename;
	static BinaryReader		m_Reader;
	static MemoryStream		m_MemStream;
	static FileStream		m_File;
	static ImportingState	m_CurrentImportingState;

	// Timeslicing
	Stopwatch				m_ImportPrepStopwatch;
	/// <summary>
	/// Resume indices for the object loop and the stroke loop in TimeslicedImportPrep, so each call
	/// picks up where the last ran out of time.
	/// </summary>
	static int				m_ImportPrepHeadstartInit;
	static int				m_ImportPrepHeadstartBake;

	// Import
	static int					m_ImportLightingType;
	/// <summary>
	/// Filled by the worker thread; the main thread reads them only after the state reads Finished.
	/// </summary>
	static ImportedObject[]		m_ImportedObjects;
	static ImportedBrushStroke[]	m_ImportedStrokes;
	static ImportedLight[]		m_ImportedLights;
	/// <summary>
	/// Targets SetSceneParameters blends towards; read from the file, but BeginRewindingImport
	/// overwrites them with black, the gray reset color and default fog values.
	/// </summary>
	static Color					m_BGColor;
	
	static Color					m_AmbientLightColor;
	
	static bool					m_FogEnabled;
	static Color					m_FogColor;
	static float					m_FogDensity;
	static float					m_FogStartDistance;
	static float					m_FogEndDistance;
	static int					m_FogMode;

	/// <summary>
	/// Set when the file carries three extra floats after the fog mode.
	/// </summary>
	static bool					m_SketchOriginValid;
	static Vector3					m_SketchOrigin;

	// Color transition
	Color							m_BGColorPrev;
	Color							m_AmbientLightColorPrev;
	/// <summary>
	/// Ambient target that rewinding blends towards.
	/// </summary>
	Color							m_AmbientResetColor = new Color( 0.2f , 0.2f , 0.2f );

	Color							m_FogColorPrev;
	float							m_FogDensityPrev;
	float							m_FogStartDistancePrev;
	float							m_FogEndDistancePrev;

	// Active stroke
	float			m_DistanceToDrawPerSecond;
	/// <summary>
	/// Distance overshot in the last frame, taken off the next frame's budget so the pace stays
	/// even across frames.
	/// </summary>
	float			m_DrawRemainder;
	/// <summary>
	/// Playback cursor. Drawing is done once the stroke index reaches the stroke count, and
	/// rewinding once it reaches -1.
	/// </summary>
	int				m_ActiveDrawingStroke;
	int				m_ActiveDrawingQuad;

	// Total vert length of Scene
	int				m_NumTotalVerts;
	/// <summary>
	/// Vertices drawn or erased since the last Begin call; divided by m_NumTotalVerts it gives the
	/// blend fraction.
	/// </summary>
	int				m_NumTotalVertsDrawn;
	/// <summary>
	/// Sum over all quads of the distance from vertex 0 to vertex 1, the same measure playback
	/// spends per quad.
	/// </summary>
	static float	m_TotalVertLength;
	
	// For relative speed
	float			m_MaxTimeToDrawSketch;
	/// <summary>
	/// Factor of at least 1 that multiplies draw and rewind speed so a long sketch still fits in
	/// m_MaxTimeToDrawSketch.
	/// </summary>
	float			m_DrawSpeedScalar;

	// Rewinding
	float			m_DistanceToRewindPerSecond;

	/// <summary>
	/// Found once in Awake; cameras created later don't get the background color.
	/// </summary>
	Camera[]				m_Cameras;

	/// <summary>
	/// Recomputes the scalar at once from m_TotalVertLength of the last import; BeginDrawingImport
	/// computes it again.
	/// </summary>
	public void SetDrawSpeed( float fDistPerSecond , float fMaxDrawTime=30.0f )
	{
		m_DistanceToDrawPerSecond = fDistPerSecond;
		m_MaxTimeToDrawSketch = fMaxDrawTime;

		DetermineSketchLengthScalar();
	}

	/// <summary>
	/// Changes only the rewind distance, yet recomputes the scalar from the draw speed and cap,
	/// since rewinding multiplies by the same scalar.
	/// </summary>
	public void SetRewindSpeed( float fDistPerSecond )
	{
		m_DistanceToRewindPerSecond = fDistPerSecond;

		DetermineSketchLengthScalar();
	}

	void Awake()
	{
		// Parenting under the canvas puts imported meshes in canvas space;
		// SketchControlsScript.m_Instance has to exist before this Awake runs.
		m_ImportParent = new GameObject( "ImportObject" );
		m_ImportParent.transform.parent = SketchControlsScript.m_Instance.m_Canvas;

		m_ImportPrepStopwatch = new Stopwatch();

		m_Instance = this;

		m_Cameras = FindObjectsOfType(typeof(Camera)) as Camera[];
	}

	/// <summary>
	/// Moves the stroke cursor forward past strokes with zero quads; it may end equal to the stroke
	/// count.
	/// </summary>
	void SanityCheckActiveStrokeForward()
	{
		// Move towards end until find a valid stroke
		int iNumStrokes = m_ImportedStrokes.Length;
		while (m_ActiveDrawingStroke < iNumStrokes && m_ImportedStrokes[m_ActiveDrawingStroke].m_NumQuads == 0)
		{
			m_ActiveDrawingStroke++;
		}
	}

	/// <summary>
	/// Moves back past strokes with no quads or whose object has nothing left drawn (m_VertIndex at
	/// or below 0), stopping at a stroke that can still be erased or at -1.
	/// </summary>
	void SanityCheckActiveStrokeBackward()
	{
		if (m_ActiveDrawingStroke >= 0)
		{
			int iObject = m_ImportedStrokes[m_ActiveDrawingStroke].m_ObjectIndex;
			int iVertIndex = m_ImportedObjects[iObject].m_VertIndex;
			bool bVertIndexWrapped = iVertIndex <= 0;
			while (m_ActiveDrawingStroke >= 0 && (m_ImportedStrokes[m_ActiveDrawingStroke].m_NumQuads == 0 || bVertIndexWrapped))
			{
				m_ActiveDrawingStroke--;

				if (m_ActiveDrawingStroke >= 0)
				{
					iObject = m_ImportedStrokes[m_ActiveDrawingStroke].m_ObjectIndex;
					iVertIndex = m_ImportedObjects[iObject].m_VertIndex;
					bVertIndexWrapped = iVertIndex <= 0;
				}
			}
		}
	}

	/// <summary>
	/// Example: 600 units at 10 per second needs 60 seconds; with a 30 second cap the scalar is 60
	/// / 30 = 2, so playback runs at 20 per second. A sketch needing 12 seconds keeps 1.
	/// </summary>
	void DetermineSketchLengthScalar()
	{
		// Determine relative composition time based on distance per second
		float fTimeToDraw = m_TotalVertLength / m_DistanceToDrawPerSecond;

		if (fTimeToDraw > m_MaxTimeToDrawSketch)
		{
			m_DrawSpeedScalar = fTimeToDraw / m_MaxTimeToDrawSketch;
		}
		else
		{
			m_DrawSpeedScalar = 1.0f;
		}
	}

	// Drawing Functions
	public void BeginDrawingImport()
	{
		// Copy the first light into the canvas lights
		Light primaryLight1 = CanvasScript.m_Instance.m_PrimaryLight1;
		Light primaryLight2 = CanvasScript.m_Instance.m_PrimaryLight2;
		
		// Reads light records 0 and 1, so the file needs at least two lights; each field is copied
		// onto the canvas lights, the type cast to LightType.
		primaryLight1.gameObject.SetActive(m_ImportedLights[0].m_Active);
		primaryLight2.gameObject.SetActive(m_ImportedLights[1].m_Active);

		primaryLight1.transform.localPosition = m_ImportedLights[0].m_Position;
		primaryLight1.transform.localRotation = m_ImportedLights[0].m_Orient;
		
		primaryLight1.type = (LightType)m_ImportedLights[0].m_Type;
		primaryLight1.range = m_ImportedLights[0].m_Range;
		primaryLight1.spotAngle = m_ImportedLights[0].m_SpotAngle;
		primaryLight1.intensity = m_ImportedLights[0].m_Intensity;
		primaryLight1.color = m_ImportedLights[0].m_Color;

		primaryLight2.transform.localPosition = m_ImportedLights[1].m_Position;
		primaryLight2.transform.localRotation = m_ImportedLights[1].m_Orient;

		primaryLight2.type = (LightType)m_ImportedLights[1].m_Type;
		primaryLight2.range = m_ImportedLights[1].m_Range;
		primaryLight2.spotAngle = m_ImportedLights[1].m_SpotAngle;
		primaryLight2.intensity = m_ImportedLights[1].m_Intensity;
		primaryLight2.color = m_ImportedLights[1].m_Color;

		
		// Fog on/off and mode switch at once; only fog color, density and distances are blended
		// later.
		RenderSettings.fog = m_FogEnabled;
		RenderSettings.fogMode = (FogMode)m_FogMode;

		if (m_Cameras.Length > 0)
		{
			// Present values become the blend start, so the scene moves smoothly from its current
			// look to the file's.
			m_BGColorPrev = m_Cameras[0].backgroundColor;
		}

		// Ambient color
		m_AmbientLightColorPrev = RenderSettings.ambientLight;

		// Fog settings
		m_FogColorPrev = RenderSettings.fogColor;
		m_FogDensityPrev = RenderSettings.fogDensity;
		m_FogStartDistancePrev = RenderSettings.fogStartDistance;
		m_FogEndDistancePrev = RenderSettings.fogEndDistance;

		// Without the optional origin in the file, the sketch origin is reset.
		if (m_SketchOriginValid)
		{
			SketchControlsScript.m_Instance.SetSketchOrigin(m_SketchOrigin);
		}
		else
		{
			SketchControlsScript.m_Instance.ResetSketchOrigin();
		}

		// Start at first stroke
		m_ActiveDrawingStroke = 0;
		// If every stroke is empty this leaves the cursor past the end, which
		// ContinueDrawingImport handles.
		SanityCheckActiveStrokeForward();

		m_ActiveDrawingQuad = 0;

		// Cleared here as well as at the end of AsyncImport.
		m_ImportPrepHeadstartInit = 0;
		m_ImportPrepHeadstartBake = 0;

		PointerScript.m_Instance.EnablePointerAudio( true , true );

		m_NumTotalVertsDrawn = 0;
		m_NumTotalVerts = 0;
		// The denominator counts every object, invalid ones included, by the vertex count the file
		// gave.
		for (int iObj = 0; iObj < m_ImportedObjects.Length; ++iObj)
		{
			m_NumTotalVerts += m_ImportedObjects[iObj].m_NumVerts;
		}

		// A fresh start carries no overshoot.
		m_DrawRemainder = 0.0f;

		DetermineSketchLengthScalar();
	}

	/// <summary>
	/// Called once per frame; returns true while strokes remain and false once all are drawn, after
	/// uploading, optimizing every mesh and applying the full targets. The frame budget is distance
	/// per second × frame time × scalar.
	/// </summary>
	public bool ContinueDrawingImport()
	{
		int iNumQuadsDrawn = 0;
		float fDrawAmount = m_DistanceToDrawPerSecond * Time.deltaTime * m_DrawSpeedScalar;

		// Distance remaining to draw
		float fDrawAmountRemaining = fDrawAmount;

		// Remainder from previous frame
		fDrawAmountRemaining -= m_DrawRemainder;
		
		// Cleared so that only objects touched this frame are uploaded at the end.
		for (int iObj = 0; iObj < m_ImportedObjects.Length; ++iObj)
		{
			m_ImportedObjects[iObj].m_Dirty = false;
		}

		// Nothing to draw when the sketch has no stroke with quads: it finishes at once.
		if (m_ActiveDrawingStroke >= m_ImportedStrokes.Length)
		{
			PointerScript.m_Instance.EnablePointerAudio( false , true );
			SetSceneParameters( 1.0f );
			return false;
		}

		int iCurObject = m_ImportedStrokes[m_ActiveDrawingStroke].m_ObjectIndex;
		Vector3[] vCurVertices = m_ImportedObjects[iCurObject].m_Vertices;
		Vector3[] vCurNormals = m_ImportedObjects[iCurObject].m_Normals;
		m_ImportedObjects[iCurObject].m_Dirty = true;

		// Keep last valid vertex position to position the pointer
		int iLastValidVert = -1;

		int iNumStrokes = m_ImportedStrokes.Length;
		int iNumQuadsInStroke = m_ImportedStrokes[m_ActiveDrawingStroke].m_NumQuads;

		// Example: a budget of 2.0 with 0.5 carried leaves 1.5; with quads whose first edge is
		// 1.0, two quads bring it to -0.5, the loop ends, and 0.5 is carried over.
		while (fDrawAmountRemaining > 0.0f)
		{
			// If a stroke died between staying in this loop, quit
			if (m_ActiveDrawingStroke >= iNumStrokes)
			{
				// No more edits follow, so the last changes are uploaded before each mesh is
				// optimized.
				for (int i = 0; i < m_ImportedObjects.Length; ++i)
				{
					if (m_ImportedObjects[i].m_Dirty)
					{
						MeshFilter mf = m_ImportedObjects[i].m_Object.GetComponent<MeshFilter>();
						mf.mesh.vertices = m_ImportedObjects[i].m_Vertices;
					}
				}

				PointerScript.m_Instance.EnablePointerAudio( false , true );

				// Optimize meshes
				for( int i=0 ; i<m_ImportedObjects.Length ; ++i )
				{
					MeshFilter mf = m_ImportedObjects[i].m_Object.GetComponent<MeshFilter>();
					mf.mesh.Optimize();
				}

				SetSceneParameters( 1.0f );

				return false;
			}

			// Move on to next stroke
			if (m_ActiveDrawingQuad >= iNumQuadsInStroke)
			{
				// Switches the cached arrays to the next stroke's object; if the cursor runs past
				// the end, the check at the loop top or at the next call ends drawing.
				m_ActiveDrawingQuad = 0;
				m_ActiveDrawingStroke++;

				SanityCheckActiveStrokeForward();

				if (m_ActiveDrawingStroke < m_ImportedStrokes.Length)
				{
					iCurObject = m_ImportedStrokes[m_ActiveDrawingStroke].m_ObjectIndex;
					iNumQuadsInStroke = m_ImportedStrokes[m_ActiveDrawingStroke].m_NumQuads;
					
					vCurVertices = m_ImportedObjects[iCurObject].m_Vertices;
					vCurNormals = m_ImportedObjects[iCurObject].m_Normals;
					m_ImportedObjects[iCurObject].m_Dirty = true;
				}
			}
			else
			{
				// Objects marked invalid have zero-length arrays: their quads still advance the
				// cursors but write nothing and spend no distance.
				if (vCurVertices.Length > 0)
				{
					int iVertIndex = m_ImportedObjects[iCurObject].m_VertIndex;

					// Writes the quad's six positions into the slots where prep baked its normals,
					// UVs, colors and tangents; both walks go through strokes in the same order
					// from 0.
					for (int j = 0 ; j < 6 ; ++j)
					{
						int iTargetVertIndex = iVertIndex + j;
						int iStrokeVertIndex = 6 * m_ActiveDrawingQuad + j;
						vCurVertices[iTargetVertIndex] = m_ImportedStrokes[m_ActiveDrawingStroke].m_Vertices[iStrokeVertIndex];
					}

					iLastValidVert = iVertIndex;
					// The first edge of the quad is its cost, matching how m_TotalVertLength was
					// summed.
					Vector3 vDist = vCurVertices[iVertIndex] - vCurVertices[iVertIndex + 1];
					fDrawAmountRemaining -= vDist.magnitude;
				}

				m_ImportedObjects[iCurObject].m_VertIndex += 6;

				++m_ActiveDrawingQuad;
				++iNumQuadsDrawn;
			}
		}

		// Position pointer
		if (iLastValidVert != -1)
		{
			// The pointer goes to the first vertex of the last quad written, facing along its
			// normal, converted from canvas space to world space.
			Transform tSketchParent = CanvasScript.m_Instance.transform;
			PointerScript.m_Instance.transform.position = tSketchParent.TransformPoint(vCurVertices[iLastValidVert]);
			PointerScript.m_Instance.transform.forward = tSketchParent.TransformDirection(vCurNormals[iLastValidVert]);
		}

		for (int iObj = 0; iObj < m_ImportedObjects.Length; ++iObj)
		{
			if (m_ImportedObjects[iObj].m_Dirty)
			{
				MeshFilter mf = m_ImportedObjects[iObj].m_Object.GetComponent<MeshFilter>();
				mf.mesh.vertices = m_ImportedObjects[iObj].m_Vertices;
			}
		}

		// Six vertices per quad. Example: 600 of 1200 vertices gives fraction 0.5, halfway between
		// the previous and target scene values.
		m_NumTotalVertsDrawn += iNumQuadsDrawn * 6;

		// Set scene color/lights
		SetSceneParameters( m_NumTotalVertsDrawn / (float)m_NumTotalVerts );

		// Update remainder
		if (fDrawAmount > 0.0f)
		{
			// The remaining budget is zero or negative here, so its magnitude is the overshoot.
			// When the carried overshoot exceeds this frame's budget, nothing is drawn and the
			// leftover, overshoot minus budget, carries on.
			m_DrawRemainder = Mathf.Abs( fDrawAmountRemaining );
		}
		else
		{
			m_DrawRemainder = 0.0f;
		}

		return true;
	}

	/// <summary>
	/// Drawing leaves each object's m_VertIndex at how much of it is still drawn, and rewinding
	/// erases back from there. Targets are replaced so erasing blends toward a black background,
	/// the gray ambient and black fog of density 0 spanning 0 to 300.
	/// </summary>
	public void BeginRewindingImport()
	{
		m_NumTotalVertsDrawn = 0;
		m_NumTotalVerts = 0;

		// Null before any import and after a failed one; -1 makes ContinueRewindingImport return
		// false at once.
		if (m_ImportedStrokes == null)
		{
			m_ActiveDrawingStroke = -1;
		}
		else
		{
			// Start at last stroke
			m_ActiveDrawingStroke = m_ImportedStrokes.Length - 1;
			SanityCheckActiveStrokeBackward();

			if (m_ActiveDrawingStroke >= 0)
			{
				// Erasing starts at the last quad of the last stroke still drawn.
				m_ActiveDrawingQuad = m_ImportedStrokes[m_ActiveDrawingStroke].m_NumQuads - 1;
			}
			else
			{
				m_ActiveDrawingQuad = -1;
			}
			
			PointerScript.m_Instance.EnablePointerAudio( true , false );

			// Color transition
			if (m_Cameras.Length > 0)
			{
				m_BGColorPrev = m_Cameras[0].backgroundColor;
			}

			// Ambient color
			m_AmbientLightColorPrev = RenderSettings.ambientLight;

			// Fog settings
			m_FogColorPrev = RenderSettings.fogColor;
			m_FogDensityPrev = RenderSettings.fogDensity;
			m_FogStartDistancePrev = RenderSettings.fogStartDistance;
			m_FogEndDistancePrev = RenderSettings.fogEndDistance;
			
			// Same denominator as drawing, so the blend reaches 1 once every vertex is erased.
			for (int iObj = 0; iObj < m_ImportedObjects.Length; ++iObj)
			{
				m_NumTotalVerts += m_ImportedObjects[iObj].m_NumVerts;
			}
		}

		m_BGColor = Color.black;
		
		m_AmbientLightColor = m_AmbientResetColor;
		
		m_FogColor = Color.black;
		m_FogDensity = 0.0f;
		m_FogStartDistance = 0.0f;
		m_FogEndDistance = 300.0f;

		m_DrawRemainder = 0.0f;
	}

	/// <summary>
	/// Mirror of ContinueDrawingImport: spends the rewind budget zeroing quads from the end and
	/// returns false when nothing is left to erase.
	/// </summary>
	public bool ContinueRewindingImport()
	{
		int iNumQuadsDrawn = 0;
		float fDrawAmount = m_DistanceToRewindPerSecond * Time.deltaTime * m_DrawSpeedScalar;

		// Distance remaining to draw
		float fDrawAmountRemaining = fDrawAmount;

		// Remainder from previous frame
		fDrawAmountRemaining -= m_DrawRemainder;

		if (m_ImportedStrokes == null || m_ActiveDrawingStroke == -1)
		{
			return false;
		}

		for (int iObj = 0; iObj < m_ImportedObjects.Length; ++iObj)
		{
			m_ImportedObjects[iObj].m_Dirty = false;
		}

		int iCurObject = m_ImportedStrokes[m_ActiveDrawingStroke].m_ObjectIndex;
		Vector3[] vCurVertices = m_ImportedObjects[iCurObject].m_Vertices;
		m_ImportedObjects[iCurObject].m_Dirty = true;

		while (fDrawAmountRemaining > 0.0f)
		{
			if (m_ActiveDrawingStroke < 0)
			{
				for (int i = 0; i < m_ImportedObjects.Length; ++i)
				{
					if (m_ImportedObjects[i].m_Dirty)
					{
						MeshFilter mf = m_ImportedObjects[i].m_Object.GetComponent<MeshFilter>();
						mf.mesh.vertices = m_ImportedObjects[i].m_Vertices;
					}
				}

				PointerScript.m_Instance.EnablePointerAudio( false , true );

				// Optimize meshes
				for( int i=0 ; i<m_ImportedObjects.Length ; ++i )
				{
					MeshFilter mf = m_ImportedObjects[i].m_Object.GetComponent<MeshFilter>();
					mf.mesh.Optimize();
				}

				SetSceneParameters( 1.0f );

				return false;
			}

			// When a stroke's quads run out, step to the previous stroke still worth erasing and
			// start at its last quad.
			if (m_ActiveDrawingQuad < 0)
			{
				m_ActiveDrawingStroke--;
				SanityCheckActiveStrokeBackward();

				if (m_ActiveDrawingStroke >= 0)
				{
					m_ActiveDrawingQuad = m_ImportedStrokes[m_ActiveDrawingStroke].m_NumQuads - 1;
					iCurObject = m_ImportedStrokes[m_ActiveDrawingStroke].m_ObjectIndex;
					
					vCurVertices = m_ImportedObjects[iCurObject].m_Vertices;
					m_ImportedObjects[iCurObject].m_Dirty = true;
				}
			}
			else
			{
				// m_VertIndex points one past the last drawn quad, so it moves back first; the
				// quad's cost is measured before its positions are zeroed, collapsing both
				// triangles.
				m_ImportedObjects[iCurObject].m_VertIndex -= 6;
				int iVertIndex = m_ImportedObjects[iCurObject].m_VertIndex;

				// A negative index or an invalid object's empty array skips the write, but the
				// cursors still advance.
				if (iVertIndex >= 0 && vCurVertices.Length > 0)
				{
					Vector3 vDist = vCurVertices[iVertIndex] - vCurVertices[iVertIndex + 1];
					fDrawAmountRemaining -= vDist.magnitude; 

					for (int j = 0 ; j < 6 ; ++j)
					{
						int iTargetVertIndex = iVertIndex + j;
						vCurVertices[iTargetVertIndex] = Vector3.zero;
					}
				}

				--m_ActiveDrawingQuad;
				++iNumQuadsDrawn;
			}
		}

		for (int iObj = 0; iObj < m_ImportedObjects.Length; ++iObj)
		{
			if (m_ImportedObjects[iObj].m_Dirty)
			{
				MeshFilter mf = m_ImportedObjects[iObj].m_Object.GetComponent<MeshFilter>();
				mf.mesh.vertices = m_ImportedObjects[iObj].m_Vertices;
			}
		}

		m_NumTotalVertsDrawn += iNumQuadsDrawn * 6;

		SetSceneParameters( m_NumTotalVertsDrawn / (float)m_NumTotalVerts );

		// Update remainder
		if (fDrawAmount > 0.0f)
		{
			m_DrawRemainder = Mathf.Abs( fDrawAmountRemaining );
		}
		else
		{
			m_DrawRemainder = 0.0f;
		}

		return true;
	}

	/// <summary>
	/// Fraction 0 gives the captured previous values and 1 the targets; e.g. at 0.25 fog density
	/// moves from 0.02 toward 0.1 as 0.02 + 0.25 × 0.08 = 0.04. Background goes to every camera
	/// found in Awake.
	/// </summary>
	void SetSceneParameters( float fAmount )
	{
		// Color transition
		Color bgColor = Color.Lerp( m_BGColorPrev , m_BGColor , fAmount );

		for (int i = 0; i < m_Cameras.Length; ++i)
		{
			m_Cameras[i].backgroundColor = bgColor;
		}
		

		// Ambient color
		RenderSettings.ambientLight = Color.Lerp( m_AmbientLightColorPrev , m_AmbientLightColor , fAmount );

		// Fog settings
		RenderSettings.fogColor = Color.Lerp( m_FogColorPrev , m_FogColor , fAmount );
		RenderSettings.fogDensity = Mathf.Lerp( m_FogDensityPrev , m_FogDensity , fAmount );
		RenderSettings.fogStartDistance = Mathf.Lerp( m_FogStartDistancePrev , m_FogStartDistance , fAmount );
		RenderSettings.fogEndDistance = Mathf.Lerp( m_FogEndDistancePrev , m_FogEndDistance , fAmount );
	}

	/// <summary>
	/// Runs on the main thread: destroys the previous import's objects, opens the source, starts a
	/// thread running AsyncImport and returns before any data is read.
	/// </summary>
	public void RequestAsyncImport( string sFilename , bool bFromResources )
	{
		ClearImportedObjects();

		// Set before opening, so a caller polling after this returns sees either Importing or,
		// when opening failed, Failed.
		m_CurrentImportingState = ImportingState.Importing;

		m_AsyncImportFilename = sFilename;

		bool bOpened = false;

		// Load the sketch file
		if (bFromResources)
		{
			// Load sketch from resources
			TextAsset txtSketch = Resources.Load( "Sketches/" + m_AsyncImportFilename ) as TextAsset;
			// The sketch is a TextAsset under a Resources "Sketches" folder; its raw bytes are
			// wrapped in a memory stream.
			if (txtSketch != null)
			{
				m_MemStream = new MemoryStream( txtSketch.bytes );
				m_Reader = new BinaryReader( m_MemStream );
				bOpened = true;
			}
		}
		else
		{
			// A file that can't be opened leaves m_File null, so the import fails below.
			try
			{
				m_File = new FileStream( m_AsyncImportFilename , FileMode.Open , FileAccess.Read );
			}
			catch (Exception)
			{
				m_File = null;
			}

			if (m_File != null)
			{
				m_Reader = new BinaryReader( m_File );
				bOpened = true;
			}
		}

		if (!bOpened)
		{
			FailAsyncImport();
			return;
		}

		// Data that ends early or is malformed throws from a read; that fails the import too.
		Thread threadAsyncImport = new Thread( () =>
		{
			// Exceptions from AsyncImport are caught on the worker thread, so a truncated or
			// malformed file ends as Failed.
			try
			{
				AsyncImport();
			}
			catch (Exception)
			{
				FailAsyncImport();
			}
		} );
		threadAsyncImport.Start();
	}

	/// <summary>
	/// True on success and on failure; DidAsyncImportFail tells them apart.
	/// </summary>
	public bool IsAsyncImportFinished()
	{
		return (m_CurrentImportingState == ImportingState.Finished || DidAsyncImportFail());
	}

	public bool DidAsyncImportFail()
	{
		return m_CurrentImportingState == ImportingState.Failed;
	}

	void ClearImportedObjects()
	{
		// Clear out old objects
		for( int i=0 ; i<m_ImportParent.transform.childCount ; ++i )
		{
			// Unity defers Destroy to the end of the frame, so childCount stays fixed while this
			// loop runs and each child is visited.
			GameObject gmObject = m_ImportParent.transform.GetChild(i).gameObject;
			Destroy( gmObject );
		}
	}

	/// <summary>
	/// Guards allocations sized from file counts: the count must be non-negative and count ×
	/// minimum bytes per item must fit in what is left of the stream. The long multiply avoids int
	/// overflow, e.g. 100,000,000 × 52 = 5,200,000,000.
	/// </summary>
	static bool IsCountReadable( int iCount , int iBytesPerItem )
	{
		Stream stream = m_Reader.BaseStream;
		long lRemaining = stream.Length - stream.Position;
		return iCount >= 0 && (long)iCount * iBytesPerItem <= lRemaining;
	}

	/// <summary>
	/// Closes whichever streams were opened, drops the strokes so that a failed import leaves
	/// nothing to rewind, and marks the import Failed, so IsAsyncImportFinished also returns true.
	/// </summary>
	static void FailAsyncImport()
	{
		if (m_MemStream != null)
		{
			m_MemStream.Close();
		}

		if (m_Reader != null)
		{
			m_Reader.Close();
		}

		if (m_File != null)
		{
			m_File.Close();
		}

		m_ImportedStrokes = null;
		m_CurrentImportingState = ImportingState.Failed;
	}

	/// <summary>
	/// Runs on a worker thread, so it touches only the static import data and no Unity objects. The
	/// main thread polls m_CurrentImportingState. Every failure path, a read that throws included,
	/// goes through FailAsyncImport, which closes the streams and sets Failed.
	/// </summary>
	static void AsyncImport()
	{
		// Get number of objects
		int iNumObjects = m_Reader.ReadInt32();
		m_ImportLightingType = m_Reader.ReadInt32();
		
		// Get objects
		int iNumObjectsImport = m_Reader.ReadInt32();
		// Each object record is at least its 4-byte vertex count.
		if (!IsCountReadable( iNumObjectsImport , 4 ))
		{
			FailAsyncImport();
			return;
		}
		
		m_ImportedObjects = new ImportedObject[iNumObjectsImport];
		
		for (int i = 0 ; i < iNumObjectsImport ; ++i)
		{
			// Number of verts
			int iNumVerts = m_Reader.ReadInt32();

			// An object with vertices carries a length-prefixed material name and three optional
			// textures, each an int byte size followed, when positive, by width, height and the
			// encoded bytes; an object without vertices is only its count.
			if (iNumVerts > 0)
			{
				// Material name
				m_ImportedObjects[i].m_MaterialName = m_Reader.ReadString();

				// Sizes
				// Main
				int iMainTexSizeBytes = m_Reader.ReadInt32();
				if (iMainTexSizeBytes > 0)
				{
					m_ImportedObjects[i].m_MainTextureWidth = m_Reader.ReadInt32();
					m_ImportedObjects[i].m_MainTextureHeight = m_Reader.ReadInt32();
					// Width and height are read first; the size check covers only the byte blob.
					if (!IsCountReadable( iMainTexSizeBytes , 1 ))
					{
						FailAsyncImport();
						return;
					}
					m_ImportedObjects[i].m_MainTextureBytes = m_Reader.ReadBytes( iMainTexSizeBytes );
				}

				// Height
				int iHeightTexSizeBytes = m_Reader.ReadInt32();
				if (iHeightTexSizeBytes > 0)
				{
					m_ImportedObjects[i].m_HeightTextureWidth = m_Reader.ReadInt32();
					m_ImportedObjects[i].m_HeightTextureHeight = m_Reader.ReadInt32();
					if (!IsCountReadable( iHeightTexSizeBytes , 1 ))
					{
						FailAsyncImport();
						return;
					}
					m_ImportedObjects[i].m_HeightTextureBytes = m_Reader.ReadBytes( iHeightTexSizeBytes );
				}

				// Normal
				int iNormalTexSizeBytes = m_Reader.ReadInt32();
				if (iNormalTexSizeBytes > 0)
				{
					m_ImportedObjects[i].m_NormalTextureWidth = m_Reader.ReadInt32();
					m_ImportedObjects[i].m_NormalTextureHeight = m_Reader.ReadInt32();
					if (!IsCountReadable( iNormalTexSizeBytes , 1 ))
					{
						FailAsyncImport();
						return;
					}
					m_ImportedObjects[i].m_NormalTextureBytes = m_Reader.ReadBytes( iNormalTexSizeBytes );
				}
			}

			// Default
			m_ImportedObjects[i].m_VertIndex = 0;
			m_ImportedObjects[i].m_NumVerts = iNumVerts;
			m_ImportedObjects[i].m_ValidObject = iNumVerts > 0;
			m_ImportedObjects[i].m_MaterialChecked = false;
			m_ImportedObjects[i].m_MeshInitialized = false;

			m_ImportedObjects[i].m_MainTextureState = TextureImportState.NotCreated;
			m_ImportedObjects[i].m_HeightTextureState = TextureImportState.NotCreated;
			m_ImportedObjects[i].m_NormalTextureState = TextureImportState.NotCreated;
		}

		// Get strokes
		m_TotalVertLength = 0.0f;
		// Each stroke starts with an object index and a vertex count, 8 bytes at minimum.
		int iNumStrokes = m_Reader.ReadInt32();
		if (!IsCountReadable( iNumStrokes , 8 ))
		{
			FailAsyncImport();
			return;
		}
		m_ImportedStrokes = new ImportedBrushStroke[iNumStrokes];

		// Verts claimed so far by strokes of each object
		int[] aiObjectVertsUsed = new int[iNumObjectsImport];
		
		for (int iStroke = 0; iStroke < iNumStrokes; ++iStroke)
		{
			int iObjectIndex = m_Reader.ReadInt32();
			m_ImportedStrokes[iStroke].m_ObjectIndex = iObjectIndex;
			
			int iNumVerts = m_Reader.ReadInt32();
			// A stroke with vertices must name an existing object and fit in its remaining
			// capacity; e.g. for an object of 120 vertices, strokes of 60 and 60 pass and a third
			// of 6 fails. 52 bytes per vertex: position 12, normal 12, UV 8, color 4, tangent 16.
			if (iNumVerts > 0)
			{
				// Each vert holds position, normal, uv, color and tangent data
				if (iObjectIndex < 0 || iObjectIndex >= iNumObjectsImport || !IsCountReadable( iNumVerts , 52 ) ||
					iNumVerts > m_ImportedObjects[iObjectIndex].m_NumVerts - aiObjectVertsUsed[iObjectIndex])
				{
					FailAsyncImport();
					return;
				}
				aiObjectVertsUsed[iObjectIndex] += iNumVerts;

				m_ImportedStrokes[iStroke].m_NumQuads = iNumVerts / 6;

				// Vertex data is laid out by attribute: all positions, then all normals, UVs,
				// colors and tangents.
				m_ImportedStrokes[iStroke].m_Vertices = new Vector3[iNumVerts];
				for (int iVert = 0; iVert < iNumVerts; ++iVert)
				{
					m_ImportedStrokes[iStroke].m_Vertices[iVert].x = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Vertices[iVert].y = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Vertices[iVert].z = m_Reader.ReadSingle();
				}

				// Sum total vert length
				for (int iVert = 0; iVert + 1 < iNumVerts; iVert += 6)
				{
					// Steps by 6 so each quad adds the distance from its vertex 0 to vertex 1; 12
					// vertices add two edge lengths.
					Vector3 vDist = m_ImportedStrokes[iStroke].m_Vertices[iVert] - m_ImportedStrokes[iStroke].m_Vertices[iVert + 1];
					m_TotalVertLength += vDist.magnitude;
				}

				m_ImportedStrokes[iStroke].m_Normals = new Vector3[iNumVerts];
				for (int iVert = 0; iVert < iNumVerts; ++iVert)
				{
					m_ImportedStrokes[iStroke].m_Normals[iVert].x = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Normals[iVert].y = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Normals[iVert].z = m_Reader.ReadSingle();
				}

				m_ImportedStrokes[iStroke].m_UVs = new Vector2[iNumVerts];
				for (int iVert = 0; iVert < iNumVerts; ++iVert)
				{
					m_ImportedStrokes[iStroke].m_UVs[iVert].x = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_UVs[iVert].y = m_Reader.ReadSingle();
				}

				m_ImportedStrokes[iStroke].m_Colors = new Color32[iNumVerts];
				for (int iVert = 0; iVert < iNumVerts; ++iVert)
				{
					m_ImportedStrokes[iStroke].m_Colors[iVert].r = m_Reader.ReadByte();
					m_ImportedStrokes[iStroke].m_Colors[iVert].g = m_Reader.ReadByte();
					m_ImportedStrokes[iStroke].m_Colors[iVert].b = m_Reader.ReadByte();
					m_ImportedStrokes[iStroke].m_Colors[iVert].a = m_Reader.ReadByte();
				}

				m_ImportedStrokes[iStroke].m_Tangents = new Vector4[iNumVerts];
				for (int iVert = 0; iVert < iNumVerts; ++iVert)
				{
					m_ImportedStrokes[iStroke].m_Tangents[iVert].x = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Tangents[iVert].y = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Tangents[iVert].z = m_Reader.ReadSingle();
					m_ImportedStrokes[iStroke].m_Tangents[iVert].w = m_Reader.ReadSingle();
				}
			}
		}
		
		// Get lights
		int iNumLights = m_Reader.ReadInt32();
		// 61 bytes per light: bool 1, position 12, quaternion 16, type 4, range, spot angle and
		// intensity 12, color 16.
		if (!IsCountReadable( iNumLights , 61 ))
		{
			FailAsyncImport();
			return;
		}
		m_ImportedLights = new ImportedLight[iNumLights];
		for (int iLight = 0; iLight < iNumLights; ++iLight)
		{
			m_ImportedLights[iLight].m_Active = m_Reader.ReadBoolean();

			m_ImportedLights[iLight].m_Position.x = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Position.y = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Position.z = m_Reader.ReadSingle();

			m_ImportedLights[iLight].m_Orient.x = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Orient.y = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Orient.z = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Orient.w = m_Reader.ReadSingle();

			m_ImportedLights[iLight].m_Type = m_Reader.ReadInt32();
			m_ImportedLights[iLight].m_Range = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_SpotAngle = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Intensity = m_Reader.ReadSingle();
			
			m_ImportedLights[iLight].m_Color.r = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Color.g = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Color.b = m_Reader.ReadSingle();
			m_ImportedLights[iLight].m_Color.a = m_Reader.ReadSingle();
		}
		
		// Color
		m_BGColor.r = m_Reader.ReadSingle();
		m_BGColor.g = m_Reader.ReadSingle();
		m_BGColor.b = m_Reader.ReadSingle();
		m_BGColor.a = m_Reader.ReadSingle();
		
		// Ambient
		m_AmbientLightColor.r = m_Reader.ReadSingle();
		m_AmbientLightColor.g = m_Reader.ReadSingle();
		m_AmbientLightColor.b = m_Reader.ReadSingle();
		m_AmbientLightColor.a = m_Reader.ReadSingle();
		
		// Fog
		m_FogEnabled = m_Reader.ReadBoolean();
		
		m_FogColor.r = m_Reader.ReadSingle();
		m_FogColor.g = m_Reader.ReadSingle();
		m_FogColor.b = m_Reader.ReadSingle();
		m_FogColor.a = m_Reader.ReadSingle();
		m_FogDensity = m_Reader.ReadSingle();
		m_FogStartDistance = m_Reader.ReadSingle();
		m_FogEndDistance = m_Reader.ReadSingle();
		m_FogMode = m_Reader.ReadInt32();

		// PeekChar gives -1 at the end of the data, so the three origin floats are optional.
		int iWorldOriginCheck = m_Reader.PeekChar();
		if (iWorldOriginCheck != -1)
		{
			m_SketchOrigin.x = m_Reader.ReadSingle();
			m_SketchOrigin.y = m_Reader.ReadSingle();
			m_SketchOrigin.z = m_Reader.ReadSingle();
			m_SketchOriginValid = true;
		}
		else
		{
			m_SketchOriginValid = false;
		}

		// Close the file
		if (m_MemStream != null)
		{
			// The streams are closed on success too.
			m_MemStream.Close();
		}

		if (m_Reader != null)
		{
			m_Reader.Close();
		}

		if (m_File != null)
		{
			m_File.Close();
		}

		// Resume indices reset so prep starts at the first object and the first stroke.
		m_ImportPrepHeadstartInit = 0;
		m_ImportPrepHeadstartBake = 0;

		// Set last, after all static data is written, since the main thread reads the arrays once
		// it sees Finished.
		m_CurrentImportingState = ImportingState.Finished;
	}

	/// <summary>
	/// Call each frame after the import finishes; returns false while work remains and true when
	/// done. Per object it creates the GameObject, sets the material, steps the textures and builds
	/// the mesh; then it bakes stroke attributes into object arrays, uploads them and resets the
	/// cursors.
	/// </summary>
	public bool TimeslicedImportPrep()
	{
		float fTimeToSpend = 0.0002f;
		// Budget of 0.0002 s in stopwatch ticks; at a frequency of 10,000,000 Hz that is 2,000
		// ticks. Checks fall between steps, so one step can overrun it.
		int iMaxTicks = (int)(fTimeToSpend * Stopwatch.Frequency);
		m_ImportPrepStopwatch.Reset();
		m_ImportPrepStopwatch.Start();

		// Create all objects and their scratch buffers
		for (int i = m_ImportPrepHeadstartInit; i < m_ImportedObjects.Length; ++i)
		{
			// Revisiting an object after a timeout repeats nothing: each step has its own guard
			// (null object, checked material, texture state, mesh flag).
			if (m_ImportedObjects[i].m_Object == null)
			{
				Vector3 vPosition = m_ImportParent.transform.position;
				Quaternion qOrient = m_ImportParent.transform.rotation;

				m_ImportedObjects[i].m_Object = (GameObject)Instantiate( m_ImportStrokePrefab , vPosition , qOrient );
				m_ImportedObjects[i].m_Object.transform.parent = m_ImportParent.transform;
			}

			GameObject gmObj = m_ImportedObjects[i].m_Object;

			// Timeslicing check

			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}

			// Objects without vertices have no material name and skip this.
			if (m_ImportedObjects[i].m_ValidObject && !m_ImportedObjects[i].m_MaterialChecked)
			{
				string sMaterialName = m_ImportedObjects[i].m_MaterialName;

				// Decide here whether or not we don't want to render a material type
				{
					bool bMaterialRendered = true;
					
					for (int j = 0; j < m_DoNotRenderMaterialList.Length; ++j)
					{
						if (sMaterialName.Equals( m_DoNotRenderMaterialList[j] , StringComparison.OrdinalIgnoreCase ))
						{
							bMaterialRendered = false;
							break;
						}
					}
					
					// Objects whose material is on the do-not-render list become invalid: they get
					// an empty mesh, and playback passes over their strokes.
					m_ImportedObjects[i].m_ValidObject = m_ImportedObjects[i].m_ValidObject && bMaterialRendered;

					if( bMaterialRendered ) 
					{
						gmObj.renderer.material = (Material)Resources.Load( "BrushMaterials/" + sMaterialName , typeof( Material ) );
					}
				}

				m_ImportedObjects[i].m_MaterialChecked = true;
			}

			// Timeslicing check
			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}

			// For main/height/normal textures
			// The reason this is staggered is because some cpus cant handle it all at once
			if (m_ImportedObjects[i].m_MainTextureBytes != null)
			{
				switch (m_ImportedObjects[i].m_MainTextureState)
				{
				case TextureImportState.NotCreated:
					// Created with mipmaps and the linear flag; LoadImage in the next step decodes
					// the encoded bytes and resizes the texture to the image.
					m_ImportedObjects[i].m_MainTexture = new Texture2D(m_ImportedObjects[i].m_MainTextureWidth , m_ImportedObjects[i].m_MainTextureHeight , TextureFormat.ARGB32 , true , true);
					m_ImportedObjects[i].m_MainTextureState = TextureImportState.Created;
					break;
				case TextureImportState.Created:
					m_ImportedObjects[i].m_MainTexture.LoadImage( m_ImportedObjects[i].m_MainTextureBytes );
					m_ImportedObjects[i].m_MainTextureState = TextureImportState.Loaded;
					break;
				case TextureImportState.Loaded:
					gmObj.renderer.material.mainTexture = m_ImportedObjects[i].m_MainTexture;
					m_ImportedObjects[i].m_MainTextureBytes = null;
					m_ImportedObjects[i].m_MainTextureState = TextureImportState.Set;
					break;
				}

				m_ImportPrepStopwatch.Stop();
				return false;
			}

			// Timeslicing check
			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}

			if (m_ImportedObjects[i].m_HeightTextureBytes != null)
			{
				switch (m_ImportedObjects[i].m_HeightTextureState)
				{
				case TextureImportState.NotCreated:
					m_ImportedObjects[i].m_HeightTexture = new Texture2D(m_ImportedObjects[i].m_HeightTextureWidth , m_ImportedObjects[i].m_HeightTextureHeight , TextureFormat.ARGB32 , true , true);
					m_ImportedObjects[i].m_HeightTextureState = TextureImportState.Created;
					break;
				case TextureImportState.Created:
					m_ImportedObjects[i].m_HeightTexture.LoadImage( m_ImportedObjects[i].m_HeightTextureBytes );
					m_ImportedObjects[i].m_HeightTextureState = TextureImportState.Loaded;
					break;
				case TextureImportState.Loaded:
					// The height map is assigned only if the material's shader has _HeightMap, but
					// the bytes are dropped either way.
					if (gmObj.renderer.material.HasProperty("_HeightMap"))
					{
						gmObj.renderer.material.SetTexture("_HeightMap",m_ImportedObjects[i].m_HeightTexture);
					}
					m_ImportedObjects[i].m_HeightTextureBytes = null;
					m_ImportedObjects[i].m_HeightTextureState = TextureImportState.Set;
					break;
				}
				
				m_ImportPrepStopwatch.Stop();
				return false;
			}
			
			// Timeslicing check
			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}
			
			if (m_ImportedObjects[i].m_NormalTextureBytes != null)
			{
				switch (m_ImportedObjects[i].m_NormalTextureState)
				{
				case TextureImportState.NotCreated:
					m_ImportedObjects[i].m_NormalTexture = new Texture2D(m_ImportedObjects[i].m_NormalTextureWidth , m_ImportedObjects[i].m_NormalTextureHeight , TextureFormat.ARGB32 , true , true);
					m_ImportedObjects[i].m_NormalTextureState = TextureImportState.Created;
					break;
				case TextureImportState.Created:
					m_ImportedObjects[i].m_NormalTexture.LoadImage( m_ImportedObjects[i].m_NormalTextureBytes );
					m_ImportedObjects[i].m_NormalTextureState = TextureImportState.Loaded;
					break;
				case TextureImportState.Loaded:
					// As with the height map, the normal map is assigned only when _BumpMap
					// exists; the channel swap is written back with SetPixels and uploaded by
					// Apply.
					if (gmObj.renderer.material.HasProperty("_BumpMap"))
					{
						// Fix pixel data for DXT
						if( m_DXTCompression )
						{
							// Swap X and W
							Color[] colors = m_ImportedObjects[i].m_NormalTexture.GetPixels();
							for(int j=0 ; j<colors.Length ; ++j)
							{
								float temp = colors[j].r;
								colors[j].r = colors[j].a;
								colors[j].a = temp;
							}
							m_ImportedObjects[i].m_NormalTexture.SetPixels(colors);
							m_ImportedObjects[i].m_NormalTexture.Apply();
						}

						gmObj.renderer.material.SetTexture("_BumpMap",m_ImportedObjects[i].m_NormalTexture);
					}
					m_ImportedObjects[i].m_NormalTextureBytes = null;
					m_ImportedObjects[i].m_NormalTextureState = TextureImportState.Set;
					break;
				}
				
				m_ImportPrepStopwatch.Stop();
				return false;
			}
			
			// Timeslicing check
			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}

			if (!m_ImportedObjects[i].m_MeshInitialized)
			{
				MeshFilter mf = gmObj.GetComponent<MeshFilter>();
				mf.mesh = new Mesh();
				mf.mesh.MarkDynamic();

				// Scratch vertex data, empty for an invalid object
				int iNumVerts = m_ImportedObjects[i].m_ValidObject ? m_ImportedObjects[i].m_NumVerts : 0;
				Vector3[] vVertices = new Vector3[iNumVerts];
				// Identity triangle list: each run of three vertices is a triangle, so six per
				// quad make two.
				int[] iVertices = new int[iNumVerts];
				for (int j = 0; j < iNumVerts; ++j)
				{
					iVertices[j] = j;
				}
				Vector3[] vNormals = new Vector3[iNumVerts];
				Vector2[] vUVs = new Vector2[iNumVerts];
				Color32[] vColors = new Color32[iNumVerts];
				Vector4[] vTangents = new Vector4[iNumVerts];

				m_ImportedObjects[i].m_Normals = vNormals;
				m_ImportedObjects[i].m_UVs = vUVs;
				m_ImportedObjects[i].m_Colors = vColors;
				m_ImportedObjects[i].m_Tangents = vTangents;

				// The same arrays are kept on the object so playback and baking edit what the mesh
				// was given, then reassign them.
				m_ImportedObjects[i].m_Vertices = vVertices;
				mf.mesh.vertices = vVertices;
				mf.mesh.triangles = iVertices;
				mf.mesh.normals = vNormals;
				mf.mesh.uv = vUVs;
				mf.mesh.colors32 = vColors;
				mf.mesh.tangents = vTangents;
			
				Bounds bounds = mf.mesh.bounds;
				// All vertices are zero here; the bounds grow by 40 units on each axis around that
				// point.
				bounds.Expand(40.0f);
				mf.mesh.bounds = bounds;

				m_ImportedObjects[i].m_MeshInitialized = true;
			}

			// Max keeps the resume index from moving backward.
			m_ImportPrepHeadstartInit = Mathf.Max( m_ImportPrepHeadstartInit , i+1 );

			// Timeslicing check
			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}
		}

		// Copies each stroke's normals, UVs, colors and tangents into its object's arrays at
		// m_VertIndex and advances it by the stroke's vertex count; positions stay zero for
		// playback to fill.
		for (int i = m_ImportPrepHeadstartBake; i < m_ImportedStrokes.Length; ++i)
		{
			// Check for empty strokes
			if (m_ImportedStrokes[i].m_NumQuads != 0)
			{
				int iObject = m_ImportedStrokes[i].m_ObjectIndex;

				// Copy stroke data into its object arrays

				Vector3[] vArrayNormals = m_ImportedObjects[iObject].m_Normals;
				Vector2[] vArrayUVs = m_ImportedObjects[iObject].m_UVs;
				Color32[] vArrayColors = m_ImportedObjects[iObject].m_Colors;
				Vector4[] vArrayTangents = m_ImportedObjects[iObject].m_Tangents;

				// An invalid object's arrays are empty, so nothing is copied and its cursor stays
				// put.
				if (vArrayNormals.Length > 0)
				{
					int iVertIndex = m_ImportedObjects[iObject].m_VertIndex;
					
					Array.Copy( m_ImportedStrokes[i].m_Normals , 0 , vArrayNormals , iVertIndex , m_ImportedStrokes[i].m_Normals.Length );
					Array.Copy( m_ImportedStrokes[i].m_UVs , 0 , vArrayUVs , iVertIndex , m_ImportedStrokes[i].m_Normals.Length );
					Array.Copy( m_ImportedStrokes[i].m_Colors , 0 , vArrayColors , iVertIndex , m_ImportedStrokes[i].m_Normals.Length );
					Array.Copy( m_ImportedStrokes[i].m_Tangents , 0 , vArrayTangents , iVertIndex , m_ImportedStrokes[i].m_Normals.Length );
					
					m_ImportedObjects[iObject].m_VertIndex += m_ImportedStrokes[i].m_Normals.Length;
				}

				m_ImportedObjects[iObject].m_Normals = vArrayNormals;
				m_ImportedObjects[iObject].m_UVs = vArrayUVs;
				m_ImportedObjects[iObject].m_Colors = vArrayColors;
				m_ImportedObjects[iObject].m_Tangents = vArrayTangents;
			}

			m_ImportPrepHeadstartBake = Mathf.Max( m_ImportPrepHeadstartBake , i+1 );

			// Timeslicing check
			if (m_ImportPrepStopwatch.ElapsedTicks > iMaxTicks)
			{
				m_ImportPrepStopwatch.Stop();
				return false;
			}
		}

		// Write data
		for (int i = 0; i < m_ImportedObjects.Length; ++i)
		{
			// Uploads the baked attributes only after every stroke has been copied.
			MeshFilter mf = m_ImportedObjects[i].m_Object.GetComponent<MeshFilter>();

			mf.mesh.normals = m_ImportedObjects[i].m_Normals;
			mf.mesh.uv = m_ImportedObjects[i].m_UVs;
			mf.mesh.colors32 = m_ImportedObjects[i].m_Colors;
			mf.mesh.tangents = m_ImportedObjects[i].m_Tangents;
		}

		// Reset vert indices for drawing
		for (int i = 0; i < m_ImportedObjects.Length; ++i)
		{
			// Back to 0 so playback starts at each object's first slot, where baking began.
			m_ImportedObjects[i].m_VertIndex = 0;
		}

		m_ImportPrepStopwatch.Stop();

		return true;
	}
}
