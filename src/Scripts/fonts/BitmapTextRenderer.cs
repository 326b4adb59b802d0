/*
 * Draws a string as a mesh of textured quads on this GameObject, in edit mode as well as play
 * mode, using either bitmap or distance-field fonts as UIOptions selects. OnEnable sets up the
 * renderer, the filter and a mesh, then does a first build. After that, LateUpdate compares the
 * public fields with cached copies each frame and reruns only the stages that changed. A full
 * build runs UpdateFont, which resolves names and loads the metadata, page textures and font, then
 * UpdateTexture, which makes one material per page. It finishes with UpdateTextMesh, which fills
 * buffers through BitmapText, shifts the UVs and writes the submeshes. SetSubmeshMaterials ends
 * both of the last two stages, so the renderer's material list always matches the pages the
 * current text uses.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class BitmapTextRenderer : MonoBehaviour {

		// Members for GUI.
		public string fontName = "HarabaraDALVERO";

        /// <summary>
        /// Must be positive for OnEnable to load the font. UpdateTextMesh divides 192 by it, so a
        /// size of 24 gives a font scale of 8.
        /// </summary>
        public int fontSize = 18;
		public string text = string.Empty;
		public Color color = Color.white;
		public TextAnchor anchor = TextAnchor.UpperLeft;
		public TextAlignment align = TextAlignment.Left;
		public float width = 0.0f;  // 0.0 means no width/height.
		public float height = 0.0f;
		
        /// <summary>
        /// Copies of the public fields as of the last LateUpdate; any difference triggers a
        /// rebuild. They start as null and 0, so the first LateUpdate reloads the font unless
        /// fontName is null and fontSize is 0.
        /// </summary>
        private string oldText;
        private string oldFontName;
		private int oldFontSize;
		
		public Color outlineColor = Color.white;
		
		/// <summary>
		/// A new mesh is created on each OnEnable and set as the MeshFilter's sharedMesh.
		/// </summary>
		private Mesh textMesh;
		/// <summary>
		/// Lays out the glyph quads. Its anchor, align, width, height and color also act as
		/// LateUpdate's record of the values last applied.
		/// </summary>
		private BitmapText bitmapText;
		/// <summary>
		/// Set by UpdateFont. It should only be relied on while fontInitialized is true.
		/// </summary>
		private BitmapFontDesc font;
		/// <summary>
		/// Holds one material per font texture page, indexed by page number, and is built by
		/// UpdateTexture.
		/// </summary>
		private Material[] materials = new Material[1];
		
		private BitmapFontDesc distanceFieldFontDesc;
		
		/// <summary>
		/// The four distField thresholds below reach the distance-field materials only while
		/// customFontParams is set. Otherwise the per-face values from UIOptions are used.
		/// </summary>
		public bool hasOutline = false;
		public float distFieldAlphaMin = 0.46f;
		public float distFieldAlphaMax = 0.54f;
		public float distFieldOutlineMin = 0.46f;
		public float distFieldOutlineMax = 0.54f;
		
		public bool customFontParams = false;
		
		// Texture to use for font. Can be one per page.
		private Texture2D[] fontTextures = new Texture2D[1];
		/// <summary>
		/// Distance-field control textures, kept parallel to fontTextures.
		/// </summary>
		private Texture2D[] controlTextures = new Texture2D[1];
		
		// Rects to specify for each texture what section is used for font.
		private Rect[] fontTexCoords = new Rect[1];

		// Temporary buffers for text generation. 4 verts per character.
		private Vector3[] vertices;
		private Vector2[] uvs;
		private Color[] colors;
		
		// One triangle array per page.
		private int[][] triangles;

		private Color oldOutlineColor;
		private bool oldHasOutline;
		
		private bool oldUseCustomFontParams;

		/// <summary>
		/// True only after UpdateFont has loaded the metadata, every page texture and the font. It
		/// gates every mesh build and most of LateUpdate's change checks.
		/// </summary>
		private bool fontInitialized = false;

        private MeshRenderer mr;

        /// <summary>
        /// These are static, so all renderers share them. The global BitmapText buffers are set up
        /// on the first enable, and again whenever play mode has switched since the last enable.
        /// </summary>
        static private bool isPlayingLastFrame = false;
        static private bool firstFrame = true;

        /// <summary>
        /// Prepares the renderer, the filter and a fresh mesh, then does the first build if a font
        /// is named.
        /// </summary>
        void OnEnable()
        {
			bitmapText = new BitmapText();

            if (isPlayingLastFrame != Application.isPlaying || firstFrame) {
                // Init global buffers once.
                BitmapText.InitBuffers(1024, 32);
                isPlayingLastFrame = Application.isPlaying;
                firstFrame = false;
            }

            // Existing components are reused and missing ones are added, so the renderer works on
            // a bare GameObject.
            mr = GetComponent(typeof(MeshRenderer)) as MeshRenderer;

            if (mr == null)
            {
                mr = gameObject.AddComponent<MeshRenderer>();
            }

            MeshFilter mf = GetComponent(typeof(MeshFilter)) as MeshFilter;
            if (mf == null)
            {
                mf = gameObject.AddComponent<MeshFilter>();
            }

            textMesh = new Mesh();
            textMesh.name = "fontMesh";
            mf.sharedMesh = textMesh;

            // An empty name or a non-positive size leaves the mesh empty; LateUpdate retries once
            // those fields change.
            if (!String.IsNullOrEmpty(fontName) && fontSize > 0)
            {
                UpdateFont();
                if (fontInitialized) {
                    UpdateTextMesh();
                }
            }
        }

		/// <summary>
		/// Grows the vertex, UV, color and per-page index buffers so they can hold the text; they
		/// never shrink. Single-page fonts are checked by vertex count only. Multi-page fonts are
		/// also checked by submesh count and by each submesh's index count, at three indices per
		/// triangle. A reallocation sizes the buffers exactly, so 5 characters give 20 vertices.
		/// </summary>
		private void ResizeBuffers(string text) {
			int numChars = text.Length;
			int numVerts = numChars * 4;
			
			bool resize = false;

			int[] numTrisPerSubmesh = bitmapText.GetNumTrianglesPerSubmesh(text);
			
			if (vertices == null || numVerts > vertices.Length) {
				resize = true;
			} else {
				// Check number of subtexts
				if (bitmapText.font.numPages > 1) {
					if (numTrisPerSubmesh.Length != triangles.Length) {
						resize = true;
					} else {
						for (int j = 0; j < numTrisPerSubmesh.Length; ++j) {
							if (numTrisPerSubmesh[j] * 3 > triangles[j].Length) {
								resize = true;
								break;
							}
						}
					}
				}
			}
			
			if (resize) {
				vertices = new Vector3[numVerts];
				uvs = new Vector2[numVerts];
				colors = new Color[numVerts];
				triangles = new int[numTrisPerSubmesh.Length][];
				
				int subTextIndex = 0;
				for (int j = 0; j < numTrisPerSubmesh.Length; ++j) {
					triangles[subTextIndex] = new int[numTrisPerSubmesh[j] * 3];
					subTextIndex++;
				}
			} else {
				// Fill buffers that can't be used by the new text with transparent.
				for (int j = numVerts; j < vertices.Length; ++j) {
					colors[j].a = 0.0f;
				}
			}
		}
		
		/// <summary>
		/// Moves the texture references over to the given textures and builds one material per
		/// page. Unless customFontParams is set or no UISystem exists, each material comes from
		/// UISystem's cache, keyed by SpriteMaterialDesc. Renderers with equal settings therefore
		/// share one material, and the parameter writes below reach all of them. In the other case,
		/// each call makes private materials.
		/// </summary>
		private void UpdateTexture(Texture2D[] textures, Texture2D[] controlTextures) {
			// Releases the references taken for the previous texture set before taking references
			// for the new one.
			if (fontTextures != null) {
				for (int i = 0; i < fontTextures.Length; ++i) {
					UISpriteMesh.RemoveTextureReference(fontTextures[i]);
				}
			}
			
			for (int i = 0; i < textures.Length; ++i) {
				UISpriteMesh.AddTextureReference(textures[i]);
			}
			
			fontTextures = textures;
			this.controlTextures = controlTextures;

			materials = new Material[fontTextures.Length];

			for (int i = 0; i < materials.Length; ++i) {

				Material material;
	
				bool useDF = UIOptions.instance.useDistanceFieldFonts;
				
				SpriteMaterialDesc materialDesc = new SpriteMaterialDesc(fontTextures[i]);
				
				if (useDF) {
					// The per-face thresholds go into the cache key, so faces with different
					// settings get separate materials.
					UIFontFaceDesc faceDesc = UIOptions.instance.GetDistanceFieldFontDesc(fontName);
					materialDesc.distFieldAlphaMin = faceDesc.distFieldAlphaMin;
					materialDesc.distFieldAlphaMax = faceDesc.distFieldAlphaMax;
					materialDesc.distFieldOutlineMin = faceDesc.distFieldOutlineMin;
					materialDesc.distFieldOutlineMax = faceDesc.distFieldOutlineMax;
				}

				if (hasOutline) {
					// The outline color is part of the key only while an outline is on.
					materialDesc.underlayColor = outlineColor;
				}
	
				if (!customFontParams && UISystem.instance != null) {
					if (!UISystem.instance.spriteMaterials.ContainsKey(materialDesc)) {
	
						if (useDF) {
							// Uses the shader held by UISpriteMesh when there is one, and
							// otherwise loads it from Resources.
							if (UISpriteMesh.DistanceFieldShader != null) {
								material = new Material(UISpriteMesh.DistanceFieldShader);
							} else {
								Shader dfShader = Util.ResourcesLoad("common/DALVERO_DistanceField", typeof(Shader)) as Shader;
								material = new Material(dfShader);
							}
						}
						else {
							material = new Material(UISpriteMesh.fontShaderCode);
						}
	
						UISystem.instance.spriteMaterials.Add(materialDesc,material);
	
					} else {
						material = UISystem.instance.spriteMaterials[materialDesc];
					}
				} else {
					if (useDF) {
						if (UISpriteMesh.DistanceFieldShader != null) {
							material = new Material(UISpriteMesh.DistanceFieldShader);
						} else {
							Shader dfShader = Util.ResourcesLoad("common/DALVERO_DistanceField", typeof(Shader)) as Shader;
							material = new Material(dfShader);
						}
					}
					else {
						material = new Material(UISpriteMesh.fontShaderCode);
					}
				}
	
				if (material != null) {
					material.mainTexture = fontTextures[i];

					if (useDF) {
						// Distance-field materials also take the page's control texture and the
						// alpha thresholds.
						material.SetTexture("_ControlTex", controlTextures[i]);
	
						if (customFontParams)
						{
							material.SetFloat("_AlphaMin", distFieldOutlineMin);
							material.SetFloat("_AlphaMax", distFieldOutlineMax);
						}
						else
						{
							material.SetFloat("_AlphaMin", materialDesc.distFieldAlphaMin);
							material.SetFloat("_AlphaMax", materialDesc.distFieldAlphaMax);
						}
	
						if (hasOutline) {
							if (customFontParams)
							{
								material.SetFloat("_OutlineAlphaMin",  distFieldAlphaMin);
								material.SetFloat("_OutlineAlphaMax",  distFieldAlphaMax);
							}
							else
							{
								material.SetFloat("_OutlineAlphaMin",  materialDesc.distFieldOutlineMin);
								material.SetFloat("_OutlineAlphaMax",  materialDesc.distFieldOutlineMax);
							}

							material.SetColor("_OutlineColor", outlineColor);
						} else {
							material.SetFloat("_OutlineAlphaMin",  0.0f);
							material.SetFloat("_OutlineAlphaMax",  0.0f);
							material.SetColor("_OutlineColor", Color.white);
						}
					}
				}

				materials[i] = material;
			}
			// Called here as well as after mesh builds, so a material rebuild on its own still
			// updates the renderer.
			SetSubmeshMaterials();
		}

		// One material a submesh, the pages in the order that BitmapText.GetNumTrianglesPerSubmesh meets them in the text.
		private void SetSubmeshMaterials() {
			System.Collections.Generic.List<int> pages = new System.Collections.Generic.List<int>();
			System.Collections.Generic.List<Material> pageMaterials = new System.Collections.Generic.List<Material>();
			// Characters without glyph info count as page 0, and pages that have no material are
			// left out. If the text's glyphs sit on pages 2, 0, 2, the renderer gets materials[2]
			// and then materials[0].
			for (int i = 0; i < text.Length; ++i) {
				BitmapCharInfo charInfo = font.GetCharInfo(text[i]);
				int page = (charInfo != null) ? charInfo.Page : 0;
				if (!pages.Contains(page) && page < materials.Length) {
					pages.Add(page);
					pageMaterials.Add(materials[page]);
				}
			}
			// Empty text, or text with no usable page, falls back to the first material so the
			// renderer keeps at least one.
			mr.sharedMaterials = (pageMaterials.Count > 0) ? pageMaterials.ToArray() : new Material[] { materials[0] };
		}


		/// <summary>
		/// Uses UIOptions to turn the font name and size into a bitmap font name. It then loads
		/// that font's metadata and one texture per page, and asks BitmapFontManager for the font.
		/// If any piece is missing it returns false and leaves fontInitialized false. Callers check
		/// fontInitialized rather than the return value.
		/// </summary>
		private bool UpdateFont() {
			
			fontInitialized = false;
			
			float fontSizeDifference;
			
			string bitmapFontName = UIOptions.instance.GetBitmapFontName(fontName,fontSize,out fontSizeDifference);
			
			string distFieldFontName;
			string distFieldControlFontName;
			UIOptions.instance.GetDistanceFieldBitmapFontName(fontName,out distFieldFontName, out distFieldControlFontName);
			
			// Load mesh font if needed and not available yet.
			BitmapFontData fontMetaData;
			// The distance-field font name is looked up from fontName alone, so in that mode
			// fontSize does not choose the font.
			if (!UIOptions.instance.useDistanceFieldFonts) {
				fontMetaData = BitmapFontManager.GetFontData("BitmapFonts/" + bitmapFontName);
			} else {
				fontMetaData = BitmapFontManager.GetFontData("BitmapFonts/" + distFieldFontName);
			}
			if (fontMetaData == null) {
				Util.DebugLog("Cannot find distance field font meta-data! Try recreating font.");
				return false;
			}
			
			// Metadata with zero pages means one texture named without a suffix. Otherwise page i
			// carries the suffix _i; for example, page 1 of font F is F_1.
			int numPages = (fontMetaData.numPages == 0) ? 1 : fontMetaData.numPages;
			
			Texture2D[] textures = new Texture2D[numPages];
			Texture2D[] controlTextures = new Texture2D[numPages];
				
			fontTexCoords = new Rect[numPages];
			// Maps each page to its index among the distinct textures, so pages that share one
			// atlas share a slot. Two pages in one atlas give [0, 0].
			int[] fontTexturePagesMapping = new int[numPages];
			
			// Only gather the textures we need.
			System.Collections.Generic.List<Texture2D> usedFontTextures = new System.Collections.Generic.List<Texture2D>();
			
			// Use TextureAtlas?
			if (UIOptions.instance.useTextureAtlases && !UIOptions.instance.useDistanceFieldFonts) {
				
				string atlasName = "BitmapFonts/TextureAtlases/BitmapFonts";
				atlasName = atlasName.Trim(new char[]{'/'});

				UIAtlasData atlasData = Util.ResourcesLoad(atlasName,typeof(UIAtlasData)) as UIAtlasData;
				
				// If the atlas data fails to load, the textures stay null and the check further
				// down reports it.
				if (atlasData != null) {
					
					for (int i = 0;  i < numPages;  i++) {
						
						string originalSpriteName = bitmapFontName;
						if (fontMetaData.numPages != 0) {
							originalSpriteName = originalSpriteName + "_" + i;
						}
						
						string usedAtlasName = atlasData.GetAtlasName(originalSpriteName);
						// This page's pixel rect inside its atlas. UpdateTextMesh turns page 0's
						// rect into a UV offset.
						fontTexCoords[i] = atlasData.GetTexCoord(originalSpriteName);
						
						string atlasPath = "BitmapFonts/TextureAtlases/" + usedAtlasName;
						atlasPath = atlasPath.Trim(new char[]{'/'});
					
						textures[i] = BitmapFontManager.GetFontTexture(atlasPath);
						
						int index = usedFontTextures.IndexOf(textures[i]);
						if (index == -1) {
							usedFontTextures.Add(textures[i]);
							index = usedFontTextures.Count - 1;
						}
						fontTexturePagesMapping[i] = index;
						
					}
				}
	
			} else { // No atlases.

				// Without atlases, fontTexCoords keeps its zero rects.
				for (int i = 0;  i < numPages;  i++) {
					
					string fontTextureName = null;
					
					if (!UIOptions.instance.useDistanceFieldFonts) {
						fontTextureName = bitmapFontName;
					} else {
						fontTextureName = distFieldControlFontName;
					}
					
					if (fontMetaData.numPages != 0) {
						fontTextureName = fontTextureName + "_" + i;
					}
					textures[i] = BitmapFontManager.GetFontTexture("BitmapFonts/" + fontTextureName);
					
					// The control texture is chosen by the page texture's pixel size, so a 512 by
					// 256 page loads BitmapFonts/512_256_Ctrl.
					controlTextures[i] = BitmapFontManager.GetFontTexture("BitmapFonts/" + textures[i].width + "_" + textures[i].height + "_Ctrl");

					int index = usedFontTextures.IndexOf(textures[i]);
					if (index == -1) {
						usedFontTextures.Add(textures[i]);
						index = usedFontTextures.Count - 1;
					}
					fontTexturePagesMapping[i] = index;
					
				}
				
			}
			
			// Update font textures. No updates if distance field fonts.
			if (!UIOptions.instance.useDistanceFieldFonts) {
				fontTextures = usedFontTextures.ToArray();
			}
			
			for (int i = 0;  i < textures.Length;  i++) {
				if (textures[i] == null) {
					Util.DebugLog("Cannot load font texture!");
					return false;
				}
			}
			
			if (!UIOptions.instance.useDistanceFieldFonts) {
				font = BitmapFontManager.instance.GetFont(fontMetaData, textures, null, fontTexturePagesMapping);
			} else {
				font = BitmapFontManager.instance.GetFont(fontMetaData, textures, controlTextures, fontTexturePagesMapping);
			}
			
			if (font == null) {
				Util.DebugLog("Cannot load font!");
				return false;
			}
			
			UpdateTexture(textures, font.controlTextures);
			
			fontInitialized = true;
			
			return true;
		}
		
		/// <summary>
		/// Pushes the current fields into bitmapText, fills the buffers and moves the UVs into the
		/// atlas region. It then writes vertices, UVs, colors and per-page triangles into textMesh.
		/// It needs a loaded font and the materials built by UpdateTexture.
		/// </summary>
		private void UpdateTextMesh() {

			bitmapText.font = font;
			bitmapText.color = color;
			bitmapText.anchor = anchor;
			bitmapText.align = align;
			bitmapText.width = width;
			bitmapText.height = height;

            // The scale is inverse to the size: fontSize 24 gives 8, and fontSize 48 gives 4.
            bitmapText.fontScale = 192.0f / fontSize;
			
			// Resize buffer if text is longer than current buffer size.
			ResizeBuffers(text);
			
			// When a material comes from the shared cache, this tint also applies to every other
			// renderer using it.
			if (materials != null) {
				for (int i = 0; i < materials.Length; ++i) {
					materials[i].color = color;
				}
			}
			
			bitmapText.UpdateMeshBuffers(text, 0, 0, vertices, uvs, colors, triangles);
			
			float uvScaleX = 1.0f;
			float uvScaleY = 1.0f;
			
			// Only page 0's rect is used. Without atlases the rect is zero, which gives offsets of
			// 0 and 1. A rect at xMin 256 in an atlas 1024 wide gives a uvOffsetX of 0.25.
			float uvOffsetX = fontTexCoords[0].xMin / fontTextures[0].width;
			float uvOffsetY = 1.0f - fontTexCoords[0].yMin / fontTextures[0].height;
			
			// With both scales at 1, the loop simply adds uvOffsetX to each u and uvOffsetY to
			// each v. For example, a corner at u 0.3 ends at 0.55 when the offset is 0.25.
			for (int i = 0; i < text.Length; ++i) {
				// Bitmap text UVs start at 1.0. Shift to 0.0.
				Vector2 offset = bitmapText.UVs[i*4 + 0];
				for (int j = 0; j < 4; ++j) {
					bitmapText.UVs[i*4 + j] -= offset;
					bitmapText.UVs[i*4 + j].x *= uvScaleX;
					bitmapText.UVs[i*4 + j].y *= uvScaleY;
					bitmapText.UVs[i*4 + j].x += uvOffsetX + offset.x * uvScaleX;
					bitmapText.UVs[i*4 + j].y += uvOffsetY + (1.0f - (1.0f-offset.y) * uvScaleY);
				}
			}
			
			textMesh.vertices = bitmapText.vertices;
			textMesh.uv = bitmapText.UVs;
			textMesh.colors = bitmapText.colors;
			
			// Several index lists become submeshes in list order; a single list fills the mesh's
			// only submesh.
			if (bitmapText.triangles.Length > 1) {
				textMesh.subMeshCount = triangles.Length;
				for (int i = 0; i < bitmapText.triangles.Length; ++i) {
					textMesh.SetTriangles(bitmapText.triangles[i], i);
				}
			} else {
				textMesh.triangles = bitmapText.triangles[0];
			}
			SetSubmeshMaterials();
		}

		/// <summary>
		/// Finds changed fields by comparing them with the cached old values and with the values
		/// last given to bitmapText. It then redoes as little as needed: the font and then the
		/// mesh, or the mesh alone. Text and layout fields are compared only once a font is loaded,
		/// so edits made before then are picked up at the first comparison afterwards.
		/// </summary>
		void LateUpdate()
		{
			bool fontHasToBeUpdated = false;
			bool textHasToBeUpdated = false;
			bool outlineParamsHaveToBeUpdated = false;
			
			if (fontName != oldFontName) {
                oldFontName = fontName;
                fontHasToBeUpdated = true;
            }
			
			if (fontSize != oldFontSize) {
				oldFontSize = fontSize;
				fontHasToBeUpdated = true;
			}

			if (fontInitialized) {
				if (oldText != text) {
					oldText = text;
					textHasToBeUpdated = true;
				}
				
				if (bitmapText.anchor != anchor) {
					bitmapText.anchor = anchor;
					textHasToBeUpdated = true;
				}
				
				if (bitmapText.align != align) {
					bitmapText.align = align;
					textHasToBeUpdated = true;
				}
				
				if (bitmapText.width != width) {
					bitmapText.width = width;
					textHasToBeUpdated = true;
				}
				
				if (bitmapText.height != height) {
					bitmapText.height = height;
					textHasToBeUpdated = true;
				}
				
				if (bitmapText.color != color) {
					bitmapText.color = color;
					textHasToBeUpdated = true;
				}
				
				if (oldHasOutline != hasOutline) {
					oldHasOutline = hasOutline;
					outlineParamsHaveToBeUpdated = true;
				}
	
				if (oldOutlineColor != outlineColor) {
					oldOutlineColor = outlineColor;
					outlineParamsHaveToBeUpdated = true;
				}
				
				if (oldUseCustomFontParams != customFontParams) {
					oldUseCustomFontParams = customFontParams;
					outlineParamsHaveToBeUpdated = true;
				}
			}
			
			if (UIOptions.instance.useDistanceFieldFonts)
			{
				// With custom parameters, the thresholds and outline are written to every material
				// every frame, whether or not they changed.
				if (customFontParams)
				{
					if (materials != null) {
						for (int i = 0; i < materials.Length; ++i) {
							materials[i].SetFloat("_AlphaMin", distFieldAlphaMin);
							materials[i].SetFloat("_AlphaMax", distFieldAlphaMax);
							if (hasOutline) {
								materials[i].SetFloat("_OutlineAlphaMin",  distFieldOutlineMin);
								materials[i].SetFloat("_OutlineAlphaMax",  distFieldOutlineMax);
								materials[i].SetColor("_OutlineColor", outlineColor);
							} else {
								materials[i].SetFloat("_OutlineAlphaMin",  0.0f);
								materials[i].SetFloat("_OutlineAlphaMax",  0.0f);
								materials[i].SetColor("_OutlineColor", Color.white);
							}
						}
					}
				}
				else if (outlineParamsHaveToBeUpdated)
				{
					// Without custom parameters, a change to the outline or to the custom flag
					// rebuilds the materials from UIOptions values.
					UpdateTexture(fontTextures,controlTextures);
				}
			}
			
			// A font change rebuilds the mesh as well, because the glyphs and textures it uses
			// have changed.
			if (fontHasToBeUpdated) {
				UpdateFont();
				if (fontInitialized) {
					UpdateTextMesh();
				}
			}
			
			if (textHasToBeUpdated && fontInitialized) {
				UpdateTextMesh();
			}
		}
}
