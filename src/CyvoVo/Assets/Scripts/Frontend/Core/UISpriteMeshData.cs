using System;
using UnityEngine;

// A copy of one UISpriteMesh's geometry (UISpriteMesh.GetMeshDataCopy).
public class UISpriteMeshData
{
	public string name;
	public Texture2D[] textures;
	public Vector3[] vertices;
	public Vector2[] uvs;
	public Color[] colors;
	public int[] triangles;
	public int spriteNumVertices;
	public int spriteNumTriangles;
	public float depth;
	public DateTime lastUpdated;
	public Vector3 position;
	public Vector3 scale;
	public Quaternion rotation;
}
