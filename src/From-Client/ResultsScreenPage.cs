/*
 * Drives the end-of-run results page: on success it reveals score, time left, time bonus, total
 * score and medal one by one with timed pauses and sounds, then sets up the buttons; on failure it
 * only shows a reason message. OnScreenStateEnable picks the success or failure path, computes the
 * tally speeds and records level completion. UpdatePage then advances a frame-driven state machine
 * in which each step requests the next through nextState. ResultsScreenCallback handles retry,
 * quit, leaderboard and award-dismiss clicks. The page pauses the game while it is shown and sets
 * it back to active when it is hidden.
 */
using UnityEngine;
using System;

/// <summary>
/// Steps of the success reveal sequence in their display order. UpdatePage has cases for only some
/// of them; in any state without a case, such as ShowingAwards or EnableButtons, the page just
/// idles until a click changes nextState.
/// </summary>
internal enum ResultsDisplayState {
	Invalid = -1,
	InitialDelay,
	InitialDisplayTitleExtras,

	ScoreToTimeLeftDelay,
	DisplayingTimeLeft,
	
	TimeLeftToBonusTimeDelay,
	BonusTimeDelay,
	DisplayingBonusTime,
	
	TotalScoreHeadingDelay,
	DisplayingTotalScoreHeading,
	TotalScoreValueDelay,
	
	TotalScoreToMedalDelay,
	DisplayingMedal,
	
	MedalToEnableButtonsDelay,
	DisplayingLastDialog,
	DisplayingAward,
	
	ShowingAwards,
	
	Triggered,
	EnableButtons,
}

public class ResultsScreenPage : ShellPage {
	
	/// <summary>
	/// Static run results read by OnScreenStateEnable and UpdatePage. timeLeft is in seconds,
	/// because it is formatted through TimeSpan.FromSeconds.
	/// </summary>
	public static float timeLeft = 0;
	public static float score = 0;
	public static float finalScore = 0;
	public static float timeBonus = 0;
	public static int coldCashReward = 0;
	
	// internal state
	private ResultsDisplayState state = ResultsDisplayState.Invalid;
	/// <summary>
	/// Requested next step. UpdatePage copies it into state at the start of a frame, so a change
	/// requested in one frame takes effect on the next.
	/// </summary>
	private ResultsDisplayState nextState = ResultsDisplayState.Invalid;
	/// <summary>
	/// Seconds spent in the current state. It is reset to zero whenever state changes.
	/// </summary>
	private float stateTimer = 0.0f;
	private bool isSuccess = false;
	private bool isFinalLevel = false;
	private bool triggeredCredits = false;

	/// <summary>
	/// How long the DisplayingBonusTime tally runs, in seconds. It is set in OnScreenStateEnable.
	/// </summary>
	private float tallyDisplayTime = 0;

	// different UI pace based on how fast it would be
	private float minDisplaySpeed = 50.0f;
	/// <summary>
	/// Upper limit on how long the time-left tally may take. minDisplaySpeed is the lowest count
	/// rate, in units per second.
	/// </summary>
	private float maxDisplayTimePerElement = 2.5f;
	private float initialDelay = 1.0f;
	private float delayTimeBetweenElements = 1.0f;
	private float finalDelay = 1.25f;
	internal float fadeOutTime = 0.4f;
	
	/// <summary>
	/// Count rates for the tally, in units per second. Both are recomputed on every success.
	/// </summary>
	private float timeLeftSpeed = 50;
	private float timeBonusSpeed = 50;

	// sub-pages
	private UIElement awardScreen;
	private UIElement awardBlackout;
	private UIElement awardButton;
	
	private UIElement successElement;
	private UIElement successRetryButton;
	private UIElement successQuitButton;
	private UIElement leaderboardButton;
	private UIElement leaderboardButtonIcon;
	
	private UIElement coldCashElement;
	private UIElement scoreElement;
	private UIElement timeLeftElement;
	private UIElement timeBonusElement;
	private UIElement totalElement;
	private UIElement medalElement;
	private UIElement bronzeMedalElement;
	private UIElement silverMedalElement;
	private UIElement goldMedalElement;
	
	private UIElement failedElement;
    private UIElement failedRetryButton;
	private UIElement failedQuitButton;
	
	// iOS variables...
	internal iOSMusicManager musicManager;

	// Track if we unlocked a board
	private bool unlockedBoard;

