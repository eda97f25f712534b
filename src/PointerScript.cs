using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The viewer's pointer. It carries the paint colour, brush and size, plays its sound while a
/// sketch draws or rewinds, and paints strokes under the canvas with the chosen brush.
/// </summary>
public class PointerScript : MonoBehaviour
{
	public static PointerScript m_Instance = null;

	public int m_MaxQuadsPerStroke;

	Color m_Color;
	BrushCatalog.Brush m_Brush;
	System.Guid m_Guid;
	float m_BrushSizePercent;

	AudioSource m_AudioSource;
	MasterBrush m_MasterBrush;
	BaseBrushScript m_Stroke;
	Vector3 m_LastPosition;

	void Awake()
	{
		m_Instance = this;
		m_AudioSource = GetComponent<AudioSource>();
		m_MasterBrush = new MasterBrush(m_MaxQuadsPerStroke);
	}

	public void SetColor(Color rColor)
	{
		m_Color = rColor;
		renderer.material.color = rColor;
	}

	public Color GetCurrentColor()
	{
		return m_Color;
	}

	/// <summary>
	/// Category -1 counts through the brushes of every category in catalog order. An index past
	/// the end keeps the current brush.
	/// </summary>
	public void SetBrush(int iCategory, int iIndex)
	{
		List<BrushCatalog.Category> rCategories = BrushCatalog.m_Instance.m_BrushCategories;
		for (int i = 0; i < rCategories.Count && iIndex >= 0; ++i)
		{
			if (iCategory == -1 || iCategory == i)
			{
				List<BrushCatalog.Brush> rBrushes = rCategories[i].m_Brushes;
				if (iIndex < rBrushes.Count)
				{
					m_Brush = rBrushes[iIndex];
					m_Guid = m_Brush.m_Guid;
					return;
				}
				iIndex -= rBrushes.Count;
			}
		}
	}

	public string GetCurrentBrushGuid()
	{
		return m_Guid.ToString();
	}

	/// <summary>
	/// Kept as a percent, so a later brush gets the same place in its own size range.
	/// </summary>
	public void SetBrushSizeByPercent(float fPercent)
	{
		m_BrushSizePercent = fPercent;
	}

	/// <summary>
	/// bForward is the playback direction: drawing plays the sound forward, rewinding backward.
	/// </summary>
	public void EnablePointerAudio(bool bEnable, bool bForward)
	{
		if (bEnable)
		{
			m_AudioSource.loop = true;
			m_AudioSource.pitch = bForward ? 1.0f : -1.0f;
			m_AudioSource.Play();
		}
		else
		{
			m_AudioSource.Stop();
		}
	}

	public bool IsPainting()
	{
		return m_Stroke != null;
	}

	public void BeginStroke()
	{
		if (m_Brush == null || m_Brush.m_BrushPrefab == null)
		{
			return;
		}

		GameObject rObject = (GameObject)Instantiate(m_Brush.m_BrushPrefab, transform.position, Quaternion.identity);
		rObject.transform.parent = SketchControlsScript.m_Instance.m_Canvas;
		m_Stroke = rObject.GetComponent<BaseBrushScript>();

		// Zeroed positions collapse the quads a previous stroke left in the shared buffers.
		System.Array.Clear(m_MasterBrush.m_Vertices, 0, m_MasterBrush.m_Vertices.Length);
		float fSize = Mathf.Lerp(m_Brush.m_BrushSizeRange.x, m_Brush.m_BrushSizeRange.y, m_BrushSizePercent);
		m_Stroke.SetBrushProperties(m_Color, fSize, GetCurrentBrushGuid());
		m_Stroke.InitBrush(m_MaxQuadsPerStroke, ref m_MasterBrush);
		m_LastPosition = transform.position;
	}

	public void UpdateStroke(Vector3 vSurfaceNormal)
	{
		if (m_Stroke != null)
		{
			m_Stroke.UpdatePosition(m_LastPosition, transform.position, vSurfaceNormal, 1.0f, ref m_MasterBrush);
			m_LastPosition = transform.position;
		}
	}

	public void EndStroke()
	{
		if (m_Stroke != null)
		{
			m_Stroke.FinalizeBrush(ref m_MasterBrush);
			m_Stroke = null;
		}
	}
}
