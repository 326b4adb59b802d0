/*
 * Builds and maintains a single-sprite Unity mesh for the UI. Static setup creates a dedicated
 * orthographic Hud camera and the template materials. The Create factories make a GameObject
 * carrying a renderer, a filter and this component, and Setup picks one material per texture,
 * sharing them through a descriptor-keyed cache with texture reference counts when batching is on.
 * Each mesh owns one sprite (plain quad, skewed quad, nine-slice grid, pie or bitmap text), whose
 * geometry the Calc methods write into CPU-side vertex, UV, color and index arrays. Setters change
 * the sprite and raise dirty flags, and LateUpdate copies only what changed into the Unity Mesh;
 * text layout is deferred to that point through textSpritesNeedUpdate. Initialize must run before
 * any Create call, because Setup and the factories read the static uiSystem and template
 * materials.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Frontend/UI Sprite Mesh")]
public class UISpriteMesh : MonoBehaviour
{
    /// <summary>
    /// When true, the object stays off the Hud layer and its materials come from the main-camera
    /// variants. Its mesh bounds are also placed in front of Camera.main, when there is one,
    /// instead of being recalculated.
    /// </summary>
    protected bool renderInMainCamera;
    /// <summary>
    /// Holds one entry per material slot. Every entry holds one count in
    /// uiSystem.texReferenceCount, which is released through RemoveTextureReference when textures
    /// are swapped or the mesh is destroyed.
    /// </summary>
    internal Texture2D[] curTextures = new Texture2D[1];
    /// <summary>
    /// Parallel to curTextures. With batching on, these are shared instances from
    /// uiSystem.spriteMaterials; otherwise they are private copies made for this mesh.
    /// </summary>
    protected Material[] materials = new Material[1];
    /// <summary>
    /// The MeshFilter's mesh, fetched once in Setup, rewritten by LateUpdate and freed by Destroy.
    /// </summary>
    protected Mesh mesh;

    protected int numVertices; //the actual total of vertices for the internal sprite(s) that make up this geometry
    /// <summary>
    /// Holds an index count, not a triangle count: a plain quad stores 2 * 3 = 6 here.
    /// </summary>
    protected int numTriangles;

    /// <summary>
    /// Set by any change to the CPU arrays; LateUpdate returns early while it is false.
    /// </summary>
    protected bool meshIsDirty;
    /// <summary>
    /// Cached in Setup and used by the clipping and hit-test methods to move between world
    /// coordinates and sprite-local ones.
    /// </summary>
    internal Transform curTransform;

    /*the following flags determine whether the
     internal arrays(vertices, uvs, etc) have changed  */
    protected bool vertsChanged;
    protected bool uvsChanged;
    protected bool colorsChanged;
    /// <summary>
    /// Forces LateUpdate to clear the mesh and reassign every array, which is needed whenever array
    /// lengths or indices change.
    /// </summary>
    protected bool vertCountChanged;
    protected bool updateBounds;
    /// <summary>
    /// Starts true so a text sprite lays itself out on its first LateUpdate; text geometry is never
    /// built synchronously.
    /// </summary>
    protected bool textSpritesNeedUpdate = true;
    /// <summary>
    /// Frame number of the last UpdateWorldObjects call made from this mesh's LateUpdate, so each
    /// mesh triggers it at most once per frame.
    /// </summary>
    public int lastWorldUpdateFrame;
    
    /// <summary>
    /// Resources path that Initialize loads into DistanceFieldShader.
    /// </summary>
    public const string distanceFieldShaderResLoc = "common/FRG_DistanceField";
    public static Shader DistanceFieldShader;
    /// <summary>
    /// Loaded from Resources in Initialize. The text-effect shaders are used directly by Setup,
    /// while the main-camera ones are only reached through the template materials built from them.
    /// </summary>
    static Shader TextEffectShader;
    static Shader TextEffectMainCamShader;
    static Shader TransparentMainCamShader;
    static Shader FontMainCamShader;

    /// <summary>
    /// The UI camera and its GameObject are created once by Initialize and parented under uiRoot.
    /// </summary>
    public static GameObject uiCameraObj;
    public static Camera uiCamera;
    /// <summary>
    /// Template materials. Setup and SetTexture copy them with new Material(template) rather than
    /// using them directly, so per-mesh textures and parameters stay out of the templates.
    /// </summary>
    public static Material uiDistanceFieldMaterial;
    public static Material uiFontMaterial;
    public static Material uiTransparentMaterial;
    public static Material uiFontMaterialMain;
    public static Material uiTransparentMaterialMain;
    /// <summary>
    /// Null until Initialize runs; Initialize uses it as the guard against building the UI system
    /// twice.
    /// </summary>
    public static GameObject uiRoot;
    public static UISystem uiSystem;

	/// <summary>
	/// Inline ShaderLab source that Initialize compiles with new Material(string). It blends by
	/// source alpha, writes depth and is unlit. Its first subshader outputs twice tint times vertex
	/// color, with the texture contributing only alpha. A single-stage texture-times-vertex-color
	/// subshader is the fallback.
	/// </summary>
	public static string fontShaderCode = @"
Shader ""Particles/Font alpha blended Z-enabled"" {
Properties {
	_TintColor (""Tint Color"", Color) = (0.5,0.5,0.5,0.5)
	_MainTex (""Particle Texture"", 2D) = ""white"" {}
}
	
Category {
     	Tags { ""Queue"" = ""Transparent"" } 
	// Blend SrcAlpha OneMinusSrcAlpha
    Blend SrcAlpha OneMinusSrcAlpha
	ColorMask RGB
	Cull Back Lighting Off ZWrite On Fog { Mode Off Color (0,0,0,0) }
	BindChannels {
		Bind ""Color"", color
		Bind ""Vertex"", vertex
		Bind ""TexCoord"", texcoord
	}

	SubShader {
		Pass {
			SetTexture [_MainTex] {
				constantColor [_TintColor]
				combine constant * primary
			}
			SetTexture [_MainTex] {
				combine previous DOUBLE, previous * texture DOUBLE
			}
		}
	}
	
	// ---- Single texture cards (does not do color tint)
	SubShader {
		Pass {
			SetTexture [_MainTex] {
				combine texture * primary
			}
		}
	}
}
}
";

	/// <summary>
	/// Same pipeline as fontShaderCode, except that the second stage multiplies the texture into
	/// both color and alpha, so image sprites keep their texture colors.
	/// </summary>
	public static string transparentShaderCode = @"
