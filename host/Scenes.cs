// The scenes and prefabs that Unity's editor held, built in code with the fewest objects and inspector values that the
// game's jobs need. EngineLoop.SceneBuilder calls Build with the name of
// the level being loaded, after the old level's objects are gone.
using System;
using System.Collections.Generic;
using UnityEngine;

static class Scenes
{
	// Shell pages: GameObject name (the page's key), component, UI view path (Resources), load type.
	public static readonly Page[] Pages =
	{
		new Page("LoadingScreen", typeof(LoadingScreenPage), "UI/Shell/LoadingScreen", ShellPageType.InGameOnly),
		new Page("LandingScreen", typeof(LandingScreenPage), "UI/Shell/LandingScreen", ShellPageType.ShellPage),
		new Page("StartScreen", typeof(StartScreenPage), "UI/Shell/StartScreen", ShellPageType.ShellPage),
		new Page("CharacterSelect", typeof(CharacterSelectPage), "UI/Shell/CharacterSelect", ShellPageType.ShellPage),
		new Page("BoardSelect", typeof(BoardSelectPage), "UI/Shell/BoardSelect", ShellPageType.ShellPage),
		new Page("SkinSelect", typeof(SkinSelectPage), "UI/Shell/SkinSelect", ShellPageType.ShellPage),
		new Page("TrickSelect", typeof(TrickSelectPage), "UI/Shell/TrickSelect", ShellPageType.ShellPage),
		new Page("TrickSelectZoomed", typeof(TrickSelectZoomedPage), "UI/Shell/TrickSelectZoomed", ShellPageType.ShellPage),
		new Page("MountainSelect", typeof(MountainSelectPage), "UI/Shell/MountainSelect", ShellPageType.ShellPage),
		new Page("Bank", typeof(BankPage), "UI/Shell/Bank", ShellPageType.ShellPage),
		new Page("MarketingScreen", typeof(MarketingScreenPage), "UI/Shell/MarketingScreen", ShellPageType.InGameOnly),
		new Page("CreditsScreen", typeof(CreditsScreenPage), "UI/Shell/CreditsScreen", ShellPageType.InGameOnly),
		new Page("ResultsScreen", typeof(ResultsScreenPage), "UI/Shell/ResultsScreen", ShellPageType.InGameOnly),
		new Page("InGameHud", typeof(InGameHudPage), "UI/HUD/InGameHud", ShellPageType.HudPage),
	};

	// The UI state a page enters when activated. A page's view is loaded disabled (root isEnabledOnStart false, so that the
	// pages loaded together do not all show) and OnScreenEnable enables its root; the empty state would then apply
	// isEnabledOnStart to the whole tree again, root included, and hide the page it has just shown (UIElement
	// SetEnabledTreeFromState). A named state enables only its own elements: those of the view's uiState "main", if any.
	public const string MainState = "Main";

	public class Page
	{
		public readonly string name, path;
		public readonly Type type;
		public readonly ShellPageType load;
		public Page(string name, Type type, string path, ShellPageType load) { this.name = name; this.type = type; this.path = path; this.load = load; }
	}

	// Prefabs by name, as ResourceReferencer hands them to AssetManager.
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public static void Build(string scene)
	{
		MakePrefabs();
		switch (scene)
		{
		case "PreShell": PreShell(); break;
		case "Empty": Empty(); break;
		case "Shell":
		case "Shell_3gs": Shell(); break;
		default:
			// gameplay levels: Levels.cs builds the level of each that the progression data names
			if (!Levels.Build(scene))
				Debug.LogError("Level '" + scene + "' couldn't be loaded because it has not been added to the build settings.");
			break;
		}
	}

	// ---- scenes ----

	// The boot scene. Creation order is Start order: ResourceReferencer registers the prefabs before UILoader.Start,
	// PersistentData.Start and ThirdSplashScreen.Start use them.
	static void PreShell()
	{
		MainCamera();

		GameObject persistent = new GameObject("PersistentData");
		ResourceReferencer refs = persistent.AddComponent<ResourceReferencer>();
		refs.allPrefabs = AllPrefabs();
		refs.allTextures = Icons();
		refs.allMaterials = Materials();
		refs.allSounds = new AudioClip[0];
		persistent.AddComponent<AssetManager>();
		UISystemComponents(new GameObject("UI System"), true);
		PersistentSingletons(persistent);

		GameObject bundles = new GameObject("BundleManager");
		bundles.AddComponent<BundleManager>();

		GameObject splash = new GameObject("ThirdSplashScreen");
		ThirdSplashScreen s = splash.AddComponent<ThirdSplashScreen>();
		s.ipadTexture1 = Blank("splash_ipad", 1024, 768);
		s.iphoneTexture1 = Blank("splash_iphone", 480, 320);
	}

	// Between levels: its MemoryClearer tells the loading screen that memory is clear.
	static void Empty()
	{
		new GameObject("MemoryClearer").AddComponent<MemoryClearer>();
	}

