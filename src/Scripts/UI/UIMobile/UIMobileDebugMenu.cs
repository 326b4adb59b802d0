/*
 * Debug overlay for the mobile build. Init looks up the named children of the root UI element,
 * labels them, registers ButtonClicked on the root and registers SliderCallback on each of three
 * scrollbars. Update refreshes the frame-rate readout, records the skater's three turn speeds once
 * a skater exists, and shows the current input trigger values. A click either nudges those trigger
 * values by triggerDelta, sets debug flags and cameras, opens shell screens, or drives save data
 * and progression unlocks. Dragging a slider rescales the recorded turn speeds. Update does
 * nothing while isInitialized is false or rootElement is null.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMobileDebugMenu : UIBase
{
    /// <summary>
    /// Step size for each trigger button press, and also the margin used in the clamp bounds of
    /// ChangeSlide, ChangeTurn and ChangeCarve.
    /// </summary>
    private const float triggerDelta = 0.01f;

    public static UIMobileDebugMenu instance { get { return Singleton<UIMobileDebugMenu>.instance; } }

    /// <summary>
    /// Init reads this only once, to disable the toggle button and hide the whole menu, so it must
    /// be set before Init runs.
    /// </summary>
    public bool disabled = false;
    private UIElement debugToggleButton, debugMenuParent;
    private UIElement debug_unlockEverythingButton;
    private UIElement debug_saveloadBG, debug_saveDataButton, debug_loadDataButton, debug_deleteSaveDataButton;
    private UIElement debug_progressionBG, debug_unlockAllButton, debug_unlockNextButton;
    private UIElement debug_dumpStatusButton;
    /// <summary>
    /// Two rows by three columns. Cell [i, j] is the child named BurkeButton followed by the digits
    /// i and j, so [1, 2] is BurkeButton12 (Show Credits).
    /// </summary>
    private UIElement[,] burkeButtons = new UIElement[2,3];
    /// <summary>
    /// Init fills this in the order 0 to 2, so a slider's list index selects turn, carve or slide
    /// in SliderCallback.
    /// </summary>
    private List<UIElement> burkeSliders = new List<UIElement>();
    private UIElement debug_turnTriggerIncrease, debug_carveTriggerIncrease, debug_slideTriggerIncrease;
    private UIElement debug_turnTriggerDecrease, debug_carveTriggerDecrease, debug_slideTriggerDecrease;

    public override void Init()
    {
        debugToggleButton = rootElement["ToggleDebugMenuButton"];
        debugToggleButton.SetEnabled(!disabled);

        debugMenuParent = rootElement["DebugMenu"];
        // The toggle label starts as + because the panel starts collapsed, with isExpanded false.
        rootElement.ChangeData("DebugMenuText", "+");

        debug_unlockEverythingButton = debugMenuParent["UnlockTheWorldButton"];
        debug_saveDataButton = debugMenuParent["SaveDataButton"];
        debug_loadDataButton = debugMenuParent["LoadDataButton"];
        debug_deleteSaveDataButton = debugMenuParent["DeleteSaveDataButton"];
        debug_saveloadBG = debugMenuParent["SavingLoadingBG"];
        debug_saveloadBG.isInteractive = true;
        debug_unlockAllButton = debugMenuParent["UnlockAllButton"];
        debug_unlockNextButton = debugMenuParent["UnlockNextButton"];
        debug_dumpStatusButton = debugMenuParent["DumpStatusButton"];
        debug_progressionBG = debugMenuParent["ProgressionBG"];
        debug_progressionBG.isInteractive = true;

        debug_turnTriggerIncrease = debugMenuParent["IncreaseTurnTrigger"];
        debug_carveTriggerIncrease = debugMenuParent["IncreaseCarveTrigger"];
        debug_slideTriggerIncrease = debugMenuParent["IncreaseSlideTrigger"];
        debug_turnTriggerDecrease = debugMenuParent["DecreaseTurnTrigger"];
        debug_carveTriggerDecrease = debugMenuParent["DecreaseCarveTrigger"];
        debug_slideTriggerDecrease = debugMenuParent["DecreaseSlideTrigger"];

        // These readouts start blank and are filled by Update. The device model does not change,
        // so it is written only once, here.
        rootElement.ChangeData("TurnValue", string.Empty);
        rootElement.ChangeData("CarveValue", string.Empty);
        rootElement.ChangeData("SlideValue", string.Empty);
        rootElement.ChangeData("MPH", string.Empty);
        rootElement.ChangeData("FPS", string.Empty);
        rootElement.ChangeData("DeviceID", SystemInfo.deviceModel);
        // GetUpperBound returns the last index, not the length, hence the <= comparison: the bound
        // is 1 for rows and 2 for columns.
        for (int i = 0; i <= burkeButtons.GetUpperBound(0); i++)
        {
            for (int j = 0; j <= burkeButtons.GetUpperBound(1); j++)
            {
                burkeButtons[i, j] = debugMenuParent["BurkeButton" + i + j];
                if (i == 0 && j == 0) {
                    burkeButtons[i, j].ChangeData("BurkeButton00Text", "Hide it All");
                }
                else if (i == 0 && j == 1) {
                    burkeButtons[i, j].ChangeData("BurkeButton01Text", "Roll Influence");
                }
                else if (i == 0 && j == 2) {
                    burkeButtons[i, j].ChangeData("BurkeButton02Text", "Display Anims");
                }
                else if (i == 1 && j == 0) {
                    burkeButtons[i, j].ChangeData("BurkeButton10Text", "Single Finger");
                }
                else if (i == 1 && j == 1) {
                    burkeButtons[i, j].ChangeData("BurkeButton11Text", "Ask for Review");
                }
                else if (i == 1 && j == 2) {
                    burkeButtons[i, j].ChangeData("BurkeButton12Text", "Show Credits");
                }
            }
        }

        // The half-way slider position maps to scale 1 in SliderCallback, so the default leaves
        // the turn speeds at their captured values.
        float defaultValue = .5f;

        for (int i = 0; i < 3; i++)
        {
            UIElement scrollbar = debugMenuParent["BurkeScrollbar" + i];
            scrollbar.isScrollbar = true;
            if (i == 0) {
                scrollbar.ChangeData("BurkeScrollbar" + i + "Text", "Turn Rate: ");
            }
            else if (i == 1) {
                scrollbar.ChangeData("BurkeScrollbar" + i + "Text", "Carve Rate: ");
            }
            else if (i == 2) {
                scrollbar.ChangeData("BurkeScrollbar" + i + "Text", "Slide Rate: ");
            }
            else {
                scrollbar.ChangeData("BurkeScrollbar" + i + "Text", "Test Scrollbar " + i);
            }
            scrollbar.SetScrollValue(defaultValue, false);
            scrollbar.AddCallback(SliderCallback);
            burkeSliders.Add(scrollbar);
        }

        

        // A single handler on the root serves every button. ButtonClicked tells them apart by
        // comparing the event's element with the fields cached above.
        rootElement.AddCallback(ButtonClicked);

        if (disabled) Hide();
        // Cleared so that the next Update captures the skater's baseline turn speeds again.
        skaterValsAssigned = false;
    }



    public void Update()
    {
        if (!isInitialized || rootElement == null) return;

        if (QualityMonitor.instance != null) {
            // The cast truncates, so 59.7 is shown as 59 fps.
            rootElement.ChangeData("FPS", ((int)QualityMonitor.instance.fps).ToString() + " fps");
        }

        // The baselines are captured once, on the first Update that has a skater. Slider scaling
        // always multiplies these baselines, not the current speeds, so repeated drags do not
        // compound.
        if (!skaterValsAssigned && skater != null) {
            startGlideTurnSpeed = skater.riding.glideTurnSpeed;
            startCarveTurnSpeed  = skater.riding.carveTurnSpeed;
            startSlideTurnSpeed = skater.riding.powerTurnSpeed;
            skaterValsAssigned = true;
        }

        // Each value is shown with two decimals, so 0.3 appears as 0.30. This step is skipped
        // while the root element is disabled.
        if (playerInput != null && rootElement.enabled) {
            rootElement.ChangeData("TurnValue", playerInput.turnTrigger.ToString("F2"));
            rootElement.ChangeData("CarveValue", playerInput.carveTrigger.ToString("F2"));
            rootElement.ChangeData("SlideValue", playerInput.slideTrigger.ToString("F2"));
        }
    }


    /// <summary>
    /// Update writes these baselines and SliderCallback reads them.
    /// </summary>
    private float startGlideTurnSpeed, startCarveTurnSpeed, startSlideTurnSpeed;
    private bool SliderCallback(UIElement element, UIEvent ev)
    {
        
        // Only drags on the three registered sliders are handled here. Any other element or event
        // returns false.
        if (ev == UIEvent.Drag && burkeSliders.Contains(element))
        {
            int index = burkeSliders.IndexOf(element);
            float amount = element.scrollvalue;
            Util.DebugLog(element.name + ": scrolled to " + amount * 100 + "%");

            // A slider range of 0 to 1 maps to 0 to 2 times the baseline. At 0.75 the scale is
            // 1.5, so a captured glide speed of 4.0 becomes 6.0 and the label reads Turn Rate:
            // 6.0.
            float scale = amount*2f;
            if (index == 0) {
                skater.riding.glideTurnSpeed = startGlideTurnSpeed * scale;
                element.ChangeData("BurkeScrollbar" + index + "Text", "Turn Rate: " + skater.riding.glideTurnSpeed.ToString("0.0"));
            }
            else if (index == 1) {
                skater.riding.carveTurnSpeed = startCarveTurnSpeed * scale;
                element.ChangeData("BurkeScrollbar" + index + "Text", "Carve Rate: " + skater.riding.carveTurnSpeed.ToString("0.0"));
            }
            else if (index == 2) {
                skater.riding.powerTurnSpeed = startSlideTurnSpeed * scale;
                element.ChangeData("BurkeScrollbar" + index + "Text", "Slide Rate: " + skater.riding.powerTurnSpeed.ToString("0.0"));
            }
            

            return true;
        }

        return false;
    }

    private void ChangeSlide(float val) {
        if (playerInput == null) return;
        // Slide is kept at least triggerDelta above carve and at most 1. With carve at 0.50 and
        // slide at 0.52, one decrease gives 0.51, and a second decrease leaves it at 0.51.
        playerInput.slideTrigger = Mathf.Clamp(playerInput.slideTrigger + val, playerInput.carveTrigger + triggerDelta, 1f);
    }
    private void ChangeTurn(float val) {
        if (playerInput == null) return;
        // Turn is kept between 0 and carve + triggerDelta, so with carve at 0.50 turn cannot go
        // above 0.51.
        playerInput.turnTrigger = Mathf.Clamp(playerInput.turnTrigger + val, 0f, playerInput.carveTrigger + triggerDelta);
    }
    private void ChangeCarve(float val) {
        if (playerInput == null) return;
        // Carve is held between turn + triggerDelta and slide - triggerDelta. With turn at 0.30
        // and slide at 0.80, carve can range from 0.31 to 0.79.
        playerInput.carveTrigger = Mathf.Clamp(playerInput.carveTrigger + val, playerInput.turnTrigger + triggerDelta, playerInput.slideTrigger - triggerDelta);
    }

    /// <summary>
    /// Tracks whether the debug panel is shown. Only debugToggleButton flips it.
    /// </summary>
    private bool isExpanded = false;
    private bool skaterValsAssigned;
    private bool ButtonClicked(UIElement element, UIEvent ev)
    {
        // Non-click events are passed on by returning false. Every click returns true, even a
        // click on an element this method does not recognise.
        if (ev != UIEvent.Click) return false;
        // The trigger nudge buttons are checked first. Each press moves one value by a single
        // triggerDelta through the matching Change method.
        if (element == debug_slideTriggerDecrease) {
            ChangeSlide(-triggerDelta);
        }
        else if (element == debug_slideTriggerIncrease) {
            ChangeSlide(triggerDelta);
        }
        else if (element == debug_carveTriggerDecrease) {
            ChangeCarve(-triggerDelta);
        }
        else if (element == debug_carveTriggerIncrease) {
            ChangeCarve(triggerDelta);
        }
        else if (element == debug_turnTriggerDecrease) {
            ChangeTurn(-triggerDelta);
        }
        else if (element == debug_turnTriggerIncrease) {
            ChangeTurn(triggerDelta);
        }
        else {
            // The grid buttons are matched by scanning all six cells. A match returns at once, so
            // the buttons below are compared only when no cell matched.
            for (int i = 0; i <= burkeButtons.GetUpperBound(0); i++)
            {
                for (int j = 0; j <= burkeButtons.GetUpperBound(1); j++)
                {
                    if (burkeButtons[i, j] == element)
                    {
                        Util.DebugLog("BurkeButton Clicked: " + i + ", " + j);

                        if (i == 0 && j == 0) {
                            // Hide it All turns off the UI camera. If a GameObject named FXCamera
                            // exists and has a camera, it also turns off that camera and its
                            // object. A missing object or a missing camera is only logged.
                            UISpriteMesh.uiCamera.enabled = false;
                            GameObject fxCamObj = GameObject.Find("FXCamera");
                            if (fxCamObj != null && fxCamObj.camera != null) {
                                fxCamObj.camera.enabled = false;
                                fxCamObj.active = false;
                            }
                            else if (fxCamObj == null) {
                                Util.DebugLogError("Couldn't find fxCamObj");
                            }
                            else if (fxCamObj.camera == null) {
                                Util.DebugLogError("no camera on fxcamobj");
                            }
                        }
                        else if (i == 0 && j == 1) {
                            // Roll Influence sets this riding flag to true, and this handler never
                            // sets it back.
                            skater.riding.welnedexHatesSlopeRollInfluence = true;
                        }
                        else if (i == 0 && j == 2) {
                            Util.DebugLog("debug skater enabled");
                            ((DebugSkater)skater.GetComponent(typeof(DebugSkater))).enabled = true;
                        }
                        else if (i == 1 && j == 0) {
                            // Single Finger sets a static field on PlayerInput, shared by the
                            // class rather than held per instance.
                            PlayerInput.singleFingerControls = true;
                        }
                        else if (i == 1 && j == 2) {
                            // Show Credits opens the marketing screen instead when
                            // PersistentData.IS_DEMO is true.
                            if (PersistentData.IS_DEMO) {
                                ShellManager.instance.ActivateShellScreen("MarketingScreen", string.Empty);
                            }
                            else {
                                ShellManager.instance.ActivateShellScreen("CreditsScreen", string.Empty);
                            }
                        }
                        else if (i == 1 && j == 1) {
                            Util.DebugLog("Setting debug menu AskForReview");
                            // Ask for Review only sets a static flag on UIMobilePersistentMenu.
                            UIMobilePersistentMenu.askForReview = true;
                        }
                        return true;
                    }
                }
            }

            if (element == debugToggleButton) {
                if (isExpanded) {
                    // Collapsing disables the panel and restores the + label. Expanding enables it
                    // and shows the - label.
                    debugMenuParent.SetEnabled(false);
                    debugToggleButton.ChangeData("DebugMenuText", "+");
                }
                else {
                    debugMenuParent.SetEnabled(true);
                    debugToggleButton.ChangeData("DebugMenuText", "-");
                }
                isExpanded = !isExpanded;
            }
            else if (element == debug_unlockAllButton) {
                // The map selection is refreshed after each unlock call.
                ProgressionInterface.debug_UnlockAll();
                MountainSelectPage.MapSelect_RefreshMapStatic();
            }
            else if (element == debug_unlockNextButton) {
                ProgressionInterface.debug_UnlockNext();
                MountainSelectPage.MapSelect_RefreshMapStatic();
            }
            else if (element == debug_dumpStatusButton) {
                MemoryFuncs.MemoryCheckCurrentPlaform();
            }
            else if (element == debug_saveDataButton) {
                SaveDataInterface.Save();
            }
            else if (element == debug_loadDataButton) {
                // The data is loaded first, and then the progression instance, when one exists, is
                // re-initialised with true.
                SaveDataInterface.Load();
                if (ProgressionInterface.instance != null) ProgressionInterface.instance.Init(true);
            }
            else if (element == debug_deleteSaveDataButton) {
                // Here progression is re-initialised before the save is deleted. PreShell is then
                // recorded in LoadingScreenPage.currentLevelName and loaded as the next scene.
                if (ProgressionInterface.instance != null) ProgressionInterface.instance.Init(true);
                SaveDataInterface.Delete();
                LoadingScreenPage.currentLevelName = "PreShell";
                Application.LoadLevel("PreShell");
            }
            else if (element == debug_unlockEverythingButton) {
                // Adds 5000 to the current save's money and saves at once, so the grant is written
                // without pressing Save.
                SaveDataInterface.curSaveData.money += 5000;
                SaveDataInterface.Save();
            }
        }
        return true;
    }
}
