using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TrainingData
{
	public List<TrainingInfo> trainingInfo;
	public float timeBeforeDisplayingTip = 10.0f;
}

public class TrainingManager : MonoBehaviour
{
	public void Start()
	{
		Init();
	}

	#region variables

	TrainingData trainingData;

	protected float timer = 0.0f;
	protected List<TrainingInfo> trainingInfo = null;
	protected List<TrainingInfo> incompleteTraining = new List<TrainingInfo>();
	protected TrainingInfo curTrainingInfo = null;
	protected bool isDisplayed = false;
	protected bool isInitialized = false;
	protected bool isInGameplay = false;
	protected ScreenEffect screenEffect = null;

	private Skater skater = null;
	public static TrainingManager instance { get { return Singleton<TrainingManager>.instance; } }

	#endregion

	#region init

	public void Init()
	{
		// Start and outside callers may both call Init; the flag makes loading happen only once.
		if(isInitialized)
			return;

		isInitialized = true;

		TrainingWrapper wrapper = Util.ResourcesLoad("training.json.txt", typeof(TrainingWrapper)) as TrainingWrapper;

		trainingData = wrapper.trainingData;
		// With no training data, SetState returns early, isInGameplay stays false and Update does
		// nothing.
		if(trainingData != null)
		{
			trainingInfo = trainingData.trainingInfo;
		}
	}

	#endregion

	#region update

	public void Update()
	{
		if(!isInGameplay)
			return;

		if (incompleteTraining == null || incompleteTraining.Count <= 0)
		{
			return;
		}

		timer -= Time.deltaTime;
		// isDisplayed keeps the tip from being recreated every frame. It is reset only in
		// SetState, so after the shown tip completes, the next one appears only on the next entry
		// into gameplay.
		if(timer <= 0.0f && !isDisplayed)
		{
			isDisplayed = true;
			curTrainingInfo = incompleteTraining[0];

			screenEffect = ScreenEffect.CreateEffect(curTrainingInfo.screenEffect);

		}

		// These checks run before the tip appears, so actions count toward training while the
		// timer is still running.
		CheckCarving();
		CheckGrabs();
		CheckSpins();

	}

	protected int lastCarveDir = 0;
	protected int lastSpinAngle = 0;

	void CheckGrabs()
	{
		if (skater == null)
		{
			return;
		}

		if (skater.GrabTrick(skater.trickType))
		{
			DidAction(TrainingEvent.Grabs);
		}
	}

	void CheckSpins()
	{
		if (skater == null || skater.tracker == null)
		{
			return;
		}

		if (skater.tracker.comboList == null || skater.tracker.comboList.Count <= 0)
		{
			return;
		}

		// Any frame where the latest combo item's spin grows counts as one event. For example, 0
		// to 90 to 180 over two frames gives two events.
		int spin = skater.tracker.comboList[skater.tracker.comboList.Count - 1].spinAngle;

		if (lastSpinAngle < spin)
		{
			DidAction(TrainingEvent.Spins);
		}

		lastSpinAngle = spin;

	}

	void CheckCarving()
	{
		if(skater == null)
		{
			return;
		}

		bool doneCarving = false;

		// lastCarveDir makes a held carve count once. Switching straight from right to left counts
		// again. Leaving all carve and turn states resets it, so right, straight, right gives two
		// events.
		if(!doneCarving && lastCarveDir != 1)
		{
			if (skater.lState == Skater.Loco.CarvingRight || skater.lState == Skater.Loco.PowerCarvingRight || skater.lState == Skater.Loco.TurningRight)
			{
				doneCarving = true;
				lastCarveDir = 1;
			}
		}

		if(!doneCarving && lastCarveDir != -1)
		{
			if (skater.lState == Skater.Loco.CarvingLeft || skater.lState == Skater.Loco.PowerCarvingLeft || skater.lState == Skater.Loco.TurningLeft)
			{
				doneCarving = true;
				lastCarveDir = -1;
			}
		}

		if(!doneCarving && skater.lState != Skater.Loco.CarvingLeft && skater.lState != Skater.Loco.PowerCarvingLeft && skater.lState != Skater.Loco.TurningLeft &&
			skater.lState != Skater.Loco.CarvingRight && skater.lState != Skater.Loco.PowerCarvingRight && skater.lState != Skater.Loco.TurningRight)
		{
			lastCarveDir = 0;
		}

		if(doneCarving)
		{
			DidAction(TrainingEvent.Carving);
		}
	}



	public static void ExitGameplay()
	{
		if (TrainingManager.instance == null)
		{
			return;
		}

		TrainingManager.instance.SetState(false);
	}


	public static void EnterGameplay()
	{
		if (TrainingManager.instance == null)
		{
			return;
		}

		TrainingManager.instance.SetState(true);
	}

