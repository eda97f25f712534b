// A plain stand-in for the engine's TextMesh and TextAsset; not the engine.
namespace UnityEngine
{
	public class TextMesh : Component
	{
		string m_Text = "";
		int m_TextSets;

		public string text { get { return m_Text; } set { m_Text = value; ++m_TextSets; } }

		// Stand-in only: how many times text was set, so the start sees every line a window adds.
		public int textSets { get { return m_TextSets; } }
	}

	public class TextAsset : Object
	{
		byte[] m_Bytes;

		// Stand-in constructor: an asset holding the given bytes.
		public TextAsset(byte[] aBytes) { m_Bytes = aBytes == null ? new byte[0] : (byte[])aBytes.Clone(); }

		public byte[] bytes { get { return (byte[])m_Bytes.Clone(); } }
	}
}
