// Plain stand-in for Unity's legacy Animation system (Animation, AnimationState, AnimationClip, AnimationEvent, AnimationCurve), written from the game's calls.
// States advance in time each frame (Animation.UpdateAll); nothing is posed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	[Serializable]
	public struct Keyframe
	{
		public float time;
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve = new Keyframe[0];
		public AnimationCurve() { }
		internal float Duration => m_Curve.Length == 0 ? 0f : m_Curve[m_Curve.Length - 1].time;
	}

	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName = "";
		public string stringParameter = "";
		public float floatParameter;
		public int intParameter;
		public Object objectReferenceParameter;
		public SendMessageOptions messageOptions = SendMessageOptions.RequireReceiver;
		internal AnimationState m_State;
		public AnimationEvent() { }
	}

	public sealed class AnimationClip : Object
	{
		[SerializeField] internal float m_Length;
		[SerializeField] internal WrapMode m_WrapMode;
		[SerializeField] internal List<AnimationEvent> m_Events = new List<AnimationEvent>();
		internal readonly Dictionary<string, AnimationCurve> m_Curves = new Dictionary<string, AnimationCurve>();

		public AnimationClip() { }
		internal override void OnEngineCloned(Object source)
		{
			if (source is AnimationClip c) foreach (var kv in c.m_Curves) m_Curves[kv.Key] = kv.Value;
		}
		// length: set by the host (not settable in Unity, where it comes from the curves); at least the longest curve
		public float length
		{
			get { float l = m_Length; foreach (var c in m_Curves.Values) l = Math.Max(l, c.Duration); return l; }
			set => m_Length = Math.Max(0f, value);
		}
		public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); m_Events.Sort((a, b) => a.time.CompareTo(b.time)); }
	}

	public sealed class AnimationState : TrackedReference
	{
		internal Animation m_Animation;
		internal AnimationClip m_Clip;
		internal string m_Name;
		internal float m_Time, m_Speed = 1f, m_Weight, m_FadeTarget, m_FadeRate;
		internal bool m_Enabled, m_StopWhenFaded, m_Fading, m_ReachedEnd, m_JustStarted;
		internal WrapMode m_WrapMode;
		internal int m_Layer;
		internal AnimationBlendMode m_BlendMode;
		internal readonly List<Transform> m_Mixing = new List<Transform>();

		public string name { get => m_Name; set => m_Name = value; }
		public AnimationClip clip => m_Clip;
		public float length => m_Clip != null ? m_Clip.length : 0f;
		public float time { get => m_Time; set { m_Time = value; m_ReachedEnd = false; if (value == 0f) m_JustStarted = true; } }
		public float normalizedTime { get { float l = length; return l > 0f ? m_Time / l : 0f; } set => time = value * length; }
		public float speed { get => m_Speed; set => m_Speed = value; }
		public float weight { get => m_Weight; set { m_Weight = value; m_Fading = false; } }
		public bool enabled
		{
			get => m_Enabled;
			set { if (value && !m_Enabled) { m_JustStarted = true; m_ReachedEnd = false; } m_Enabled = value; }
		}
		public WrapMode wrapMode { get => m_WrapMode; set => m_WrapMode = value; }
		public int layer { get => m_Layer; set => m_Layer = value; }
		public AnimationBlendMode blendMode { get => m_BlendMode; set => m_BlendMode = value; }
		public void AddMixingTransform(Transform mix) => AddMixingTransform(mix, true);
		public void AddMixingTransform(Transform mix, bool recursive) { if (mix != null && !m_Mixing.Contains(mix)) m_Mixing.Add(mix); }

		internal WrapMode EffectiveWrap
		{
			get
			{
				WrapMode w = m_WrapMode;
				if (w == WrapMode.Default && m_Animation != null) w = m_Animation.m_WrapMode;
				return w == WrapMode.Default ? WrapMode.Once : w;
			}
		}
		internal void StopNow() { m_Enabled = false; m_Time = 0f; m_Weight = 0f; m_Fading = false; m_StopWhenFaded = false; m_ReachedEnd = false; }
		internal void Start(bool rewind)
		{
			if (!m_Enabled || rewind) { m_Time = 0f; m_JustStarted = true; }
			m_Enabled = true; m_ReachedEnd = false;
		}
		internal void FadeTo(float target, float length, bool stopWhenFaded)
		{
			m_FadeTarget = target; m_StopWhenFaded = stopWhenFaded;
			if (length <= 0f) { m_Weight = target; m_Fading = false; if (stopWhenFaded && target <= 0f) StopNow(); return; }
			m_FadeRate = Math.Max(Math.Abs(target - m_Weight), 1e-4f) / length;
			m_Fading = true;
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		internal static readonly List<Animation> s_live = new List<Animation>();
		[SerializeField] internal AnimationClip m_Animation;
		[SerializeField] internal List<AnimationClip> m_Animations = new List<AnimationClip>();
		[SerializeField] internal List<string> m_AnimationNames = new List<string>();
		[SerializeField] internal WrapMode m_WrapMode;
		[SerializeField] internal bool m_PlayAutomatically = true;
		internal List<AnimationState> m_States;
		internal readonly List<KeyValuePair<AnimationState, float>> m_Queue = new List<KeyValuePair<AnimationState, float>>();
		internal bool m_AutoPlayDone;

		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); }
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		public AnimationClip clip { get => m_Animation; set { m_Animation = value; if (value != null && FindStateNoAutoPlay(value.name) == null) AddClip(value, value.name); } }
		public bool playAutomatically { get => m_PlayAutomatically; set => m_PlayAutomatically = value; }

		internal List<AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new List<AnimationState>();
					for (int i = 0; i < m_Animations.Count; i++)
					{
						AnimationClip c = m_Animations[i];
						if (c == null) continue;
						string n = i < m_AnimationNames.Count && !string.IsNullOrEmpty(m_AnimationNames[i]) ? m_AnimationNames[i] : c.name;
						m_States.Add(NewState(c, n));
					}
					if (m_Animation != null && GetStateRaw(m_Animation.name) == null) { m_Animations.Add(m_Animation); m_AnimationNames.Add(m_Animation.name); m_States.Add(NewState(m_Animation, m_Animation.name)); }
				}
				return m_States;
			}
		}
		AnimationState NewState(AnimationClip c, string n) => new AnimationState { m_Animation = this, m_Clip = c, m_Name = n, m_WrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : m_WrapMode };
		AnimationState GetStateRaw(string n) { foreach (var s in m_States) if (s.m_Name == n) return s; return null; }
		internal AnimationState GetState(string n) { AutoPlay(); foreach (var s in States) if (s.m_Name == n) return s; return null; }

		public AnimationState this[string name] => GetState(name);
		public IEnumerator GetEnumerator() { AutoPlay(); return States.ToArray().GetEnumerator(); }
		public int GetClipCount() => States.Count;

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			AnimationState old = FindStateNoAutoPlay(newName);
			if (old != null) { old.m_Clip = clip; int i = m_AnimationNames.IndexOf(newName); if (i >= 0) m_Animations[i] = clip; return; }
			m_Animations.Add(clip); m_AnimationNames.Add(newName);
			if (m_States != null) m_States.Add(NewState(clip, newName));
		}
		AnimationState FindStateNoAutoPlay(string n) { foreach (var s in States) if (s.m_Name == n) return s; return null; }

		public bool IsPlaying(string name) { AnimationState s = GetState(name); return s != null && s.m_Enabled; }

		void StopOthers(AnimationState keep, PlayMode mode)
		{
			foreach (var s in States)
				if (s != keep && (mode == PlayMode.StopAll || s.m_Layer == keep.m_Layer)) s.StopNow();
		}
		public bool Play() => Play(PlayMode.StopSameLayer);
		public bool Play(PlayMode mode) { AnimationClip c = m_Animation; return c != null && Play(DefaultName(), mode); }
		public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
		public bool Play(string animation, PlayMode mode)
		{
			m_AutoPlayDone = true;
			AnimationState s = GetState(animation);
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return false; }
			StopOthers(s, mode);
			s.Start(false);
			s.m_Weight = 1f; s.m_Fading = false; s.m_StopWhenFaded = false;
			return true;
		}
		string DefaultName() { foreach (var s in States) if (s.m_Clip == m_Animation) return s.m_Name; return m_Animation != null ? m_Animation.name : ""; }

		public void CrossFade(string animation) => CrossFade(animation, 0.3f, PlayMode.StopSameLayer);
		public void CrossFade(string animation, float fadeLength) => CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			m_AutoPlayDone = true;
			AnimationState s = GetState(animation);
			if (s == null) { Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!"); return; }
			foreach (var o in States)
				if (o != s && o.m_Enabled && (mode == PlayMode.StopAll || o.m_Layer == s.m_Layer)) o.FadeTo(0f, fadeLength, true);
			bool wasPlaying = s.m_Enabled;
			s.Start(false);
			if (!wasPlaying) s.m_Weight = 0f;
			s.FadeTo(1f, fadeLength, false);
		}

		public void Stop() { m_AutoPlayDone = true; m_Queue.Clear(); foreach (var s in States) s.StopNow(); }
		public void Stop(string name) { AnimationState s = GetState(name); if (s != null) s.StopNow(); }
		public void Sample() { }

		// Unity plays the default clip when the component comes alive with playAutomatically
		void AutoPlay()
		{
			if (m_AutoPlayDone || IsBuilding) return;
			if (!m_PlayAutomatically || m_Animation == null) return;
			if (!isActiveAndEnabledInternal) return;
			m_AutoPlayDone = true;
			Play(DefaultName());
		}
		bool IsBuilding => (object)gameObject == null || gameObject.m_building;

		// ---------- the per-frame advance (called by EngineLoop) ----------
		internal static void UpdateAll(float dt)
		{
			foreach (Animation a in s_live.ToArray())
			{
				if (a.m_destroyed || !a.isActiveAndEnabledInternal) continue;
				a.AutoPlay();
				a.Advance(dt);
			}
		}

		void Advance(float dt)
		{
			var fire = new List<KeyValuePair<AnimationState, AnimationEvent>>();
			foreach (AnimationState s in States.ToArray())
			{
				if (!s.m_Enabled) continue;
				WrapMode wrap = s.EffectiveWrap;
				float len = s.length;
				// a Once clip that reached its end on the previous update stops now (IsPlaying stays true for that frame)
				if (s.m_ReachedEnd && (wrap == WrapMode.Once)) { s.StopNow(); continue; }
				float t0 = s.m_Time, t1 = t0 + dt * s.m_Speed;
				bool first = s.m_JustStarted;
				s.m_JustStarted = false;
				if (wrap == WrapMode.Once && len > 0f && t1 >= len) { t1 = len; s.m_ReachedEnd = true; }
				else if (wrap == WrapMode.Once && len <= 0f) s.m_ReachedEnd = true;
				s.m_Time = t1;
				if (s.m_Clip != null && s.m_Clip.m_Events.Count > 0) CollectEvents(s, t0, t1, len, first, fire);
				if (s.m_Fading)
				{
					s.m_Weight = Mathf.MoveTowards(s.m_Weight, s.m_FadeTarget, s.m_FadeRate * dt);
					if (s.m_Weight == s.m_FadeTarget)
					{
						s.m_Fading = false;
						if (s.m_StopWhenFaded && s.m_FadeTarget <= 0f) s.StopNow();
					}
				}
			}
			if (m_Queue.Count > 0 && !AnyPlaying())
			{
				var q = m_Queue[0]; m_Queue.RemoveAt(0);
				if (q.Value > 0f) CrossFade(q.Key.m_Name, q.Value); else Play(q.Key.m_Name);
			}
			foreach (var kv in fire) Dispatch(kv.Key, kv.Value);
		}
		bool AnyPlaying() { foreach (var s in States) if (s.m_Enabled && !(s.m_ReachedEnd && s.EffectiveWrap == WrapMode.Once)) return true; return false; }

		static void CollectEvents(AnimationState s, float t0, float t1, float len, bool first, List<KeyValuePair<AnimationState, AnimationEvent>> fire)
		{
			if (t1 < t0) { float t = t0; t0 = t1; t1 = t; }
			WrapMode wrap = s.EffectiveWrap;
			bool repeats = (wrap == WrapMode.Loop || wrap == WrapMode.PingPong) && len > 0f;
			foreach (AnimationEvent e in s.m_Clip.m_Events)
			{
				if (!repeats)
				{
					if ((e.time > t0 || (first && e.time >= t0)) && e.time <= t1) fire.Add(new KeyValuePair<AnimationState, AnimationEvent>(s, e));
					continue;
				}
				int k0 = (int)Math.Floor(t0 / len);
				for (int k = k0; k * len + e.time <= t1; k++)
				{
					float et = k * len + e.time;
					if (et > t0 || (first && et >= t0)) fire.Add(new KeyValuePair<AnimationState, AnimationEvent>(s, e));
				}
			}
		}

		void Dispatch(AnimationState s, AnimationEvent e)
		{
			if (m_destroyed || (object)gameObject == null || gameObject.m_destroyed || string.IsNullOrEmpty(e.functionName)) return;
			e.m_State = s;
			object arg = null; bool hasArg = false;
			foreach (Component c in gameObject.GetComponents(typeof(MonoBehaviour)))
			{
				for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (m.Name != e.functionName) continue;
						ParameterInfo[] ps = m.GetParameters();
						if (ps.Length != 1) continue;
						Type pt = ps[0].ParameterType;
						hasArg = true;
						if (pt == typeof(float)) arg = e.floatParameter;
						else if (pt == typeof(int)) arg = e.intParameter;
						else if (pt == typeof(string)) arg = e.stringParameter;
						else if (pt == typeof(AnimationEvent)) arg = e;
						else if (typeof(Object).IsAssignableFrom(pt)) arg = e.objectReferenceParameter;
						else hasArg = false;
						goto found;
					}
				}
			}
		found:
			if (hasArg) gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
			else gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
