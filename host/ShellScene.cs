// The shell's 3D scene, as Unity's editor held it: ShellCameraManager with a camera
// position for each ShellCameraPosition, ShellCharacterManager with its spawn points, and the prefabs the shell pages ask
// AssetManager for: "skatermanshell" (the boarder: ActorStats, an Animation with every clip ShellCharacterAnimManager
// plays, a skinned mesh that ActorStats fills) and the models the item data names (heads, torsos, pants, the board), which
// the shell's boarder and the level's rider (Levels.cs) both wear.
// No art: blank meshes; each model's material is named after the model, so the boarder's materials say how it is dressed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

static class ShellScene
{
	// clips that the pages name (BoardSelectPage.cs:136/154, CharacterSelectPage.cs:114, TrickSelectPage.cs:168), each with
	// its "Female" variant (ShellCharacterAnimManager adds the suffix for the female build)
	static readonly string[] Idles = { "CharacterSelect", "BoardSelect" };
	static readonly string[] Transitions = { "CharSelect2BoardSelect", "BoardSelect2CharSelect" };

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public static void Build()
	{
		// the camera spots, one a ShellCameraPosition, spread along x so that a move between them shows
		GameObject cams = new GameObject("ShellCameraManager");
		ShellCameraManager manager = cams.AddComponent<ShellCameraManager>();
		string[] names = Enum.GetNames(typeof(ShellCameraPosition));
		manager.cameras = new Camera[names.Length];
		foreach (string n in names)
		{
			int i = (int)Enum.Parse(typeof(ShellCameraPosition), n);
			GameObject go = Child(cams, "Camera_" + n, new Vector3(i * 2f, 1.5f, -4f));
			Camera cam = go.AddComponent<Camera>();
			cam.enabled = false;
			manager.cameras[i] = cam;
		}

		// where the boarder stands: Default, and TrickSelect (closer to the camera, for the trick previews)
		GameObject spawns = new GameObject("ShellCharacterManager");
		ShellCharacterManager characters = spawns.AddComponent<ShellCharacterManager>();
		characters.spawnPositions = new Transform[]
		{
			Child(spawns, "Spawn_Default", Vector3.zero).transform,
			Child(spawns, "Spawn_TrickSelect", new Vector3(0f, 0f, -1.5f)).transform,
		};
	}

	// What `state` shows of the shell: the camera spot, the boarder's clip and what it wears (model and skin materials).
	public static void State(StringBuilder sb)
	{
		ShellCameraManager cams = ShellCameraManager.instance;
		if (cams != null) sb.Append(" camera=").Append((ShellCameraPosition)cams.nextCameraIndex);
		ShellCharacterManager characters = ShellCharacterManager.instance;
		if (characters == null || characters.player == null) return;
		Animation anim = characters.player.GetComponentInChildren<Animation>();
		AnimationState shown = null;   // the clip playing with the most weight (a cross-fade ends in 0.3 s)
		if (anim != null)
			foreach (AnimationState s in anim)
				if (s.enabled && (shown == null || s.weight > shown.weight)) shown = s;
		if (shown != null) sb.Append(" boarderAnim=").Append(shown.name);
		SkinnedMeshRenderer mesh = characters.player.GetComponentInChildren<SkinnedMeshRenderer>();
		if (mesh == null || mesh.sharedMaterials == null) return;
		List<string> worn = new List<string>();
		foreach (Material m in mesh.sharedMaterials) if (m != null) worn.Add(m.name);
		sb.Append(" boarder=").Append(string.Join("+", worn));
	}

	static readonly FieldInfo colorField = typeof(UIElement).GetField("color", BindingFlags.Instance | BindingFlags.NonPublic);

	// What `screen` shows of a stat bar (BoardSelectPage.SetupStatBar): its span and colour.
	public static void Bar(UIElement e, StringBuilder sb)
	{
		if (!e.isBar) return;
		sb.Append(e.name).Append(": bar ").Append(e.barstart.ToString("0.0", CultureInfo.InvariantCulture))
			.Append('-').Append(e.barend.ToString("0.0", CultureInfo.InvariantCulture));
		Color c = (Color)colorField.GetValue(e);
		if (e.barend > e.barstart && c != Color.white) sb.Append(c == Color.green ? " green" : c == Color.red ? " red" : "");
		sb.Append('\n');
	}

	// ---- prefabs (built once per launch; EngineLoop.Reset destroys them with everything else) ----

	// Joined to Scenes' prefab table, so that ResourceReferencer hands them to AssetManager at boot.
	public static void MakePrefabs()
	{
		GameObject any;
		if (prefabs.TryGetValue("skatermanshell", out any) && any != null) return;
		prefabs.Clear();
		ItemsWrapper items = Resources.Load("items.json.txt", typeof(ItemsWrapper)) as ItemsWrapper;
		List<Item> list = items != null && items.itemImport != null && items.itemImport.itemlist != null ? new List<Item>(items.itemImport.itemlist) : new List<Item>();
		Boarder(list);
		foreach (Item item in list)
			if (!string.IsNullOrEmpty(item.model) && !prefabs.ContainsKey(item.model)) Model(item.model);
	}

	// "skatermanshell": ActorStats on the root, the Animation on a child (ShellCharacterManager.cs:185-186), a skinned mesh.
	static void Boarder(List<Item> items)
	{
		GameObject root = NewPrefab("skatermanshell");
		GameObject doll = Child(root, "Skater", Vector3.zero);
		Animation anim = doll.AddComponent<Animation>();
		anim.playAutomatically = false;
		foreach (string sex in new string[] { "", "Female" })
		{
			foreach (string n in Idles) AddClip(anim, n + sex, 2f, WrapMode.Loop);
			foreach (string n in Transitions) AddClip(anim, n + sex, 1f, WrapMode.ClampForever);
		}
		// each trick's preview clips (TrickSelectPage.cs:238-243): the first plays once, the next loops
		foreach (Item item in items)
			if (item.trick != null && item.trick.anims != null)
				for (int i = 0; i < item.trick.anims.Length; i++)
					if (anim[item.trick.anims[i]] == null) AddClip(anim, item.trick.anims[i], 1f, i == 0 ? WrapMode.ClampForever : WrapMode.Loop);

		SkinnedMeshRenderer smr = Child(root, "SkaterMesh", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
		smr.sharedMesh = new Mesh();
		root.AddComponent<ActorStats>();
	}

	// A model part as ActorStats.AddModel takes it apart: a skinned mesh with one sub-mesh and a material of its name.
	static void Model(string name)
	{
		GameObject root = NewPrefab(name);
		SkinnedMeshRenderer smr = Child(root, name + "_mesh", Vector3.zero).AddComponent<SkinnedMeshRenderer>();
		smr.sharedMesh = new Mesh();
		smr.sharedMesh.subMeshCount = 1;
		smr.sharedMaterial = new Material(Shader.Find("Diffuse"));
		smr.sharedMaterial.name = name;
	}

	static void AddClip(Animation anim, string name, float length, WrapMode wrap)
	{
		anim.AddClip(Scenes.Clip(name, length, wrap), name);
	}

	static GameObject NewPrefab(string name)
	{
		return prefabs[name] = Scenes.Prefab(name);
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		return Scenes.Child(parent, name, localPosition);
	}
}
