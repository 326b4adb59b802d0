using UnityEngine;

public class Decal : MonoBehaviour
{
    public float       MinSize;
    public float       MaxSize;
    public bool        RotateRandom;
    public float       DestroyAfter;
    public Material    Material;
}
