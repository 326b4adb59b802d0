/*
 * Drives an AudioSource from a legacy ParticleEmitter. While the emitter emits and the source is
 * silent, it plays the chosen clip at the set volume with a random pitch. Once emission stops it
 * lowers the volume by volumeDecay each frame, stops at 0.1 or below, and then picks a new random
 * clip for the next burst.
 */
using UnityEngine;

[RequireComponent(typeof (AudioSource))]
[AddComponentMenu("Audio/Particle Emitter Sound")]
public class ParticleEmitterSound : MonoBehaviour
{
    ParticleEmitter emitter;
    public AudioClip[] particleSound;   
    public float volume = 1f;
    public float volumeDecay = 0.01f;
    public float minPitch = 1f;
    public float maxPitch = 1f;
    private bool beginFadeOut;

    void Start()
    {
        emitter = GetComponent<ParticleEmitter>();
        if (particleSound != null && particleSound.Length > 0)
        {
            audio.clip = particleSound[Random.Range(0, particleSound.Length)];
        }
    }

    void Update()
    {
        if (emitter == null)
            return;

        if (beginFadeOut)
        {
            // The decay is per frame, not per second: from volume 1 with volumeDecay 0.01 it takes
            // about 90 frames to reach 0.1.
            float vol = audio.volume - volumeDecay;
            audio.volume = vol;

            if (audio.volume <= 0.1f)
            {
                audio.Stop();
                beginFadeOut = false;
            }
        }

        if (!emitter.emit)
        {
            beginFadeOut = true;
            // Only this check swaps in a new random clip after stopping.
            if (audio.volume <= 0.1f && audio.isPlaying)
            {
                audio.Stop();
                beginFadeOut = false;
                if (particleSound != null && particleSound.Length > 0)
                {
                    audio.clip = particleSound[Random.Range(0, particleSound.Length)];
                }
            }
        }
        else if (!audio.isPlaying)
        {
            audio.volume = volume;
            audio.pitch = Random.Range(minPitch, maxPitch);
            
            SoundManager.PlayAudioSource(audio);
            beginFadeOut = false;
        }
    }
}
