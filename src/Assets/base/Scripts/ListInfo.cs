using System;
using System.Collections.Generic;
using UnityEngine;

// The list settings of a UIElement: saved with the element (elemwidth..scrollbounds), filled in by MakeList and ScrollList at run time.
[Serializable]
public class ListInfo
{
	public enum ListStart
	{
		TopLeft,
		TopRight
	}

	public enum ListRowOffset
	{
		None,
		OffsetColumns,
		OffsetRows,
		StaggerColumns,
		StaggerRows
	}

	public int elemwidth;
	public int elemcount;
	public int listcount;
	public int maxscroll;
	public int scrollstep;
	public ListMode listmode;
	public float xspacing;
	public float yspacing;
	public ListStart listStart;
	public ListRowOffset rowOffset;
	public float rowOffsetAmount;
	public bool isHorizontal;
	public bool useClipping;
	public float[] scrollbounds = new float[4];

	[NonSerialized] public float listscroll;
	[NonSerialized] public float extrascroll;
	[NonSerialized] public int listscrollindex;
	[NonSerialized] public UIElement listbase;
	[NonSerialized] public UIElement[] listelems;
	[NonSerialized] public GameObject[] worldobjs;
	[NonSerialized] public Vector3 worldOffset;
	[NonSerialized] public Vector2 screenOffset;

	public ListInfo Clone () {
		ListInfo copy = (ListInfo)this.MemberwiseClone ();
		copy.scrollbounds = this.scrollbounds != null ? (float[])this.scrollbounds.Clone () : new float[4];
		if (this.listelems != null) {
			copy.listelems = (UIElement[])this.listelems.Clone ();
		}
		if (this.worldobjs != null) {
			copy.worldobjs = (GameObject[])this.worldobjs.Clone ();
		}
		return copy;
	}

	public void Remap (Dictionary<UIElement, UIElement> orig2new) {
		UIElement newElem;
		if (this.listbase != null && orig2new.TryGetValue (this.listbase, out newElem)) {
			this.listbase = newElem;
		}
		if (this.listelems != null) {
			for (int i = 0; i < this.listelems.Length; i++) {
				if (this.listelems [i] != null && orig2new.TryGetValue (this.listelems [i], out newElem)) {
					this.listelems [i] = newElem;
				}
			}
		}
	}

	// the scroll range UIElement.ScrollList multiplies its percent by
	public float ScrollRange () {
		if (this.listmode == ListMode.SmoothScroll) {
			return this.maxscroll + this.scrollstep - 0.01f;
		}
		return this.maxscroll + 0.99f;
	}

	// inverse of UIElement.ScrollList: listscroll + extrascroll == pct * ScrollRange ()
	public float ScrollAsPercent () {
		if (this.maxscroll == 0) {
			return 0;
		}
		return Mathf.Clamp01 ((this.listscroll + this.extrascroll) / this.ScrollRange ());
	}
}
