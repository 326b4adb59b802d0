using UnityEngine;

/// <summary>
/// Spawn point class
/// Pretty straightfoward.  Basically just designates a spawn point (possibly with a speed!)
/// </summary>
[AddComponentMenu("Gameplay/Spawn Point")]
public class SpawnPoint : MonoBehaviour {
    // The speed of the vehicle when it spawns in the level
    public float speed;

    // The last level name loaded from this spawn point
    public string lastLevel = string.Empty;

    // Draws a line along the facing direction and a spawn point icon
    void OnDrawGizmos() 
    {
        Gizmos.color = Color.green;
        // transform.forward is unit length, so this draws a one-unit line showing which way the
        // vehicle faces on spawn.
        Gizmos.DrawLine(transform.position, transform.position + transform.forward);
        // Unity looks for the icon file in the Assets/Gizmos folder.
        Gizmos.DrawIcon(transform.position, "spawnpoint.png");
    }
}
