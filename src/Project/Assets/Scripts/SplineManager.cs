/*
 * Builds a thin tube mesh that follows the child SplineNode objects in the order
 * GetComponentsInChildren returns them. It uses a Catmull-Rom curve, or straight lines when
 * isLinear is set. Colors are blended from the nodes with the same curve weights. Update calls
 * CreateMesh every frame, but a rebuild only happens when forced in edit mode, when a node or the
 * manager is dirty, or on the first call. Each segment between neighbouring nodes gets 11 samples,
 * with 3 vertices around the tube at each, and the result is submitted as one triangle strip.
 * SetTransformWithSplineWorldPos evaluates the same curve in world space to place another
 * transform along it.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class SplineManager : MonoBehaviour
{

    /// <summary>
    /// Collected including inactive children. Their order sets the order of the curve.
    /// </summary>
    internal SplineNode[] mNodes;

    public float tubeWidth = 0.1f;

    public bool isLinear = false;

    /// <summary>
    /// Extra rebuild request, cleared when a rebuild starts.
    /// </summary>
    internal bool dirty = false;
    /// <summary>
    /// Segment count the buffers were last sized for. The arrays are reallocated only when it
    /// changes.
    /// </summary>
    int oldNumSegments = 0;
    Vector3[] verts;
    Vector2[] uvs;
    Vector3[] norms;
    Color[] colors;
    int[] tris;

    /// <summary>
    /// False until the first rebuild, which guarantees one build even when nothing is dirty.
    /// </summary>
    bool init = false;

    Mesh editorMesh;



    // Use this for initialization
    public virtual void Start()
    {
        mNodes = this.GetComponentsInChildren<SplineNode>(true);

        CreateMesh(false);
    }

    // Update is called once per frame
    void Update()
    {
        // In edit mode every Update forces a rebuild, so dragging nodes is reflected at once.
        if (Application.isEditor && !Application.isPlaying)
        {
            CreateMesh(true);
        }
        else
        {
            CreateMesh(false);
        }
    }

    /// <summary>
    /// Scans all nodes without stopping early and clears each dirty flag it finds. A change
    /// therefore triggers exactly one rebuild.
    /// </summary>
    bool checkDirtyNodes()
    {
        bool should = false;

        if (mNodes != null)
        {
            for (int i = 0; i < mNodes.Length; i++)
            {
                if (mNodes[i].dirty)
                {
                    should = true;
                    mNodes[i].dirty = false;
                }
            }
        }

        return should;
    }

    // HEAVILY based on catmull-rom spline.
    internal void SetTransformWithSplineWorldPos(Transform theTransform, float value)
    {

        // Catmull-Rom basis with tension 0.5. Multiplying [u³, u², u, 1] by base_ times the four
        // control points gives the curve point.
        Matrix4x4 base_ = new Matrix4x4();


        base_.SetRow(0, new Vector4(-0.5f, 1.5f, -1.5f, 0.5f));
        base_.SetRow(1, new Vector4(1f, -2.5f, 2f, -0.5f));
        base_.SetRow(2, new Vector4(-0.5f, 0, 0.5f, 0));
        base_.SetRow(3, new Vector4(0, 1f, 0, 0));

        Matrix4x4 b = new Matrix4x4();

        int prevIndex = 0;
        float u = 0f;

        // Maps value 0..1 onto the node range. With 5 nodes, 0.6 becomes 2.4, which is segment 2
        // with u = 0.4. Exactly 1 becomes 4, handled as segment 3 with u = 1.
        float splineValue = value * (float)((float)(mNodes.Length) - 1f);
        if (splineValue == mNodes.Length - 1) { prevIndex = mNodes.Length - 2; u = 1f; }
        else
        {
            prevIndex = (int)(splineValue);
            u = splineValue - prevIndex;
        }
        // At either end the missing neighbour is replaced by repeating the end node.
        int a01Index = prevIndex - 1;
        if (a01Index < 0) { a01Index = 0; }

        int a02Index = prevIndex;
        int a03Index = prevIndex + 1;
        int a04Index = prevIndex + 2;

        if (a04Index > mNodes.Length - 1) { a04Index = mNodes.Length - 1; }

        b.SetRow(0, mNodes[a01Index].transform.position);
        b.SetRow(1, mNodes[a02Index].transform.position);
        b.SetRow(2, mNodes[a03Index].transform.position);
        b.SetRow(3, mNodes[a04Index].transform.position);



        Matrix4x4 useMat = new Matrix4x4();
        useMat = base_ * b;

        Vector4 useVec = new Vector4(u * u * u, u * u, u, 1f);
        // The transpose sums the rows of useMat weighted by u³, u², u and 1. The w component is
        // dropped.
        Vector3 pointPos = useMat.transpose * useVec;

        theTransform.position = pointPos;
        // Rotation blends only the first and last node rotations by value, so intermediate node
        // rotations are ignored.
        theTransform.rotation = Quaternion.Slerp(mNodes[0].transform.rotation, mNodes[ mNodes.Length -1 ].transform.rotation, value);

    }

    internal void CreateMesh(bool forceCreate)
    {
        bool shouldCreateMesh = checkDirtyNodes();


        // only refresh mesh when dirty or on startup. Since this only can happen in execute in edit mode, this wont create a new mesh every update when not playing game.
        if (forceCreate || shouldCreateMesh || dirty || init == false)
        {
            init = true;
            dirty = false;

            // matrix math description.
            // http://en.wikipedia.org/wiki/Cubic_Hermite_spline

            Matrix4x4 base_ = new Matrix4x4();


            base_.SetRow(0, new Vector4(-0.5f, 1.5f, -1.5f, 0.5f));
            base_.SetRow(1, new Vector4(1f, -2.5f, 2f, -0.5f));
            base_.SetRow(2, new Vector4(-0.5f, 0, 0.5f, 0));
            base_.SetRow(3, new Vector4(0, 1f, 0, 0));


            if (Application.isEditor && !Application.isPlaying)
            {
                // in editor we need to get transforms. Since we move the game objects around in the editor weird bugs can appear.
                mNodes = this.GetComponentsInChildren<SplineNode>(true);
            }

            if (mNodes == null)
            {

                mNodes = this.GetComponentsInChildren<SplineNode>(true);
            }

            Mesh m;

            if (Application.isEditor && !Application.isPlaying)
            {
                // The editor reuses one mesh and clears it. Otherwise the old triangle indices
                // would clash with a changed vertex count.
                if (editorMesh == null) { editorMesh = new Mesh(); }
                m = editorMesh;
                this.GetComponent<MeshFilter>().mesh = m;
                m.Clear();

            }
            else
            {
                // At play time the mesh comes from MeshFilter.mesh.
                m = this.GetComponent<MeshFilter>().mesh;
            }


            int segmentEdges = 11; // Amount of sample points per segment.
            int rings = 3; // Amount of vertices around the tube at each sample point.
            // With 4 nodes there are 3 segments: 99 vertices and 2*99 + 3 + 2 = 203 strip indices.
            int segments = mNodes.Length - 1; // how many segments exist on the spline


            if (oldNumSegments != segments)
            {
                oldNumSegments = segments;

                verts = new Vector3[segmentEdges * rings * segments];
                uvs = new Vector2[segmentEdges * rings * segments];
                norms = new Vector3[segmentEdges * rings * segments];
                colors = new Color[segmentEdges * rings * segments];
                tris = new int[2 * segmentEdges * rings * segments + (rings) + ((rings - 1))];
            }


            Matrix4x4 a = new Matrix4x4(); //holds current "CP1, Pos, CP2, CP3"

            int curPointNum = 0;
            float totLength = 0f;
            for (int d = 0; d < mNodes.Length - 1; d++)
            {

                int prevIndex = d - 1;
                if (prevIndex < 0)
                {
                    prevIndex = 0;
                }

                int pos1 = d;
                int pos2 = d + 1;
                int endIndex = d + 2;
                if (endIndex > mNodes.Length - 1) { endIndex = mNodes.Length - 1; }

                // Node positions are taken into this object's local space, so the mesh lines up
                // under its transform.
                a.SetRow(0, base.transform.worldToLocalMatrix.MultiplyPoint(mNodes[prevIndex].transform.position));
                a.SetRow(1, base.transform.worldToLocalMatrix.MultiplyPoint(mNodes[pos1].transform.position));
                a.SetRow(2, base.transform.worldToLocalMatrix.MultiplyPoint(mNodes[pos2].transform.position));
                a.SetRow(3, base.transform.worldToLocalMatrix.MultiplyPoint(mNodes[endIndex].transform.position));

                // Node colors are treated as control points and go through the same basis as
                // positions.
                Matrix4x4 aCol = new Matrix4x4();
                aCol.SetRow(0, mNodes[prevIndex].mColor);
                aCol.SetRow(1, mNodes[pos1].mColor);
                aCol.SetRow(2, mNodes[pos2].mColor);
                aCol.SetRow(3, mNodes[endIndex].mColor);

                Matrix4x4 useMat = new Matrix4x4();
                useMat = base_ * a;

                Matrix4x4 useCol = new Matrix4x4();
                useCol = base_ * aCol;

                curPointNum = 0;

                for (int c = 0; c < segmentEdges; c++)
                {

                    // u runs from 0 to 1 inclusive, so each segment's last ring coincides with the
                    // next segment's first ring.
                    float u = (float)c / (float)(segmentEdges - 1);

                    Vector4 useVec = new Vector4(u * u * u, u * u, u, 1f);

                    // The derivative of the basis weights gives the tangent. It is computed from
                    // the curve even when isLinear is set.
                    Vector4 derivVec = new Vector4(3 * u * u, 2 * u, 1, 0);

                    Vector3 pointPos;

                    if (isLinear)
                    {
                        pointPos = base.transform.worldToLocalMatrix.MultiplyPoint(mNodes[pos1].transform.position) * (1 - u) + base.transform.worldToLocalMatrix.MultiplyPoint(mNodes[pos2].transform.position) * u;
                    }
                    else
                    {
                        pointPos = useMat.transpose * useVec;
                    }

                    Vector3 pointDeriv = useMat.transpose * derivVec;

                    // Accumulates the tangent length / 100 per sample as the running U coordinate,
                    // an approximation of distance along the tube.
                    totLength += pointDeriv.magnitude / 100f;

                    pointDeriv.Normalize();

                    Vector3 seedVec = Vector3.up;
                    // Each ring lies in the plane of world up and sideUp, which is perpendicular
                    // to the tangent. With 3 rings, thetaInc steps by 2π/3.
                    Vector3 sideUp = Vector3.Cross(pointDeriv, seedVec);

                    Color c2 = useCol.transpose * useVec;
                    float thetaInc = 0f;

                    for (int e = 0; e < rings; e++)
                    {


                        // Gives V values of 0, 1/3 and 2/3 around the ring.
                        float rotationAmount = (float)e / (float)rings;

                        Vector3 newPointPos = ((Mathf.Sin(thetaInc) * sideUp) + (Mathf.Cos(thetaInc) * seedVec));
                        // Vertices are indexed by segment d times 33 plus the position inside that
                        // segment, because curPointNum restarts at 0 for each segment.
                        verts[curPointNum + (d * segmentEdges * rings)] = pointPos + (newPointPos * tubeWidth);
                        norms[curPointNum + (d * segmentEdges * rings)] = newPointPos;
                        colors[curPointNum + (d * segmentEdges * rings)] = c2;
                        uvs[curPointNum + (d * segmentEdges * rings)] = new Vector2(totLength, rotationAmount);
                        curPointNum += 1;
                        thetaInc += (float)(Mathf.PI * 2 / (rings));
                    }

                }
            }

            // The strip makes one pass per ring index r, alternating vertex r and r+1 at every
            // sample: for r = 0 that is 0,1,3,4,… The index repeated at the end of a pass, and
            // again at the start of the next, forms degenerate triangles that join the passes.
            int trisCounter = 0;

            curPointNum = 0;

            bool repeat = false;

            for (int r = 0; r < rings; r++)
            {
                for (int s = 0; s < (segmentEdges * segments); s++)
                {
                    int rangInd = r;
                    int rangIndP1 = (r + 1) % rings;
                    tris[trisCounter] = rangInd + (s * rings);
                    trisCounter += 1;
                    if (repeat)
                    {
                        tris[trisCounter] = rangInd + (s * rings);
                        trisCounter += 1;
                        repeat = false;
                    }
                    tris[trisCounter] = rangIndP1 + (s * rings);
                    trisCounter += 1;

                }
                tris[trisCounter] = tris[trisCounter - 1];
                trisCounter += 1;
                repeat = true;
            }



            m.vertices = verts;
            m.uv = uvs;
            m.normals = norms;
            m.colors = colors;
            // The whole index list goes to submesh 0 as a single strip.
            m.SetTriangleStrip(tris, 0);
        }
    }
}
