using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Lays a string out into one textured quad per character, using a static line and character pool
/// that every BitmapText shares. Wrapping, anchoring, alignment, scrolling, scaling and clipping
/// are all applied to the vertex arrays in place.
/// </summary>
public class BitmapText
{
	/// <summary>
	/// Only the alpha of this colour reaches every vertex. Its RGB is used only when no styles
	/// exist, through GetStyle's fallback style.
	/// </summary>
	public Color color = Color.white;
	public BitmapFontDesc font;
	public TextAnchor anchor;
	public TextAlignment align;
	/// <summary>
	/// GetStyle picks the first style whose [from, to) range covers a character index. An index
	/// outside every range gets the last style.
	/// </summary>
	public TextStyle[] styles;
	/// <summary>
	/// Width and height are multiplied by fontScale before wrapping. A width of 0 turns off the
	/// wrap limit, and a height of 0 turns off line trimming.
	/// </summary>
	public float width;
	public float height;

	/// <summary>
	/// The final pass scales vertices about the (x, y) origin given to UpdateMeshBuffers.
	/// </summary>
	public float scaleX = 1.0f;
	public float scaleY = 1.0f;

	/// <summary>
	/// While scrolling, GetScaledLines lays text out with no width or height limit. Lines wider
	/// than width are then shifted left.
	/// </summary>
	public bool scrollHorizontal;
	public int numPrefixChars;
	/// <summary>
	/// When line.IsCharOnLine accepts this value, the scroll amount is adjusted so that this
	/// character's edge sits exactly on a clip limit.
	/// </summary>
	public int textScrollStartIndex = -1;
	public bool scrollStartsFromRight;

	/// <summary>
	/// The clip box is disabled along an axis when its two limits are equal, for example top ==
	/// bottom.
	/// </summary>
	public bool clip;
	public float worldClipLimitTop;
	public float worldClipLimitBottom;
	public float worldClipLimitLeft;
	public float worldClipLimitRight;
	public bool wrapThenScale; // by default the text is scaled down if too big, then wrapped - this forces it to wrap at the original text size
	public float actualWidth;
	public float actualHeight;
	public float firstLineHeight;
	/// <summary>
	/// Layout runs in units multiplied by fontScale, and vertices are divided by it at the end. For
	/// example, fontSize 48 gives 192 / 48 = 4, so a width of 100 wraps at 400 layout units.
	/// </summary>
	public float fontScale = 1.0f; // font.fontSize sets this

	/// <summary>
	/// Each character owns vertex slots [4*k, 4*k+3], where k is its index in the text, in the
	/// order top-left, bottom-left, bottom-right, top-right. Triangles hold one index array per
	/// font page.
	/// </summary>
	public Vector3[] vertices;
	public Vector2[] UVs;
	public Color[] colors;
	public int[][] triangles;

	#region Optimal buffer setup
	/// <summary>
	/// The pool is static, so each layout call overwrites the lines of the previous one.
	/// InitBuffers must run before any layout method indexes it.
	/// </summary>
	private static LineDesc[] linePool = null;
	/// <summary>
	/// This is the next free slot in linePool. GetLines resets it to 0 when it finishes.
	/// </summary>
	private static int currentLineIndex;

	/*
	 * Initializes buffers for later use and allocates space so that they don't constantly need to be allocated and freed
	 */
	public static void InitBuffers( int maxNumChars, int maxNumLines )
	{
		// Reallocates only when a size differs from the current pools. Repeated calls with the
		// same sizes keep the existing buffers.
		if ( linePool == null || maxNumLines != linePool.Length || maxNumChars != LineDesc.GetCharPoolSize() )
		{
			// The character pools are created before the lines. Each LineDesc then takes its
			// firstCharPoolIndex from the pool's current fill count.
			LineDesc.InitBuffers( maxNumChars );

			linePool = new LineDesc[maxNumLines];

			for ( int i = 0; i < linePool.Length; i++ )
			{
				linePool[i] = new LineDesc( 0.0f );
			}
		}
	}
	#endregion

	#region Constructors
	public BitmapText()
	{
	}

	public BitmapText( BitmapFontDesc font, string text, Color color, TextAnchor anchor, TextAlignment align, float width, float height, float fontSize )
	{
		this.font = font;
		this.color = color;
		this.anchor = anchor;
		this.align = align;
		this.width = width;
		this.height = height;
		// Font size 96 gives a fontScale of 2, so layout runs at twice the box size and vertices
		// are halved at the end.
		this.fontScale = 192.0f / fontSize;
		UpdateMeshBuffers( text, 0, 0 );
	}
	#endregion

	#region Mesh buffer generation methods
	/*
	 * Generates vertices, UVs and triangles for the input string
	 */
	public void UpdateMeshBuffers( string text, float x, float y )
	{
		// Exactly four vertices, UVs and colours are allocated per character. Triangle arrays get
		// 3 ints per triangle counted by GetNumTrianglesPerSubmesh.
		vertices = new Vector3[text.Length * 4];
		UVs = new Vector2[text.Length * 4];
		colors = new Color[text.Length * 4];

		int[] numTriangles = GetNumTrianglesPerSubmesh( text );
		triangles = new int[numTriangles.Length][];

		for ( int i = 0; i < numTriangles.Length; i++ )
		{
			triangles[i] = new int[numTriangles[i] * 3];
		}

		UpdateMeshBuffers( text, x, y, vertices, UVs, colors, triangles );
	}

