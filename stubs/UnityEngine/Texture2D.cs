// Stand-in for the Unity engine (UnityEngine): textures with real pixels. Rows run from the bottom up, as in
// Unity; PNG and JPEG are decoded by StbImageSharp, PNG encoded by StbImageWriteSharp; mipmaps are box-filtered
// on demand. Nothing is uploaded or drawn. Written from the callers in src/; see README.
using System;
using System.IO;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3,
		RGBA32 = 4,
		RGB565 = 7,
	}

	public enum FilterMode
	{
		Bilinear = 1,
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1,
	}

	public class Texture : Object
	{
		static int nextNativeID = 1;
		readonly int nativeID = nextNativeID++;

		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }

		public int GetNativeTextureID()
		{
			// This stub returns a per-process counter starting at 1, not a graphics API handle as
			// in Unity.
			return nativeID;
		}
	}

	public class Texture2D : Texture
	{
		int w;
		int h;
		Color32[] pixels;
		Color32[][] mips;
		readonly bool mipChain;

		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.format = format;
			mipChain = mipmap;
			Allocate(width, height);
		}

		void Allocate(int width, int height)
		{
			w = Math.Max(1, width);
			h = Math.Max(1, height);
			pixels = new Color32[w * h];
			mips = null;
		}

		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		public int mipmapCount
		{
			get
			{
				if (!mipChain)
					return 1;
				int count = 1;
				for (int size = Math.Max(w, h); size > 1; size /= 2)
					count++;
				return count;
			}
		}

		// Pixels

		public Color GetPixel(int x, int y)
		{
			// This stub always clamps out-of-range coordinates to the edge pixel and ignores
			// wrapMode, unlike Unity, which clamps or repeats them according to the texture's wrap
			// mode. GetPixelBilinear reads its neighbours through here, so it clamps at the
			// borders as well.
			x = Mathf.Clamp(x, 0, w - 1);
			y = Mathf.Clamp(y, 0, h - 1);
			return pixels[y * w + x];
		}

		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * w - 0.5f, y = v * h - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h)
				return;
			pixels[y * w + x] = color;
			mips = null;
		}

		public Color[] GetPixels(int miplevel)
		{
			Color32[] source = GetPixels32(miplevel);
			var result = new Color[source.Length];
			for (int i = 0; i < source.Length; i++)
				result[i] = source[i];
			return result;
		}

		public Color32[] GetPixels32()
		{
			return GetPixels32(0);
		}

		public Color32[] GetPixels32(int miplevel)
		{
			if (miplevel <= 0)
				return (Color32[])pixels.Clone();
			BuildMips();
			return (Color32[])mips[Math.Min(miplevel, mips.Length - 1)].Clone();
		}

		public void SetPixels(Color[] colors)
		{
			SetPixels(0, 0, w, h, colors);
		}

		public void SetPixels(Color[] colors, int miplevel)
		{
			// Any mip level other than 0 is silently ignored in this stub, whereas Unity writes
			// the given colours into that mip level.
			if (miplevel == 0)
				SetPixels(colors);
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int row = 0; row < blockHeight; row++)
				for (int col = 0; col < blockWidth; col++)
					SetPixel(x + col, y + row, colors[row * blockWidth + col]);
		}

		public void SetPixels32(Color32[] colors)
		{
			if (colors.Length != pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
			mips = null;
		}

		public void Apply()
		{
			Apply(true, false);
		}

		public void Apply(bool updateMipmaps)
		{
			Apply(updateMipmaps, false);
		}

		/// <summary>
		/// Pixels stay readable and makeNoLongerReadable is ignored here. Every pixel write already
		/// drops the mip chain, and BuildMips rebuilds it from level 0 on demand. In Unity, mips
		/// only follow level 0 after Apply with updateMipmaps true.
		/// </summary>
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
		{
			if (updateMipmaps)
				mips = null;
		}

		// Copies from the active render texture (or a blank screen) into this texture at (destX, destY).
		public void ReadPixels(Rect source, int destX, int destY)
		{
			ReadPixels(source, destX, destY, true);
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			RenderTexture active = RenderTexture.active;
			int sx = (int)source.x, sy = (int)source.y;
			for (int row = 0; row < (int)source.height; row++)
				for (int col = 0; col < (int)source.width; col++)
				{
					Color32 c = active != null ? active.Pixel(sx + col, sy + row) : new Color32(0, 0, 0, 255);
					SetPixel(destX + col, destY + row, c);
				}
		}

		void BuildMips()
		{
			if (mips != null)
				return;
			int count = Math.Max(1, mipmapCount);
			mips = new Color32[count][];
			mips[0] = pixels;
			int mw = w, mh = h;
			for (int level = 1; level < count; level++)
			{
				int nw = Math.Max(1, mw / 2), nh = Math.Max(1, mh / 2);
				Color32[] prev = mips[level - 1];
				var next = new Color32[nw * nh];
				for (int y = 0; y < nh; y++)
					for (int x = 0; x < nw; x++)
					{
						int r = 0, g = 0, b = 0, a = 0, n = 0;
						for (int dy = 0; dy < 2; dy++)
							for (int dx = 0; dx < 2; dx++)
							{
								int px = Math.Min(x * 2 + dx, mw - 1), py = Math.Min(y * 2 + dy, mh - 1);
								Color32 c = prev[py * mw + px];
								r += c.r; g += c.g; b += c.b; a += c.a; n++;
							}
						next[y * nw + x] = new Color32((byte)(r / n), (byte)(g / n), (byte)(b / n), (byte)(a / n));
					}
				mips[level] = next;
				mw = nw;
				mh = nh;
			}
		}

		// Image files

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0)
				return false;
			StbImageSharp.ImageResult image;
			try
			{
				image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				// Unity shows an unreadable image as its small red-and-white "?" texture.
				Allocate(8, 8);
				for (int i = 0; i < pixels.Length; i++)
					pixels[i] = new Color32(255, 0, 0, 255);
				return false;
			}
			Allocate(image.Width, image.Height);
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int src = ((h - 1 - y) * w + x) * 4;
					pixels[y * w + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
				}
			format = TextureFormat.RGBA32;
			return true;
		}

		byte[] TopDownBytes()
		{
			var data = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[(h - 1 - y) * w + x];
					int dst = (y * w + x) * 4;
					data[dst] = c.r;
					data[dst + 1] = c.g;
					data[dst + 2] = c.b;
					data[dst + 3] = c.a;
				}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			using (var stream = new MemoryStream())
			{
				new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
	}

	// A render target: it holds pixels that the camera stand-in fills when it renders into it.
	public class RenderTexture : Texture
	{
		Color32[] pixels;

		public static RenderTexture active { get; set; }

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[Math.Max(1, width * height)];
		}

		/// <summary>
		/// Every call makes a new render texture in this stub, and nothing is pooled or reused as
		/// in Unity; ReleaseTemporary, Release and DiscardContents below do nothing.
		/// </summary>
		public static RenderTexture GetTemporary(int width, int height)
		{
			return new RenderTexture(width, height, 0);
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}

		public void Release()
		{
		}

		public void MarkRestoreExpected()
		{
		}

		public void DiscardContents()
		{
		}

		internal Color32 Pixel(int x, int y)
		{
			if (x < 0 || y < 0 || x >= width || y >= height)
				return new Color32(0, 0, 0, 255);
			return pixels[y * width + x];
		}

		internal void SetPixel(int x, int y, Color32 color)
		{
			pixels[y * width + x] = color;
		}

		// Filled by a camera render: the stand-in copies a source texture scaled to this target.
		internal void Fill(Texture2D source)
		{
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
					pixels[y * width + x] = source == null ? new Color32(0, 0, 0, 255)
						: (Color32)source.GetPixelBilinear((x + 0.5f) / width, (y + 0.5f) / height);
		}
	}
}
