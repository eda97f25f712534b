// A plain stand-in for the engine's renderers, materials, shaders and textures; not the engine.
using System;
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material m_Material;
		[NonSerialized] bool m_bOwnMaterial;
		bool m_Enabled = true;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		// As the engine does: the first get makes the renderer its own copy of a shared material.
		public Material material
		{
			get
			{
				if (m_Material == null || !m_bOwnMaterial)
				{
					// The copy keeps the shared material's name, where the engine appends "
					// (Instance)" to it.
					m_Material = m_Material == null ? new Material("Default-Material", null) : new Material(m_Material);
					m_bOwnMaterial = true;
				}
				return m_Material;
			}
			set { m_Material = value; m_bOwnMaterial = true; }
		}

		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_bOwnMaterial = false; } }
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Material : Object
	{
		Shader m_Shader;
		Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		// Stand-in constructor: a material whose shader declares the given properties.
		public Material(string sName, string[] asPropertyNames)
		{
			name = sName;
			m_Shader = new Shader(sName, asPropertyNames);
		}

		public Material(Material rSource)
		{
			name = rSource.name;
			m_Shader = rSource.m_Shader;
			m_Colors = new Dictionary<string, Color>(rSource.m_Colors);
			m_Floats = new Dictionary<string, float>(rSource.m_Floats);
			m_Textures = new Dictionary<string, Texture>(rSource.m_Textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		public bool HasProperty(string sName) { return m_Shader.Declares(sName); }
		public void SetColor(string sName, Color rColor) { m_Colors[sName] = rColor; }
		public void SetFloat(string sName, float fValue) { m_Floats[sName] = fValue; }
		public void SetTexture(string sName, Texture rTexture) { m_Textures[sName] = rTexture; }

		// Unset colours read as the usual shader default, white, when declared.
		public Color GetColor(string sName)
		{
			Color rColor;
			if (m_Colors.TryGetValue(sName, out rColor))
			{
				return rColor;
			}
			return HasProperty(sName) ? Color.white : new Color(0.0f, 0.0f, 0.0f, 0.0f);
		}

		/// <summary>
		/// Unset floats read as 0 even when the shader declares the property, where the engine
		/// gives the shader's declared default.
		/// </summary>
		public float GetFloat(string sName)
		{
			float fValue;
			return m_Floats.TryGetValue(sName, out fValue) ? fValue : 0.0f;
		}

		public Texture GetTexture(string sName)
		{
			Texture rTexture;
			return m_Textures.TryGetValue(sName, out rTexture) ? rTexture : null;
		}
	}

	public class Shader : Object
	{
		static Dictionary<string, Matrix4x4> m_GlobalMatrices = new Dictionary<string, Matrix4x4>();
		string[] m_asPropertyNames;

		// Stand-in constructor: a shader declaring the given property names.
		internal Shader(string sName, string[] asPropertyNames)
		{
			name = sName;
			m_asPropertyNames = asPropertyNames == null ? new string[0] : (string[])asPropertyNames.Clone();
		}

		internal bool Declares(string sName) { return Array.IndexOf(m_asPropertyNames, sName) >= 0; }

		public static void SetGlobalMatrix(string sName, Matrix4x4 mValue) { m_GlobalMatrices[sName] = mValue; }

		public static Matrix4x4 GetGlobalMatrix(string sName)
		{
			Matrix4x4 mValue;
			return m_GlobalMatrices.TryGetValue(sName, out mValue) ? mValue : default(Matrix4x4);
		}

		internal static void Reset() { m_GlobalMatrices.Clear(); }
	}

	public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }

	public enum TextureWrapMode { Clamp = 1 }

	public class Texture : Object
	{
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int iWidth, int iHeight) : this(iWidth, iHeight, TextureFormat.RGBA32, true, false) { }
		public Texture2D(int iWidth, int iHeight, TextureFormat eFormat, bool bMipmap) : this(iWidth, iHeight, eFormat, bMipmap, false) { }

		/// <summary>
		/// The format, mipmap and linear arguments are ignored and pixels are kept as floats, so
		/// GetPixels returns exactly what SetPixels stored, while the engine's 8-bit formats round
		/// each channel to steps of 1/255.
		/// </summary>
		public Texture2D(int iWidth, int iHeight, TextureFormat eFormat, bool bMipmap, bool bLinear)
		{
			m_Pixels = new Color[iWidth * iHeight];
		}

		public void SetPixels(Color[] aColors)
		{
			if (aColors == null || aColors.Length != m_Pixels.Length)
			{
				throw new ArgumentException("SetPixels called with invalid number of pixels in the array");
			}
			m_Pixels = (Color[])aColors.Clone();
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }

		// Nothing to upload: the pixel array is the texture.
		public void Apply() { }

		// Decodes PNG or JPEG bytes; the engine's rows go bottom-up, the decoder's top-down.
		public bool LoadImage(byte[] aBytes)
		{
			ImageResult rImage;
			try
			{
				rImage = ImageResult.FromMemory(aBytes, ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			if (rImage == null || rImage.Data == null)
			{
				return false;
			}
			int iWidth = rImage.Width;
			int iHeight = rImage.Height;
			m_Pixels = new Color[iWidth * iHeight];
			for (int iY = 0; iY < iHeight; ++iY)
			{
				for (int iX = 0; iX < iWidth; ++iX)
				{
					int iSrc = ((iHeight - 1 - iY) * iWidth + iX) * 4;
					byte[] aData = rImage.Data;
					m_Pixels[iY * iWidth + iX] = new Color(aData[iSrc] / 255.0f, aData[iSrc + 1] / 255.0f, aData[iSrc + 2] / 255.0f, aData[iSrc + 3] / 255.0f);
				}
			}
			return true;
		}
	}
}
