/*
 * Holds the brushes the scene supplies as an ordered list of categories, and Awake publishes the
 * latest catalog through the static instance. Category and Brush are plain serializable records.
 * GetBrush parses guid text and scans every category in order, returning the first brush with that
 * guid.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every paintable brush, grouped into categories in the order the brushes panel shows them.
/// </summary>
public class BrushCatalog : MonoBehaviour
{
	[System.Serializable]
	public class Category
	{
		public string m_Name;
		public Texture2D m_IconTexture;
		public List<Brush> m_Brushes;
	}

	[System.Serializable]
	public class Brush
	{
		public System.Guid m_Guid;
		public string m_Description;
		public string m_DescriptionExtra;
		public Texture2D m_ButtonTexture;
		public Texture2D m_PreviewTexture;
		public Texture2D m_MainTexture;
		public Material m_Material;
		public float m_TileRate;
		public float m_Opacity;
		public Vector2 m_BrushSizeRange;
		public Vector2 m_PressureSizeRange;
		public Vector2 m_PressureOpacityRange;
		public float m_SprayRateMultiplier;
		public bool m_TextureAtlas;
		public float m_RotationVariance;
		public float m_SizeVariance;
		public float m_ParticleRate;
		public float m_ParticleSpeed;
		public float m_ParticleInitialRotationRange;
		public bool m_ParticleSeedAlpha;
		public GameObject m_BrushPrefab;
	}

	public static BrushCatalog m_Instance = null;

	public List<Category> m_BrushCategories;

	void Awake()
	{
		m_Instance = this;
	}

	public Brush GetBrush(string sGuid)
	{
		System.Guid rGuid;
		// Text that is not a guid, or a guid no brush has, yields null; Program's Report prints
		// "?" then.
		if (System.Guid.TryParse(sGuid, out rGuid))
		{
			for (int i = 0; i < m_BrushCategories.Count; ++i)
			{
				List<Brush> rBrushes = m_BrushCategories[i].m_Brushes;
				for (int j = 0; j < rBrushes.Count; ++j)
				{
					if (rBrushes[j].m_Guid == rGuid)
					{
						return rBrushes[j];
					}
				}
			}
		}
		return null;
	}
}