	#region methods
	/// <summary>
	/// Looks up the award overlay, the success and failure sub-screens and their buttons by name,
	/// and hides the overlay and leaderboard controls. It then prepares the tally audio source and
	/// registers the click callback. The blackout is a black texture at 0.7 alpha so it dims the
	/// screen behind the award box.
	/// </summary>
	public override void Init() {		
		awardScreen = ScreenElement["AwardScreen"];
		awardBlackout = ScreenElement["Blackout"];
		awardBlackout.SetTexture(GUIStandards.instance.whiteTexture);
		awardBlackout.SetColor(Color.black);
		awardBlackout.SetAlphaRecursively(0.7f);
		awardButton = awardScreen["AwardReturnToMenuButton"];
		awardScreen.SetEnabled(false);
		awardBlackout.SetEnabled(false);
		
		// initialize the state stuff
		successElement = ScreenElement["SuccessScreen"];
		successRetryButton = successElement["SuccessRetryButton"];
		successQuitButton = successElement["NextButton"];
		leaderboardButton = successElement["LeaderboardButton"];
		leaderboardButtonIcon = successElement["LeaderboardButtonIcon"];
		leaderboardButton.SetEnabled(false);
		leaderboardButtonIcon.SetEnabled(false);
		
		coldCashElement = successElement["ColdCash"];
		scoreElement = successElement["Score"];
		timeLeftElement = successElement["Time Left"];
		timeBonusElement = successElement["Time Bonus"];
		totalElement = successElement["Total"];
		bronzeMedalElement = successElement["Medal3"];
		silverMedalElement = successElement["Medal2"];
		goldMedalElement = successElement["Medal1"];
		medalElement = successElement["MedalAwarded"];
		
		failedElement = ScreenElement["FailureScreen"];
		failedRetryButton = failedElement["FailedRetryButton"];
		failedQuitButton = failedElement["FailedReturnToMenuButton"];
        
		InitalizeAudio();
		ClearText();
		
		// lastly set callback
		ScreenElement.AddCallback(new UICallback(ResultsScreenCallback));
	}
	
	public override void OnScreenEnable() {
		// Texts are cleared before the base enable runs, so values from an earlier run do not show
		// while the page appears.
		ClearText();
		
		base.OnScreenEnable();
		isFinalLevel = false;
		triggeredCredits = false;
		
		// the game is over, so freeze the input manager
		PersistentData.ChangeGameState(GameState.Paused);

        Analytics.Screen("ResultsScreen");
    }

    /// <summary>
    /// Any state name other than "successstate", compared case-insensitively, is treated as a
    /// failure.
    /// </summary>
    public override void OnScreenStateEnable(string s) {
		base.OnScreenStateEnable(s);

		isSuccess = false;
		if (s.ToLower() == "successstate") {
			isSuccess = true;
		}

		unlockedBoard = false;
		stateTimer = 0;

		if (isSuccess) {
			if(MountainSelectPage.selectedLevelData != null) {
				ScreenElement.ChangeData("ResultsTitle", MountainSelectPage.selectedLevelData.name + " Complete");
			}

			// The tally is paced so the time-left countdown takes at most maxDisplayTimePerElement
			// seconds, with neither count slower than minDisplaySpeed. Example: timeLeft 60 gives
			// 24/s, which is below 50, so the speed becomes 50, the tally lasts 60/50 = 1.2 s, and
			// a timeBonus of 600 counts at 500/s. Example: timeLeft 200 gives 80/s and a 2.5 s
			// tally; a timeBonus of 100 gives 40/s, raised to 50, so the bonus reaches 100 after 2
			// s and is clamped there.
			timeLeftSpeed = timeLeft / maxDisplayTimePerElement;
			
			if (timeLeftSpeed < minDisplaySpeed) {
				// this means that timeLeft (in seconds) is less than that allocated amount of time, so scale it right,
				timeLeftSpeed = minDisplaySpeed;

				// With timeLeft 0 this is 0, so the tally ends on its first frame.
				tallyDisplayTime = timeLeft / timeLeftSpeed;

				timeBonusSpeed = timeBonus / tallyDisplayTime;
			}
			else {
				timeBonusSpeed = timeBonus / maxDisplayTimePerElement;
				if (timeBonusSpeed < minDisplaySpeed) {
					// this means that timeBonus is less than that allocated amount of time, so scale it right
					timeBonusSpeed = minDisplaySpeed;
				}
				tallyDisplayTime = maxDisplayTimePerElement;
			}

			// Restarts the reveal from the top. The next UpdatePage sees state != nextState and
			// resets stateTimer.
			state = ResultsDisplayState.Invalid;
			nextState = ResultsDisplayState.InitialDelay;

			ProgressionLevelData lastLevel = ProgressionInterface.GetFinalLevelData();
			if(MountainSelectPage.selectedLevelData != null && lastLevel.id == MountainSelectPage.selectedLevelData.id) {
				isFinalLevel = true;
			}
			
			PersistentData.instance.isFirstTimePlaying = false;
			// Records the level as complete with the earned medal and the total score rounded up.
			// The return value decides whether the board-unlocked award is shown later.
			unlockedBoard = ProgressionInterface.SetLevelComplete(MountainSelectPage.selectedLevelData, MainStage.instance.medal, Mathf.CeilToInt(finalScore));
			
		} else {
			Util.DebugLog("failed, reason: " + MainStage.instance.failureReason);
			// Failure reasons without a case leave the message text unchanged.
			switch (MainStage.instance.failureReason) {
				case FailureReason.OutOfBounds:
					ScreenElement.ChangeData("FailureScreenMessage", "Out of Bounds!");
					break;
				case FailureReason.Sucking:
					ScreenElement.ChangeData("FailureScreenMessage", "No medal awarded!\nYou need to get at least " + PersistentData.instance.currentRunItem.bronzeMedalThreshold.ToString("N0") + " points!");
					break;
				case FailureReason.OutOfTime:
					ScreenElement.ChangeData("FailureScreenMessage", "Time Expired!");
					break;
			}
		}
	}
	
