//NOTE: because prefabs are read only, all prefabs in resources are static. 
using UnityEngine;

/// <summary>
/// Registers the inspector-assigned assets with the AssetManager at Start. AssetManager.instance
/// must already exist by then.
/// </summary>
public class ResourceReferencer : MonoBehaviour {
    
	//GET ALL ~STATIC~ RESOURCES with this script
	public Transform[] allPrefabs;
	public Texture2D[] allTextures;
	public Material[] allMaterials;
	public AudioClip[] allSounds;
	
	
	private void Start(){
		
		AssetManager a = AssetManager.instance;
		// Initialize runs before any Add call.
		a.Initialize();
		
		for (int i=0; i < allPrefabs.Length; i++)
		{
			a.AddPrefab(allPrefabs[i]);
		}
		
		for (int i=0; i < allMaterials.Length; i++)
		{
			a.AddMaterial(allMaterials[i]);
		}
		
		for (int i=0; i < allTextures.Length; i++)
		{
			a.AddTexture2D(allTextures[i]);
		}
		
		for (int i=0; i < allSounds.Length; i++)
		{
			a.AddSound(allSounds[i]);
		}
		
	}

}
