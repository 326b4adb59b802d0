/*
 * Packs textures into one rectangle as a binary tree in which each leaf holds at most one texture.
 * Inserting into a free leaf that is larger than the texture splits it into a slot the texture's
 * size and a remainder, with a padding gap between them. Insert returns the node that stores the
 * texture, or null when nothing fits. A caller builds a root with the full atlas rectangle and
 * calls the public Insert once for each texture.
 */
using UnityEngine;

public class PackedTextureNode {
	public const int defaultPadding = 3;

	public Rect rect;
	public PackedTextureNode[] children;
	public Texture texture;

	Rect rectWithPadding;
	int paddedWidth;
	int paddedHeight;

	PackedTextureNode() {}

	public PackedTextureNode(Rect rect) {
		this.rect = rect;
		this.rectWithPadding = rect;
	}

	public PackedTextureNode Insert( Texture texture ) {
		float aspect = rect.width / rect.height;
		return Insert( texture, aspect );
	}
	PackedTextureNode Insert( Texture texture, float aspect ) {
		if(children != null) {
			var node = children[0].Insert( texture );
			if(node != null)
				return node;
			return children[1].Insert( texture );
		} else {
			if(this.texture != null)
				return null;
			if(texture.width > rect.width || texture.height > rect.height)
				return null;
			if(texture.width == rect.width && texture.height == rect.height) {
				this.texture = texture;
				return this;
			}
			
			children = new PackedTextureNode[2];
			children[0] = new PackedTextureNode();
			children[1] = new PackedTextureNode();
			var w = rect.width - texture.width;
			// Before the comparison, the leftover height is scaled by this node's width-to-height
			// ratio. For example, a 100x50 node with a 60x30 texture gives w = 40 and h = 20 * 2 =
			// 40, so the else branch cuts a full-width strip 30 high.
			var h = (rect.height - texture.height) * aspect;
			if(w > h) {
				children[0].rectWithPadding = new Rect( rectWithPadding.xMin, rectWithPadding.yMin, texture.width + defaultPadding, rectWithPadding.height );
				children[0].rect = new Rect( rectWithPadding.xMin, rectWithPadding.yMin, texture.width, rect.height );
				children[1].rectWithPadding = new Rect( rectWithPadding.xMin + texture.width + defaultPadding, rectWithPadding.yMin, rectWithPadding.width - texture.width - defaultPadding, rectWithPadding.height );
				children[1].rect = children[1].rectWithPadding;
			} else { 
				children[0].rectWithPadding = new Rect( rectWithPadding.xMin, rectWithPadding.yMin, rectWithPadding.width, texture.height + defaultPadding );
				children[0].rect = new Rect( rectWithPadding.xMin, rectWithPadding.yMin, rect.width, texture.height );
				children[1].rectWithPadding = new Rect( rectWithPadding.xMin, rectWithPadding.yMin + texture.height + defaultPadding, rectWithPadding.width, rectWithPadding.height - texture.height - defaultPadding );
				children[1].rect = children[1].rectWithPadding;
			}
			// The first child's rect now matches the texture along the cut, so this call either
			// stores the texture there or splits once more along the other axis.
			return children[0].Insert( texture );
		}
	}
	
}
