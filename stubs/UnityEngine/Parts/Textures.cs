// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat, RenderTexture and Sprite (Unity engine): textures hold
// pixels in memory; ReadPixels copies from the active render texture (or the blank screen); EncodeToPNG writes a real PNG.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	public sealed class Texture2D : Texture
	{
		private readonly Color[] _pixels;

		public TextureFormat format { get; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		/// <summary>
		/// The mipChain argument is ignored in this stub, which keeps a single level of pixels,
		/// unlike Unity, which builds a mipmap chain when it is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			_width = width;
			_height = height;
			format = textureFormat;
			_pixels = new Color[width * height];
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			RenderTexture from = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
			for (int y = 0; y < h; y++)
			{
				for (int x = 0; x < w; x++)
				{
					int dx = destX + x, dy = destY + y;
					if (dx < 0 || dy < 0 || dx >= _width || dy >= _height)
						continue;
					// Nothing is drawn: the screen is black, a render texture holds what it was filled with.
					_pixels[dy * _width + dx] = from != null ? from.GetPixel(sx + x, sy + y) : Color.black;
				}
			}
		}

		// Nothing is uploaded to a GPU here: the pixels are already where EncodeToPNG reads them.
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
		{
		}

		public byte[] EncodeToPNG()
		{
			bool alpha = format != TextureFormat.RGB24;
			int channels = alpha ? 4 : 3;
			var raw = new byte[(_width * channels + 1) * _height];
			int k = 0;
			// PNG rows run top to bottom; texture row 0 is the bottom one.
			for (int y = _height - 1; y >= 0; y--)
			{
				raw[k++] = 0;
				for (int x = 0; x < _width; x++)
				{
					Color c = _pixels[y * _width + x];
					raw[k++] = ToByte(c.r);
					raw[k++] = ToByte(c.g);
					raw[k++] = ToByte(c.b);
					if (alpha)
						raw[k++] = ToByte(c.a);
				}
			}
			byte[] compressed;
			using (var zipped = new MemoryStream())
			{
				using (var zlib = new ZLibStream(zipped, CompressionLevel.Optimal))
					zlib.Write(raw, 0, raw.Length);
				compressed = zipped.ToArray();
			}
			var header = new byte[13];
			WriteBigEndian(header, 0, (uint)_width);
			WriteBigEndian(header, 4, (uint)_height);
			header[8] = 8;
			header[9] = (byte)(alpha ? 6 : 2);
			using (var png = new MemoryStream())
			{
				png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				WriteChunk(png, "IHDR", header);
				WriteChunk(png, "IDAT", compressed);
				WriteChunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}
		}

		private static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }

		private static void WriteBigEndian(byte[] buffer, int offset, uint value)
		{
			buffer[offset] = (byte)(value >> 24);
			buffer[offset + 1] = (byte)(value >> 16);
			buffer[offset + 2] = (byte)(value >> 8);
			buffer[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			var chunk = new byte[data.Length + 12];
			WriteBigEndian(chunk, 0, (uint)data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
			Array.Copy(data, 0, chunk, 8, data.Length);
			WriteBigEndian(chunk, chunk.Length - 4, Crc32.Compute(chunk, 4, data.Length + 4));
			stream.Write(chunk, 0, chunk.Length);
		}
	}

	public class RenderTexture : Texture
	{
		private Color[] _pixels;

		public static RenderTexture active { get; set; }

		public int depth { get; }

		public RenderTexture(int width, int height, int depth)
		{
			_width = width;
			_height = height;
			this.depth = depth;
		}

		public void Release()
		{
			_pixels = null;
		}

		// For a camera rendering into this texture: fills it with one colour (e.g. the camera's background).
		internal void Fill(Color color)
		{
			_pixels = _pixels ?? new Color[_width * _height];
			Array.Fill(_pixels, color);
		}

		internal Color GetPixel(int x, int y)
		{
			if (_pixels == null || x < 0 || y < 0 || x >= _width || y >= _height)
				return Color.clear;
			return _pixels[y * _width + x];
		}
	}

	public sealed class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		private Sprite()
		{
		}

		/// <summary>
		/// The pivot argument is ignored in this stub and never stored, unlike Unity, where the
		/// created sprite keeps it as its pivot.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, name = texture.name };
		}
	}

	// CRC-32 (IEEE), as PNG chunks and Animator.StringToHash need it.
	internal static class Crc32
	{
		private static readonly uint[] Table = BuildTable();

		private static uint[] BuildTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				table[n] = c;
			}
			return table;
		}

		public static uint Compute(byte[] data, int offset, int count)
		{
			uint crc = 0xFFFFFFFFu;
			for (int i = offset; i < offset + count; i++)
				crc = Table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}
}
