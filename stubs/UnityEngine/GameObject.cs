// Plain stand-in for Unity's GameObject, written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal static readonly List<GameObject> s_all = new List<GameObject>();

		internal readonly List<Component> m_components = new List<Component>();
		internal Transform m_transform;
		[SerializeField] internal bool m_activeSelf = true;
		[SerializeField] internal string m_tag = "Untagged";
		[SerializeField] internal int m_layer;
		internal bool m_prefabRoot;      // set by EngineLoop.MakePrefab: an asset, never active in the scene
		internal bool m_building;        // set while Instantiate builds the copy: no messages yet

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		internal GameObject(string name, bool withTransform)
		{
			m_name = name;
			s_all.Add(this);
			if (withTransform) AddComponent(typeof(Transform));
		}

		// ---- state ----

		public Transform transform { get { return m_transform; } }

		public int layer
		{
			get { return m_layer; }
			set
			{
				if (value < 0 || value > 31) throw new ArgumentException("A game object can only be in one layer. The layer needs to be in the range [0...31]");
				m_layer = value;
			}
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
		}

		public bool CompareTag(string tag) { return m_tag == tag; }

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed) return false;
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					GameObject g = t.m_gameObject;
					if (!g.m_activeSelf || g.m_prefabRoot || g.m_building) return false;
				}
				return (object)m_transform != null || m_activeSelf;
			}
		}

		// Unity 4's "active": get = activeInHierarchy-ish, set = SetActive on this object only.
		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public void SetActive(bool value)
		{
			if (m_destroyed || m_activeSelf == value) return;
			bool before = activeInHierarchy;
			m_activeSelf = value;
			bool after = activeInHierarchy;
			if (before != after) Lifecycle.ActivationChanged(this, after);
		}

		public void SetActiveRecursively(bool state)
		{
			if (m_destroyed) return;
			// set children first without messages, then this one, so messages go once in hierarchy order
			bool before = activeInHierarchy;
			SetSelfRecursive(this, state);
			bool after = activeInHierarchy;
			if (before != after) Lifecycle.ActivationChanged(this, after);
			else if (after)
			{
				// a child may have gone from inactive to active under an already active parent
				Lifecycle.ActivationChanged(this, true);
			}
		}

		static void SetSelfRecursive(GameObject go, bool state)
		{
			go.m_activeSelf = state;
			if ((object)go.m_transform == null) return;
			foreach (Transform c in go.m_transform.m_children.ToArray()) SetSelfRecursive(c.m_gameObject, state);
		}

		// ---- components ----

		public Component AddComponent(Type componentType)
		{
			return Lifecycle.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)Lifecycle.AddComponent(this, typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type t = Lifecycle.FindType(className);
			if (t == null) { Debug.LogError("AddComponent: class " + className + " not found"); return null; }
			return AddComponent(t);
		}

		public Component GetComponent(Type type)
		{
			if (type == null) return null;
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component[] GetComponents(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Component c in m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			return (Component[])ToTypedArray(list, type);
		}

		public T[] GetComponents<T>() where T : Component
		{
			return (T[])GetComponents(typeof(T));
		}

		public Component GetComponentInChildren(Type type)
		{
			return FirstInChildren(this, type);
		}

		static Component FirstInChildren(GameObject go, Type type)
		{
			if (!go.activeInHierarchy) return null;
			Component c = go.GetComponent(type);
			if (c != null) return c;
			foreach (Transform ch in go.m_transform.m_children)
			{
				c = FirstInChildren(ch.m_gameObject, type);
				if (c != null) return c;
			}
			return null;
		}

		public T GetComponentInChildren<T>() where T : Component
		{
			return GetComponentInChildren(typeof(T)) as T;
		}

		public Component[] GetComponentsInChildren(Type type)
		{
			return GetComponentsInChildren(type, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Object> list = new List<Object>();
			CollectInChildren(this, type, includeInactive, list);
			return (Component[])ToTypedArray(list, type);
		}

		static void CollectInChildren(GameObject go, Type type, bool includeInactive, List<Object> list)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			foreach (Component c in go.m_components)
				if (!c.m_destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (Transform ch in go.m_transform.m_children)
				CollectInChildren(ch.m_gameObject, type, includeInactive, list);
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			return (T[])GetComponentsInChildren(typeof(T), false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive) where T : Component
		{
			return (T[])GetComponentsInChildren(typeof(T), includeInactive);
		}

		// ---- messages ----

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Messages.Send(this, methodName, value, true) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		// ---- finding ----

		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split('/');
				foreach (GameObject go in s_all.ToArray())
				{
					if (go.m_destroyed || !go.activeInHierarchy || go.m_name != parts[parts.Length - 1]) continue;
					Transform t = go.m_transform;
					bool ok = true;
					for (int i = parts.Length - 2; i >= 0; i--)
					{
						t = t.m_parent;
						if (t == null || t.m_gameObject.m_name != parts[i]) { ok = false; break; }
					}
					if (ok && rooted && t.m_parent != null) ok = false;
					if (ok) return go;
				}
				return null;
			}
			foreach (GameObject go in s_all.ToArray())
				if (!go.m_destroyed && go.m_name == name && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			foreach (GameObject go in s_all.ToArray())
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy) return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in s_all.ToArray())
				if (!go.m_destroyed && go.m_tag == tag && go.activeInHierarchy) list.Add(go);
			return list.ToArray();
		}

		// ---- Unity 4 shortcuts ----

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		// ---- destruction ----

		internal override void DestroyNow()
		{
			Lifecycle.DestroyGameObject(this);
		}
	}
}
