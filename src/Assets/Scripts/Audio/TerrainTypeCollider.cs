/*
 * Data-only component that marks a collider with a TerrainType, a pitch value and per-trick
 * multipliers; the from-to and over multipliers default to 0, and the others to 1.
 */
using UnityEngine;

[AddComponentMenu("Audio/Terrain Type Collider")]

public class TerrainTypeCollider : MonoBehaviour
{
    public TerrainType terrainType;
    public float terrainPitch = 1f;
    public float trickFromToMultiplier;
    public float trickOverMultiplier;
    public float trickVertMultiplier = 1;
    public float trickManualMultiplier = 1;
    public float trickGrindMultiplier = 1;
    
}
