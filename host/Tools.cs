// The game's editor tools and debug helpers, which have no caller in the game's flow, joined to the start by the host script
// command `tool NAME [args]`. Each tool
// builds only the objects and inputs its tool needs, calls the tool's own code (directly, or through the player loop for
// components), and returns what it computed. Objects that a tool places go far from the course (Site) and are removed after.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Tools
{
	static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
	static readonly Vector3 Site = new Vector3(0f, 0f, 20000f);   // far from every scene the host builds

	public static string Run(string[] args)
	{
		StringBuilder o = new StringBuilder();
		string name = args.Length > 0 ? args[0] : "";
		try
		{
			Tool(name, args, o);
		}
		catch (Exception e)
		{
			// what the tool computed up to here, then what stopped it
			o.Append("exception in tool ").Append(name).Append(": ").Append(e).Append('\n');
			Cleanup();
		}
		return o.ToString().TrimEnd('\n');
	}

	static void Tool(string name, string[] args, StringBuilder o)
	{
		switch (name)
		{
		case "preview": Preview(args, o); break;
		case "atlas": Atlas(args, o); break;
		case "bonetable": BoneTableTool(o); break;
		case "filterwidth": FilterWidth(o); break;
		case "sdf": HybridSdf(args, o); break;
		case "cubemap": CubemapTool(args, o); break;
		case "terrainalpha": TerrainAlpha(args, o); break;
		case "decal": DecalTool(args, o); break;
		case "materials": Materials(o); break;
		case "animprinter": AnimPrinter(o); break;
		case "bundles": Bundles(o); break;
		case "skaterdebug": SkaterDebugTool(o); break;
		case "debugskater": DebugSkaterTool(o); break;
		case "camera": CameraTool(args, o); break;
		default:
			o.Append("tools: preview [VIEW X Y], atlas MAXW MAXH WxH..., bonetable, filterwidth, sdf [SIZE], cubemap [SIZE], terrainalpha [X Y], ")
				.Append("decal [X Y], materials, animprinter, bundles, skaterdebug, debugskater, camera [free|orbit|fixed|profile|skater] [KEY SECONDS]");
			break;
		}
	}

	// ---- UI editor preview: UIEditorPreviewHandler, UIEditorPreviewSelection, UITooltip ----

	// Loads VIEW in preview mode, points at (X, Y) (screen, from the bottom left) and clicks, shows the pointed element's tooltip,
	// then previews a move-in animation on it (from 200 px to its left) and plays it.
	static void Preview(string[] a, StringBuilder o)
	{
		string view = a.Length > 1 ? a[1] : "UI/Shell/LandingScreen";
		Vector2 p = a.Length > 3 ? new Vector2(F(a[2]), F(a[3])) : new Vector2(170f, 40f);

		// The editor previews in a play session of its own: with the game running, its live UI would take the clicks.
		if (PersistentData.instance != null || UnityEngine.Object.FindObjectOfType(typeof(ShellManager)) != null)
		{
			Game.Boot("Empty");
			o.Append("preview: a fresh session in scene Empty (the game that ran is gone)\n");
		}
		MainCam();
		if (GUIStandards.instance == null) Temp(new GameObject("GUIStandards")).AddComponent<GUIStandards>().otherFonts = new Font[0];

		if (UIEditorPreviewHandler.instance == null) UIEditorPreviewHandler.instance = null;   // a destroyed one from an earlier session: LoadUI makes a new one
		UIEditorPreviewHandler.LoadUI(view, 1);
		UIEditorPreviewHandler h = UIEditorPreviewHandler.instance;
		Temp(h.gameObject);
		bool loaded = false;
		int clicked = -1;
		h.OnPreviewUILoaded += () => loaded = true;
		h.OnElementClickedOn += id => clicked = id;
		Frames(2);
		if (!loaded || h.previewUiRoot == null)
		{
			o.Append("preview: ").Append(view).Append(" did not load\n");
			Cleanup();
			return;
		}
		h.UpdateVisibility(new int[0]);   // the editor's visibility step: every element shown
		EngineLoop.Frame();
		o.Append("preview: loaded ").Append(h.previewUiRoot.name).Append(", ").Append(Count(h.previewUiRoot)).Append(" elements, preview mode ")
			.Append(UISystem.instance.isInPreviewMode).Append('\n');

		// pick: the element under (X, Y), as the selection notes it; give it a tooltip text, then point at it and click
		int id = UIEditorPreviewSelection.GetElementIDAtCoords((int)p.x, (int)p.y);
		UIElement e = h.previewUiRoot.FindByID(id);
		if (e == null)
		{
			o.Append("pick at ").Append(V(p)).Append(": nothing\n");
			Cleanup();
			return;
		}
		o.Append("pick at ").Append(V(p)).Append(": id ").Append(id).Append(' ').Append(e.name).Append(" at ").Append(R(new Rect(e.x, e.y, e.w, e.h))).Append('\n');
		UIOptions options = UIOptions.instance;
		string[] saved = { options.tooltipUILoc, options.tooltipElemName, options.tooltipTextElemName };
		options.tooltipUILoc = "UI/PersistentMenus/Dialogs";   // a box with a text, named once in its view
		options.tooltipElemName = "ProgressDialogBox";
		options.tooltipTextElemName = "DialogBodyLeftText";
		e.tooltipText = "Tip for " + e.name;
		Input.SetMousePosition(new Vector3(p.x, p.y, 0f));
		EngineLoop.Frame();
		Input.SetTouch(0, TouchPhase.Began, p);
		EngineLoop.Frame();
		Input.SetTouch(0, TouchPhase.Ended, p);
		EngineLoop.Frame();
		o.Append("click: OnElementClickedOn(").Append(clicked).Append(")\n");
		UIElement box = UISystem.instance.GetElementByName("ProgressDialogBox");
		UIElement boxText = box.GetNamed("DialogBodyLeftText", true);
		o.Append("tooltip (shown on touch, the platform has no hover): ").Append(box.IsEnabled() ? "shown" : "hidden").Append(" \"").Append(boxText.Text)
			.Append("\" at ").Append(V(new Vector2(box.x, box.y))).Append(" (GUI, from the top)\n");
		Vector2 away = new Vector2(p.x < Screen.width / 2 ? Screen.width - 2f : 2f, p.y < Screen.height / 2 ? Screen.height - 2f : 2f);
		Input.SetTouch(0, TouchPhase.Began, away);
		EngineLoop.Frame();
		Input.SetTouch(0, TouchPhase.Ended, away);
		EngineLoop.Frame();
		o.Append("touch at ").Append(V(away)).Append(": tooltip ").Append(box.IsEnabled() ? "shown" : "hidden").Append('\n');
		e.tooltipText = null;
		options.tooltipUILoc = saved[0];
		options.tooltipElemName = saved[1];
		options.tooltipTextElemName = saved[2];

		// animation preview: a move in from 200 px to the left, over half a second
		h.SetActiveElement(id);
		AnimInfo_Array anim = new AnimInfo_Array();
		anim.from = new float[] { e.x - 200f, e.y };
		anim.to = new float[] { e.x, e.y };
		anim.time = 0.5f;
		anim.loaded = true;
		h.UpdateAnimationPreview(UiAnimType.Move, UiAnimActivationType.OnEnable, anim);
		h.UpdateAnimPreviewValues(UiAnimType.Move, UiAnimActivationType.OnEnable, anim);
		UIElement[] siblings = e.parent.children;
		UIElement from = siblings[siblings.Length - 2], to = siblings[siblings.Length - 1];
		o.Append("anim preview: from ").Append(V(new Vector2(from.x, from.y))).Append(", to ").Append(V(new Vector2(to.x, to.y)))
			.Append(", element ").Append(e.IsEnabled() ? "shown" : "hidden").Append('\n');
		h.PlayAnimation(UiAnimType.Move, UiAnimActivationType.OnEnable);
		o.Append("play, element at:");
		EngineLoop.Frame();
		for (int i = 0; i <= 4; i++)
		{
			o.Append(' ').Append(((1 + i * 10) / 60f).ToString("0.00", Inv)).Append("s ").Append(V(new Vector2(e.x, e.y)));
			Frames(10);
		}
		o.Append('\n');
		o.Append("after play: preview elements ").Append(from.IsEnabled() && to.IsEnabled() ? "shown" : "hidden").Append('\n');
		h.DeactivateAnimationPreview();
		o.Append("preview closed: element at ").Append(V(new Vector2(e.x, e.y))).Append('\n');

		Cleanup();
	}

	static int Count(UIElement e)
	{
		int n = 1;
		if (e.children != null) foreach (UIElement c in e.children) n += Count(c);
		return n;
	}

	// ---- atlas packer: UIAtlas with PackedTextureNode ----

	// Packs textures of the given sizes (each filled with its own colour) into atlases of at most MAXW x MAXH.
	static void Atlas(string[] a, StringBuilder o)
	{
		if (a.Length < 4)
		{
			o.Append("usage: tool atlas MAXW MAXH WxH [WxH ...]");
			return;
		}
		List<Texture2D> textures = new List<Texture2D>();
		for (int i = 3; i < a.Length; i++)
		{
			string[] wh = a[i].Split('x');
			textures.Add(Filled("tex" + (i - 2), int.Parse(wh[0], Inv), int.Parse(wh[1], Inv), Tint(i - 3)));
		}
		AtlasOutput output = PackAtlas(int.Parse(a[1], Inv), int.Parse(a[2], Inv), textures.ToArray());
		for (int i = 0; i < output.atlases.Length; i++)
			o.Append("atlas ").Append(i).Append(": ").Append(output.atlases[i].width).Append('x').Append(output.atlases[i].height).Append('\n');
		for (int i = 0; i < output.textures.Length; i++)
		{
			Texture2D t = output.textures[i], atlas = output.atlases[output.atlasPerTexture[i]];
			Rect r = output.texCoords[i];
			// texCoords count y from the top; the atlas's pixels from the bottom
			Color c = atlas.GetPixel((int)(r.x + r.width / 2), atlas.height - 1 - (int)(r.y + r.height / 2));
			o.Append(t.name).Append(' ').Append(t.width).Append('x').Append(t.height).Append(" -> atlas ").Append(output.atlasPerTexture[i])
				.Append(" rect ").Append(R(r)).Append(" (y from the top), pixels ").Append(c == t.GetPixel(0, 0) ? "copied" : "NOT copied").Append('\n');
		}
	}

	public static AtlasOutput PackAtlas(int maxWidth, int maxHeight, Texture2D[] textures)
	{
		UIAtlas atlas = new UIAtlas(maxWidth, maxHeight, false, true);
		atlas.StartAtlasGeneration(false);
		foreach (Texture2D t in textures) atlas.RegisterNewAtlasTexture(t);
		return atlas.EndAtlasGeneration(false);
	}

	public static Texture2D Filled(string name, int w, int h, Color c)
	{
		Texture2D t = new Texture2D(w, h, TextureFormat.ARGB32, false);
		t.name = name;
		Color[] px = new Color[w * h];
		for (int i = 0; i < px.Length; i++) px[i] = c;
		t.SetPixels(px);
		t.Apply(false);
		return t;
	}

	static Color Tint(int i)
	{
		return new Color(((i * 37) % 256) / 255f, ((i * 91 + 60) % 256) / 255f, ((i * 53 + 120) % 256) / 255f, 1f);
	}

	// ---- bone table generator: AnimMirrorData.GenerateBoneTable through BoneTableGenerator ----

	static void BoneTableTool(StringBuilder o)
	{
		GameObject rider = Temp(Skeleton("Rider"));
		GameObject bindingPose = Temp(Skeleton("RiderBindingPose"));
		BoneTable table = GenerateBoneTable(rider, bindingPose);
		o.Append("bones: ").Append(AnimMirrorData.GetUniqueBones(rider.transform).Length).Append(", pairs: ").Append(table.GetNumElements()).Append('\n');
		foreach (BoneMap m in table.GetAllElements())
			o.Append(m.BoneLeftPath == "" ? "(root)" : m.BoneLeftPath).Append(" <-> ").Append(m.BoneRightPath == "" ? "(root)" : m.BoneRightPath).Append(" (flip ").Append(m.LeftToRightFlipRotation).Append(")\n");
		Cleanup();
	}

	// The editor's steps: load the binding pose, then generate the table for the clip's animated bones (every bone here).
	public static BoneTable GenerateBoneTable(GameObject rider, GameObject bindingPose)
	{
		AnimMirrorData data = rider.GetComponent<AnimMirrorData>();
		data.Load(bindingPose);
		List<string> animated = new List<string>();
		foreach (Transform bone in data.ActiveBones) animated.Add(AnimMirrorData.GetBonePath(bone, data.ActiveAnimation.transform));
		data.GenerateBoneTable("Idle", animated);
		return data.GetBoneTable();
	}

	// A made-up rider skeleton with left and right limbs, its Animation and AnimMirrorData on the root.
	public static GameObject Skeleton(string name)
	{
		GameObject root = new GameObject(name);
		root.transform.position = Site;
		root.AddComponent<Animation>();
		AnimMirrorData data = root.AddComponent<AnimMirrorData>();
		data.BoneTable = ScriptableObject.CreateInstance<BoneTable>();
		data.BoneTable.MirrorAxis = FlipAxis.YZ;
		Transform hips = Bone("Hips", root.transform, new Vector3(0f, 1f, 0f));
		Transform spine = Bone("Spine", hips, new Vector3(0f, 0.3f, 0f));
		Bone("Head", Bone("Neck", spine, new Vector3(0f, 0.4f, 0f)), new Vector3(0f, 0.1f, 0f));
		foreach (string side in new[] { "Left", "Right" })
		{
			float x = side == "Left" ? -1f : 1f;
			Bone(side + "Hand", Bone(side + "Arm", Bone(side + "Shoulder", spine, new Vector3(0.2f * x, 0.35f, 0f)), new Vector3(0.3f * x, 0f, 0f)), new Vector3(0.25f * x, 0f, 0f));
			Bone(side + "Foot", Bone(side + "Leg", Bone(side + "UpLeg", hips, new Vector3(0.1f * x, -0.1f, 0f)), new Vector3(0f, -0.45f, 0f)), new Vector3(0f, -0.45f, 0f));
		}
		return root;
	}

	static Transform Bone(string name, Transform parent, Vector3 local)
	{
		return Scenes.Child(parent.gameObject, name, local).transform;
	}

	// ---- CreateFilterWidthTexture ----

	static void FilterWidth(StringBuilder o)
	{
		Texture2D t = CreateFilterWidthTexture.CreateTexture();
		o.Append("texture ").Append(t.width).Append('x').Append(t.height).Append(' ').Append(t.format).Append(", ").Append(t.mipmapCount)
			.Append(" mips, filter ").Append(t.filterMode).Append('\n');
		o.Append("alpha per mip (texel 0,0; last texel):");
		for (int m = 0; m < t.mipmapCount; m++)
		{
			Color[] px = t.GetPixels(m);
			o.Append(' ').Append(m).Append(':').Append(px[0].a.ToString("0.000", Inv));
			if (px[px.Length - 1] != px[0]) o.Append("/").Append(px[px.Length - 1].a.ToString("0.000", Inv));
		}
		o.Append('\n');
	}

	// ---- CreateHybridSignedDistanceTexture ----

	// A distance field of a disc (radius SIZE/4, 0.5 on the edge, falling 1 per SIZE/2 texels) and a mipped texture whose level
	// i is grey i/10; the component merges them on its object's material and turns 1 degree a frame.
	static void HybridSdf(string[] a, StringBuilder o)
	{
		int size = a.Length > 1 ? int.Parse(a[1], Inv) : 128;
		GameObject go = Temp(new GameObject("HybridSDF"));
		go.transform.position = Site;
		go.SetActive(false);
		go.AddComponent<MeshFilter>();
		MeshRenderer mr = go.AddComponent<MeshRenderer>();
		mr.sharedMaterial = new Material(Shader.Find("Hybrid SDF"));
		CreateHybridSignedDistanceTexture c = go.AddComponent<CreateHybridSignedDistanceTexture>();
		c.signedDistanceTexture = DiscField(size);
		c.normalMippedTexture = GreyMips(size);
		go.SetActive(true);
		Frames(10);
		if (c.controlTex == null)
		{
			o.Append("sdf: the component stopped before making its control texture\n");
			Cleanup();
			return;
		}
		Texture2D main = c.normalMippedTexture, control = c.controlTex;
		int mid = size / 2, edge = size / 2 + size / 4;
		o.Append("main ").Append(main.width).Append('x').Append(main.height).Append(", ").Append(main.mipmapCount).Append(" mips; level 0 texels (")
			.Append(mid).Append(',').Append(mid).Append(")=").Append(A(main.GetPixel(mid, mid))).Append(" (").Append(edge).Append(',').Append(mid).Append(")=")
			.Append(A(main.GetPixel(edge, mid))).Append(" (0,0)=").Append(A(main.GetPixel(0, 0))).Append("; level 1 texel (0,0)=").Append(A(main.GetPixels(1)[0])).Append('\n');
		o.Append("control ").Append(control.width).Append('x').Append(control.height).Append(' ').Append(control.format).Append(", ").Append(control.mipmapCount)
			.Append(" mips, filter ").Append(control.filterMode).Append("; alpha per level:");
		for (int m = 0; m < Math.Min(8, control.mipmapCount); m++) o.Append(' ').Append(A(control.GetPixels(m)[0]));
		o.Append('\n');
		Material mat = mr.material;
		o.Append("material: _MainTex ").Append(mat.GetTexture("_MainTex") == main ? "= main" : "unset").Append(", _ControlTex ")
			.Append(mat.GetTexture("_ControlTex") == control ? "= control" : "unset").Append("; turned ").Append(go.transform.eulerAngles.y.ToString("0", Inv))
			.Append(" degrees in 10 frames\n");
		Cleanup();
	}

	public static Texture2D DiscField(int size)
	{
		Texture2D t = new Texture2D(size, size, TextureFormat.Alpha8, false);
		t.name = "disc_sdf";
		float centre = size / 2, radius = size / 4, range = size / 2;
		Color[] px = new Color[size * size];
		for (int y = 0; y < size; y++)
			for (int x = 0; x < size; x++)
			{
				float d = Mathf.Sqrt((x - centre) * (x - centre) + (y - centre) * (y - centre));
				float v = Mathf.Clamp01(0.5f + (radius - d) / range);
				px[y * size + x] = new Color(v, v, v, v);
			}
		t.SetPixels(px);
		t.Apply(false);
		return t;
	}

	public static Texture2D GreyMips(int size)
	{
		Texture2D t = new Texture2D(size, size, TextureFormat.ARGB32, true);
		t.name = "grey_mips";
		for (int m = 0; m < t.mipmapCount; m++)
		{
			Color[] px = t.GetPixels(m);
			float v = m / 10f;
			for (int i = 0; i < px.Length; i++) px[i] = new Color(v, v, v, v);
			t.SetPixels(px, m);
		}
		t.Apply(false);
		return t;
	}

	// ---- RuntimeCubemapCreator ----

	static void CubemapTool(string[] a, StringBuilder o)
	{
		int size = a.Length > 1 ? int.Parse(a[1], Inv) : 128;
		Cubemap cube = new Cubemap(size, TextureFormat.ARGB32, true);
		cube.name = "TestCube";
		Material mat = new Material(Shader.Find("Specular Test"));
		GameObject go = Temp(new GameObject("RuntimeCubemapCreator"));
		go.SetActive(false);
		RuntimeCubemapCreator c = go.AddComponent<RuntimeCubemapCreator>();
		c.cubeToConvert = cube;
		c.testMat = mat;
		go.SetActive(true);
		o.Append("cubemap ").Append(cube.width).Append(", ").Append(cube.mipmapCount).Append(" mips; alpha per mip (face +X; face -Z):");
		for (int m = 0; m < Math.Min(8, cube.mipmapCount); m++)
			o.Append(' ').Append(m).Append(':').Append(A(cube.GetPixels(CubemapFace.PositiveX, m)[0])).Append(';').Append(A(cube.GetPixels(CubemapFace.NegativeZ, m)[0]));
		o.Append('\n');
		o.Append("_SpecPower:");
		for (int i = 0; i < 4; i++)
		{
			Frames(20);
			o.Append(' ').Append(mat.GetFloat("_SpecPower").ToString("0.000", Inv));
		}
		o.Append(" (every 20 frames)\n");
		Cleanup();
	}

	// ---- GetTerrainAlpha ----

	// A 100 m terrain whose 16x16 splat map has two layers: layer 0 rises from 0 at x=0 to 1 at the far side, layer 1 is 1 - layer 0.
	// The main camera looks straight down on it from 50 m; the pointer at (X, Y) on screen.
	static void TerrainAlpha(string[] a, StringBuilder o)
	{
		Vector2 p = a.Length > 2 ? new Vector2(F(a[1]), F(a[2])) : new Vector2(Screen.width * 0.75f, Screen.height * 0.5f);
		Terrain terrain = SplatTerrain();
		Camera cam = TopCamera(terrain.transform.position + new Vector3(50f, 50f, 50f));
		GameObject go = Temp(new GameObject("GetTerrainAlpha"));
		go.AddComponent<GetTerrainAlpha>();
		Input.SetMousePosition(new Vector3(p.x, p.y, 0f));
		EngineLoop.Frame();   // the tool logs the splat position and the alphas under the pointer
		o.Append("pointer ").Append(V(p)).Append('\n');
		RaycastHit hit;
		if (Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit))
		{
			Vector3 local = hit.point - terrain.transform.position;
			o.Append("hit at terrain (").Append(local.x.ToString("0.0", Inv)).Append(", ").Append(local.z.ToString("0.0", Inv)).Append("): Point")
				.Append(Floats(GetTerrainAlpha.Point(terrain, hit.point.x, hit.point.z))).Append(" Bilinear")
				.Append(Floats(GetTerrainAlpha.Bilinear(terrain, hit.point.x, hit.point.z))).Append('\n');
		}
		Input.SetMousePosition(Vector3.zero);
		Cleanup();
	}

	public static Terrain SplatTerrain()
	{
		TerrainData data = new TerrainData();
		data.size = new Vector3(100f, 10f, 100f);
		data.alphamapResolution = 16;
		float[,,] map = new float[16, 16, 2];
		for (int y = 0; y < 16; y++)
			for (int x = 0; x < 16; x++)
			{
				map[y, x, 0] = x / 15f;
				map[y, x, 1] = 1f - x / 15f;
			}
		data.SetAlphamaps(0, 0, map);
		GameObject go = Temp(new GameObject("SplatTerrain"));
		go.transform.position = Site;
		Terrain terrain = go.AddComponent<Terrain>();
		terrain.terrainData = data;
		go.AddComponent<TerrainCollider>().terrainData = data;
		return terrain;
	}

	static string Floats(float[] v)
	{
		if (v == null) return " null";
		StringBuilder s = new StringBuilder(" [");
		for (int i = 0; i < v.Length; i++) s.Append(i == 0 ? "" : ", ").Append(v[i].ToString("0.000", Inv));
		return s.Append(']').ToString();
	}

	// ---- DecalTester with DecalSystem ----

	// A 20 m floor under a camera looking straight down; a left click at (X, Y) puts a 2 m decal where it hits.
	static void DecalTool(string[] a, StringBuilder o)
	{
		Vector2 p = a.Length > 2 ? new Vector2(F(a[1]), F(a[2])) : new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		GameObject floor = Temp(new GameObject("DecalFloor"));
		floor.transform.position = Site + new Vector3(0f, -0.5f, 0f);
		floor.AddComponent<BoxCollider>().size = new Vector3(20f, 1f, 20f);
		Camera cam = TopCamera(Site + new Vector3(0f, 10f, 0f));

		GameObject go = Temp(new GameObject("Decals"));
		go.SetActive(false);
		DecalSystem system = go.AddComponent<DecalSystem>();
		system.MainCamera = cam;
		Decal left = Temp(new GameObject("SplatDecal")).AddComponent<Decal>();
		left.MinSize = left.MaxSize = 2f;
		left.Material = new Material(Shader.Find("Decal"));
		Decal right = Temp(new GameObject("ScorchDecal")).AddComponent<Decal>();
		right.MinSize = right.MaxSize = 1f;
		right.Material = left.Material;
		DecalTester tester = go.AddComponent<DecalTester>();
		tester.DecalSystem = system;
		tester.LeftMouse_Decal = left;
		tester.RightMouse_Decal = right;
		go.SetActive(true);

		Input.SetTouch(0, TouchPhase.Began, p);
		EngineLoop.Frame();
		Input.SetTouch(0, TouchPhase.Ended, p);
		EngineLoop.Frame();
		int n = 0;
		foreach (MeshFilter f in (MeshFilter[])UnityEngine.Object.FindObjectsOfType(typeof(MeshFilter)))
		{
			if (!f.name.StartsWith("Decal instance")) continue;
			Temp(f.gameObject);
			Mesh m = f.sharedMesh;
			Vector3[] v = m.vertices;
			o.Append(f.name).Append(": ").Append(v.Length).Append(" vertices, ").Append(m.triangles.Length / 3).Append(" triangles;");
			foreach (Vector3 x in v) o.Append(' ').Append(V3(x - Site));
			o.Append(" (from the floor's centre)\n");
			n++;
		}
		if (n == 0) o.Append("click at ").Append(V(p)).Append(": no decal\n");
		Cleanup();
	}

	// ---- materialInstanceTest ----

	static void Materials(StringBuilder o)
	{
		Material shared = new Material(Shader.Find("Diffuse"));
		shared.name = "SharedMat";
		shared.color = Color.grey;
		Renderer[] boxes = new Renderer[3];
		for (int i = 0; i < 3; i++)
		{
			GameObject r = Temp(new GameObject("Box" + i));
			r.transform.position = Site + new Vector3(i * 2f, 0f, 0f);
			r.AddComponent<MeshFilter>();
			boxes[i] = r.AddComponent<MeshRenderer>();
			boxes[i].sharedMaterial = shared;
		}
		GameObject go = Temp(new GameObject("materialInstanceTest"));
		go.AddComponent<materialInstanceTest>().mat = shared;
		Frames(2);   // Start logs the renderers it found
		o.Append("materialInstanceTest's OnGUI drew:\n");
		Screens.GuiTexts(o);
		foreach (string button in GUI.DrawnTexts())
		{
			Game.Click(button);   // the script's `click TEXT`
			o.Append("press \"").Append(button).Append("\":");
			foreach (Renderer r in boxes) o.Append(' ').Append(r.name).Append(' ').Append(r.sharedMaterial.name).Append(" _Color ").Append(r.sharedMaterial.color);
			o.Append('\n');
		}
		Cleanup();
	}

	// ---- AnimationPrinter ----

	static void AnimPrinter(StringBuilder o)
	{
		GameObject go = Temp(new GameObject("PrintedRider"));
		go.transform.position = Site;
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(Scenes.Clip("Idle", 2f, WrapMode.Loop), "Idle");
		anim.AddClip(Scenes.Clip("Ollie", 1f, WrapMode.Once), "Ollie");
		go.AddComponent<AnimationPrinter>();
		anim.Play("Idle");
		Frames(30);
		anim.CrossFade("Ollie", 0.5f);
		Frames(15);
		o.Append("AnimationPrinter on ").Append(go.name).Append(", 45 frames; its OnGUI drew:\n");
		Screens.GuiTexts(o);
		Cleanup();
	}

	// ---- BundleManagerDebug ----

	static void Bundles(StringBuilder o)
	{
		BundleManager bm = (BundleManager)UnityEngine.Object.FindObjectOfType(typeof(BundleManager));
		if (bm == null) bm = Temp(new GameObject("BundleManager")).AddComponent<BundleManager>();
		// the run's own directory (the shipped one lists nothing), in the text form BundleDirectory reads: type, name, version, assets
		BundleDirectory kept = bm.dir;
		bm.dir = new BundleDirectory();
		bm.dir.LoadDirectory("Level\tTutorial_New\t2\nAssets\tBoards\t3\tboard01@Assets/legos/boards\tboard02\nMusic\tHelp Computer\t1\n", false);
		GameObject go = Temp(new GameObject("BundleManagerDebug"));
		BundleManagerDebug debug = go.AddComponent<BundleManagerDebug>();
		EngineLoop.Frame();
		o.Append("BundleManagerDebug found ").Append(debug.bm == null ? "no BundleManager" : debug.bm.name).Append("; its OnGUI drew:\n");
		Screens.GuiTexts(o);
		bm.dir = kept;
		Cleanup();
	}

	// ---- the rider's debug helpers: SkaterDebug, DebugSkater, DirectCameraControl ----

	// The rider of the running level; when there is none, a run of the first level is started the way MountainSelectPage does.
	static Skater Rider(StringBuilder o)
	{
		Skater s = (Skater)UnityEngine.Object.FindObjectOfType(typeof(Skater));
		if (s != null) return s;
		if (PersistentData.instance == null)
		{
			Game.Boot();
			for (int i = 0; i < 120; i++) EngineLoop.Frame();
			o.Append("booted the game (PreShell, 2 s)\n");
		}
		ProgressionLevelData level = ProgressionInterface.GetLevelDataById(1);
		if (level == null)
		{
			o.Append("no rider and no level 1 in the progression data\n");
			return null;
		}
		Ride(level);
		for (int i = 0; i < 60 * 20; i++)
		{
			EngineLoop.Frame();
			s = (Skater)UnityEngine.Object.FindObjectOfType(typeof(Skater));
			if (s != null) break;
		}
		if (s == null) o.Append("started level ").Append(level.levelToLoad).Append(" but no rider came in 20 s\n");
		else o.Append("started level ").Append(level.levelToLoad).Append(" (").Append(Application.loadedLevelName).Append(") for the rider\n");
		return s;
	}

	// Loads the level as the mountain select's Ride does (MountainSelectPage.cs:440-451).
	public static void Ride(ProgressionLevelData level)
	{
		MountainSelectPage.selectedLevelData = level;
		PersistentData.instance.nextLevel = level.levelToLoad;
		PersistentData.instance.nextProgression = level.progressionToLoad;
		PersistentData.instance.nextArtIndex = level.levelArtIndex;
		PersistentData.instance.nextLoadingScreen = level.loadingScreen;
		PersistentData.instance.LoadNextLevel();
	}

	static void SkaterDebugTool(StringBuilder o)
	{
		Skater skater = Rider(o);
		if (skater == null) return;
		SkaterDebug debug = skater.gameObject.AddComponent<SkaterDebug>();
		Frames(30);
		LineRenderer line = skater.GetComponent<LineRenderer>();
		o.Append("SkaterDebug on ").Append(skater.name).Append("; its OnGUI drew:\n");
		Screens.GuiTexts(o);
		o.Append("its line ");
		if (line == null) o.Append("none\n");
		else
		{
			// the stand-in keeps the line's points in a field of its own
			Vector3[] points = (Vector3[])typeof(LineRenderer).GetField("m_Positions", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(line);
			o.Append(line.enabled ? "enabled" : "disabled").Append(", local space ").Append(!line.useWorldSpace).Append(", points");
			foreach (Vector3 v in points) o.Append(' ').Append(V3(v));
			o.Append('\n');
			UnityEngine.Object.Destroy(line);
		}
		UnityEngine.Object.Destroy(debug);
		EngineLoop.Frame();
	}

	// DebugSkater is turned on by the debug menu's third button (UIMobileDebugMenu: BurkeButton02, "debug skater enabled");
	// from then on the rider stores the animation states it plays (Skater.UpdatePostMove).
	static void DebugSkaterTool(StringBuilder o)
	{
		Skater skater = Rider(o);
		if (skater == null) return;
		DebugSkater debug = skater.GetComponent<DebugSkater>();
		if (debug == null)
		{
			o.Append("the rider has no DebugSkater\n");
			return;
		}
		o.Append("DebugSkater ").Append(debug.enabled ? "on" : "off").Append('\n');
		// open the menu, press the key, close it
		if (!Press("ToggleDebugMenuButton", "BurkeButton02", o) || !Press("BurkeButton02", null, o) || !Press("ToggleDebugMenuButton", null, o)) return;
		Frames(30);
		o.Append("DebugSkater ").Append(debug.enabled ? "on" : "off").Append("; the OnGUI drew:\n");
		Screens.GuiTexts(o);
	}

	// Taps the centre of the enabled UI element `name` until `then` (when given) is enabled, at most three times.
	static bool Press(string name, string then, StringBuilder o)
	{
		for (int tries = 0; tries < 3; tries++)
		{
			// a dialog of the game's (the review request comes with some launches) takes every tap: answer it first
			Vector2? cancel = UISystem.instance != null && UISystem.instance.DialogActive() ? Screens.CentreOf("CancelButton") : null;
			if (cancel != null)
			{
				Input.SetTouch(0, TouchPhase.Began, cancel.Value);
				EngineLoop.Frame();
				Input.SetTouch(0, TouchPhase.Ended, cancel.Value);
				Frames(30);
				o.Append("click CancelButton (the game's dialog)\n");
			}
			Vector2? p = Screens.CentreOf(name);
			if (p == null)
			{
				o.Append("no enabled UI element ").Append(name).Append('\n');
				return false;
			}
			Input.SetTouch(0, TouchPhase.Began, p.Value);
			EngineLoop.Frame();
			Input.SetTouch(0, TouchPhase.Ended, p.Value);
			EngineLoop.Frame();
			o.Append("click ").Append(name).Append('\n');
			if (then == null) return true;
			for (int i = 0; i < 30; i++)
			{
				if (Screens.CentreOf(then) != null) return true;
				EngineLoop.Frame();
			}
		}
		o.Append(then).Append(" did not show\n");
		return false;
	}

	// DirectCameraControl on the main camera, in MODE, with KEY held for SECONDS (w/a/s/d/q/e/up/down/left/right).
	static void CameraTool(string[] a, StringBuilder o)
	{
		string modeName = a.Length > 1 ? a[1] : "free";
		DirectCameraControl.Mode mode;
		switch (modeName)
		{
		case "skater": mode = DirectCameraControl.Mode.SkaterCam; break;
		case "free": mode = DirectCameraControl.Mode.FreeCam; break;
		case "orbit": mode = DirectCameraControl.Mode.OrbitCam; break;
		case "fixed": mode = DirectCameraControl.Mode.FixedCam; break;
		case "profile": mode = DirectCameraControl.Mode.ProfileCam; break;
		default: o.Append("camera modes: skater, free, orbit, fixed, profile\n"); return;
		}
		string keyName = a.Length > 2 ? a[2] : "w";
		float seconds = a.Length > 3 ? F(a[3]) : 1f;
		KeyCode key;
		if (!Enum.TryParse(keyName, true, out key) && !Enum.TryParse(keyName + "Arrow", true, out key))
		{
			o.Append("no key ").Append(keyName).Append('\n');
			return;
		}
		Skater skater = Rider(o);
		if (skater == null) return;
		Camera cam = Camera.main;
		DirectCameraControl control = cam.GetComponent<DirectCameraControl>();
		if (control == null) control = cam.gameObject.AddComponent<DirectCameraControl>();
		control.mode = mode;
		cam.GetComponent<SkaterCam>().enabled = mode == DirectCameraControl.Mode.SkaterCam;   // the debug camera drives it alone: SkaterCam.LateTick waits while off
		EngineLoop.Frame();
		Vector3 before = cam.transform.position - skater.transform.position;
		Quaternion rot = cam.transform.rotation;
		Input.SetKey(key, true);
		Frames((int)Math.Round(seconds * 60f));
		Input.SetKey(key, false);
		EngineLoop.Frame();
		Vector3 after = cam.transform.position - skater.transform.position;
		o.Append("DirectCameraControl ").Append(control.mode).Append(", key ").Append(key).Append(' ').Append(seconds.ToString("0.##", Inv)).Append(" s: camera from the rider ")
			.Append(V3(before)).Append(" -> ").Append(V3(after)).Append(", looking ").Append(V3(rot * Vector3.forward)).Append(" -> ").Append(V3(cam.transform.forward)).Append('\n');
	}

	// ---- helpers ----

	static readonly List<GameObject> made = new List<GameObject>();

	static GameObject Temp(GameObject go)
	{
		made.Add(go);
		return go;
	}

	static GameObject hiddenMain;

	// A camera of the tool's own, tagged MainCamera while the tool runs (the game's main camera, if any, is untagged till Cleanup).
	static Camera MainCam()
	{
		Camera old = Camera.main;
		if (old != null)
		{
			hiddenMain = old.gameObject;
			hiddenMain.tag = "Untagged";
		}
		GameObject go = Temp(new GameObject("Tool Camera"));
		go.tag = "MainCamera";
		return go.AddComponent<Camera>();
	}

	// The main camera looking straight down from `at`.
	static Camera TopCamera(Vector3 at)
	{
		Camera cam = MainCam();
		cam.transform.position = at;
		cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		return cam;
	}

	// Removes what the tool placed and puts the main camera back.
	static void Cleanup()
	{
		foreach (GameObject go in made)
			if (go != null) UnityEngine.Object.Destroy(go);
		made.Clear();
		if (hiddenMain != null) hiddenMain.tag = "MainCamera";
		hiddenMain = null;
		EngineLoop.Frame();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++) EngineLoop.Frame();
	}

	static float F(string s) { return float.Parse(s, Inv); }
	static string A(Color c) { return c.a.ToString("0.000", Inv); }
	static string V(Vector2 v) { return "(" + v.x.ToString("0.#", Inv) + ", " + v.y.ToString("0.#", Inv) + ")"; }
	static string V3(Vector3 v) { return "(" + v.x.ToString("0.##", Inv) + ", " + v.y.ToString("0.##", Inv) + ", " + v.z.ToString("0.##", Inv) + ")"; }
	static string R(Rect r) { return "(" + r.x.ToString("0.#", Inv) + ", " + r.y.ToString("0.#", Inv) + ", " + r.width.ToString("0.#", Inv) + ", " + r.height.ToString("0.#", Inv) + ")"; }
}
