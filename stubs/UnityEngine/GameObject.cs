// Stand-in for the Unity engine (UnityEngine): GameObject, with its components, tags, layers,
// active state, Find and messages. Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1,
	}

	public sealed class GameObject : Object
	{
		static readonly List<GameObject> sceneObjects = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		bool activeSelfValue = true;
		bool inScene;
		Transform transformComponent;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		// An object outside the scene (a prefab loaded from Resources) gets no messages and is not found.
		internal GameObject(string name, bool attach)
		{
			this.name = name;
			tag = "Untagged";
			transformComponent = new Transform();
			transformComponent.Attach(this);
			components.Add(transformComponent);
			if (attach)
			{
				inScene = true;
				sceneObjects.Add(this);
			}
		}

		internal static List<GameObject> SceneObjects()
		{
			sceneObjects.RemoveAll(g => g.destroyed);
			return sceneObjects.ToList();
		}

		internal bool IsInScene { get { return inScene; } }

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return transformComponent; } }
		/// <summary>
		/// Any string is accepted here; Unity reports an error when a tag not defined in the
		/// project is set.
		/// </summary>
		public string tag { get; set; }
		/// <summary>
		/// Any int is kept here; Unity rejects a layer outside 0 to 31 with an error.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfValue)
					return false;
				Transform parent = transformComponent.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfValue == value)
				return;
			List<GameObject> affected = AllInHierarchy();
			Dictionary<GameObject, bool> before = affected.ToDictionary(g => g, g => g.activeInHierarchy);
			activeSelfValue = value;
			foreach (GameObject g in affected)
			{
				bool now = g.activeInHierarchy;
				if (before[g] != now && g.inScene)
					g.ActiveChanged(now);
			}
		}

		internal void ActiveChanged(bool nowActive)
		{
			foreach (Component c in components.ToList())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				// A component's Awake that deactivates the object leaves the others for its next activation.
				if (nowActive && !activeInHierarchy)
					break;
				if (nowActive)
					mb.Activate();
				else
					mb.Deactivate();
			}
		}

		internal List<GameObject> AllInHierarchy()
		{
			var list = new List<GameObject> { this };
			foreach (Transform child in transformComponent.children.ToList())
				list.AddRange(child.gameObject.AllInHierarchy());
			return list;
		}

		// Put an object made outside the scene (a clone, or a new object's subtree) into it: Awake and OnEnable run.
		internal void AttachToScene()
		{
			foreach (GameObject g in AllInHierarchy())
			{
				if (g.inScene)
					continue;
				g.inScene = true;
				sceneObjects.Add(g);
			}
			foreach (GameObject g in AllInHierarchy())
				if (g.activeInHierarchy)
					g.ActiveChanged(true);
		}

		internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
		{
			var clone = new GameObject(name, false);
			map[this] = clone;
			map[transformComponent] = clone.transformComponent;
			clone.tag = tag;
			clone.layer = layer;
			clone.activeSelfValue = activeSelfValue;
			clone.transformComponent.localPosition = transformComponent.localPosition;
			clone.transformComponent.localRotation = transformComponent.localRotation;
			clone.transformComponent.localScale = transformComponent.localScale;
			foreach (Component c in components)
			{
				if (c is Transform || c.destroyed)
					continue;
				Component copy = Component.Create(c.GetType());
				copy.Attach(clone);
				Behaviour b = c as Behaviour;
				if (b != null)
					((Behaviour)copy).SetEnabledSilently(b.enabled);
				clone.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in transformComponent.children)
			{
				GameObject childClone = child.gameObject.CloneHierarchy(map);
				childClone.transformComponent.SetParentSilently(clone.transformComponent);
			}
			return clone;
		}

		// Components

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null)
					AddComponent(req.m_Type0);
			Component c = Component.Create(componentType);
			c.Attach(this);
			components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && inScene && activeInHierarchy)
				mb.Activate();
			return c;
		}

		public Component GetComponent(Type type)
		{
			return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}

		public T GetComponent<T>()
		{
			return (T)(object)components.FirstOrDefault(c => c is T && !c.destroyed);
		}

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy)
				return;
			found.AddRange(GetComponents(type));
			foreach (Transform child in transformComponent.children)
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T GetComponentInParent<T>()
		{
			// This walk also searches inactive objects, this one included; Unity's
			// GetComponentInParent skips inactive objects by default.
			for (Transform t = transformComponent; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null)
					return c;
			}
			return default(T);
		}

		// Tags

		public bool CompareTag(string tag)
		{
			// An undefined tag simply compares unequal in this stub, whereas Unity reports an
			// error for it.
			return this.tag == tag;
		}

		// Find by name, or by a path of names from a root ("/Root/Child" or "Root/Child")

		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			List<GameObject> all = SceneObjects();
			if (!name.Contains("/"))
				return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
			bool fromRoot = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject g in all)
			{
				if (g.name != parts[0] || !g.activeInHierarchy || (fromRoot && g.transform.parent != null))
					continue;
				Transform found = g.transform.Find(string.Join("/", parts.Skip(1).ToArray()));
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}

		// Messages

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (Component c in components.ToList())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed)
					received |= mb.Message(methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		public void SampleAnimation(AnimationClip clip, float time)
		{
			if (clip != null)
				clip.SampleAnimation(this, time);
		}

		// Unity 4 shortcuts
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			bool wasActive = activeInHierarchy && inScene;
			foreach (Transform child in transformComponent.children.ToList())
				child.gameObject.DestroyNow();
			foreach (Component c in components.ToList())
				c.DestroyComponent(wasActive);
			transformComponent.SetParentSilently(null);
			destroyed = true;
			sceneObjects.Remove(this);
		}

		internal void RemoveComponent(Component c)
		{
			components.Remove(c);
		}

		// For the host's reset between runs: drop every object without messages.
		internal static void ClearScene()
		{
			foreach (GameObject g in sceneObjects.ToList())
			{
				foreach (Component c in g.components)
					c.destroyed = true;
				g.destroyed = true;
			}
			sceneObjects.Clear();
		}
	}
}
