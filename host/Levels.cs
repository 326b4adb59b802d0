// The gameplay levels and the prefabs a run uses, built in code the way Unity's editor held them.
// One plain course serves every level that the progression data
// (Resources/mobileprogression.json.txt) names: a slope, a park with a kicker and a rail, a second slope with bonus gates, the
// finish line and a run-out, boundary triggers on both sides, the camera with SkaterCam and the ProgressionSpawner.
// The prefabs (each progression, "Start Run Stage", "End Run Stage", "skaterman" and its board, the screen effects) go into
// the host's prefab table (Scenes.Prefab) and into AssetManager, as ResourceReferencer hands them out; the character models
// the rider wears are the boot's (ShellScene.MakePrefabs). Loaded straight away (`--scene <level>`), the level also carries
// what ProgressionSpawner's debug start instantiates.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Levels
{
	// ---- the course (world units: metres; the course runs down along +Z) ----
	const float SlopeAngle = 12f;       // degrees, both slopes
	const float SlopeALength = 100f;    // along the surface
	const float ParkLength = 50f;
	const float StepDrop = 0.3f;        // the park lies this much below the end of slope A (the rail starts under that edge)
	const float RollOverLength = 12f;
	const float SlopeBLength = 110f;
	const float FinishLength = 40f;     // flat run-out after the finish line
	const float Width = 30f;            // riding surface, x from -15 to 15
	const float Thickness = 2f;         // ground boxes
	const int SkaterLayer = 8;          // the rider's own colliders: left out of every ground ray (-16645)
	const int Default = 0;

	// the run's rules (RunItem's inspector values): the time, and medal thresholds that rise along the
	// progression (a straight ride through the gates earns gold on the first run, later runs ask for more)
	const float RunTime = 60f;
	const int BronzePoints = 1000, SilverPoints = 3000, GoldPoints = 5000, SilverStep = 500, GoldStep = 1000;

	// level (scene) name -> progression prefab name, read from the progression data
	static Dictionary<string, string> levels;
	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	public static bool Build(string scene)
	{
		string progression;
		if (!Table().TryGetValue(scene, out progression)) return false;

		MakePrefabs();
		Register();
		Course(Prefab(progression));
		global::Course.Build(prefabs);   // the tricks lane, training tips, the tutorial level (Course.cs)
		Sound.AddToLevel();   // playlist, ambience, surfaces, triggers, rendering helpers
		return true;
	}

	// ---- the progression data ----

	static Dictionary<string, string> Table()
	{
		if (levels != null) return levels;
		levels = new Dictionary<string, string>();
		string path = Path.Combine(EngineLoop.ResourcesRoot, "mobileprogression.json.txt");
		if (!File.Exists(path)) return levels;
		foreach (Match level in Regex.Matches(File.ReadAllText(path), "\\{[^{}\\[\\]]*\"levelToLoad\"[^{}\\[\\]]*\\}"))
		{
			string scene = Field(level.Value, "levelToLoad"), progression = Field(level.Value, "progressionToLoad");
			if (scene != null && progression != null && !levels.ContainsKey(scene)) levels.Add(scene, progression);
		}
		return levels;
	}

	static string Field(string json, string name)
	{
		Match m = Regex.Match(json, "\"" + name + "\"\\s*:\\s*\"([^\"]*)\"");
		return m.Success ? m.Groups[1].Value : null;
	}

	// ---- the level scene ----

	static void Course(GameObject progression)
	{
		// the direct-into-level debug boot (no PersistentData yet): a registry of the prefabs that starts
		// before the spawner, which then makes the persistent objects from its prefabs
		bool debugBoot = PersistentData.instance == null;
		if (debugBoot)
		{
			GameObject registry = new GameObject("ResourceReferencer");
			ResourceReferencer refs = registry.AddComponent<ResourceReferencer>();
			Fill(refs);
			registry.AddComponent<AssetManager>();
		}

		// the camera (ProgressionSpawner makes one from its prefab only when there is none)
		RiderCamera(new GameObject("Main Camera")).transform.position = new Vector3(0f, 2f, -3f);

		// a flat terrain far below the course: the rider and camera ask Terrain.activeTerrain for its height
		GameObject terrain = new GameObject("Terrain");
		terrain.transform.position = new Vector3(-1000f, -1000f, -1000f);
		terrain.AddComponent<Terrain>();

		GameObject level = new GameObject("Level");
		Transform root = level.transform;

		// slope A
		Vector3 aStart = Vector3.zero;
		Quaternion down = Quaternion.Euler(SlopeAngle, 0f, 0f);
		Vector3 aEnd = aStart + down * Vector3.forward * SlopeALength;
		Surface("SlopeA", root, aStart, down, SlopeALength, Width);

		// the park, a step below the end of slope A: a kicker on the right, a rail on the left that starts under the edge
		// (its ground reaches back under slope A, as a level's does: no gap under the step for a ray to fall through)
		Vector3 parkStart = aEnd - Vector3.up * StepDrop;
		Vector3 parkEnd = ParkEnd();
		Surface("Park", root, parkStart - Vector3.forward, Quaternion.identity, ParkLength + 1f, Width);

		Quaternion up = Quaternion.Euler(-20f, 0f, 0f);
		Surface("Kicker", root, parkStart + new Vector3(8f, 0f, 15f), up, 4f, 4f);

		GameObject rail = Box("Rail", root, parkStart + new Vector3(-8f, 0.05f, 8f), Quaternion.identity, new Vector3(0.1f, 0.1f, 16f), Default);
		rail.AddComponent<TagComponent>().tagName = TagComponent.TagNames.Rail;

		// a roll-over (half the slope, so that a fast rider keeps the snow), slope B with the gates, the finish line at its
		// foot, then the run-out
		Vector3 bStart = BStart();
		Vector3 bEnd = FinishLine();
		Surface("RollOver", root, parkEnd, Quaternion.Euler(SlopeAngle / 2f, 0f, 0f), RollOverLength, Width);
		Surface("SlopeB", root, bStart, down, SlopeBLength, Width);
		Surface("RunOut", root, bEnd, Quaternion.identity, FinishLength, Width);

		Gate("Gate_Red", root, parkStart + new Vector3(8f, 0f, 12f), Quaternion.identity, GateType.Red);
		Gate("Gate_Blue1", root, bStart + down * new Vector3(0f, 0f, 30f), down, GateType.Blue);
		Gate("Gate_Blue2", root, bStart + down * new Vector3(0f, 0f, 70f), down, GateType.Blue);
		Gate("Gate_Black", root, bStart + down * new Vector3(-8f, 0f, 100f), down, GateType.Black);

		// out of bounds: both sides and past the run-out (SplineCollisionCreator's boxes)
		// (wide and deep, so that a rider who rides or falls off stays inside one box for the 2 s before the teleport)
		// the sides meet the course's edges as a spline's generated boxes meet the spline (SplineCollisionCreator.cs:94), on
		// Ignore Raycast so that the board's rays do not take them for a wall
		float top = aStart.y + 20f, bottom = bEnd.y - 100f, far = bEnd.z + FinishLength, side = 100f;
		Vector3 sideSize = new Vector3(side, top - bottom, far + 2f * side);
		Boundary("GeneratedCollision_Left", root, new Vector3(-Width / 2f - side / 2f, (top + bottom) / 2f, far / 2f), sideSize).layer = 2;
		Boundary("GeneratedCollision_Right", root, new Vector3(Width / 2f + side / 2f, (top + bottom) / 2f, far / 2f), sideSize).layer = 2;
		Boundary("GeneratedCollision_End", root, new Vector3(0f, (top + bottom) / 2f, far + 1f + side / 2f), new Vector3(Width + 2f, top - bottom, side));
		// and a floor well below the course, for a rider who falls past its edge between the course and the side boxes
		// (on Ignore Raycast, so that no ground ray lands the rider on it)
		float floor = bEnd.y - 10f;
		Boundary("GeneratedCollision_Below", root, new Vector3(0f, (floor + bottom) / 2f, far / 2f), new Vector3(Width + 2f, floor - bottom, far + 2f * side)).layer = 2;

		// the spawner, at the origin so that the progression's positions are the course's
		GameObject spawner = new GameObject("ProgressionSpawner");
		ProgressionSpawner ps = spawner.AddComponent<ProgressionSpawner>();
		ps.debugProgressionPrefab = progression.transform;
		ps.artElements = new Transform[0];
		ps.mainCameraPrefab = Prefab("Main Camera").transform;
		ps.persistentDataPrefab = Prefab("PersistentData").transform;
		ps.uiSystemPrefab = Prefab("UI System").transform;
	}

	// Every prefab the host holds (the boot's and these), as PreShell's ResourceReferencer lists them.
	static void Fill(ResourceReferencer refs)
	{
		List<Transform> all = new List<Transform>();
		foreach (Transform t in Scenes.AllPrefabs()) if (t != null && !prefabs.ContainsValue(t.gameObject)) all.Add(t);
		foreach (GameObject go in prefabs.Values) all.Add(go.transform);
		refs.allPrefabs = all.ToArray();
		refs.allTextures = new Texture2D[0];
		refs.allMaterials = new Material[0];
		refs.allSounds = new AudioClip[0];
	}

	// What ProgressionSpawner instantiates when the level is loaded straight away: the persistent singletons of PreShell
	// (with their own prefab registry, for the scenes after this one) and the UI system.
	static void DebugBootPrefabs()
	{
		GameObject persistent = NewPrefab("PersistentData");
		persistent.AddComponent<ResourceReferencer>();
		persistent.AddComponent<AssetManager>();
		Scenes.PersistentSingletons(persistent);
		Scenes.UISystemComponents(NewPrefab("UI System"), false);
	}

	static Vector3 ParkEnd()
	{
		return Quaternion.Euler(SlopeAngle, 0f, 0f) * Vector3.forward * SlopeALength - Vector3.up * StepDrop + Vector3.forward * ParkLength;
	}

	static Vector3 BStart()
	{
		return ParkEnd() + Quaternion.Euler(SlopeAngle / 2f, 0f, 0f) * Vector3.forward * RollOverLength;
	}

	static Vector3 FinishLine()
	{
		return BStart() + Quaternion.Euler(SlopeAngle, 0f, 0f) * Vector3.forward * SlopeBLength;
	}

	// A ground box whose top face starts at `start` (its centre line) and runs `length` along rot's forward.
	static GameObject Surface(string name, Transform parent, Vector3 start, Quaternion rot, float length, float width)
	{
		Vector3 centre = start + rot * new Vector3(0f, -Thickness / 2f, length / 2f);
		return Box(name, parent, centre, rot, new Vector3(width, Thickness, length), Default);
	}

	static GameObject Box(string name, Transform parent, Vector3 centre, Quaternion rot, Vector3 size, int layer)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent;
		go.transform.position = centre;
		go.transform.rotation = rot;
		go.layer = layer;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	// A trigger arch standing on the surface at `foot`, on "SkaterTrigger" so that no ground or camera ray hits it.
	static void Gate(string name, Transform parent, Vector3 foot, Quaternion rot, GateType type)
	{
		GameObject go = Box(name, parent, foot + rot * new Vector3(0f, 2f, 0f), rot, new Vector3(6f, 4f, 1f), LayerMask.NameToLayer("SkaterTrigger"));
		go.collider.isTrigger = true;
		go.AddComponent<BonusGate>().gateType = type;
	}

	static GameObject Boundary(string name, Transform parent, Vector3 centre, Vector3 size)
	{
		GameObject go = Box(name, parent, centre, Quaternion.identity, size, LayerMask.NameToLayer("Boundary Collision"));
		go.collider.isTrigger = true;
		go.AddComponent<TeleportToSpawnPoint>();
		return go;
	}

	// ---- prefabs ----

	static GameObject Prefab(string name)
	{
		GameObject go;
		return prefabs.TryGetValue(name, out go) ? go : null;
	}

	static GameObject NewPrefab(string name)
	{
		return prefabs[name] = Scenes.Prefab(name);
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		return Scenes.Child(parent, name, localPosition);
	}

	// Built once per launch (EngineLoop.Reset destroys them with everything else).
	static void MakePrefabs()
	{
		GameObject any;
		if (prefabs.TryGetValue("skaterman", out any) && any != null) return;
		prefabs.Clear();

		int index = 0;
		foreach (KeyValuePair<string, string> level in Table())
			if (!prefabs.ContainsKey(level.Value)) ProgressionPrefab(level.Value, index++);
		StartRunStage();
		EndRunStage();
		Rider();
		Effects();
		CameraPrefab();
		DebugBootPrefabs();
		Fill(Prefab("PersistentData").GetComponent<ResourceReferencer>());
	}

	// Hands every prefab to AssetManager, as ResourceReferencer does at boot (the level loads long after that boot).
	static void Register()
	{
		AssetManager assets = AssetManager.instance;
		if (assets == null) return;
		foreach (GameObject go in prefabs.Values) assets.AddPrefab(go.transform);
	}

	// The progression: MainStage with one level stage (spawn point and the timed run with its finish line) as a direct child.
	// "Start Run Stage" goes before it and "End Run Stage" after it when MainStage starts.
	static void ProgressionPrefab(string name, int index)
	{
		GameObject root = NewPrefab(name);
		MainStage main = root.AddComponent<MainStage>();
		EmptyArrays(main);

		GameObject stageGo = Child(root, "Stage_Run", Vector3.zero);
		Stage stage = stageGo.AddComponent<Stage>();
		EmptyArrays(stage);

		Quaternion down = Quaternion.Euler(SlopeAngle, 0f, 0f);
		GameObject spawn = Child(stageGo, "SpawnPoint_Start", down * new Vector3(0f, 0.5f, 3f));
		spawn.AddComponent<SpawnPoint>();
		stage.spawnPointObject = spawn.transform;

		// the finish line: where slope B meets the run-out
		Vector3 finish = FinishLine();
		GameObject runGo = Child(stageGo, "RunItem_Finish", finish + new Vector3(0f, 3f, 1f));
		BoxCollider line = runGo.AddComponent<BoxCollider>();
		line.size = new Vector3(Width + 4f, 12f, 2f);
		line.isTrigger = true;
		RunItem run = runGo.AddComponent<RunItem>();
		run.runTime = RunTime;
		run.bronzeMedalThreshold = BronzePoints;
		run.silverMedalThreshold = SilverPoints + SilverStep * index;
		run.goldMedalThreshold = GoldPoints + GoldStep * index;
	}

	static void StartRunStage()
	{
		GameObject root = NewPrefab("Start Run Stage");
		EmptyArrays(root.AddComponent<Stage>());
		Child(root, "RunStartItem", Vector3.zero).AddComponent<RunStartItem>();
	}

	static void EndRunStage()
	{
		GameObject root = NewPrefab("End Run Stage");
		EmptyArrays(root.AddComponent<Stage>());
		Child(root, "RunEndItem", Vector3.zero).AddComponent<RunEndItem>();
	}

	static void EmptyArrays(Stage s)
	{
		s.spawnPointObjects = new Transform[0];
		s.respawnPoints = new string[0];
	}

	// What ProgressionSpawner instantiates when the level has no camera.
	static void CameraPrefab()
	{
		RiderCamera(NewPrefab("Main Camera"));
	}

	// The main camera with SkaterCam.
	static GameObject RiderCamera(GameObject go)
	{
		go.tag = "MainCamera";
		go.AddComponent<Camera>();
		go.AddComponent(typeof(Skater).Assembly.GetType("SkaterCam"));
		return go;
	}

	// ---- the rider ----

	// "skaterman": the Skater root with its helpers, the doll with its named bones and the Animation of every
	// clip SkaterAnim plays, a skinned mesh for ActorStats to fill, the board prefab with four wheels.
	static void Rider()
	{
		GameObject root = NewPrefab("skaterman");
		root.tag = "Player";
		root.layer = SkaterLayer;

		// the body collider that meets the triggers (gates, finish line, bounds), with its kinematic Rigidbody on a child as
		// the body-part colliders are (BodyCollision.cs): a Rigidbody on the root would make Skater.MoveIt's MovePosition
		// (Skater.cs:3090) put the rider back, at the physics step, where the move left him, undoing the board's snap to the
		// ground later in the tick (SkateBoard.cs:1781), so that a rider landing from a drop sinks through the snow
		GameObject hullGo = Child(root, "Body", Vector3.zero);
		Rigidbody body = hullGo.AddComponent<Rigidbody>();
		body.isKinematic = true;
		body.useGravity = false;
		BoxCollider hull = hullGo.AddComponent<BoxCollider>();
		hull.center = new Vector3(0f, 0.9f, 0f);
		hull.size = new Vector3(0.5f, 1.6f, 0.5f);
		root.AddComponent<AudioSource>();

		// the doll: objectToAnimate (SkaterAnim) and girlTransform (Skater)
		GameObject doll = Child(root, "Skater", Vector3.zero);
		Animation anim = doll.AddComponent<Animation>();
		anim.playAutomatically = false;
		foreach (AnimationClip clip in RiderClips()) anim.AddClip(clip, clip.name);
		doll.AddComponent<AnimMirrorData>().BoneTable = ScriptableObject.CreateInstance<BoneTable>();
		Bones(doll);
		root.AddComponent<DollPose>().doll = doll.transform;   // before Skater: it poses the doll ahead of the rider's tick

		GameObject mesh = Child(root, "SkaterMesh", Vector3.zero);
		SkinnedMeshRenderer smr = mesh.AddComponent<SkinnedMeshRenderer>();
		smr.sharedMesh = new Mesh();
		smr.sharedMaterial = new Material(Shader.Find("Diffuse"));

		// sound: children with their own AudioSource whose parent is the skater (audiofx.md, BoardAnimationSoundEvents.cs:109-112)
		GameObject boardSounds = Child(root, "BoardSounds", Vector3.zero);
		boardSounds.AddComponent<AudioSource>();
		boardSounds.AddComponent<BoardAnimationSoundEvents>();
		GameObject skaterSounds = Child(root, "SkaterSounds", Vector3.zero);
		skaterSounds.AddComponent<AudioSource>();
		skaterSounds.AddComponent<SkaterAnimationSoundEvents>();

		Skater skater = root.AddComponent<Skater>();
		skater.boardPrefab = Board().transform;
		skater.girlTransform = doll.transform;
		root.AddComponent<Riding>();
		root.AddComponent<Jumping>();
		root.AddComponent<Grinding>();
		root.AddComponent<Bailing>();
		root.AddComponent<PlayerInput>();
		root.AddComponent<SkaterAnim>().objectToAnimate = doll;
		root.AddComponent<TrickTracker>();
		root.AddComponent<ResetFX>();
		root.AddComponent<SnowboardEffects>().trailBones = new Transform[0];
		root.AddComponent<DebugSkater>().debugAnimNames = new string[0];
		root.GetComponent<DebugSkater>().enabled = false;   // off until the debug menu's key turns it on
		root.AddComponent<AudioDistortionFilter>();
		root.AddComponent<ActorStats>();
		root.AddComponent<BoardSoundMachine>();
		Sound.AddToRider(root);   // animation-event sounds, effect names, snow trail
	}

	// Skater.Awake's paths (Skater.cs:514-527) and SkaterAnim's spine.
	static void Bones(GameObject doll)
	{
		GameObject skaterRoot = Child(doll, "SkaterRoot", Vector3.zero);
		GameObject pelvis = Child(skaterRoot, "SkaterPelvis", new Vector3(0f, 0.9f, 0f));
		GameObject boardRoot = Child(pelvis, "SkaterBoardRoot", new Vector3(0f, -0.9f, 0f));
		Child(boardRoot, "SkaterDeck", Vector3.zero);
		Child(pelvis, "SkaterClearanceNode", new Vector3(0f, -0.5f, 0f));
		Child(pelvis, "SkaterRotationNode", Vector3.zero);
		Child(pelvis, "SkaterSpine1", new Vector3(0f, 0.2f, 0f));
		foreach (string side in new string[] { "L", "R" })
		{
			float x = side == "L" ? -0.15f : 0.15f;
			GameObject leg1 = Child(pelvis, "Skater" + side + "Leg1", new Vector3(x, -0.05f, 0f));
			GameObject leg2 = Child(leg1, "Skater" + side + "Leg2", new Vector3(0f, -0.4f, 0f));
			Child(leg2, "Skater" + side + "LegAnkle", new Vector3(0f, -0.4f, 0f));
		}
	}

	// The board (SkateBoard + BoardStats) with wheels 1..4: front-left, front-right, back-right, back-left.
	static GameObject Board()
	{
		GameObject root = new GameObject("snowboard_rig");
		EngineLoop.MakePrefab(root);
		root.layer = SkaterLayer;
		Vector3[] corners = { new Vector3(-0.1f, 0f, 0.6f), new Vector3(0.1f, 0f, 0.6f), new Vector3(0.1f, 0f, -0.6f), new Vector3(-0.1f, 0f, -0.6f) };
		for (int i = 0; i < 4; i++)
			Child(root, "Wheel" + (i + 1), corners[i]).AddComponent<Wheel>().num = i + 1;
		root.AddComponent<AudioSource>();
		Child(root, "SkateBoardRollChild", Vector3.zero).AddComponent<AudioSource>();
		root.AddComponent<SkateBoard>();
		root.AddComponent<BoardStats>();
		return root;
	}

	// Every clip name SkaterAnim, AnimBase's callers and Riding look up (a missing one throws), with a length in seconds.
	// Idles, holds and loops wrap; the rest clamp at their end, so that a state stays "playing" until SkaterAnim's own timer
	// (LocoTimer, AnimBase.cs:144-176) says it has run, as in Unity where the game sets each clip's length.
	static List<AnimationClip> RiderClips()
	{
		List<AnimationClip> clips = new List<AnimationClip>();
		string[] loops =
		{
			"WaitingIdle", "SkatingIdle", "OllieCrouchIdle", "DownhillIdle", "ChatIdle", "BrakeIdle", "LandingReadyIdle", "AirIdle",
			"TurnLeftIdle", "TurnRightIdle", "OllieCrouchTurnLeftIdle", "OllieCrouchTurnRightIdle", "DownhillTurnLeftIdle", "DownhillTurnRightIdle",
			"KickLoop", "LipStall", "DownhillSlideLeft", "DownhillSlideRight", "PowerSlideLeft", "PowerSlideRight", "SkidLeft", "SkidRight",
			"AirPitchBackward", "AirPitchForward", "AirRollBackward", "AirRollForward", "AirRotateLeft", "AirRotateRight",
			"BSGrab", "CanadianBaconGrab", "ChickenSalad", "CrailGrab", "FrontsideGrab", "JapanAir", "MelonGrab", "MethodGrab", "MuteAir",
			"NoseGrab", "Nuclear", "RoastBeef", "SlobGrab", "StaleGrab", "Suitcase", "TailGrab",
		};
		foreach (string n in loops) clips.Add(Clip(n, 1f, WrapMode.Loop));

		string[] grabs =
		{
			"BSGrab", "CanadianBaconGrab", "ChickenSalad", "CrailGrab", "FrontsideGrab", "JapanAir", "MelonGrab", "MethodGrab", "MuteAir",
			"NoseGrab", "Nuclear", "RoastBeef", "SlobGrab", "StaleGrab", "Suitcase", "TailGrab",
		};
		foreach (string g in grabs)
		{
			clips.Add(Clip(g + "Intro", 0.2f, WrapMode.ClampForever));
			clips.Add(Clip(g + "Release", 0.2f, WrapMode.ClampForever));
			clips.Add(Clip(g + "Outro", 0.2f, WrapMode.ClampForever));
		}
		foreach (string prefix in new string[] { "", "OllieCrouch", "Downhill" })
			foreach (string t in new string[] { "TurnLeft", "TurnRight", "ReTurnLeft", "ReTurnRight", "UnTurnLeft", "UnTurnRight" })
				clips.Add(Clip(prefix + t, 0.3f, WrapMode.ClampForever));

		object[,] once =
		{
			{ "WaitingIdle2Start", 1f }, { "SkatingIdle2Fakey", 0.4f }, { "AirIdle2Fakey", 0.4f }, { "Skating2AirIdle", 0.3f },
			{ "Ollie", 0.5f }, { "OllieCrouch", 0.2f }, { "OllieLandPrep", 0.3f },
			{ "Landing", 0.5f }, { "LandingBS", 0.5f }, { "LandingFS", 0.5f }, { "LandingSquirrely", 0.8f },
			{ "SlopeReact", 0.5f }, { "SlopeReactUp", 0.5f }, { "DownHillLandAdd", 0.5f }, { "DownHillLandBSAdd", 0.5f }, { "DownHillLandFSAdd", 0.5f },
			{ "SlowHopForward", 0.8f }, { "TurnLeftSlow", 0.8f }, { "TurnRightSlow", 0.8f }, { "Kick", 0.6f }, { "Chat2Kick", 0.4f },
			{ "BrakeStart", 0.4f }, { "Brake2ChatIdle", 0.4f }, { "PowerSlideLeft2Idle", 0.4f }, { "PowerSlideRight2Idle", 0.4f },
			{ "BailBSSlide", 1.5f }, { "BailFSSlide", 1.5f }, { "RunOut", 1f }, { "RunOutJump", 0.6f }, { "ToeSlam", 0.5f },
			{ "LipStallRelease", 0.3f }, { "WallReactBS", 0.5f }, { "WallReactFS", 0.5f }, { "WallReactFront", 0.5f },
			{ "SuccessGold", 2f }, { "SuccessSilver", 2f }, { "SuccessBronze", 2f }, { "Failure", 2f },
		};
		for (int i = 0; i < once.GetLength(0); i++) clips.Add(Clip((string)once[i, 0], (float)once[i, 1], WrapMode.ClampForever));
		return clips;
	}

	static AnimationClip Clip(string name, float length, WrapMode wrap)
	{
		return Scenes.Clip(name, length, wrap);
	}

	// ---- screen effects (AssetManagerLod names; ScreenEffect + ScreenEffectText + Animation, BitmapTextRenderer children) ----

	static void Effects()
	{
		// one-shots: their clip plays on enable and the pool takes them back when it ends (RunStartItem/RunEndItem wait for that)
		OneShot("FX_SnowCloud", 1f, null);
		OneShot("UI_321", 3f, "3 2 1");
		OneShot("UI_GO", 1f, "GO!");
		OneShot("UI_RunComplete", 2.5f, "RUN COMPLETE!");
		OneShot("UI_TimeExpired", 2.5f, "TIME EXPIRED!");
		OneShot("UI_TryItNow", 2f, "TRY IT NOW!");
		OneShot("UI_TryAgain", 2f, "TRY AGAIN!");
		OneShot("UI_GoodJob", 2f, "GOOD JOB!");
		OneShot("UI_YouBailed", 2f, "YOU BAILED!");
		OneShot("UI_OutOfBounds", 2f, "OUT OF BOUNDS!");
		OneShot("UI_SnowSplatter", 2f, null);
		OneShot("UI_SnowSplatterClear", 1f, null);
		OneShot("UI_GateFlags_Blue", 1f, "BLUE GATE");
		OneShot("UI_GateFlags_Red", 1f, "RED GATE x2");
		OneShot("UI_GateFlags_Black", 1f, "BLACK GATE x5");
		OneShot("UI_GoodCombo", 1.5f, "GOOD COMBO!");
		OneShot("UI_GoodComboCloud", 1.5f, null);
		OneShot("UI_GreatCombo", 1.5f, "GREAT COMBO!");
		OneShot("UI_GreatComboCloud", 1.5f, null);

		// the title card: its "on" animation runs through the level-name phase (3.5 s) and the count-in
		GameObject title = Effect("UI_Hud_TitleInfo", "RunName", "HighScore", "BronzeReward", "SilverReward", "GoldReward", "BronzePoints", "SilverPoints", "GoldPoints");
		title.GetComponent<ScreenEffectText>().onAnim = "TitleInfoOn";
		Animation titleAnim = title.animation;
		titleAnim.clip = Clip("TitleInfoOn", 4.5f, WrapMode.Once);

		// the HUD's read-outs stay until the HUD page removes them (InGameHudPage.cs:56-103)
		Effect("UI_Hud_Timer_ScreenEffect", "Text");
		Effect("UI_Hud_TimeBonus_ScreenEffect", "Text");
		Effect("UI_Hud_TotalScore_ScreenEffect", "Text");
		Effect("UI_Hud_HangTime_ScreenEffect", "Time");
		Effect("UI_Hud_TrickString_ScreenEffect", "TrickText", "ScoreText", "MultiplierText");
		Effect("UI_Hud_Score_ScreenEffect", "Text");
		Effect("UI_Hud_MPH_ScreenEffect", "Text");
		Effect("UI_Screen_MotionBlur");

		// the training tips named in the training data stay until TrainingManager removes them (TrainingManager.cs:74, 339)
		string training = Path.Combine(EngineLoop.ResourcesRoot, "training.json.txt");
		if (File.Exists(training))
			foreach (Match m in Regex.Matches(File.ReadAllText(training), "\"screenEffect\"\\s*:\\s*\"([^\"]+)\""))
			{
				string name = m.Groups[1].Value;
				if (prefabs.ContainsKey(name)) continue;
				Effect(name, "Text").transform.Find("Text").GetComponent<BitmapTextRenderer>().text = "TIP: " + name.Substring(name.LastIndexOf('_') + 1).ToUpper();
			}
	}

	static GameObject Effect(string name, params string[] texts)
	{
		GameObject root = NewPrefab(name);
		root.AddComponent<Animation>();
		root.AddComponent<ScreenEffect>();
		root.AddComponent<ScreenEffectText>();
		foreach (string t in texts)
		{
			BitmapTextRenderer r = Child(root, t, Vector3.zero).AddComponent<BitmapTextRenderer>();
			r.fontName = "Arial";
			r.fontSize = 24;
		}
		return root;
	}

	static void OneShot(string name, float length, string text)
	{
		GameObject root = text != null ? Effect(name, "Text") : Effect(name);
		if (text != null) root.transform.Find("Text").GetComponent<BitmapTextRenderer>().text = text;
		Animation anim = root.animation;
		anim.playAutomatically = true;
		anim.clip = Clip(name + "_Play", length, WrapMode.Once);
	}
}