	/// <summary>
	/// Blanks every dynamic text field on the page. It is called on init, enable and disable.
	/// </summary>
	private void ClearText() {
		ScreenElement.ChangeData("ResultsTitle", string.Empty);
		ScreenElement.ChangeData("FailureScreenMessage", string.Empty);
		ScreenElement.ChangeData("Score", string.Empty);
		ScreenElement.ChangeData("TimeLeft", string.Empty);
		ScreenElement.ChangeData("TimeBonus", string.Empty);
		ScreenElement.ChangeData("TotalScore", string.Empty);
		ScreenElement.ChangeData("ColdCash", string.Empty);
	}

	public override void OnScreenDisable() {
		base.OnScreenDisable();
		
		// unfreeze the input manager
		PersistentData.ChangeGameState(GameState.Active);
		
		ClearText();
		
		// reset all the UI elements
		awardBlackout.SetEnabled(false);
		awardScreen.SetEnabled(false);
		medalElement.SetEnabled(false);
		scoreElement.SetEnabled(false);
		coldCashElement.SetEnabled(false);
		timeLeftElement.SetEnabled(false);
		timeBonusElement.SetEnabled(false);
		totalElement.SetEnabled(false);
		bronzeMedalElement.SetEnabled(false);
		silverMedalElement.SetEnabled(false);
		goldMedalElement.SetEnabled(false);
		leaderboardButton.SetEnabled(false);
		leaderboardButton.SetDisabled(true);
		leaderboardButtonIcon.SetEnabled(false);
		
		successRetryButton.SetEnabled(false);
        successQuitButton.SetEnabled(false);
		
		// The tally sound loops, so it has to be stopped explicitly if the page closes mid-tally.
		if (this.gameObject.audio.isPlaying) {
			// if we leave and the sound was still playing, stop it
			this.gameObject.audio.Stop();
		}
	}
	
