// Plain stand-in for Unity's legacy particles (ParticleEmitter, ParticleAnimator, ParticleRenderer): settings as fields, nothing simulated, written from the game's calls.
using System;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f, minEnergy = 3f, maxEnergy = 3f, minEmission = 50f, maxEmission = 50f;
		public float emitterVelocityScale = 0.05f, angularVelocity, rndAngularVelocity;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
	}
	public sealed class EllipsoidParticleEmitter : ParticleEmitter
	{
	}

	public sealed class ParticleAnimator : Component
	{
		public Vector3 worldRotationAxis, localRotationAxis, rndForce, force;
		public float sizeGrow, damping = 1f;
		public Color[] colorAnimation = { Color.white, Color.white, Color.white, Color.white, Color.white };
	}

	public sealed class ParticleRenderer : Renderer
	{
		public float lengthScale = 2f, velocityScale, cameraVelocityScale, maxParticleSize = 0.25f;
	}
}
