// Stand-in for the Unity engine (UnityEngine): prefabs. A prefab that the app loads with Resources.Load is
// a file <name>.prefab under the Resources folder, in a plain JSON form that this turns into GameObjects
// outside the scene (Instantiate puts copies into it):
//   { "name": "...", "active": true, "tag": "...", "layer": 5, "position": [x, y, z], "rotation": [x, y, z],
//     "scale": [x, y, z], "components": [ { "type": "UILabel", "enabled": true, "fields": { "text": "Hi" } } ],
//     "children": [ { ... } ] }
// Field values: numbers, strings, booleans, enum names, arrays (vectors, colours, rects, lists and arrays),
// objects (serializable classes); { "ref": "Child/Path" } for an object of the prefab (with "component": "Type"
// for one of its components; "" is the root), { "resource": "path" } for another asset; objects by name for
// a dictionary with string keys. A scriptable object is a file <name>.asset: { "type": "Full.Name", "fields": { ... } }.
// Written for the app's views; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	internal static class Prefab
	{
		const BindingFlags FieldFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();

		internal static GameObject Load(string json)
		{
			JObject root = JObject.Parse(json);
			var pending = new List<KeyValuePair<Component, JObject>>();
			GameObject go = Build(root, null, pending);
			foreach (KeyValuePair<Component, JObject> p in pending)
				SetFields(p.Key, p.Value, go);
			return go;
		}

		internal static ScriptableObject LoadAsset(string json)
		{
			JObject data = JObject.Parse(json);
			ScriptableObject asset = ScriptableObject.CreateInstance(FindType((string)data["type"]));
			if (data["fields"] != null)
				SetFields(asset, (JObject)data["fields"], null);
			return asset;
		}

		static GameObject Build(JObject data, Transform parent, List<KeyValuePair<Component, JObject>> pending)
		{
			var go = new GameObject((string)data["name"] ?? "GameObject", false);
			if (parent != null)
				go.transform.SetParentSilently(parent);
			go.tag = (string)data["tag"] ?? "Untagged";
			go.layer = (int?)data["layer"] ?? 0;
			if (data["position"] != null)
				go.transform.localPosition = (Vector3)Convert(data["position"], typeof(Vector3), null);
			if (data["rotation"] != null)
				go.transform.localRotation = Quaternion.Euler((Vector3)Convert(data["rotation"], typeof(Vector3), null));
			if (data["scale"] != null)
				go.transform.localScale = (Vector3)Convert(data["scale"], typeof(Vector3), null);
			foreach (JObject c in data["components"] ?? new JArray())
			{
				Type type = FindType((string)c["type"]);
				Component component = Component.Create(type);
				component.Attach(go);
				go.components.Add(component);
				if (c["enabled"] != null && component is Behaviour)
					((Behaviour)component).SetEnabledSilently((bool)c["enabled"]);
				if (c["fields"] != null)
					pending.Add(new KeyValuePair<Component, JObject>(component, (JObject)c["fields"]));
			}
			foreach (JObject child in data["children"] ?? new JArray())
				Build(child, go.transform, pending);
			if (data["active"] != null && !(bool)data["active"])
				go.SetActive(false);
			return go;
		}

		internal static Type FindType(string name)
		{
			lock (types)
			{
				Type type;
				if (!types.TryGetValue(name, out type))
				{
					type = typeof(Prefab).Assembly.GetTypes().FirstOrDefault(t => t.FullName == name)
						?? typeof(Prefab).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
					if (type == null)
						throw new ArgumentException("Prefab: no component type named " + name);
					types[name] = type;
				}
				return type;
			}
		}

		static void SetFields(object target, JObject fields, GameObject root)
		{
			foreach (JProperty p in fields.Properties())
			{
				MemberInfo member = FindMember(target.GetType(), p.Name);
				if (member == null)
					throw new ArgumentException("Prefab: " + target.GetType().Name + " has no field " + p.Name);
				FieldInfo field = member as FieldInfo;
				if (field != null)
					field.SetValue(target, Convert(p.Value, field.FieldType, root));
				else
					((PropertyInfo)member).SetValue(target, Convert(p.Value, ((PropertyInfo)member).PropertyType, root), null);
			}
		}

		static MemberInfo FindMember(Type type, string name)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				// Any instance field is filled, private ones too, and writable properties below as
				// well, unlike Unity's serializer, which fills only public or [SerializeField]
				// fields and never properties.
				FieldInfo f = t.GetField(name, FieldFlags | BindingFlags.DeclaredOnly);
				if (f != null)
					return f;
				PropertyInfo p = t.GetProperty(name, FieldFlags | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite)
					return p;
			}
			return null;
		}

		static object Convert(JToken value, Type type, GameObject root)
		{
			if (value.Type == JTokenType.Null)
				return null;
			JObject obj = value as JObject;
			if (obj != null && obj["ref"] != null)
			{
				Transform t = root.transform.Find((string)obj["ref"]);
				if (t == null)
					throw new ArgumentException("Prefab: no object at " + obj["ref"]);
				if (obj["component"] != null)
					return t.gameObject.GetComponent(FindType((string)obj["component"]));
				return type == typeof(Transform) ? (object)t : typeof(Component).IsAssignableFrom(type) ? t.gameObject.GetComponent(type) : t.gameObject;
			}
			if (obj != null && obj["resource"] != null)
				return Resources.Load((string)obj["resource"], type);
			if (type.IsEnum)
				return Enum.Parse(type, (string)value);
			JArray array = value as JArray;
			if (array != null)
			{
				float[] n = array.Type == JTokenType.Array && array.All(a => a.Type == JTokenType.Float || a.Type == JTokenType.Integer) ? array.Select(a => (float)a).ToArray() : null;
				if (type == typeof(Vector2)) return new Vector2(n[0], n[1]);
				if (type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0f);
				if (type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
				if (type == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
				if (type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1f);
				if (type == typeof(Color32)) return (Color32)new Color(n[0] / 255f, n[1] / 255f, n[2] / 255f, n.Length > 3 ? n[3] / 255f : 1f);
				if (type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
				if (type.IsArray)
				{
					Array result = Array.CreateInstance(type.GetElementType(), array.Count);
					for (int i = 0; i < array.Count; i++)
						result.SetValue(Convert(array[i], type.GetElementType(), root), i);
					return result;
				}
				var list = (IList)Activator.CreateInstance(type);
				Type element = type.GetGenericArguments()[0];
				foreach (JToken item in array)
					list.Add(Convert(item, element, root));
				return list;
			}
			// Dictionaries are filled from JSON objects here, though Unity's serializer does not
			// serialize dictionaries at all.
			if (obj != null && typeof(IDictionary).IsAssignableFrom(type))
			{
				var dictionary = (IDictionary)Activator.CreateInstance(type);
				foreach (JProperty p in obj.Properties())
					dictionary[p.Name] = Convert(p.Value, type.GetGenericArguments()[1], root);
				return dictionary;
			}
			if (obj != null)
			{
				object instance = Activator.CreateInstance(type, true);
				SetFields(instance, obj, root);
				return instance;
			}
			return value.ToObject(type);
		}
	}
}
