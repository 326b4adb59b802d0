// Plain stand-in for Unity's audio (AudioClip, AudioSource, AudioListener, filters), written from the game's calls.
// Nothing is heard: sources keep time, and AudioSource.AllPlaying lets the host list what would be heard.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
	public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }
	public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }
	public enum AudioReverbPreset { Off = 0, Generic = 1, PaddedCell = 2, Room = 3, Bathroom = 4, Livingroom = 5, Stoneroom = 6, Auditorium = 7, Concerthall = 8, Cave = 9, Arena = 10, Hangar = 11, CarpetedHallway = 12, Hallway = 13, StoneCorridor = 14, Alley = 15, Forest = 16, City = 17, Mountains = 18, Quarry = 19, Plain = 20, ParkingLot = 21, SewerPipe = 22, Underwater = 23, Drugged = 24, Dizzy = 25, Psychotic = 26, User = 27 }

	public sealed class AudioClip : Object
	{
		[SerializeField] internal int m_Samples, m_Channels = 1, m_Frequency = 44100;
		[SerializeField] internal float m_Length;
		[SerializeField] internal bool m_IsReady = true, m_3D = true;
		internal float[] m_Data;

		// length from samples/frequency, or as set by the host (Unity's clips get it from their file)
		public float length
		{
			get => m_Samples > 0 && m_Frequency > 0 ? (float)m_Samples / m_Frequency : m_Length;
			set { m_Length = Math.Max(0f, value); m_Samples = (int)Math.Round(m_Length * m_Frequency); }
		}
		public int samples => m_Samples;
		public int channels => m_Channels;
		public int frequency => m_Frequency;
		public bool isReadyToPlay { get => m_IsReady; set => m_IsReady = value; }

		internal static AudioClip CreateNamed(string name, float length) { var c = new AudioClip { name = name }; c.length = length; return c; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
			=> new AudioClip { name = name, m_Samples = Math.Max(0, lengthSamples), m_Channels = Math.Max(1, channels), m_Frequency = Math.Max(1, frequency), m_3D = _3D };
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream, Action<float[]> pcmreadercallback)
			=> Create(name, lengthSamples, channels, frequency, _3D, stream);
		public bool GetData(float[] data, int offsetSamples)
		{
			if (data == null) return false;
			for (int i = 0; i < data.Length; i++) { int j = offsetSamples * m_Channels + i; data[i] = m_Data != null && j < m_Data.Length ? m_Data[j] : 0f; }
			return true;
		}
		public bool SetData(float[] data, int offsetSamples)
		{
			if (data == null) return false;
			int need = m_Samples * m_Channels;
			if (m_Data == null || m_Data.Length < need) Array.Resize(ref m_Data, need);
			for (int i = 0; i < data.Length; i++) { int j = offsetSamples * m_Channels + i; if (j < m_Data.Length) m_Data[j] = data[i]; }
			return true;
		}
	}

	public sealed class AudioListener : Behaviour
	{
		static float s_volume = 1f;
		public static float volume { get => s_volume; set => s_volume = Mathf.Clamp01(value); }
		public static bool pause { get; set; }
		public AudioVelocityUpdateMode velocityUpdateMode = AudioVelocityUpdateMode.Auto;
		public static void GetOutputData(float[] samples, int channel) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
		public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { if (samples != null) Array.Clear(samples, 0, samples.Length); }
	}
	public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

	public sealed class AudioSource : Behaviour
	{
		internal static readonly List<AudioSource> s_live = new List<AudioSource>();
		[SerializeField] internal AudioClip m_Clip;
		[SerializeField] internal float m_Volume = 1f, m_Pitch = 1f, m_PanLevel = 1f, m_Pan, m_Spread, m_MinDistance = 1f, m_MaxDistance = 500f, m_DopplerLevel = 1f;
		[SerializeField] internal bool m_Loop, m_Mute, m_PlayOnAwake = true, m_BypassEffects, m_BypassListenerEffects, m_BypassReverbZones, m_IgnoreListenerVolume, m_IgnoreListenerPause;
		[SerializeField] internal int m_Priority = 128;
		[SerializeField] internal AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
		public AudioVelocityUpdateMode velocityUpdateMode;

		internal bool m_Playing, m_Paused, m_WasActive;
		internal float m_Time, m_Delay;
		internal readonly List<OneShot> m_OneShots = new List<OneShot>();
		internal sealed class OneShot { public AudioClip clip; public float time, volumeScale; }

		public AudioClip clip { get => m_Clip; set => m_Clip = value; }
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public float pitch { get => m_Pitch; set => m_Pitch = float.IsNaN(value) ? m_Pitch : value; }
		public bool loop { get => m_Loop; set => m_Loop = value; }
		public bool mute { get => m_Mute; set => m_Mute = value; }
		public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
		public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }
		public float panLevel { get => m_PanLevel; set => m_PanLevel = Mathf.Clamp01(value); }
		public float pan { get => m_Pan; set => m_Pan = Mathf.Clamp(value, -1f, 1f); }
		public float spread { get => m_Spread; set => m_Spread = Mathf.Clamp(value, 0f, 360f); }
		public float minDistance { get => m_MinDistance; set => m_MinDistance = Math.Max(0f, value); }
		public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = Math.Max(m_MinDistance, value); }
		public float dopplerLevel { get => m_DopplerLevel; set => m_DopplerLevel = Mathf.Clamp(value, 0f, 5f); }
		public AudioRolloffMode rolloffMode { get => m_RolloffMode; set => m_RolloffMode = value; }
		public bool bypassEffects { get => m_BypassEffects; set => m_BypassEffects = value; }
		public bool bypassListenerEffects { get => m_BypassListenerEffects; set => m_BypassListenerEffects = value; }
		public bool bypassReverbZones { get => m_BypassReverbZones; set => m_BypassReverbZones = value; }
		public bool ignoreListenerVolume { get => m_IgnoreListenerVolume; set => m_IgnoreListenerVolume = value; }
		public bool ignoreListenerPause { get => m_IgnoreListenerPause; set => m_IgnoreListenerPause = value; }

		// true while the clip (or a one-shot) plays; false while paused
		public bool isPlaying { get { SyncActive(); return !m_Paused && (m_Playing || m_OneShots.Count > 0); } }
		public float time
		{
			get => m_Time;
			set { float l = m_Clip != null ? m_Clip.length : 0f; m_Time = Mathf.Clamp(value, 0f, l); }
		}
		public int timeSamples
		{
			get => m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0;
			set { if (m_Clip != null) time = (float)value / m_Clip.frequency; }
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
		public void Play(ulong delay) { Play(); if (m_Playing) m_Delay = delay / 44100f; }
		public void PlayDelayed(float delay) { Play(); if (m_Playing) m_Delay = Math.Max(0f, delay); }
		public void PlayScheduled(double time) { Play(); }
		public void Pause() { if (m_Playing || m_OneShots.Count > 0) m_Paused = true; }
		public void Stop() { m_Playing = false; m_Paused = false; m_Time = 0f; m_Delay = 0f; m_OneShots.Clear(); }
		public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null || !isActiveAndEnabledInternal) return;
			m_OneShots.Add(new OneShot { clip = clip, time = 0f, volumeScale = volumeScale });
		}
		// the clips now heard from this source (the clip and the one-shots)
		public IEnumerable<AudioClip> PlayingClips
		{
			get
			{
				if (m_Paused) yield break;
				if (m_Playing && m_Delay <= 0f) yield return m_Clip;
				foreach (var o in m_OneShots) yield return o.clip;
			}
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
		public float lowpassResonanceQ { get => lowpassResonaceQ; set => lowpassResonaceQ = value; }
	}
	public sealed class AudioHighPassFilter : Behaviour
	{
		public float cutoffFrequency = 5000f;
		public float highpassResonaceQ = 1f;
		public float highpassResonanceQ { get => highpassResonaceQ; set => highpassResonaceQ = value; }
	}
	public sealed class AudioEchoFilter : Behaviour
	{
		public float delay = 500f, decayRatio = 0.5f, wetMix = 1f, dryMix = 1f;
	}
	public sealed class AudioDistortionFilter : Behaviour
	{
		public float distortionLevel = 0.5f;
	}
	public sealed class AudioChorusFilter : Behaviour
	{
		public float dryMix = 0.5f, wetMix1 = 0.5f, wetMix2 = 0.5f, wetMix3 = 0.5f, delay = 40f, rate = 0.8f, depth = 0.03f, feedback;
	}
	public sealed class AudioReverbFilter : Behaviour
	{
		public AudioReverbPreset reverbPreset = AudioReverbPreset.User;
		public float dryLevel, room = -1000f, roomHF = -100f, roomRolloff, decayTime = 1.49f, decayHFRatio = 0.83f, reflectionsLevel = -2602f, reflectionsDelay = -0.007f,
			reverbLevel = 200f, reverbDelay = 0.011f, diffusion = 100f, density = 100f, hfReference = 5000f, roomLF, lFReference = 250f;
	}
	public sealed class AudioReverbZone : Behaviour
	{
		public float minDistance = 10f, maxDistance = 15f;
		public AudioReverbPreset reverbPreset = AudioReverbPreset.Generic;
	}
}
