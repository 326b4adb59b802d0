/*
 * Pushes this component's outline colour and width into global shader properties every frame, and
 * switches the actor stats to outline materials when enabled.
 */
using UnityEngine;

[ExecuteInEditMode]
public class OutlineEffect : MonoBehaviour
{
    public Color OutlineColor;
    public float OutlineLevel = 0.03f;

    void OnEnable()
    {
        if (ActorStats.instance != null)
        {
            ActorStats.instance.SetMaterialsOutline();
        }
        
    }

    void Update()
    {
        Shader.SetGlobalColor("_OutlineColor", OutlineColor);
        Shader.SetGlobalFloat("_Outline", OutlineLevel);
    }
}
