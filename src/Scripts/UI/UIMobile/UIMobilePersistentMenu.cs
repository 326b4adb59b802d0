using System;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;

// The menu that stays over every screen (UI "UI/PersistentMenus/PersistentMenu"): the shell's Back and Buy/Select buttons,
// the cold cash count, the logo, the in-game pause menu, the options, the music player popup and the ask-for-review prompt.
// Pages talk to it before its view is loaded (UILoader loads it after ShellManager.Start), so every setting is kept
// in a field and shown once the view is there.
// Elements it looks up: Logo, ColdCash ({ColdCash}), BackButton, BuyButton ({BuyButtonText}), OptionsButton, PauseButton,
// PauseMenu (ResumeButton, RestartButton, QuitButton), OptionsMenu (MusicToggle, SfxToggle, OptionsDoneButton),
// MusicPlayer ({Artist}, {Song}; Prev/Pause/NextTrackButton, sent to iOSMusicManager).
public class UIMobilePersistentMenu : UIBase
{
	public delegate void VoidHandler ();
	public delegate bool BoolHandler ();

	private enum PendingDialog
	{
		None,
		Review,
		CannotAfford
	}

	private const int reviewRequestsBeforePrompt = 3;
	private const float musicVolumeOn = 0.8f;
	private const string reviewUrl = "https://play.google.com/store/apps/details?id=" + PersistentData.APP_PACKAGE_NAME;

	public static UIMobilePersistentMenu instance { get { return Singleton<UIMobilePersistentMenu>.instance; } }

	public static event VoidHandler buyButtonClicked;
	public static event VoidHandler selectButtonClicked;
	public static event BoolHandler backButtonClicked;	// a handler returning true has dealt with the press

	public static bool askForReview = false;
	public static int disableAskForReviewFrames = 0;
	private static bool forceReview = false;

	private static PersistentMenuState state = PersistentMenuState.Off;
	private static PersistentMenuState stateBeforeOptions = PersistentMenuState.Off;
	private static GameState gameStateBeforePause;
	private static string musicArtist = string.Empty;
	private static string musicSong = string.Empty;
	private static bool musicPlayerShown = false;

	public Texture2D gameCenterTexture;
	public Texture2D gameCenterDisabledTexture;
	internal iOSMusicManager musicManager;

	private bool buyButtonOn = false;
	private bool buyButtonIgnoreAnimations = false;
	private bool buyButtonIsBuy = true;
	private bool buyButtonDisabled = false;
	private bool backButtonOn = false;
	private int shownMoney = int.MinValue;
	private PendingDialog pendingDialog = PendingDialog.None;

	private UIElement logo, coldCash, backButton, buyButton, optionsButton, pauseButton;
	private UIElement pauseMenu, resumeButton, restartButton, quitButton;
	private UIElement optionsMenu, musicToggle, sfxToggle, optionsDoneButton, musicPlayer, prevTrackButton, pauseTrackButton, nextTrackButton;

	public override void Init () {
		logo = rootElement["Logo"];
		coldCash = rootElement["ColdCash"];
		backButton = rootElement["BackButton"];
		buyButton = rootElement["BuyButton"];
		optionsButton = rootElement["OptionsButton"];
		pauseButton = rootElement["PauseButton"];
		pauseMenu = rootElement["PauseMenu"];
		resumeButton = rootElement["ResumeButton"];
		restartButton = rootElement["RestartButton"];
		quitButton = rootElement["QuitButton"];
		optionsMenu = rootElement["OptionsMenu"];
		musicToggle = rootElement["MusicToggle"];
		sfxToggle = rootElement["SfxToggle"];
		optionsDoneButton = rootElement["OptionsDoneButton"];
		musicPlayer = rootElement["MusicPlayer"];
		prevTrackButton = rootElement["PrevTrackButton"]; pauseTrackButton = rootElement["PauseTrackButton"]; nextTrackButton = rootElement["NextTrackButton"];

		if (SoundManager.instance != null) {
			musicManager = (iOSMusicManager)SoundManager.instance.GetComponent(typeof(iOSMusicManager));
		}

		rootElement.AddCallback(new UICallback(MenuCallback));
		rootElement.ChangeData("Artist", musicArtist);
		rootElement.ChangeData("Song", musicSong);
		shownMoney = int.MinValue;
		UpdateColdCash();
		ShowBuyButtonMode();
		ShowState(true);
	}

