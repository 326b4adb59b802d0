/*
 * Plain data for an on-screen stick: its bounds, axis names, flags and current position. It has no
 * behaviour of its own.
 */
using UnityEngine;


public class VirtualStick
{
    public Rect     bounds;
    public Vector2  size;
    
    public string   xAxis;
    public string   yAxis;    

    public bool    stationary;
    public bool    roundCorners;
        
    public bool    active;
    public Vector2 center;
    public Vector2 curPosition;    

}
