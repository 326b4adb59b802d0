// The game's sound and effects objects as Unity's editor held them, built in code:
// the persistent SoundManager (music channel, one-shot pool, UI sounds), the music playlists of the shell and the levels,
// ambient loops and sound triggers, the rider's sound and effect parts, the level's rendering helpers, and the prefabs and
// clips that AssetManager hands out by name. Clips are named placeholders with a length (nothing is heard; `audio` lists
// what plays). The scene builders join each part with one line: AddToPreShell, AddToShell, AddToLevel, AddToRider,
// TerrainSounds; Screens.Audio shows the music filters with Filters, and `screen` what is drawn with Drawn.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public static class Sound
{
	// the in-game tracks: the names iOSMusicManager.DisplayTrackName knows (iOSMusicManager.cs:692-792)
	public static readonly string[] Tracks =
	{
		"Tony Cocas Revenge", "Amish Rakefight", "Halo King", "Help Computer", "Thousand Yard Stare", "The Weeping Quiver",
		"Uneasy On The Eyes", "City of the Future", "The Fear Of Fear Of Fear", "Death is for Heroes", "Black Charity",
		"Taking A Sh On Company Time", "Somebody Called", "Take Take Take", "Princess of the Brodeo", "Epoch", "Stave",
		"Song for the Dead Millionaire", "I Am A Warlord", "In the Cool of the Night", "Funundrum", "Crossroad", "No I Dont",
	};

	public const string MenuLoop = "MainMenuLoop";
	public const string LevelAmbience = "amb_mountain_wind", ShellAmbience = "amb_shell_lodge";
	public const string TrailMaterialLM = "SnowTrail_LM", TrailMaterial = "SnowTrail";

	// SnowboardEffects' inspector names (SnowboardEffects.cs:6-35) and the prefab each names
	static readonly string[,] BoardFx =
	{
		{ "grabBlingName", "FX_GrabBling" }, { "ridingSprayName", "FX_RidingSpray" }, { "carvingSprayName", "FX_CarvingSpray" },
		{ "powerSlideSprayName", "FX_PowerSlideSpray" }, { "landingGoodCloudName", "FX_LandingGoodCloud" },
		{ "landingGoodBlingName", "FX_LandingGoodBling" }, { "landingBadCloudName", "FX_LandingBadCloud" },
		{ "bailingCloudName", "FX_BailingCloud" }, { "jumpingCloudName", "FX_JumpingCloud" }, { "grindingSparksName", "FX_GrindingSparks" },
	};

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
	static readonly Dictionary<string, AudioClip> sounds = new Dictionary<string, AudioClip>();
	static readonly List<Material> materials = new List<Material>();

	// ---- PreShell: the persistent SoundManager ----

	// On a child of the persistent UI root (UISystem keeps its root): SoundManager with its music AudioSource and
	// iOSMusicManager on the same object (MusicPlaylist.cs:133), UISounds beside them (SoundManager.cs:116).
	public static void AddToPreShell(GameObject persistentRoot)
	{
		MakeAssets();
		Register();
		InstallTracks();

		GameObject go = Child(persistentRoot, "SoundManager", Vector3.zero);
		AudioSource music = go.AddComponent<AudioSource>();
		music.playOnAwake = false;
		music.panLevel = 0f;
		SoundManager manager = go.AddComponent<SoundManager>();
		manager.OneShotPrefab = prefabs["OneShotAudio"].transform;
		go.AddComponent<iOSMusicManager>();
		// screen effects are placed by UIEffects in front of its camera (ScreenEffect.OnEnable, which also cues their sound)
		Camera fx = Child(persistentRoot, "FxCamera", Vector3.zero).AddComponent<Camera>();
		fx.enabled = false;
		persistentRoot.AddComponent<UIEffects>().fxCamera = fx;
		UISounds ui = go.AddComponent<UISounds>();
		foreach (System.Reflection.FieldInfo f in typeof(UISounds).GetFields())
			if (f.FieldType == typeof(AudioClip))
				f.SetValue(ui, f.Name.StartsWith("ui") ? Clip("ui_" + f.Name.Substring(2).ToLowerInvariant(), 0.3f) : Clip("ui_" + f.Name, 1.2f));
	}

	// The in-game tracks as the device's cache holds them once the music has downloaded (BundleManager: "<cache>/<name>.mp3",
	// MusicPlaylist.cs:315); placeholders: an MP3's ID3 tag alone, whose TLEN frame gives the song's length (2:30 to 4:29).
	static void InstallTracks()
	{
		string dir = Path.Combine(Application.persistentDataPath, "Website", "cache");
		Directory.CreateDirectory(dir);
		for (int i = 0; i < Tracks.Length; i++)
		{
			// the ID3v2.3 header (version, flags, the tag's size) and one frame (TLEN, its size, flags, text encoding, milliseconds)
			string ms = ((150 + i * 47 % 120) * 1000).ToString(CultureInfo.InvariantCulture);
			string tag = "ID3\x03\0\0\0\0\0" + (char)(11 + ms.Length) + "TLEN\0\0\0" + (char)(1 + ms.Length) + "\0\0\0" + ms;
			File.WriteAllBytes(Path.Combine(dir, Tracks[i] + ".mp3"), Encoding.ASCII.GetBytes(tag));
		}
	}

	// ---- Shell ----

	// "Audio/Music" with the menu playlist (MusicPlaylistMenu → MainMenuLoop), and the lodge's ambient loop.
	public static void AddToShell()
	{
		Register();
		Playlist(true);
		GameObject amb = Child(GameObject.Find("Audio"), "Ambience", Vector3.zero);
		AmbLoopManager loop = Ambience(amb, ShellAmbience);
		loop.isShellScene = true;
		loop.allowDynamicDucking = false;
	}

	// ---- a gameplay level ----

	public static void AddToLevel()
	{
		Register();
		Playlist(false);
		// the mountain's wind loop, audible over the whole course (AmbLoopManager: maxDistance = AudioSource.maxDistance)
		GameObject amb = Child(GameObject.Find("Audio"), "Ambience", new Vector3(-20f, -30f, 150f));   // off the course line: AmbLoopManager.cs:242-244 skip an equal coordinate
		Ambience(amb, LevelAmbience).fadeIn = false;
		amb.audio.maxDistance = 1000f;

		// what each surface is made of (SkateBoard.SetGroundTerrain, BoardSoundMachine.GetCurrentTerrainType) and its lightmap
		Surface("Level/SlopeA", TerrainType.Powder, 1f, 0);
		Surface("Level/Park", TerrainType.Rock, 1.1f, 1);
		Surface("Level/Kicker", TerrainType.Plywood, 0.9f, 1);
		Surface("Level/Rail", TerrainType.MetalPipe, 1.2f, 1);
		Surface("Level/GrindRail", TerrainType.MetalPipe, 1.2f, 1);
		Surface("Level/BigKicker", TerrainType.Plywood, 0.9f, 1);
		Surface("Level/SlopeB", TerrainType.Powder, 1f, 2);
		Surface("Level/RunOut", TerrainType.Powder, 1f, 2);

		// a sound trigger across slope A (the trees' whoosh as the rider passes) and one a bunny plays at the camera
		Trigger("SoundTrigger_Trees", new Vector3(0f, 0f, 40f)).AddComponent<SoundTrigger>().soundCue = new AudioClip[] { Clip("sfx_trees_whoosh", 1.5f) };
		SoundTriggerBunny bunny = Trigger("SoundTrigger_Crowd", new Vector3(0f, 0f, 80f)).AddComponent<SoundTriggerBunny>();
		bunny.soundCue = new AudioClip[] { Clip("sfx_crowd_cheer", 2f) };

		// the sky and scrolling textures
		GameObject sky = new GameObject("SkyboxSpawner");
		sky.AddComponent<SkyboxSpawner>().HighResSkybox = "Skybox_HighRes";
		Mesh quad = Quad();
		GameObject flag = new GameObject("AnimatedFlag");
		flag.AddComponent<MeshFilter>().sharedMesh = quad;
		flag.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial("FlagSheet");
		flag.AddComponent<Animating_Texture_Script>();
		GameObject banner = new GameObject("ScrollingBanner");
		banner.AddComponent<MeshFilter>().sharedMesh = quad;
		banner.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial("BannerScroll");
		AnimateUV uv = banner.AddComponent<AnimateUV>();
		uv.MaterialToAnimate = banner.renderer.sharedMaterial;
		uv.MoveVelocity = new Vector2(0.25f, 0f);
		uv.RotateAround = new Vector2(0.5f, 0.5f);

		// the combo screen effects' cues (ScreenEffect.GetSound)
		Cue("UI_GoodCombo", "ui_good_combo");
		Cue("UI_GreatCombo", "ui_great_combo");
	}

	// ---- the rider ("skaterman", built by Levels) ----

	public static void AddToRider(GameObject rider)
	{
		MakeAssets();
		Transform doll = rider.transform.Find("Skater");

		// the animation-event receivers sit on the animated object, whose parent is the Skater (BoardAnimationSoundEvents.cs:109-112)
		foreach (string part in new string[] { "BoardSounds", "SkaterSounds" })
		{
			Transform t = rider.transform.Find(part);
			if (t != null) UnityEngine.Object.DestroyImmediate(t.gameObject);
		}
		if (doll.GetComponent<AudioSource>() == null) doll.gameObject.AddComponent<AudioSource>();
		doll.gameObject.AddComponent<BoardAnimationSoundEvents>();
		doll.gameObject.AddComponent<SkaterAnimationSoundEvents>();
		Events(doll.animation);

		SnowboardEffects fx = rider.GetComponent<SnowboardEffects>();
		for (int i = 0; i < BoardFx.GetLength(0); i++)
			typeof(SnowboardEffects).GetField(BoardFx[i, 0]).SetValue(fx, BoardFx[i, 1]);

		// the blob shadow under the board takes the lightmap of the ground below (LightmapDynamically)
		Transform boardRoot = doll.Find("SkaterRoot/SkaterPelvis/SkaterBoardRoot");
		GameObject shadow = Child(boardRoot.gameObject, "BlobShadow", Vector3.zero);
		shadow.AddComponent<MeshFilter>().sharedMesh = Quad();
		shadow.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial("BlobShadow");
		shadow.AddComponent<LightmapDynamically>();

		// the snow trail follows the board's four corners (high-quality graphics only)
		SnowTrailRenderer trail = rider.AddComponent<SnowTrailRenderer>();
		trail.pointToTrackTopLeft = Child(boardRoot.gameObject, "TrailTopLeft", new Vector3(-0.12f, 0f, 0.7f)).transform;
		trail.pointToTrackTopRight = Child(boardRoot.gameObject, "TrailTopRight", new Vector3(0.12f, 0f, 0.7f)).transform;
		trail.pointToTrackBotLeft = Child(boardRoot.gameObject, "TrailBotLeft", new Vector3(-0.12f, 0f, -0.7f)).transform;
		trail.pointToTrackBotRight = Child(boardRoot.gameObject, "TrailBotRight", new Vector3(0.12f, 0f, -0.7f)).transform;
		trail.pointCenter = Child(boardRoot.gameObject, "TrailCenter", Vector3.zero).transform;
		trail.terrainLightmappedMaterialName = TrailMaterialLM;
		trail.normalObjectMaterialName = TrailMaterial;
	}

	// Sound events on the rider's clips, at the moments the animations would carry them; only those that the game does not
	// play itself (BoardSoundMachine plays the landing sweetener, BoardSoundMachine.cs:471).
	static void Events(Animation anim)
	{
		Event(anim, "Ollie", 0f, "KickSweetener");
		Event(anim, "Ollie", 0.1f, "VocalEffortOccasional", 0.5f);
		Event(anim, "WaitingIdle2Start", 0.2f, "BootSqueak");
		Event(anim, "Kick", 0.2f, "PlayBodyMovement", 0.8f);
		Event(anim, "TurnLeftSlow", 0.3f, "BootSqueakOccasional", 0.5f);
		Event(anim, "TurnRightSlow", 0.3f, "BootSqueakOccasional", 0.5f);
		Event(anim, "LandingSquirrely", 0.1f, "PlayBodyMovement", 1f);
		foreach (string bail in new string[] { "BailBSSlide", "BailFSSlide" })
		{
			Event(anim, bail, 0.2f, "BoardBailDeck");
			Event(anim, bail, 0.3f, "BodyfallHeavy");
			Event(anim, bail, 0.35f, "PainHeavy");
		}
		foreach (AnimationState s in anim)
			if (s.name.EndsWith("GrabIntro") || s.name.EndsWith("AirIntro") || s.name == "ChickenSaladIntro" || s.name == "NuclearIntro" || s.name == "RoastBeefIntro" || s.name == "SuitcaseIntro")
				Event(anim, s.name, 0.05f, "PlayGrabBoard");
	}

	static void Event(Animation anim, string clip, float time, string function, float arg = 0f)
	{
		AnimationState s = anim[clip];
		if (s == null || s.clip == null) return;
		AnimationEvent e = new AnimationEvent();
		e.time = time;
		e.functionName = function;
		e.floatParameter = arg;
		e.messageOptions = SendMessageOptions.DontRequireReceiver;
		s.clip.AddEvent(e);
	}

	// ---- PersistentDataSpawned: the roll, landing, slide and body sounds of every surface ----

	public static TerrainSounds[] TerrainSounds(GameObject persistentDataSpawned)
	{
		List<TerrainSounds> all = new List<TerrainSounds>();
		foreach (TerrainType type in Enum.GetValues(typeof(TerrainType)))
		{
			if (type == TerrainType.Unknown) continue;
			string n = type.ToString().ToLowerInvariant();
			TerrainSounds ts = Child(persistentDataSpawned, "TerrainSounds_" + type, Vector3.zero).AddComponent<TerrainSounds>();
			ts.terrainType = type;
			ts.roll = Clip("brd_roll_" + n, 4f);
			ts.boardGrind = Clip("brd_grind_" + n, 2f);
			ts.boardSlide = Clip("brd_slide_" + n, 2f);
			ts.tailSlide = Clip("brd_tailslide_" + n, 2f);
			ts.turnSweetener = Clips("brd_turn_" + n, 2, 0.8f);
			ts.deckLand = Clips("brd_deckland_" + n, 2, 0.6f);
			ts.powerSlide = Clips("brd_powerslide_" + n, 2, 1.2f);
			ts.powerSlideLong = Clips("brd_powerslide_long_" + n, 2, 2.5f);
			ts.boardBailDeck = Clips("brd_bail_deck_" + n, 2, 0.7f);
			ts.boardBounce = Clips("brd_bounce_" + n, 2, 0.4f);
			ts.bodyfallHeavy = Clips("plr_bodyfall_heavy_" + n, 2, 0.9f);
			ts.bodyfallLight = Clips("plr_bodyfall_light_" + n, 2, 0.6f);
			ts.handslap = Clips("plr_handslap_" + n, 2, 0.4f);
			all.Add(ts);
		}
		return all.ToArray();
	}

	// ---- what `audio` shows beside a source: the music's in-air filters when on ----

	public static string Filters(AudioSource a)
	{
		string s = "";
		AudioLowPassFilter lpf = a.GetComponent<AudioLowPassFilter>();
		if (lpf != null && lpf.enabled) s += string.Format(CultureInfo.InvariantCulture, " lowpass={0:F0}Hz", lpf.cutoffFrequency);
		AudioEchoFilter echo = a.GetComponent<AudioEchoFilter>();
		if (echo != null && echo.enabled) s += string.Format(CultureInfo.InvariantCulture, " echo={0:F0}ms", echo.delay);
		AudioDistortionFilter dist = a.GetComponent<AudioDistortionFilter>();
		if (dist != null && dist.enabled) s += string.Format(CultureInfo.InvariantCulture, " distortion={0:F2}", dist.distortionLevel);
		return s;
	}

	// ---- what `screen` shows after the UI: each renderer drawn (the rider, its effects, the level, the sky) ----

	public static string Drawn()
	{
		StringBuilder sb = new StringBuilder();
		foreach (Renderer r in (Renderer[])UnityEngine.Object.FindObjectsOfType(typeof(Renderer)))
		{
			if (!r.isVisible || r.GetComponent<UISpriteMesh>() != null || r.GetComponent<BitmapTextRenderer>() != null) continue;   // texts: listed above
			MeshFilter mf = r.GetComponent<MeshFilter>();
			Mesh mesh = r is SkinnedMeshRenderer ? ((SkinnedMeshRenderer)r).sharedMesh : mf != null ? mf.sharedMesh : null;
			int drawn = 0;
			int[] tri = mesh != null ? mesh.triangles : new int[0];
			for (int i = 0; i + 2 < tri.Length; i += 3)
				if (tri[i] != tri[i + 1] && tri[i + 1] != tri[i + 2] && tri[i] != tri[i + 2]) drawn++;
			string path = r.name;
			for (Transform t = r.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
			sb.Append("\ndrawn ").Append(path).Append(": ").Append(r.GetType().Name);
			sb.Append(mesh != null ? " vertices=" + mesh.vertexCount + " triangles=" + drawn : "");
			sb.Append(" shader=").Append(r.sharedMaterial != null && r.sharedMaterial.shader != null ? r.sharedMaterial.shader.name : "-");
			sb.Append(" lightmap=").Append(r.lightmapIndex);
		}
		return sb.ToString();
	}

	// ---- scene parts ----

	static void Playlist(bool menu)
	{
		GameObject audio = GameObject.Find("Audio") ?? new GameObject("Audio");
		GameObject music = Child(audio, "Music", Vector3.zero);
		music.SetActive(false);   // isMenu is read in Awake
		music.AddComponent<MusicPlaylist>().isMenu = menu;
		music.SetActive(true);
	}

	static AmbLoopManager Ambience(GameObject go, string loop)
	{
		AudioSource src = go.AddComponent<AudioSource>();
		src.playOnAwake = false;
		AmbLoopManager amb = go.AddComponent<AmbLoopManager>();
		amb.ambientLoop = loop;
		amb.ambientLoop3GS = loop;
		return amb;
	}

	static void Surface(string path, TerrainType type, float pitch, int lightmap)
	{
		GameObject go = GameObject.Find(path);
		if (go == null) return;
		go.AddComponent<MeshRenderer>().lightmapIndex = lightmap;
		TerrainTypeCollider t = go.AddComponent<TerrainTypeCollider>();
		t.terrainType = type;
		t.terrainPitch = pitch;
	}

	// A trigger box across the course at `at` (on the trigger layer, so that no ground or camera ray hits it).
	static GameObject Trigger(string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("SkaterTrigger");
		go.transform.position = Quaternion.Euler(12f, 0f, 0f) * at + Vector3.up;
		go.transform.rotation = Quaternion.Euler(12f, 0f, 0f);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(40f, 6f, 2f);
		box.isTrigger = true;
		go.AddComponent<AudioSource>().playOnAwake = false;
		return go;
	}

	static void Cue(string effect, string cue)
	{
		Transform fx = AssetManager.instance != null ? AssetManager.instance.GetPrefab(effect) : null;
		if (fx != null && fx.GetComponent<ScreenEffect>() != null) fx.GetComponent<ScreenEffect>().soundCuePrefab = cue;
	}

	// ---- assets (built once per launch; EngineLoop.Reset destroys them with everything else) ----

	static void MakeAssets()
	{
		GameObject any;
		if (prefabs.TryGetValue("OneShotAudio", out any) && any != null) return;
		prefabs.Clear();
		sounds.Clear();
		materials.Clear();

		// the pooled one-shot (SoundManager.OneShotPrefab)
		GameObject oneShot = NewPrefab("OneShotAudio");
		oneShot.AddComponent<AudioSource>().playOnAwake = false;
		oneShot.AddComponent<PooledAudioOneShot>();

		// playlists (MusicPlaylist.cs:59-91): the menu's names its loop, the others the streamed tracks
		AddSound(MenuLoop, 95f);
		Cues("MusicPlaylistMenu", null).soundCueStrings = new string[] { MenuLoop };
		Cues("MusicPlaylistAll", null).soundCueStrings = (string[])Tracks.Clone();
		Cues("MusicPlaylistDemo", null).soundCueStrings = new string[] { Tracks[0], Tracks[1], Tracks[2] };
		AddSound(LevelAmbience, 30f);
		AddSound(ShellAmbience, 30f);

		// clip sets by name: wind (BoardSoundMachine), board and body (BoardAnimationSoundEvents, SkaterAnimationSoundEvents),
		// the trick counter (SnowboardEffects: five), the combo cues (ScreenEffect)
		Cues("plr_vertical_wind", Clips("plr_vertical_wind", 1, 6f));
		Cues("plr_speed_turbulence", Clips("plr_speed_turbulence", 1, 6f));
		Cues("brd_landing_sweetener", Clips("brd_landing_sweetener", 3, 0.7f));
		Cues("brd_binding_squeak", Clips("brd_binding_squeak", 3, 0.3f));
		Cues("plr_grab_board", Clips("plr_grab_board", 3, 0.4f));
		Cues("plr_body_movement", Clips("plr_body_movement", 3, 0.5f));
		foreach (string sex in new string[] { "male", "female" })
		{
			Cues("vo_" + sex + "_effort", Clips("vo_" + sex + "_effort", 3, 0.6f));
			Cues("vo_" + sex + "_pain_light", Clips("vo_" + sex + "_pain_light", 3, 0.7f));
			Cues("vo_" + sex + "_pain_heavy", Clips("vo_" + sex + "_pain_heavy", 3, 1.1f));
		}
		Cues("ui_trick_counter", Clips("ui_trick_counter", 5, 0.4f));
		Cues("ui_good_combo", Clips("ui_good_combo", 1, 1.2f));
		Cues("ui_great_combo", Clips("ui_great_combo", 1, 1.5f));

		// the board's effects (SnowboardEffects.Start); the clouds play once and go back to the pool (Pool: PooledAnimationOneShot)
		for (int i = 0; i < BoardFx.GetLength(0); i++)
		{
			string name = BoardFx[i, 1];
			GameObject fx = NewPrefab(name);
			fx.AddComponent<EllipsoidParticleEmitter>();
			fx.AddComponent<ParticleAnimator>();
			fx.AddComponent<ParticleRenderer>();
			if (name.EndsWith("Cloud"))
			{
				Animation anim = fx.AddComponent<Animation>();
				AnimationClip clip = new AnimationClip();
				clip.name = name + "_Play";
				clip.length = 1f;
				clip.wrapMode = WrapMode.Once;
				anim.clip = clip;
				anim.AddClip(clip, clip.name);
				anim.playAutomatically = true;
			}
		}
		// the grab bling outlines the rider while it shows, and puts the normal materials back when it goes (ActorStats)
		prefabs["FX_GrabBling"].AddComponent<OutlineEffectCleanup>().OutlineColor = new Color(1f, 0.8f, 0.2f, 1f);

		// the sky, trail materials
		GameObject sky = NewPrefab("Skybox_HighRes");
		sky.AddComponent<MeshFilter>().sharedMesh = Quad();
		sky.AddComponent<MeshRenderer>().sharedMaterial = NewMaterial("Skybox_HighRes");
		materials.Add(NewMaterial(TrailMaterialLM));
		materials.Add(NewMaterial(TrailMaterial));
	}

	// Hands the assets to AssetManager, as ResourceReferencer does at boot.
	static void Register()
	{
		MakeAssets();
		AssetManager assets = AssetManager.instance;
		if (assets == null) return;
		foreach (GameObject go in prefabs.Values) assets.AddPrefab(go.transform);
		foreach (AudioClip c in sounds.Values) assets.AddSound(c);
		foreach (Material m in materials) assets.AddMaterial(m);
	}

	static AudioClipArray Cues(string name, AudioClip[] clips)
	{
		AudioClipArray a = NewPrefab(name).AddComponent<AudioClipArray>();
		a.soundCue = clips ?? new AudioClip[0];
		a.soundCueStrings = new string[0];
		return a;
	}

	public static AudioClip Clip(string name, float length)
	{
		return AudioClip.Create(name, (int)Math.Round(length * 44100f), 1, 44100, true, false);
	}

	static AudioClip[] Clips(string name, int n, float length)
	{
		AudioClip[] a = new AudioClip[n];
		for (int i = 0; i < n; i++) a[i] = Clip(n == 1 ? name : name + "_" + (i + 1), length + 0.1f * i);
		return a;
	}

	static void AddSound(string name, float length)
	{
		sounds[name] = Clip(name, length);
	}

	static Material NewMaterial(string name)
	{
		Material m = new Material(Shader.Find("Diffuse"));
		m.name = name;
		return m;
	}

	static Mesh Quad()
	{
		Mesh m = new Mesh();
		m.vertices = new Vector3[] { new Vector3(-0.5f, 0f, -0.5f), new Vector3(0.5f, 0f, -0.5f), new Vector3(-0.5f, 0f, 0.5f), new Vector3(0.5f, 0f, 0.5f) };
		m.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
		m.triangles = new int[] { 0, 2, 1, 1, 2, 3 };
		return m;
	}

	static GameObject NewPrefab(string name)
	{
		GameObject go = new GameObject(name);
		EngineLoop.MakePrefab(go);
		prefabs[name] = go;
		return go;
	}

	// parented first, so that a prefab's part is an asset before its scripts are added
	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		if (parent != null) go.layer = parent.layer;
		return go;
	}
}
