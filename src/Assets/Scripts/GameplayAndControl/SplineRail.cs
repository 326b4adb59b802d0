/*
 * Copies the interpolated points of one chosen Spline component into points when the object
 * starts. It then finds the nearest and second-nearest of those points to a given position.
 * GetClosestIndex reads points, which Start fills, so queries should come after Start.
 */
using UnityEngine;

[RequireComponent(typeof(Spline))]
public class SplineRail : MonoBehaviour
{
    public bool top = false;
    public bool reverse = false;
    public Vector3[] points;
    /// <summary>
    /// num is one-based, so num 2 selects the second Spline on the object.
    /// </summary>
    public int num = 1;
    Spline spline;

    void Awake()
    {
    }

    void Start()
    {
        Spline[] splines = GetComponents<Spline>();
        
        if (num > splines.Length)
        {
            Util.DebugLog("Spline Rail num higher than number of Splines attached");
        }
        else
        {
            spline = splines[num - 1];
        }

        if (spline == null)
        {
            Util.DebugLog("Spline Rail missing spline " + gameObject.name);
            return;
        }

        int len = spline.InterpolatedPoints.Length;
        points = new Vector3[len];

        for (int i = 0; i < len; i++)
        {
            points[i] = spline.InterpolatedPoints[i];
        }
    }

    /// <summary>
    /// Makes a single pass over points. When a new nearest point appears, the previous nearest
    /// becomes the second best. For distances 3, 1, 2, the nearest index is 1 and the next best is
    /// 2.
    /// </summary>
    public int GetClosestIndex(Vector3 point, out int nextBestIndex)
    {
       
        int index = -1;
                nextBestIndex = -1;

                // A point 100000 units or more away never replaces these defaults, so it can leave
                // -1 as the result.
                float magA = 100000.0f; //set artbirtrary default for comparing
                float magB = 100000.0f;


        if (points.Length < 2)
                    Util.DebugLog("bad spline too short");
        for (int i = 0; i < points.Length; i++)
        {


                Vector3 dist = points[i] - point;


                float mag = dist.magnitude;

                if (mag < magA)
                {
                    nextBestIndex = index;
                    magB = magA;


                    index = i;
                    magA = mag;
                
                }
                else if (mag < magB)
                {

                    nextBestIndex = i;
                    magB = mag;

                }
        }

                if (index == -1)
                    Util.DebugLog("spline is really far away and function is returning bad value");

        return index;
    }
}
