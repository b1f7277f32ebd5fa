// Stand-in for the Unity engine's Texture2D: a readable pixel array in memory (no GPU upload).
// Coordinates outside the texture repeat, as with the default wrap mode.
using System;

namespace UnityEngine
{
	public sealed class Texture2D : Texture
	{
		// The grey the engine fills a new texture with.
		static readonly Color s_Blank = new Color32(205, 205, 205, 205);

		Color[] m_Pixels;
		bool m_Readable = true;

		// A blank placeholder (a Resources asset, a downloaded image).
		internal Texture2D() : this(2, 2) { }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

		/// <summary>
		/// format, mipmap and linear are ignored here; Unity allocates storage and mips from them.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
		{
			Reinitialize(width, height);
		}

		void Reinitialize(int width, int height)
		{
			m_Width = Math.Max(width, 0);
			m_Height = Math.Max(height, 0);
			m_Pixels = new Color[m_Width * m_Height];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = s_Blank;
		}

		void CheckReadable()
		{
			if (!m_Readable)
				throw new InvalidOperationException("Texture '" + name + "' is not readable, the texture memory can not be accessed from scripts.");
		}

		int Index(int x, int y)
		{
			x %= m_Width;
			y %= m_Height;
			if (x < 0) x += m_Width;
			if (y < 0) y += m_Height;
			return y * m_Width + x;
		}

		public Color GetPixel(int x, int y)
		{
			CheckReadable();
			if (m_Pixels.Length == 0) return s_Blank;
			return m_Pixels[Index(x, y)];
		}

		public Color[] GetPixels()
		{
			CheckReadable();
			return (Color[])m_Pixels.Clone();
		}

		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			CheckReadable();
			Color[] block = new Color[Math.Max(blockWidth, 0) * Math.Max(blockHeight, 0)];
			if (m_Pixels.Length == 0) return block;
			// Out-of-range blocks wrap here; Unity rejects a block outside the texture.
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
					block[j * blockWidth + i] = m_Pixels[Index(x + i, y + j)];
			return block;
		}

		public void SetPixel(int x, int y, Color color)
		{
			CheckReadable();
			if (m_Pixels.Length == 0) return;
			m_Pixels[Index(x, y)] = color;
		}

		public void SetPixels(Color[] colors)
		{
			CheckReadable();
			if (colors == null) throw new ArgumentNullException("colors");
			if (colors.Length < m_Pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, m_Pixels, m_Pixels.Length);
		}

		public void Apply() { Apply(true, false); }

		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			CheckReadable();
			if (makeNoLongerReadable) m_Readable = false;
		}

		/// <summary>
		/// Does nothing here; Unity compresses the pixel data.
		/// </summary>
		public void Compress(bool highQuality) { }

		// Takes the size from a PNG or JPEG header; the image itself is not decoded (nothing is drawn).
		public bool LoadImage(byte[] data)
		{
			int width, height;
			if (!ImageSize(data, out width, out height)) return false;
			Reinitialize(width, height);
			m_Readable = true;
			return true;
		}

		static bool ImageSize(byte[] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47)
			{
				width = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				height = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return width > 0 && height > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						height = (d[i + 5] << 8) | d[i + 6];
						width = (d[i + 7] << 8) | d[i + 8];
						return width > 0 && height > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}
}
