using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// This class is used for adding UI effects.  This is usually used on the
/// main UI screen root and not individual objects.  That way the effects
/// to be added will be scaled when the screen resolution changes.
/// </summary>
[AddComponentMenu("FX/Screen Effect")]
public class ScreenEffect : MonoBehaviour
{
	public Transform secondaryScreenEffect;
	private Transform secondaryScreenEffectObject;

    public ScreenEffectDepth depth = ScreenEffectDepth.Default_50m;

    public bool useRandomRotation = false;

    public float xPos = 0.5f; //Center
    public float yPos = 0.5f;

    public bool useRandomPosition = false;
    public float randomMinBorderWidth = -1.0f;
    public float randomMaxBorderWidth = -1.0f;

    public float randomXMinPos = 0.15f;
    public float randomXMaxPos = 0.85f;
    public float randomYMinPos = 0.15f;
    public float randomYMaxPos = 0.85f;

    public string startAnim = string.Empty;
    public string loopAnim = string.Empty;
    public string endAnim = string.Empty;

    public ScreenEffectAnchor uiAnchor;
    internal AudioClip soundCue;
    public string soundCuePrefab;
	public string soundCuePrefab3GS;
    private bool triggerSound = false;
    public float volume = 1.0f;
    private float timer = 0.0f;
    private float soundPlayTime = 0.1f;

    /// <summary>
    /// Flag used to specify if an effect has a looping effect
    /// that should be stopped.
    /// </summary>
    internal bool stopLooping = false;

    // This is the prefab that was used to create this effect
    public Transform prefab;

    /// <summary>
    /// Cache of prefabs shared by all instances and kept for the life of the process. Only lookups
    /// that succeed are stored, so a name that fails is looked up again on every call.
    /// </summary>
    private static Dictionary<string, Transform> prefabList = new Dictionary<string, Transform>();

    private Transform audioClipObj;
    private AudioClipArray soundCueArray;
    private ScreenEffectText screenEffectText;

    private void Awake()
    {
        screenEffectText = GetComponent<ScreenEffectText>();
    }

    private void Start()
    {
        
    }

    /// <summary>
    /// Runs only while soundCue is null, so an instance keeps the clip it first picked each time it
    /// is re-enabled from the pool.
    /// </summary>
    void GetSound()
    {
		if (soundCue == null && AssetManager.instance != null)
		{
			// Low memory devices load the clip set named by soundCuePrefab3GS instead of
			// soundCuePrefab.
			if (SystemIdentifier.IsLowMemoryDevice())
			{
				audioClipObj = AssetManagerLod.instance.GetPrefab(soundCuePrefab3GS);
			}
			else
			{
				audioClipObj = AssetManagerLod.instance.GetPrefab(soundCuePrefab);
			}

			if (audioClipObj != null)
			{
				soundCueArray = audioClipObj.GetComponent(typeof(AudioClipArray)) as AudioClipArray;
				
				if (soundCueArray != null && soundCueArray.soundCue != null && soundCueArray.soundCue.Length > 0)
				{
					// The integer overload of Random.Range excludes its upper bound, so any index
					// from 0 to Length - 1 can be picked.
					soundCue = soundCueArray.soundCue[Random.Range(0, soundCueArray.soundCue.Length)];
				}
			}
		}
    }

    /// <summary>
    /// Destroys a screen effect
    /// </summary>
    public static void DestroyEffect(ScreenEffect se)
    {
        if (se == null)
        {
            return;
        }

        if (UIEffects.instance != null)
        {
            UIEffects.instance.RemoveEffect(se.transform);
        }
        
        //We want to destroy the asset and decrement its reference count.
        if (se.prefab != null)
        {
            // Passing the prefab lets the pool return the object to that prefab's entry.
            Pool.Destroy(se.gameObject, se.prefab);
        }
        else
        {
            Pool.Destroy(se.gameObject);
        }
    }

    /// <summary>
    /// Create a screen effect
    /// </summary>
    /// <param name="prefab">This is the prefab that is cloned for the effect</param>
    public static ScreenEffect CreateEffect(Transform prefab)
    {
        if (prefab == null)
        {
            return null;
        }

        return CreateEffect(prefab, prefab.name, string.Empty, string.Empty, string.Empty);
    }