	void SetState(bool gameplay)
	{
		if(trainingData == null)
		{
			return;
		}

		// Only a real change resets the timer and removes any shown effect, on both entry and
		// exit.
		if (isInGameplay != gameplay)
		{
			timer = trainingData.timeBeforeDisplayingTip;
			isDisplayed = false;
			if (screenEffect != null)
			{
				ScreenEffect.DestroyEffect(screenEffect);
				screenEffect = null;
			}
			if (gameplay)
			{
				if (skater == null && MainStage.instance != null)
				{
					GameObject player = MainStage.instance.GetLocalPlayer();
					if (player != null)
					{
						skater = player.GetComponent<Skater>();
					}
				}

				// Rebuilt from save data on each entry. Counters restart at zero, so partial
				// progress never carries across sessions.
				incompleteTraining.Clear();

			for(int i=0;i<trainingInfo.Count;i++)
			{
				if(!IsComplete(trainingInfo[i]))
				{
					if(trainingInfo[i].trainingEvent == TrainingEvent.Grabs)
						{
						// Grab training is listed only if some equipped trick sits in an L1 to R3
						// slot.
						bool foundGrab = false;
						if (PersistentData.instance.theTrickItems != null)
						{
							for (int j = 0; j < PersistentData.instance.theTrickItems.Length; j++)
							{
								if (PersistentData.instance.theTrickItems[j].trick != null)
								{
									switch (PersistentData.instance.theTrickItems[j].trick.trickSlot)
									{
										case TrickSlot.L1:
										case TrickSlot.L2:
										case TrickSlot.L3:
										case TrickSlot.R1:
										case TrickSlot.R2:
										case TrickSlot.R3:
											foundGrab = true;
											break;
									}
								}

								if (foundGrab)
									break;
							}
						}

						if (!foundGrab)
						{
							continue;
						}
					}
					else if (trainingInfo[i].trainingEvent == TrainingEvent.Spins)
						{
						// Spin entries are skipped when a trick list exists but holds no Spin-slot
						// trick.
						bool foundGrab = false;
						if (PersistentData.instance.theTrickItems != null)
						{
							for (int j = 0; j < PersistentData.instance.theTrickItems.Length; j++)
							{
								if (PersistentData.instance.theTrickItems[j].trick != null)
								{
									if (PersistentData.instance.theTrickItems[j].trick.trickSlot == TrickSlot.Spin)
									{
										foundGrab = true;
										break;
									}
								}
							}

							if (!foundGrab)
							{
								continue;
							}
						}
					}

					trainingInfo[i].numEventsTriggered = 0;
					incompleteTraining.Add(trainingInfo[i]);
				}
			}
		}
		}

		isInGameplay = gameplay;
	}

	#endregion

	#region tutorial

	bool IsComplete(TrainingInfo info)
	{
		if(info == null)
			return false;

		return IsComplete(info.trainingEvent);
	}

	bool IsComplete(TrainingEvent trainingEvent)
	{
		if(SaveDataInterface.curSaveData == null || SaveDataInterface.curSaveData.completedTraining == null)
			return false;

		for (int i=0;i<SaveDataInterface.curSaveData.completedTraining.Count;i++)
		{
			// Completion is saved as the enum's int value, so reordering TrainingEvent changes
			// which entries count as done.
			if(SaveDataInterface.curSaveData.completedTraining[i] == ((int)(trainingEvent)))
			{
				return true;
			}
		}

		return false;
	}

	void SetComplete(TrainingInfo info)
	{
		if(info == null)
			return;

		SetComplete(info.trainingEvent);
	}

	void SetComplete(TrainingEvent trainingEvent)
	{
		if(SaveDataInterface.curSaveData == null || SaveDataInterface.curSaveData.completedTraining == null)
			return;

		// Saves only on a new entry, so repeated completions never rewrite the save.
		if(!SaveDataInterface.curSaveData.completedTraining.Contains((int)(trainingEvent)))
		{
			SaveDataInterface.curSaveData.completedTraining.Add((int)(trainingEvent));
			SaveDataInterface.Save();
		}
	}

	public void DidAction(TrainingEvent e)
	{
		for (int i=0;i<incompleteTraining.Count;i++)
		{
			// IsComplete also skips events marked done elsewhere during this session.
			if(incompleteTraining[i].trainingEvent == e && !IsComplete(incompleteTraining[i]))
			{
				incompleteTraining[i].numEventsTriggered++;

				if(incompleteTraining[i].numEventsTriggered >= incompleteTraining[i].numberOfEventsRequired)
				{
					if(incompleteTraining[i] == curTrainingInfo)
					{
						ScreenEffect.DestroyEffect(screenEffect);
						screenEffect = null;
					}

					SetComplete(incompleteTraining[i]);
					incompleteTraining.RemoveAt(i);
					// Stepping back after RemoveAt keeps the next entry from being skipped.
					i--;
				}
			}
		}
	}

#endregion
}
