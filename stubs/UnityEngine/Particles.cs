// Plain stand-in for Unity's legacy particles (ParticleEmitter, ParticleAnimator, ParticleRenderer) and ParticleSystem: settings as fields, nothing simulated, written from the game's calls.
using System;

namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position, velocity, angularVelocity;
		public float energy, startEnergy, size, rotation;
		public Color color;
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true, enabled = true, useWorldSpace = true, rndRotation;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public float emitterVelocityScale = 0.05f, angularVelocity, rndAngularVelocity;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		internal Particle[] m_Particles = new Particle[0];
		public Particle[] particles { get => (Particle[])m_Particles.Clone(); set => m_Particles = value == null ? new Particle[0] : (Particle[])value.Clone(); }
		public int particleCount => m_Particles.Length;
		public void ClearParticles() { m_Particles = new Particle[0]; }
		public void Emit() { }
		public void Emit(int count) { }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color) { }
		public void Emit(Vector3 pos, Vector3 velocity, float size, float energy, Color color, float rotation, float angularVelocity) { }
		public void Simulate(float deltaTime) { }
	}
	public sealed class EllipsoidParticleEmitter : ParticleEmitter
	{
		public Vector3 ellipsoid = Vector3.one;
		public float minEmitterRange;
	}
	public sealed class MeshParticleEmitter : ParticleEmitter
	{
		public Mesh mesh;
		public bool interpolateTriangles, systematic;
		public float minNormalVelocity, maxNormalVelocity;
	}

	public sealed class ParticleAnimator : Component
	{
		public bool doesAnimateColor = true, autodestruct;
		public Vector3 worldRotationAxis, localRotationAxis, rndForce, force;
		public float sizeGrow, damping = 1f;
		public Color[] colorAnimation = { Color.white, Color.white, Color.white, Color.white, Color.white };
	}

	public sealed class ParticleRenderer : Renderer
	{
		public ParticleRenderMode particleRenderMode = ParticleRenderMode.Billboard;
		public float lengthScale = 2f, velocityScale, cameraVelocityScale, maxParticleSize = 0.25f, maxPartileSize = 0.25f;
		public int uvAnimationXTile = 1, uvAnimationYTile = 1;
		public float uvAnimationCycles = 1f;
		public Rect[] uvTiles = new Rect[0];
	}

	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }

	// Shuriken: plays and stops, nothing is emitted
	public sealed class ParticleSystem : Component
	{
		public float startDelay, duration = 5f, playbackSpeed = 1f, emissionRate = 10f, startSpeed = 5f, startSize = 1f, startRotation, startLifetime = 5f, gravityModifier;
		public Color startColor = Color.white;
		public bool loop = true, playOnAwake = true, enableEmission = true;
		public int maxParticles = 1000;
		public uint randomSeed;
		public ParticleSystemSimulationSpace simulationSpace;
		internal bool m_Playing, m_Paused, m_Started;
		internal float m_Time;
		public bool isPlaying { get { AutoStart(); return m_Playing && !m_Paused; } }
		public bool isPaused => m_Paused;
		public bool isStopped { get { AutoStart(); return !m_Playing; } }
		public float time { get => m_Time; set => m_Time = value; }
		public int particleCount => 0;
		void AutoStart() { if (!m_Started) { m_Started = true; if (playOnAwake && gameObject.activeInHierarchy) m_Playing = true; } }
		public void Play() => Play(true);
		public void Play(bool withChildren) { m_Started = true; m_Playing = true; m_Paused = false; if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false); }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { m_Started = true; m_Playing = false; m_Paused = false; if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false); }
		public void Pause() => Pause(true);
		public void Pause(bool withChildren) { m_Paused = true; }
		public void Clear() => Clear(true);
		public void Clear(bool withChildren) { }
		public bool IsAlive() => IsAlive(true);
		public bool IsAlive(bool withChildren) => isPlaying;
		public void Emit(int count) { }
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) { }
		public void Simulate(float t) { m_Time += t; }
		public void Simulate(float t, bool withChildren) { m_Time += t; }
	}
}