    /// <summary>
    /// Create a screen effect
    /// </summary>
    /// <param name="fxName">This is the name of the prefab that is cloned for the effect</param>
    public static ScreenEffect CreateEffect(string fxName)
    {
        // No screen effects are created on the server host.
        if (string.IsNullOrEmpty(fxName) == true ||
            FREEFALL.IsServerHost == true)
        {
            return null;
        }

        Transform prefab = null;
        if (prefabList.ContainsKey(fxName) == false)
        {
            prefab = AssetManagerLod.instance.GetPrefab(fxName);
            if (prefab != null)
            {
                prefabList.Add(fxName, prefab);
            }
        }
        else
        {
            prefab = prefabList[fxName];
        }

       return  CreateEffect(prefab, fxName, string.Empty, string.Empty, string.Empty);
    }    

    /// <summary>
    /// Create a screen effect
    /// </summary>
    /// <param name="prefab">This is the prefab that is cloned for the effect</param>
    public static ScreenEffect CreateEffect(Transform prefab, string fxName, string start, string loop, string end)
    {
        // Checked again here because this overload can be called directly.
        if (string.IsNullOrEmpty(fxName) == true ||
            FREEFALL.IsServerHost == true)
        {
            return null;
        }

        if (prefab == null)
        {
            return null;
        }

        Transform place = Pool.Instantiate(prefab, Vector3.zero, Quaternion.identity);    
		if (place == null)
		{
			return null;
		}

        // A prefab without a ScreenEffect component gives null.
        ScreenEffect effect = (ScreenEffect) place.GetComponent(typeof(ScreenEffect));
        if (effect != null)
        {
            effect.startAnim = start;
            effect.loopAnim = loop;
            effect.endAnim = end;
            effect.prefab = prefab;

            return effect;
        }

        return null;

    }

	/// <summary>
	/// Pairs with OnEnable, so each enable gets its own secondary effect and a pooled reuse does
	/// not keep a stale one.
	/// </summary>
	private void OnDisable()
	{
		if (secondaryScreenEffectObject != null)
		{
			Pool.Destroy(secondaryScreenEffectObject.gameObject, secondaryScreenEffect);
			secondaryScreenEffectObject = null;
		}
	}

	public void OnEnable()
    {
        // Without UIEffects nothing is set up, including the sound.
        if (UIEffects.instance == null)
        {
            return;
        }

        if (soundCue == null)
        {
            GetSound();
        }

        if (useRandomPosition == true)
        {
            // Border mode is used only when both widths lie in (-0.5, 0.5) and min <= max. For
            // example, min 0.05 and max 0.1 give a position of 0.05 to 0.1 or, if mirrored, 0.9 to
            // 0.95, which keeps it near an edge.
            if (randomMinBorderWidth > -0.5f &&
                randomMaxBorderWidth < 0.5f &&
                randomMinBorderWidth <= randomMaxBorderWidth)
            {
                //If we want to place along an outside edge
                xPos = Random.Range(randomMinBorderWidth, randomMaxBorderWidth);
                // Random.Range(0, 2) yields 0 or 1, so each axis is mirrored half the time.
                if (Random.Range(0, 2) == 1)
                {
                    xPos = 1.0f - xPos;
                }

                yPos = Random.Range(randomMinBorderWidth, randomMaxBorderWidth);
                if (Random.Range(0, 2) == 1)
                {
                    yPos = 1.0f - yPos;
                }
            }
            else
            {
                xPos = Random.Range(randomXMinPos, randomXMaxPos);
                yPos = Random.Range(randomYMinPos, randomYMaxPos);
            }
        }

		// Only one secondary effect is created per enable.
		if (secondaryScreenEffect != null &&
			secondaryScreenEffectObject == null)
		{
			secondaryScreenEffectObject = Pool.Instantiate(secondaryScreenEffect, Vector3.zero, Quaternion.identity);
		}

        stopLooping = false;

        UIEffects.instance.AddInstantiatedEffect(transform, depth, xPos, yPos, -1.0f, useRandomRotation);

		// The sound is not played here. Update plays it once the timer passes soundPlayTime.
		if (soundCue != null &&
			SoundManager.instance != null &&
			UISounds.instance != null)
		{
			triggerSound = true;
		}
	}

    private void Update()
    {
        if (triggerSound == true)
        {
            timer += Time.deltaTime;

            // timer is never reset, so only the first play per instance waits the 0.1 second
            // delay.
            if (timer > soundPlayTime)
            {
                UISounds.instance.PlayUISound(soundCue, volume);
                triggerSound = false;
            }
        }
    }

    public ScreenEffectText GetText()
    {
        return screenEffectText;
    }
}


public class UIEffectData
{
    public GameObject owner;
    public ScreenEffect screenEffect;
    public Transform effect;
    public float time;
    public float depth;
    public bool align;
    public Vector3 alignPoint = Vector3.zero;
    public float angle;
    public int animState = -1;
};
