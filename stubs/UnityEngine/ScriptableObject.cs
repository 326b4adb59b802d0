// Plain stand-in for Unity's ScriptableObject, written from the game's calls.
// OnEnable runs after creation (CreateInstance), after Resources has filled a loaded one and after Instantiate has copied one;
// OnDisable and OnDestroy when destroyed.
using System;
using System.Reflection;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = CreateSilently(type);
			if (so != null) so.SendMessageInternal("OnEnable");
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal static ScriptableObject CreateSilently(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			try { return (ScriptableObject)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		internal void SendMessageInternal(string name)
		{
			MethodInfo m = Messages.Find(GetType(), name, null, false);
			if (m != null) Messages.Call(this, m, null);
		}

		internal override void DestroyNow()
		{
			if (m_destroyed) return;
			SendMessageInternal("OnDisable");
			SendMessageInternal("OnDestroy");
			m_destroyed = true;
		}
	}
}
