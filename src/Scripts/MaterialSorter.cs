using UnityEngine;

/// <summary>
/// This makes alpha blended materials sort correctly in Unity
/// Especially things like shields.
/// Requires <b>renderQueue</b> field be set to the queue of its lowest render
/// Name: MaterialSorter
/// </summary>
public class MaterialSorter : MonoBehaviour
{
   public int renderQueue = 3001;

    // Use this for initialization
    void Awake()
    {
        Renderer renderer = (Renderer)GetComponent(typeof(Renderer));
        // renderer.material gives this object its own material instance, so the shared asset's
        // queue is untouched.
        renderer.material.renderQueue = renderQueue;
    }
}
