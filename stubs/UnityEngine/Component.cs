// Stand-in for the Unity engine (UnityEngine): Component and Behaviour, with Unity 4's shortcuts.
// Written from the callers in src/; see README.
using System;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
	public class Component : Object
	{
		GameObject owner;

		internal static Component Create(Type type)
		{
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				throw new ArgumentException("AddComponent asks for a type that is not a concrete component: " + type);
			Component c;
			try
			{
				c = (Component)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				c = (Component)FormatterServices.GetUninitializedObject(type);
			}
			// As Unity's serializer does, a behaviour's serialized lists and arrays start empty, not null.
			if (c is MonoBehaviour)
				foreach (FieldInfo f in SerializedFields(type))
					if (f.GetValue(c) == null && (f.FieldType.IsArray || f.FieldType.IsGenericType))
						f.SetValue(c, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Activator.CreateInstance(f.FieldType));
			return c;
		}

		internal void Attach(GameObject go)
		{
			owner = go;
		}

		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner != null ? owner.transform : null; } }

		public override string name
		{
			get { return owner != null ? owner.name : base.name; }
			set
			{
				if (owner != null)
					owner.name = value;
				else
					base.name = value;
			}
		}

		public string tag
		{
			get { return owner.tag; }
			set { owner.tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return owner.CompareTag(tag);
		}

		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return owner.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return owner.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }

		// Unity 4 shortcuts
		public Renderer renderer { get { return owner.renderer; } }
		public Camera camera { get { return owner.camera; } }
		public Animation animation { get { return owner.animation; } }
		public Collider collider { get { return owner.collider; } }
		public Rigidbody rigidbody { get { return owner.rigidbody; } }

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			// Unity only logs an error when a Transform is destroyed and carries on; this stub
			// throws InvalidOperationException instead.
			if (this is Transform)
				throw new InvalidOperationException("Can't destroy Transform component of '" + name + "'.");
			DestroyComponent(owner != null && owner.IsInScene && owner.activeInHierarchy);
			if (owner != null)
				owner.RemoveComponent(this);
		}

		internal virtual void DestroyComponent(bool wasActive)
		{
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (enabledValue == value)
					return;
				enabledValue = value;
				EnabledChanged(value);
			}
		}

		public bool isActiveAndEnabled
		{
			get { return enabledValue && gameObject != null && gameObject.activeInHierarchy; }
		}

		internal void SetEnabledSilently(bool value)
		{
			enabledValue = value;
		}

		internal virtual void EnabledChanged(bool value)
		{
		}
	}
}