	/*
	 * Generates vertices, UVs and triangles for the input string using memory that has already been allocated via GetNumTrianglesPerSubmesh() and InitBuffers()
	 */
	public void UpdateMeshBuffers( string text, float x, float y,
								   Vector3[] vertexBuffer, Vector2[] uvBuffer, Color[] colorBuffer, int[][] triangleBuffer )
	{
		// The caller's arrays are adopted as this instance's buffers. They need at least
		// text.Length * 4 entries and one triangle array per font page with 6 ints per character
		// on that page.
		vertices = vertexBuffer;
		UVs = uvBuffer;
		colors = colorBuffer;
		triangles = triangleBuffer;
		firstLineHeight = 0.0f;

		float lineScale;
		// lineScale can grow above 1 when the wrapped lines are too tall. Every vertex is divided
		// by it near the end of this method.
		int numLines = GetScaledLines( text, width * fontScale, height * fontScale, out lineScale );

		if ( numLines == 0 )
		{
			LineDesc.ClearMemoryPool();
			return;
		}

		float d_oldWidth = linePool[0].GetLineWidth( numPrefixChars );

		// Triangle indices are cleared so that any unused slots form degenerate triangles on
		// vertex 0.
		for ( int i = 0; i < triangles.Length; i++ )
		{
			for ( int j = 0; j < triangles[i].Length; j++ )
			{
				triangles[i][j] = 0;
			}
		}

		// Characters not placed on any line keep all four corners equal. Their quads therefore
		// have no area after the later shifts.
		for ( int i = 0, n = text.Length * 4; i < n; i++ )
		{
			vertices[i] = Vector3.zero;
		}

		float maxHeight = 0;
		// Font pages are numbered as submeshes in the order they are first met in this pass. Each
		// submesh's write position is counted separately in submeshIndices.
		Dictionary<int, int> pageToSubmesh = new Dictionary<int, int>();
		List<int> submeshIndices = new List<int>();
		int currentSubmesh = 0;

		for ( int l = 0; l < numLines; l++ )
		{
			// Optimized rect generation
			linePool[l].GenerateScreenCoordinates();

			int numChars = linePool[l].GetNumCharacters();

			for ( int c = 0; c < numChars; c++ )
			{
				// GetCharId returns the character's index in the text. Its quad therefore lands in
				// vertex slots tied to string position, not layout order.
				int middleIndex = linePool[l].GetCharId( c );

				int i = middleIndex * 4;

				TextStyle style = GetStyle( middleIndex );

				char character = style.allCaps ? Char.ToUpper( text[middleIndex] ) : text[middleIndex];
				BitmapCharInfo charInfo = font.GetCharInfo( character );

				// calc uv coords
				Rect UVRegion = new Rect();
				int page = 0;

				// A character with no glyph info gets an empty UV rectangle and page 0.
				if ( charInfo != null )
				{
					UVRegion = charInfo.UVRegion;
					page = charInfo.Page;
				}

				if ( !pageToSubmesh.TryGetValue( page, out int submeshIndex ) )
				{
					pageToSubmesh.Add( page, currentSubmesh );
					submeshIndices.Add( 0 );
					submeshIndex = currentSubmesh;
					currentSubmesh++;
				}

				// t counts the quads already written to this submesh, at six indices each. The two
				// triangles are (top-left, bottom-right, bottom-left) and (top-right,
				// bottom-right, top-left).
				int t = submeshIndices[submeshIndex];
				int o = t * 6;
				submeshIndices[submeshIndex] = t + 1;

				triangles[submeshIndex][o+0] = i;
				triangles[submeshIndex][o+1] = i + 2;
				triangles[submeshIndex][o+2] = i + 1;
				triangles[submeshIndex][o+3] = i + 3;
				triangles[submeshIndex][o+4] = i + 2;
				triangles[submeshIndex][o+5] = i;

				Rect pos = linePool[l].GetScreenCoord( c );

				Vector3 topLeft = new Vector3( pos.xMin + x, pos.yMax + y, 0 );
				Vector3 topRight = new Vector3( pos.xMax + x, pos.yMax + y, 0 );
				Vector3 botLeft = new Vector3( pos.xMin + x, pos.yMin + y, 0 );
				Vector3 botRight = new Vector3( pos.xMax + x, pos.yMin + y, 0 );

				vertices[i] = topLeft;
				vertices[i + 1] = botLeft;
				vertices[i + 2] = botRight;
				vertices[i + 3] = topRight;

				// V is flipped as 1 - y, so a glyph region's top row (yMin) maps to the higher V
				// coordinate.
				UVs[i] = new Vector2( UVRegion.xMin, 1.0f - UVRegion.yMin );
				UVs[i + 1] = new Vector2( UVRegion.xMin, 1.0f - UVRegion.yMax );
				UVs[i + 2] = new Vector2( UVRegion.xMax, 1.0f - UVRegion.yMax );
				UVs[i + 3] = new Vector2( UVRegion.xMax, 1.0f - UVRegion.yMin );

				// Style colours are stored on a 0-255 scale and converted to 0-1 here. Alpha
				// always comes from this.color.
				Color col = new Color( style.color[0] / 255.0f, style.color[1] / 255.0f, style.color[2] / 255.0f, color.a );

				colors[i] = col;
				colors[i + 1] = col;
				colors[i + 2] = col;
				colors[i + 3] = col;

				maxHeight = Mathf.Max( linePool[l].MaxHeight, maxHeight );
			}
		}

		actualHeight = linePool[numLines-1].lineYStart;

		// With a fixed width, anchoring and alignment measure against the box. With width 0 they
		// use the widest line, measured without its trailing space.
		actualWidth = width;

		if ( actualWidth == 0.0f )
		{
			for ( int l = 0; l < numLines; l++ )
			{
				float lineWidth = linePool[l].GetLineWidth();

				if ( lineWidth > actualWidth )
				{
					actualWidth = lineWidth;
				}
			}
		}

		float xAdjust = 0;

		// Only the horizontal part of the anchor is applied here. For actualWidth 301, a centre
		// anchor gives 150.5, which Mathf.Round turns into 150 (halves round to even).
		if ( anchor == TextAnchor.LowerCenter || anchor == TextAnchor.MiddleCenter || anchor == TextAnchor.UpperCenter )
		{
			xAdjust = actualWidth / 2;
		}

		if ( anchor == TextAnchor.LowerRight || anchor == TextAnchor.MiddleRight || anchor == TextAnchor.UpperRight )
		{
			xAdjust = actualWidth;
		}

		xAdjust = Mathf.Round( xAdjust );

		int n2 = text.Length * 4;

		for ( int i = 0; i < n2; i++ )
		{
			vertices[i].x -= xAdjust;
		}

		// Each line shifts by the box's unused width, halved for centring. For actualWidth 200 and
		// a line of 150, Right adds 50 and Center adds 25.
		if ( align == TextAlignment.Center || align == TextAlignment.Right )
		{
			for ( int l = 0; l < numLines; l++ )
			{
				float xOffset = actualWidth - linePool[l].GetLineWidth();

				if ( align == TextAlignment.Center )
				{
					xOffset = Mathf.Round( xOffset / 2 );
				}

				int numChars = linePool[l].GetNumCharacters();

				for ( int c = 0; c < numChars; c++ )
				{
					int id = linePool[l].GetCharId( c );

					vertices[id*4+0].x += xOffset;
					vertices[id*4+1].x += xOffset;
					vertices[id*4+2].x += xOffset;
					vertices[id*4+3].x += xOffset;
				}
			}
		}

		// p counts characters across all lines, so only the first numPrefixChars characters of the
		// text stay in place. Each wider line moves left by its excess over width.
		if ( scrollHorizontal && width != 0.0f )
		{
			int p = 0;

			for ( int l = 0; l < numLines; l++ )
			{
				float textWidth = linePool[l].GetLineWidth();

				if ( textWidth > width )
				{
					float scrollAmount = textWidth - width;

					if ( linePool[l].IsCharOnLine( textScrollStartIndex ) )
					{
						if ( !scrollStartsFromRight )
						{
							// The scroll is reduced if it would push the start character past the
							// left limit plus the prefix width. Example: x 50, scroll 80, prefix
							// 10, limit 0 gives diff -30, so the scroll becomes 40 and the
							// character lands at 10.
							float diff = ( ( vertices[textScrollStartIndex * 4] ).x - scrollAmount );

							if ( diff < d_oldWidth + worldClipLimitLeft )
							{
								scrollAmount += diff - ( d_oldWidth + worldClipLimitLeft );
							}
						}
						else
						{
							// Scrolling from the right sets the scroll so the start character's
							// right edge sits on the right limit, but only when that edge lies
							// beyond the limit.
							float diff = ( ( vertices[textScrollStartIndex * 4 + 3] ).x );

							if ( diff > worldClipLimitRight )
							{
								scrollAmount = diff - worldClipLimitRight;
							}
						}
					}

					int numChars = linePool[l].GetNumCharacters();

					for ( int c = 0; c < numChars; c++ )
					{
						if ( p < numPrefixChars )
						{
							p++;
							continue;
						}
						else
						{
							int id = linePool[l].GetCharId( c );

							vertices[id*4+0].x -= scrollAmount;
							vertices[id*4+1].x -= scrollAmount;
							vertices[id*4+2].x -= scrollAmount;
							vertices[id*4+3].x -= scrollAmount;
							p++;
						}
					}
				}
			}
		}

		// Scale back down if we had to scale up to get the wrapped text to fit it's bound
		float lineScalerSpace = 1.0f / lineScale;
		float scalerSpace = 1.0f / fontScale;

		for ( int i = 0; i < n2; i++ )
		{
			vertices[i].x = ( ( vertices[i].x * scalerSpace - x ) * scaleX * lineScalerSpace ) + x;
			vertices[i].y = ( ( vertices[i].y * scalerSpace - y ) * scaleY * lineScalerSpace ) + y;
		}

		// Clipping runs after the final scaling, so the clip limits are in the same units as the
		// output vertices.
		if ( clip )
		{
			ClipText( 0, n2, d_oldWidth, 0, 0, 0 );
		}

		actualHeight = 0;

		if ( numLines > 0 )
		{
			// lineYStart is negative going down. Height is the last line's offset plus its
			// leading, or its tallest glyph when the leading is 0. Example: -120 and a MaxHeight
			// of 40 give 160, and fontScale 4 turns that into 40.
			actualHeight = - linePool[numLines - 1].lineYStart;

			// Add leading from last line
			if ( linePool[numLines - 1].leading != 0.0f )
			{
				actualHeight += linePool[numLines - 1].leading;
			}
			else
			{
				actualHeight += linePool[numLines - 1].MaxHeight;
			}
		}

		actualHeight *= lineScalerSpace;
		actualHeight *= scalerSpace;

		// Only the character pool's fill counter is reset. linePool keeps this layout's data until
		// the next layout overwrites it.
		LineDesc.ClearMemoryPool();
	}

