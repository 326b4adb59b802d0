using UnityEngine;

// The part of UIElement that finds an element's textures and the track its scrolling follows.
public partial class UIElement
{
	// Finds texname: in the UI's (or the bitmap fonts') texture atlas, else the bundle, else Resources "<basename>/<texname>"
	// ("BitmapFonts/<texname>" for fonts). texcoords is a pixel rect measured from the top left, as in UIAtlasData.
	private void LoadTexture (string basename, string texname, AssetBundle fromBundle, bool useTextureAtlas, bool isFont, out Texture2D tex, out Rect texcoords) {
		tex = null;
		texcoords = new Rect ();
		if (string.IsNullOrEmpty (texname)) {
			return;
		}
		if (useTextureAtlas) {
			if (isFont) {
				tex = UISystem.instance.GetFontAtlas (texname, out texcoords);
			} else {
				tex = UISystem.instance.GetAtlas (basename, fromBundle, texname, out texcoords);
			}
			if (tex != null) {
				return;
			}
		}
		if (fromBundle != null) {
			tex = fromBundle.Load (texname, typeof(Texture2D)) as Texture2D;
		}
		if (tex == null) {
			if (isFont) {
				tex = BitmapFontManager.GetFontTexture (UIElement.bitmapFontsFolderName + "/" + texname);
			} else {
				string path = "/" + basename + "/" + texname;
				tex = Util.ResourcesLoad (path.Trim (new char[] {'/'}), typeof(Texture2D)) as Texture2D;
			}
		}
		if (tex == null && !UISystem.instance.simulateWeb) {
			string path;
			if (isFont) {
				path = "Assets/base/UI/" + UIElement.bitmapFontsFolderName + "/" + texname + UIElement.fontImgFileExtension;
			} else {
				path = "Assets/base/UI/" + basename + "/" + texname + UIElement.imgFileExtension;
			}
			tex = Resources.LoadAssetAtPath (path.Trim (new char[] {'/'}), typeof(Texture2D)) as Texture2D;
		}
		if (tex != null) {
			texcoords = new Rect (0, 0, tex.width, tex.height);
		} else {
			texcoords = new Rect ();
		}
	}

	// Where the element sits at scroll 0 and at scroll 1, in SetPosition's coordinates (parent-relative, y down).
	// A list moves its rows one spacing per scroll step the way UpdateScroll shifts them, so a drag follows the finger;
	// a slider thumb goes from positions[0] to positions[1], or else across its parent's longer free side.
	internal void GetScrollPositions (out Vector2 posMin, out Vector2 posMax) {
		if (this.listInfo != null && this.listInfo.elemwidth != 0) {
			ListInfo list = this.listInfo;
			bool alongX = list.isHorizontal || list.elemcount == list.elemwidth;
			float dist = list.ScrollRange () / Mathf.Max (list.scrollstep, 1) * (alongX ? list.xspacing : list.yspacing);
			Vector2 dir = new Vector2 (0, -1);
			if (list.isHorizontal && list.listStart == ListInfo.ListStart.TopRight) {
				dir = new Vector2 (1, 0);
			} else if (alongX) {
				dir = new Vector2 (-1, 0);
			}
			posMin = new Vector2 (this.x, this.y);
			posMax = posMin + dir * Mathf.Max (Mathf.Abs (dist), 1f);
			return;
		}
		if (this.positions != null && this.positions.Length >= 2) {
			posMin = this.TransformToWorld (this.positions [0] [0], this.positions [0] [1]);
			posMax = this.TransformToWorld (this.positions [1] [0], this.positions [1] [1]);
		} else {
			float freeX = 0;
			float freeY = 0;
			if (this.parent != null) {
				freeX = this.parent.rect.width - this.rect.width;
				freeY = this.parent.rect.height - this.rect.height;
			}
			if (freeX >= freeY) {
				posMin = new Vector2 (0, this.originalCoords.y);
				posMax = new Vector2 (freeX, this.originalCoords.y);
			} else {
				posMin = new Vector2 (this.originalCoords.x, 0);
				posMax = new Vector2 (this.originalCoords.x, freeY);
			}
		}
		if (posMin == posMax) {
			posMax.x += 1f;
		}
	}
}
