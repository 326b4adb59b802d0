/*
 * Holds a node's color; SetNodeColor sets dirty only on change, which SplineManager consumes.
 */
using UnityEngine;

public class SplineNode : MonoBehaviour {
	

	public Color mColor = Color.red;

	public bool dirty = true;
	
	internal void SetNodeColor(Color color){
		if (color != mColor) {
				dirty = true;
				mColor = color;
		}
	}
		
}