	/*
	 * Returns how many triangles are to be added per submesh
	 */
	public int[] GetNumTrianglesPerSubmesh( string text )
	{
		// Breakdown by page
		List<int> numPageTriangles = new List<int>();
		List<int> pageList = new List<int>();
		int numPages = 0;

		for ( int i = 0; i < text.Length; i++ )
		{
			BitmapCharInfo charInfo = font.GetCharInfo( text[i] );

			int page = 0;
			if ( charInfo != null )
			{
				page = charInfo.Page;
			}
			int index = pageList.IndexOf( page );

			if ( index == -1 )
			{
				pageList.Add( page );
				numPageTriangles.Add( 0 );
				index = numPageTriangles.Count - 1;
				numPages++;
			}

			int item = numPageTriangles[index];
			numPageTriangles[index] = item + 2;
		}

		if ( numPages > 0 )
		{
			return numPageTriangles.ToArray();
		}

		return new int[1];
	}
	#endregion

	#region Optional Utility functions
	/// <summary>
	/// Runs the layout again and reads quad positions from a vertex buffer already filled by
	/// UpdateMeshBuffers for the same text. It returns one rectangle per line the range [charStart,
	/// charEnd) touches, or null for an empty range.
	/// </summary>
	public Rect[] GetSelectionRectangles( string text, int charStart, int charEnd, Vector3[] vertexBuffer, int vertOffset )
	{
		if ( charStart == charEnd )
		{
			return null;
		}

		if ( charStart > charEnd )
		{
			int t = charEnd;
			charEnd = charStart;
			charStart = t;
		}

		if ( charStart < 0 )
		{
			charStart = 0;
		}

		// The exclusive end becomes the inclusive index of the last selected character.
		charEnd--;

		float scale;
		int numLines = GetScaledLines( text, width * fontScale, height * fontScale, out scale );

		float literalWidthOfPrefix = linePool[0].GetLineWidth( numPrefixChars );

		if ( numLines == 0 )
		{
			LineDesc.ClearMemoryPool();
			return null;
		}

		List<Rect> rects = new List<Rect>();

		bool foundStart = false;

		for ( int l = 0; l < numLines; l++ )
		{
			int startc;

			if ( !foundStart )
			{
				// The first line that contains the start character begins the selection. Every
				// later line is selected from its first character.
				startc = linePool[l].GetCharacterIndex( charStart );

				if ( startc != -1 )
				{
					foundStart = true;
				}
			}
			else
			{
				startc = 0;
			}

			bool doBreak = false;
			int endc = linePool[l].GetCharacterIndex( charEnd );

			// When the end character is not on this line, the selection runs to the line's last
			// character and continues. When it is found, this line is the last one.
			if ( endc == -1 )
			{
				endc = linePool[l].GetNumCharacters() - 1;
			}
			else
			{
				doBreak = true;
			}

			if ( startc != -1 )
			{
				// Line-local positions become pool indices. Those indices, times 4 plus
				// vertOffset, address the quads in vertexBuffer.
				startc = linePool[l].GetGlobalIndex( startc );
				endc = linePool[l].GetGlobalIndex( endc );

				Rect rect = new Rect();

				int leftVert = vertOffset + startc * 4;
				int rightVert = vertOffset + endc * 4;

				float height = float.MaxValue;
				float top = float.MinValue;

				int numRects = endc - startc;

				for ( int r = 0; r <= numRects; r++ )
				{
					if ( vertexBuffer[leftVert + r * 4].y > top )
					{
						top = vertexBuffer[leftVert + r * 4].y;
					}

					if ( vertexBuffer[leftVert + r * 4 + 2].y < height )
					{
						height = vertexBuffer[leftVert + r * 4 + 2].y;
					}
				}

				// The rectangle's top comes from the line's layout offset and its height from the
				// font's cap-to-baseline height. It spans from the first quad's left edge to the
				// last quad's bottom-right x.
				rect.yMin = linePool[l].lineYStart;
				rect.height = font.capToBaselineHeight;
				rect.xMin = vertexBuffer[leftVert].x;
				rect.width = ( vertexBuffer[rightVert + 2].x - rect.xMin );

				rects.Add( rect );

				if ( doBreak )
				{
					break;
				}
			}
		}

		LineDesc.ClearMemoryPool();

		// When horizontal clipping is active, each rectangle is clamped to the clip box, with the
		// left side inset by the prefix width.
		if ( worldClipLimitLeft != worldClipLimitRight )
		{
			for ( int i = 0; i < rects.Count; i++ )
			{
				float x = Mathf.Max( rects[i].xMin, worldClipLimitLeft + literalWidthOfPrefix );
				float max = Mathf.Min( rects[i].xMax, worldClipLimitRight );

				rects[i] = new Rect( x, rects[i].yMin, max - x, rects[i].height );
			}
		}

		return rects.ToArray();
	}

