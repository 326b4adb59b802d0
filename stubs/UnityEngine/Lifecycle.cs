// Plain stand-in for Unity's object life cycle (component creation, activation, destruction, script messages), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	// Script messages found by name on the most-derived class that declares them, any visibility.
	internal static class Messages
	{
		internal sealed class Set
		{
			public MethodInfo Awake, OnEnable, Start, FixedUpdate, Update, LateUpdate, OnGUI, OnDisable, OnDestroy;
		}

		static readonly Dictionary<Type, Set> s_sets = new Dictionary<Type, Set>();
		static readonly Dictionary<(Type, string, Type, bool), MethodInfo> s_methods = new Dictionary<(Type, string, Type, bool), MethodInfo>();

		internal static Set For(Type t)
		{
			Set s;
			if (s_sets.TryGetValue(t, out s)) return s;
			s = new Set
			{
				Awake = Find(t, "Awake", null, false),
				OnEnable = Find(t, "OnEnable", null, false),
				Start = Find(t, "Start", null, false),
				FixedUpdate = Find(t, "FixedUpdate", null, false),
				Update = Find(t, "Update", null, false),
				LateUpdate = Find(t, "LateUpdate", null, false),
				OnGUI = Find(t, "OnGUI", null, false),
				OnDisable = Find(t, "OnDisable", null, false),
				OnDestroy = Find(t, "OnDestroy", null, false),
			};
			s_sets[t] = s;
			return s;
		}

		// argType null: no argument; withArg: a value (possibly null) is passed.
		internal static MethodInfo Find(Type t, string name, Type argType, bool withArg)
		{
			var key = (t, name, argType, withArg);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			found = null;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type c = t; c != null && c != typeof(MonoBehaviour) && c != typeof(ScriptableObject) && c != typeof(Behaviour) && c != typeof(Component) && c != typeof(Object) && c != typeof(object); c = c.BaseType)
			{
				MethodInfo zero = null, one = null;
				foreach (MethodInfo m in c.GetMethods(flags))
				{
					if (m.Name != name || m.IsGenericMethodDefinition) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) zero = zero ?? m;
					else if (ps.Length == 1 && withArg)
					{
						Type pt = ps[0].ParameterType;
						if (argType == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsAssignableFrom(argType))
							one = one ?? m;
					}
				}
				found = withArg ? (one ?? zero) : zero;
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		internal static object Call(object target, MethodInfo m, object arg)
		{
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Calls a lifecycle message; an IEnumerator result starts a coroutine (Start may be one).
		internal static void Lifecycle(MonoBehaviour mb, MethodInfo m)
		{
			if (m == null) return;
			object r = Call(mb, m, null);
			IEnumerator e = r as IEnumerator;
			if (e != null && !mb.m_destroyed) mb.StartCoroutineInternal(e, m.Name);
		}

		// SendMessage on one GameObject: every MonoBehaviour with the method (disabled ones too; nothing on an inactive object).
		// Returns whether any received it. Engine-world sends trigger/collision messages through this or GameObject.SendMessage.
		internal static bool Send(GameObject go, string methodName, object value, bool withArg)
		{
			if ((object)go == null || go.m_destroyed || !go.activeInHierarchy) return false;
			bool any = false;
			Type argType = value == null ? null : value.GetType();
			foreach (Component c in go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null || mb.m_destroyed) continue;
				MethodInfo m = Find(mb.GetType(), methodName, argType, withArg);
				if (m == null) continue;
				any = true;
				object r = Call(mb, m, value);
				IEnumerator e = r as IEnumerator;
				if (e != null && !mb.m_destroyed) mb.StartCoroutineInternal(e, methodName);
			}
			return any;
		}
	}

	internal static class Lifecycle
	{
		static readonly Dictionary<string, Type> s_typeByName = new Dictionary<string, Type>();

		internal static Type FindType(string name)
		{
			Type t;
			if (s_typeByName.TryGetValue(name, out t)) return t;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type x in types)
					if (x != null && (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)) { t = x; break; }
				if (t != null) break;
			}
			s_typeByName[name] = t;
			return t;
		}

		// Creates a component with its constructor run after gameObject is set (field initializers may use it).
		internal static Component Create(GameObject go, Type type)
		{
			Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
			c.m_gameObject = go;
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				try { ctor.Invoke(c, null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
			c.m_gameObject = go;
			go.m_components.Add(c);
			if (c is Transform) go.m_transform = (Transform)c;
			Component.s_all.Add(c);
			if (c is MonoBehaviour) MonoBehaviour.s_all.Add((MonoBehaviour)c);
			return c;
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if ((object)go == null || go.m_destroyed) throw new NullReferenceException("AddComponent on a destroyed GameObject");
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("AddComponent asking for invalid type " + (type == null ? "null" : type.Name));
				return null;
			}
			if (type == typeof(Transform) && (object)go.m_transform != null) return go.m_transform;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = Create(go, type);
			Cloner.Normalize(c, 0);
			c.OnEngineAdded();
			if (go.activeInHierarchy)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null) AwakeAndEnable(mb);
			}
			Activation(c);
			return c;
		}

		static void Activation(Component c)
		{
			if (c.m_destroyed) return;
			try { c.OnEngineActivation(); } catch (Exception e) { Debug.LogException(e); }
		}

		internal static void AwakeAndEnable(MonoBehaviour mb)
		{
			if (!mb.m_awoken)
			{
				mb.m_awoken = true;
				Messages.Lifecycle(mb, Messages.For(mb.GetType()).Awake);
			}
			if (!mb.m_destroyed && mb.m_enabled && mb.m_gameObject.activeInHierarchy && !mb.m_enabledSent)
			{
				mb.m_enabledSent = true;
				Messages.Lifecycle(mb, Messages.For(mb.GetType()).OnEnable);
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_enabledSent) return;
			mb.m_enabledSent = false;
			Messages.Lifecycle(mb, Messages.For(mb.GetType()).OnDisable);
		}

		// Called when go's activeInHierarchy changed (or, with nowActive, when some child may have become active).
		internal static void ActivationChanged(GameObject go, bool nowActive)
		{
			if (go.m_destroyed) return;
			if (nowActive)
			{
				if (!go.activeInHierarchy) return;
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb.m_destroyed && go.activeInHierarchy) AwakeAndEnable(mb);
					else if ((object)mb == null) Activation(c);
				}
			}
			else
			{
				foreach (Component c in go.m_components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb == null) { Activation(c); continue; }
					if (mb.m_destroyed) continue;
					Disable(mb);
					mb.StopAllCoroutines();
				}
			}
			if ((object)go.m_transform == null) return;
			foreach (Transform ch in go.m_transform.m_children.ToArray())
				if (ch.m_gameObject.m_activeSelf) ActivationChanged(ch.m_gameObject, nowActive);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			Activation(b);
			MonoBehaviour mb = b as MonoBehaviour;
			if ((object)mb == null || b.m_destroyed || !mb.m_awoken || !b.m_gameObject.activeInHierarchy) return;
			if (b.m_enabled) AwakeAndEnable(mb);
			else Disable(mb);
		}

		internal static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			if (c is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
				return;
			}
			DestroyComponentNow(c);
			c.m_gameObject.m_components.Remove(c);
		}

		static void DestroyComponentNow(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				if (mb.m_awoken)
				{
					Disable(mb);
					Messages.Lifecycle(mb, Messages.For(mb.GetType()).OnDestroy);
				}
				mb.StopAllCoroutines();
				mb.CancelInvoke();
				mb.m_destroyed = true;
				MonoBehaviour.s_all.Remove(mb);
			}
			try { c.OnEngineRemoved(); } catch (Exception e) { Debug.LogException(e); }
			c.m_destroyed = true;
			Component.s_all.Remove(c);
		}

		internal static void DestroyGameObject(GameObject go)
		{
			if (go.m_destroyed) return;
			DestroyTree(go);
			Transform t = go.m_transform;
			if ((object)t != null && (object)t.m_parent != null)
			{
				t.m_parent.m_children.Remove(t);
				t.m_parent = null;
			}
		}

		static void DestroyTree(GameObject go)
		{
			if (go.m_destroyed) return;
			foreach (Component c in go.m_components.ToArray())
				if (!(c is Transform)) DestroyComponentNow(c);
			if ((object)go.m_transform != null)
				foreach (Transform ch in go.m_transform.m_children.ToArray()) DestroyTree(ch.m_gameObject);
			if ((object)go.m_transform != null)
			{
				go.m_transform.m_destroyed = true;
				Component.s_all.Remove(go.m_transform);
			}
			go.m_components.Clear();
			go.m_destroyed = true;
			GameObject.s_all.Remove(go);
		}
	}
}
