// Stand-in for the Unity engine (UnityEngine): cameras, lights, renderers, materials, shaders, meshes and fonts,
// as plain holders of their values. Nothing is drawn here (GL draws: see GL.cs). A camera's Render fills its
// target texture from the host's camera image when one is set (the background the AR camera shows).
// Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Depth = 3,
	}

	public sealed class Camera : Behaviour
	{
		// What a render shows: set by the AR stand-in to the camera image.
		internal static Func<Camera, Texture2D> renderSource;

		public int cullingMask = -1;
		public float depth;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		Matrix4x4? projection;

		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToArray(); }
		}

		public int pixelWidth { get { return (int)(rect.width * TargetWidth); } }
		public int pixelHeight { get { return (int)(rect.height * TargetHeight); } }
		int TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		int TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(rect.x * TargetWidth, rect.y * TargetHeight, pixelWidth, pixelHeight); }
			set { rect = new Rect(value.x / TargetWidth, value.y / TargetHeight, value.width / TargetWidth, value.height / TargetHeight); }
		}

		public float aspect
		{
			get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; }
		}

		// Unity's view space looks down -z: the world-to-camera matrix flips z.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * transform.worldToLocalMatrix; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (projection.HasValue)
					return projection.Value;
				return orthographic
					? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
					: Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { projection = value; }
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 inverse = (projectionMatrix * worldToCameraMatrix).inverse;
			Vector3 near = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, -1f));
			Vector3 far = inverse.MultiplyPoint(new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, 1f));
			Vector3 direction = (far - near).normalized;
			Vector3 forwardAxis = transform.forward;
			float along = Vector3.Dot(direction, forwardAxis);
			Vector3 start = orthographic ? near : transform.position;
			float startDepth = orthographic ? nearClipPlane : 0f;
			return along == 0f ? near : start + direction * ((position.z - startDepth) / along);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 near = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, farClipPlane));
			return new Ray(near, far - near);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		public void CopyFrom(Camera other)
		{
			cullingMask = other.cullingMask;
			depth = other.depth;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			fieldOfView = other.fieldOfView;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			rect = other.rect;
			targetTexture = other.targetTexture;
			projection = other.projection;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}

		public void Render()
		{
			RenderTexture target = targetTexture ?? RenderTexture.active;
			if (target != null)
				target.Fill(renderSource != null ? renderSource(this) : null);
		}
	}

	public enum LightType
	{
		Directional = 1,
		Point = 2,
	}

	public enum LightShadows
	{
		None = 0,
	}

	public enum LightRenderMode
	{
		Auto = 0,
	}

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public float intensity = 1f;
		public int cullingMask = -1;
		public LightShadows shadows;
		public float cookieSize = 10f;
		public LightRenderMode renderMode;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never null in this stub: any name, even one that no shader has, gives a new Shader of
		/// that name, unlike Unity, which returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			return new Shader { name = name };
		}
	}

	// A material: its shader and the properties the code sets, kept by name.
	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<string, object> p in source.properties)
				properties[p.Key] = p.Value;
		}

		// A material that a prefab or bundle holds: { "shader": { "name": "..." } }.
		Material() : this((Shader)null)
		{
		}

		T Get<T>(string propertyName, T fallback)
		{
			object value;
			return properties.TryGetValue(propertyName, out value) && value is T ? (T)value : fallback;
		}

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

		/// <summary>
		/// Always true in this stub, unlike Unity, which answers from the material's shader; a
		/// property that was never set then reads back as the Get fallback (white, identity or
		/// null).
		/// </summary>
		public bool HasProperty(string propertyName) { return true; }
		public void SetTexture(string propertyName, Texture texture) { properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public void SetInt(string propertyName, int value) { properties[propertyName] = (float)value; }
		public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
		public Color GetColor(string propertyName) { return Get(propertyName, Color.white); }
		public void SetMatrix(string propertyName, Matrix4x4 value) { properties[propertyName] = value; }
		public Matrix4x4 GetMatrix(string propertyName) { return Get(propertyName, Matrix4x4.identity); }
		public void SetTextureScale(string propertyName, Vector2 scale) { properties[propertyName + "_ST_scale"] = scale; }
		public Vector2 GetTextureScale(string propertyName) { return Get(propertyName + "_ST_scale", Vector2.one); }
		public void SetTextureOffset(string propertyName, Vector2 offset) { properties[propertyName + "_ST_offset"] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return Get(propertyName + "_ST_offset", Vector2.zero); }

		public bool SetPass(int pass)
		{
			GL.SetPass(this);
			return true;
		}
	}

	public class Renderer : Component
	{
		// Kept by Instantiate, as the engine keeps a renderer's materials.
		[SerializeField]
		Material[] shared = new Material[0];
		bool instanced;
		bool enabledValue = true;

		public bool enabled { get { return enabledValue; } set { enabledValue = value; } }

		public Material sharedMaterial
		{
			get { return shared.Length > 0 ? shared[0] : null; }
			set { shared = new[] { value }; instanced = false; }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])shared.Clone(); }
			set { shared = value ?? new Material[0]; instanced = false; }
		}

		// As in Unity, reading material(s) gives this renderer its own copies.
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					shared = shared.Select(m => m == null ? null : new Material(m)).ToArray();
					instanced = true;
				}
				return (Material[])shared.Clone();
			}
			set { shared = value ?? new Material[0]; instanced = true; }
		}

		public Material material
		{
			get
			{
				if (shared.Length == 0)
					shared = new[] { new Material(Shader.Find("Diffuse")) };
				return materials[0];
			}
			set
			{
				if (shared.Length == 0)
					shared = new Material[1];
				shared[0] = value;
				instanced = true;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public int[] triangles { get; set; } = new int[0];

		public Bounds bounds
		{
			get
			{
				if (vertices.Length == 0)
					return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = vertices[0], max = vertices[0];
				foreach (Vector3 v in vertices)
				{
					min = Vector3.Min(min, v);
					max = Vector3.Max(max, v);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}

	public sealed class Projector : Behaviour
	{
	}

	public enum FontStyle
	{
		Normal = 0,
	}

	public sealed class Font : Object
	{
	}
}