	/*
	 * Clips text such that the rect definied by worldClipLimitTop, worldClipLimitBottom, worldClipLimitLeft and worldClipLimitRight (with optional left, top, right and bottom offsets)
	 * Clipping is performed perfectly - UVs and vertices are modified such that no extra data is rendered
	 */
	public void ClipText( Vector3[] vertices, int vertOffset, int numVertices, float leftOffset, float topOffset, float rightOffset, float bottomOffset )
	{
		Vector3[] t = this.vertices;
		this.vertices = vertices;
		ClipText( vertOffset, numVertices, leftOffset, topOffset, rightOffset, bottomOffset );
		this.vertices = t;
	}

	/// <summary>
	/// Walks the quads starting at vertOffset and skips the first numPrefixChars. Each quad's edges
	/// are clamped to the clip box, vertically and then horizontally, and its UVs shrink in the
	/// same proportion so the visible part of the glyph does not stretch.
	/// </summary>
	private void ClipText( int vertOffset, int numVertices, float leftOffset, float topOffset, float rightOffset, float bottomOffset )
	{
		int numQuads = numVertices / 4;

		for ( int q = 0; q < numQuads; q++ )
		{
			if ( q < numPrefixChars )
			{
				continue;
			}

			int i = vertOffset + q * 4;

			Vector3 tl = vertices[i];
			Vector3 bl = vertices[i + 1];
			Vector3 br = vertices[i + 2];
			Vector3 tr = vertices[i + 3];

			Vector2 uvtl = UVs[i];
			Vector2 uvbl = UVs[i + 1];
			Vector2 uvbr = UVs[i + 2];
			Vector2 uvtr = UVs[i + 3];

			if ( worldClipLimitBottom != worldClipLimitTop )
			{
				// Each bottom edge is raised to the limit but never above its own top edge, and
				// each top edge is lowered but never below the clipped bottom. Fully clipped quads
				// collapse to zero height.
				float limBottom = Mathf.Max( bl.y, Mathf.Min( worldClipLimitBottom + bottomOffset, tl.y ) );
				float limBottomR = Mathf.Max( br.y, Mathf.Min( worldClipLimitBottom + bottomOffset, tr.y ) );
				float limTop = Mathf.Min( tl.y, Mathf.Max( worldClipLimitTop + topOffset, limBottom ) );
				float limTopR = Mathf.Min( tr.y, Mathf.Max( worldClipLimitTop + topOffset, limBottomR ) );

				float height = ( 1.0f / ( tl.y - bl.y ) );
				float heightR = ( 1.0f / ( tr.y - br.y ) );
				float tTop = ( ( limTop - bl.y ) * height );
				float tBottom = ( ( tl.y - limBottom ) * height );
				float tTopR = ( ( limTopR - br.y ) * heightR );
				float tBottomR = ( ( tr.y - limBottomR ) * heightR );

				tl.y = limTop;
				bl.y = limBottom;
				br.y = limBottomR;
				tr.y = limTopR;

				// Example: a quad spanning y 0-10 with V 0.2-0.6 and a bottom limit of 4 gives
				// tBottom 0.6. The new bottom V is 0.6 - 0.4 * 0.6 = 0.36, which is 40% of the way
				// up.
				uvtl.y = uvbl.y + ( uvtl.y - uvbl.y ) * tTop;
				uvbl.y = uvtl.y - ( uvtl.y - uvbl.y ) * tBottom;
				uvtr.y = uvbr.y + ( uvtr.y - uvbr.y ) * tTopR;
				uvbr.y = uvtr.y - ( uvtr.y - uvbr.y ) * tBottomR;
			}

			if ( worldClipLimitLeft != worldClipLimitRight )
			{
				// Bottom corners are clamped using the bottom edge and top corners using the top
				// edge. Each edge's UVs are then rescaled by its own width.
				float limLeft = Mathf.Max( bl.x, Mathf.Min( worldClipLimitLeft + leftOffset, br.x ) );
				float limLeftR = Mathf.Max( tl.x, Mathf.Min( worldClipLimitLeft + leftOffset, tr.x ) );
				float limRight = Mathf.Min( br.x, Mathf.Max( worldClipLimitRight + rightOffset, limLeft ) );
				float limRightR = Mathf.Min( tr.x, Mathf.Max( worldClipLimitRight + rightOffset, limLeftR ) );

				float width = ( 1.0f / ( tr.x - tl.x ) );
				float widthR = ( 1.0f / ( br.x - bl.x ) );
				float tLeft = ( ( tr.x - limLeftR ) * width );
				float tRight = ( ( limRightR - tl.x ) * width );
				float tLeftR = ( ( br.x - limLeft ) * widthR );
				float tRightR = ( ( limRight - bl.x ) * widthR );

				tl.x = limLeftR;
				bl.x = limLeft;
				br.x = limRight;
				tr.x = limRightR;

				uvtr.x = uvtl.x + ( uvtr.x - uvtl.x ) * tRight;
				uvtl.x = uvtr.x - ( uvtr.x - uvtl.x ) * tLeft;
				uvbr.x = uvbl.x + ( uvbr.x - uvbl.x ) * tRightR;
				uvbl.x = uvbr.x - ( uvbr.x - uvbl.x ) * tLeftR;
			}

			vertices[i] = tl;
			vertices[i + 1] = bl;
			vertices[i + 2] = br;
			vertices[i + 3] = tr;

			UVs[i] = uvtl;
			UVs[i + 1] = uvbl;
			UVs[i + 2] = uvbr;
			UVs[i + 3] = uvtr;
		}
	}

