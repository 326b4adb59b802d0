using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps released instances of prefabs (effects, one-shot sounds) to hand them out again instead of cloning anew.
/// Instantiate returns an active instance; Destroy deactivates it and puts it back with its prefab.
/// Instances that play an Animation go back by themselves when it has finished (see PooledAnimationOneShot).
/// </summary>
public static class Pool
{
	// released (inactive) instances per prefab
	private static Dictionary<Transform, List<GameObject>> pools;
	// every instance handed out, and the prefab it was made from
	private static Dictionary<GameObject, Transform> owners;

	public static void Initialize()
	{
		if (pools == null)
		{
			pools = new Dictionary<Transform, List<GameObject>>();
			owners = new Dictionary<GameObject, Transform>();
		}
	}

	public static Transform Instantiate(Transform prefab, Vector3 position, Quaternion rotation)
	{
		if (prefab == null)
		{
			Util.DebugLogWarning("Pool.Instantiate: no prefab");
			return null;
		}
		Initialize();

		List<GameObject> pool;
		if (pools.TryGetValue(prefab, out pool))
		{
			while (pool.Count > 0)
			{
				GameObject go = pool[pool.Count - 1];
				pool.RemoveAt(pool.Count - 1);

				// destroyed with a parent or a level, or taken back into use by whoever holds it
				if (go == null || go.activeSelf)
				{
					continue;
				}

				Transform t = go.transform;
				t.parent = null;
				t.position = position;
				t.rotation = rotation;
				go.SetActive(true);
				return t;
			}
		}

		Transform instance = (Transform)Object.Instantiate(prefab, position, rotation);
		if (instance == null)
		{
			return null;
		}
		owners[instance.gameObject] = prefab;

		if (instance.animation != null && instance.GetComponent<PooledAnimationOneShot>() == null)
		{
			instance.gameObject.AddComponent<PooledAnimationOneShot>().prefab = prefab;
		}

		if (!instance.gameObject.activeSelf)
		{
			instance.gameObject.SetActive(true);
		}
		return instance;
	}

	/// <summary>
	/// Releases an instance of prefab: it goes inactive and waits in the pool.
	/// </summary>
	public static void Destroy(GameObject go, Transform prefab)
	{
		if (go == null)
		{
			return;
		}
		if (prefab == null)
		{
			Destroy(go);
			return;
		}
		Initialize();

		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool))
		{
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}

		go.SetActive(false);
		owners[go] = prefab;
		if (!pool.Contains(go))
		{
			pool.Add(go);
		}
	}

	/// <summary>
	/// Releases an instance into the pool it came from; an object that no pool made is destroyed.
	/// </summary>
	public static void Destroy(GameObject go)
	{
		if (go == null)
		{
			return;
		}

		Transform prefab;
		if (owners != null && owners.TryGetValue(go, out prefab) && prefab != null)
		{
			Destroy(go, prefab);
		}
		else
		{
			Object.Destroy(go);
		}
	}

	/// <summary>
	/// Releases every live instance (the level restarts without loading: nothing keeps playing).
	/// </summary>
	public static void ClearAllPools()
	{
		if (owners == null)
		{
			return;
		}

		List<GameObject> instances = new List<GameObject>(owners.Keys);
		for (int i = 0; i < instances.Count; i++)
		{
			GameObject go = instances[i];
			if (go == null)
			{
				owners.Remove(go);
				continue;
			}
			Destroy(go, owners[go]);
		}
	}

	/// <summary>
	/// Destroys every instance, in use or released, and forgets them (before a level loads, and at quit).
	/// </summary>
	public static void DestroyAllPools()
	{
		if (owners == null)
		{
			return;
		}

		foreach (GameObject go in owners.Keys)
		{
			if (go != null)
			{
				Object.Destroy(go);
			}
		}
		owners.Clear();
		pools.Clear();
	}
}

/// <summary>
/// Put by Pool on instances that carry an Animation: once it has played and nothing has played for a whole frame,
/// the instance goes back to its pool, the way a one-shot effect ends itself.
/// </summary>
public class PooledAnimationOneShot : MonoBehaviour
{
	internal Transform prefab;
	private bool hasPlayed;
	private int idleFrames;

	private void OnEnable()
	{
		hasPlayed = false;
		idleFrames = 0;

		// an instance taken from the pool plays its effect again, as when it was first made
		if (animation != null && animation.playAutomatically && animation.clip != null)
		{
			animation.Play();
		}
	}

	private void LateUpdate()
	{
		if (animation == null)
		{
			return;
		}

		if (IsPlaying(animation))
		{
			hasPlayed = true;
			idleFrames = 0;
			return;
		}

		// wait a frame: whoever plays the next part of the effect does so in its Update
		if (hasPlayed && ++idleFrames >= 2)
		{
			Pool.Destroy(gameObject, prefab);
		}
	}

	private static bool IsPlaying(Animation anim)
	{
		foreach (AnimationState state in anim)
		{
			if (anim.IsPlaying(state.name))
			{
				return true;
			}
		}
		return false;
	}
}
