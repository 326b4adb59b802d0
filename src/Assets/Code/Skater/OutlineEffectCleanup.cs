/*
 * Adds a switch back to normal actor materials when the outline component is disabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OutlineEffectCleanup : OutlineEffect
{
    void OnDisable()
    {
        if (ActorStats.instance != null)
        {
            ActorStats.instance.SetMaterialsNormal();
        }

    }
}