	/*
	 * These lines would still fit within the width and height specified, but to fit within the screen they've been scaled down
	 * So we try and scale back up while still ensuring that the height remains within the specified bounds
	 */
	private int GetScaledLines( string text, float width, float height, out float lineScale )
	{
		lineScale = 1.0f;

		int numLines;

		// Using numeric iterations to solve the problem of finding the max scale at which this font still fits
		while ( true )
		{
			float w = 0, h = 0;

			if ( !scrollHorizontal )
			{
				w = width * lineScale;
				h = height * lineScale;
			}

			numLines = GetLines( text, w, h, wrapThenScale );

			if ( h != 0.0f && w != 0.0f && numLines > 1 )
			{
				float prevHeight = 0;

				for ( int l = 0; l < numLines; l++ )
				{
					prevHeight += linePool[l].MaxHeight;

					if ( prevHeight > h )
					{
						lineScale += 0.05f;

						// The failed attempt's characters are released before the retry, because
						// GetLines appends to the shared character pool.
						LineDesc.ClearMemoryPool();

						break;
					}
				}

				if ( prevHeight <= h )
				{
					break;
				}
			}
			else
			{
				break;
			}
		}

		return numLines;
	}

	/*
	 * Returns num lines and populates linePool with the nessesary line descriptions
	 */
	private int GetLines( string text, float width, float height, bool dontLimitHeight )
	{
		float w = font.fontSize;
		// Tracking is scaled by fontSize / 1000. Font size 48 with tracking 50 gives an extra
		// advance of 2.4.
		float scale = w / 1000.0f;

		linePool[currentLineIndex].Init( width );
		LineDesc currentLine = linePool[currentLineIndex];
		currentLineIndex++;

		// Optimized line generation
		for ( int i = 0; i < text.Length; i++ )
		{
			TextStyle style = GetStyle( i );
			char character = style.allCaps ? Char.ToUpper( text[i] ) : text[i];

			Rect uvRect = font.GetRegion( character );

			int x2;
			int y;
			int x1;
			font.GetOffsets( character, out x1, out y, out x2 );
			int nextKerning = 0;
			float nextStyleScaleHorz = 1.0f;

			if ( i + 1 < text.Length )
			{
				TextStyle nextStyle = GetStyle( i + 1 );
				char nextCharacter = nextStyle.allCaps ? Char.ToUpper( text[i + 1] ) : text[i + 1];

				nextKerning = font.GetKerningAmount( character, nextCharacter );
				// scaleHorz is a percentage, and a value of 0 is treated as 100%.
				nextStyleScaleHorz = nextStyle.scaleHorz / 100.0f;

				if ( nextStyleScaleHorz == 0.0f )
				{
					nextStyleScaleHorz = 1.0f;
				}
			}

			if ( currentLine.GetNumCharacters() == 0 )
			{
				// The first character on a line sets the line's leading from its style, scaled
				// into layout units.
				currentLine.leading = style.leading * fontScale;
			}

			float trackingMod = style.tracking * scale;
			float baselineShift = style.baselineShift;

			if ( character == '\n' )
			{
				// The newline is forced onto the current line with zero size. The next line takes
				// the style's leading, or the font's line spacing when the style has none.
				currentLine.AddCharToLine( character, i, 0, 0, 0, 0, 0, 0, nextStyleScaleHorz, true );
				linePool[currentLineIndex].Init( width );
				currentLine = linePool[currentLineIndex];
				currentLineIndex++;
				currentLine.leading = ( style.leading == 0 ) ? ( float )font.lineSpacing / fontScale : style.leading * fontScale;
			}
			else if ( !currentLine.AddCharToLine( character,
										 i,
										 uvRect.width,
										 uvRect.height,
										 x1,
										 y,
										 baselineShift,
										 ( nextKerning + x2 + trackingMod ),
										 nextStyleScaleHorz ) )
			{
				int numWords = currentLine.GetNumWords();

				// With one word on the line, the characters from the rejected one up to and
				// including the next space are placed on no line. The new line starts after that
				// space.
				if ( numWords == 1 )
				{
					// Single Huge Word! - skip ahead to the next space and start a new line there

					for ( ; i < text.Length; i++ )
					{
						if ( text[i] == ' ' )
						{
							linePool[currentLineIndex].Init( width );
							currentLine = linePool[currentLineIndex];
							currentLineIndex++;
							break;
						}
					}
				}
				else
				{
					// The partial word moves to a fresh line, and i-- retries the rejected
					// character there. For "hello world" with room for "hello wor", the "wor"
					// moves down and the 'l' is added after it.
					LineDesc.CharDesc[] removedWord = currentLine.RemoveLastWord();

					linePool[currentLineIndex].Init( width );
					currentLine = linePool[currentLineIndex];
					currentLineIndex++;

					currentLine.leading = ( style.leading == 0 ) ? ( float )font.lineSpacing / fontScale : style.leading * fontScale;

					currentLine.AddWordToLine( removedWord, true );
					i--;
				}
			}
		}

		for ( int l = 0; l < currentLineIndex; l++ )
		{
			for ( int l2 = 1; l2 <= l; l2++ )
			{
				float leading = linePool[l2].leading;

				if ( leading == 0 )
				{
					leading = linePool[l2 - 1].MaxHeight;
				}

				linePool[l].lineYStart -= leading;
			}
		}

		// remove lines that are outside of our height range if a height range is specified
		if ( !dontLimitHeight && ( height != 0 ) && ( currentLineIndex > 1 ) )
		{
			float lineHeight = 0;

			for ( int l = 0; l < currentLineIndex; l++ )
			{
				lineHeight += linePool[l].MaxHeight;

				if ( lineHeight > height )
				{
					int numLinesRemaining = currentLineIndex - l;

					if ( l != 0 )
					{
						currentLineIndex -= numLinesRemaining;
					}
					else if ( numLinesRemaining > 1 )
					{
						currentLineIndex -= ( numLinesRemaining - 1 );
					}

					break;
				}
			}
		}

		int numLines = currentLineIndex;

		// The character pool is left filled, so each caller must call LineDesc.ClearMemoryPool
		// after reading the lines.
		currentLineIndex = 0; // the next time this is called start over

		return numLines;
	}

