// Plain stand-in for Unity's ScriptableObject, written from the game's calls.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static ScriptableObject CreateInstance(string className)
		{
			Type t = null;
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				t = a.GetType(className, false);
				if (t != null) break;
			}
			return t == null ? null : CreateInstance(t);
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public void SetDirty() { }
	}
}
