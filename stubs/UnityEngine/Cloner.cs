// Plain stand-in for Unity's Instantiate (serializer-style copy of public and [SerializeField] fields), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		const int MaxDepth = 7;
		static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_serializable = new Dictionary<Type, bool>();

		sealed class RefEq : IEqualityComparer<object>
		{
			public new bool Equals(object a, object b) { return ReferenceEquals(a, b); }
			public int GetHashCode(object o) { return RuntimeHelpers.GetHashCode(o); }
		}

		// ---- which fields Unity's serializer would keep ----

		internal static FieldInfo[] SerializedFields(Type t)
		{
			FieldInfo[] r;
			if (s_fields.TryGetValue(t, out r)) return r;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type c = t; c != null && c != typeof(object) && c != typeof(Object) && c != typeof(Component) && c != typeof(Transform) && c != typeof(GameObject); c = c.BaseType)
			{
				foreach (FieldInfo f in c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
					if (!IsSerializableType(f.FieldType)) continue;
					list.Add(f);
				}
			}
			r = list.ToArray();
			s_fields[t] = r;
			return r;
		}

		internal static bool IsSerializableType(Type t)
		{
			bool r;
			if (s_serializable.TryGetValue(t, out r)) return r;
			s_serializable[t] = false;   // guards recursion
			r = IsSerializableTypeUncached(t);
			s_serializable[t] = r;
			return r;
		}

		static bool IsSerializableTypeUncached(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface) return false;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElementType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementType(t.GetGenericArguments()[0]);
			if (t.IsGenericType || t.IsAbstract) return false;
			string ns = t.Namespace ?? "";
			if (ns == "System" || ns.StartsWith("System.")) return false;
			if (t.IsValueType) return ns == "UnityEngine" || t.IsSerializable;
			return t.IsSerializable;
		}

		static bool IsElementType(Type e)
		{
			if (e.IsArray || (e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>))) return false;
			return IsSerializableType(e);
		}

		static object NewInstance(Type t)
		{
			if (t.IsValueType) return Activator.CreateInstance(t);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null)
			{
				try { return ctor.Invoke(null); }
				catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			}
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		// ---- null serialized collections become empty, as after Unity's serializer ----

		internal static void Normalize(object obj, int depth)
		{
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				if (f.GetValue(obj) != null) continue;
				Type ft = f.FieldType;
				if (ft.IsArray) f.SetValue(obj, Array.CreateInstance(ft.GetElementType(), 0));
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(obj, Activator.CreateInstance(ft));
				else if (depth < MaxDepth && ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft))
				{
					object inst = NewInstance(ft);
					Normalize(inst, depth + 1);
					f.SetValue(obj, inst);
				}
			}
		}

		// ---- copying ----

		static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth)
		{
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object)
			{
				object m;
				if (map != null && map.TryGetValue(v, out m)) return m;
				return v;
			}
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (depth > MaxDepth) return null;
			if (t.IsArray)
			{
				Array src = (Array)v;
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(CopyValue(src.GetValue(i), t.GetElementType(), map, depth + 1), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList dst = (IList)Activator.CreateInstance(t);
				Type et = t.GetGenericArguments()[0];
				foreach (object e in src) dst.Add(CopyValue(e, et, map, depth + 1));
				return dst;
			}
			if (t.IsValueType)
			{
				if (t.Namespace == "UnityEngine") return v;
				object box = v;   // already a boxed copy
				foreach (FieldInfo f in SerializedFields(t))
					if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum) f.SetValue(box, CopyValue(f.GetValue(v), f.FieldType, map, depth + 1));
				return box;
			}
			if (!IsSerializableType(t)) return null;
			object inst = NewInstance(t);
			CopyFields(v, inst, map, depth + 1);
			return inst;
		}

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
		{
			foreach (FieldInfo f in SerializedFields(src.GetType()))
				f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
		}

		// ---- Instantiate ----

		internal static Object Instantiate(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			if ((object)original == null || original.m_destroyed)
				throw new ArgumentException("The thing you want to instantiate is null.");
			GameObject srcGo = original as GameObject;
			Component srcComp = original as Component;
			if ((object)srcGo == null && (object)srcComp != null) srcGo = srcComp.m_gameObject;
			if ((object)srcGo != null)
			{
				Dictionary<object, object> map = new Dictionary<object, object>(new RefEq());
				GameObject root = CloneTree(srcGo, null, map);
				root.m_name = srcGo.m_name + "(Clone)";
				if (place)
				{
					root.m_transform.m_localPosition = position;
					root.m_transform.m_localRotation = rotation;
				}
				List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
				foreach (KeyValuePair<object, object> kv in map)
					if (kv.Key is Component) pairs.Add(new KeyValuePair<Component, Component>((Component)kv.Key, (Component)kv.Value));
				foreach (var p in pairs)
					if (!(p.Key is Transform)) CopyFields(p.Key, p.Value, map, 0);
				foreach (var p in pairs)
				{
					if (p.Key is Transform) continue;
					Normalize(p.Value, 0);
					try { p.Value.OnEngineCloned(p.Key); } catch (Exception e) { Debug.LogException(e); }
				}
				foreach (var p in pairs)
				{
					if (p.Key is Transform) continue;
					try { p.Value.OnEngineAdded(); } catch (Exception e) { Debug.LogException(e); }
				}
				root.m_building = false;
				if (root.activeInHierarchy) Lifecycle.ActivationChanged(root, true);
				if ((object)srcComp != null) return (Object)map[srcComp];
				return root;
			}
			// an asset: new instance via its constructor, serialized data deep-copied, other Objects shared
			Object copy = original is ScriptableObject ? ScriptableObject.CreateSilently(original.GetType()) : (Object)NewInstance(original.GetType());
			CopyFields(original, copy, null, 0);
			copy.m_name = original.m_name + "(Clone)";
			try { copy.OnEngineCloned(original); } catch (Exception e) { Debug.LogException(e); }
			if (copy is ScriptableObject) ((ScriptableObject)copy).SendMessageInternal("OnEnable");
			return copy;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.m_name, false);
			go.m_building = (object)parent == null;
			go.m_activeSelf = src.m_activeSelf;
			go.m_tag = src.m_tag;
			go.m_layer = src.m_layer;
			map[src] = go;
			foreach (Component c in src.m_components)
			{
				if (c.m_destroyed) continue;
				Component n = Lifecycle.Create(go, c.GetType());
				map[c] = n;
				Transform st = c as Transform;
				if ((object)st != null)
				{
					Transform nt = (Transform)n;
					nt.m_localPosition = st.m_localPosition;
					nt.m_localRotation = st.m_localRotation;
					nt.m_localScale = st.m_localScale;
					if ((object)parent != null)
					{
						nt.m_parent = parent;
						parent.m_children.Add(nt);
					}
				}
			}
			foreach (Transform ch in src.m_transform.m_children)
				CloneTree(ch.m_gameObject, go.m_transform, map);
			return go;
		}
	}
}
