// Replacement for the Paloma library's TargaImage: a small working reader of TGA files into a Texture2D.
// It reads uncompressed and run-length encoded true-colour (16, 24, 32 bits) and greyscale (8 bits) images;
// colour-mapped images are not read (Image is then null).
using System;
using System.IO;
using UnityEngine;

namespace Paloma
{
	public class TargaImage
	{
		/// <summary>The picture, bottom row first as Texture2D holds it; null when the file could not be read.</summary>
		public Texture2D Image { get; private set; }

		public TargaImage(string path)
		{
			Image = Read(File.ReadAllBytes(path));
		}

		private static Texture2D Read(byte[] data)
		{
			if (data == null || data.Length < 18)
				return null;

			int idLength = data[0];
			int colorMapType = data[1];
			int imageType = data[2];
			int colorMapLength = data[5] | (data[6] << 8);
			int colorMapEntryBits = data[7];
			int width = data[12] | (data[13] << 8);
			int height = data[14] | (data[15] << 8);
			int bitsPerPixel = data[16];
			int descriptor = data[17];

			bool runLength = imageType == 10 || imageType == 11;
			bool grey = imageType == 3 || imageType == 11;
			bool trueColor = imageType == 2 || imageType == 10;
			if (!grey && !trueColor)
				return null;
			if (grey && bitsPerPixel != 8)
				return null;
			if (trueColor && bitsPerPixel != 16 && bitsPerPixel != 24 && bitsPerPixel != 32)
				return null;
			if (width <= 0 || height <= 0)
				return null;

			int bytesPerPixel = bitsPerPixel / 8;
			int pos = 18 + idLength;
			if (colorMapType == 1)
				pos += colorMapLength * ((colorMapEntryBits + 7) / 8);

			Color[] pixels = new Color[width * height];
			int count = width * height;
			int index = 0;
			try
			{
				while (index < count)
				{
					if (!runLength)
					{
						pixels[index++] = ReadPixel(data, pos, bytesPerPixel, grey);
						pos += bytesPerPixel;
						continue;
					}
					int header = data[pos++];
					int run = (header & 0x7F) + 1;
					if ((header & 0x80) != 0)
					{
						Color c = ReadPixel(data, pos, bytesPerPixel, grey);
						pos += bytesPerPixel;
						for (int i = 0; i < run && index < count; i++)
							pixels[index++] = c;
					}
					else
					{
						for (int i = 0; i < run && index < count; i++)
						{
							pixels[index++] = ReadPixel(data, pos, bytesPerPixel, grey);
							pos += bytesPerPixel;
						}
					}
				}
			}
			catch (IndexOutOfRangeException)
			{
				return null;
			}

			// File order is bottom-up unless bit 5 says top-down, left-to-right unless bit 4 says otherwise.
			bool topDown = (descriptor & 0x20) != 0;
			bool rightToLeft = (descriptor & 0x10) != 0;
			Color[] ordered = new Color[count];
			for (int y = 0; y < height; y++)
			{
				int srcRow = topDown ? height - 1 - y : y;
				for (int x = 0; x < width; x++)
				{
					int srcX = rightToLeft ? width - 1 - x : x;
					ordered[y * width + x] = pixels[srcRow * width + srcX];
				}
			}

			Texture2D texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
			texture.SetPixels(ordered);
			texture.Apply();
			return texture;
		}

		private static Color ReadPixel(byte[] data, int pos, int bytesPerPixel, bool grey)
		{
			if (grey)
			{
				float v = data[pos] / 255f;
				return new Color(v, v, v, 1f);
			}
			switch (bytesPerPixel)
			{
				case 2:
					{
						// A-RRRRR-GGGGG-BBBBB, little-endian.
						int p = data[pos] | (data[pos + 1] << 8);
						float r = ((p >> 10) & 0x1F) / 31f;
						float g = ((p >> 5) & 0x1F) / 31f;
						float b = (p & 0x1F) / 31f;
						return new Color(r, g, b, 1f);
					}
				case 3:
					return new Color(data[pos + 2] / 255f, data[pos + 1] / 255f, data[pos] / 255f, 1f);
				default:
					return new Color(data[pos + 2] / 255f, data[pos + 1] / 255f, data[pos] / 255f, data[pos + 3] / 255f);
			}
		}
	}
}
