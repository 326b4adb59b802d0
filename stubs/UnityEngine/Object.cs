// Plain stand-in for Unity's UnityEngine.Object, written from the game's calls.
//
// Registry of live objects (shared by engine-core and engine-world, all internal):
//   Object.s_assets       every live non-GameObject, non-Component object (ScriptableObjects, meshes, materials, textures, clips...),
//                         held weakly; used by FindObjectsOfTypeIncludingAssets / Resources.FindObjectsOfTypeAll.
//   GameObject.s_all      every live GameObject in creation order (scene objects and prefabs the host keeps).
//   Component.s_all       every live Component in creation order (its gameObject may be inactive: check isActiveAndEnabledInternal).
//   MonoBehaviour.s_all   every live MonoBehaviour in creation order (the player loop walks it).
//   Object.m_destroyed    set once destroyed; == null is then true.
// Hooks for engine components (override in engine-world types; all internal virtual, no-ops here):
//   Component.OnEngineAdded()    after AddComponent/Instantiate has set the fields (before Awake); e.g. register, playOnAwake.
//   Component.OnEngineRemoved()  when the component or its GameObject is destroyed.
//   Component.OnEngineActivation()  whenever isActiveAndEnabledInternal may have changed (SetActive, enabled, reparenting,
//                                after AddComponent and after Instantiate has built and woken the copy).
// Messages to scripts: Messages.Send(go, "OnTriggerEnter", collider, true) (= SendMessage without the receiver error).
//   Object.OnEngineCloned(Object source)  after Instantiate has copied public/[SerializeField] fields generically; copy extra state.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId = 1;
		internal static readonly List<WeakReference<Object>> s_assets = new List<WeakReference<Object>>();

		internal int m_instanceId;
		internal bool m_destroyed;
		internal bool m_dontDestroy;
		[SerializeField] internal string m_name = "";

		public Object()
		{
			m_instanceId = s_nextId++;
			if (!(this is GameObject) && !(this is Component))
			{
				lock (s_assets)
				{
					if (s_assets.Count > 4096 && (s_assets.Count & 1023) == 0) s_assets.RemoveAll(w => !w.TryGetTarget(out Object o) || o.m_destroyed);
					s_assets.Add(new WeakReference<Object>(this));
				}
			}
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString()
		{
			return (m_name ?? "") + " (" + GetType().FullName + ")";
		}

		public override int GetHashCode() { return m_instanceId; }

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if (other != null && (object)o == null) return false;
			return this == o;
		}

		static bool IsNull(Object o) { return (object)o == null || o.m_destroyed; }

		public static bool operator ==(Object x, Object y)
		{
			bool xn = IsNull(x), yn = IsNull(y);
			if (xn || yn) return xn && yn;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !IsNull(exists); }

		// ---- destruction ----

		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }

		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			m_destroyed = true;
		}

		public static void DontDestroyOnLoad(Object target)
		{
			if (IsNull(target)) return;
			// kept by LoadScene when it is (or later becomes) a root object, as in Unity
			GameObject go = target as GameObject;
			if ((object)go == null && target is Component) go = ((Component)target).gameObject;
			if ((object)go != null) go.m_dontDestroy = true;
			else target.m_dontDestroy = true;
		}

		// ---- finding ----

		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}

		// Scene objects (GameObjects, components) whose GameObject is active in the hierarchy; other live objects (ScriptableObjects...)
		// when the type is not a scene type. The array's element type is the requested type.
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			if (type == null) return new Object[0];
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				foreach (GameObject go in GameObject.s_all.ToArray())
					if (!go.m_destroyed && go.activeInHierarchy) found.Add(go);
			}
			foreach (Component c in Component.s_all.ToArray())
			{
				if (c.m_destroyed || !type.IsInstanceOfType(c)) continue;
				GameObject go = c.m_gameObject;
				if ((object)go != null && go.activeInHierarchy) found.Add(c);
			}
			if (!typeof(GameObject).IsAssignableFrom(type) && !typeof(Component).IsAssignableFrom(type))
			{
				foreach (Object o in LiveAssets())
					if (type.IsInstanceOfType(o)) found.Add(o);
			}
			return ToTypedArray(found, type);
		}

		public static Object[] FindObjectsOfTypeIncludingAssets(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in GameObject.s_all.ToArray())
				if (!go.m_destroyed && type.IsInstanceOfType(go)) found.Add(go);
			foreach (Component c in Component.s_all.ToArray())
				if (!c.m_destroyed && type.IsInstanceOfType(c)) found.Add(c);
			foreach (Object o in LiveAssets())
				if (type.IsInstanceOfType(o)) found.Add(o);
			return ToTypedArray(found, type);
		}

		internal static List<Object> LiveAssets()
		{
			List<Object> list = new List<Object>();
			lock (s_assets)
			{
				foreach (WeakReference<Object> w in s_assets)
					if (w.TryGetTarget(out Object o) && !o.m_destroyed) list.Add(o);
			}
			return list;
		}

		internal static Object[] ToTypedArray(List<Object> list, Type type)
		{
			Type elem = typeof(Object).IsAssignableFrom(type) ? type : typeof(Object);
			Array arr = Array.CreateInstance(elem, list.Count);
			for (int i = 0; i < list.Count; i++) arr.SetValue(list[i], i);
			return (Object[])arr;
		}

		// ---- cloning ----

		public static Object Instantiate(Object original)
		{
			return Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Cloner.Instantiate(original, true, position, rotation);
		}

		internal virtual void OnEngineCloned(Object source) { }
	}

}
