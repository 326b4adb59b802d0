/*
 * Holds a spline's control nodes and precomputed interpolated points in the component's local
 * space, converting through the transform on every write and read. Because of this the path moves,
 * rotates and scales with the GameObject. Reads return new world-space arrays, so editing a
 * returned array does not change the stored points.
 */
using UnityEngine;
using System.Collections.Generic;


public class Spline : MonoBehaviour
{
    public enum SplineType
    {
        Linear,
        CatmullRom,
        Bezier    
    };
    public SplineType Type;
    public int NumSlices;
    public bool Loop;
    
    [SerializeField]
    private List<Vector3> nodes = new List<Vector3>();
    
    [SerializeField] private Vector3[] interpolatedPoints;
    public Vector3[] InterpolatedPoints
    {
        get
        {
            // Returns null until points have been assigned.
            if (interpolatedPoints != null)
            {
                var worldSpace = new Vector3[interpolatedPoints.Length];
                for (int i = 0; i < worldSpace.Length; i++)
                {
                    worldSpace[i] = transform.TransformPoint(interpolatedPoints[i]);
                }
                return worldSpace;
            }
            return null;
        }
        // The setter stores the given array as-is, with no conversion to local space, unlike
        // AddNode and UpdateNode.
        set { interpolatedPoints = value; }
    }
    
    public void AddNode( Vector3 node)
    {
        // A world position is stored relative to this transform; reading Nodes converts it back.
        nodes.Add(transform.InverseTransformPoint(node));
    }
    
    public void ClearNodes()
    {
        nodes.Clear();
    }
    
    public void UpdateNode(int index, Vector3 newPosition)
    {
        // Indices follow List rules, so an out-of-range index throws.
        nodes[index] = transform.InverseTransformPoint(newPosition);
    }
    
    public void RemoveNodeAtIndex( int index )
    {
        nodes.RemoveAt(index);
    }
    
    public Vector3[] Nodes
    {
        get
        {
            var worldSpace = new Vector3[nodes.Count];
            for (int i = 0; i < worldSpace.Length; i++)
            {
                worldSpace[i] = transform.TransformPoint(nodes[i]);
            }
            return worldSpace;
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon( transform.position, "SplineIcon.tif" );
    }
}
