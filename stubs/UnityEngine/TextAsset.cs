// Plain stand-in for Unity's TextAsset, written from the game's calls.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal string m_text;
		internal byte[] m_bytes;

		public string text { get { return m_text ?? (m_bytes == null ? "" : Encoding.UTF8.GetString(m_bytes)); } }

		public override string ToString() { return text; }
	}
}
