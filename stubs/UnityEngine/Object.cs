// Stand-in for the Unity engine (UnityEngine): Object, the base of everything the engine owns.
// Unity's `== null` for destroyed objects, Instantiate as a deep copy, Destroy at the end of the frame.
// Written from the callers in src/; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextInstanceID = 1;
		readonly int instanceID = nextInstanceID++;
		string objectName = "";
		internal bool destroyed;
		internal bool destroyPending;

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		public int GetInstanceID()
		{
			return instanceID;
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (ReferenceEquals(o, null) && other != null)
				return false;
			// An object is equal to itself also once destroyed, so collections still find it to remove it.
			return ReferenceEquals(this, o) || this == o;
		}

		public override int GetHashCode()
		{
			return instanceID;
		}

		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = IsNull(a), bNull = IsNull(b);
			if (aNull || bNull)
				return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		// Lifetime

		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj) || obj.destroyPending)
				return;
			if (t > 0f)
			{
				EngineLoop.ScheduleDestroy(obj, Time.time + t);
				return;
			}
			obj.destroyPending = true;
			EngineLoop.QueueDestroy(obj);
		}

		/// <summary>
		/// Does nothing in this stub, unlike Unity, which keeps the target from being destroyed
		/// when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target)
		{
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		// Finding

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in GameObject.SceneObjects())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					found.Add(go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType(c) && !c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled))
						found.Add(c);
			}
			// An array of the type asked for, as Unity's, so that "as T[]" works on it.
			if (!typeof(Object).IsAssignableFrom(type))
				return found.ToArray();
			Object[] typed = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(typed);
			return typed;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		// Instantiate: a deep copy. Objects and components inside the copied hierarchy are pointed
		// at their copies; serialized values are copied; assets outside it stay shared.

		public static Object Instantiate(Object original)
		{
			return Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null);
		}

		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original))
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject sourceObject = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (sourceObject == null)
			{
				Object copy = original.MemberwiseCloneObject();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = sourceObject.CloneHierarchy(map);
			clone.name = sourceObject.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopySerializedFields(pair.Key, pair.Value, map);
			if (position.HasValue)
				clone.transform.position = position.Value;
			if (rotation.HasValue)
				clone.transform.rotation = rotation.Value;
			clone.AttachToScene();
			return original is GameObject ? (Object)clone : map[original];
		}

		internal virtual Object MemberwiseCloneObject()
		{
			Object copy = (Object)MemberwiseClone();
			typeof(Object).GetField("instanceID", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, nextInstanceID++);
			return copy;
		}

		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && !engineBases.Contains(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType))
						yield return f;
		}

		static bool IsSerializable(Type t)
		{
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsGenericType)
				return false;
			return t.IsSerializable;
		}

		static void CopySerializedFields(Object source, Object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in SerializedFields(source.GetType()))
				f.SetValue(target, CopyValue(f.GetValue(source), map, 0));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum)
				return value;
			Object unityObject = value as Object;
			if (!ReferenceEquals(unityObject, null))
			{
				Object mapped;
				return map.TryGetValue(unityObject, out mapped) ? mapped : value;
			}
			if (depth > 7)
				return value;
			Array array = value as Array;
			if (array != null)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			Type type = value.GetType();
			if (!type.IsSerializable || typeof(Delegate).IsAssignableFrom(type))
				return value;
			object clone = System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(clone, CopyValue(f.GetValue(value), map, depth + 1));
			return clone;
		}
	}
}
