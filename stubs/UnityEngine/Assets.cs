// Stand-in for the Unity engine (UnityEngine): text assets, scriptable objects, asset bundles and Resources.
// Resources.Load reads the app's files under Resources.root (src/Resources, set by the host).
// Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public sealed class TextAsset : Object
	{
		readonly byte[] data;

		public TextAsset(byte[] data)
		{
			this.data = data ?? new byte[0];
		}

		public string text { get { return Encoding.UTF8.GetString(data); } }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			var instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = type.Name;
			return instance;
		}
	}

	// A bundle file is the stand-in's own plainest format: the prefab JSON of one GameObject (see Prefab), in
	// UTF-8. That GameObject is the bundle's main asset, named by its name; other bytes are no bundle (null).
	public class AssetBundle : Object
	{
		internal readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		public Object mainAsset { get { return assets.Values.FirstOrDefault(); } }

		public static AssetBundle CreateFromMemoryImmediate(byte[] binary)
		{
			GameObject main;
			try
			{
				main = Prefab.Load(Encoding.UTF8.GetString(binary ?? new byte[0]));
			}
			catch (Exception e)
			{
				Debug.LogError("AssetBundle: CreateFromMemoryImmediate: not a bundle: " + e.Message);
				return null;
			}
			var bundle = new AssetBundle();
			bundle.assets[main.name] = main;
			return bundle;
		}

		public void Unload(bool unloadAllLoadedObjects)
		{
			assets.Clear();
		}
	}

	public static class Resources
	{
		// Where the app's Resources folder is; set by the host.
		public static string root { get; set; } = "Resources";

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			string basePath = Path.Combine(root, path);
			string directory = Path.GetDirectoryName(basePath);
			if (!Directory.Exists(directory))
				return null;
			string file = Directory.GetFiles(directory, Path.GetFileName(basePath) + ".*").OrderBy(f => f).FirstOrDefault();
			if (file == null)
				return null;
			Object asset = LoadFile(file, systemTypeInstance);
			if (asset != null && !(asset is GameObject))
				asset.name = Path.GetFileName(path);
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();

		// Art that is not here is a blank placeholder: an empty file whose extension names the kind of asset.
		static Object LoadFile(string file, Type type)
		{
			string extension = Path.GetExtension(file).ToLowerInvariant();
			byte[] data = File.ReadAllBytes(file);
			switch (extension)
			{
				case ".prefab":
					Object prefab;
					if (!prefabs.TryGetValue(file, out prefab) || prefab == null)
						prefabs[file] = prefab = Prefab.Load(Encoding.UTF8.GetString(data));
					return prefab;
				case ".asset":
					Object asset;
					if (!prefabs.TryGetValue(file, out asset) || asset == null)
						prefabs[file] = asset = Prefab.LoadAsset(Encoding.UTF8.GetString(data));
					return asset;
				case ".png":
				case ".jpg":
				case ".texture":
					var texture = new Texture2D(4, 4);
					if (data.Length > 0)
						texture.LoadImage(data);
					else
						texture.SetPixels32(Enumerable.Repeat(new Color32(255, 255, 255, 255), 16).ToArray());
					return texture;
				case ".font":
					return new Font();
				case ".anim":
					return new AnimationClip();
				case ".audio":
					return AudioClip.Create(Path.GetFileNameWithoutExtension(file), 44100, 1, 44100, false, false);
				case ".mat":
					return new Material(Shader.Find("Diffuse"));
				default:
					return new TextAsset(data);
			}
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.FindObjectsOfType(type);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation { isDone = true };
		}
	}
}
