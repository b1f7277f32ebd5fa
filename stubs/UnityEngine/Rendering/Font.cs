// Stand-in for the Unity engine's Font: a dynamic font with plain fixed metrics (no glyph atlas), so
// that text layout code runs headless. Every printable character is present.
using System;

namespace UnityEngine
{
	public sealed class Font : Object
	{
		const int DefaultSize = 16;
		Material m_Material;

		// Raised when the glyph atlas is rebuilt; this stand-in has no atlas to rebuild.
#pragma warning disable 67
		public static event Action<Font> textureRebuilt;
#pragma warning restore 67

		internal Font() { }

		public bool dynamic { get { return true; } }

		public int fontSize { get { return DefaultSize; } }

		public Material material
		{
			get
			{
				if (IsNull(m_Material)) m_Material = new Material { name = "Font Material" };
				return m_Material;
			}
		}

		public bool HasCharacter(char c) { return !char.IsControl(c); }

		public void RequestCharactersInTexture(string characters) { }

		public void RequestCharactersInTexture(string characters, int size, FontStyle style) { }

		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0, FontStyle.Normal); }

		// A glyph is 0.6 of the size wide (a space 0.3 and empty), rising 0.8 of the size above the
		// baseline and 0.2 below it.
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
		{
			info = new CharacterInfo();
			if (!HasCharacter(ch)) return false;
			if (size <= 0) size = DefaultSize;
			bool blank = char.IsWhiteSpace(ch);
			info.advance = Math.Max(1, (int)Math.Round(size * (blank ? 0.3 : 0.6)));
			if (blank) return true;
			info.minX = 0;
			info.maxX = info.advance;
			info.minY = -(int)Math.Round(size * 0.2);
			info.maxY = (int)Math.Round(size * 0.8);
			return true;
		}
	}
}
