// Stands in for the engine's textures (Texture, Texture2D, RenderTexture, Sprite, TextureFormat). A Texture2D and a
// RenderTexture hold real pixels in memory: pixels are set and read back, ReadPixels copies from the active render
// texture (the screen, with nothing drawn, reads as black), and EncodeToPNG writes a real PNG file image (8-bit RGBA,
// zlib-compressed). Nothing reaches a graphics device.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, RGB565 = 4 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

	public abstract class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode = FilterMode.Bilinear;
		public TextureWrapMode wrapMode;

		// Pixels row by row from the bottom left, as the engine numbers them.
		internal Color[] pixels = new Color[0];

		internal void Fill(Color c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }
		internal Color Pixel(int x, int y)
		{
			if (width == 0 || height == 0) return Color.clear;
			return pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
		}
	}

	public sealed class Texture2D : Texture
	{
		public TextureFormat format { get; private set; }
		public bool mipmap { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			base.width = width;
			base.height = height;
			format = textureFormat;
			mipmap = mipChain;
			name = "";
			pixels = new Color[width * height];
		}

		public Color GetPixel(int x, int y) { return Pixel(x, y); }
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
		}
		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixels(Color[] colors)
		{
			if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}
		// Uploading to the device: nothing to do here.
		public void Apply() { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

		// Copies the rectangle of the active render texture to (destX, destY); with none active, the screen holds no picture.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			RenderTexture from = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y;
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, from != null ? from.Pixel(sx + x, sy + y) : Color.black);
		}

		public void Resize(int width, int height)
		{
			base.width = width;
			base.height = height;
			pixels = new Color[width * height];
		}

		public byte[] EncodeToPNG() { return Png.Encode(this); }
	}

	public class RenderTexture : Texture
	{
		private static RenderTexture _active;
		public static RenderTexture active { get { return _active; } set { _active = value; } }

		public int depth;
		public RenderTextureFormat format;
		public bool created { get; private set; }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			base.width = width;
			base.height = height;
			this.depth = depth;
			this.format = format;
			name = "";
			pixels = new Color[width * height];
		}

		// A blank render texture, as the engine makes a new one: 256x256 with a 24-bit depth buffer.
		private RenderTexture() : this(256, 256, 24) { }

		public bool Create() { created = true; return true; }
		public void Release() { created = false; }
		public bool IsCreated() { return created; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
		{
			return new RenderTexture(width, height, depthBuffer, format);
		}
		public static void ReleaseTemporary(RenderTexture temp) { if (temp != null) temp.Release(); }
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = "" };
		}
	}

	// A minimal PNG writer: signature, IHDR (8-bit RGBA), one zlib IDAT, IEND; each row with filter 0, top row first.
	internal static class Png
	{
		public static byte[] Encode(Texture t)
		{
			var raw = new MemoryStream();
			for (int y = t.height - 1; y >= 0; y--)
			{
				raw.WriteByte(0);
				for (int x = 0; x < t.width; x++)
				{
					Color32 c = t.Pixel(x, y);
					raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
				}
			}
			var packed = new MemoryStream();
			using (var z = new ZLibStream(packed, CompressionLevel.Optimal, true)) raw.WriteTo(z);

			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var header = new byte[13];
			BigEndian(header, 0, (uint)t.width);
			BigEndian(header, 4, (uint)t.height);
			header[8] = 8;  // bits per channel
			header[9] = 6;  // RGBA
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", packed.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void Chunk(Stream s, string type, byte[] data)
		{
			var b = new byte[12 + data.Length];
			BigEndian(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) b[4 + i] = (byte)type[i];
			Array.Copy(data, 0, b, 8, data.Length);
			BigEndian(b, 8 + data.Length, Crc32.Of(b, 4, 4 + data.Length));
			s.Write(b, 0, b.Length);
		}

		private static void BigEndian(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v;
		}
	}

	// CRC-32 (polynomial 0xEDB88320), as PNG chunks and the engine's name hashes use it.
	internal static class Crc32
	{
		private static uint[] table;

		public static uint Of(byte[] b) { return Of(b, 0, b.Length); }
		public static uint Of(byte[] b, int start, int count)
		{
			if (table == null)
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				table = t;
			}
			uint crc = 0xFFFFFFFFu;
			for (int i = start; i < start + count; i++) crc = table[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
