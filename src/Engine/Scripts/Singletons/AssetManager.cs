using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands out prefabs, textures, materials and sounds by name. ResourceReferencer (local assets) and
/// BundleManager (downloaded bundles) fill it; a later asset of the same name replaces the earlier one.
/// </summary>
public class AssetManager : MonoBehaviour
{
	public static AssetManager instance { get { return Singleton<AssetManager>.instance; } }

	private Dictionary<string, Transform> prefabs;
	private Dictionary<string, Texture2D> textures;
	private Dictionary<string, Material> materials;
	private Dictionary<string, AudioClip> sounds;

	public void Initialize()
	{
		if (prefabs != null)
		{
			return;
		}
		prefabs = new Dictionary<string, Transform>();
		textures = new Dictionary<string, Texture2D>();
		materials = new Dictionary<string, Material>();
		sounds = new Dictionary<string, AudioClip>();
	}

	public void AddPrefab(Transform prefab)
	{
		Initialize();
		Add(prefabs, prefab);
	}

	public void AddTexture2D(Texture2D texture)
	{
		Initialize();
		Add(textures, texture);
	}

	public void AddMaterial(Material material)
	{
		Initialize();
		Add(materials, material);
	}

	public void AddSound(AudioClip sound)
	{
		Initialize();
		Add(sounds, sound);
	}

	public Transform GetPrefab(string name)
	{
		Initialize();
		return Get(prefabs, name, "prefab", true);
	}

	public Texture2D GetTexture(string name)
	{
		Initialize();
		return Get(textures, name, "texture", true);
	}

	public Material GetMaterial(string name)
	{
		return GetMaterial(name, true);
	}

	public Material GetMaterial(string name, bool warnIfMissing)
	{
		Initialize();
		return Get(materials, name, "material", warnIfMissing);
	}

	public AudioClip GetSound(string name)
	{
		return GetSound(name, true);
	}

	public AudioClip GetSound(string name, bool warnIfMissing)
	{
		Initialize();
		return Get(sounds, name, "sound", warnIfMissing);
	}

	private static void Add<T>(Dictionary<string, T> table, T asset) where T : Object
	{
		if (asset == null)
		{
			return;
		}
		table[asset.name] = asset;
	}

	private static T Get<T>(Dictionary<string, T> table, string name, string kind, bool warnIfMissing) where T : Object
	{
		if (string.IsNullOrEmpty(name))
		{
			return null;
		}

		T asset;
		if (table.TryGetValue(name, out asset) && asset != null)
		{
			return asset;
		}

		if (warnIfMissing)
		{
			Util.DebugLogWarning("AssetManager: no " + kind + " named \"" + name + "\"");
		}
		return null;
	}
}