	/// <summary>
	/// Runs once per frame. A pending transition is applied first, so stateTimer always counts from
	/// the frame a state started. Most states wait for their delay to pass, reveal one element,
	/// play a cue whose pitch rises step by step, and request the following state.
	/// </summary>
	public override void UpdatePage() {
		if (state != nextState) {
			// we've changed
			stateTimer = 0.0f;
			state = nextState;
		}
		
		stateTimer += Time.deltaTime;
		switch (state) {
			// initial delay
			case ResultsDisplayState.InitialDelay:
				if (stateTimer > initialDelay) {
					scoreElement.SetEnabled(true);
					ScreenElement.ChangeData("Score", Mathf.CeilToInt(score).ToString("N0"));

					// Results cues play only when the failure screen is not visible and both sound
					// singletons exist.
					if(!failedElement.enabled && SoundManager.instance && UISounds.instance)
						UISounds.instance.PlayUISound(UISounds.instance.resultsItemAppear, 1.0f, 0.85f);
				
					nextState = ResultsDisplayState.ScoreToTimeLeftDelay;
				}
				break;
				
			// score -> time Left
			case ResultsDisplayState.ScoreToTimeLeftDelay:
				if (stateTimer > delayTimeBetweenElements) {
					timeLeftElement.SetEnabled(true);
					
					TimeSpan ts = TimeSpan.FromSeconds(timeLeft);
					// Formats as minutes:seconds.hundredths. Example: 75.5 s gives 1 minute, 15
					// seconds and 500 ms, shown as "1:15.50".
					string seconds = ts.Minutes + ":" + ts.Seconds.ToString("D2") + "." + (ts.Milliseconds/10).ToString("D1");

					ScreenElement.ChangeData("TimeLeft", seconds);
					if(!failedElement.enabled && SoundManager.instance && UISounds.instance)
						UISounds.instance.PlayUISound(UISounds.instance.resultsItemAppear, 1.0f, 0.9f);
						
					nextState = ResultsDisplayState.TimeLeftToBonusTimeDelay;
				}
				break;
				
			// time Left -> Bonus Time
			case ResultsDisplayState.TimeLeftToBonusTimeDelay:
				if (stateTimer > delayTimeBetweenElements) {
					timeBonusElement.SetEnabled(true);
					ScreenElement.ChangeData("TimeBonus", "+0");
					if(!failedElement.enabled && SoundManager.instance && UISounds.instance)
						UISounds.instance.PlayUISound(UISounds.instance.resultsItemAppear, 1.0f, 0.95f);
						
					nextState = ResultsDisplayState.BonusTimeDelay;
				}
				break;
				
			// bonus time delay
			case ResultsDisplayState.BonusTimeDelay:
				if (stateTimer > delayTimeBetweenElements) {
					nextState = ResultsDisplayState.DisplayingBonusTime;
				}
				break;
				
			// displaying bonus time
			case ResultsDisplayState.DisplayingBonusTime:
				// tick down from timeLeft
				float newTimeToDisp = Mathf.Clamp(timeLeft - timeLeftSpeed * stateTimer, 0, timeLeft);
				TimeSpan newts = TimeSpan.FromSeconds(newTimeToDisp);
				string newSeconds = newts.Minutes + ":" + newts.Seconds.ToString("D2") + "." + (newts.Milliseconds/10).ToString("D1");
				ScreenElement.ChangeData("TimeLeft", newSeconds);
				
				// tick up my timeBonus...
				float displayTimeBonus = Mathf.Clamp(timeBonusSpeed * stateTimer, 0, timeBonus);
				ScreenElement.ChangeData("TimeBonus", "+" + Mathf.CeilToInt(displayTimeBonus).ToString("N0"));
				
				// start our incremental sound
				if(!audio.isPlaying && !failedElement.enabled) {
					SoundManager.PlayAudioSource(audio);
				}

				audio.pitch = audio.pitch + 0.005f;
							
				// After tallyDisplayTime seconds the loop is stopped and the sequence moves on.
				if (stateTimer > tallyDisplayTime) {
					nextState = ResultsDisplayState.TotalScoreHeadingDelay;
					audio.Stop();
				}
				break;
				
			// total score heading delay
			case ResultsDisplayState.TotalScoreHeadingDelay:
				if (stateTimer > delayTimeBetweenElements) {
					nextState = ResultsDisplayState.DisplayingTotalScoreHeading;
				}
				break;
				
			// display Total score heading
			case ResultsDisplayState.DisplayingTotalScoreHeading:
				totalElement.SetEnabled(true);
				
				if(!failedElement.enabled && SoundManager.instance && UISounds.instance)
					UISounds.instance.PlayUISound(UISounds.instance.resultsItemAppear, 1.0f, 1.0f);
				
				nextState = ResultsDisplayState.TotalScoreValueDelay;
				break;
				
			// total score value delay
			case ResultsDisplayState.TotalScoreValueDelay:
				// Waits half the usual gap between the heading and its value.
				if (stateTimer > delayTimeBetweenElements / 2.0f) {
					ScreenElement.ChangeData("TotalScore", Mathf.CeilToInt(finalScore).ToString("N0"));
					
					if(!failedElement.enabled && SoundManager.instance && UISounds.instance)
						UISounds.instance.PlayUISound(UISounds.instance.resultsItemAppear, 1.0f, 1.05f);
					nextState = ResultsDisplayState.TotalScoreToMedalDelay;
				}
				break;
				
			// total score -> medal delay
			case ResultsDisplayState.TotalScoreToMedalDelay:
				if (stateTimer > delayTimeBetweenElements) {
					medalElement.SetEnabled(true);
				
					if (MainStage.instance != null) {
                        bool displayCash = true;
						// Any medal other than gold, silver or bronze shows no medal image and no
						// cash. The medal sounds are not gated on the failure screen, unlike the
						// other cues.
						switch (MainStage.instance.medal) {
							default:
                                displayCash = false;
								break;
							case Medal.Gold:
								goldMedalElement.SetEnabled(true);
								
								if(SoundManager.instance && UISounds.instance)
									UISounds.instance.PlayUISound(UISounds.instance.goldMedal);

								break;
							case Medal.Silver:
								silverMedalElement.SetEnabled(true);
								
								if(SoundManager.instance && UISounds.instance)
									UISounds.instance.PlayUISound(UISounds.instance.silverMedal);
								break;
							case Medal.Bronze:
								bronzeMedalElement.SetEnabled(true);
								
								if(SoundManager.instance && UISounds.instance)
									UISounds.instance.PlayUISound(UISounds.instance.bronzeMedal);
								break;
						}
						
						// The cash line appears only outside the demo, for an earned medal, and
						// for a positive reward.
						if (PersistentData.IS_DEMO == false &&
                            displayCash &&
                            coldCashReward > 0) {
							coldCashElement.SetEnabled(true);
							ScreenElement.ChangeData("ColdCash", "+|" + coldCashReward.ToString("N0"));
						}
					} else {
						Util.DebugLogError("TotalScoreToMedalDelay state and there is no main stage!");
					}
					nextState = ResultsDisplayState.MedalToEnableButtonsDelay;
				}
				break;
				
			// medal -> enable buttons delay
			case ResultsDisplayState.MedalToEnableButtonsDelay:
				if (stateTimer > finalDelay) {
					
					bool isTutorial = false;
					// This is an exact type match, so only a TutorialRunItem itself counts as a
					// tutorial.
					if (PersistentData.instance.currentRunItem != null &&
						PersistentData.instance.currentRunItem.GetType() == typeof(TutorialRunItem))
					{
						isTutorial = true;
					}

                    bool adCanBeShown = false;
                    adCanBeShown = true;

					// The final level and normal levels both offer retry and continue. A tutorial
					// offers only continue, and its leaderboard controls are hidden.
					if (isFinalLevel) {
						if (!PersistentData.IS_DEMO && MountainSelectPage.selectedLevelData.useLeaderboard && !adCanBeShown) {
							leaderboardButton.SetEnabled(true);
							leaderboardButtonIcon.SetEnabled(true);
							leaderboardButtonIcon.SetTexture(UIMobilePersistentMenu.instance.gameCenterTexture);
						}
						else {
							leaderboardButtonIcon.SetEnabled(false);
							leaderboardButton.SetEnabled(false);
						}
	                    successRetryButton.SetEnabled(true);
	                    successQuitButton.SetEnabled(true);
					} else if (isTutorial) {
						leaderboardButton.SetEnabled(false);
						leaderboardButtonIcon.SetEnabled(false);
	                    successRetryButton.SetEnabled(false);
	                    successQuitButton.SetEnabled(true);
					} else {
						if (!PersistentData.IS_DEMO && MountainSelectPage.selectedLevelData.useLeaderboard && !adCanBeShown) {
							leaderboardButton.SetEnabled(true);
							leaderboardButtonIcon.SetEnabled(true);
                            if (GameCenterBinding.isPlayerAuthenticated()) {
								leaderboardButton.SetDisabled(false);
								leaderboardButtonIcon.SetTexture(UIMobilePersistentMenu.instance.gameCenterTexture);
							} else {
								leaderboardButton.SetDisabled(true);
								leaderboardButtonIcon.SetTexture(UIMobilePersistentMenu.instance.gameCenterDisabledTexture);
							}
						}
						else {
							leaderboardButton.SetEnabled(false);
							leaderboardButtonIcon.SetEnabled(false);
						}

	                    successRetryButton.SetEnabled(true);
	                    successQuitButton.SetEnabled(true);
					}
					
					// An unlocked board covers the buttons with the award overlay and waits in
					// ShowingAwards until awardButton is clicked.
					if (unlockedBoard) {
						awardScreen.ChangeData("AwardTitle", "Board Unlocked!");
						awardScreen.ChangeData("AwardScreenMessage", "You have unlocked a new snowboard!\n\nHead back to the menu to check it out.");
						awardScreen.SetEnabled(true);
						awardBlackout.SetEnabled(true);
						
						if(SoundManager.instance && UISounds.instance)
							UISounds.instance.PlayUISound(UISounds.instance.challengeComplete);

						nextState = ResultsDisplayState.ShowingAwards;
					} else {
						nextState = ResultsDisplayState.EnableButtons;
					}
                    Util.DebugLog("Setting results screen AskForReview");
                    UIMobilePersistentMenu.askForReview = true;
				}
				break;
		}
	}
	