	/*
	 * Returns a string wrapped to fit the allowed width and height
	 * If numLines is specified the string is further limited to that many values from the top or bottom
	 */
	public string GetWordWrappedText( string text, int numLines, bool getLastLines, bool ignoreHeight )
	{
		text = RemoveFormatting( text );

		int totalLines = GetLines( text, width * fontScale, ( ignoreHeight ? 0 : height * fontScale ), false );

		StringBuilder stringBuilder = new StringBuilder();

		if ( numLines > 0 )
		{
			// Limit the number of returned to the final num lines
			int start = Mathf.Max( 0, totalLines - numLines );

			if ( getLastLines )
			{
				// From bottom to top
				for ( int i = start; i < totalLines; i++ )
				{
					stringBuilder.AppendLine( linePool[i].GetText() );
				}
			}
			else
			{
				// From top down
				for ( int i = 0; i < totalLines - start; i++ )
				{
					stringBuilder.AppendLine( linePool[i].GetText() );
				}
			}
		}
		else
		{
			for ( int i = 0; i < totalLines; i++ )
			{
				stringBuilder.AppendLine( linePool[i].GetText() );
			}
		}

		string result = stringBuilder.ToString();

		LineDesc.ClearMemoryPool();

		return result;
	}

	public int GetNumLines( string text )
	{
		int numLines = GetLines( text, width * fontScale, height * fontScale, false );
		LineDesc.ClearMemoryPool();
		return numLines;
	}

	/// <summary>
	/// Needs no pools. Returns the largest glyph height plus y offset before the first '\n', with
	/// each glyph height truncated to an int, or 0 for empty text. Styles and allCaps are not
	/// applied.
	/// </summary>
	public static int GetHeightOfFirstLine( string text, BitmapFontDesc font )
	{
		int maxHeight = 0;

		for ( int i = 0; i < text.Length; i++ )
		{
			if ( text[i] == '\n' )
			{
				break;
			}

			Rect rect = font.GetRegion( text[i] );

			font.GetOffsets( text[i], out int xOffset, out int yOffset, out _ );

			int h = ( int )rect.height + yOffset;

			if ( h > maxHeight )
			{
				maxHeight = h;
			}
		}

		return maxHeight;
	}
	#endregion

	#region Private Utility Functions
	private TextStyle GetStyle( int charIndex )
	{
		if ( styles != null )
		{
			for ( int i = 0; i < styles.Length; i++ )
			{
				if ( charIndex >= styles[i].from && charIndex < styles[i].to )
				{
					return styles[i];
				}
			}

			if ( styles.Length > 0 )
			{
				return styles[styles.Length - 1];
			}
		}

		// Without styles, a new style is built carrying this.color's RGB on a 0-255 scale.
		TextStyle t = new TextStyle();
		t.color = new float[3];

		t.color[0] = color.r * 255.0f;
		t.color[1] = color.g * 255.0f;
		t.color[2] = color.b * 255.0f;

		return t;
	}

	/// <summary>
	/// Recognises tags made of '&lt;', '#', six characters and '&gt;', nine characters in all;
	/// tagState counts characters since the '&lt;'. Each tag ends the current range and starts a
	/// style built from defaultStyle with the parsed colour. Ranges are indices into the text with
	/// tags removed. For "ab&lt;#ff0000&gt;cd" the ranges are [0, 2) and [2, 4).
	/// </summary>
	public static TextStyle[] ParseFormatting( string text, TextStyle defaultStyle )
	{
		int currentTagStart = -1;
		int tagState = 0;
		int startOfUseableText = 0;
		List<TextStyle> formatList = null;

		for ( int i = 0; i < text.Length; i++ )
		{
			if ( currentTagStart != -1 )
			{
				if ( tagState == 0 )
				{
					if ( text[i] == '#' )
					{
						tagState++;
					}
					else
					{
						tagState = 0;
						currentTagStart = -1;
					}
				}
				else if ( tagState == 7 )
				{
					if ( text[i] == '>' )
					{
						// its a winner
						if ( formatList == null )
						{
							formatList = new List<TextStyle>();
							formatList.Add( defaultStyle );
						}
						int at = formatList.Count - 1;
						// Subtracting 9 for each earlier tag converts raw positions into positions
						// in the stripped text.
						formatList[at].from = startOfUseableText - ( ( formatList.Count - 1 ) * 9 );
						formatList[at].to = currentTagStart - ( ( formatList.Count - 1 ) * 9 );

						var style = new TextStyle( defaultStyle );
						style.color = new float[3];
						// int.Parse with HexNumber throws FormatException when the six tag
						// characters are not hex digits.
						style.color[0] = int.Parse( text.Substring( currentTagStart + 2, 2 ), System.Globalization.NumberStyles.HexNumber );
						style.color[1] = int.Parse( text.Substring( currentTagStart + 4, 2 ), System.Globalization.NumberStyles.HexNumber );
						style.color[2] = int.Parse( text.Substring( currentTagStart + 6, 2 ), System.Globalization.NumberStyles.HexNumber );
						formatList.Add( style );
						startOfUseableText = currentTagStart + 9;
					}
					tagState = 0;
					currentTagStart = -1;
				}
				else
				{
					tagState++;
				}
			}

			if ( text[i] == '<' )
			{
				currentTagStart = i;
				tagState = 0;
			}
		}

		if ( formatList != null )
		{
			formatList[formatList.Count - 1].from = startOfUseableText - ( ( formatList.Count - 1 ) * 9 );
			formatList[formatList.Count - 1].to = text.Length - ( ( formatList.Count - 1 ) * 9 );
			return formatList.ToArray();
		}
		else
		{
			// Without any tags, the default style itself is given the whole text and returned.
			defaultStyle.from = 0;
			defaultStyle.to = text.Length;
			return new TextStyle[1] {defaultStyle};
		}
	}

