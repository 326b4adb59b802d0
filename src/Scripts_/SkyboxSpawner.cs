using UnityEngine;

/// <summary>
/// Skybox spawner instantiates the correct skybox for the system its running on
/// </summary>
public class SkyboxSpawner : MonoBehaviour
{

    public string HighResSkybox;
    public string LowResSkybox;

    /// <summary>
    /// Low-memory devices get LowResSkybox; both are fetched by name and spawned at this object's
    /// pose, not parented.
    /// </summary>
    private void SpawnSkybox()
    {
        if (SystemIdentifier.IsLowMemoryDevice())
        {
            GameObject.Instantiate(AssetManager.instance.GetPrefab(this.LowResSkybox), this.transform.position, this.transform.rotation);
        }
        else
        {
            GameObject.Instantiate(AssetManager.instance.GetPrefab(this.HighResSkybox), this.transform.position, this.transform.rotation);
        }
    }

    private void Start()
    {
        SpawnSkybox();
    }
}
