// Plain stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, filters), written from the game's calls.
// Nothing is heard: sources keep time, and AudioSource.AllPlaying lets the host list what would be heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public sealed class AudioClip : Object
	{
		[SerializeField] internal int m_Samples, m_Channels = 1, m_Frequency = 44100;
		[SerializeField] internal float m_Length;
		[SerializeField] internal bool m_IsReady = true, m_3D = true;

		// length from samples/frequency, or as set by the host (Unity's clips get it from their file)
		public float length
		{
			get => m_Samples > 0 && m_Frequency > 0 ? (float)m_Samples / m_Frequency : m_Length;
			set { m_Length = Math.Max(0f, value); m_Samples = (int)Math.Round(m_Length * m_Frequency); }
		}
		public bool isReadyToPlay { get => m_IsReady; set => m_IsReady = value; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
			=> new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Channels = Math.Max(1, channels), m_Frequency = Math.Max(1, frequency), m_3D = _3D };
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_volume = 1f;
		public static float volume { get => s_volume; set => s_volume = Mathf.Clamp01(value); }
		public static bool pause { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> s_live = new List<AudioSource>();
		[SerializeField] internal AudioClip m_Clip;
		[SerializeField] internal float m_Volume = 1f, m_Pitch = 1f, m_PanLevel = 1f, m_Spread, m_MinDistance = 1f, m_MaxDistance = 500f;
		[SerializeField] internal bool m_Loop, m_PlayOnAwake = true, m_BypassEffects, m_IgnoreListenerVolume, m_IgnoreListenerPause;
		[SerializeField] internal int m_Priority = 128;
		[SerializeField] internal AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;

		internal bool m_Playing, m_Paused, m_WasActive;
		internal float m_Time, m_Delay;
		internal readonly List<OneShot> m_OneShots = new List<OneShot>();
		internal sealed class OneShot { public AudioClip clip; public float time, volumeScale; }

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public float pitch { get => m_Pitch; set => m_Pitch = float.IsNaN(value) ? m_Pitch : value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
		public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }
		public float panLevel { get => m_PanLevel; set => m_PanLevel = Mathf.Clamp01(value); }
		public float spread { get => m_Spread; set => m_Spread = Mathf.Clamp(value, 0f, 360f); }
		public float minDistance { get => m_MinDistance; set => m_MinDistance = Math.Max(0f, value); }
		public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = Math.Max(m_MinDistance, value); }
		public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }
		public bool bypassEffects { get => m_BypassEffects; set => m_BypassEffects = value; }
		public bool ignoreListenerVolume { get => m_IgnoreListenerVolume; set => m_IgnoreListenerVolume = value; }

		// true while the clip (or a one-shot) plays; false while paused
		public bool isPlaying { get { SyncActive(); return !m_Paused && (m_Playing || m_OneShots.Count > 0); } }
		public float time
		{
			get => m_Time;
			set { float l = m_Clip != null ? m_Clip.length : 0f; m_Time = Mathf.Clamp(value, 0f, l); }
		}

		public void Play()
		{
			SyncActive();
			if (m_Paused && m_Playing) { m_Paused = false; return; }
			m_Paused = false;
			m_Delay = 0f;
			m_Time = 0f;
			m_Playing = m_Clip != null && isActiveAndEnabledInternal;
		}
		public void Pause() { if (m_Playing || m_OneShots.Count > 0) m_Paused = true; }
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShots.Clear(); }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !isActiveAndEnabledInternal) return;
			m_OneShots.Add(new OneShot { clip = clip, time = 0f, volumeScale = volumeScale });
		}

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			AudioSource s = go.AddComponent<AudioSource>();
			s.clip = clip;
			s.volume = volume;
			s.Play();
			Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
		}

		// AddComponent: awake now (no clip yet, so nothing plays); Instantiate: on the first look once the copy is built
		internal override void OnEngineAdded() { if (!s_live.Contains(this)) s_live.Add(this); SyncActive(); }
		bool InBuild()
		{
			for (Transform t = transform; (object)t != null; t = t.m_parent) if (t.gameObject.m_building) return true;
			return false;
		}
		internal override void OnEngineRemoved() { s_live.Remove(this); }

		// playOnAwake: plays when the source comes alive or is re-activated; deactivation stops it
		internal void SyncActive()
		{
			if (m_destroyed || (object)gameObject == null || InBuild()) return;
			bool active = isActiveAndEnabledInternal;
			if (active == m_WasActive) return;
			m_WasActive = active;
			if (active) { if (m_PlayOnAwake && m_Clip != null) Play(); }
			else Stop();
		}

		// sources that are heard now (for the host's speaker)
		public static IEnumerable<AudioSource> AllPlaying
		{
			get
			{
				foreach (AudioSource s in s_live.ToArray())
					if (!s.m_destroyed && s.isActiveAndEnabledInternal && s.isPlaying) yield return s;
			}
		}

		// ---------- the per-frame advance (called by EngineLoop) ----------
		internal static void UpdateAll(float dt)
		{
			foreach (AudioSource s in s_live.ToArray())
			{
				if (s.m_destroyed) continue;
				s.SyncActive();
				if (!s.isActiveAndEnabledInternal || s.m_Paused) continue;
				if (AudioListener.pause && !s.m_IgnoreListenerPause) continue;
				float step = dt * Math.Abs(s.m_Pitch);
				if (s.m_Playing)
				{
					float t = dt;
					if (s.m_Delay > 0f) { float used = Math.Min(s.m_Delay, t); s.m_Delay -= used; t -= used; }
					float len = s.m_Clip != null ? s.m_Clip.length : 0f;
					s.m_Time += t * Math.Abs(s.m_Pitch);
					if (s.m_Clip == null) { s.m_Playing = false; s.m_Time = 0f; }
					else if (s.m_Time >= len)
					{
						if (s.m_Loop && len > 0f) s.m_Time = Mathf.Repeat(s.m_Time, len);
						else { s.m_Playing = false; s.m_Time = 0f; }
					}
				}
				for (int i = s.m_OneShots.Count - 1; i >= 0; i--)
				{
					OneShot o = s.m_OneShots[i];
					o.time += step;
					if (o.clip == null || o.time >= o.clip.length) s.m_OneShots.RemoveAt(i);
				}
			}
		}
	}

	public sealed class AudioLowPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
		public float lowpassResonaceQ = 1f;
	}
	public sealed class AudioEchoFilter : Behaviour
	{
		public float delay = 500f, decayRatio = 0.5f, wetMix = 1f;
	}
	public sealed class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel = 0.5f;
	}
}
