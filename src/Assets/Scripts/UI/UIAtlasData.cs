/*
 * Maps texture names to an atlas name and a rectangle through three parallel arrays that share one
 * index. Lookups lower-case the query, so names in textureNames must already be lower case to
 * match. An unknown name gives null or an empty Rect.
 */
using UnityEngine;
using System;

public class UIAtlasData : ScriptableObject
{
	public string[] textureNames = new string[0];
	public string[] atlases = new string[0];
	public Rect[] textureCoordinates = new Rect[0];
	
	public string GetAtlasName(string textureName)
	{
		string lcTextureName = textureName.ToLowerInvariant();
		int i = System.Array.FindIndex(textureNames, x => x == lcTextureName);
		if (i != -1)
		{
			return atlases[i];
		}
		else
		{
			return null;
		}
	}
	
	public Rect GetTexCoord(string textureName)
	{
		string lcTextureName = textureName.ToLowerInvariant();
		int i = System.Array.FindIndex(textureNames, x => x == lcTextureName);
		if (i != -1)
		{
			return textureCoordinates[i];
		}
		else
		{
			return new Rect();
		}
	}
}
