// Plain stand-in for Unity's player loop, driven by the host (the contract's EngineLoop API).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static Action<string> SceneBuilder;
		public static string ResourcesRoot = Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string DataPath = DefaultDataPath();
		public static bool QuitRequested;

		public const float FrameTime = 1f / 60f;

		sealed class PendingDestroy
		{
			public Object obj;
			public float due;
		}
		static readonly List<PendingDestroy> s_pendingDestroys = new List<PendingDestroy>();

		static string DefaultDataPath()
		{
			string env = Environment.GetEnvironmentVariable("SUMMITX_DATA");
			return string.IsNullOrEmpty(env) ? Path.Combine(Environment.CurrentDirectory, "save") : env;
		}

		// Marks a GameObject (and everything under it) as a prefab asset: never active in the scene (no messages, not found by
		// Find/FindObjectsOfType), kept across LoadScene; Instantiate makes live copies. Mark before adding script components.
		public static GameObject MakePrefab(GameObject go)
		{
			go.m_prefabRoot = true;
			go.m_dontDestroy = true;
			return go;
		}

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_pendingDestroys.Add(new PendingDestroy { obj = obj, due = Time.s_time + Math.Max(0f, t) });
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in GameObject.s_all.ToArray())
			{
				if (go.m_destroyed || (object)go.m_transform == null || (object)go.m_transform.m_parent != null) continue;
				if (go.m_dontDestroy || go.m_prefabRoot) continue;
				go.DestroyNow();
			}
			Application.s_loadedLevelName = name;
			Application.s_loadedLevel = Application.LevelIndex(name);
			Time.s_levelLoadTime = Time.s_time;
			if (SceneBuilder != null) Guard(() => SceneBuilder(name));
			foreach (GameObject go in GameObject.s_all.ToArray())
				if (!go.m_destroyed) Messages.Send(go, "OnLevelWasLoaded", Application.s_loadedLevel, true);
		}

		public static void Frame()
		{
			// time
			Time.s_unscaledDelta = FrameTime;
			Time.s_unscaledTime += FrameTime;
			Time.s_deltaTime = FrameTime * Time.s_timeScale;
			Time.s_time += Time.s_deltaTime;
			Time.s_frameTime = Time.s_time;
			Time.s_smoothDelta = Time.s_smoothDelta == 0f ? Time.s_deltaTime : Time.s_smoothDelta * 0.8f + Time.s_deltaTime * 0.2f;
			Time.s_frameCount++;

			RunStarts();

			// fixed steps: fixed time catches up with time
			float frameDelta = Time.s_deltaTime;
			while (Time.s_fixedTime + Time.s_fixedDeltaTime <= Time.s_frameTime + 1e-5f)
			{
				float dt = Time.s_fixedDeltaTime;
				Time.s_fixedTime += dt;
				Time.s_inFixed = true;
				Time.s_deltaTime = dt;
				Time.s_time = Time.s_fixedTime;
				foreach (MonoBehaviour mb in MonoBehaviour.s_all.ToArray())
					if (mb.m_started && mb.isActiveAndEnabledInternal) Messages.Lifecycle(mb, Messages.For(mb.GetType()).FixedUpdate);
				Guard(() => Physics.Simulate(dt));
				Time.s_inFixed = false;
			}
			Time.s_deltaTime = frameDelta;
			Time.s_time = Time.s_frameTime;

			Call(s => s.Update);
			Scheduler.RunUpdatePhase();
			RunDestroys();	// destruction comes after the Update loop: what Update destroyed gets no LateUpdate
			Guard(() => Animation.UpdateAll(Time.s_deltaTime));
			Guard(() => AudioSource.UpdateAll(Time.s_deltaTime));
			Call(s => s.LateUpdate);
			GUI.s_drawn.Clear();
			Call(s => s.OnGUI);
			GUI.s_press = null;   // a press goes to this frame's OnGUI only
			Scheduler.RunEndOfFramePhase();
			RunDestroys();

			string level = Application.s_pendingLevel;
			if (level != null)
			{
				Application.s_pendingLevel = null;
				AsyncOperation op = Application.s_pendingAsync;
				Application.s_pendingAsync = null;
				LoadScene(level);
				if (op != null) op.m_done = true;
			}
			Input.EndFrame();
		}

		static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		static void Call(Func<Messages.Set, System.Reflection.MethodInfo> pick)
		{
			foreach (MonoBehaviour mb in MonoBehaviour.s_all.ToArray())
			{
				if (!mb.m_started || !mb.isActiveAndEnabledInternal) continue;
				var m = pick(Messages.For(mb.GetType()));
				if (m != null) Messages.Lifecycle(mb, m);
			}
		}

		// Start for every enabled, active script not started yet; again for those created meanwhile.
		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in MonoBehaviour.s_all.ToArray())
				{
					if (mb.m_started || !mb.m_awoken || !mb.isActiveAndEnabledInternal) continue;
					mb.m_started = true;
					any = true;
					Messages.Lifecycle(mb, Messages.For(mb.GetType()).Start);
				}
				if (!any) break;
			}
		}

		static void RunDestroys()
		{
			if (s_pendingDestroys.Count == 0) return;
			float now = Time.s_time;
			List<PendingDestroy> due = s_pendingDestroys.FindAll(p => p.due <= now + 1e-6f);
			s_pendingDestroys.RemoveAll(p => p.due <= now + 1e-6f);
			foreach (PendingDestroy p in due)
				if (!p.obj.m_destroyed) p.obj.DestroyNow();
		}

		public static void Reset()
		{
			// silently: no OnDisable/OnDestroy, so the last run's scripts can't write into the next run's PlayerPrefs or statics
			foreach (Component c in Component.s_all.ToArray())
			{
				try { c.OnEngineRemoved(); } catch (Exception e) { Debug.LogException(e); }
				c.m_destroyed = true;
			}
			foreach (GameObject go in GameObject.s_all.ToArray()) go.m_destroyed = true;
			GameObject.s_all.Clear();
			Component.s_all.Clear();
			MonoBehaviour.s_all.Clear();
			lock (Object.s_assets)
			{
				foreach (var w in Object.s_assets) if (w.TryGetTarget(out Object o)) o.m_destroyed = true;
				Object.s_assets.Clear();
			}
			s_pendingDestroys.Clear();
			Scheduler.Reset();
			Time.Reset();
			Input.Reset();
			GUI.s_drawn.Clear();
			Resources.ClearCache();
			EngineWorld.Reset();
			Application.s_pendingLevel = null;
			Application.s_pendingAsync = null;
			Application.s_loadedLevelName = "";
			Application.s_loadedLevel = 0;
			Application.s_levelNames.Clear();
			Application.ClearLogCallback();
			QuitRequested = false;
			Screen.width = 1280;
			Screen.height = 720;
			PlayerPrefs.Reload();
		}
	}
}
