using UnityEngine;

public class DecalTester : MonoBehaviour
{
    public DecalSystem DecalSystem;
    public Decal       LeftMouse_Decal;
    public Decal       RightMouse_Decal;

    void Update()
    {
        // if mouse down, create decal
        if ( Input.GetMouseButtonDown( 0 ) )
        {
            DecalSystem.InstantiateDecal( LeftMouse_Decal, (Vector2)Input.mousePosition );
        }
        if ( Input.GetMouseButtonDown( 1 ) )
        {
            DecalSystem.InstantiateDecal( RightMouse_Decal, (Vector2)Input.mousePosition );
        }
    }
}
