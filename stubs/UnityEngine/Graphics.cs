// Stands in for Unity's Texture, Texture2D, TextureFormat, ImageConversion (real PNG decoding), Sprite, Material,
// Renderer, SpriteRenderer, Camera, Canvas, GUI and WWW: pixels are kept, nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public enum TextureFormat
	{
		ARGB32 = 5,
		RGBA32 = 4
	}

	public class Texture : Object
	{
		public int width { get; internal set; }

		public int height { get; internal set; }
	}

	/// <summary>Pixels in a Color[], row 0 at the bottom (as Unity). GetPixel outside the texture repeats it.</summary>
	public class Texture2D : Texture
	{
		internal Color[] pixels;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true, false) { }

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			// The format, mip chain and linear flag are ignored here, while Unity keeps the format
			// and mip levels.
			Resize(width, height);
		}

		internal void Resize(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		public Color GetPixel(int x, int y)
		{
			if (pixels.Length == 0)
				return new Color();
			x = ((x % width) + width) % width;
			y = ((y % height) + height) % height;
			return pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color c)
		{
			if (x >= 0 && y >= 0 && x < width && y < height)
				pixels[y * width + x] = c;
		}

		/// <summary>Nothing to upload: the pixels are already what GetPixel reads.</summary>
		public void Apply() { }
	}

	public static class ImageConversion
	{
		/// <summary>Decodes a PNG (8-bit, non-interlaced, grey/RGB/palette/grey+alpha/RGBA) into tex; false when it cannot.</summary>
		public static bool LoadImage(Texture2D tex, byte[] data)
		{
			try
			{
				return DecodePng(tex, data);
			}
			catch (Exception e) when (e is InvalidDataException || e is IndexOutOfRangeException || e is ArgumentException || e is EndOfStreamException || e is OverflowException)
			{
				return false;
			}
		}

		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };

		static int BigEndian(byte[] d, int at) { return d[at] << 24 | d[at + 1] << 16 | d[at + 2] << 8 | d[at + 3]; }

		static bool DecodePng(Texture2D tex, byte[] data)
		{
			if (data == null || data.Length < 8 || !data.Take(8).SequenceEqual(Signature))
				return false;
			int w = 0, h = 0, colorType = -1;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int at = 8; at + 8 <= data.Length;)
			{
				int len = BigEndian(data, at);
				string type = System.Text.Encoding.ASCII.GetString(data, at + 4, 4);
				int body = at + 8;
				if (len < 0 || body + len > data.Length)
					return false;
				if (type == "IHDR")
				{
					w = BigEndian(data, body);
					h = BigEndian(data, body + 4);
					colorType = data[body + 9];
					if (data[body + 8] != 8 || data[body + 10] != 0 || data[body + 11] != 0 || data[body + 12] != 0)
						return false;
				}
				else if (type == "PLTE")
					palette = data.Skip(body).Take(len).ToArray();
				else if (type == "tRNS")
					trns = data.Skip(body).Take(len).ToArray();
				else if (type == "IDAT")
					idat.Write(data, body, len);
				else if (type == "IEND")
					break;
				at = body + len + 4;
			}
			int channels = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 3 ? 1 : colorType == 4 ? 2 : colorType == 6 ? 4 : 0;
			if (channels == 0 || w <= 0 || h <= 0 || idat.Length < 2 || colorType == 3 && palette == null)
				return false;

			int stride = w * channels;
			var raw = new byte[(stride + 1) * h];
			idat.Position = 2; // zlib header
			using (var inflate = new DeflateStream(idat, CompressionMode.Decompress))
				for (int read = 0, n; read < raw.Length; read += n)
					if ((n = inflate.Read(raw, read, raw.Length - read)) == 0)
						return false;

			var rows = new byte[h][];
			var prev = new byte[stride];
			for (int y = 0; y < h; y++)
			{
				var row = new byte[stride];
				int filter = raw[y * (stride + 1)];
				Array.Copy(raw, y * (stride + 1) + 1, row, 0, stride);
				for (int i = 0; i < stride; i++)
				{
					int a = i >= channels ? row[i - channels] : 0, b = prev[i], c = i >= channels ? prev[i - channels] : 0;
					switch (filter)
					{
						case 0: break;
						case 1: row[i] += (byte)a; break;
						case 2: row[i] += (byte)b; break;
						case 3: row[i] += (byte)((a + b) / 2); break;
						case 4: row[i] += (byte)Paeth(a, b, c); break;
						default: return false;
					}
				}
				rows[y] = prev = row;
			}

			tex.Resize(w, h);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					var p = rows[y];
					int i = x * channels;
					byte r, g, bl, al = 255;
					switch (colorType)
					{
						case 0: r = g = bl = p[i]; if (trns != null && trns.Length >= 2 && p[i] == trns[1]) al = 0; break;
						case 2:
							r = p[i]; g = p[i + 1]; bl = p[i + 2];
							if (trns != null && trns.Length >= 6 && r == trns[1] && g == trns[3] && bl == trns[5]) al = 0;
							break;
						case 3:
							int k = p[i];
							if (k * 3 + 2 >= palette.Length)
								return false;
							r = palette[k * 3]; g = palette[k * 3 + 1]; bl = palette[k * 3 + 2];
							if (trns != null && k < trns.Length) al = trns[k];
							break;
						case 4: r = g = bl = p[i]; al = p[i + 1]; break;
						default: r = p[i]; g = p[i + 1]; bl = p[i + 2]; al = p[i + 3]; break;
					}
					// Unity's rows go bottom-up: the image's top row is the texture's last row.
					tex.pixels[(h - 1 - y) * w + x] = new Color(r / 255f, g / 255f, bl / 255f, al / 255f);
				}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }

		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			// The pivot is dropped here, while Unity keeps it in Sprite.pivot.
			return new Sprite { texture = texture, rect = rect };
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";

		Material _material;

		/// <summary>This renderer's own material, made on first use (as Unity instantiates it).</summary>
		public Material material
		{
			get { return _material ? _material : (_material = new Material()); }
			set { _material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		/// <summary>The first enabled Camera on an active object.</summary>
		public static Camera main
		{
			// The MainCamera tag is not checked here, unlike Unity, whose main camera must carry
			// that tag.
			get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled); }
		}

		/// <summary>Screen units are world units here.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}

	public class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
	}

	/// <summary>Immediate-mode drawing: nothing is drawn.</summary>
	public static class GUI
	{
		public static Color color = Color.white;

		public static void Box(Rect position, string text) { }
	}

	/// <summary>A download: only local "file://" urls are read (at once); anything else fails.</summary>
	public class WWW
	{
		readonly string _path;
		readonly byte[] _bytes;

		public WWW(string url)
		{
			if (url != null && url.StartsWith("file://"))
			{
				_path = Uri.UnescapeDataString(url.Substring("file://".Length));
				if (File.Exists(_path))
					_bytes = File.ReadAllBytes(_path);
				else
					error = "Couldn't open file " + _path;
			}
			else
				error = "Cannot connect to destination host";
		}

		public string error { get; private set; }

		public int bytesDownloaded { get { return _bytes != null ? _bytes.Length : 0; } }

		/// <summary>A placeholder clip named after the file.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return new AudioClip { name = _path != null ? Path.GetFileNameWithoutExtension(_path) : "" };
		}
	}
}
