// What tricks, the tutorial and the training tips need in a level beyond the course of Levels.cs:
// in every level the TrainingManager and a tricks lane in the park (a rail
// and a big kicker, left of the straight line); the tutorial level "Trick School" (Tutorial_New03): its steps (TutorialItems)
// and its closing run (TutorialRunItem), with the instruction cards the steps show. Levels.Build calls Build.
using System.Collections.Generic;
using UnityEngine;

public static class Course
{
	const float SlopeAngle = 12f, SlopeALength = 100f, StepDrop = 0.3f;
	const float Lane = -2.5f, RailStart = 2f, RailLength = 14f, KickerAt = 25f, KickerAngle = 30f, KickerLength = 6f;

	public static void Build(Dictionary<string, GameObject> prefabs)
	{
		new GameObject("TrainingManager").AddComponent<TrainingManager>();
		GameObject made;
		if (!prefabs.TryGetValue("UI_Tutorial_Run", out made) || made == null)
		{
			Effects(prefabs);
			GameObject progression;
			if (prefabs.TryGetValue("Progression_Tutorial03", out progression)) Tutorial(progression);
		}
		// the tricks lane, left of the straight line in the park: a rail level with the end of slope A, starting past its edge
		// (an ollie off the edge lands on it), then a big kicker for grabs and spins with a red gate at its lip
		Transform level = GameObject.Find("Level").transform;
		GameObject rail = Box("GrindRail", level, ParkStart() + new Vector3(Lane, StepDrop - 0.5f, RailStart + RailLength / 2f), Quaternion.identity, new Vector3(0.1f, 1f, RailLength));
		rail.AddComponent<TagComponent>().tagName = TagComponent.TagNames.Rail;
		Quaternion up = Quaternion.Euler(-KickerAngle, 0f, 0f);
		Box("BigKicker", level, KickerFoot() + up * new Vector3(0f, -1f, KickerLength / 2f), up, new Vector3(4f, 2f, KickerLength));
		GameObject gate = Box("Gate_Red_Kicker", level, KickerFoot() + up * Vector3.forward * KickerLength + new Vector3(0f, 1.5f, 2f), Quaternion.identity, new Vector3(4f, 5f, 5f));
		gate.layer = LayerMask.NameToLayer("SkaterTrigger");
		gate.collider.isTrigger = true;
		gate.AddComponent<BonusGate>().gateType = GateType.Red;
	}

	static Vector3 ParkStart()
	{
		return Quaternion.Euler(SlopeAngle, 0f, 0f) * Vector3.forward * SlopeALength - Vector3.up * StepDrop;
	}

	static Vector3 KickerFoot()
	{
		return ParkStart() + new Vector3(Lane, 0f, KickerAt);
	}

