/*
 * Pooled one-shot sound object. Each time it is enabled it resets its AudioSource and low-pass
 * filter to defaults and registers with AudioSourceCollector. Once killTime has elapsed it returns
 * itself to the pool.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PooledAudioOneShot : MonoBehaviour 
{
	private float timer = 0;
	internal float killTime = 0;
	internal AudioLowPassFilter lpf;

	public void Awake()
	{
		lpf = gameObject.GetComponent<AudioLowPassFilter>();
		if (lpf == null)
		{
			lpf = gameObject.AddComponent<AudioLowPassFilter>();
		}
	}
	
	private void OnDisable()
	{
		AudioSourceCollector.RemoveSource(gameObject.audio);
	}
	
	private void OnEnable()
	{
		AudioSourceCollector.AddSource(gameObject.audio);
		
		// Pooled objects are reused, so settings changed during a previous use are reset here.
		timer = 0;
		
		audio.volume = 1;
		
		audio.pitch = 1;
		
		audio.priority = 128;
		
		if (lpf != null)
		{
			lpf.cutoffFrequency = 22000;
			lpf.enabled = false;
		}
		
		audio.bypassEffects = false;
		
		audio.minDistance = SoundManager.defaultRolloffMinDistance;
		audio.maxDistance = SoundManager.defaultRolloffMaxDistance;
	}
	
	public void Update()
	{
		// OnEnable resets timer but not killTime, so an old value stays unless it is replaced. At
		// 0 the object returns on its first Update. The timer adds the visual delta, so it stops
		// while paused.
		if(killTime <= timer)
		{
			audio.clip = null;
			
			if (lpf != null)
			{
				lpf.cutoffFrequency = 22000;
				lpf.enabled = false;
			}
			
			if(SoundManager.instance.OneShotPrefab != null)
			{
				Pool.Destroy(gameObject, SoundManager.instance.OneShotPrefab);
			}
			else
			{
				Pool.Destroy(gameObject);
			}
		}
		
		timer += PersistentData.instance.GetDeltaVisualTime();
	}
}