Shader ""Particles/Alpha Blended Z-enabled"" {
Properties {
	_TintColor (""Tint Color"", Color) = (0.5,0.5,0.5,0.5)
	_MainTex (""Particle Texture"", 2D) = ""white"" {}
}
	
Category {
     	Tags { ""Queue"" = ""Transparent"" } 
	// Blend SrcAlpha OneMinusSrcAlpha
    Blend SrcAlpha OneMinusSrcAlpha
	ColorMask RGB
	Cull Back Lighting Off ZWrite On Fog { Mode Off Color (0,0,0,0) }
	BindChannels {
		Bind ""Color"", color
		Bind ""Vertex"", vertex
		Bind ""TexCoord"", texcoord
	}

	SubShader {
		Pass {
			SetTexture [_MainTex] {
				constantColor [_TintColor]
				combine constant * primary
			}
			SetTexture [_MainTex] {
				combine texture * previous DOUBLE
			}
		}
	}
	
	// ---- Single texture cards (does not do color tint)
	SubShader {
		Pass {
			SetTexture [_MainTex] {
				combine texture * primary
			}
		}
	}
}
}
";
   
	
    /// <summary>
    /// The only sprite this mesh draws. Its concrete type selects every geometry branch below, and
    /// each Get*Sprite or ReplaceSprite call overwrites it.
    /// </summary>
    protected UIImageSprite sprite;

    
    /// <summary>
    /// These arrays start empty. ResizeSpriteBuffer sizes them to GetNumVertices entries, and text
    /// sprites may leave them longer than the visible character count needs.
    /// </summary>
    protected Vector3[] vertices = new Vector3[0];
    /// <summary>
    /// Holds one index array per submesh; only text spread over several font pages uses more than
    /// one.
    /// </summary>
    protected int[][] tris = new int[][] {new int[0]};
    protected Vector2[] UVs = new Vector2[0];
    protected Color[] colors = new Color[0];
    
    /// <summary>
    /// Stamped at the end of each LateUpdate that uploads changes, and exported by GetMeshDataCopy.
    /// </summary>
    public DateTime lastUpdate = DateTime.Now;

    /// <summary>
    /// Registry of the meshes made through Create. Destroy removes entries, and Initialize replaces
    /// the whole list.
    /// </summary>
    public static List<UISpriteMesh> allMeshes = new List<UISpriteMesh>();

    /// <summary>
    /// Initialization for UI system
    /// </summary>
    public static void Initialize()
    {
        // Makes the method idempotent: once uiRoot exists, later calls return without rebuilding
        // the camera, materials or caches.
        if (uiRoot != null)
        {
            return;
        }

        // UISystem.instance must already exist, since every following step reads its settings or
        // replaces its dictionaries.
        uiSystem = UISystem.instance;

        uiRoot = new GameObject("UI Root");
        if (uiSystem.isPersistent)
        {
            GameObject.DontDestroyOnLoad(uiRoot);
        }
        // Fresh registries and caches; any meshes listed before are forgotten here, not destroyed.
        allMeshes = new List<UISpriteMesh>();

        uiSystem.spriteMaterials = new Dictionary<SpriteMaterialDesc, Material>();
        uiSystem.texReferenceCount = new Dictionary<Texture2D, int>();

        uiCameraObj = InitUICamera();
        uiCameraObj.transform.parent = uiRoot.transform;
        uiCamera = uiCameraObj.camera;
        
		// The shader loads must come before the materials that are built from them below.
		DistanceFieldShader = Util.ResourcesLoad(distanceFieldShaderResLoc, typeof(Shader)) as Shader;
		TextEffectShader = Util.ResourcesLoad("common/FRGFontMobile", typeof(Shader)) as Shader;
		TransparentMainCamShader = Util.ResourcesLoad("common/FRGUI_MainCam", typeof(Shader)) as Shader;
		FontMainCamShader = Util.ResourcesLoad("common/FRGFont_MainCam", typeof(Shader)) as Shader;
		TextEffectMainCamShader = Util.ResourcesLoad("common/FRGFontEffect_MainCam", typeof(Shader)) as Shader;
		
		// These materials are templates for Setup and SetTexture. The inline-source ones serve the
		// Hud camera, and the ...Main ones serve meshes drawn by the main camera.
		uiDistanceFieldMaterial = new Material(DistanceFieldShader);
		uiFontMaterial = new Material(fontShaderCode);
        uiTransparentMaterial = new Material(transparentShaderCode);
        uiTransparentMaterialMain = new Material(TransparentMainCamShader);
        uiFontMaterialMain = new Material(FontMainCamShader);
		
        // 3000 is Unity's Transparent queue, so main-camera UI draws after opaque scene geometry.
        uiTransparentMaterialMain.renderQueue = 3000;
        uiFontMaterialMain.renderQueue = 3000;
        // _OrthoP starts as the identity matrix; ApplyCameraChanges later copies the UI camera's
        // projection into the cached main-camera materials.
        uiTransparentMaterialMain.SetMatrix("_OrthoP", Matrix4x4.identity);
        uiFontMaterial.SetMatrix("_OrthoP", Matrix4x4.identity);
    }

    /// <summary>
    /// Builds an orthographic camera in which one world unit is one GUI pixel vertically. It clears
    /// only depth, so it draws over whatever rendered before it.
    /// </summary>
    public static GameObject InitUICamera()
    {
        GameObject obj = new GameObject("UI Camera", new Type[] { typeof(Camera) });
        Camera cam = obj.camera;
        // cam.rect is still the new camera's default full viewport here. With Screen.width 1024
        // and guiHeight 768 the camera sits at (512, 384), so with orthographicSize 384 it sees
        // world y 0..768.
        float x = Screen.width / 2.0f - (Screen.width * cam.rect.xMin);
        float y = uiSystem.guiHeight / 2.0f + (uiSystem.guiHeight * cam.rect.yMin);
        
        // On Direct3D devices the camera is nudged half a unit right and down, which aligns texel
        // centers with pixel centers.
        if(SystemInfo.graphicsDeviceVersion.StartsWith("Direct"))
        {
            x += 0.5f;
            y -= 0.5f;
        }
        obj.transform.position = new Vector3(x, y, 0);
        // The depth-only clear keeps the scene image underneath, and depth 50 orders this camera
        // after cameras with lower depth.
        cam.clearFlags = CameraClearFlags.Depth;
        cam.nearClipPlane = 0.3f;
        cam.farClipPlane = 500.0f;
        cam.depth = 50;
        cam.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);

        cam.orthographic = true;
        cam.orthographicSize = uiSystem.guiHeight / 2.0f * cam.rect.height;
        // Only the Hud layer is drawn, which matches the layer Create assigns to meshes that are
        // not rendered in the main camera.
        cam.cullingMask = 1 << LayerMask.NameToLayer("Hud");        
        return obj;
    }

    /// <summary>
    /// Empties the shared material cache and the reference counts without destroying the materials,
    /// so meshes keep rendering with the instances they already hold.
    /// </summary>
    public static void ClearMaterials()
    {
        uiSystem.spriteMaterials.Clear();
        uiSystem.texReferenceCount.Clear();
    }
	
    /// <summary>
    /// Call this after the UI camera's projection changes: it copies the projection into _OrthoP of
    /// every cached main-camera material. Materials made outside the cache, such as those Setup
    /// builds with batching off, are not updated.
    /// </summary>
    public static void ApplyCameraChanges()
    {
        Matrix4x4 mat = uiCamera.projectionMatrix;
        foreach (SpriteMaterialDesc desc in uiSystem.spriteMaterials.Keys)
        {
            if (desc.usingMainCamera)
            {
                Material mat2 = uiSystem.spriteMaterials[desc];
                if (mat2 != null)
                {
                    mat2.SetMatrix("_OrthoP", mat);
                }
            }
        }
    }
    
    /// <summary>
    /// The convenience overloads all forward to the full Create with white colors, no overlay, unit
    /// scale and zero offset. Passing no font name selects image materials.
    /// </summary>
    public static UISpriteMesh Create(Transform parentTransform, string name, Texture2D tex, bool renderInMainCamera)
    {
        return Create(parentTransform, name, new Texture2D[] { tex }, null, null, false, Color.white, Color.white, null, Vector2.one, Vector2.zero, renderInMainCamera);
    }

    public static UISpriteMesh Create(Transform parentTransform, string name, string fontName, Texture2D[] textures, Texture2D[] controlTextures, bool renderInMainCamera)
    {
        return Create(parentTransform, name, textures, controlTextures, fontName, false, Color.white, Color.white, null, Vector2.one, Vector2.zero, renderInMainCamera);
    }

    public static UISpriteMesh Create(Transform parentTransform, string name, Texture2D tex, string fontName, bool renderInMainCamera)
    {
        return Create(parentTransform, name, new Texture2D[]{ tex }, null, fontName, false, Color.white, Color.white, null, Vector2.one, Vector2.zero, renderInMainCamera);
    }

    /// <summary>
    /// Makes a GameObject named "Sprite &lt;name&gt;" with MeshRenderer, MeshFilter and this
    /// component, configures its materials through Setup and registers it. The returned mesh has no
    /// sprite until a Get*Sprite call.
    /// </summary>
    public static UISpriteMesh Create(Transform parentTransform, string name, Texture2D[] textures, Texture2D[] controlTextures, string fontName, bool hasTextEffect, Color underlayColor, Color overlayColor, Texture2D overlayTexture, Vector2 textureScale, Vector2 textureOffset, bool renderInMainCamera)
    {
        GameObject obj = new GameObject("Sprite " + name, new Type[] { typeof(MeshRenderer), typeof(MeshFilter), typeof(UISpriteMesh) });
        // Persistent UI survives scene loads, matching uiRoot in Initialize.
        if (uiSystem.isPersistent)
        {
            GameObject.DontDestroyOnLoad(obj);
        }
        // Main-camera meshes keep the default layer, so the Hud-only UI camera skips them.
        if (!renderInMainCamera)
        {
            obj.layer = LayerMask.NameToLayer("Hud");
        }
        UISpriteMesh mesh = (UISpriteMesh)obj.GetComponent(typeof(UISpriteMesh));
        mesh.Setup(parentTransform, textures, controlTextures, fontName, hasTextEffect, underlayColor, overlayColor, overlayTexture, textureScale, textureOffset, renderInMainCamera);
        // The mesh is registered only after Setup returns, and Destroy removes it again.
        allMeshes.Add(mesh);

        return mesh;
    }

    /// <summary>
    /// The image factories follow one pattern: texCoords cover the whole texture, the sprite is
    /// built at depth 1, and then the requested depth is applied through the returned sprite.
    /// </summary>
    public static UISprite CreatePieSprite(Transform parentTransform, string name, Texture2D tex, Color color, float x, float y, int w, int h, float depth, bool renderInMainCamera)
    {
        UISpriteMesh mesh = Create(parentTransform, name, tex, renderInMainCamera);
        UISprite sprite = mesh.GetPieSprite(new Rect(x, y, w, h), new Rect(0, 0, tex.width, tex.height), color, 1);
        sprite.SetDepth(depth);
        return sprite;
    }

    /// <summary>
    /// The pixel offsets inset the four corners horizontally; offsetUV decides whether the texture
    /// follows the inset, as handled in CalcSpriteUVs.
    /// </summary>
    public static UISprite CreateSkewedSprite(Transform parentTransform, string name, Texture2D tex, Color color, float x, float y, int w, int h, float depth, float offsetTopLeft, float offsetBottomLeft, float offsetTopRight, float offsetBottomRight, bool offsetUV, bool renderInMainCamera)
    {
        UISpriteMesh mesh = Create(parentTransform, name, tex, renderInMainCamera);
        UISprite sprite = mesh.GetSkewedSprite(new Rect(x, y, w, h), new Rect(0, 0, tex.width, tex.height), color, offsetTopLeft, offsetBottomLeft, offsetTopRight, offsetBottomRight, offsetUV, 1);
        sprite.SetDepth(depth);
        return sprite;
    }

    public static UISprite CreateSprite(Transform parentTransform, string name, Texture2D tex, Color color, Rect screenCoords, Rect texCoords, float depth, bool renderInMainCamera)
    {
        UISpriteMesh mesh = Create(parentTransform, name, tex, renderInMainCamera);
        UISprite sprite = mesh.GetSprite(screenCoords, texCoords, color, 1);
        sprite.SetDepth(depth);
        return sprite;
    }

    public static UISprite CreateSprite(Transform parentTransform, string name, Texture2D tex, Color color, int x, int y, int w, int h, float depth, bool renderInMainCamera)
    {
        UISpriteMesh mesh = Create(parentTransform, name, tex, renderInMainCamera);
        UISprite sprite = mesh.GetSprite(new Rect(x, y, w, h), new Rect(0, 0, tex.width, tex.height), color, 1);
        sprite.SetDepth(depth);
        return sprite;
    }

    /// <summary>
    /// Borders are in pixels and apply both to the screen size and to the texture, so the corners
    /// keep their texel size while the middle stretches.
    /// </summary>
    public static UISprite CreateScale9GridSprite(Transform parentTransform, string name, Texture2D tex, Color color, int x, int y, int w, int h, float depth, int borderLeft, int borderRight, int borderTop, int borderBottom, bool renderInMainCamera)
    {
        UISpriteMesh mesh = Create(parentTransform, name, tex, renderInMainCamera);
        UISprite sprite = mesh.GetScale9GridSprite(new Rect(x, y, w, h), new Rect(0, 0, tex.width, tex.height), color, 1, borderLeft, borderRight, borderTop, borderBottom);
        sprite.SetDepth(depth);
        return sprite;
    }

	/// <summary>
	/// Text factory that resolves the font from XML through BitmapFontManager and builds materials
	/// from the font's control textures rather than the passed ones. The rect's x and y are not
	/// applied to the transform here, because GetTextSprite does not move it.
	/// </summary>
	public static UISprite CreateSprite(Transform parentTransform, string name, TextAsset fontXml, Texture2D[] fontTextures, Texture2D[] controlTextures, int[] pageToTextureMapping, string fontName, float actualFontSize, string text, Color color, int x, int y, int w, int h, float textWidth, float textHeight, TextAnchor anchor, TextAlignment align, TextStyle[] styles, float depth, bool hasTextEffect, Color underlayColor, Color overlayColor, Texture2D overlayTexture, Vector2 overlayTexScale, Vector2 overlayTexOffset, bool renderInMainCamera)
	{		
	    BitmapFontDesc font = BitmapFontManager.GetFont(fontXml, fontTextures, controlTextures, pageToTextureMapping);
	    UISpriteMesh mesh = Create(parentTransform, name, fontTextures, font.controlTextures, fontName, hasTextEffect, underlayColor, overlayColor, overlayTexture, overlayTexScale, overlayTexOffset, renderInMainCamera);
	    UISprite sprite = mesh.GetTextSprite(font, text, actualFontSize, fontName, new Rect(x, y, w, h), textWidth, textHeight, anchor, align, color, styles, depth);
	
	    return sprite;
	}
	
	/// <summary>
	/// Same as the XML overload, but it resolves the font from preloaded data through the manager
	/// instance.
	/// </summary>
	public static UISprite CreateSprite(Transform parentTransform, string name, BitmapFontData fontData, Texture2D[] fontTextures, Texture2D[] controlTextures, int[] pageToTextureMapping, string fontName, float actualFontSize, string text, Color color, int x, int y, int w, int h, float textWidth, float textHeight, TextAnchor anchor, TextAlignment align, TextStyle[] styles, float depth, bool hasTextEffect, Color underlayColor, Color overlayColor, Texture2D overlayTexture, Vector2 overlayTexScale, Vector2 overlayTexOffset, bool renderInMainCamera)
	{		
	    BitmapFontDesc font = BitmapFontManager.instance.GetFont(fontData, fontTextures, controlTextures, pageToTextureMapping);
	    UISpriteMesh mesh = Create(parentTransform, name, fontTextures, font.controlTextures, fontName, hasTextEffect, underlayColor, overlayColor, overlayTexture, overlayTexScale, overlayTexOffset, renderInMainCamera);
	    UISprite sprite = mesh.GetTextSprite(font, text, actualFontSize, fontName, new Rect(x, y, w, h), textWidth, textHeight, anchor, align, color, styles, depth);
	
	    return sprite;
	}

    /// <summary>
    /// Builds a text sprite from an existing font and text description. CloneSprite uses it,
    /// copying layout settings from the source sprite's textDesc.
    /// </summary>
    public static UISprite CreateSprite(Transform parentTransform, string name, BitmapFontDesc font, string fontName, string text, float fontScale, Color color, Rect screenCoords, BitmapText textDesc, float depth, bool renderInMainCamera)
    {
        UISpriteMesh mesh = Create(parentTransform, name, fontName, font.textures, font.controlTextures, renderInMainCamera);
        UISprite sprite = mesh.GetTextSprite(font, text, fontScale, fontName, screenCoords, textDesc.width, textDesc.height, textDesc.anchor, textDesc.align, color, textDesc.styles, depth);
        
        return sprite;
    }

    void Setup(Transform parentTransform, Texture2D[] textures, Texture2D[] controlTextures, string fontName, bool hasTextEffect, 
               Color underlayColor, Color overlayColor, Texture2D overlayTexture, Vector2 textureScale, Vector2 textureOffset, bool useMainCamera)
    {
        // A null texture array leaves the component unconfigured, with no parent change, no
        // materials and no mesh reference.
        if (textures == null)
        {
            return;
        }
        // The object is reparented and reset to the parent's origin; the Get*Sprite methods then
        // place it.
        curTransform = transform;
        curTransform.parent = parentTransform;
        curTransform.localPosition = Vector3.zero;
        // Releases references held from an earlier Setup first. On a fresh component, curTextures
        // is a one-slot array holding null, which RemoveTextureReference ignores.
        if (curTextures != null)
        {
            for (int i = 0; i < curTextures.Length; i++)
            {
                RemoveTextureReference(curTextures[i]);
            }
        }
        // The array is cloned so later changes to the caller's array don't alter this mesh's
        // texture list.
        curTextures = (Texture2D[]) textures.Clone();
        materials = new Material[textures.Length];
        renderInMainCamera = useMainCamera;
        // Counts once per array entry, so a texture listed twice gets two counts and Destroy
        // releases both.
        for (int i = 0; i < textures.Length; i++)
        {
            if (uiSystem.texReferenceCount.ContainsKey(textures[i]))
            {
                int count = uiSystem.texReferenceCount[textures[i]];
                count++;
                uiSystem.texReferenceCount[textures[i]] = count;
            }
            else
            {
                uiSystem.texReferenceCount[textures[i]] = 1;
            }
        }
        
        // Any non-empty font name selects font materials. The distance-field setting comes from
        // UIOptions and applies only to fonts.
        bool isFont = !string.IsNullOrEmpty(fontName);
        bool usingDistFieldFont = UIOptions.instance.useDistanceFieldFonts;
        
        UIFontFaceDesc fontFaceDesc = null;
        if(isFont && usingDistFieldFont)
        {
            fontFaceDesc = UIOptions.instance.GetDistanceFieldFontDesc(fontName);
        }

        // Each texture gets its own material slot, so a multi-page font yields one submesh
        // material per page.
        for (int i = 0; i < textures.Length; i++)
        {
            Material mat;
            // On the batching path, materials are looked up by a descriptor of texture, camera and
            // effect settings. Meshes whose descriptors compare equal share one instance.
            if (uiSystem.useUnityBatching)
            {
				SpriteMaterialDesc matDesc = new SpriteMaterialDesc();
                matDesc.mainTexture = textures[i];
                matDesc.usingMainCamera = useMainCamera;
                
				// Distance-field thresholds become part of the key, so two fonts on the same atlas
				// with different settings get different materials.
				if(isFont && usingDistFieldFont) {
                    matDesc.distFieldAlphaMin = fontFaceDesc.distFieldAlphaMin;
                    matDesc.distFieldAlphaMax = fontFaceDesc.distFieldAlphaMax;
                    matDesc.distFieldOutlineMin = fontFaceDesc.distFieldOutlineMin;
                    matDesc.distFieldOutlineMax = fontFaceDesc.distFieldOutlineMax;
				}
				
                // Effect colors and overlay settings enter the key only when an effect is
                // requested; otherwise they stay at the descriptor defaults.
                if (hasTextEffect)
                {
                    matDesc.underlayColor = underlayColor;
                    matDesc.overlayColor = overlayColor;
                    matDesc.overlayTexture = overlayTexture;
                    matDesc.textureScale = textureScale;
                    matDesc.textureOffset = textureOffset;
                }

                if (!uiSystem.spriteMaterials.ContainsKey(matDesc))
                {
                    // Priority order: a text effect without distance-field fonts comes first, then
                    // main-camera materials, then Hud materials.
                    if (hasTextEffect && !usingDistFieldFont)
                    {
                        if (useMainCamera)
                        {
                            // Main-camera variants need the _OrthoP matrix and the transparent
                            // queue, like the templates built in Initialize.
                            mat = new Material(TextEffectMainCamShader);
                            mat.SetMatrix("_OrthoP", Matrix4x4.identity);
                            mat.renderQueue = 3000;
                        }
                        else
                        {
                            mat = new Material(TextEffectShader);
                        }
                        mat.SetColor("_UnderlayCol", underlayColor);
                        mat.SetColor("_OverlayCol", overlayColor);
                        mat.SetTexture("_OverlayTex", overlayTexture);
                        mat.SetTextureScale("_OverlayTex", textureScale);
                        mat.SetTextureOffset("_OverlayTex", textureOffset);
                    }
                    else if (useMainCamera)
                    {
                        // Both font branches copy the same main-camera font template;
                        // distance-field fonts get no separate main-camera material here.
                        if (isFont)
                        {
                            if (usingDistFieldFont)
                            {
                                mat = new Material(uiFontMaterialMain);
                            }
                            else
                            {
                                mat = new Material(uiFontMaterialMain);
                            }
                        }
                        else
                        {
                            mat = new Material(uiTransparentMaterialMain);
                        }
                        mat.renderQueue = 3000;
                        mat.mainTexture = textures[i];
                    }
                    else
                    {
                        if (isFont)
                        {
                            if(usingDistFieldFont)
                            {
                                mat = new Material(uiDistanceFieldMaterial);
                            }
                            else
                            {
                                mat = new Material(uiFontMaterial);
                            }
                        }
                        else
                        {
                            mat = new Material(uiTransparentMaterial);
                        }
                        
						// For distance-field fonts on the Hud camera, the i-th control texture
						// pairs with the i-th page texture. With an effect, the outline thresholds
						// come from the descriptor and the outline color is underlayColor. Without
						// one, the outline thresholds are zeroed and the color is white.
						if(isFont && usingDistFieldFont) 
						{
							if (controlTextures != null) mat.SetTexture("_ControlTex", controlTextures[i]);

                            if (hasTextEffect)
                            {
                                mat.SetFloat("_AlphaMin", matDesc.distFieldAlphaMin);
                                mat.SetFloat("_AlphaMax", matDesc.distFieldAlphaMax);
                                mat.SetFloat("_OutlineAlphaMin", matDesc.distFieldOutlineMin);
                                mat.SetFloat("_OutlineAlphaMax", matDesc.distFieldOutlineMax);
                                mat.SetColor("_OutlineColor", underlayColor);
                            }
                            else
                            {
                                mat.SetFloat("_AlphaMin", matDesc.distFieldAlphaMin);
                                mat.SetFloat("_AlphaMax", matDesc.distFieldAlphaMax);
                                mat.SetFloat("_OutlineAlphaMin", 0);
                                mat.SetFloat("_OutlineAlphaMax", 0);
                                mat.SetColor("_OutlineColor", Color.white);
                            }
						}
                    }
                    mat.mainTexture = textures[i];
                    // Stored under the descriptor so later meshes reuse it. RemoveTextureReference
                    // destroys it when the texture's count reaches zero.
                    uiSystem.spriteMaterials.Add(matDesc, mat);
                }
                else
                {
                    mat = uiSystem.spriteMaterials[matDesc];
                }
                materials[i] = mat;                
            }
            else
            {
                // The non-batching path repeats the same choice, but every mesh gets private
                // materials. These never enter spriteMaterials, so reference counting does not
                // destroy them.
                if (hasTextEffect && !usingDistFieldFont)
                {
                    if (useMainCamera)
                    {
                        mat = new Material(TextEffectMainCamShader);
                        mat.SetMatrix("_OrthoP", Matrix4x4.identity);
                        mat.renderQueue = 3000;
                       }
                    else
                    {
                        mat = new Material(TextEffectShader);
                    }
                    mat.SetColor("_UnderlayCol", underlayColor);
                    mat.SetColor("_OverlayCol", overlayColor);
                    mat.SetTexture("_OverlayTex", overlayTexture);
                    mat.SetTextureScale("_OverlayTex", textureScale);
                    mat.SetTextureOffset("_OverlayTex", textureOffset);
                }
                else if (useMainCamera)
                {
                    if (isFont)
                    {
                        if (usingDistFieldFont)
                        {
                            mat = new Material(uiFontMaterialMain);
                        }
                        else
                        {
                            mat = new Material(uiFontMaterialMain);
                        }
                    }
                    else
                    {
                        mat = new Material(uiTransparentMaterialMain);
                    }
                    mat.renderQueue = 3000;
                }
                else
                {                    
                    if (isFont)
                    {
                        if(usingDistFieldFont)
                        {
                            mat = new Material(uiDistanceFieldMaterial);
                        }
                        else 
                        {
                            mat = new Material(uiFontMaterial);
                        }
                    }
                    else 
                    {
                        mat = new Material(uiTransparentMaterial);
                    }
                    
					// Reads the thresholds from fontFaceDesc directly, since no descriptor is
					// built on this path.
					if(isFont && usingDistFieldFont) 
					{
						if (controlTextures != null) mat.SetTexture("_ControlTex", controlTextures[i]);
                        if (hasTextEffect)
                        {
                            mat.SetFloat("_AlphaMin", fontFaceDesc.distFieldAlphaMin);
                            mat.SetFloat("_AlphaMax", fontFaceDesc.distFieldAlphaMax);
                            mat.SetFloat("_OutlineAlphaMin", fontFaceDesc.distFieldOutlineMin);
                            mat.SetFloat("_OutlineAlphaMax", fontFaceDesc.distFieldOutlineMax);
                            mat.SetColor("_OutlineColor", underlayColor);
                        }
                        else
                        {
                            mat.SetFloat("_AlphaMin", fontFaceDesc.distFieldAlphaMin);
                            mat.SetFloat("_AlphaMax", fontFaceDesc.distFieldAlphaMax);
                            mat.SetFloat("_OutlineAlphaMin", 0);
                            mat.SetFloat("_OutlineAlphaMax", 0);
                            mat.SetColor("_OutlineColor", Color.white);                            
                        }
					}
                }
                mat.mainTexture = textures[i];
                materials[i] = mat;
            }
        }

        // Materials are assigned as a whole array, so each submesh index matches a texture index.
        MeshFilter spriteFilter = (MeshFilter)GetComponent(typeof(MeshFilter));
        MeshRenderer spriteRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
        spriteRenderer.receiveShadows = false;
        spriteRenderer.castShadows = false;
        renderer.materials = materials;
        // Reading MeshFilter.mesh gives this object its own mesh instance, which LateUpdate writes
        // and Destroy frees.
        mesh = spriteFilter.mesh;
        if (uiSystem.isPersistent)
        {
            GameObject.DontDestroyOnLoad(spriteFilter.mesh);
        }        
    }

    /// <summary>
    /// Decrements a texture's count; when it reaches zero, it drops the entry and destroys every
    /// cached material whose main texture is that texture. It returns true only in that last case.
    /// A null texture, an unknown texture or a missing system returns false and changes nothing.
    /// </summary>
    public static bool RemoveTextureReference(Texture2D texture)
    {
        if (texture != null && uiSystem != null && uiSystem.texReferenceCount != null && uiSystem.texReferenceCount.ContainsKey(texture))
        {
            int count = uiSystem.texReferenceCount[texture];
            count--;
            if (count <= 0)
            {
                uiSystem.texReferenceCount.Remove(texture);
                
                // Keys are collected first, because removing from a dictionary while enumerating
                // its keys would invalidate the enumerator.
                List<SpriteMaterialDesc> toRemove = new List<SpriteMaterialDesc>();
                foreach (SpriteMaterialDesc desc in uiSystem.spriteMaterials.Keys)
                {
                    SpriteMaterialDesc myDesc = desc;
                    if (myDesc.mainTexture == texture)
                    {
                        toRemove.Add(myDesc);
                    }                    
                }
                for (int i = 0; i < toRemove.Count; i++)
                {
                    Material mat = uiSystem.spriteMaterials[toRemove[i]];
                    // Destroy cannot be used outside play mode, so DestroyImmediate is used there.
                    if (!Application.isPlaying)
                    {
                        GameObject.DestroyImmediate(mat);
                    }
                    else
                    {
                        GameObject.Destroy(mat);
                    }
                    uiSystem.spriteMaterials.Remove(toRemove[i]);
                }
                return true;
            }
            else
            {
                uiSystem.texReferenceCount[texture] = count;
            }
        }
        return false;
    }

    /// <summary>
    /// Lets other code keep a texture's cached materials alive; each call needs a matching
    /// RemoveTextureReference.
    /// </summary>
    public static void AddTextureReference(Texture2D texture)
    {
        if (uiSystem == null)
        {
            return;
        }
        if (uiSystem.texReferenceCount.ContainsKey(texture))
        {
            int count = uiSystem.texReferenceCount[texture];
            count++;
            uiSystem.texReferenceCount[texture] = count;
        }
        else
        {
            uiSystem.texReferenceCount[texture] = 1;
        }
    }

    /// <summary>
    /// Builds a plain quad sprite and fills the buffers immediately. It then moves the transform to
    /// the rect's corner with y negated, so a larger screen y places the sprite lower.
    /// </summary>
    UIImageSprite GetSprite(Rect screenCoords, Rect texCoords, Color color, float depth)
    {
        UIImageSprite sprite = new UIImageSprite();
        sprite.spriteSize = new Vector2(screenCoords.width, screenCoords.height);
        sprite.texCoords = texCoords;
        sprite.depth = depth;
        sprite.color = color;
        sprite.owner = this;
        this.sprite = sprite;
        RecreateSprite();
        // z is preserved, so a depth set earlier survives repositioning.
        transform.localPosition = new Vector3(screenCoords.x, -screenCoords.y, transform.localPosition.z);
        return sprite;
    }

    /// <summary>
    /// Same flow as GetSprite, with the four pixel borders copied before the 16-vertex grid is
    /// built.
    /// </summary>
    UIScale9GridSprite GetScale9GridSprite(Rect screenCoords, Rect texCoords, Color color, float depth, int borderLeft, int borderRight, int borderTop, int borderBottom)
    {
        UIScale9GridSprite sprite = new UIScale9GridSprite();
        sprite.spriteSize = new Vector2(screenCoords.width, screenCoords.height);
        sprite.texCoords = texCoords;
        sprite.depth = depth;
        sprite.color = color;
        sprite.owner = this;
        sprite.borderLeft = borderLeft;
        sprite.borderRight = borderRight;
        sprite.borderBottom = borderBottom;
        sprite.borderTop = borderTop;
        this.sprite = sprite;
        RecreateSprite();
        transform.localPosition = new Vector3(screenCoords.x, -screenCoords.y, transform.localPosition.z);
        return sprite;
    }

	/// <summary>
	/// Builds a bitmap text sprite. Layout happens on the next LateUpdate, because RecreateSprite
	/// only flags text sprites.
	/// </summary>
	UIBitmapTextSprite GetTextSprite(BitmapFontDesc font, string text, float fontScale, string fontName, Rect screenCoords, float textWidth, float textHeight, TextAnchor anchor, TextAlignment align, Color color, TextStyle[] styles, float depth)
	{
	    UIBitmapTextSprite sprite = new UIBitmapTextSprite();
	    sprite.spriteSize = new Vector2(screenCoords.width, screenCoords.height);
	
	    // Text sprites keep the whole first page as texCoords; a 512x512 page gives (0, 512, 512,
	    // 512), which UpdateTextSprite turns into a zero UV shift.
	    sprite.texCoords = new Rect(0, (float)font.textures[0].height, (float)font.textures[0].width, (float)font.textures[0].height);
	    sprite.depth = depth;
	    sprite.color = color;
	    sprite.owner = this;
	    sprite.text = text;
        sprite.plainText = text;
        sprite.textDesc.anchor = anchor;
        sprite.textDesc.align = align;

        // Styles are copied one by one, so later SetColor calls edit this sprite's copies, not the
        // caller's.
        if (styles != null)
        {
            sprite.textDesc.styles = new TextStyle[styles.Length];
            for (int i = 0; i < styles.Length; ++i)
            {
                sprite.textDesc.styles[i] = new TextStyle(styles[i]);
            }
        }

        sprite.textDesc.font = font;
	    sprite.textDesc.width = textWidth;
	    sprite.textDesc.height = textHeight;
	    sprite.textDesc.fontScale = fontScale;

	    // The original size is the reference for SetScreenCoords, which scales the text by the
	    // ratio of the new size to this one.
	    sprite.originalWidth = screenCoords.width;
	    sprite.originalHeight = screenCoords.height;
	    sprite.originalFontName = fontName;

	    this.sprite = sprite;            
	    RecreateSprite();
	    return sprite;
	}

    /// <summary>
    /// The pie starts complete, with 8 slices and a full 2π angle, which gives 11 vertices and 9
    /// triangles.
    /// </summary>
    UIPieSprite GetPieSprite(Rect screenCoords, Rect texCoords, Color color, float depth)
    {
        UIPieSprite sprite = new UIPieSprite();
        sprite.spriteSize = new Vector2(screenCoords.width, screenCoords.height);
        sprite.texCoords = texCoords;
        sprite.depth = depth;
        sprite.owner = this;
        sprite.totalSlices = 8;
        sprite.currentSlice = 8;
        sprite.angle = Mathf.PI * 2.0f;
        sprite.color = color;
        this.sprite = sprite;
        RecreateSprite();
        transform.localPosition = new Vector3(screenCoords.x, -screenCoords.y, transform.localPosition.z);
        return sprite;
    }

    UISkewedSprite GetSkewedSprite(Rect screenCoords, Rect texCoords, Color color, float offsetTopLeft, float offsetBottomLeft, float offsetTopRight, float offsetBottomRight, bool offsetUV, float depth)
    {
        UISkewedSprite sprite = new UISkewedSprite();
        sprite.spriteSize = new Vector2(screenCoords.width, screenCoords.height);
        sprite.texCoords = texCoords;
        sprite.depth = depth;
        sprite.owner = this;
        sprite.color = color;
        sprite.offsetTopLeft = offsetTopLeft;
        sprite.offsetTopRight = offsetTopRight;
        sprite.offsetBottomLeft = offsetBottomLeft;
        sprite.offsetBottomRight = offsetBottomRight;
        sprite.offsetUV = offsetUV;
        this.sprite = sprite;
        RecreateSprite();
        transform.localPosition = new Vector3(screenCoords.x, -screenCoords.y, transform.localPosition.z);
        return sprite;
    }

    /// <summary>
    /// This method allows to replace an entire UIImageSprite inside of the mesh.
    /// </summary>
    public void ReplaceSprite(UIImageSprite sprite)
    {
        // The buffers are resized for the new sprite type, so replacing a quad with a nine-slice
        // grid grows the arrays from 4 to 16 vertices.
        this.sprite = sprite;
        RecreateSprite();
    }
    
    /// <summary>
    /// Sizes the CPU arrays for the current sprite. Vertex arrays are reallocated whenever the
    /// count differs. Text index arrays are reallocated only when the page count changes or a page
    /// needs more room than it has.
    /// </summary>
    private void ResizeSpriteBuffer()
    {
        numVertices = GetNumVertices();
        // Zero vertices, as with empty text, leave the old arrays as they are.
        if (numVertices != 0) 
        {
            if (vertices == null || numVertices != vertices.Length)
            {
                try
                {
                    vertices = new Vector3[numVertices];
                    UVs = new Vector2[numVertices];
                    colors = new Color[numVertices];
                }
                catch (OutOfMemoryException e)
                {
                    Util.DebugLogError(e.Message);
                    Util.DebugLogError("OutOfMemoryException");
                    Util.DebugLogError("numVertices " + numVertices);
                    System.GC.Collect();
                    vertices = new Vector3[numVertices];
                    UVs = new Vector2[numVertices];
                    colors = new Color[numVertices];
                }
                // New array lengths require a full rebuild in LateUpdate.
                meshIsDirty = true;
                vertCountChanged = true;
            }
        }
        
        // Text sprites use one submesh per font page; GetNumTrianglesPerSubmesh gives the triangle
        // counts, and each triangle needs three indices.
        if(sprite.GetType() == typeof(UIBitmapTextSprite)) {
			int[] numTrianglesPerSubmesh = GetNumTrianglesPerSubmesh();
			numTriangles = 0;
			for(int i = 0; i < numTrianglesPerSubmesh.Length; i++) 
			{
				numTriangles += numTrianglesPerSubmesh[i]*3;
			}
			if(numTriangles != 0) {
				bool needsNewSubmeshBuffers = false;
				// Example: two pages needing 10 and 4 triangles need arrays of 30 and 12. A third
				// page, or a page over its capacity, forces new arrays for every page.
				if(numTrianglesPerSubmesh.Length != tris.Length)
				{
					needsNewSubmeshBuffers = true;
				}
				else {
					for (int i = 0; i < numTrianglesPerSubmesh.Length; i++)
	            	{
	                    if (numTrianglesPerSubmesh[i] * 3 > tris[i].Length)
	                    {
							needsNewSubmeshBuffers = true;
							break;
	                    }
	            	}
				}
				if (needsNewSubmeshBuffers)
            	{
                	tris = new int[numTrianglesPerSubmesh.Length][];
                	for(int i = 0; i < numTrianglesPerSubmesh.Length; i++) 
					{
                    	tris[i] = new int[numTrianglesPerSubmesh[i]*3];
					}
				}
			}
		}
		else {
	        // Other sprites use a single submesh; a pie with 8 slices needs 9 triangles, which is
	        // 27 indices.
	        numTriangles = GetNumTriangles() * 3;
	        if (numTriangles != 0)
	        {
	            if (tris == null || numTriangles != tris.Length)
	            {
	                tris[0] = new int[numTriangles];
	                meshIsDirty = true;
	                vertCountChanged = true;
	            }
	        } 
        }
	}
    
    /// <summary>
    /// Full rebuild after the sprite object or its type-dependent counts change. Non-text geometry
    /// is computed at once. Text only sets the deferred flag, because its layout depends on
    /// textDesc and runs in LateUpdate.
    /// </summary>
    void RecreateSprite()
    {
        // Reactivates the GameObject for an enabled sprite, since Enable(false) may have turned it
        // off.
        if(sprite.isEnabled) 
		{
			gameObject.active = true;
		}
        ResizeSpriteBuffer();
        if(sprite.GetType() != typeof(UIBitmapTextSprite))
        {
        	UpdateSpriteVertices();
        	UpdateSpriteUVs();
        	UpdateSpriteColors();
        	UpdateSpriteTriangles();
        }
        else 
        {
        	textSpritesNeedUpdate = true;	
        }
    }

    /// <summary>
    /// Writes local vertex positions. Sprites grow right and down from the transform, so x runs
    /// 0..width and y runs 0..-height, and then the sprite's transformMatrix is applied.
    /// </summary>
    private void CalcSpriteVertices()
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIPieSprite))
        {
            // Vertex 0 is the center at (width/2, -height/2). Indices 1 to totalSlices+2 are rim
            // points projected onto the sprite's rectangle, not onto an ellipse.
            UIPieSprite spr = (UIPieSprite)sprite;
            float r1 = spr.spriteSize.x / 2.0f;
            float r2 = spr.spriteSize.y / 2.0f;
            Vector2 offset = new Vector2(r1, r2 - spr.spriteSize.y);
            vertices[0] = new Vector3(offset.x, offset.y, 0.0f);
            // The first rim angle is the start angle, later ones snap to slice boundaries, and any
            // past the end are clamped to it. With 8 slices, angleOffset 0 and angle 2π, i=1 gives
            // π/4 and i=8 gives 2π, while i=9 (9π/4) is clamped to 2π, so surplus rim points
            // collapse on the end.
            float sliceInc = (2.0f * Mathf.PI) / spr.totalSlices;
            float endAngle = 0;
            for (int i = 0; i < spr.totalSlices + 2; i++)
            {
                float angle = 0;
                if (spr.clockwise)
                {
                    endAngle = spr.angleOffset + spr.angle;
                    if (i == 0)
                    {
                        angle = spr.angleOffset;
                    }
                    else
                    {
                        // Subtracting Repeat(angleOffset, sliceInc) aligns the angle to a slice
                        // boundary: offset 0.1 gives 0.1 + 0.785 - 0.1 = 0.785 for i=1.
                        angle = spr.angleOffset + sliceInc - Mathf.Repeat(spr.angleOffset, sliceInc); ;
                        angle += (i - 1) * sliceInc;
                    }
                    if (angle > endAngle)
                    {
                        angle = endAngle;
                    }
                }
                else
                {
                    // The other direction starts at π - angleOffset and decreases. When that start
                    // already lies on a boundary, frac becomes a whole slice, so the next point
                    // does not repeat the start.
                    endAngle = Mathf.PI - spr.angleOffset - spr.angle;
                    if (i == 0)
                    {
                        angle = Mathf.PI - spr.angleOffset;
                    }
                    else
                    {
                        float frac = Mathf.Repeat(Mathf.PI - spr.angleOffset, sliceInc);
                        if (Mathf.Abs(frac) < 0.0001)
                        {
                            frac = sliceInc; ;
                        }
                        angle = Mathf.PI - spr.angleOffset - frac;
                        angle -= (i - 1) * sliceInc;
                    }
                    if (angle < endAngle)
                    {
                        angle = endAngle;
                    }
                }
                // Scales the direction until it touches the rectangle, with the angle measured as
                // if the rectangle were square, so π/4 lands on a corner. For 100x50 (r1 50, r2
                // 25), angle 0 gives (50, 0), π/2 gives (0, 25) and π/4 gives the corner (50, 25).
                float fracSprite = r2 / r1;
                float xv = Mathf.Cos(angle);
                float yv = Mathf.Sin(angle) * fracSprite;
                if (Mathf.Abs(xv) * fracSprite >= Mathf.Abs(yv))
                {
                    // Horizontal/vertical edge.
                    float multi = Mathf.Abs(xv / r1);
                    xv /= multi;
                    yv /= multi;
                }
                else
                {
                    // Angled edge.
                    float multi = Mathf.Abs(yv / r2);
                    xv /= multi;
                    yv /= multi;
                }
                vertices[i + 1] = new Vector3(offset.x + xv, offset.y + yv, 0);
            }
            // totalSlices + 3 covers the center plus every rim point.
            TransformVectorArray(vertices, spr.transformMatrix, 0, (spr.totalSlices + 3));
        }
        else if (spriteType == typeof(UISkewedSprite))
        {
            // Order is bottom-left, top-left, top-right, bottom-right. As assigned below, the top
            // corners are inset by the absolute bottom offsets and the bottom corners by the
            // absolute top offsets.
            UISkewedSprite spr = (UISkewedSprite)sprite;
            Vector2 topLeft = new Vector2(Mathf.Abs(spr.offsetBottomLeft), 0);
            Vector2 botLeft = new Vector2(Mathf.Abs(spr.offsetTopLeft), -spr.spriteSize.y);
            Vector2 topRight = new Vector2(spr.spriteSize.x - Mathf.Abs(spr.offsetBottomRight), 0);
            Vector2 botRight = new Vector2(spr.spriteSize.x - Mathf.Abs(spr.offsetTopRight), -spr.spriteSize.y);
            
            vertices[0] = new Vector3(botLeft.x, botLeft.y, 0);
            vertices[1] = new Vector3(topLeft.x, topLeft.y, 0);
            vertices[2] = new Vector3(topRight.x, topRight.y, 0);
            vertices[3] = new Vector3(botRight.x, botRight.y, 0);
            
            TransformVectorArray(vertices, spr.transformMatrix, 0, 4);
        }
        else if (spriteType == typeof(UIScale9GridSprite))
        {
            // Builds a 4x4 grid with rows at y -height, -height+borderBottom, -borderTop and 0,
            // and columns at x 0, borderLeft, width-borderRight and width. Indices run 0,1,4,5
            // along the bottom row, 2,3,6,7 above it, 8,9,12,13 next and 10,11,14,15 along the
            // top.
            UIScale9GridSprite spr = (UIScale9GridSprite)sprite;
            float leftExtent = 0;
            float topExtent = 0;
            float botExtent = -spr.spriteSize.y;
            float rightExtent = spr.spriteSize.x;

            vertices[0] = new Vector3(leftExtent, botExtent, 0);
            vertices[1] = new Vector3(leftExtent + spr.borderLeft, botExtent, 0);
            vertices[2] = new Vector3(leftExtent, botExtent + spr.borderBottom, 0);
            vertices[3] = new Vector3(leftExtent + spr.borderLeft, botExtent + spr.borderBottom, 0);

            vertices[5] = new Vector3(rightExtent, botExtent, 0);
            vertices[4] = new Vector3(rightExtent - spr.borderRight, botExtent, 0);
            vertices[7] = new Vector3(rightExtent, botExtent + spr.borderBottom, 0);
            vertices[6] = new Vector3(rightExtent - spr.borderRight, botExtent + spr.borderBottom, 0);

            vertices[10] = new Vector3(leftExtent, topExtent, 0);
            vertices[11] = new Vector3(leftExtent + spr.borderLeft, topExtent, 0);
            vertices[8] = new Vector3(leftExtent, topExtent - spr.borderTop, 0);
            vertices[9] = new Vector3(leftExtent + spr.borderLeft, topExtent - spr.borderTop, 0);

            vertices[15] = new Vector3(rightExtent, topExtent, 0);
            vertices[14] = new Vector3(rightExtent - spr.borderRight, topExtent, 0);
            vertices[13] = new Vector3(rightExtent, topExtent - spr.borderTop, 0);
            vertices[12] = new Vector3(rightExtent - spr.borderRight, topExtent - spr.borderTop, 0);

            TransformVectorArray(vertices, spr.transformMatrix, 0, 16);
        }
        else
        {
            // Plain quad: vertex 0 is bottom-left, 1 top-left, 2 top-right and 3 bottom-right.
            float leftExtent = 0;
            float topExtent = 0;
            float botExtent = -sprite.spriteSize.y;
            float rightExtent = sprite.spriteSize.x;

            vertices[0] = new Vector3(leftExtent, botExtent, 0);
            vertices[1] = new Vector3(leftExtent, topExtent, 0);
            vertices[2] = new Vector3(rightExtent, topExtent, 0);
            vertices[3] = new Vector3(rightExtent, botExtent, 0);
            
            TransformVectorArray(vertices, sprite.transformMatrix, 0, 4);
        }
    }

    /// <summary>
    /// texCoords are pixel rects measured from the top of the texture, while UVs are measured from
    /// the bottom, hence the 1 - y terms. For a 256x256 texture and texCoords (0, 0, 64, 32), u
    /// runs 0..0.25 and v runs 0.875..1.
    /// </summary>
    private void CalcSpriteUVs()
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIPieSprite))
        {
            // Same angle walk as the pie vertices, done in normalized texture space with the
            // center at the middle of texCoords, so each rim vertex samples the matching point of
            // the image.
            UIPieSprite spr = (UIPieSprite)sprite;            
            Texture2D t = curTextures[0];
            Rect texCoords = new Rect(spr.texCoords.xMin / t.width, spr.texCoords.yMin / t.height, spr.texCoords.width / t.width, spr.texCoords.height / t.height);

            float r1 = texCoords.width / 2.0f;
            float r2 = texCoords.height / 2.0f;
            Vector2 offsetInitial = new Vector2(texCoords.xMin + r1, 1 - texCoords.yMin - r2);
            UVs[0] = offsetInitial;
            float sliceInc = (2.0f * Mathf.PI) / spr.totalSlices;            
            float endAngle = 0;
            for (int i = 0; i < spr.totalSlices + 2; i++)
            {
                float angle = 0;
                if (spr.clockwise)
                {
                    endAngle = spr.angleOffset + spr.angle;
                    if (i == 0)
                    {
                        angle = spr.angleOffset;
                    }
                    else
                    {
                        angle = spr.angleOffset + sliceInc - Mathf.Repeat(spr.angleOffset, sliceInc); ;
                        angle += (i - 1) * sliceInc;
                    }
                    if (angle > endAngle)
                    {
                        angle = endAngle;
                    }
                }
                else
                {
                    endAngle = Mathf.PI - spr.angleOffset - spr.angle;
                    if (i == 0)
                    {
                        angle = Mathf.PI - spr.angleOffset;
                    }
                    else
                    {
                        float frac = Mathf.Repeat(Mathf.PI - spr.angleOffset, sliceInc);
                        if (Mathf.Abs(frac) < 0.0001)
                        {
                            frac = sliceInc; ;
                        }
                        angle = Mathf.PI - spr.angleOffset - frac;
                        angle -= (i - 1) * sliceInc;
                    }
                    if (angle < endAngle)
                    {
                        angle = endAngle;
                    }
                }
                float fracSprite = r2 / r1;
                float xv = Mathf.Cos(angle);
                float yv = Mathf.Sin(angle) * fracSprite;
                if (Mathf.Abs(xv) * fracSprite >= Mathf.Abs(yv))
                {
                    // Horizontal/vertical edge.
                    float multi = Mathf.Abs(xv / r1);
                    xv /= multi;
                    yv /= multi;
                }
                else
                {
                    // Angled edge.
                    float multi = Mathf.Abs(yv / r2);
                    xv /= multi;
                    yv /= multi;
                }

                UVs[i + 1] = new Vector2(offsetInitial.x + xv, offsetInitial.y + yv);
            }            
        }
        else if (spriteType == typeof(UISkewedSprite))
        {
            // Offsets are converted using the texture width, which treats sprite pixels as texels.
            UISkewedSprite spr = (UISkewedSprite)sprite;
            Texture2D t = curTextures[0];
            float uvOffsetBottomLeft = Mathf.Abs(spr.offsetBottomLeft) / t.width;
            float uvOffsetBottomRight = Mathf.Abs(spr.offsetBottomRight) / t.width;
            float uvOffsetTopLeft = Mathf.Abs(spr.offsetTopLeft) / t.width;
            float uvOffsetTopRight = Mathf.Abs(spr.offsetTopRight) / t.width;

            float uvLeft = spr.texCoords.xMin / t.width;
            float uvRight = spr.texCoords.xMax / t.width;
            float uvBottom = 1 - (spr.texCoords.yMax / t.height);
            float uvTop = 1 - (spr.texCoords.yMin / t.height);

            Vector2 topLeft = new Vector2(uvLeft, uvTop);
            Vector2 botLeft = new Vector2(uvLeft, uvBottom);
            Vector2 topRight = new Vector2(uvRight, uvTop);
            Vector2 botRight = new Vector2(uvRight, uvBottom);

            // Without offsetUV, the texture is cropped along with the inset corners; with it, the
            // full texCoords width is stretched over the skewed shape.
            if (!spr.offsetUV)
            {
                topLeft.x += uvOffsetBottomLeft;
                botLeft.x += uvOffsetTopLeft;
                topRight.x -= uvOffsetBottomRight;
                botRight.x -= uvOffsetTopRight;
            }

            UVs[0] = botLeft;
            UVs[1] = topLeft;
            UVs[2] = topRight;
            UVs[3] = botRight;
        }
        else if (spriteType == typeof(UIScale9GridSprite))
        {
            // Borders map to as many texels as screen pixels, so the four corners are never
            // scaled. Indices match the vertex grid in CalcSpriteVertices.
            UIScale9GridSprite spr = (UIScale9GridSprite)sprite;
            Texture2D t = curTextures[0];
            float oneOverTexWidth = 1.0f / t.width;
            float oneOverTexHeight = 1.0f / t.height;
            float uvLeft = spr.texCoords.xMin * oneOverTexWidth;
            float uvRight = spr.texCoords.xMax * oneOverTexWidth;
            float uvBottom = 1 - (spr.texCoords.yMax * oneOverTexHeight);
            float uvTop = 1 - (spr.texCoords.yMin * oneOverTexHeight);

            float uvBorderLeft = spr.borderLeft * oneOverTexWidth;
            float uvBorderRight = spr.borderRight * oneOverTexWidth;
            float uvBorderTop = spr.borderTop * oneOverTexHeight;
            float uvBorderBottom = spr.borderBottom * oneOverTexHeight;

            UVs[0] = new Vector2(uvLeft, uvBottom);
            UVs[1] = new Vector2(uvLeft + uvBorderLeft, uvBottom);
            UVs[2] = new Vector2(uvLeft, uvBottom + uvBorderBottom);
            UVs[3] = new Vector2(uvLeft + uvBorderLeft, uvBottom + uvBorderBottom);

            UVs[5] = new Vector2(uvRight, uvBottom);
            UVs[4] = new Vector2(uvRight - uvBorderRight, uvBottom);
            UVs[7] = new Vector2(uvRight, uvBottom + uvBorderBottom);
            UVs[6] = new Vector2(uvRight - uvBorderRight, uvBottom + uvBorderBottom);

            UVs[10] = new Vector2(uvLeft, uvTop);
            UVs[11] = new Vector2(uvLeft + uvBorderLeft, uvTop);
            UVs[8] = new Vector2(uvLeft, uvTop - uvBorderTop);
            UVs[9] = new Vector2(uvLeft + uvBorderLeft, uvTop - uvBorderTop);

            UVs[15] = new Vector2(uvRight, uvTop);
            UVs[14] = new Vector2(uvRight - uvBorderRight, uvTop);
            UVs[13] = new Vector2(uvRight, uvTop - uvBorderTop);
            UVs[12] = new Vector2(uvRight - uvBorderRight, uvTop - uvBorderTop);
        }
        else
        {
            Texture2D t = curTextures[0];
            float oneOverTexWidth = 1.0f / t.width;
            float oneOverTexHeight = 1.0f / t.height;
            float uvLeft = sprite.texCoords.xMin * oneOverTexWidth;
            float uvRight = sprite.texCoords.xMax * oneOverTexWidth;
            float uvBottom = 1 - (sprite.texCoords.yMax * oneOverTexHeight);
            float uvTop = 1 - (sprite.texCoords.yMin * oneOverTexHeight);

            UVs[0] = new Vector2(uvLeft, uvBottom);
            UVs[1] = new Vector2(uvLeft, uvTop);
            UVs[2] = new Vector2(uvRight, uvTop);
            UVs[3] = new Vector2(uvRight, uvBottom);
        }
    }

    /// <summary>
    /// Pie colors cover totalSlices + 3 vertices and get zero alpha when the sprite is disabled.
    /// Other types copy sprite.color into every active vertex regardless of the enabled flag.
    /// </summary>
    private void CalcSpriteColors()
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIPieSprite))
        {
            UIPieSprite spr = (UIPieSprite)sprite;
            for (int i = 0; i < (spr.totalSlices + 3); i++)
            {
                colors[i] = spr.color;
            }
            if (!spr.isEnabled)
            {
                for (int i = 0; i < (spr.totalSlices + 3); i++)
                {
                    colors[i].a = 0;
                }
            }
        }
        else
        {
            for (int i = 0; i < numVertices; i++)
            {
                colors[i] = sprite.color;
            }
        }
    }

    /// <summary>
    /// Fills index buffer 0 only.
    /// </summary>
    private void CalcSpriteTriangles()
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIPieSprite))
        {
            UIPieSprite spr = (UIPieSprite)sprite;            
            // Builds a fan from the center vertex. The two orientations list vertices in opposite
            // order, so the winding stays the same when the rim is walked the other way.
            if (spr.clockwise)
            {
                for (int i = 0; i < (spr.totalSlices + 1); i++)
                {
                    tris[0][i * 3] = 0;
                    tris[0][i * 3 + 1] = i + 2;
                    tris[0][i * 3 + 2] = i + 1;
                }
            }
            else
            {
                for (int i = 0; i < (spr.totalSlices + 1); i++)
                {
                    tris[0][i * 3] = 0;
                    tris[0][i * 3 + 1] = i + 1;
                    tris[0][i * 3 + 2] = i + 2;
                }
            }
        }
        else if (spriteType == typeof(UIScale9GridSprite))
        {
            // Nine quads of two triangles each over the grid from CalcSpriteVertices, bottom row
            // first. (0,2,1) and (1,2,3) form the bottom-left corner, followed by the bottom edge
            // and the bottom-right corner; the middle and top rows repeat the pattern.
            tris[0][0] = 0;
            tris[0][1] = 2;
            tris[0][2] = 1;
            tris[0][3] = 1;
            tris[0][4] = 2;
            tris[0][5] = 3;
            tris[0][6] = 1;
            tris[0][7] = 3;
            tris[0][8] = 4;
            tris[0][9] = 4;
            tris[0][10] = 3;
            tris[0][11] = 6;
            tris[0][12] = 4;
            tris[0][13] = 6;
            tris[0][14] = 5;
            tris[0][15] = 5;
            tris[0][16] = 6;
            tris[0][17] = 7;

            tris[0][18] = 2;
            tris[0][19] = 8;
            tris[0][20] = 3;
            tris[0][21] = 3;
            tris[0][22] = 8;
            tris[0][23] = 9;
            tris[0][24] = 3;
            tris[0][25] = 9;
            tris[0][26] = 6;
            tris[0][27] = 6;
            tris[0][28] = 9;
            tris[0][29] = 12;
            tris[0][30] = 6;
            tris[0][31] = 12;
            tris[0][32] = 7;
            tris[0][33] = 7;
            tris[0][34] = 12;
            tris[0][35] = 13;

            tris[0][36] = 8;
            tris[0][37] = 10;
            tris[0][38] = 9;
            tris[0][39] = 9;
            tris[0][40] = 10;
            tris[0][41] = 11;
            tris[0][42] = 9;
            tris[0][43] = 11;
            tris[0][44] = 12;
            tris[0][45] = 12;
            tris[0][46] = 11;
            tris[0][47] = 14;
            tris[0][48] = 12;
            tris[0][49] = 14;
            tris[0][50] = 13;
            tris[0][51] = 13;
            tris[0][52] = 14;
            tris[0][53] = 15;
        }
        else
        {
            // Two triangles, (0,1,3) and (3,1,2), split the quad along the top-left to
            // bottom-right diagonal.
            tris[0][0] = 0;
            tris[0][1] = 1;
            tris[0][2] = 3;
            tris[0][3] = 3;
            tris[0][4] = 1;
            tris[0][5] = 2;
        }
    }

    /// <summary>
    /// Each Update wrapper recomputes one array and sets only the flag that uploads it. The
    /// triangle update sets vertCountChanged, because indices are uploaded only during a full
    /// rebuild.
    /// </summary>
    private void UpdateSpriteVertices()
    {
        CalcSpriteVertices();

        meshIsDirty = true;
        vertsChanged = true;
    }

    private void UpdateSpriteUVs()
    {
        CalcSpriteUVs();

        meshIsDirty = true;
        uvsChanged = true;
    }

    private void UpdateSpriteColors()
    {
        CalcSpriteColors();

        meshIsDirty = true;
        colorsChanged = true;
    }

    private void UpdateSpriteTriangles()
    {
        CalcSpriteTriangles();

        meshIsDirty = true;
        vertCountChanged = true;
    }

    /// <summary>
    /// Deferred text layout, run from LateUpdate. textDesc writes vertices, UVs, colors and
    /// per-page indices into this mesh's arrays. The sprite transform is then applied, and UVs are
    /// shifted by texCoords.
    /// </summary>
    private void UpdateTextSprite()
    {
	    UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
	    textSprite.textDesc.color = textSprite.color;
        // Clip limits are relative to the transform: top is relClipTop, bottom is top minus
        // height, and right is left plus width.
        if (textSprite.textDesc.clip)
        {
            textSprite.textDesc.worldClipLimitTop = textSprite.relClipTop;
            textSprite.textDesc.worldClipLimitBottom = textSprite.relClipTop - textSprite.relClipHeight;
            textSprite.textDesc.worldClipLimitLeft = textSprite.relClipLeft;
            textSprite.textDesc.worldClipLimitRight = textSprite.relClipLeft + textSprite.relClipWidth;
        }
        // Layout starts at x 0 and at y equal to minus the font's capToBaselineHeight.
        textSprite.textDesc.UpdateMeshBuffers(textSprite.plainText, 0, -textSprite.textDesc.font.capToBaselineHeight, vertices, UVs, colors, tris);

	    // Four vertices per plain-text character, matching GetNumVertices.
	    int numVertices = textSprite.plainText.Length * 4;
	    
	    TransformVectorArray(textSprite.textDesc.vertices, textSprite.transformMatrix, 0, numVertices);
	
	    float scaleX = 1;
	    float scaleY = 1;
	    // With scale 1, the net effect adds (texOffsetX, texOffsetY) to each character's UVs.
	    // GetTextSprite's default texCoords (0, height, width, height) make both offsets 0 for
	    // pages of equal size, leaving the font's UVs unchanged.
	    for(int i = 0; i < textSprite.plainText.Length; i++ )
	    {
	        Vector2 offsetInitial = UVs[i*4];
	        int page = 0;
	        // Characters missing from the font use page 0's size for the offset.
	        BitmapCharInfo info = textSprite.textDesc.font.GetCharInfo(textSprite.plainText[i]);
	        if(info != null) 
	        {
	            page = info.Page;
	        }
	        
	        float texOffsetX = textSprite.texCoords.xMin / curTextures[page].width;
	        float texOffsetY = 1 - textSprite.texCoords.yMin / curTextures[page].height;
	        
	        for(int j = 0; j < 4; j++) {
	            UVs[i*4+j] -= offsetInitial;
	            UVs[i*4+j].x *= scaleX;
	            UVs[i*4+j].y *= scaleY;
	            UVs[i*4+j].x += texOffsetX + offsetInitial.x * scaleX;
	            UVs[i*4+j].y += texOffsetY + (1 - (1 - offsetInitial.y) * scaleY);
	        }
	    }
	    // spriteSize is replaced by the laid-out extents, so it no longer equals the rect passed
	    // at creation.
	    textSprite.spriteSize.x = textSprite.textDesc.actualWidth;
	    textSprite.spriteSize.y = textSprite.textDesc.actualHeight;
	    
        // Layout rewrote the colors with visible alpha, so a disabled sprite is hidden again.
        if (!textSprite.isEnabled)
        {
            Hide();
        }

        vertCountChanged = true;
        meshIsDirty = true;
	}
    
    /// <summary>
    /// Releases the texture counts, unregisters the mesh and destroys the mesh and GameObject;
    /// Unity carries out the object destruction at the end of the frame. The component is unusable
    /// afterwards, since materials, textures and sprite are null.
    /// </summary>
    public void Destroy()
    {
        if (curTextures != null)
        {
            for (int i = 0; i < curTextures.Length; i++)
            {
                RemoveTextureReference(curTextures[i]);
            }
        }
        materials = null;
        curTextures = null;
        allMeshes.Remove(this);
        if (mesh)
        {
            GameObject.Destroy(mesh);
        }
        mesh = null;
        GameObject.Destroy(gameObject);
        sprite = null;
    }
    
    /// <summary>
    /// Per-frame upload point. Deferred text layout runs first, because it rewrites the arrays and
    /// sets the flags the upload reads. Then comes the per-frame world update from this mesh, and
    /// then the dirty arrays are copied into the Mesh.
    /// </summary>
    public void LateUpdate()
    {
	    if(textSpritesNeedUpdate)
	    {
		    if(sprite != null && sprite.GetType() == typeof(UIBitmapTextSprite)) {
		        UpdateTextSprite();	
		    }
		    textSpritesNeedUpdate = false;
	    }
	    if(uiSystem != null && lastWorldUpdateFrame != Time.frameCount) {
	        uiSystem.UpdateWorldObjects();
	        lastWorldUpdateFrame = Time.frameCount;
	    }
        if (!meshIsDirty)
        {
            return;
        }
        meshIsDirty = false;
        // Full rebuild. Clear drops the old data so arrays of a new length can be assigned, and
        // vertices are set before triangles because Unity rejects indices beyond the current
        // vertex count.
        if (vertCountChanged)
        {        	
            mesh.Clear();
            mesh.vertices = vertices;
            // With several pages, each index array becomes its own submesh, matching the material
            // order from Setup.
            if(tris.Length > 1)
            {
            	mesh.subMeshCount = tris.Length;
            	for(int i = 0; i < tris.Length; i++)
            	{
            		mesh.SetTriangles(tris[i], i);
            	}
            }
            else
            {
            	mesh.triangles = tris[0];
            }
            mesh.colors = colors;
            mesh.uv = UVs;
            // For main-camera meshes, the bounds are a unit box placed sprite.depth units in front
            // of Camera.main and converted to local space, rather than bounds computed from the
            // vertex data.
            if (renderInMainCamera && Camera.main != null)
            {
                //needed for vertices offsets
                float zPos = sprite.depth;
                mesh.bounds = new Bounds(transform.InverseTransformPoint(Camera.main.transform.position + Camera.main.transform.forward * zPos), new Vector3(1, 1, 1));
            }
            else
            {
                mesh.RecalculateBounds();
            }
            vertCountChanged = false;
        }
        else
        {
            // Partial update: only the changed arrays are copied and triangles are left untouched,
            // so any index change must go through vertCountChanged.
            if (vertsChanged)
            {
                mesh.vertices = vertices;
                if (renderInMainCamera && Camera.main != null)
                {
                    //needed for vertices offsets
                    float zPos = sprite.depth;
                    mesh.bounds = new Bounds(transform.InverseTransformPoint(Camera.main.transform.position + Camera.main.transform.forward * zPos), new Vector3(1, 1, 1));
                }
                else
                {
                    mesh.RecalculateBounds();
                }
                vertsChanged = false;
            }
            if (uvsChanged)
            {
                mesh.uv = UVs;
                uvsChanged = false;
            }
            if (colorsChanged)
            {
                mesh.colors = colors;
                colorsChanged = false;
            }
        }
        lastUpdate = DateTime.Now;
    }

    /// <summary>
    /// Applies the affine part of the matrix in place to vectors[offset] through
    /// vectors[offset+size-1].
    /// </summary>
    private void TransformVectorArray(Vector3[] vectors, Matrix4x4 transformMatrix, int offset, int size)
    {
        for (int i = offset, count = offset + size; i < count; ++i)
        {
            vectors[i] = transformMatrix.MultiplyPoint3x4(vectors[i]);
        }
    }    

    /// <summary>
    /// Counts follow the layouts in CalcSpriteVertices: a pie has totalSlices + 3 (11 for 8
    /// slices), text has 4 per plain-text character, the nine-slice grid has 16 and anything else
    /// has 4.
    /// </summary>
    public int GetNumVertices()
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIPieSprite))
        {
            UIPieSprite spr = (UIPieSprite)sprite;
            return spr.totalSlices + 3;
        }
        else if (spriteType == typeof(UIBitmapTextSprite))
        {
            UIBitmapTextSprite spr = (UIBitmapTextSprite)sprite;
            return spr.plainText.Length * 4;
        }
        else if (spriteType == typeof(UIScale9GridSprite))
        {
            return 16;
        }
        return 4;
    }

    /// <summary>
    /// Returns triangle counts, not indices: totalSlices + 1 for a pie, 2 per character for text,
    /// 18 for the grid and 2 for a quad.
    /// </summary>
    public int GetNumTriangles()
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIPieSprite))
        {
            UIPieSprite spr = (UIPieSprite)sprite;
            return spr.totalSlices + 1;
        }
        else if (spriteType == typeof(UIBitmapTextSprite))
        {
            UIBitmapTextSprite spr = (UIBitmapTextSprite)sprite;
            return spr.plainText.Length * 2;
        }
        else if (spriteType == typeof(UIScale9GridSprite))
        {
            return 18;
        }
        return 2;
    }
    
    /// <summary>
    /// For non-text sprites this returns a single-element array holding 0; ResizeSpriteBuffer calls
    /// it only for text.
    /// </summary>
    public int[] GetNumTrianglesPerSubmesh() {
        System.Type spriteType = sprite.GetType();
        if(spriteType == typeof(UIBitmapTextSprite)) {
            UIBitmapTextSprite spr = (UIBitmapTextSprite)sprite;
	        return spr.textDesc.GetNumTrianglesPerSubmesh(spr.plainText);
        }
        //not supported for non-text sprites, use regular array
        return new int[1];
    }

    /// <summary>
    /// Delegates to the text description using the current local vertices, and returns null for
    /// non-text sprites.
    /// </summary>
    internal Rect[] GetSelectionRectangles(int start, int end) 
    {
		if(sprite.GetType() == typeof(UIBitmapTextSprite))
		{
			UIBitmapTextSprite textSprite = sprite as UIBitmapTextSprite;
	    	Rect[] rect = textSprite.textDesc.GetSelectionRectangles(textSprite.plainText, start, end, vertices, 0);
	    	return rect;
		}
		return null;
    }

    /// <summary>
    /// Hit test on world coordinates. Only the transform's world position is subtracted, so
    /// rotation and scale are not undone. Returns the character whose box contains the point,
    /// otherwise the nearest one, or -1 when none qualifies.
    /// </summary>
    internal int GetCharacterAtCoords(Vector2 coords)
    {
	    UIBitmapTextSprite textSprite = sprite as UIBitmapTextSprite;
		if(textSprite != null) 
		{
			coords.x -= curTransform.position.x;
	    	coords.y -= curTransform.position.y;
	        int numChars = numVertices / 4;
	        float closestCharDist = float.MaxValue;
	        int closestChar = -1;
	        for(int i=0;i<numChars;i++)
	        {
	            // Going by these inequalities, each character's vertex 0 is its upper-left corner
	            // and vertex 2 its lower-right.
	            if( vertices[i*4].x <= coords.x && vertices[i*4+2].x > coords.x &&
	                vertices[i*4+2].y <= coords.y && vertices[i*4].y > coords.y) {
	                //we're directly over a char! Return this one
	                return i;
	            }
	            
	            // Zero-width or zero-height characters are skipped. Otherwise distance is measured
	            // to the point (vertex 2 x, vertex 0 y); for corners (10, 20) and (18, 4) that
	            // point is (18, 20).
	            Vector2 middle = new Vector2();
	            middle.x = vertices[i*4+2].x - vertices[i*4].x;
	            middle.y = vertices[i*4].y - vertices[i*4+2].y;
	            if(Mathf.Approximately(middle.x, 0) || Mathf.Approximately(middle.y, 0)) {
	                continue;
	            }
                middle.x += vertices[i * 4].x;
                middle.y += vertices[i * 4 + 2].y;
	            Vector2 distVec = middle - coords;
	            if(closestCharDist > distVec.magnitude)
	            {
	                closestCharDist = distVec.magnitude;
	                closestChar = i;
	            }
	        }
	        return closestChar;
		}
		return -1;
    }

    /// <summary>
    /// Finds the caret position for a point, returning the index before which a cursor belongs. It
    /// skips ignoreCharLength characters starting at ignoreCharStart, and coordinates are handled
    /// as in GetCharacterAtCoords.
    /// </summary>
    internal int GetSpaceBetweenCharsAtCoords(Vector2 coords, int ignoreCharStart, int ignoreCharLength)
    {
	    UIBitmapTextSprite textSprite = sprite as UIBitmapTextSprite;
	    if(textSprite != null) 
	    {
	        coords.x -= curTransform.position.x;
	    	coords.y -= curTransform.position.y;
	        int numChars = numVertices / 4;
	        float closestCharDist = float.MaxValue;
	        int closestChar = -1;
	        for(int i=0;i<numChars;i++)
	        {
	            if(i >= ignoreCharStart && i < ignoreCharStart + ignoreCharLength) {
	                continue;
	            }
	            
	            Vector2 middle = new Vector2();
	            middle.x = vertices[i*4+2].x - vertices[i*4].x;
	            middle.y = vertices[i*4].y - vertices[i*4+2].y;
	            if(Mathf.Approximately(middle.x, 0) || Mathf.Approximately(middle.y, 0)) {
	                continue;
	            }
                // Here the true center is used: a box spanning x 30..40 gives 35.
                middle.x = vertices[i * 4].x + middle.x / 2.0f;
                middle.y = vertices[i * 4 + 2].y + middle.y / 2.0f;
                

	            Vector2 distVec = middle - coords;
	            // A point right of the center puts the caret after the character: x 37 against
	            // center 35 gives distVec.x -2 and returns i + 1.
	            if(vertices[i*4].x <= coords.x && vertices[i*4+2].x > coords.x &&
	                vertices[i*4+2].y <= coords.y && vertices[i*4].y > coords.y) {
	                //we're directly over a char! Return this one
	                if(distVec.x >= 0){
	                    return i;
	                } else {
	                    return i+1;
	                }
	            }
	            if(closestCharDist > distVec.magnitude)
	            {
	                closestCharDist = distVec.magnitude;
	                if(distVec.x >= 0){
	                    closestChar = i;
	                } else {
	                    closestChar = i+1;
	                }
	            }
	        }
	        return closestChar;    
	    }
	    return -1;
    }
    
    //returns left or right if the current column is (partially) clipped horizontally.
    public UiCharClippedSide IsCharClipped(int charIndex)
    {
	    UIBitmapTextSprite textSprite = sprite as UIBitmapTextSprite;
	    if(textSprite != null) 
	    {
	        int vertIndexStart = charIndex * 4;
	        // Indices past the laid-out characters report None.
	        if(vertIndexStart < numVertices) 
	        {		        
                // A character counts as clipped when its vertices 0 and 3 have the same x, and the
                // nearer clip limit then names the side. With vertex x 100, left limit 98 and
                // right limit 300, dLeft is 2 and Left is returned.
                if (Mathf.Approximately(vertices[vertIndexStart].x - vertices[vertIndexStart + 3].x, 0))
                {
                    float dLeft = Mathf.Abs(vertices[vertIndexStart].x - textSprite.textDesc.worldClipLimitLeft);
                    float dRight = Mathf.Abs(vertices[vertIndexStart + 3].x - textSprite.textDesc.worldClipLimitRight);
                    if (dLeft < dRight)
                    {
                        return UiCharClippedSide.Left;
                    }
                    else
                    {
                        return UiCharClippedSide.Right;
                    }
                }
                return UiCharClippedSide.None;
            }
        }
        return UiCharClippedSide.None;
    }

    /// <summary>
    /// Axis-aligned min and max of all active vertices in world space. topPos ends as the smallest
    /// y and botPos as the largest, so the Rect's y is its lowest world y and its height is
    /// positive.
    /// </summary>
    public Rect GetWorldBounds()
    {         
        float leftPos = transform.TransformPoint(vertices[0]).x;
        float rightPos = transform.TransformPoint(vertices[0]).x;
        float topPos = transform.TransformPoint(vertices[0]).y;
        float botPos = transform.TransformPoint(vertices[0]).y;

        for (int i = 1; i < numVertices; i++)
        {
            Vector2 vertPos = transform.TransformPoint(vertices[i]);
            if (vertPos.x < leftPos)
                leftPos = vertPos.x;
            if (vertPos.x > rightPos)
                rightPos = vertPos.x;
            if (vertPos.y < topPos)
                topPos = vertPos.y;
            if (vertPos.y > botPos)
                botPos = vertPos.y;
        }
        return new Rect(leftPos, topPos, rightPos - leftPos, botPos - topPos);
    }

    /// <summary>
    /// Enable/disable the sprite from rendering
    /// </summary>
    public void Enable(bool enable)
    {
        if (sprite == null)
        {
            Util.DebugLogError("Attempt to enable/disable null sprite!");
            return;
        }
        // Enabling restores the alpha kept in sprite.color through SetAlpha, which needs isEnabled
        // set first in order to write vertex colors.
        if (enable)
        {
            if (!sprite.isEnabled)
            {
                sprite.isEnabled = true;
                SetAlpha(sprite.color.a);
                if(!gameObject.active)
                    gameObject.active = true;
            }
        }
        else
        {
            // Hide runs before the flag is cleared. It zeroes vertex alpha but leaves sprite.color
            // alone, and that is the value Enable later restores.
            if (sprite.isEnabled)
            {
                Hide();
                sprite.isEnabled = false;
            }
        }

        if (!enable) {
            bool shouldDisableGameObject = true;
            //if we're enabled, dont turn off the gameobject
            if(sprite != null && sprite.isEnabled) {
                shouldDisableGameObject = false;
            }
            if(shouldDisableGameObject)  {
                //Also disable the game object to save on performance
                LateUpdate();
                gameObject.active = false;
            }
        }
    }
    
    /// <summary>
    /// Replaces all textures with one texture and rebuilds material slot 0 by Setup's rules,
    /// without text effects. Old references are released before the new one is added. Reusing the
    /// current texture when its count was 1 therefore destroys its cached material, and a new one
    /// is built.
    /// </summary>
    internal void SetTexture(Texture2D texture, bool isFont, bool rendersUsingMainCamera)
    {
        if (curTextures != null)
        {
            for (int i = 0; i < curTextures.Length; i++)
            {
                RemoveTextureReference(curTextures[i]);
            }
        }
        if (uiSystem.texReferenceCount.ContainsKey(texture))
        {
            int count = uiSystem.texReferenceCount[texture];
            count++;
            uiSystem.texReferenceCount[texture] = count;
        }
        else
        {
            uiSystem.texReferenceCount[texture] = 1;
        }
        curTextures = new Texture2D[] { texture };
        materials = new Material[1];
        bool usingDistFieldFont = UIOptions.instance.useDistanceFieldFonts;

        if (uiSystem.useUnityBatching)
        {
            SpriteMaterialDesc matDesc = new SpriteMaterialDesc();
            matDesc.mainTexture = texture;
            matDesc.usingMainCamera = rendersUsingMainCamera;
            // Distance-field thresholds are read under the sprite's original font name, so they
            // enter the key only when the sprite is text with a font.
            if (isFont && usingDistFieldFont)
            {
                UIBitmapTextSprite text = (sprite as UIBitmapTextSprite);
                if (text != null && text.textDesc != null && text.textDesc.font != null)
                {
                    UIFontFaceDesc fontFaceDesc = UIOptions.instance.GetDistanceFieldFontDesc(text.originalFontName);
                    matDesc.distFieldAlphaMin = fontFaceDesc.distFieldAlphaMin;
                    matDesc.distFieldAlphaMax = fontFaceDesc.distFieldAlphaMax;
                    matDesc.distFieldOutlineMin = fontFaceDesc.distFieldOutlineMin;
                    matDesc.distFieldOutlineMax = fontFaceDesc.distFieldOutlineMax;
                }

            }
            Material mat;
            if (!uiSystem.spriteMaterials.ContainsKey(matDesc))
            {
                if (rendersUsingMainCamera)
                {
                    if (isFont)
                    {
                        if (usingDistFieldFont)
                        {
                            mat = new Material(uiFontMaterialMain);
                        }
                        else
                        {
                            mat = new Material(uiFontMaterialMain);
                        }
                    }
                    else
                    {
                        mat = new Material(uiTransparentMaterialMain);
                    }
                    mat.renderQueue = 3000;
                }
                else
                {
                    if (isFont)
                    {
                        if (usingDistFieldFont)
                        {
                            mat = new Material(uiDistanceFieldMaterial);
                        }
                        else
                        {
                            mat = new Material(uiFontMaterial);
                        }
                    }
                    else
                    {
                        mat = new Material(uiTransparentMaterial);
                    }

                    if (isFont && usingDistFieldFont)
                    {
                        UIBitmapTextSprite text = (sprite as UIBitmapTextSprite);
                        if (text != null && text.textDesc != null && text.textDesc.font != null)
                        {
                            mat.SetTexture("_ControlTex", text.textDesc.font.controlTextures[0]);
                        }

                        mat.SetFloat("_AlphaMin", matDesc.distFieldAlphaMin);
                        mat.SetFloat("_AlphaMax", matDesc.distFieldAlphaMax);
                        mat.SetFloat("_OutlineAlphaMin", 0);
                        mat.SetFloat("_OutlineAlphaMax", 0);
                        mat.SetColor("_OutlineColor", Color.white);                            
                    }
                }
                mat.mainTexture = texture;
                uiSystem.spriteMaterials.Add(matDesc, mat);
            }
            else
            {
                mat = uiSystem.spriteMaterials[matDesc];
            }
            materials[0] = mat;
            MeshRenderer spriteRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
            spriteRenderer.material = materials[0];
        }
        else
        {
            // Without batching, a private material is built for image textures.
            if (!isFont)
            {
                Material mat;
                if (rendersUsingMainCamera)
                {
                    mat = new Material(uiTransparentMaterialMain);
                    mat.renderQueue = 3000;
                }
                else
                {
                    mat = new Material(uiTransparentMaterial);
                }
                mat.mainTexture = texture;
                materials[0] = mat;
                MeshRenderer spriteRenderer = (MeshRenderer)GetComponent(typeof(MeshRenderer));
                spriteRenderer.material = materials[0];
            }
        }
    }

    /// <summary>
    /// Text sprites pick the change up at the next layout; other sprites recompute UVs now and keep
    /// their vertices.
    /// </summary>
    internal void SetTexCoords(Rect texCoords)
    {
        sprite.texCoords = texCoords;
        if (sprite.GetType() == typeof(UIBitmapTextSprite))
        {
            textSpritesNeedUpdate = true;
        }
        else
        {
            UpdateSpriteUVs();
        }
    }

    /// <summary>
    /// Moves the transform to the rect's corner with y negated, and rebuilds geometry only if the
    /// size changed.
    /// </summary>
    internal void SetScreenCoords(Rect screenCoords)
    {
        bool resizeVertexBuffer = sprite.spriteSize.x != screenCoords.width || sprite.spriteSize.y != screenCoords.height;
        transform.localPosition = new Vector3(screenCoords.xMin, -screenCoords.yMin, transform.localPosition.z);
        if (sprite.GetType() == typeof(UIBitmapTextSprite))
        {
            UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
            // Text scales relative to its creation size: an original 200x40 resized to 100x40
            // gives scaleX 0.5 and scaleY 1.
            textSprite.textDesc.scaleX = screenCoords.width / textSprite.originalWidth;
            textSprite.textDesc.scaleY = screenCoords.height / textSprite.originalHeight;
            textSprite.spriteSize = new Vector2(textSprite.spriteSize.x, textSprite.spriteSize.y);
            if (resizeVertexBuffer)
            {
                textSpritesNeedUpdate = true;
            }
        }
        else
        {
            // UVs stay as they are, so the same texture region stretches over the new size.
            sprite.spriteSize = new Vector2(screenCoords.width, screenCoords.height);
            if (resizeVertexBuffer)
            {
                UpdateSpriteVertices();
            }
        }
    }

    /// <summary>
    /// Clamps the angle to 0..2π and stores it; π with 8 slices gives currentSlice 4. Only vertices
    /// and UVs are redone, since the triangle count depends on totalSlices alone and surplus rim
    /// points collapse onto the end angle.
    /// </summary>
    public void SetPieAngle(float currentAngle)
    {
        if (sprite.GetType() != typeof(UIPieSprite))
        {
            Util.DebugLog("This method is only supported on Pie sprites.");
            return;
        }
        currentAngle = Mathf.Clamp(currentAngle, 0.0f, Mathf.PI * 2.0f);
        UIPieSprite spr = (UIPieSprite)sprite;
        spr.angle = currentAngle;
        spr.currentSlice = Mathf.FloorToInt((currentAngle / (Mathf.PI * 2)) * spr.totalSlices); ;
        UpdateSpriteVertices();
        UpdateSpriteUVs();
    }

    /// <summary>
    /// Rotates the pie's start angle, with the same partial rebuild as SetPieAngle.
    /// </summary>
    internal void SetAngleOffset(float offset)
    {
        if (sprite.GetType() != typeof(UIPieSprite))
        {
            Util.DebugLog("This method is only supported on Pie sprites.");
            return;
        }
        UIPieSprite spr = (UIPieSprite)sprite;
        spr.angleOffset = offset;
        UpdateSpriteVertices();
        UpdateSpriteUVs();
    }

    /// <summary>
    /// Needs RecreateSprite rather than vertex and UV updates, since the fan's index order depends
    /// on the direction.
    /// </summary>
    internal void SetOrientation(bool clockwise)
    {
        if (sprite.GetType() != typeof(UIPieSprite))
        {
            Util.DebugLog("This method is only supported on Pie sprites.");
            return;
        }
        UIPieSprite spr = (UIPieSprite)sprite;
        spr.clockwise = clockwise;
        RecreateSprite();
    }

    /// <summary>
    /// Arguments come in top-left, top-right, bottom-left, bottom-right order, unlike the factory's
    /// order; each value is stored under its own name.
    /// </summary>
    internal void SetOffset(float offsetTopLeft, float offsetTopRight, float offsetBottomLeft, float offsetBottomRight, bool offsetUV)
    {
        if (sprite.GetType() != typeof(UISkewedSprite))
        {
            Util.DebugLog("This method is only supported on Skewed sprites.");
            return;
        }
        UISkewedSprite spr = (UISkewedSprite)sprite;
        spr.offsetBottomLeft = offsetBottomLeft;
        spr.offsetBottomRight = offsetBottomRight;
        spr.offsetTopLeft = offsetTopLeft;
        spr.offsetTopRight = offsetTopRight;
        spr.offsetUV = offsetUV;
        UpdateSpriteVertices();
        UpdateSpriteUVs();
    }

    /// <summary>
    /// Only UVs change, because vertex positions do not depend on offsetUV.
    /// </summary>
    internal void SetOffsetUV(bool offsetUV)
    {
        if (sprite.GetType() != typeof(UISkewedSprite))
        {
            Util.DebugLog("This method is only supported on Skewed sprites.");
            return;
        }
        UISkewedSprite spr = (UISkewedSprite)sprite;
        spr.offsetUV = offsetUV;
        UpdateSpriteUVs();
    }

    /// <summary>
    /// Replaces the text, keeping the markup in text and the stripped version in plainText, which
    /// drives the vertex counts. Text identical to the current one is ignored.
    /// </summary>
    internal void SetText(string text)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        if (text != textSprite.text)
        {
            // The first existing style is the base that ParseFormatting applies to unformatted
            // runs; without styles, a default TextStyle is used.
            TextStyle defaultStyle;
            if (textSprite.textDesc.styles != null && textSprite.textDesc.styles.Length > 0)
            {
                 defaultStyle = textSprite.textDesc.styles[0];
            }
            else
            {
                defaultStyle = new TextStyle();
            }

            TextStyle[] styles = BitmapText.ParseFormatting(text, defaultStyle);
            // Styles are kept when the new text has a single style and the same length, so style
            // edits such as SetColor survive swaps of equal-length plain text.
            if (styles.Length > 1 || text.Length != textSprite.text.Length)
            {
                textSprite.textDesc.styles = styles;
            }
            
            string plainText = BitmapText.RemoveFormatting(text);
            
            // Hides the old text before swapping, so stale glyph geometry stays invisible until
            // the next layout; alpha is restored at the end.
            Hide(); 
            textSprite.text = text;
            textSprite.plainText = plainText;
            
            // Buffer policy: grow through RecreateSprite when more vertices are needed, otherwise
            // keep the arrays and shrink only the counts. Going from 10 characters (40 vertices)
            // to 6 leaves the arrays at 40 with numVertices 24.
            if (plainText.Length * 4 > vertices.Length)
            {
                RecreateSprite();
            }
            else if (textSprite.textDesc.font.numPages <= 1)
            {
                if (plainText.Length * 4 <= vertices.Length)
                {
                    //Shrink the total vertices but not the array
                    numVertices = GetNumVertices();
                    numTriangles = GetNumTriangles() * 3;
                    textSpritesNeedUpdate = true;
                }
            }
            else
            {
                // Multi-page fonts also need each page's index array to fit; a changed page count,
                // or any page over capacity, forces a full resize.
                int[] numTrian = textSprite.textDesc.GetNumTrianglesPerSubmesh(plainText);
                if (numTrian.Length != tris.Length)
                {
                    RecreateSprite();
                }
                else
                {
                    bool allSubmeshesFitInBuffer = true;
                    for (int i = 0; i < numTrian.Length; i++)
                    {
                        if (numTrian[i]*3 > tris[i].Length)
                        {
                            RecreateSprite();
                            allSubmeshesFitInBuffer = false;
                            break;
                        }
                    }
                    if (allSubmeshesFitInBuffer)
                    {
                        //Shrink the total vertices but not the array
                        numVertices = GetNumVertices();
                        numTriangles = GetNumTriangles() * 3;
                        textSpritesNeedUpdate = true;
                    }
                }
            }
            
            // Restores the alpha zeroed by Hide; a disabled sprite keeps its hidden colors.
            if (textSprite.isEnabled)
            {
                textSprite.SetAlpha(textSprite.color.a);
            }
        }
    }

    /// <summary>
    /// Takes a 2x2 matrix packed as four floats and keeps only the scale, as the lengths of
    /// (mat[0], mat[1]) and (mat[2], mat[3]). [2,0,0,3] gives 2 and 3, while a quarter-turn
    /// rotation [0,1,-1,0] gives 1 and 1, so rotation is dropped.
    /// </summary>
    internal void SetTransform(float[] mat)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        float scaleX = Mathf.Sqrt(mat[0] * mat[0] + mat[1] * mat[1]);
        float scaleY = Mathf.Sqrt(mat[2] * mat[2] + mat[3] * mat[3]);
        textSprite.textDesc.scaleX = scaleX;
        textSprite.textDesc.scaleY = scaleY;
        textSpritesNeedUpdate = true;
    }

    /// <summary>
    /// The text setters below change only textDesc and defer layout to LateUpdate.
    /// </summary>
    internal void SetAlign(TextAlignment align)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        textSprite.textDesc.align = align;
        textSpritesNeedUpdate = true;
    }

    internal void SetAnchor(TextAnchor anchor)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        textSprite.textDesc.anchor = anchor;
        textSpritesNeedUpdate = true;
    }

    /// <summary>
    /// Clipping is switched on whatever the enabled argument says, and the clip rect is stored
    /// relative to the transform, as in ClipSprite.
    /// </summary>
    public void SetHorizontalScroll(bool enabled, float clipLeft, float clipTop, float clipWidth, float clipHeight)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        textSprite.textDesc.scrollHorizontal = enabled;
        textSprite.textDesc.clip = true;
        textSprite.relClipLeft = clipLeft;
        textSprite.relClipTop = clipTop;
        textSprite.relClipWidth = clipWidth;
        textSprite.relClipHeight = clipHeight;
        textSpritesNeedUpdate = true;
    }

    public void SetTextScrollStartIndex(int charIndex, bool startsFromRight)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        textSprite.textDesc.textScrollStartIndex = charIndex;
        textSprite.textDesc.scrollStartsFromRight = startsFromRight;
        textSpritesNeedUpdate = true;
    }

    public void SetNumPrefixChars(int numPrefixChars)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        textSprite.textDesc.numPrefixChars = numPrefixChars;
        textSpritesNeedUpdate = true;
    }

    internal void SetMaxExtents(float maxWidth, float maxHeight)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on Text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        textSprite.textDesc.width = maxWidth;
        textSprite.textDesc.height = maxHeight;
        textSpritesNeedUpdate = true;
    }
    
    /// <summary>
    /// The matrix is applied by the Calc methods after the local positions are built, so it acts
    /// around the sprite's top-left origin.
    /// </summary>
    internal void ApplyTransform(Matrix4x4 transformMatrix)
    {
        sprite.transformMatrix = transformMatrix;
        if (sprite.GetType() == typeof(UIBitmapTextSprite))
        {
            textSpritesNeedUpdate = true;
        }
        else
        {
            UpdateSpriteVertices();
        }
    }

    //moves the sprite by modifying the transform of this gameobject
    internal void SetPosition(float x, float y)
    {
        transform.localPosition = new Vector3(x, -y, transform.localPosition.z);
    }

    //deforms the sprite by changing the UV coordinates of the underlying texture.
    internal void SetBarLimits(float start, float end)
    {
        if (sprite.GetType() == typeof(UIPieSprite) || sprite.GetType() == typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on skew and normal sprites.");
            return;
        }
        Texture2D t = curTextures[0];
        // start and end are fractions of the width: the bar is drawn from start*width to
        // end*width, with the texture cropped to match.
        if (sprite.GetType() == typeof(UISkewedSprite))
        {
            UISkewedSprite spr = (UISkewedSprite)sprite;
            Vector2 topLeft = new Vector2(start * spr.spriteSize.x + Mathf.Abs(spr.offsetBottomLeft), 0f);
            Vector2 botLeft = new Vector2(start * spr.spriteSize.x + Mathf.Abs(spr.offsetTopLeft), -spr.spriteSize.y);
            Vector2 topRight = new Vector2(end * spr.spriteSize.x - Mathf.Abs(spr.offsetBottomRight), 0f);
            Vector2 botRight = new Vector2(end * spr.spriteSize.x - Mathf.Abs(spr.offsetTopRight), -spr.spriteSize.y);
            float depth = spr.depth;
            // Geometry is rewritten only when the first or third vertex differs from the target;
            // the dirty flags at the end are raised either way.
            if (vertices[0] != new Vector3(botLeft.x, botLeft.y, depth) || vertices[2] != new Vector3(topRight.x, topRight.y, depth))
            {
                // uvFactorX converts the pixel insets from sprite space into texture pixels before
                // normalizing; a 64-texel region on a 128-wide sprite halves them.
                float uvFactorX = spr.texCoords.width / spr.spriteSize.x;
                float uvOffsetBottomLeft = Mathf.Abs(spr.offsetBottomLeft * uvFactorX) / t.width;
                float uvOffsetBottomRight = Mathf.Abs(spr.offsetBottomRight * uvFactorX) / t.width;
                float uvOffsetTopLeft = Mathf.Abs(spr.offsetTopLeft * uvFactorX) / t.width;
                float uvOffsetTopRight = Mathf.Abs(spr.offsetTopRight * uvFactorX) / t.width;

                float uvLeft = spr.texCoords.xMin / t.width;
                float uvRight = spr.texCoords.xMax / t.width;
                float uvBottom = 1 - (spr.texCoords.yMax / t.height);
                float uvTop = 1 - (spr.texCoords.yMin / t.height);

                Vector2 UVtopLeft = new Vector2(uvLeft, uvTop);
                Vector2 UVbotLeft = new Vector2(uvLeft, uvBottom);
                Vector2 UVtopRight = new Vector2(uvRight, uvTop);
                Vector2 UVbotRight = new Vector2(uvRight, uvBottom);

                // diffUVx and diffUVy are the UV widths of the bottom and top edges. With offsetUV
                // they exclude the insets, so the partial bar maps onto the inset region.
                float diffUVx = UVbotRight.x - UVbotLeft.x;
                float diffUVy = UVtopRight.x - UVtopLeft.x;

                if (!spr.offsetUV)
                {
                    UVtopLeft.x += uvOffsetBottomLeft;
                    UVbotLeft.x += uvOffsetTopLeft;
                    UVtopRight.x -= uvOffsetBottomRight;
                    UVbotRight.x -= uvOffsetTopRight;
                }
                else
                {
                    diffUVx = (UVbotRight.x - uvOffsetTopRight) - (UVbotLeft.x + uvOffsetTopLeft);
                    diffUVy = (UVtopRight.x - uvOffsetBottomRight) - (UVtopLeft.x + uvOffsetBottomLeft);
                }

                //relative sizes (e.g. bars growing when parent grows)
                UVtopLeft.x += diffUVy * start;
                UVbotLeft.x += diffUVx * start;
                UVtopRight.x -= diffUVy * (1 - end);
                UVbotRight.x -= diffUVx * (1 - end);

                // When the corners of one edge cross, one corner is moved onto the other: the left
                // onto the right when start exceeds half of end, otherwise the right onto the
                // left.
                if (start > end / 2)
                {
                    if (topRight.x < topLeft.x) topLeft.x = topRight.x;
                    if (botRight.x < botLeft.x) botLeft.x = botRight.x;
                }
                else
                {
                    if (topRight.x < topLeft.x) topRight.x = topLeft.x;
                    if (botRight.x < botLeft.x) botRight.x = botLeft.x;
                }
                //bar must not be smaller than sprite
                UVtopRight.x = Mathf.Clamp(UVtopRight.x, uvLeft, uvRight);
                UVbotRight.x = Mathf.Clamp(UVbotRight.x, uvLeft, uvRight);
                UVtopLeft.x = Mathf.Clamp(UVtopLeft.x, uvLeft, uvRight);
                UVbotLeft.x = Mathf.Clamp(UVbotLeft.x, uvLeft, uvRight);

                vertices[0] = new Vector3(botLeft.x, botLeft.y, 0);
                vertices[1] = new Vector3(topLeft.x, topLeft.y, 0);
                vertices[2] = new Vector3(topRight.x, topRight.y, 0);
                vertices[3] = new Vector3(botRight.x, botRight.y, 0);
                TransformVectorArray(vertices, spr.transformMatrix, 0, 4);

                UVs[0] = UVbotLeft;
                UVs[1] = UVtopLeft;
                UVs[2] = UVtopRight;
                UVs[3] = UVbotRight;
            }
        }
        else
        {
            // Plain quad example: with texCoords spanning u 0..0.5, start 0 and end 0.5, the
            // vertices cover x 0..width/2 and u becomes 0..0.25.
            float left = start * sprite.spriteSize.x;
            float bot = -sprite.spriteSize.y;
            float right = end * sprite.spriteSize.x;
            float top = 0;
            float depth = sprite.depth;
            if (vertices[0] != new Vector3(left, bot, depth) || vertices[2] != new Vector3(right, top, depth))
            {
                vertices[0] = new Vector3(left, bot, 0);
                vertices[1] = new Vector3(left, top, 0);
                vertices[2] = new Vector3(right, top, 0);
                vertices[3] = new Vector3(right, bot, 0);
                TransformVectorArray(vertices, sprite.transformMatrix, 0, 4);

                float uvLeft = sprite.texCoords.xMin / t.width;
                float uvRight = sprite.texCoords.xMax / t.width;
                float uvBottom = 1 - (sprite.texCoords.yMax / t.height);
                float uvTop = 1 - (sprite.texCoords.yMin / t.height);

                uvLeft += (uvRight - uvLeft) * start;
                uvRight -= (uvRight - uvLeft) * (1 - end);

                UVs[0] = new Vector2(uvLeft, uvBottom);
                UVs[1] = new Vector2(uvLeft, uvTop);
                UVs[2] = new Vector2(uvRight, uvTop);
                UVs[3] = new Vector2(uvRight, uvBottom);
            }
        }
        vertsChanged = true;
        uvsChanged = true;
        meshIsDirty = true;
    }
    
    /// <summary>
    /// Restricts a sprite to a world-space clip rectangle. Text stores the limits relative to the
    /// transform for the next layout, and pies are ignored. Other sprites are cut to the
    /// intersection of the rectangle with their quad, and their UVs are trimmed by the same
    /// fractions.
    /// </summary>
    internal void ClipSprite(float topPos, float botPos, float leftPos, float rightPos, bool ignoreHorizontal)
    {        
        // botPos is reflected about topPos: top 300 and bottom 400 become bottom 200, turning a
        // downward distance into the y-up coordinate used below.
        botPos = topPos - (botPos - topPos);
        if(sprite.GetType() == typeof(UIBitmapTextSprite)) 
        {
            UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
		textSprite.textDesc.clip = true;
            textSprite.relClipTop = topPos - curTransform.position.y;
            textSprite.relClipHeight = topPos - botPos;
            textSprite.relClipLeft = leftPos - curTransform.position.x;
            textSprite.relClipWidth = rightPos - leftPos;
            textSpritesNeedUpdate = true;
        }
        else
        {
            if (sprite.GetType() != typeof(UIPieSprite))
            {
                // The sprite's world rect takes left and top from the transform position, and
                // right and bottom from spriteSize.
                float currentRectLeft = curTransform.position.x;
                float initialRectLeft = currentRectLeft;
                float currentRectTop = curTransform.position.y;
                float initialRectTop = currentRectTop;
                float currentRectRight = currentRectLeft + sprite.spriteSize.x;
                float initialRectRight = currentRectRight;
                float currentRectBot = curTransform.position.y - sprite.spriteSize.y;
                float initialRectBot = currentRectBot;
                bool updated = false;
                float percTop = 0;
                float percBot = 1;
                // Vertical clamp: for a quad spanning y 500 down to 400 with a clip of 480..420,
                // the edges become 480 and 420. percTop and percBot are both 0.2, measured from
                // the bottom and the top respectively.
                if (topPos != botPos)
                {
                    currentRectBot = currentRectBot < botPos ? botPos : currentRectBot;
                    currentRectTop = currentRectTop > topPos ? topPos : currentRectTop;
                    currentRectTop = currentRectTop < currentRectBot ? currentRectBot : currentRectTop;
                    
                    if (initialRectBot != currentRectBot)
                    {
                        percTop = Mathf.Abs(initialRectBot - currentRectBot) / sprite.spriteSize.y;
                    }
                    if (initialRectTop != currentRectTop)
                    {
                        percBot = Mathf.Abs(initialRectTop - currentRectTop) / sprite.spriteSize.y;
                    }
                }
                float percLeft = 0;
                float percRight = 1;
                // The horizontal clamp keeps left from passing right. percLeft and percRight hold
                // the trimmed fractions, except that percRight keeps its starting value of 1 when
                // nothing is cut on the right.
                if (!ignoreHorizontal)
                {
                    //limit the frame sprite to the specified clip rect
                    currentRectLeft = Mathf.Max(currentRectLeft, Mathf.Min(leftPos, currentRectRight));
                    currentRectRight = Mathf.Min(currentRectRight, Mathf.Max(rightPos, currentRectLeft));
                    
                    if (initialRectLeft != currentRectLeft)
                    {
                        percLeft = (currentRectLeft - initialRectLeft) / sprite.spriteSize.x;
                    }
                    if (initialRectRight != currentRectRight)
                    {
                        percRight = (initialRectRight - currentRectRight) / sprite.spriteSize.x;
                    }
                }
                updated = percLeft != 0 || percRight != 1 || percTop != 0 || percBot != 1;
                // When nothing was clipped, the unclipped geometry and UVs are restored.
                if (!updated)
                {
                    UpdateSpriteVertices();
                    UpdateSpriteUVs();
                    return;
                }
                // The clipped quad's corners are written in the opposite order to
                // CalcSpriteVertices, in local coordinates: 0 top-right, 1 bottom-right, 2
                // bottom-left and 3 top-left.
                vertices[3] = new Vector3(currentRectLeft - curTransform.position.x, currentRectTop - curTransform.position.y, 0);
                vertices[2] = new Vector3(currentRectLeft - curTransform.position.x, currentRectBot - curTransform.position.y, 0);
                vertices[1] = new Vector3(currentRectRight - curTransform.position.x, currentRectBot - curTransform.position.y, 0);
                vertices[0] = new Vector3(currentRectRight - curTransform.position.x, currentRectTop - curTransform.position.y, 0);
                TransformVectorArray(vertices, sprite.transformMatrix, 0, 4);
                vertsChanged = true;
                Texture2D texture = curTextures[0];
                float uvLeft = sprite.texCoords.xMin / texture.width;
                float uvRight = sprite.texCoords.xMax / texture.width;
                // Here uvBottom is taken from texCoords.yMin and uvTop from yMax, so uvBottom is
                // the image's upper v, which keeps the pairings with the vertices below
                // consistent.
                float uvBottom = 1 - (sprite.texCoords.yMin / texture.height);
                float uvTop = 1 - (sprite.texCoords.yMax / texture.height);
                if (percBot != 1)
                {
                    uvBottom += (uvTop - uvBottom) * percBot;
                }
                uvTop -= (uvTop - uvBottom) * percTop;
                if (percRight != 1)
                {
                    uvRight -= (uvRight - uvLeft) * percRight;
                }
                uvLeft += (uvRight - uvLeft) * percLeft;
                UVs[0] = new Vector2(uvRight, uvBottom);
                UVs[1] = new Vector2(uvRight, uvTop);
                UVs[2] = new Vector2(uvLeft, uvTop);
                UVs[3] = new Vector2(uvLeft, uvBottom);
                uvsChanged = true;
                meshIsDirty = true;
            }        
        }
    }

    /// <summary>
    /// Stores alpha in sprite.color and writes vertex colors only when the sprite is enabled, so a
    /// hidden sprite remembers the value for Enable. Skipped when vertex 0 already has this alpha
    /// or the buffer is empty.
    /// </summary>
    internal void SetAlpha(float alpha)
    {
        if (numVertices > 0 && colors[0].a != alpha)
        {
            sprite.color.a = alpha;
            if (sprite.isEnabled)
            {
                for (int i = 0; i < numVertices; i++)
                {
                    colors[i].a = alpha;
                }
                colorsChanged = true;
                meshIsDirty = true;
            }
        }
    }

    /// <summary>
    /// Converts a character range to a vertex range: start 2 and count 3 become vertices 8 through
    /// 19, clamped to numVertices. Alpha is set to exactly 1 or 0, not to the sprite's own alpha.
    /// </summary>
    internal void SetCharacterVisibility(int start, int count, bool visible)
    {
        if (sprite.GetType() == typeof(UIBitmapTextSprite))
        {
            start = Mathf.Clamp(start*4, 0, numVertices);
            count = Mathf.Clamp(start+(count*4), 0, numVertices);
            float alpha = visible ? 1.0f : 0.0f;
            for (int i = start; i < count; ++i)
            {
                colors[i].a = alpha;
            }            
            colorsChanged = true;
		meshIsDirty = true;
        }
    }

    /// <summary>
    /// Repositions main-camera bounds the same way LateUpdate does; Hud meshes are left alone.
    /// </summary>
    internal void UpdateBounds()
    {        
        if (renderInMainCamera && Camera.main != null)
        {
            //needed for vertices offsets
            float zPos = sprite.depth;
            mesh.bounds = new Bounds(transform.InverseTransformPoint(Camera.main.transform.position + Camera.main.transform.forward * zPos), new Vector3(1, 1, 1));
        }
    }

    /// <summary>
    /// Layout is requested only when the value actually changes.
    /// </summary>
    internal void EnableWrapThenScale(bool enable)
    {
        if (sprite.GetType() != typeof(UIBitmapTextSprite))
        {
            Util.DebugLog("This method is only supported on bitmap text sprites.");
            return;
        }
        UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
        
        if(textSprite.textDesc.wrapThenScale != enable) {
            textSprite.textDesc.wrapThenScale = enable;
            textSpritesNeedUpdate = true;
        }
    }

    /// <summary>
    /// Zeroes alpha on the active vertices only. RGB values and sprite.color are untouched, so
    /// SetAlpha or Enable can restore visibility.
    /// </summary>
    internal void Hide()
    {
        for (int i = 0; i < numVertices; i++)
        {
            colors[i].a = 0;
        }        
        colorsChanged = true;
        meshIsDirty = true;
    }
    
    /// <summary>
    /// Depth becomes the transform's world z. vertsChanged makes LateUpdate reassign the vertices
    /// and refresh the bounds at the new position.
    /// </summary>
    internal void SetDepth(float depth)
    {
        if (sprite != null)
        {
            sprite.depth = depth;
        }
        transform.position = new Vector3(transform.position.x, transform.position.y, depth);
        vertsChanged = true;
        meshIsDirty = true;
    }

    /// <summary>
    /// Replaces RGB and keeps alpha. Text styles store color as components in 0..255, so 0.5
    /// becomes 127.5; those styles are this sprite's own copies, made in GetTextSprite.
    /// </summary>
    public void SetColor(Color color)
    {
        System.Type spriteType = sprite.GetType();
        if (spriteType == typeof(UIBitmapTextSprite))
        {
            UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
			
			if(textSprite.textDesc.styles != null)
			{
				for(int i = 0; i<textSprite.textDesc.styles.Length; i++)
				{
					textSprite.textDesc.styles[i].color[0] = color.r*255;
					textSprite.textDesc.styles[i].color[1] = color.g*255;
					textSprite.textDesc.styles[i].color[2] = color.b*255;
				}
			}
        }
	
        sprite.color.r = color.r;
        sprite.color.g = color.g;
        sprite.color.b = color.b;
        
        // The comparison includes alpha, so vertex colors whose alpha differs from color.a are
        // rewritten even when RGB already matches.
        if (numVertices > 0 && colors[0] != color)
        {
            for (int i = 0; i < numVertices; i++)
            {
                colors[i].r = color.r;
                colors[i].g = color.g;
                colors[i].b = color.b;
            }
            colorsChanged = true;
            meshIsDirty = true;
        }
    }

    public void SetRot(int rot)
    {
        //rot should be 0,1,2, or 3.       
        System.Type spriteType = sprite.GetType();
        // Only an exact UIImageSprite passes, not derived sprite types.
        if (spriteType != typeof(UIImageSprite))
        {
            Util.DebugLog("This method is supported only on basic image sprites.");
            return;
        }
        UIImageSprite spr = sprite;
        Rect texCoords = spr.texCoords;
        Texture2D t = curTextures[0];

        float uvLeft = texCoords.xMin / t.width;
        float uvRight = texCoords.xMax / t.width;
        float uvBottom = 1 - (texCoords.yMax / t.height);
        float uvTop = 1 - (texCoords.yMin / t.height);

        // Shifts each UV corner forward by rot vertices. With rot 1 the bottom-left UV goes to
        // vertex 1, the top-left, which turns the image a quarter turn. Adding 4 keeps the index
        // non-negative for rot values down to -4.
        UVs[(0 + 4 + rot) % 4] = new Vector2(uvLeft, uvBottom);
        UVs[(1 + 4 + rot) % 4] = new Vector2(uvLeft, uvTop);
        UVs[(2 + 4 + rot) % 4] = new Vector2(uvRight, uvTop);
        UVs[(3 + 4 + rot) % 4] = new Vector2(uvRight, uvBottom);

        uvsChanged = true;
        meshIsDirty = true;
    }

    /// <summary>
    /// Rebuilds the given sprite's type in a new mesh under newParent, with the same texture,
    /// color, size and depth, then copies its texCoords. The local y is negated back into screen
    /// coordinates.
    /// </summary>
    internal UISprite CloneSprite(UIImageSprite sprite, Transform newParent)
    {
        Transform curTransform = transform;
        if (sprite.GetType() == typeof(UIPieSprite))
        {
            UISprite newSprite = UISpriteMesh.CreatePieSprite(newParent, name, sprite.owner.curTextures[0], sprite.color,
                                                        curTransform.localPosition.x,
                                                        -curTransform.localPosition.y,
                                                        (int)sprite.spriteSize.x,
                                                        (int)sprite.spriteSize.y,
                                                        sprite.depth, sprite.owner.renderInMainCamera);
            newSprite.SetTexCoords(sprite.texCoords);
            return newSprite;
        }
        else if (sprite.GetType() == typeof(UIBitmapTextSprite))
        {
            UIBitmapTextSprite textSprite = (UIBitmapTextSprite)sprite;
            
            Rect screenCoords = new Rect(curTransform.localPosition.x, curTransform.localPosition.y, 
                textSprite.spriteSize.x, textSprite.spriteSize.y);
                
            // Text clones are created at depth 0 and receive the source depth afterwards through
            // SetDepth.
            UIBitmapTextSprite newSprite = UISpriteMesh.CreateSprite(newParent, name, textSprite.textDesc.font, 
                                                        textSprite.originalFontName, textSprite.text, 
                                                        textSprite.textDesc.fontScale, textSprite.color,
                                                        screenCoords, textSprite.textDesc,
                                                        0, sprite.owner.renderInMainCamera) as UIBitmapTextSprite;
            
            newSprite.originalHeight = textSprite.originalHeight;//clone needs to have original values to preserve overall scale
            newSprite.originalWidth = textSprite.originalWidth;
            
            newSprite.SetTexCoords(sprite.texCoords);
            
            newSprite.SetDepth(textSprite.depth);

            return newSprite;
        }
        else if (sprite.GetType() == typeof(UIScale9GridSprite))
        {
            UIScale9GridSprite scaleSprite = (UIScale9GridSprite)sprite;
            UIScale9GridSprite newSprite = UISpriteMesh.CreateScale9GridSprite(newParent, name, sprite.owner.curTextures[0], sprite.color,
                                                       (int)curTransform.localPosition.x,
                                                      (int)-curTransform.localPosition.y,
                                                       (int)sprite.spriteSize.x,
                                                       (int)sprite.spriteSize.y,
                                                       sprite.depth, scaleSprite.borderLeft, scaleSprite.borderRight, scaleSprite.borderTop, scaleSprite.borderBottom, sprite.owner.renderInMainCamera)
                                                        as UIScale9GridSprite;
            newSprite.SetTexCoords(sprite.texCoords);
            return newSprite;
        }
        else
        {
            UIImageSprite newSprite = UISpriteMesh.CreateSprite(newParent, name, sprite.owner.curTextures[0], sprite.color,
                                                        (int)curTransform.localPosition.x,
                                                        (int)-curTransform.localPosition.y,
                                                        (int)sprite.spriteSize.x,
                                                        (int)sprite.spriteSize.y,
                                                        sprite.depth, sprite.owner.renderInMainCamera) as UIImageSprite;            
            newSprite.SetTexCoords(sprite.texCoords);
            return newSprite;
        }
    }

    /// <summary>
    /// Takes a snapshot of the mesh's CPU data. Vertex, UV and color arrays are cloned, while the
    /// texture array is shared with this mesh. Indices of all submeshes are concatenated without
    /// offsets, including any spare capacity.
    /// </summary>
    public UISpriteMeshData GetMeshDataCopy()
    {
        UISpriteMeshData data = new UISpriteMeshData();
        data.name = this.name;
        data.textures = curTextures;
        
        data.vertices = (Vector3[])vertices.Clone();
        data.uvs = (Vector2[])UVs.Clone();
        data.colors = (Color[])colors.Clone();
        List<int> allTris = new List<int>();
        for (int i = 0; i < tris.Length; i++)
        {
            allTris.AddRange(tris[i]);
        }
        data.triangles = allTris.ToArray();

        // The counts come from the sprite definition, not from array lengths, so for text they can
        // be smaller than the copied arrays.
        data.spriteNumVertices = GetNumVertices();
        data.spriteNumTriangles = GetNumTriangles();
        data.depth = this.transform.position.z;

        data.lastUpdated = lastUpdate;

        data.position = this.transform.position;
        data.scale = this.transform.lossyScale;//NOTE: needs to be lossyScale not local scale due to having to flatten the hierarchy for multiple transform offsets to be applied
        data.rotation = this.transform.rotation;

        return data;
    }    
}