	static GameObject Box(string name, Transform parent, Vector3 centre, Quaternion rot, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.position = centre;
		go.transform.rotation = rot;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	// ---- the tutorial (TutorialItem.cs, TutorialRunItem.cs): one step a stage, run in the order of the stage names ----

	static void Tutorial(GameObject root)
	{
		Transform run = root.transform.Find("Stage_Run");
		Vector3 finish = run.Find("RunItem_Finish").position;
		Object.DestroyImmediate(run.gameObject, true);

		Quaternion down = Quaternion.Euler(SlopeAngle, 0f, 0f);
		Vector3 top = down * new Vector3(0f, 0.5f, 3f), lane = down * new Vector3(Lane, 0.5f, 65f);   // the tricks lane: the rail, then the big kicker
		// Three trainings, as TutorialItem reads its two flags: a step that starts a training puts the rider on its spawn point
		// (TutorialItem.cs:45-48, 104-107) and shows TRY IT NOW (L331-334); a step that does not end its training completes
		// on success at once, no GOOD JOB, and the next step carries on as he rides (L205-209); only the end of a training
		// runs EndRun, and only there does the grab step mark grabs taught (L300-303). The steps after an untaught grab
		// force the HUD's grab buttons off (L57-62) and nothing turns them on again, so the grab step ends its training.
		// Carving and the jump: one training from the top; the grab, then the spin: one each, from the tricks lane.
		Step(root, "Step1_CarveLeft", TrainingAction.CarveLeft, top, 0f, true, false);
		Step(root, "Step2_CarveRight", TrainingAction.CarveRight, top, 0f, false, false);
		Step(root, "Step3_Jump", TrainingAction.CrouchJump, top, 0f, false, true);
		Step(root, "Step4_Grab", TrainingAction.GrabTrick, lane, 17f, true, true);
		Step(root, "Step5_Spin", TrainingAction.SpinTrick, lane, 17f, true, true);

		GameObject stageGo = Child(root, "Step6_Run", Vector3.zero);
		Stage stage = stageGo.AddComponent<Stage>();
		Empty(stage);
		Transform spawn = Child(stageGo, "SpawnPoint_Run", down * new Vector3(Lane, 0.5f, 3f)).AddComponent<SpawnPoint>().transform;
		stage.spawnPointObject = spawn;
		GameObject line = Child(stageGo, "TutorialRunItem_Finish", finish);
		BoxCollider box = line.AddComponent<BoxCollider>();
		box.size = new Vector3(34f, 12f, 2f);
		box.isTrigger = true;
		TutorialRunItem item = line.AddComponent<TutorialRunItem>();
		item.runTime = 60f;
		item.instructionFX = new string[] { "UI_Tutorial_Run" };
		item.initialSpawnPoint = spawn;
		item.subsequentSpawnPoints = new Transform[] { spawn };
	}

	static void Step(GameObject root, string name, TrainingAction action, Vector3 at, float speed, bool startsTraining, bool endsTraining)
	{
		GameObject stageGo = Child(root, name, Vector3.zero);
		Stage stage = stageGo.AddComponent<Stage>();
		Empty(stage);
		SpawnPoint spawn = Child(stageGo, "SpawnPoint_" + name, at).AddComponent<SpawnPoint>();
		spawn.speed = speed;
		stage.spawnPointObject = spawn.transform;
		TutorialItem item = Child(stageGo, "TutorialItem", Vector3.zero).AddComponent<TutorialItem>();
		item.requiredAction = action;
		item.isStartOfTraining = startsTraining;
		item.isEndOfTraining = endsTraining;   // ends on "GOOD JOB!"
		item.spawnPoint = spawn.transform;     // where a failed try starts again
		item.instructionFX = new string[] { "UI_Tutorial_" + action };
		item.runActiveFX = new string[0];
	}

	static void Empty(Stage s)
	{
		s.spawnPointObjects = new Transform[0];
		s.respawnPoints = new string[0];
	}

	static GameObject Child(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		go.layer = parent.layer;
		return go;
	}

	// The instruction cards: stay until the step takes them down (TutorialItem.cs:112, 321).
	static void Effects(Dictionary<string, GameObject> prefabs)
	{
		string[,] cards =
		{
			{ "UI_Tutorial_CarveLeft", "TURN LEFT: push the right thumb up" },
			{ "UI_Tutorial_CarveRight", "TURN RIGHT: push the left thumb up" },
			{ "UI_Tutorial_CrouchJump", "JUMP: hold both thumbs down, then let go together" },
			{ "UI_Tutorial_GrabTrick", "GRAB: jump the kicker and hold a grab button" },
			{ "UI_Tutorial_SpinTrick", "SPIN: jump the kicker and slide one thumb up" },
			{ "UI_Tutorial_Run", "NOW RIDE IT: reach the finish before the time runs out" },
		};
		for (int i = 0; i < cards.GetLength(0); i++)
		{
			GameObject root = Scenes.Prefab(cards[i, 0]);
			prefabs[cards[i, 0]] = root;
			root.AddComponent<Animation>();
			root.AddComponent<ScreenEffect>();
			root.AddComponent<ScreenEffectText>();
			BitmapTextRenderer text = Child(root, "Text", Vector3.zero).AddComponent<BitmapTextRenderer>();
			text.fontName = "Arial";
			text.fontSize = 24;
			text.text = cards[i, 1];
			if (AssetManager.instance != null) AssetManager.instance.AddPrefab(root.transform);
		}
	}
}
