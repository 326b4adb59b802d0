using System;
using System.Runtime.CompilerServices;
using UnityEngine;

// Key of UISystem.spriteMaterials: sprites whose descriptions are equal share one material.
public struct SpriteMaterialDesc : IEquatable<SpriteMaterialDesc>
{
	public Texture2D mainTexture;
	public Texture2D overlayTexture;
	public bool usingMainCamera;
	public float distFieldAlphaMin;
	public float distFieldAlphaMax;
	public float distFieldOutlineMin;
	public float distFieldOutlineMax;
	public Color underlayColor;
	public Color overlayColor;
	public Vector2 textureScale;
	public Vector2 textureOffset;

	public SpriteMaterialDesc (Texture2D main) : this () {
		this.mainTexture = main;
	}

	public bool Equals (SpriteMaterialDesc other) {
		return ReferenceEquals (this.mainTexture, other.mainTexture) && ReferenceEquals (this.overlayTexture, other.overlayTexture)
			&& this.usingMainCamera == other.usingMainCamera
			&& this.distFieldAlphaMin == other.distFieldAlphaMin && this.distFieldAlphaMax == other.distFieldAlphaMax
			&& this.distFieldOutlineMin == other.distFieldOutlineMin && this.distFieldOutlineMax == other.distFieldOutlineMax
			&& SameColor (this.underlayColor, other.underlayColor) && SameColor (this.overlayColor, other.overlayColor)
			&& this.textureScale.x == other.textureScale.x && this.textureScale.y == other.textureScale.y
			&& this.textureOffset.x == other.textureOffset.x && this.textureOffset.y == other.textureOffset.y;
	}

	public override bool Equals (object obj) {
		return obj is SpriteMaterialDesc && this.Equals ((SpriteMaterialDesc)obj);
	}

	public override int GetHashCode () {
		int hash = RuntimeHelpers.GetHashCode (this.mainTexture);
		hash = hash * 31 + RuntimeHelpers.GetHashCode (this.overlayTexture);
		hash = hash * 31 + (this.usingMainCamera ? 1 : 0);
		hash = hash * 31 + this.distFieldAlphaMin.GetHashCode () + 3 * this.distFieldAlphaMax.GetHashCode ();
		hash = hash * 31 + this.distFieldOutlineMin.GetHashCode () + 3 * this.distFieldOutlineMax.GetHashCode ();
		hash = hash * 31 + this.underlayColor.r.GetHashCode () + 3 * this.underlayColor.a.GetHashCode ();
		hash = hash * 31 + this.overlayColor.r.GetHashCode () + 3 * this.overlayColor.a.GetHashCode ();
		return hash;
	}

	private static bool SameColor (Color a, Color b) {
		return a.r == b.r && a.g == b.g && a.b == b.b && a.a == b.a;
	}
}
