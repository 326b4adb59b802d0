// Plain stand-in for Unity's MonoBehaviour (coroutines, Invoke), written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal static readonly List<MonoBehaviour> s_all = new List<MonoBehaviour>();

		internal bool m_awoken, m_started, m_enabledSent;

		public MonoBehaviour() { }

		public bool useGUILayout { get; set; } = true;

		// ---- coroutines ----

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return StartCoroutineInternal(routine, null);
		}

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null, false); }

		Coroutine StartCoroutine(string methodName, object value, bool withArg)
		{
			MethodInfo m = Messages.Find(GetType(), methodName, value == null ? null : value.GetType(), withArg);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator e;
			try { e = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value }) as IEnumerator; }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
			if (e == null) return null;
			return StartCoroutineInternal(e, methodName);
		}

		internal Coroutine StartCoroutineInternal(IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (m_destroyed || (object)m_gameObject == null || !m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(this, routine, methodName);
			Scheduler.Start(co);
			return co;
		}

		public void StopAllCoroutines() { Scheduler.Stop(this, co => true); }

		// ---- Invoke ----

		public void Invoke(string methodName, float time) { Scheduler.AddInvoke(this, methodName, time, -1f); }

		public void CancelInvoke() { Scheduler.CancelInvoke(this, null); }
		public void CancelInvoke(string methodName) { Scheduler.CancelInvoke(this, methodName); }
	}
}