	/// <summary>
	/// Uses the same nine-character tag scanner as ParseFormatting but copies only the text between
	/// tags. The input string itself is returned when no tag is found.
	/// </summary>
	public static string RemoveFormatting( string text )
	{
		int currentTagStart = -1;
		int tagState = 0;
		int startOfUseableText = 0;
		StringBuilder stringBuilder = null;

		for ( int i = 0; i < text.Length; i++ )
		{
			if ( currentTagStart != -1 )
			{
				if ( tagState == 0 )
				{
					if ( text[i] == '#' )
					{
						tagState++;
					}
					else
					{
						tagState = 0;
						currentTagStart = -1;
					}
				}
				else if ( tagState == 7 )
				{
					if ( text[i] == '>' )
					{
						if ( stringBuilder == null )
						{
							stringBuilder = new StringBuilder();
						}

						for ( int j = startOfUseableText; j < currentTagStart; j++ )
						{
							stringBuilder.Append( text[j] );
						}

						startOfUseableText = currentTagStart + 9;
					}

					tagState = 0;
					currentTagStart = -1;
				}
				else
				{
					tagState++;
				}
			}

			if ( text[i] == '<' )
			{
				currentTagStart = i;
				tagState = 0;
			}
		}

		if ( stringBuilder != null )
		{
			for ( int i = startOfUseableText; i < text.Length; i++ )
			{
				stringBuilder.Append( text[i] );
			}

			return stringBuilder.ToString();
		}
		else
		{
			return text;
		}
	}

	/// <summary>
	/// Reads the first six characters as three hex pairs on a 0-255 scale. For example, "ff8000"
	/// gives 255, 128, 0.
	/// </summary>
	public static float[] ColorFromHEX( string hexColor )
	{
		float[] color = new float[3];

		for ( int i = 0; i < 3; i++ )
		{
			color[i] = int.Parse( hexColor.Substring( i * 2, 2 ), System.Globalization.NumberStyles.HexNumber );
		}

		return color;
	}
	#endregion

	#region Buffer pool structures
	/// <summary>
	/// A line is a window [firstCharPoolIndex, firstCharPoolIndex + numChars) into the static
	/// character pools. Each line starts where the pool's fill count stood when Init ran, so only
	/// the most recently started line can grow without overlapping another. Characters removed from
	/// a line leave their slots behind, and the next line starts after them.
	/// </summary>
	private class LineDesc
	{
		public float lineYStart;
		/// <summary>
		/// A leading of 0 means the line's spacing comes from the previous line's MaxHeight, or
		/// from its own for the last line's height.
		/// </summary>
		public float leading;

		private int numWords;
		/// <summary>
		/// A maxWidth of 0 turns off the width check in AddCharToLine.
		/// </summary>
		private float maxWidth;

		private static int charPoolSize;
		private static int[] characterIds;
		private static CharDesc[] characters;

		private static Rect[] screenCoords;
		private static int itemsInPool;

		private int firstCharPoolIndex;
		private int numChars;

		private float lineWidth;

		public LineDesc( float maxWidth )
		{
			this.maxWidth = maxWidth;
			this.firstCharPoolIndex = itemsInPool;
		}

		/// <summary>
		/// Returns the tallest Height + YOffset on the line. An empty or newline-only line falls
		/// back to its leading.
		/// </summary>
		public float MaxHeight
		{
			get
			{
				float maxHeight = 0;

				for ( int i = firstCharPoolIndex, n = firstCharPoolIndex + numChars; i < n; i++ )
				{
					if ( characters[i].Height + characters[i].YOffset > maxHeight )
					{
						maxHeight = characters[i].Height + characters[i].YOffset;
					}
				}

				return ( maxHeight == 0 ) ? leading : maxHeight;
			}
		}

		public static void InitBuffers( int maxNumChars )
		{
			charPoolSize = maxNumChars;

			characterIds = new int[charPoolSize];

			characters = new CharDesc[charPoolSize];
			screenCoords = new Rect[charPoolSize];

			for ( int i = 0; i < charPoolSize; i++ )
			{
				characters[i] = new CharDesc();
				screenCoords[i] = new Rect();
			}
		}

		public static int GetCharPoolSize()
		{
			return charPoolSize;
		}

		public void Init( float maxWidth )
		{
			this.maxWidth = maxWidth;
			this.firstCharPoolIndex = itemsInPool;

			this.numChars = 0;
			this.lineWidth = 0.0f;

			this.lineYStart = 0;
			this.leading = 0;

			this.numWords = 0;
		}

		/// <summary>
		/// Only the fill counter is reset. Existing lines keep their windows, whose slots the next
		/// layout reuses.
		/// </summary>
		public static void ClearMemoryPool()
		{
			itemsInPool = 0;
		}

