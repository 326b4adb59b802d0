/*
 * Places square decals on colliders under a screen point and batches every quad that shares one
 * Decal into a single mesh on one generated GameObject. InstantiateDecal casts a ray from the
 * camera, re-aims it straight down the surface normal, and casts four corner rays. It drops the
 * decal if any corner misses or the corners are not coplanar, otherwise it appends four vertices
 * and six triangle indices to that Decal's mesh and records a DecalInstance holding the quad's
 * index. A coroutine started in Start runs once a second, removing expired decals and then the
 * oldest beyond MaxNumDecals. DestroyDecal splices a quad out of the shared mesh and shifts the
 * indices of the quads after it, so ActiveDecals and MeshDecals must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DecalSystem : MonoBehaviour
{
    /// <summary>
    /// Falls back to Camera.main in Start when left unassigned.
    /// </summary>
    public Camera MainCamera;
    /// <summary>
    /// Inverted in every raycast, so colliders on these layers are skipped.
    /// </summary>
    public LayerMask IgnoreLayers;
    /// <summary>
    /// Limit across all Decal types combined, enforced once per second by DestroyDecals.
    /// </summary>
    public int MaxNumDecals = 50;
    
    /// <summary>
    /// Kept in creation order, so index 0 is always the oldest decal.
    /// </summary>
    List<DecalInstance> ActiveDecals = new List<DecalInstance>();
    /// <summary>
    /// One MeshFilter per Decal; every decal of that type is a quad inside its shared mesh.
    /// </summary>
    Dictionary<Decal, MeshFilter> MeshDecals = new Dictionary<Decal, MeshFilter>();
    
    void Start()
    {
        if (MainCamera == null)
        {
            MainCamera = Camera.main;
        }

        StartCoroutine(DestroyDecals());
    }
    
    public void InstantiateDecal(Decal Decal, Vector2 MousePosition)
    {
        if (Decal == null)
        {
            throw new Exception("No \"Decal\" component attached to the decal game object");
        }

        //Check if we're hovering a collider
        Ray MouseRay = MainCamera.ScreenPointToRay(MousePosition);
        RaycastHit Hit;
        if (Physics.Raycast(MouseRay, out Hit, Mathf.Infinity, ~IgnoreLayers.value))
        {
            // Restarts the ray 100 units off the surface, pointing back into it, so the corner
            // rays below hit perpendicular to the surface rather than along the view direction.
            MouseRay.direction = -Hit.normal;
            MouseRay.origin = Hit.point + Hit.normal * 100;
        }
        else
        {
            return;
        }

        float Size = UnityEngine.Random.Range(Decal.MinSize, Decal.MaxSize);

        float RandomRot = 0;
        
        if (Decal.RotateRandom)
        {
            RandomRot = UnityEngine.Random.Range(0, 359);
        }

        //Compute the decal's corner rays
        
        Vector3 C = MainCamera.transform.up;
        // A is perpendicular to the ray and the camera's up vector, and C is perpendicular to
        // both, giving two in-plane axes for the square.
        Vector3 A = Vector3.Cross(MouseRay.direction, C);
        C = Vector3.Cross(MouseRay.direction, A);
        A = A.normalized;
        C = C.normalized;

        // Spins both axes about the ray, so the square turns in the surface plane.
        Quaternion RandomRotQuat = Quaternion.AngleAxis(RandomRot, MouseRay.direction);
        A = RandomRotQuat * A;
        C = RandomRotQuat * C;

        float HalfSize = Size / 2;

        Ray[] Rays = new Ray[4];
        Rays[0] = new Ray();
        // Corners 0 and 1 lie on the +C edge, 2 and 3 on the -C edge, with the odd indices on the
        // +A side; the UVs and triangle order below depend on this layout.
        Rays[0].origin = MouseRay.origin + C*HalfSize - A*HalfSize;
        Rays[0].direction = MouseRay.direction;
        Rays[1] = new Ray();
        Rays[1].origin = MouseRay.origin + C*HalfSize + A*HalfSize;
        Rays[1].direction = MouseRay.direction;
        Rays[2] = new Ray();
        Rays[2].origin = MouseRay.origin + -C*HalfSize + -A*HalfSize;
        Rays[2].direction = MouseRay.direction;
        Rays[3] = new Ray();
        Rays[3].origin = MouseRay.origin + -C*HalfSize + A*HalfSize;
        Rays[3].direction = MouseRay.direction;

        Vector3[] Verts = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            if (Physics.Raycast(Rays[i], out Hit, Mathf.Infinity, ~IgnoreLayers.value))
            {
                // Lifts each corner 0.1 units along the hit normal so the quad sits just above the
                // surface instead of inside it.
                Verts[i] = Hit.point + Hit.normal * 0.1f;
            }
            else
            {
                return;
            }
        }

        // Any corner landing on a step or curved surface rejects the whole decal.
        if (!AreCoplanar(Verts[0], Verts[1], Verts[2], Verts[3]))
        {
            return;
        }
        
        Vector2[] Uvs = new Vector2[4];
        // Mirrors the corner layout: corner 0 (+C, -A) maps to (1,1) and corner 3 (-C, +A) maps to
        // (0,0).
        Uvs[0] = new Vector2(1,1);
        Uvs[1] = new Vector2(0,1);
        Uvs[2] = new Vector2(1,0);
        Uvs[3] = new Vector2(0,0);

        Vector3 Normal = Vector3.Cross(Verts[0] - Verts[1], Verts[0] - Verts[2]);
        Vector3[] Normals = new Vector3[4];
        Normals[0] = Normal;
        Normals[1] = Normal;
        Normals[2] = Normal;
        Normals[3] = Normal;

        MeshFilter Filter = null;
        Mesh DecalMesh = null;
        Vector3[] NewVerts = null;
        Vector2[] NewUvs = null;
        Vector3[] NewNormals = null;
        int[] NewTris = null;
        int NewGlobalMeshIndex = 0;

        if (MeshDecals.ContainsKey(Decal))
        {
            Filter = MeshDecals[Decal];
            DecalMesh = Filter.sharedMesh;

            NewVerts = new Vector3[DecalMesh.vertices.Length + Verts.Length];
            Array.Copy(DecalMesh.vertices, NewVerts, DecalMesh.vertices.Length);
            Array.Copy(Verts, 0, NewVerts, DecalMesh.vertices.Length, Verts.Length);

            NewUvs = new Vector2[DecalMesh.uv.Length + Uvs.Length];
            Array.Copy(DecalMesh.uv, NewUvs, DecalMesh.uv.Length);
            Array.Copy(Uvs, 0, NewUvs, DecalMesh.uv.Length, Uvs.Length);
            
            NewNormals = new Vector3[DecalMesh.normals.Length + Normals.Length];
            Array.Copy(DecalMesh.normals, NewNormals, DecalMesh.normals.Length);
            Array.Copy(Normals, 0, NewNormals, DecalMesh.normals.Length, Normals.Length);
            
            int BaseIndex = DecalMesh.vertexCount;
            
            // Same two triangles as the first quad, offset by the current vertex count. With 8
            // vertices already present (two quads), this gives 8,9,10,9,11,10.
            int[] NewTriIndices = new int[6]{BaseIndex, BaseIndex+1, BaseIndex+2, BaseIndex+1, BaseIndex+3, BaseIndex+2};
            NewTris = new int[DecalMesh.triangles.Length + NewTriIndices.Length];
            Array.Copy(DecalMesh.triangles, NewTris, DecalMesh.triangles.Length);
            Array.Copy(NewTriIndices, 0, NewTris, DecalMesh.triangles.Length, NewTriIndices.Length);
            
            // Each decal adds exactly four vertices, so with 8 vertices the new quad is index 2.
            NewGlobalMeshIndex = DecalMesh.vertexCount / 4;
        }
        else
        {
            DecalMesh = new Mesh();
            DecalMesh.name = "Decal mesh";
            
            NewVerts = new Vector3[Verts.Length];
            Array.Copy(Verts, NewVerts, Verts.Length);
            
            NewUvs = new Vector2[Uvs.Length];
            Array.Copy(Uvs, NewUvs, Uvs.Length);
            
            NewNormals = new Vector3[Normals.Length];
            Array.Copy(Normals, NewNormals, Normals.Length);
            
            NewTris = new int[6]{0,1,2,1,3,2};
            
            // The first decal of this type creates its GameObject and renderer; registering it in
            // MeshDecals makes later decals append to the same mesh.
            GameObject DecalInstance = new GameObject("Decal instance (" + Decal.name + ")");
            Filter = (MeshFilter)DecalInstance.AddComponent(typeof(MeshFilter));
            Filter.sharedMesh = DecalMesh;
            
            MeshRenderer Renderer = (MeshRenderer)DecalInstance.AddComponent(typeof(MeshRenderer));
            Renderer.material = Decal.Material;
            
            MeshDecals.Add(Decal, Filter);
        }

        // Clearing first and setting vertices before triangles means the new indices are always
        // checked against the new vertex array.
        DecalMesh.Clear();
        DecalMesh.vertices = NewVerts;
        DecalMesh.uv = NewUvs;
        DecalMesh.normals = NewNormals;
        DecalMesh.triangles = NewTris;
        DecalMesh.RecalculateBounds();
        
        // The GameObject is the shared one, so destroying it removes every quad of this Decal.
        DecalInstance NewInstance = new DecalInstance(Filter.gameObject, Decal, Time.time, NewGlobalMeshIndex);
        ActiveDecals.Add(NewInstance);
    }

    /// <summary>
    /// Tests whether B lies in the plane through A, C and D by the cosine between B-A and that
    /// plane's normal. Points on a flat floor give 0 and pass, while a corner raised off the plane
    /// fails unless the angle is almost exactly 90 degrees. If A, C and D are collinear the normal
    /// is zero, the dot is zero and the method returns true.
    /// </summary>
    bool AreCoplanar(Vector3 A, Vector3 B, Vector3 C, Vector3 D)
    {
        Vector3 BA = B - A;
        Vector3 CA = C - A;
        Vector3 DA = D - A;
        Vector3 Normal = Vector3.Cross(CA, DA);
        float Dot = Vector3.Dot(BA.normalized, Normal.normalized);
        if (Mathf.Abs(Dot) < Vector3.kEpsilon)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    IEnumerator DestroyDecals()
    {
        while (true)
        {
            for (int i = 0; i < ActiveDecals.Count; i++)
            {
                // A DestroyAfter of 0 means the decal never expires. Because the loop runs once a
                // second, removal can come up to a second later than the set time.
                if (ActiveDecals[i].DecalComponent.DestroyAfter != 0 && Time.time > ActiveDecals[i].TimeInstantiated + ActiveDecals[i].DecalComponent.DestroyAfter)
                {
                    DestroyDecal(ActiveDecals[i]);
                    // DestroyDecal removes the entry from ActiveDecals, shifting the next one into
                    // slot i, so i is stepped back to check it.
                    i--;
                }
            }

            while (ActiveDecals.Count > MaxNumDecals)
            {
                // Removes from the front, which is the oldest decal.
                DestroyDecal(ActiveDecals[0]);
            }

            yield return new WaitForSeconds(1f);
        }
    }

    void DestroyDecal(DecalInstance Instance)
    {
        MeshFilter Filter = MeshDecals[Instance.DecalComponent];
        Mesh DecalMesh = Filter.sharedMesh;
        
        // With only this quad left, the mapping and GameObject are dropped, so the next decal of
        // this type builds a fresh mesh.
        if (DecalMesh.vertexCount <= 4)
        {
            MeshDecals.Remove(Instance.DecalComponent);
            Destroy(Instance.DecalGO);
        }
        else
        {
            // Example: 12 vertices and quad index 1 give FirstIndex 4, SecondIndex 8 and
            // NumRemaining 4, so vertices 4 to 7 are cut out.
            int FirstIndex = Instance.GlobalMeshIndex * 4;
            int SecondIndex = FirstIndex + 4;
            int NumRemaining = DecalMesh.vertices.Length - SecondIndex;
            Vector3[] NewVerts = new Vector3[DecalMesh.vertices.Length - 4];
            
            Array.Copy(DecalMesh.vertices, 0, NewVerts, 0, FirstIndex);
            Array.Copy(DecalMesh.vertices, SecondIndex, NewVerts, FirstIndex, NumRemaining);
            
            // UVs and normals were appended four per quad alongside the vertices, so sizing them
            // from the vertex count keeps all three arrays aligned.
            Vector2[] NewUvs = new Vector2[DecalMesh.vertices.Length - 4];
            
            Array.Copy(DecalMesh.uv, 0, NewUvs, 0, FirstIndex);
            Array.Copy(DecalMesh.uv, SecondIndex, NewUvs, FirstIndex, NumRemaining);
            
            Vector3[] NewNormals = new Vector3[DecalMesh.vertices.Length - 4];
            
            Array.Copy(DecalMesh.normals, 0, NewNormals, 0, FirstIndex);
            Array.Copy(DecalMesh.normals, SecondIndex, NewNormals, FirstIndex, NumRemaining);
        
            int NumTriIndicesPerDecal = 6;
            
            // Each quad owns six consecutive triangle indices. For quad 1 the entries 6 to 11 are
            // removed and the later entries move down to start at 6.
            int TriFirstIndex = Instance.GlobalMeshIndex * NumTriIndicesPerDecal;
            int TriSecondIndex = TriFirstIndex + NumTriIndicesPerDecal;
            int TriNumRemaining = DecalMesh.triangles.Length - TriSecondIndex;
            int[] NewTris = new int[DecalMesh.triangles.Length - NumTriIndicesPerDecal];
            
            Array.Copy(DecalMesh.triangles, 0, NewTris, 0, TriFirstIndex);
            Array.Copy(DecalMesh.triangles, TriSecondIndex, NewTris, TriFirstIndex, TriNumRemaining);
            
            // Triangles after the removed quad point at vertices that moved down four slots, so 8
            // to 11 become 4 to 7.
            for (int i = TriFirstIndex; i < NewTris.Length; i++)
            {
                NewTris[i] -= 4;
            }

            
            DecalMesh.Clear();
            DecalMesh.vertices = NewVerts;
            DecalMesh.uv = NewUvs;
            DecalMesh.normals = NewNormals;
            DecalMesh.triangles = NewTris;
            DecalMesh.RecalculateBounds();
        
            //Decrement the global mesh index of decals beyond this one so we don't mix them up
            for (int i = 0; i < ActiveDecals.Count; i++)
            {
                if (ActiveDecals[i].DecalComponent == Instance.DecalComponent)
                {
                    if (ActiveDecals[i].GlobalMeshIndex > Instance.GlobalMeshIndex)
                    {
                        ActiveDecals[i].GlobalMeshIndex--;
                    }
                }
            }
        }
        
        // Reference removal; the passed object must be the same instance stored in the list.
        ActiveDecals.Remove(Instance);
    }
}

/// <summary>
/// Links one placed decal to its shared mesh GameObject, its Decal settings, its creation time and
/// its quad position in that mesh. DestroyDecal lowers GlobalMeshIndex whenever an earlier quad of
/// the same Decal is removed.
/// </summary>
public class DecalInstance
{
    public GameObject DecalGO;
    public Decal DecalComponent;
    public float TimeInstantiated;
    public int GlobalMeshIndex;
    
    public DecalInstance(GameObject _DecalGO, Decal _DecalComponent, float _TimeInstantiated, int _GlobalMeshIndex)
    {
        DecalGO = _DecalGO;
        DecalComponent = _DecalComponent;
        TimeInstantiated = _TimeInstantiated;
        GlobalMeshIndex = _GlobalMeshIndex;
    }
}
