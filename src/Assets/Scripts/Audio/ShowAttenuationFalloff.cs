/*
 * Draws editor gizmo spheres around the object for its AudioSource's rolloff range: gray at
 * minDistance and yellow at maxDistance, when showAttenuation is on.
 */
using UnityEngine;

[AddComponentMenu("Audio/Show Attenuation Falloff")]

public class ShowAttenuationFalloff : MonoBehaviour {

    public bool showAttenuation = true;

    void OnDrawGizmos()
    {
        if (showAttenuation)
        {
            Gizmos.color = Color.gray;
            Gizmos.DrawWireSphere(gameObject.transform.position, audio.minDistance);
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(gameObject.transform.position, audio.maxDistance);
        }
    }

}