		/// <summary>
		/// Stops at the first character that is refused, keeping the characters already added. With
		/// force set to true, no character is refused for width.
		/// </summary>
		public bool AddWordToLine( CharDesc[] word, bool force )
		{
			for ( int i = 0; i < word.Length; i++ )
			{
				if ( !AddCharToLine( word[i].Character, word[i].ID, word[i].Width, word[i].Height, word[i].XOffset, word[i].YOffset, word[i].BaselineShift, word[i].XAdvance, word[i].HorzScale, force ) )
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// A character is refused only when it is not forced, the line has a limit, the character
		/// is not a space, and it would exceed the limit. Spaces always fit, so a trailing space
		/// may overhang the width.
		/// </summary>
		public bool AddCharToLine( char character, int charId, float charWidth, float charHeight, float xOffset, float yOffset, float baselineShift, float xAdvance, float horzScale, bool force )
		{
			float width = ( xAdvance * horzScale );

			if ( (!force && maxWidth != 0) && GetLineWidth() + width > maxWidth && character != ' ' )
			{
				return false;
			}

			lineWidth += width;

			int i = firstCharPoolIndex + numChars++;
			itemsInPool++;

			// When the pool is full the character is dropped, an error is logged, and the method
			// still returns true so the caller does not start a new line.
			if ( i >= charPoolSize )
			{
				// out of buffer space
				--numChars;
				itemsInPool--;
				lineWidth -= width;
				Util.DebugLogError( "out of char buffer space - cutoff string: " + GetText() );
				return true;
			}

			CharDesc desc = characters[i];

			desc.ID = charId;
			desc.Character = character;
			desc.Width = charWidth;
			desc.Height = charHeight;
			desc.XOffset = xOffset;
			desc.YOffset = yOffset;
			desc.XAdvance = xAdvance;
			desc.BaselineShift = baselineShift;
			desc.HorzScale = horzScale;

			characterIds[i] = charId;

			// A non-space character counts as a new word when it begins the line or follows a
			// space.
			if ( character != ' ' )
			{
				if ( numChars > 1 )
				{
					if ( characters[i - 1].Character == ' ' )
					{	// count the first word in a line but not the last space
						numWords++;
					}
				}
				else
				{
					numWords++;
				}
			}

			return true;
		}

		public bool AddCharToLine( char character, int charId, float charWidth, float charHeight, float xOffset, float yOffset, float baselineShift, float xAdvance, float horzScale )
		{
			return AddCharToLine( character, charId, charWidth, charHeight, xOffset, yOffset, baselineShift, xAdvance, horzScale, false );
		}

		/// <summary>
		/// Subtracts the character's advance. The word count drops when the removed non-space
		/// character follows a space in the preceding pool slot.
		/// </summary>
		public void RemoveLastCharFromLine()
		{
			if ( numChars <= 0 )
			{
				return;
			}

			int index = firstCharPoolIndex + numChars - 1;

			CharDesc desc = characters[index];

			lineWidth -= desc.XAdvance * desc.HorzScale;
			numChars--;
			bool isEOL = false;

			if ( index - 1 > 0 )
			{
				if ( characters[index - 1].Character == ' ' )
				{
					isEOL = true;
				}
			}
			else
			{
				isEOL = true;
			}

			if ( desc.Character != ' ' && isEOL )
			{
				numWords--;
			}
		}

		/// <summary>
		/// Assumes the line holds consecutive text indices. With a first id of 12 and 5 characters,
		/// id 14 gives 2 and id 20 gives -1.
		/// </summary>
		public int GetCharacterIndex( int id )
		{
			if ( numChars <= 0 )
			{
				return -1;
			}

			int index = id - characterIds[firstCharPoolIndex];

			if ( index < 0 || index >= numChars )
			{
				return -1;
			}

			return index;
		}

		/// <summary>
		/// Checks the value against positions 0 to numChars - 1 within this line.
		/// </summary>
		public bool IsCharOnLine( int index )
		{
			if ( index >= 0 && index < numChars )
			{
				return true;
			}

			return false;
		}

		public int GetCharId( int index )
		{
			return characterIds[firstCharPoolIndex + index];
		}

		public int GetGlobalIndex( int localIndex )
		{
			return firstCharPoolIndex + localIndex;
		}

		/// <summary>
		/// Advances a pen from x = 0. A glyph's rectangle starts at the pen plus its scaled x
		/// offset, at lineYStart + YOffset + BaselineShift. Width is scaled by HorzScale and height
		/// is not.
		/// </summary>
		public void GenerateScreenCoordinates()
		{
			float x = 0;

			for ( int i = firstCharPoolIndex, n = firstCharPoolIndex + numChars; i < n; i++ )
			{
				screenCoords[i] = new Rect( x + characters[i].XOffset * characters[i].HorzScale,
							lineYStart + characters[i].YOffset + characters[i].BaselineShift,
							characters[i].Width * characters[i].HorzScale,
							characters[i].Height );

				x += characters[i].XAdvance * characters[i].HorzScale;
			}
		}

		public Rect GetScreenCoord( int index )
		{
			return screenCoords[firstCharPoolIndex + index];
		}

		/// <summary>
		/// Removes characters from the end back to the last space, which stays on the line, and
		/// returns them in text order. A line ending in a space yields an empty array.
		/// </summary>
		public CharDesc[] RemoveLastWord()
		{
			List<CharDesc> characterList = new List<CharDesc>();
			int charIndex = firstCharPoolIndex + numChars - 1;

			for ( int i = charIndex; i >= firstCharPoolIndex; i-- )
			{
				if ( characters[i].Character == ' ' )
				{
					break;
				}
				else
				{
					characterList.Add( characters[i] );
					RemoveLastCharFromLine();
				}
			}

			// flip list for array
			CharDesc[] word = new CharDesc[characterList.Count];
			for ( int i = 0; i < characterList.Count; i++ )
			{
				word[i] = characterList[characterList.Count - 1 - i];
			}
			return word;
		}

		/// <summary>
		/// Sums the advances of the first limit characters, capped at the line's length,
		/// independently of the running lineWidth.
		/// </summary>
		public float GetLineWidth( int limit )
		{
			limit = Mathf.Min( limit, numChars );
			float width = 0;

			for ( int i = firstCharPoolIndex, m = firstCharPoolIndex + limit; i < m; i++ )
			{
				width += characters[i].XAdvance * characters[i].HorzScale;
			}

			return width;
		}

		public float GetLineWidth()
		{
			return GetLineWidth( true );
		}

		/// <summary>
		/// Drops the final space's advance so that trailing spaces do not count toward alignment or
		/// width.
		/// </summary>
		private float GetLineWidth( bool ignoreLastSpace )
		{
			float width = lineWidth;

			if ( numChars > 0 )
			{
				int index = firstCharPoolIndex + numChars - 1;

				if ( characters[index].Character == ' ' && ignoreLastSpace )
				{
					width -= characters[index].XAdvance * characters[index].HorzScale;
				}
			}

			return width;
		}

		public bool IsCharSpace( int charIndex )
		{
			return characters[firstCharPoolIndex + charIndex].Character == ' ';
		}

		public int GetNumCharacters()
		{
			return numChars;
		}

		public int GetNumWords()
		{
			return numWords;
		}

		public string GetText()
		{
			StringBuilder stringBuilder = new StringBuilder();

			for ( int i = firstCharPoolIndex, n = firstCharPoolIndex + numChars; i < n; i++ )
			{
				stringBuilder.Append( characters[i].Character );
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// A copy of one placed character's metrics. ID is the character's index in the laid-out
		/// text.
		/// </summary>
		public class CharDesc
		{
			public int ID;
			public char Character;
			public float Width;
			public float Height;
			public float XOffset;
			public float YOffset;
			public float XAdvance;
			public float BaselineShift;
			public float HorzScale;
		}
	}
	#endregion
}