	/// <summary>
	/// Returns true when a click was handled and false for everything else. Retry reloads the
	/// current level and quit loads "Shell". On the final level, quit opens the credits instead and
	/// loads nothing.
	/// </summary>
	public bool ResultsScreenCallback(UIElement element, UIEvent ev) {
		if (ev == UIEvent.Clicked) {
            if (element == leaderboardButton) {
				// Holds off the review prompt for a few frames after the leaderboard is opened.
				UIMobilePersistentMenu.disableAskForReviewFrames = 5;
				if (GameCenterBinding.isPlayerAuthenticated()) {
					ProgressionLevelData levelData = MountainSelectPage.selectedLevelData;
					if (levelData == null) {
						return true;
					}
					GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.AllTime, levelData.id.ToString());
				}
                return true;
			}
            else if (element == awardButton) {
				awardScreen.SetEnabled(false);
				awardBlackout.SetEnabled(false);
				
				// Dismissing the award moves the state machine to EnableButtons, which has no case
				// in UpdatePage, so the page just waits for a button click.
				nextState = ResultsDisplayState.EnableButtons;
				return true;
			}
			string nextLevel = string.Empty;

            if (element == successRetryButton || element == failedRetryButton) {
                nextLevel = LoadingScreenPage.currentLevelName;
            }
            else if (element == successQuitButton || element == failedQuitButton) {
				if (isFinalLevel) {
					// triggeredCredits makes repeated quit clicks open the credits only once per
					// showing.
					if (!triggeredCredits) {
                        ShellManager.instance.ActivateShellScreen("CreditsScreen", string.Empty);
                        triggeredCredits = true;
					}
				} else {
                    nextLevel = "Shell";

					// Only fade out if sound is going to start up again
					if (SoundManager.instance && SoundManager.instance.audio.isPlaying && musicManager && !musicManager.useiTunes)
					{
						musicManager.fadeOut = true;
						musicManager.fadeOutTime = fadeOutTime;
					}
                }
			}

			if (!string.IsNullOrEmpty(nextLevel)) {
				PersistentData.instance.nextLevel = nextLevel;
				PersistentData.instance.LoadNextLevel();
				return true;
            }
        }
        return false;
	}
	#endregion
	
	#region iOS Methods
	
	/// <summary>
	/// Finds the music manager and sets up this object's AudioSource as a looping, non-positional
	/// tally sound that starts at pitch 0.9. The clip is assigned only when both sound singletons
	/// exist.
	/// </summary>
	public void InitalizeAudio() {
		if (SoundManager.instance != null && musicManager == null) {
			musicManager = (iOSMusicManager)SoundManager.instance.GetComponent(typeof(iOSMusicManager));
		}
		
		if (gameObject.audio == null) {
			gameObject.AddComponent<AudioSource>();
		}
	
		gameObject.audio.playOnAwake = false;
		gameObject.audio.minDistance = 475;
		gameObject.audio.panLevel = 0.0f;
		gameObject.audio.spread = 360;
		gameObject.audio.loop = true;
		gameObject.audio.pitch = 0.9f;
		
		if(SoundManager.instance && UISounds.instance) {
			gameObject.audio.clip = UISounds.instance.resultsBarIncrease;
		} else {
			Util.DebugLog ("UISounds or SoundManager are null on init set the clip elsewhere");
		}
	}
	
	#endregion
}