// What the rider's clips do to the doll in Unity: the animation update of every frame, and the Sample() the board calls just
// before it reads SkaterBoardRoot in each physics tick (SkateBoard.cs:1048), pose the bones afresh. The stand-in's clips hold
// no curves and pose nothing, so this puts the doll's bones back in their rest pose at those two points; without it
// SkaterBoardRoot keeps the pose the last tick wrote into it (Skater.cs:3060, SkateBoard.cs:402) and the board, and the
// velocity that follows it, creep sideways after any turn.
public class DollPose : MonoBehaviour
{
	public Transform doll;
	Transform[] bones;
	Vector3[] positions;
	Quaternion[] rotations;

	void Awake()
	{
		bones = doll.GetComponentsInChildren<Transform>();
		positions = new Vector3[bones.Length];
		rotations = new Quaternion[bones.Length];
		for (int i = 0; i < bones.Length; i++)
		{
			positions[i] = bones[i].localPosition;
			rotations[i] = bones[i].localRotation;
		}
	}

	void FixedUpdate() { Pose(); }

	void Update() { Pose(); }

	void Pose()
	{
		for (int i = 0; i < bones.Length; i++)
		{
			if (bones[i] == doll) continue;
			bones[i].localPosition = positions[i];
			bones[i].localRotation = rotations[i];
		}
	}
}
