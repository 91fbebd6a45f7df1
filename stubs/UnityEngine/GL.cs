// Stand-in for the Unity engine (UnityEngine): GL, immediate drawing, rasterised in software into
// RenderTexture.active as far as the app's drawing needs: textured quads under the projection and modelview
// matrices, inside the viewport, each pixel coloured by the material of the last SetPass ("Custom/Sample
// Background": _CameraTexture at _CameraTextureM times the texture coordinate, divided by w; any other shader:
// _MainTex at the texture coordinate, or the material's colour without one). No depth test, no blending; other
// primitives draw nothing. Written from the callers in src/; see README.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GL
	{
		public const int QUADS = 7;

		const string SAMPLE_BACKGROUND_SHADER = "Custom/Sample Background";

		struct Corner
		{
			internal Vector4 clip;
			internal Vector3 texCoord;
			internal Color color;
		}

		static Matrix4x4 projection = Matrix4x4.identity;
		static readonly Stack<Matrix4x4[]> saved = new Stack<Matrix4x4[]>();
		static Rect viewport;
		static RenderTexture viewportTarget;
		static Material pass;
		static int mode = -1;
		static readonly List<Corner> vertices = new List<Corner>();
		static Vector3 texCoord;
		static Color color = UnityEngine.Color.white;

		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

		static GL()
		{
			EngineLoop.Resetting += Reset;
		}

		static void Reset()
		{
			projection = Matrix4x4.identity;
			modelview = Matrix4x4.identity;
			saved.Clear();
			viewportTarget = null;
			pass = null;
			mode = -1;
			vertices.Clear();
			texCoord = Vector3.zero;
			color = UnityEngine.Color.white;
		}

		// Material.SetPass: the material that colours what is drawn next.
		internal static void SetPass(Material material)
		{
			pass = material;
		}

		public static void PushMatrix()
		{
			saved.Push(new[] { projection, modelview });
		}

		public static void PopMatrix()
		{
			if (saved.Count == 0)
				return;
			Matrix4x4[] top = saved.Pop();
			projection = top[0];
			modelview = top[1];
		}

		public static void LoadIdentity()
		{
			modelview = Matrix4x4.identity;
		}

		// x and y in pixels of the screen, (0, 0) at its bottom left.
		public static void LoadPixelMatrix()
		{
			LoadPixelMatrix(0f, Screen.width, 0f, Screen.height);
		}

		public static void LoadPixelMatrix(float left, float right, float bottom, float top)
		{
			projection = Matrix4x4.Ortho(left, right, bottom, top, -1f, 100f);
			modelview = Matrix4x4.identity;
		}

		public static void LoadProjectionMatrix(Matrix4x4 mat)
		{
			projection = mat;
		}

		// Holds for the render target active now; another target is drawn whole.
		public static void Viewport(Rect pixelRect)
		{
			viewport = pixelRect;
			viewportTarget = RenderTexture.active;
		}

		public static void Begin(int mode)
		{
			GL.mode = mode;
			vertices.Clear();
		}

		public static void End()
		{
			RenderTexture target = RenderTexture.active;
			if (mode == QUADS && target != null)
			{
				Rect area = viewportTarget == target ? viewport : new Rect(0f, 0f, target.width, target.height);
				Func<Vector3, Color, Color> shade = Shader();
				for (int i = 0; i + 3 < vertices.Count; i += 4)
				{
					DrawTriangle(target, area, shade, vertices[i], vertices[i + 1], vertices[i + 2]);
					DrawTriangle(target, area, shade, vertices[i], vertices[i + 2], vertices[i + 3]);
				}
			}
			mode = -1;
			vertices.Clear();
		}

		public static void Vertex3(float x, float y, float z)
		{
			vertices.Add(new Corner { clip = projection * (modelview * new Vector4(x, y, z, 1f)), texCoord = texCoord, color = color });
		}

		public static void TexCoord2(float x, float y)
		{
			texCoord = new Vector3(x, y, 0f);
		}

		public static void TexCoord3(float x, float y, float z)
		{
			texCoord = new Vector3(x, y, z);
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
		{
			Clear(clearDepth, clearColor, backgroundColor, 1f);
		}

		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth)
		{
			RenderTexture target = RenderTexture.active;
			if (!clearColor || target == null)
				return;
			Color32 fill = backgroundColor;
			for (int y = 0; y < target.height; y++)
				for (int x = 0; x < target.width; x++)
					target.SetPixel(x, y, fill);
		}

		// Every pixel whose centre lies in the triangle, with the texture coordinate and colour interpolated
		// for perspective (by 1/w).
		static void DrawTriangle(RenderTexture target, Rect area, Func<Vector3, Color, Color> shade, Corner a, Corner b, Corner c)
		{
			if (a.clip.w <= 0f || b.clip.w <= 0f || c.clip.w <= 0f)
				return;
			Vector2 pa = ToPixels(a.clip, area), pb = ToPixels(b.clip, area), pc = ToPixels(c.clip, area);
			float twiceArea = Edge(pa, pb, pc);
			if (twiceArea == 0f)
				return;

			int minX = Math.Max(Math.Max(0, (int)area.xMin), Mathf.FloorToInt(Mathf.Min(pa.x, Mathf.Min(pb.x, pc.x))));
			int maxX = Math.Min(Math.Min(target.width, (int)area.xMax) - 1, Mathf.CeilToInt(Mathf.Max(pa.x, Mathf.Max(pb.x, pc.x))));
			int minY = Math.Max(Math.Max(0, (int)area.yMin), Mathf.FloorToInt(Mathf.Min(pa.y, Mathf.Min(pb.y, pc.y))));
			int maxY = Math.Min(Math.Min(target.height, (int)area.yMax) - 1, Mathf.CeilToInt(Mathf.Max(pa.y, Mathf.Max(pb.y, pc.y))));

			float ia = 1f / a.clip.w, ib = 1f / b.clip.w, ic = 1f / c.clip.w;
			for (int y = minY; y <= maxY; y++)
				for (int x = minX; x <= maxX; x++)
				{
					Vector2 p = new Vector2(x + 0.5f, y + 0.5f);
					float wa = Edge(pb, pc, p) / twiceArea, wb = Edge(pc, pa, p) / twiceArea, wc = Edge(pa, pb, p) / twiceArea;
					if (wa < 0f || wb < 0f || wc < 0f)
						continue;
					wa *= ia;
					wb *= ib;
					wc *= ic;
					float sum = wa + wb + wc;
					wa /= sum;
					wb /= sum;
					wc /= sum;
					Vector3 tc = new Vector3(a.texCoord.x * wa + b.texCoord.x * wb + c.texCoord.x * wc, a.texCoord.y * wa + b.texCoord.y * wb + c.texCoord.y * wc, a.texCoord.z * wa + b.texCoord.z * wb + c.texCoord.z * wc);
					target.SetPixel(x, y, shade(tc, a.color * wa + b.color * wb + c.color * wc));
				}
		}

		static Vector2 ToPixels(Vector4 clip, Rect area)
		{
			return new Vector2(area.x + (clip.x / clip.w + 1f) * 0.5f * area.width, area.y + (clip.y / clip.w + 1f) * 0.5f * area.height);
		}

		static float Edge(Vector2 from, Vector2 to, Vector2 p)
		{
			return (to.x - from.x) * (p.y - from.y) - (to.y - from.y) * (p.x - from.x);
		}

		// The pixel colour of the material of the last SetPass, from the texture coordinate and vertex colour.
		static Func<Vector3, Color, Color> Shader()
		{
			if (pass == null)
				return (tc, vertexColor) => vertexColor;
			if (pass.shader != null && pass.shader.name == SAMPLE_BACKGROUND_SHADER)
			{
				Matrix4x4 m = pass.GetMatrix("_CameraTextureM");
				Sampler camera = new Sampler(pass.GetTexture("_CameraTexture"));
				return (tc, vertexColor) =>
				{
					float x = m.m00 * tc.x + m.m01 * tc.y + m.m02 * tc.z + m.m03;
					float y = m.m10 * tc.x + m.m11 * tc.y + m.m12 * tc.z + m.m13;
					float w = m.m30 * tc.x + m.m31 * tc.y + m.m32 * tc.z + m.m33;
					return w > 0f ? camera.Bilinear(x / w, y / w) : new Color(0f, 0f, 0f, 1f);
				};
			}
			if (pass.mainTexture == null)
			{
				Color color = pass.color;
				return (tc, vertexColor) => color;
			}
			Sampler main = new Sampler(pass.mainTexture);
			Vector2 scale = pass.mainTextureScale, offset = pass.mainTextureOffset;
			return (tc, vertexColor) => main.Bilinear(tc.x * scale.x + offset.x, tc.y * scale.y + offset.y);
		}

		// A texture's pixels as they are when the drawing starts, read bilinearly and clamped at the edges
		// (black if it is no texture with pixels).
		sealed class Sampler
		{
			readonly Color32[] pixels;
			readonly int width;
			readonly int height;

			internal Sampler(Texture texture)
			{
				Texture2D image = texture as Texture2D;
				RenderTexture rendered = texture as RenderTexture;
				if (image != null)
				{
					pixels = image.GetPixels32();
				}
				else if (rendered != null)
				{
					pixels = new Color32[rendered.width * rendered.height];
					for (int y = 0; y < rendered.height; y++)
						for (int x = 0; x < rendered.width; x++)
							pixels[y * rendered.width + x] = rendered.Pixel(x, y);
				}
				else
				{
					pixels = new[] { new Color32(0, 0, 0, 255) };
				}
				width = image != null ? image.width : rendered != null ? rendered.width : 1;
				height = image != null ? image.height : rendered != null ? rendered.height : 1;
			}

			internal Color Bilinear(float u, float v)
			{
				float x = u * width - 0.5f, y = v * height - 0.5f;
				int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
				float fx = x - x0, fy = y - y0;
				int xa = Clamp(x0, width), xb = Clamp(x0 + 1, width), ya = Clamp(y0, height), yb = Clamp(y0 + 1, height);
				Color32 p00 = pixels[ya * width + xa], p10 = pixels[ya * width + xb], p01 = pixels[yb * width + xa], p11 = pixels[yb * width + xb];
				float w00 = (1f - fx) * (1f - fy), w10 = fx * (1f - fy), w01 = (1f - fx) * fy, w11 = fx * fy;
				const float scale = 1f / 255f;
				return new Color((p00.r * w00 + p10.r * w10 + p01.r * w01 + p11.r * w11) * scale,
					(p00.g * w00 + p10.g * w10 + p01.g * w01 + p11.g * w11) * scale,
					(p00.b * w00 + p10.b * w10 + p01.b * w01 + p11.b * w11) * scale,
					(p00.a * w00 + p10.a * w10 + p01.a * w01 + p11.a * w11) * scale);
			}

			static int Clamp(int i, int size)
			{
				return i < 0 ? 0 : i >= size ? size - 1 : i;
			}
		}
	}
}