	public void Update () {
		if (disableAskForReviewFrames > 0) {
			disableAskForReviewFrames--;
		}
		if (rootElement == null) {
			return;
		}
		UpdateColdCash();

		if (askForReview && disableAskForReviewFrames <= 0
			&& (state == PersistentMenuState.ShellActive || state == PersistentMenuState.LandingActive)
			&& UISystem.instance != null && !UISystem.instance.DialogActive()) {
			askForReview = false;
			AskForReview(false);
		}
	}

	#region State
	public static void SetState (PersistentMenuState s) {
		state = s;
		UIMobilePersistentMenu menu = instance;
		if (menu != null) {
			menu.ShowState(false);
		}
	}

	private void ShowState (bool ignoreAnimations) {
		if (rootElement == null) {
			return;
		}
		bool shell = state == PersistentMenuState.ShellActive || state == PersistentMenuState.LandingActive;
		bool paused = state == PersistentMenuState.PauseScreen || state == PersistentMenuState.TutorialPauseScreen;
		Show(logo, shell, ignoreAnimations);
		Show(coldCash, state == PersistentMenuState.ShellActive, ignoreAnimations);
		Show(backButton, shell && backButtonOn, ignoreAnimations);
		Show(buyButton, shell && buyButtonOn, ignoreAnimations || buyButtonIgnoreAnimations);
		Show(optionsButton, shell || paused, ignoreAnimations);
		Show(pauseButton, state == PersistentMenuState.HudActive, ignoreAnimations);
		Show(pauseMenu, paused, ignoreAnimations);
		Show(restartButton, state == PersistentMenuState.PauseScreen, ignoreAnimations);
		Show(optionsMenu, state == PersistentMenuState.OptionsScreen, ignoreAnimations);
		Show(musicPlayer, musicPlayerShown || paused, ignoreAnimations);
	}

	private static void Show (UIElement elem, bool on, bool ignoreAnimations) {
		if (elem == null || elem.isDummy) {
			return;
		}
		if (on ? !elem.GetEnabledWithAnimations() : !elem.GetDisabledWithAnimations()) {
			elem.SetEnabled(on, ignoreAnimations);
		}
	}
	#endregion

	#region Back and Buy/Select buttons
	public void ToggleBackButton (bool on) {
		backButtonOn = on;
		ShowState(false);
	}

	public void ToggleBuyButton (bool on) {
		ToggleBuyButton(on, false);
	}

	public void ToggleBuyButton (bool on, bool ignoreAnimations) {
		buyButtonOn = on;
		buyButtonIgnoreAnimations = ignoreAnimations;
		ShowState(false);
	}

	public void SetBuyButtonToBuy () {
		buyButtonIsBuy = true;
		ShowBuyButtonMode();
	}

	public void SetBuyButtonToSelect () {
		buyButtonIsBuy = false;
		ShowBuyButtonMode();
	}

	public void SetBuyButtonDisabled (bool disabled) {
		buyButtonDisabled = disabled;
		ShowBuyButtonMode();
	}

	private void ShowBuyButtonMode () {
		if (rootElement == null) {
			return;
		}
		rootElement.ChangeData("BuyButtonText", buyButtonIsBuy ? "BUY" : "SELECT");
		if (!buyButton.isDummy) {
			buyButton.SetDisabled(buyButtonDisabled);
		}
	}

	// what a press of the Buy/Select button does; a tap on the list's centred row does the same, though the press on the
	// list has disabled the button (a disabled button takes no press of its own: UIElement.GetAt skips it)
	public void SimulateClick () {
		if (!buyButtonOn) {
			return;
		}
		if (buyButtonIsBuy) {
			if (buyButtonClicked != null) {
				buyButtonClicked();
			}
		} else {
			PlayUISound(UISounds.instance != null ? UISounds.instance.uiSelect : null);
			if (selectButtonClicked != null) {
				selectButtonClicked();
			}
		}
	}

