/*
 * Looks up TerrainSounds by terrain type and moves itself under PersistentData on Start. The
 * static instance is found once by a scene search and cached, and logs and returns null when none
 * exists.
 */
using UnityEngine;

internal class PersistentDataSpawned : MonoBehaviour
{
	static private PersistentDataSpawned sInstance = null;
	internal static PersistentDataSpawned instance
	{
		get
		{
			if(sInstance == null)
			{
				sInstance = (PersistentDataSpawned)FindObjectOfType(typeof(PersistentDataSpawned));
				if(sInstance == null)
				{
					Util.DebugLog("Could not find PersistentDataSpawned");
				}
			}
			return sInstance;
		}
	}

	public TerrainSounds[] allTerrainSounds;
	
	private void Start()
	{
		// Parented under PersistentData, which is kept across scene loads.
		base.transform.parent = PersistentData.instance.gameObject.transform;
	}
	
	public TerrainSounds GetTerrainSounds(TerrainType terrain_type)
	{
		for (int i = 0; i < allTerrainSounds.Length; ++i)
		{
			TerrainSounds terrain_sound = allTerrainSounds[i];
			if (terrain_sound.terrainType == terrain_type)
			{
				return terrain_sound;
			}
		}
		// The first match wins; null when no entry has that terrain type.
		return null;
	}
}
