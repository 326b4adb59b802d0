// Plain stand-in for Unity's coroutine scheduler and yield instructions, written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	internal interface IAsyncWait { bool Done { get; } }

	public class AsyncOperation : YieldInstruction, IAsyncWait
	{
		internal bool m_done;
		bool IAsyncWait.Done { get { return m_done; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal enum Wait { None, NextFrame, Seconds, EndOfFrame, Other, Async }

		internal readonly MonoBehaviour m_owner;
		internal readonly IEnumerator m_root;
		internal readonly string m_methodName;
		internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done, m_stopped;
		internal Wait m_wait;
		internal float m_until;
		internal int m_frame;          // frame of the last step: a NextFrame/EndOfFrame wait resumes on a later frame
		internal Coroutine m_waitOn;
		internal IAsyncWait m_async;
		internal List<Coroutine> m_waiters;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			m_owner = owner;
			m_root = routine;
			m_methodName = methodName;
			m_stack.Push(routine);
		}
	}

	internal static class Scheduler
	{
		static readonly List<Coroutine> s_running = new List<Coroutine>();

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public float due, rate;
			public bool cancelled;
		}
		static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();

		internal static void Reset()
		{
			s_running.Clear();
			s_invokes.Clear();
		}

		internal static void Start(Coroutine co)
		{
			s_running.Add(co);
			Step(co);
		}

		// Runs the coroutine until its next yield.
		static void Step(Coroutine co)
		{
			co.m_wait = Coroutine.Wait.None;
			co.m_frame = Time.frameCount;
			while (!co.m_stopped)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co, false);
					return;
				}
				if (co.m_stopped) return;
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) { Finish(co, true); return; }
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator)
				{
					co.m_stack.Push((IEnumerator)y);
					continue;
				}
				Coroutine other = y as Coroutine;
				if (other != null)
				{
					if (other.m_done || other == co) continue;
					co.m_wait = Coroutine.Wait.Other;
					co.m_waitOn = other;
					if (other.m_waiters == null) other.m_waiters = new List<Coroutine>();
					other.m_waiters.Add(co);
					return;
				}
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null)
				{
					co.m_wait = Coroutine.Wait.Seconds;
					co.m_until = Time.time + ws.m_Seconds;
					return;
				}
				if (y is WaitForEndOfFrame) { co.m_wait = Coroutine.Wait.EndOfFrame; return; }
				IAsyncWait aw = y as IAsyncWait;
				if (aw != null)
				{
					if (aw.Done) { co.m_wait = Coroutine.Wait.NextFrame; return; }
					co.m_wait = Coroutine.Wait.Async;
					co.m_async = aw;
					return;
				}
				co.m_wait = Coroutine.Wait.NextFrame;   // null, 0 and anything else
				return;
			}
		}

		static void Finish(Coroutine co, bool natural)
		{
			co.m_done = true;
			co.m_stopped = true;
			s_running.Remove(co);
			if (!natural || co.m_waiters == null) return;
			foreach (Coroutine w in co.m_waiters.ToArray())
				if (!w.m_stopped && w.m_wait == Coroutine.Wait.Other && w.m_waitOn == co) Step(w);
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine co in s_running.ToArray())
				if (co.m_owner == (object)owner && match(co))
				{
					co.m_stopped = true;
					s_running.Remove(co);
				}
		}

		static bool Alive(Coroutine co)
		{
			return !co.m_stopped && !co.m_owner.m_destroyed;
		}

		// After Update: null/0/WaitForSeconds/async waits; then Invoke timers.
		internal static void RunUpdatePhase()
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in s_running.ToArray())
			{
				if (!Alive(co)) continue;
				switch (co.m_wait)
				{
					case Coroutine.Wait.NextFrame:
						if (co.m_frame < frame) Step(co);
						break;
					case Coroutine.Wait.Seconds:
						if (co.m_frame < frame && Time.time >= co.m_until) Step(co);
						break;
					case Coroutine.Wait.Async:
						if (co.m_async.Done) Step(co);
						break;
				}
			}
			RunInvokes();
		}

		internal static void RunEndOfFramePhase()
		{
			int frame = Time.frameCount;
			foreach (Coroutine co in s_running.ToArray())
				if (Alive(co) && co.m_wait == Coroutine.Wait.EndOfFrame && co.m_frame <= frame) Step(co);
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			s_invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, rate = rate });
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry e in s_invokes)
				if (e.owner == (object)owner && (method == null || e.method == method)) e.cancelled = true;
			s_invokes.RemoveAll(e => e.cancelled);
		}

		static void RunInvokes()
		{
			float now = Time.time;
			List<InvokeEntry> due = new List<InvokeEntry>();
			foreach (InvokeEntry e in s_invokes)
				if (!e.cancelled && e.due <= now) due.Add(e);
			due.Sort((a, b) => a.due.CompareTo(b.due));
			foreach (InvokeEntry e in due)
			{
				if (e.cancelled) continue;
				if (e.owner.m_destroyed) { e.cancelled = true; continue; }
				if (e.rate > 0f) e.due += e.rate; else if (e.rate == 0f) e.due = now + 0.0001f; else e.cancelled = true;
				var m = Messages.Find(e.owner.GetType(), e.method, null, false);
				if (m == null) { Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called."); e.cancelled = true; continue; }
				Messages.Call(e.owner, m, null);
			}
			s_invokes.RemoveAll(e => e.cancelled);
		}
	}
}
