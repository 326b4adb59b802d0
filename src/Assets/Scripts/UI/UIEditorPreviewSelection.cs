using System.Collections.Generic;
using UnityEngine;

// Which element of the previewed UI is under the pointer: RenderSelectionUI notes every enabled element's place each frame,
// GetElementIDAtCoords answers from those notes (the front-most, i.e. smallest depth, wins). A pick is an element that the
// handler can show and animate within its parent, so the view's root is never picked.
public static class UIEditorPreviewSelection
{
	private struct Selectable
	{
		public int id;
		public float depth;
		public Rect rect;	// GUI space, y down from the top
	}

	private static List<Selectable> selectables = new List<Selectable> ();

	public static void Reset () {
		selectables.Clear ();
	}

	public static void RenderSelectionUI (UIElement root) {
		selectables.Clear ();
		AddEnabled (root, 0, 0);
	}

	// -1 when nothing is there
	public static int GetElementIDAtCoords (int screenX, int screenY) {
		Vector2 pos = UISystem.instance.ScreenToGUIPoint (new Vector2 (screenX, screenY));
		pos.y = UISystem.instance.guiHeight - pos.y;
		int id = -1;
		float depth = float.MaxValue;
		for (int i = 0; i < selectables.Count; i++) {
			if (selectables [i].depth < depth && selectables [i].rect.Contains (pos)) {
				id = selectables [i].id;
				depth = selectables [i].depth;
			}
		}
		return id;
	}

	private static void AddEnabled (UIElement elem, float parentX, float parentY) {
		if (elem == null || !elem.enabled) {
			return;
		}
		Selectable selectable;
		selectable.id = elem.id;
		selectable.depth = elem.depth;
		selectable.rect = new Rect (parentX + elem.x, parentY + elem.y, elem.w, elem.h);
		if (elem.parent != null) {	// not the view's root
			selectables.Add (selectable);
		}
		if (elem.children != null) {
			for (int i = 0; i < elem.children.Length; i++) {
				AddEnabled (elem.children [i], selectable.rect.x, selectable.rect.y);
			}
		}
	}
}