	// The shell's 3D scene; the menus themselves are the persistent ShellManager's pages.
	static void Shell()
	{
		MainCamera();
		ShellScene.Build();   // ShellCameraManager, ShellCharacterManager, the boarder and model prefabs
		Sound.AddToShell();   // menu playlist, ambient loop
	}

	static void MainCamera()
	{
		GameObject go = new GameObject("Main Camera");
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
	}

	// The persistent UI (PreShell's, and the level's debug-boot prefab, Levels.cs): with the boot's sounds when `withSound`.
	public static void UISystemComponents(GameObject ui, bool withSound)
	{
		ui.AddComponent<UISystem>().isPersistent = true;
		ui.AddComponent<GUIStandards>().otherFonts = new Font[0];
		ui.AddComponent<UIMobilePersistentMenu>();
		if (withSound) Sound.AddToPreShell(ui);   // SoundManager, music channel, one-shot pool, UI sounds
		ui.AddComponent<UIMobileDebugMenu>();
		UILoader loader = ui.AddComponent<UILoader>();
		loader.elementsToLoad = new string[] { "UI/PersistentMenus/PersistentMenu", "UI/PersistentMenus/Dialogs", "UI/PersistentMenus/DebugMenu" };
		loader.pvpElementsToLoad = new string[0];
	}

	// The persistent singletons after the prefab registry (ResourceReferencer, AssetManager) on the same object.
	public static void PersistentSingletons(GameObject persistent)
	{
		persistent.AddComponent<PersistentData>();
		persistent.AddComponent<ItemManager>();
		persistent.AddComponent<PurchaseManager>();
		persistent.AddComponent<ProgressionInterface>();
		persistent.AddComponent<AssetManagerLod>();
		persistent.AddComponent<PreseedManager>();
		persistent.AddComponent<QualityMonitor>();
		persistent.AddComponent<SnowboardingLowMemoryLevelManager>();
	}

	// ---- prefabs ----

	public static Transform[] AllPrefabs()
	{
		List<Transform> list = new List<Transform>();
		foreach (GameObject go in prefabs.Values) list.Add(go.transform);
		return list.ToArray();
	}

	// Built once per launch (EngineLoop.Reset destroys them with everything else).
	static void MakePrefabs()
	{
		GameObject any;
		if (prefabs.TryGetValue("Shell Manager", out any) && any != null) return;
		prefabs.Clear();
		ShellManagerPrefab();
		PersistentDataSpawnedPrefab();
		ShellScene.MakePrefabs();   // "skatermanshell" and the item models, handed out from boot as ResourceReferencer does
	}

	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		EngineLoop.MakePrefab(go);
		prefabs[name] = go;
		return go;
	}

	// A part of a prefab: parented first, so it is an asset before its scripts are added.
	public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		go.transform.localRotation = Quaternion.identity;
		go.layer = parent.layer;
		return go;
	}

	public static AnimationClip Clip(string name, float length, WrapMode wrap)
	{
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		clip.length = length;
		clip.wrapMode = wrap;
		return clip;
	}

	static void ShellManagerPrefab()
	{
		GameObject root = Prefab("Shell Manager");
		root.AddComponent<ShellManager>();
		foreach (Page p in Pages)
		{
			GameObject go = new GameObject(p.name);
			go.transform.parent = root.transform;
			ShellPage page = (ShellPage)go.AddComponent(p.type);
			page.UIElementPath = p.path;
			page.shellPageType = p.load;
			page.ScreenStartState = MainState;
		}
	}

	static void PersistentDataSpawnedPrefab()
	{
		GameObject root = Prefab("PersistentDataSpawned");
		root.AddComponent<PersistentDataSpawned>().allTerrainSounds = Sound.TerrainSounds(root);
	}

	// ---- textures and materials ----

	// The icons the item and progression data name (shops, bank, mountains), as blank textures.
	static Texture2D[] Icons()
	{
		List<string> names = new List<string>();
		foreach (Item item in Items()) AddName(names, item.icon);
		ProgressionWrapper progression = Resources.Load("mobileprogression.json.txt", typeof(ProgressionWrapper)) as ProgressionWrapper;
		if (progression != null && progression.areas != null)
			foreach (ProgressionAreaData area in progression.areas) AddName(names, area.icon);
		return names.ConvertAll(n => Blank(n, 64, 64)).ToArray();
	}

	// The materials the item data names (board skins), plain.
	static Material[] Materials()
	{
		List<string> names = new List<string>();
		foreach (Item item in Items()) AddName(names, item.material);
		return names.ConvertAll(n => new Material(Shader.Find("Diffuse")) { name = n }).ToArray();
	}

	static Item[] Items()
	{
		ItemsWrapper items = Resources.Load("items.json.txt", typeof(ItemsWrapper)) as ItemsWrapper;
		if (items == null || items.itemImport == null || items.itemImport.itemlist == null) return new Item[0];
		return items.itemImport.itemlist;
	}

	static void AddName(List<string> names, string name)
	{
		if (!string.IsNullOrEmpty(name) && !names.Contains(name)) names.Add(name);
	}

	public static Texture2D Blank(string name, int width, int height)
	{
		Texture2D t = new Texture2D(width, height);
		t.name = name;
		return t;
	}
}
