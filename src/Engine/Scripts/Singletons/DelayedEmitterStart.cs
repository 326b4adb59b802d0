/*
 * Delays a legacy ParticleEmitter: emission is switched off at once and switched on after delay
 * seconds. This happens each time the object is enabled.
 */
using UnityEngine;

public class DelayedEmitterStart : MonoBehaviour {
	public float delay = 0;
	ParticleEmitter emitter;
	
	/// <summary>
	/// Awake runs before the first OnEnable, so emitter is already cached when OnEnable first
	/// checks it.
	/// </summary>
	void Awake () {
		emitter = (ParticleEmitter)GetComponent(typeof(ParticleEmitter));
		emitter.emit = false;
	}

	public void OnEnable()
	{
		if( emitter == null )
		{
			return;
		}

		emitter.emit = false;
		// Invoke calls the method by name, so renaming StartEmitter breaks the delayed start
		// without any compile error.
		Invoke("StartEmitter", delay);
	}

	void StartEmitter () {
		if( emitter == null )
		{
			return;
		}
		emitter.emit = true;
	}
	
}