	// the current page goes back, unless a backButtonClicked handler deals with the press
	private void BackPressed () {
		if (!backButtonOn) {
			return;
		}
		PlayUISound(UISounds.instance != null ? UISounds.instance.uiBack : null);
		if (backButtonClicked != null) {
			foreach (Delegate handler in backButtonClicked.GetInvocationList()) {
				if (((BoolHandler)handler)()) {
					return;
				}
			}
		}
		ShellPage page = ShellManager.instance != null ? ShellManager.instance.currentPage : null;
		if (page != null) {
			MethodInfo method = page.GetType().GetMethod("BackButtonClicked", BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
			if (method != null) {
				try {
					method.Invoke(page, null);
				} catch (TargetInvocationException e) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}
	}
	#endregion

	#region Pause and options
	private void Pause () {
		gameStateBeforePause = PersistentData.gameState;
		PersistentData.ChangeGameState(GameState.Paused);
		SetState(PersistentMenuState.PauseScreen);
	}

	private void Resume () {
		PersistentData.ChangeGameState(gameStateBeforePause);
		SetState(PersistentMenuState.HudActive);
	}

	// the game stays paused while the loading screen runs, as after the results screen
	private void LeaveLevel (string nextLevel) {
		SetState(PersistentMenuState.Off);
		PersistentData.instance.nextLevel = nextLevel;
		PersistentData.instance.LoadNextLevel();
	}

	private void OpenOptions () {
		stateBeforeOptions = state;
		musicToggle.SetOn(PlayerPrefs.GetFloat("Music Volume", musicVolumeOn) > 0f);
		sfxToggle.SetOn(PlayerPrefs.GetFloat("SFX Volume", 1f) > 0f);
		SetState(PersistentMenuState.OptionsScreen);
	}

	private void SetMusicOn (bool on) {
		PlayerPrefs.SetFloat("Music Volume", on ? musicVolumeOn : 0f);
		if (!on && SoundManager.instance != null && SoundManager.instance.audio != null && SoundManager.instance.audio.isPlaying) {
			SoundManager.instance.audio.Stop();
		} else if (on && SoundManager.instance != null && SoundManager.instance.audio != null) {
			SoundManager.instance.audio.volume = musicVolumeOn;
			if (!SoundManager.instance.audio.isPlaying) {
				SoundManager.PlayAudioSource(SoundManager.instance.audio);
			}
		}
	}

	private void SetSfxOn (bool on) {
		PlayerPrefs.SetFloat("SFX Volume", on ? 1f : 0f);
		AudioListener.volume = on ? 1f : 0f;
	}
	#endregion

	#region Dialogs
	// the forced review too waits for Update to find no dialog open, so the dialog in front is the one that answers
	public static void AskForReview (bool force) {
		if (force) {
			askForReview = forceReview = true;
			return;
		}
		if (!forceReview) {
			if (PlayerPrefs.GetInt("HasRatedApp", 0) == 1) {
				return;
			}
			int requests = PlayerPrefs.GetInt("ReviewRequests", 0) + 1;
			PlayerPrefs.SetInt("ReviewRequests", requests < reviewRequestsBeforePrompt ? requests : 0);
			if (requests < reviewRequestsBeforePrompt) {
				return;
			}
		}
		forceReview = false;
		UIMobilePersistentMenu menu = instance;
		if (menu == null || menu.rootElement == null || UILoader.instance == null || UILoader.instance.GetStandardDialogElement() == null) {
			return;
		}
		UILoader.instance.SetupStandardDialog("RATE SUMMITX SNOWBOARDING",
			GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text) +
			"Enjoying SummitX Snowboarding? Please take a moment to rate it. Thanks for your support!", "RATE", "LATER");
		menu.OpenDialog(UILoader.instance.GetStandardDialogElement(), PendingDialog.Review);
	}

	public void CannotAffordItem (int price) {
		PlayFailSound();
		if (rootElement == null || UILoader.instance == null || UILoader.instance.GetStandardDialogElement() == null) {
			return;
		}
		string body = GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text);
		string cash = GUIStandards.GetUIColorCode(GUIStandardColors.UI_ColdCash);
		int money = SaveDataInterface.curSaveData != null ? SaveDataInterface.curSaveData.money : 0;
		UILoader.instance.SetupStandardDialog("NOT ENOUGH COLD CASH",
			body + "This costs " + cash + "|" + price.ToString("N0") + body + " but you have " + cash + "|" + money.ToString("N0") + body + ".\n\n" +
			"Visit the Bank to get more Cold Cash?", "BANK", "CANCEL");
		OpenDialog(UILoader.instance.GetStandardDialogElement(), PendingDialog.CannotAfford);
	}

