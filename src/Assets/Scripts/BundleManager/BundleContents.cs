using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The main asset of an asset bundle: what BundleManager puts into the AssetManager.
/// </summary>
public class BundleContents : ScriptableObject
{
	public List<Transform> prefabs = new List<Transform>();
	public List<Material> materials = new List<Material>();
	public List<Texture2D> textures = new List<Texture2D>();
	public List<AudioClip> sounds = new List<AudioClip>();
}
