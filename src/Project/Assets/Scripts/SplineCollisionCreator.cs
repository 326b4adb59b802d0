/*
 * Builds a ring of tall box colliders around the closed, linear spline formed by Nodes, one box
 * per edge, each placed as a child object. CreateCollision first removes earlier generated
 * children. It then walks the nodes starting from the wrap-around edge (last node to first),
 * flattens each edge to y = 0, sizes a box to it and shifts the box sideways by half its width so
 * one face lies along the edge. invertSide picks which side. collisionMode makes each box either a
 * solid collider or a trigger carrying TeleportToSpawnPoint.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SplineCollisionCreator : Spline
{
    public bool invertSide = false;

    public CollisionCreatorMode collisionMode = CollisionCreatorMode.OutOfBoundsTriggers;

    private void Awake()
    {
        // Forces a closed loop with straight segments, which the box-per-edge layout assumes.
        this.Loop = true;
        this.Type = Spline.SplineType.Linear;
    }

    public void ClearCollision()
    {
        //RemoveOldColliders
        List<Transform> oldTr = new List<Transform>();
        foreach (Transform child in transform)
        {
            // Only children with this prefix are removed. Other children stay. DestroyImmediate
            // also works in edit mode.
            if (child.name.StartsWith("GeneratedCollision_"))
            {
                oldTr.Add(child);
            }
        }

        for (int i = 0; i < oldTr.Count; i++)
        {
            DestroyImmediate(oldTr[i].gameObject);
        }
    }

    public void CreateCollision()
    {
        ClearCollision();

        // Add new BoxColliders
        bool first = true;
        Vector3 prevConn = Vector3.zero;
        for (int i = 0; i < Nodes.Length; i++)
        {
            if (first == true)
            {
                // The first edge runs from the last node to node 0, closing the loop.
                prevConn = this.Nodes[(this.Nodes.Length - 1)];
                first = false;
            }

            prevConn.y = 0f;

            Vector3 curConn = this.Nodes[i];
            curConn.y = 0f;

            // Padding by 20 gives overlap at the corners. Nodes 30 apart give len 50; the box
            // centre sits 25 from prevConn, so the box runs from prevConn to 20 past curConn.
            float len = Vector3.Distance(prevConn, curConn) + 20.0f;

            Vector3 vec = (curConn - prevConn).normalized;

            Vector3 pos = prevConn + (vec * (len / 2.0f));

            Vector3 CollisionScale = Vector3.one;

            // A BoxCollider has unit size by default, so these scales become the box dimensions:
            // 100 wide, 10000 tall and len long.
            CollisionScale.x = 100.0f;
            CollisionScale.z = len;
            CollisionScale.y = 10000.0f;


            // D3 pads the index, so 7 becomes "007".
            GameObject newGO = new GameObject("GeneratedCollision_" + this.name + i.ToString("D3"));
            newGO.layer = LayerMask.NameToLayer("Boundary Collision");

            BoxCollider bc = newGO.AddComponent<BoxCollider>();

            newGO.transform.localScale = CollisionScale;
            newGO.transform.position = pos;
            newGO.transform.forward = vec;

            newGO.transform.parent = transform;

            switch (collisionMode)
            {
                case CollisionCreatorMode.SolidCollision:
                    {
                        bc.isTrigger = false;
                        break;
                    }
                case CollisionCreatorMode.OutOfBoundsTriggers:
                    {
                        bc.isTrigger = true;
                        newGO.AddComponent<TeleportToSpawnPoint>();
                        break;
                    }
            }

            // Moves the box along its own right axis by half its width. Its inner face then lies
            // on the edge line instead of straddling it.
            newGO.transform.position = pos + (newGO.transform.right * CollisionScale.x * (invertSide ? -1f : 1f) * 0.5f);

            // Stored unflattened. The flattening happens at the top of the next iteration.
            prevConn = this.Nodes[i];
        }
    }
}