	public void NotEnoughMedals (int medalPoints) {
		if (rootElement == null || UILoader.instance == null || UILoader.instance.GetInfoDialogElement() == null) {
			return;
		}
		string body = GUIStandards.GetUIColorCode(GUIStandardColors.UI_DialogBody_Text);
		UILoader.instance.SetupInfoDialog("MOUNTAIN LOCKED",
			body + "You need " + GUIStandards.GetUIColorCode(GUIStandardColors.UI_MedalPoints) + medalPoints + " more Medal Point" + (medalPoints == 1 ? "" : "s") +
			body + " to unlock this mountain.\n\n" +
			GUIStandards.GetUIColorCode(GUIStandardColors.UI_GoldMedal_Text) + "Gold Medal: 3 Medal Points\n" +
			GUIStandards.GetUIColorCode(GUIStandardColors.UI_SilverMedal_Text) + "Silver Medal: 2 Medal Points\n" +
			GUIStandards.GetUIColorCode(GUIStandardColors.UI_BronzeMedal_Text) + "Bronze Medal: 1 Medal Point");
		OpenDialog(UILoader.instance.GetInfoDialogElement(), PendingDialog.None);
	}

	private void OpenDialog (UIElement dialog, PendingDialog kind) {
		pendingDialog = kind;
		rootElement.DoDialog(dialog);
	}

	private void DialogClosed (bool ok) {
		PendingDialog kind = pendingDialog;
		pendingDialog = PendingDialog.None;
		if (!ok) {
			return;
		}
		if (kind == PendingDialog.Review) {
			PlayerPrefs.SetInt("HasRatedApp", 1);
			EtceteraBinding.showWebPage(reviewUrl);
		} else if (kind == PendingDialog.CannotAfford && ShellManager.instance != null) {
			ShellManager.instance.ActivateShellScreen("Bank", string.Empty);
		}
	}
	#endregion

	#region Music player
	public static void SetMusicPlayerData (string artist, string song) {
		musicArtist = artist ?? string.Empty;
		musicSong = song ?? string.Empty;
		UIMobilePersistentMenu menu = instance;
		if (menu != null && menu.rootElement != null) {
			menu.rootElement.ChangeData("Artist", musicArtist);
			menu.rootElement.ChangeData("Song", musicSong);
		}
	}

	public static void ShowMusicPlayer () {
		musicPlayerShown = true;
		UIMobilePersistentMenu menu = instance;
		if (menu != null) {
			menu.ShowState(false);
		}
	}

	public static void HideMusicPlayer () {
		musicPlayerShown = false;
		UIMobilePersistentMenu menu = instance;
		if (menu != null) {
			menu.ShowState(false);
		}
	}
	#endregion

	#region Sounds
	public void PlayBuySound () {
		PlayUISound(UISounds.instance != null ? UISounds.instance.uiBuy : null);
	}

	public void PlayFailSound () {
		PlayUISound(UISounds.instance != null ? UISounds.instance.uiFail : null);
	}

	// UISounds plays at Camera.main, which a scene may lack
	private static void PlayUISound (AudioClip clip) {
		if (clip != null && Camera.main != null) {
			UISounds.instance.PlayUISound(clip);
		}
	}
	#endregion

	private void UpdateColdCash () {
		int money = SaveDataInterface.curSaveData != null ? SaveDataInterface.curSaveData.money : 0;
		if (money != shownMoney) {
			shownMoney = money;
			rootElement.ChangeData("ColdCash", "|" + money.ToString("N0"));
		}
	}

	private bool MenuCallback (UIElement element, UIEvent ev) {
		if (ev == UIEvent.DialogOK || ev == UIEvent.DialogCancel) {
			if (element == rootElement) {
				DialogClosed(ev == UIEvent.DialogOK);
				return true;
			}
			return false;
		}
		if (ev != UIEvent.Click) {
			return false;
		}
		if (element == buyButton) {
			SimulateClick();
		} else if (element == backButton) {
			BackPressed();
		} else if (element == pauseButton) {
			Pause();
		} else if (element == resumeButton) {
			Resume();
		} else if (element == restartButton) {
			LeaveLevel(LoadingScreenPage.currentLevelName);
		} else if (element == quitButton) {
			LeaveLevel(PersistentData.SHELL_LEVEL_NAME);
		} else if (element == optionsButton) {
			OpenOptions();
		} else if (element == optionsDoneButton) {
			SetState(stateBeforeOptions);
		} else if (element == musicToggle) {
			musicToggle.SetOn(!musicToggle.on);
			SetMusicOn(musicToggle.on);
		} else if ((element == prevTrackButton || element == pauseTrackButton || element == nextTrackButton) && musicManager != null) {
			musicManager.SendMessage(element == nextTrackButton ? "SkipTrack" : element == prevTrackButton ? "PlayPrevCue" : "PauseMusic");
		} else if (element == sfxToggle) {
			sfxToggle.SetOn(!sfxToggle.on);
			SetSfxOn(sfxToggle.on);
		} else {
			return false;
		}
		return true;
	}
}
