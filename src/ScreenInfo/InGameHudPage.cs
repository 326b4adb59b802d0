/*
 * Drives the in-game heads-up display of a skating run. Each frame UpdatePage finds the local
 * player's Skater and positions the carve-handle touch zones for the screen size. It then
 * refreshes speed, trick text, scores, timer, grab buttons, carve handles, time bonus and landing
 * buttons, always in that order. Text readouts are ScreenEffect prefabs paired with their
 * ScreenEffectText; they are created on demand and removed by nulling both references, so the
 * updaters test them for null before use. Init wires the grab and landing buttons to named virtual
 * buttons, and UpdateGrabs and UpdateLanding copy those presses back into the skater's input
 * flags.
 */
using System;
using UnityEngine;

public class InGameHudPage : ShellPage
{
	/// <summary>
	/// Returns the instance held by the shared Singleton container rather than a field of this
	/// class.
	/// </summary>
	public static InGameHudPage instance
	{
		get { return Singleton<InGameHudPage>.instance; }
	}
	/// <summary>
	/// Must run before any update. It caches the child elements that the updaters index into, hides
	/// grabs and landing pads without animation, and binds each on-screen button to a virtual
	/// button name so that pressing it is seen through InputEx.
	/// </summary>
	public override void Init()
	{
		grabsElement = ScreenElement["Grabs"];
		InitSubGrabs();
		carveHandleLeft = ScreenElement["CarveHandleLeft"];
		carveHandleRight = ScreenElement["CarveHandleRight"];
		carveHandleLeftCurrentAlpha = 1.0f;
		carveHandleRightCurrentAlpha = 1.0f;
		arrowLeftUp = carveHandleLeft["ArrowLeftUp"];
		arrowRightUp = carveHandleRight["ArrowRightUp"];
		landingPads = ScreenElement["LandingButtons"];
		// Takes the text after the last slash of the page path. For example, "a/b/Hud" gives
		// "Hud", which is looked up as "root/Hud". With no slash, LastIndexOf returns -1 and the
		// whole path is used. hudRoot is the object the landing joggle moves.
		string data = ElementPath;
		int i = data.LastIndexOf("/");
		string name = data.Substring(i + 1, data.Length - i - 1);
		hudRoot = GameObject.Find("root/" + name);
		grabsElement.SetEnabled(false, true);
		landingPads.SetEnabled(false, true);
		// Slot order runs L3, L2, L1, R3, R2, R1, so "Grab1" belongs to GrabL3 and "Grab6" to
		// GrabR1. UpdateGrabs relies on this same pairing when it maps each held button to its
		// grabTouched index and its pulse element.
		grabButtons[0] = grabsElement["GrabL3"];
		grabButtons[1] = grabsElement["GrabL2"];
		grabButtons[2] = grabsElement["GrabL1"];
		grabButtons[3] = grabsElement["GrabR3"];
		grabButtons[4] = grabsElement["GrabR2"];
		grabButtons[5] = grabsElement["GrabR1"];
		grabButtons[0].dragToActivate = true;
		grabButtons[1].dragToActivate = true;
		grabButtons[2].dragToActivate = true;
		grabButtons[3].dragToActivate = true;
		grabButtons[4].dragToActivate = true;
		grabButtons[5].dragToActivate = true;
		grabButtons[0].AddCallback(UIUtils.ButtonPresser("Grab1", false));
		grabButtons[1].AddCallback(UIUtils.ButtonPresser("Grab2", false));
		grabButtons[2].AddCallback(UIUtils.ButtonPresser("Grab3", false));
		grabButtons[3].AddCallback(UIUtils.ButtonPresser("Grab4", false));
		grabButtons[4].AddCallback(UIUtils.ButtonPresser("Grab5", false));
		grabButtons[5].AddCallback(UIUtils.ButtonPresser("Grab6", false));
		landButtons[0] = landingPads["LandingButtonL"];
		landButtons[1] = landingPads["LandingButtonR"];
		landButtons[0].AddCallback(UIUtils.ButtonPresser("Land1", false));
		landButtons[1].AddCallback(UIUtils.ButtonPresser("Land2", false));
		landButtons[0].dragToActivate = true;
		landButtons[1].dragToActivate = true;
		
		// Destroys any text effects left from an earlier use of the page; UpdateToggleableElements
		// recreates the ones needed while the HUD is shown.
		ClearText();
		ScreenElement.AddCallback(new UICallback(HudCallback));
	}
	
	/// <summary>
	/// Each Setup method below rebuilds one readout from its named prefab through SetupHudEffect,
	/// replacing any existing instance of it.
	/// </summary>
	void SetupTimer()
	{
		SetupHudEffect(ref timerEffect, ref timerEffectText, "UI_Hud_Timer_ScreenEffect");
	}
	
	void SetupTimeBonus()
	{
		SetupHudEffect(ref timeBonusEffect, ref timeBonusEffectText, "UI_Hud_TimeBonus_ScreenEffect");
	}
	
	void SetupTotalScore()
	{
		SetupHudEffect(ref totalScoreEffect, ref totalScoreEffectText, "UI_Hud_TotalScore_ScreenEffect");
	}
	
	void SetupHangTime()
	{
		SetupHudEffect(ref hangTimeEffect, ref hangTimeEffectText, "UI_Hud_HangTime_ScreenEffect");
	}
	void SetupTrickString()
	{
		SetupHudEffect(ref trickStringEffect, ref trickStringEffectText, "UI_Hud_TrickString_ScreenEffect");
	}
	
	void SetupScore()
	{
		SetupHudEffect(ref scoreEffect, ref scoreEffectText, "UI_Hud_Score_ScreenEffect");
	}
	
	void SetupMPH()
	{
		SetupHudEffect(ref mphEffect, ref mphEffectText, "UI_Hud_MPH_ScreenEffect");
	}
	
	/// <summary>
	/// Destroys the old effect first, so a repeated setup replaces the readout instead of adding a
	/// second one. If the prefab cannot be created, an error is logged, effect stays null and
	/// textEffect is left as it was. Callers that test effect for null will then try again on a
	/// later frame.
	/// </summary>
	void SetupHudEffect(ref ScreenEffect effect, ref ScreenEffectText textEffect, string prefab)
	{
		ScreenEffect.DestroyEffect(effect);
		effect = ScreenEffect.CreateEffect(prefab);
		if (effect == null)
		{
			Util.DebugLogError(("MISSING " + prefab));
		}
		else
		{
			textEffect = effect.GetText();	
		}
		
	}
	
	/// <summary>
	/// Before the page becomes active, this switches the persistent menu to its HUD state, drops
	/// rendering quality to the fastest level, and resets the time-bonus countdown and the
	/// displayed angles. Grabs and landing pads start hidden without animation while the carve
	/// handles are shown.
	/// </summary>
	public override void OnScreenEnable()
	{
		UIMobilePersistentMenu.SetState(PersistentMenuState.HudActive);
		
		QualitySettings.currentLevel = QualityLevel.Fastest;

		timeBonusOnTimer = 0f;

		displayedSpinAngle = 0f;
		displayedFlipAngle = 0f;
		displayedRollAngle = 0f;
		grabsElement.SetEnabled(false, true);
		carveHandleLeft.SetEnabled(true);
		carveHandleRight.SetEnabled(true);
		// The setup calls inside only run for readouts that are still null, so the second call
		// after base.OnScreenEnable creates only what the first one left missing.
		UpdateToggleableElements();
		landingPads.SetEnabled(false, true);
		base.OnScreenEnable();
		UpdateToggleableElements();
		Analytics.Screen("InGame");
	}
	
	/// <summary>
	/// Restores showHud so that a page hidden with HideHud comes back visible the next time it is
	/// enabled. It also drops the hang-time flag, so CloseHangTime does nothing until a new hang
	/// time is shown.
	/// </summary>
	public override void OnScreenDisable()
	{
		base.OnScreenDisable();
		showHud = true;
		isShowingHangTime = false;
	}
	
	void ClearText()
	{
		DestroyEffect(ref totalScoreEffect, ref totalScoreEffectText);
		DestroyEffect(ref trickStringEffect, ref trickStringEffectText);
		DestroyEffect(ref timerEffect, ref timerEffectText);
		DestroyEffect(ref hangTimeEffect, ref hangTimeEffectText);
		DestroyEffect(ref timeBonusEffect, ref timeBonusEffectText);
		DestroyEffect(ref scoreEffect, ref scoreEffectText);
		DestroyEffect(ref mphEffect, ref mphEffectText);
		
	}
	/// <summary>
	/// Nulling both references is what marks a readout as removed. UpdateToggleableElements and the
	/// update methods test these fields, so a destroyed readout is either recreated or skipped
	/// instead of being used.
	/// </summary>
	void DestroyEffect(ref ScreenEffect e, ref ScreenEffectText t)
	{
		ScreenEffect.DestroyEffect(e);
		e = null;
		t = null;
	}

	/// <summary>
	/// Records the forced state and returns early when neither flag changed. While grabs are
	/// forced, UpdateGrabs stops showing or hiding the grabs element itself, and pulses on held
	/// buttons stay up while iTweak is held. The L2 and R2 pulses always follow the forced state;
	/// the outer four follow it only when the skater has more than two trick slots. Calling with
	/// forceGrabs false only clears the flag and leaves the element state to UpdateGrabs.
	/// </summary>
	public void ForceGrabsElement(bool forceGrabs, bool forceToState)
	{
		if ((grabsForced == forceGrabs) && (grabsForcedOn == forceToState))
		{
			return;
		}
		
		grabsForced = forceGrabs;
		grabsForcedOn = forceToState;
		if (forceGrabs && (grabsElement != null))
		{
			// if element state does not match our demands, try to fix via animations
			if (grabsElement.GetEnabledWithAnimations() != grabsForcedOn)
			{
				grabsElement.SetEnabled(grabsForcedOn);
			}

			GrabL2Pulse.SetEnabled(grabsForcedOn);
			GrabR2Pulse.SetEnabled(grabsForcedOn);

			if ((skater != null) && (skater.stats.NumberOfTrickSlots() > 2))
			{
				GrabL1Pulse.SetEnabled(grabsForcedOn);
				GrabL3Pulse.SetEnabled(grabsForcedOn);
				GrabR1Pulse.SetEnabled(grabsForcedOn);
				GrabR3Pulse.SetEnabled(grabsForcedOn);
			}
		}
	}
	
	/// <summary>
	/// Clears the score pause so the total score resumes updating right away. The readouts
	/// themselves are recreated by UpdateToggleableElements on the next UpdatePage.
	/// </summary>
	public void ShowHud()
	{
		showHud = true;
		scoreUpdatingPaused = false;

	}

	/// <summary>
	/// Only flips the flag and zeroes the visible total. On the next UpdatePage,
	/// UpdateToggleableElements destroys all readouts and BonusTime stops running.
	/// </summary>
	public void HideHud()
	{
		showHud = false;
		
		// force total score to 0
		if (totalScoreEffectText != null)
		{
			totalScoreEffectText.SetText("0");
		}
	}
	
	/// <summary>
	/// Runs each enabled frame. Only total score, timer, speed and trick string are kept alive
	/// here. The per-trick score, hang time and time bonus are created on demand by the code that
	/// first shows them.
	/// </summary>
	void UpdateToggleableElements()
	{
		if (!showHud)
		{
			ClearText();
		}
		else
		{
			// setup if element should be there and is not
			if (totalScoreEffect == null || totalScoreEffectText == null)
			{
				SetupTotalScore();
			}
			if (timerEffect == null || timerEffectText == null)
			{
				SetupTimer();
			}
			if (mphEffect == null || mphEffectText == null)
			{
				SetupMPH();
			}
			if (trickStringEffect == null || trickStringEffectText == null)
			{
				SetupTrickString();
			}
		}
	}

	/// <summary>
	/// Does nothing until a local player with a Skater component exists. Both are looked up lazily
	/// and cached, so a page enabled before the stage is ready just waits.
	/// </summary>
	public override void UpdatePage()
	{
		if (player == null && MainStage.instance != null)
		{
			player = MainStage.instance.GetLocalPlayer();
		}
		if (skater == null && player != null)
		{
			skater = player.GetComponent<Skater>();
		}
		if (skater == null)
		{
			return;
		}
		
		// Recomputed from the design values every frame before the branches below scale it, so the
		// scaling never compounds. With maxDownY 195, maxUpY -25 and padHandleScale 1, the base
		// value is 220/2 = 110.
		skater.input.carveHandleMaxY = (int)((maxDownY - maxUpY)*padHandleScale)/2;

		// Hard-code handle position to clear gesture area.
		// Note that we can only do this run-time because the UI draws over the gestures.
		if ((Application.platform == RuntimePlatform.IPhonePlayer || debugExamineIPhoneUIInEditor)
		    && SystemIdentifier.IsRetinaResolution())
		{
			// iPhone with retina display uses one-and-a-half times bigger device resolution than where the UI was laid out to suit.
			// So we must factor the offsets.
			skater.input.carveHandleY = Screen.height - ((carveHandleLeft.y + (int)(carveHandleLeft.boundsrect.height/2)) *Screen.height/640) //aligned to center/top
				- (phoneHandleOffset*Screen.height/640);
			// Both values use integer math with the multiply before the divide. Example on a
			// 960-pixel-high screen: a handle at y 500 with height 100 gives 960 - 550*960/640 -
			// 80*960/640 = 960 - 825 - 120 = 15 for the handle Y. The maximum travel becomes
			// 110*960/640 = 165.
			skater.input.carveHandleMaxY = skater.input.carveHandleMaxY*Screen.height/640; //scale down by screen scale factor
		}
		else if (Screen.height < 500)
		{
			// Screens under 500 pixels high use the same centre-based formula with
			// phoneSmallHandleOffset instead. That field has no initializer here and so is 0
			// unless it is assigned elsewhere.
			skater.input.carveHandleY = Screen.height - ((carveHandleLeft.y + (int)(carveHandleLeft.boundsrect.height/2)) *Screen.height/640) //aligned to center/top
				- (phoneSmallHandleOffset*Screen.height/640);
			skater.input.carveHandleMaxY = skater.input.carveHandleMaxY*Screen.height/640; //scale down by screen scale factor
		}
		else
		{	//assume tablet-sized screen
			// Larger screens measure from the handle's bottom edge against a 768-pixel layout. For
			// example, on a 1536-pixel screen the travel becomes 1536*110/768 = 220.
			skater.input.carveHandleY = Screen.height - ((carveHandleLeft.y + (int)(carveHandleLeft.boundsrect.height)) *Screen.height/768) //aligned to bottom
				- (padHandleOffset*Screen.height/768);
			skater.input.carveHandleMaxY = (int)(Screen.height * skater.input.carveHandleMaxY / 768.0f); //scale down by screen scale factor
		}

		// The order matters. UpdateTrickTracker reads justLanded before UpdateLanding resets and
		// recomputes it, so a landing detected in one frame is acted on by the trick tracker in
		// the next.
		if (ScreenElement.enabled)
		{
			UpdateToggleableElements();
			UpdateMPH();		
			UpdateTrickTracker();
			UpdateScore();
			UpdateGrabs();
			UpdateCarveHandles();	
			BonusTime();
			UpdateLanding();
		}
	}

	/// <summary>
	/// Speed is multiplied by the factor and truncated to an integer for display, and the text is
	/// scaled by that value divided by 90. At 45 the scale is 0.5*0.93 = 0.465. At 90 or more it
	/// pulses: at 120, rawPct is 1.333 and the scale swings between 1.24 and 2.17 on a sine of ten
	/// times Time.time.
	/// </summary>
	void UpdateMPH()
	{
		if (mphEffect != null && mphEffectText != null)
		{
			int val = (int)(skater.speed*2.2369363f);
			mphEffectText.SetText(val.ToString() + " mph");
			float pct = (val / 90.0f);
			bool overPct = pct >= 1.0f;
			float rawPct = pct;
			pct *= 0.93f;
			if (overPct)
			{
				float overPctAmmount = 0.7f;
				pct += rawPct * overPctAmmount * ((Mathf.Sin(Time.time*10.0f) + 1) / 2.0f);
			}
			// Skips the scale call when the value is unchanged, which happens on frames with
			// steady speed below 90. Above 90 the wave keeps changing the value.
			if (lastPct != pct)
			{
				mphEffectText.SetPctScale("Text Parent", pct);
			}

			lastPct = pct;
		}
	}

	/// <summary>
	/// Caches the eighteen grab sub-elements by name (six buttons, six tweak markers and six
	/// pulses) so UpdateGrabs does not repeat the string lookups each frame. Must run after
	/// grabsElement is assigned, as Init does.
	/// </summary>
	void InitSubGrabs()
	{
		GrabL1Tweak = grabsElement["GrabL1Tweak"];
		GrabL2Tweak = grabsElement["GrabL2Tweak"];
		GrabL3Tweak = grabsElement["GrabL3Tweak"];
		GrabR1Tweak = grabsElement["GrabR1Tweak"];
		GrabR2Tweak = grabsElement["GrabR2Tweak"];
		GrabR3Tweak = grabsElement["GrabR3Tweak"];
		GrabL1 = grabsElement["GrabL1"];
		GrabL2 = grabsElement["GrabL2"];
		GrabL3 = grabsElement["GrabL3"];
		GrabR1 = grabsElement["GrabR1"];
		GrabR2 = grabsElement["GrabR2"];
		GrabR3 = grabsElement["GrabR3"];
		GrabL1Pulse = grabsElement["GrabL1Pulse"];
		GrabL2Pulse = grabsElement["GrabL2Pulse"];
		GrabL3Pulse = grabsElement["GrabL3Pulse"];
		GrabR1Pulse = grabsElement["GrabR1Pulse"];
		GrabR2Pulse = grabsElement["GrabR2Pulse"];
		GrabR3Pulse = grabsElement["GrabR3Pulse"];
	}
	
	/// <summary>
	/// Decides grab visibility while grabs are not forced. A teleport hides them, a pending show
	/// after a hide animation re-enables them, and the normal case rebuilds every button from the
	/// trick inventory. A TrickInInventory result of NumTricks is treated as an empty slot
	/// throughout. The final block copies held grab buttons into skater.input.grabTouched and shows
	/// or hides the matching pulse.
	/// </summary>
	void UpdateGrabs()
	{
		bool skaterCanGrab = false;
		if (skater != null)
		{
			skaterCanGrab = skater.CanGrab();
		}

		// only set grabs element if it doesn't couple it to animations
		if (!grabsForced && grabsElement != null)
		{
			// if we just teleported, make sure to hide grabs, since an attempt to
			// show them might have played animation and now they differ from
			// enabled state
			if (skater.bTeleportedLastFrame)
			{
				grabsElement.SetEnabled(false);
			}
			// Handle all animated cases, special case when we have pending show
			// of grabs - we need to show ASAP, even if hide animation played.
			else if (grabsElement.GetDisabledWithAnimations() && skaterCanGrab)
			{
				grabsElement.SetEnabled(true);
			}
			// Normal case - update grabs' states in non-animated manner
			else if (skaterCanGrab)
			{
				// Everything is first reset without animation and then switched back on slot by
				// slot, so the visible state is rebuilt from scratch each frame rather than
				// patched. Example: while the R1 trick is active and Double_L2_R1 is owned, GrabL2
				// is enabled and lit to show the combo that one more grab would make. R1's own
				// tweak marker appears unless iTweak is held.
				GrabL1Tweak.SetEnabled(false, true);
				GrabL2Tweak.SetEnabled(false, true);
				GrabL3Tweak.SetEnabled(false, true);
				GrabR1Tweak.SetEnabled(false, true);
				GrabR2Tweak.SetEnabled(false, true);
				GrabR3Tweak.SetEnabled(false, true);
										
				GrabR1.SetOn(false);
				GrabR2.SetOn(false);
				GrabR3.SetOn(false);
				GrabL1.SetOn(false);
				GrabL2.SetOn(false);
				GrabL3.SetOn(false);

				// initialize grab button objectStates
				if(skater.jumping.TrickInInventory(TrickSlot.R1)!=Skater.TrickType.NumTricks){GrabR1.SetEnabled(true, true);}
				else{GrabR1.SetEnabled(false, true);}
				if(skater.jumping.TrickInInventory(TrickSlot.R2)!=Skater.TrickType.NumTricks){GrabR2.SetEnabled(true, true);}
				else{GrabR2.SetEnabled(false, true);}
				if(skater.jumping.TrickInInventory(TrickSlot.R3)!=Skater.TrickType.NumTricks){GrabR3.SetEnabled(true, true);}
				else{GrabR3.SetEnabled(false, true);}
				if(skater.jumping.TrickInInventory(TrickSlot.L1)!=Skater.TrickType.NumTricks){GrabL1.SetEnabled(true, true);}
				else{GrabL1.SetEnabled(false, true);}
				if(skater.jumping.TrickInInventory(TrickSlot.L2)!=Skater.TrickType.NumTricks){GrabL2.SetEnabled(true, true);}
				else{GrabL2.SetEnabled(false, true);}
				if(skater.jumping.TrickInInventory(TrickSlot.L3)!=Skater.TrickType.NumTricks){GrabL3.SetEnabled(true, true);}
				else{GrabL3.SetEnabled(false, true);}

				// if R1
				if ((skater.jumping.TrickInInventory(TrickSlot.R1) == skater.trickType)
				    && skater.trickType != Skater.TrickType.NumTricks)
				{
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L1_R1) != Skater.TrickType.NumTricks)
					{
						GrabL1.SetEnabled(true, true);
						GrabL1.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L2_R1) != Skater.TrickType.NumTricks)
					{
						GrabL2.SetEnabled(true, true);
						GrabL2.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L3_R1) != Skater.TrickType.NumTricks)
					{
						GrabL3.SetEnabled(true, true);
						GrabL3.SetOn(true);
					}
					if (!skater.iTweakHeld && skater.jumping.TrickInInventory(TrickSlot.R1_Tweaked) != Skater.TrickType.NumTricks)
					{
						GrabR1Tweak.SetEnabled(true, true);
					}
				}

				// if R2
				if ((skater.jumping.TrickInInventory(TrickSlot.R2) == skater.trickType)
				    && skater.trickType!=Skater.TrickType.NumTricks)
				{
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L1_R2) != Skater.TrickType.NumTricks)
					{
						GrabL1.SetEnabled(true, true);
						GrabL1.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L2_R2) != Skater.TrickType.NumTricks)
					{
						GrabL2.SetEnabled(true, true);
						GrabL2.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L3_R2) != Skater.TrickType.NumTricks)
					{
						GrabL3.SetEnabled(true, true);
						GrabL3.SetOn(true);
					}
					if (!skater.iTweakHeld && skater.jumping.TrickInInventory(TrickSlot.R2_Tweaked) != Skater.TrickType.NumTricks)
					{
						GrabR2Tweak.SetEnabled(true, true);
					}
				}

				// if R3
				if ((skater.jumping.TrickInInventory(TrickSlot.R3) == skater.trickType)
				    && skater.trickType!=Skater.TrickType.NumTricks)
				{
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L1_R3) != Skater.TrickType.NumTricks)
					{
						GrabL1.SetEnabled(true, true);
						GrabL1.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L2_R3) != Skater.TrickType.NumTricks)
					{
						GrabL2.SetEnabled(true, true);
						GrabL2.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L3_R3) != Skater.TrickType.NumTricks)
					{
						GrabL3.SetEnabled(true, true);
						GrabL3.SetOn(true);
					}
					if (!skater.iTweakHeld && skater.jumping.TrickInInventory(TrickSlot.R3_Tweaked) != Skater.TrickType.NumTricks)
					{
						GrabR3Tweak.SetEnabled(true, true);
					}
				}

				// if L1
				if ((skater.jumping.TrickInInventory(TrickSlot.L1) == skater.trickType)
				    && skater.trickType!=Skater.TrickType.NumTricks)
				{
					// The left-slot blocks mirror the right ones. With the L1 trick active, each R
					// button whose Double_L1_Rn combo is owned is enabled and lit.
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L1_R1) != Skater.TrickType.NumTricks)
					{
						GrabR1.SetEnabled(true, true);
						GrabR1.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L1_R2) != Skater.TrickType.NumTricks)
					{
						GrabR2.SetEnabled(true, true);
						GrabR2.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L1_R3) != Skater.TrickType.NumTricks)
					{
						GrabR3.SetEnabled(true, true);
						GrabR3.SetOn(true);
					}
					if (!skater.iTweakHeld && skater.jumping.TrickInInventory(TrickSlot.L1_Tweaked) != Skater.TrickType.NumTricks)
					{
						GrabL1Tweak.SetEnabled(true, true);
					}
				}

				// if L2
				if ((skater.jumping.TrickInInventory(TrickSlot.L2) == skater.trickType)
				    && skater.trickType != Skater.TrickType.NumTricks)
				{
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L2_R1) != Skater.TrickType.NumTricks)
					{
						GrabR1.SetEnabled(true, true);
						GrabR1.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L2_R2) != Skater.TrickType.NumTricks)
					{
						GrabR2.SetEnabled(true, true);
						GrabR2.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L2_R3) != Skater.TrickType.NumTricks)
					{
						GrabR3.SetEnabled(true, true);
						GrabR3.SetOn(true);
					}
					if (!skater.iTweakHeld && skater.jumping.TrickInInventory(TrickSlot.L2_Tweaked) !=
						Skater.TrickType.NumTricks)
					{
						GrabL2Tweak.SetEnabled(true, true);
					}
				}

				// if L3
				if ((skater.jumping.TrickInInventory(TrickSlot.L3) == skater.trickType)
				    && skater.trickType != Skater.TrickType.NumTricks)
				{
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L3_R1) != Skater.TrickType.NumTricks)
					{
						GrabR1.SetEnabled(true, true);
						GrabR1.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L3_R2) != Skater.TrickType.NumTricks)
					{
						GrabR2.SetEnabled(true, true);
						GrabR2.SetOn(true);
					}
					if (skater.jumping.TrickInInventory(TrickSlot.Double_L3_R3) != Skater.TrickType.NumTricks)
					{
						GrabR3.SetEnabled(true, true);
						GrabR3.SetOn(true);
					}
					if (!skater.iTweakHeld && skater.jumping.TrickInInventory(TrickSlot.L3_Tweaked) != Skater.TrickType.NumTricks)
					{
						GrabL3Tweak.SetEnabled(true, true);
					}
				}

				// initialize tweak objectStates
				if (skater.iTweakHeld)
				{
					// Holding iTweak hides all six tweak markers, overriding any that the slot
					// blocks above enabled.
					GrabL1Tweak.SetEnabled(false, true);
					GrabL2Tweak.SetEnabled(false, true);
					GrabL3Tweak.SetEnabled(false, true);
					GrabR1Tweak.SetEnabled(false, true);
					GrabR2Tweak.SetEnabled(false, true);
					GrabR3Tweak.SetEnabled(false, true);
				}
				else
				{
					// Without iTweak, an active double trick shows the tweak markers of both of
					// its grabs. For example, Double_L2_R3 shows GrabL2Tweak and GrabR3Tweak.
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L1_R1) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL1Tweak.SetEnabled(true, true);
						GrabR1Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L1_R2) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL1Tweak.SetEnabled(true, true);
						GrabR2Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L1_R3) == skater.trickType)
					    && skater.trickType!=Skater.TrickType.NumTricks)
					{
						GrabL1Tweak.SetEnabled(true, true);
						GrabR3Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L2_R1) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL2Tweak.SetEnabled(true, true);
						GrabR1Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L2_R2) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL2Tweak.SetEnabled(true, true);
						GrabR2Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L2_R3) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL2Tweak.SetEnabled(true, true);
						GrabR3Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L3_R1) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL3Tweak.SetEnabled(true, true);
						GrabR1Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L3_R2) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL3Tweak.SetEnabled(true, true);
						GrabR2Tweak.SetEnabled(true, true);
					}
					if ((skater.jumping.TrickInInventory(TrickSlot.Double_L3_R3) == skater.trickType)
					    && skater.trickType != Skater.TrickType.NumTricks)
					{
						GrabL3Tweak.SetEnabled(true, true);
						GrabR3Tweak.SetEnabled(true, true);
					}
				}
			}
			// Disable grabs, normal case again - animations are bypassed here, because
			// we have to update immediately anyway
			else if (grabsElement.GetEnabledWithAnimations() && !skaterCanGrab)
			{
				grabsElement.SetEnabled(false, true);
				// clear button flags, such that for a frame skater won't check against
				// stale ones
				for (int i = 0; i < 5; i++)
				{
					InputEx.ClearButton("Grab1");
					InputEx.ClearButton("Grab2");
					InputEx.ClearButton("Grab3");
					InputEx.ClearButton("Grab4");
					InputEx.ClearButton("Grab5");
					InputEx.ClearButton("Grab6");
				}
			}
		}

		// If grabs are on screen, notify skater
		if (grabsElement.GetEnabledWithAnimations())
		{
			// The six buttons follow the same pattern, and the button names map to grabTouched
			// indices in the Init order: Grab1 to Grab6 are L3, L2, L1, R3, R2, R1. A held button
			// shows its pulse only when grabs are not forced and iTweak is held. On release the
			// pulse is hidden unless grabs are forced and iTweak is held.
			if (InputEx.GetButton("Grab1"))
			{
				skater.input.grabTouched[0] = true;

				// CC-18558 Use animation, if it's currently off
				if (GrabL3Pulse.GetDisabledWithAnimations() && !grabsForced && skater.iTweakHeld)
				{
					GrabL3Pulse.SetEnabled(true, true);
				}
			}
			else
			{
				// CC-18558 Hide with animation
				if (GrabL3Pulse.GetEnabledWithAnimations())
				{
					// CC-18201 In score challenge don't hide iTweak pulse
					if (!(grabsForced && skater.iTweakHeld))
						GrabL3Pulse.SetEnabled(false, true);
				}
			}
			if (InputEx.GetButton("Grab2"))
			{
				skater.input.grabTouched[1] = true;

				// CC-18558 Use animation, if it's currently off
				if (GrabL2Pulse.GetDisabledWithAnimations() && !grabsForced && skater.iTweakHeld)
				{
					GrabL2Pulse.SetEnabled(true);
				}
			}
			else
			{
				// CC-18558 Hide with animation
				if (GrabL2Pulse.GetEnabledWithAnimations())
				{
					// CC-18201 In score challenge don't hide iTweak pulse
					if (!(grabsForced && skater.iTweakHeld))
					{
						GrabL2Pulse.SetEnabled(false, true);
					}
				}
			}
			if (InputEx.GetButton("Grab3"))
			{
				skater.input.grabTouched[2] = true;

				// CC-18558 Use animation, if it's currently off
				if (GrabL1Pulse.GetDisabledWithAnimations() && !grabsForced && skater.iTweakHeld)
				{
					Util.DebugLog("iTweakHeld ");
					GrabL1Pulse.SetEnabled(true);
				}
			}
			else
			{
				// CC-18558 Hide with animation
				if (GrabL1Pulse.GetEnabledWithAnimations())
				{
					// CC-18201 In score challenge don't hide iTweak pulse
					if (!(grabsForced && skater.iTweakHeld))
					{
						GrabL1Pulse.SetEnabled(false, true);
					}
				}
			}
			if (InputEx.GetButton("Grab4"))
			{
				skater.input.grabTouched[3] = true;

				// CC-18558 Use animation, if it's currently off
				if (GrabR3Pulse.GetDisabledWithAnimations() && !grabsForced && skater.iTweakHeld)
				{
					GrabR3Pulse.SetEnabled(true);
				}
			}
			else
			{
				// CC-18558 Hide with animation
				if (GrabR3Pulse.GetEnabledWithAnimations())
				{
					// CC-18201 In score challenge don't hide iTweak pulse
					if (!(grabsForced && skater.iTweakHeld))
					{
						GrabR3Pulse.SetEnabled(false, true);
					}
				}
			}
			if (InputEx.GetButton("Grab5"))
			{
				skater.input.grabTouched[4] = true;

				// CC-18558 Use animation, if it's currently off
				if (GrabR2Pulse.GetDisabledWithAnimations() && !grabsForced && skater.iTweakHeld)
				{
					GrabR2Pulse.SetEnabled(true);
				}
			}
			else
			{
				// CC-18558 Hide with animation
				if (GrabR2Pulse.GetEnabledWithAnimations())
				{
					// CC-18201 In score challenge don't hide iTweak pulse
					if (!(grabsForced && skater.iTweakHeld))
					{
						GrabR2Pulse.SetEnabled(false, true);
					}
				}
			}
			if (InputEx.GetButton("Grab6"))
			{
				skater.input.grabTouched[5] = true;

				// CC-18558 Use animation, if it's currently off
				if (GrabR1Pulse.GetDisabledWithAnimations() && !grabsForced && skater.iTweakHeld)
				{
					GrabR1Pulse.SetEnabled(true);
				}
			}
			else
			{
				// CC-18558 Hide with animation
				if (GrabR1Pulse.GetEnabledWithAnimations())
				{
					// CC-18201 In score challenge don't hide iTweak pulse
					if (!(grabsForced && skater.iTweakHeld))
					{
						GrabR1Pulse.SetEnabled(false, true);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Runs only while the HUD is shown. While the tracker reports positive bonus time, each frame
	/// creates the readout if needed, rewrites it, replays its on animation and resets the hold
	/// timer to timeToKeepTimeBonusOn. Once the bonus drops to zero, that timer counts down by
	/// visual delta time and clears timerBonusActive at zero. For example, 75 seconds of bonus
	/// shows "+1:15" and 5 seconds shows "+0:05".
	/// </summary>
	void BonusTime()
	{
		if (showHud == false)
		{
			return;
		}
		
		if (skater.tracker.totalBonusTime > 0)
		{
			timerBonusActive = true;
			timeBonusOnTimer = timeToKeepTimeBonusOn;

			TimeSpan t = TimeSpan.FromSeconds(skater.tracker.totalBonusTime);
			string tbString = "+" + t.Minutes + ":" + t.Seconds.ToString("D2");

			if (timeBonusEffect == null)
			{
				SetupTimeBonus();
			}

			timeBonusEffectText.SetText(tbString);
			timeBonusEffectText.PlayOnAnim();
		}
		else if (timerBonusActive && timeBonusOnTimer > 0)
		{
			timeBonusOnTimer -= PersistentData.instance.GetDeltaVisualTime();
			
			if (timeBonusOnTimer <= 0)
			{
				timerBonusActive = false;
			}
		}
	}

	/// <summary>
	/// Converts to float so the integer overload uses float division; integer division would
	/// truncate every result to 0 or 1.
	/// </summary>
	static float GetPercent(int curValue, int minValue, int maxValue)
	{
		return GetPercent((float) curValue, (float) minValue, (float) maxValue);
	}

	/// <summary>
	/// Clamps into range, then normalises. For example, (5, 0, 10) gives 0.5, while 15 clamps to 10
	/// and gives 1. When minValue equals maxValue the division is 0/0 and returns NaN.
	/// </summary>
	static float GetPercent(float curValue, float minValue, float maxValue)
	{
		curValue = Mathf.Clamp(curValue, minValue, maxValue);
		
		return (curValue - minValue) / (maxValue - minValue);
	}
	
	/// <summary>
	/// Returns early when totalScoreEffectText is missing, which also skips the timer and
	/// countdown. The per-trick score reads "+" plus the trick score. The total only advances while
	/// scoreUpdatingPaused is false, so after a good landing it waits until the trick score's
	/// off-good animation completes, then plays a bling and catches up.
	/// </summary>
	void UpdateScore()
	{
		if (totalScoreEffectText == null)
		{
			return;
		}
		int curScore = skater.tracker.GetTotalTrickScore();
		
		if (scoreEffectText != null && lastScore != curScore)
		{
			scoreEffectText.SetText("+" + skater.tracker.GetTotalTrickScore().ToString("N0"));			
		}
		
		int curTotalScore = skater.tracker.GetTotalScore();
		int addScore = curTotalScore - lastTotalScore;
		if (scoreUpdatingPaused && scoreEffectText != null && scoreEffectText.IsOffGoodAnimComplete())
		{
			scoreUpdatingPaused = false;
			totalScoreEffectText.PlayBlingAnim();
		}
		if (!scoreUpdatingPaused && totalScoreEffectText.enabled)
		{
			// Only increases rewrite the text. A lower total is still recorded in lastTotalScore,
			// but the displayed number stays as it was.
			if (addScore > 0)
			{
				totalScoreEffectText.SetText(curTotalScore.ToString("N0"));
			}
			lastTotalScore = curTotalScore;
			lastScore = curScore;
		}
		
		// Falls back to 60 seconds when there is no current run item.
		int curTimer = 60;
		
		if (PersistentData.instance != null && PersistentData.instance.currentRunItem != null)
		{
			curTimer = PersistentData.instance.currentRunItem.GetRunTimer();
		}
		
		// lastTimer starts at 0, so the first frame with a positive timer also counts as an
		// increase and blings. For example, 125 seconds shows "2:05". Any later rise in the timer
		// also plays TextBling.
		if (curTimer != lastTimer)
		{
			
			TimeSpan t = TimeSpan.FromSeconds(curTimer);
			
			
			string tString = t.Minutes + ":" + t.Seconds.ToString("D2");
			if (timerEffectText != null)
			{
				if (curTimer > lastTimer)
				{
					timerEffectText.PlayBlingAnim("TextBling");
				}
				timerEffectText.SetText(tString);
			}
		}
		lastTimer = curTimer;
		// Called every frame, not only on change, so CountdownSound relies on its own flag to play
		// each tick once.
		CountdownSound(curTimer);

	}
	
	/// <summary>
	/// Unpauses and writes the final total directly, without waiting for the off-good animation,
	/// then removes the per-trick score readout.
	/// </summary>
	public void EndRunForceScoreUpdate()
	{
		if (scoreUpdatingPaused)
		{
			scoreUpdatingPaused = false;
		}
		if (totalScoreEffectText != null && skater != null && skater.tracker != null)
		{
			totalScoreEffectText.SetText(skater.tracker.GetTotalScore().ToString("N0"));
		}
		DestroyEffect(ref scoreEffect, ref scoreEffectText);
	}
	
	/// <summary>
	/// Does nothing unless the tracker is showing. A good close pauses total-score updates until
	/// the per-trick score finishes its off-good animation (see UpdateScore); a bad close does not.
	/// Either way, the 1.5-second trickTrackerDelay must run down before UpdateTrickTracker may
	/// reopen the tracker or show hang time.
	/// </summary>
	public void CloseTrickTracker(bool good)
	{
		if (isShowingTrickTracker)
		{
			if (trickStringEffectText != null)
			{
				if (good)
				{
					trickStringEffectText.PlayOffGoodAnim();		
				}
				else
				{
					trickStringEffectText.PlayOffBadAnim();
				}
			}
			
			if (scoreEffectText != null)
			{
				if (good)
				{
					scoreEffectText.PlayOffGoodAnim();
					scoreUpdatingPaused = true;
				}
				else
				{
					scoreEffectText.PlayOffBadAnim();
				}
			}
			
			isShowingTrickTracker = false;
			trickTrackerDelay = 1.5f;
		}
	}
	
	/// <summary>
	/// Plays the off animation at most once per shown hang time, because isShowingHangTime is
	/// cleared here and set again only by UpdateTrickTracker.
	/// </summary>
	public void CloseHangTime(bool good)
	{
		if (isShowingHangTime)
		{
			if (hangTimeEffectText != null)
			{
				if (good)
				{
					hangTimeEffectText.PlayOffGoodAnim();		
				}
				else
				{
					hangTimeEffectText.PlayOffBadAnim();
				}
			}
			
			isShowingHangTime = false;
			
		}
	}
	
	/// <summary>
	/// Reads the current trick state from the tracker. The trick text is rebuilt only when an
	/// angle, the trick name or the landing flag changes; the combo score, multiplier and hang-time
	/// readouts are then updated. The last* fields saved at the end drive the change checks on the
	/// next call.
	/// </summary>
	void UpdateTrickTracker()
	{
		if (trickStringEffect == null || trickStringEffectText == null)
		{
			return;
		}
		displayedSpinAngle = skater.tracker.GetCurrentSpinAngle();
		displayedFlipAngle = skater.tracker.GetCurrentFlipAngle();
		displayedRollAngle = skater.tracker.GetCurrentRollAngle();

		// Hang time is forced to 0 whenever the skater touches the ground, so each new jump starts
		// counting from zero.
		hangTime = skater.tracker.airTimer;
		if (skater.InGroundContact() == true)
		{
			hangTime = 0;
		}
		
		trickName = string.Empty;
		string tempTrickName = skater.tracker.GetTrickName();
		
		if (tempTrickName != null && !string.IsNullOrEmpty(tempTrickName) && skater.tracker.IsTrickActive())
		{
			trickName = skater.tracker.GetTrickName();
		}

		comboScore = skater.tracker.GetComboScore();
		multiplier = skater.tracker.GetComboMultiplier();

		// The reopen delay only counts down while the tracker is closed, using visual time from
		// PersistentData.
		if (isShowingTrickTracker == false)
		{
			trickTrackerDelay -= PersistentData.instance.GetDeltaVisualTime();
		}

		bool fixStepScale = false;

		// justLanded comes from UpdateLanding on the previous frame and always forces this block
		// to run, so the landing close happens even when nothing else changed.
		if (displayedSpinAngle != lastDisplayedSpinAngle || displayedFlipAngle != lastDisplayedFlipAngle
		    || displayedRollAngle != lastDisplayedRollAngle || trickName != lastTrickName || justLanded)
		{
			#region text string building
			string trickText = string.Empty;
			
			// A spin is called Backside when it is backward on a normal stance or forward while
			// fakey, and Frontside otherwise. For example, a backward 360 while not fakey puts
			// "Backside 360 " before the trick name.
			if (displayedSpinAngle > 0)
			{
				if ((skater.tracker.IsSpinBackward() && skater.fakey == false) || 
					(skater.tracker.IsSpinBackward() == false && skater.fakey))
				{
					trickText += "Backside " + displayedSpinAngle + " ";
				}
				else
				{
					trickText += "Frontside " + displayedSpinAngle + " ";
				}
			}

			trickText += trickName;
			
			// Flip wins over roll when the flip angle is at least the roll angle. The angle goes
			// through EnglishIfy, so a flip of 2 appends " Double Back Flip" and a flip of 1
			// appends only " Back Flip".
			if (displayedFlipAngle > 0 && displayedFlipAngle >= displayedRollAngle)
			{
				if (skater.tracker.IsSpinBackward())
				{
					trickText += EnglishIfy((int)displayedFlipAngle) + " Back Flip";
				}
				else
				{
					trickText += EnglishIfy((int)displayedFlipAngle) + " Front Flip";
				}
			}
			else if (displayedRollAngle > 0)
			{
				if ((skater.tracker.IsSpinBackward() && skater.fakey == false) || 
					(skater.tracker.IsSpinBackward() == false && skater.fakey))
				{
					trickText += EnglishIfy((int)displayedRollAngle) + " Back Roll";
				}
				else
				{
					trickText += EnglishIfy((int)displayedRollAngle) + " Front Roll";
				}
			}
			#endregion
			
			#region trick tracker animation control
			// A landing closes both the trick string and hang time as good. Otherwise the tracker
			// opens only once there is a combo score and the reopen delay has run out.
			if (justLanded)
			{
				CloseTrickTracker(true);
				CloseHangTime(true);
			}
			else if (comboScore > 0)
			{
				if (isShowingTrickTracker == false && trickTrackerDelay <= 0)
				{
					if (trickStringEffectText != null)
					{
						trickStringEffectText.PlayOnAnim();
					}
					
					// A fresh per-trick score readout is created each time the tracker opens, and
					// the step scales and bling indices are reset. fixStepScale makes this frame
					// write the texts without advancing a step.
					SetupScore();
					
					scoreEffectText.PlayOnAnim();
					isShowingTrickTracker = true;
					
					trickStringEffectText.ResetStepScale("MultiplierScale");
					trickStringEffectText.ResetStepScale("ScoreScale");
					multiplierBlingIdx = 0;
					scoreBlingIdx = 0;
					fixStepScale = true;
				}

				if (isShowingTrickTracker && trickText != string.Empty)
				{
					trickStringEffectText.SetText("TrickText", trickText);
					trickStringEffectText.PlayBlingAnim("TrickBling");
					trickStringEffectText.PlayBlingAnim("ScoreBling");
					if (scoreEffectText != null)
					{
						scoreEffectText.PlayBlingAnim();
					}
					
				}
			}
			#endregion
		}

		if (isShowingTrickTracker)
		{
			#region update combo score
			// Each change of combo score raises the score scale by at most one step. With
			// thresholds 0, 2500 and 7500, the first positive score passes 0 and takes step one. A
			// score of 3000 takes step two on its next change, and a score above 7500 takes step
			// three. After that the index equals the array length and no further steps are taken.
			if (comboScore != lastComboScore || fixStepScale)
			{
				trickStringEffectText.SetText("ScoreText", comboScore.ToString("N0"));
			
				if ((fixStepScale == false) && scoreBlingIdx < scoreBling_thresholds.Length && comboScore > scoreBling_thresholds[scoreBlingIdx])
				{
					scoreBlingIdx++;
					trickStringEffectText.IncreaseStepScale("ScoreScale");
				
				}
			}
			#endregion
		
			#region update multiplier
			if (multiplier != lastMultiplier || fixStepScale)
			{
				// playing bling animation even when multiplier value doesn't change
				// because players mistook multiplier decrease as increase by the 
				// mere size increase effect.
				if (Mathf.FloorToInt(lastMultiplier) != Mathf.FloorToInt(multiplier))
				{
					// Example: going from 1.9 to 2.0 plays this bling, while going from 2.0 to 2.5
					// does not.
					trickStringEffectText.PlayBlingAnim("MultiplierBling");
				}
				
				// Uses the same one-step-per-change rule as the score, with thresholds 0, 10 and
				// 20. The value is written with one decimal place.
				if (fixStepScale == false && 
					multiplierBlingIdx < multiplierBling_thresholds.Length && 
					multiplier > multiplierBling_thresholds[multiplierBlingIdx])
				{
					multiplierBlingIdx++;
					trickStringEffectText.IncreaseStepScale("MultiplierScale");
					
				}
				trickStringEffectText.SetText("MultiplierText", multiplier.ToString("0.0"));
			}
			#endregion
		}

		
		// A bail closes hang time as bad and skips the hang-time update for this frame.
		if (skater.bailing.inBail)
		{
			CloseHangTime(false);
		}
		#region update hangtime
		else if (hangTime != lastHangTime)
		{
			// Hang time appears once the skater has been airborne for over one second and the
			// reopen delay is below zero. The readout is created fresh each time it opens.
			if (hangTime > 1.0f && trickTrackerDelay < 0 && isShowingHangTime == false)
			{
				SetupHangTime();
				hangTimeEffectText.PlayOnAnim();
				
				isShowingHangTime = true;
			}
			if (isShowingHangTime && hangTimeEffectText != null)
			{
				// Once shown, the value never goes down, because a lower reading keeps the
				// previous one. A bling plays each time a whole second is crossed, for example
				// from 1.9 to 2.1.
				if (hangTime < lastHangTime)
				{
					hangTime = lastHangTime;
				}
				if (hangTime >= 1.0f)
				{
					if (Mathf.FloorToInt(lastHangTime) < Mathf.FloorToInt(hangTime))
					{
						hangTimeEffectText.PlayBlingAnim();
					}
				}
				hangTimeEffectText.SetText("Time", hangTime.ToString("0.0") + "s");
			}
		}
		#endregion
		
		lastDisplayedSpinAngle = displayedSpinAngle;
		lastDisplayedFlipAngle = displayedFlipAngle;
		lastDisplayedRollAngle = displayedRollAngle;
		
		lastTrickName = trickName;
		lastHangTime = hangTime;
		lastComboScore = comboScore;
		lastMultiplier = multiplier;
	}
	
	/// <summary>
	/// Returns a word with a leading space: 2 gives Double, 3 Triple, 4 Quad and 5 or more Multi.
	/// For 1, 0 or negative counts it returns an empty string.
	/// </summary>
	string EnglishIfy(int num)
	{
		string numString = string.Empty;
		
		if (num == 2)
		{
			numString = " Double";
		}
		else if (num == 3)
		{
			numString = " Triple";
		}
		else if (num == 4)
		{
			numString = " Quad";
		}
		else if (num >= 5)
		{
			numString = " Multi";
		}
		
		return numString;
	}

	/// <summary>
	/// Clears justLanded each call and sets it again only on the frame the skater leaves an air
	/// state; UpdateTrickTracker reads it on the next UpdatePage. It also shows the landing pads
	/// and hides the carve handles after half a second airborne, fades pads and handles, copies
	/// landing-button presses into the skater's input, and can dip the HUD on landing.
	/// </summary>
	void UpdateLanding()
	{
		justLanded = false;
		if (skater.bTeleportedLastFrame)
		{
			landingPads.SetEnabled(false, true);
		}
		// Disable landing buttons when we haven't just landed or started a new combo
		// Also wait 0.5 seconds to give the player some leeway between combos so they don't have to
		// quickly press landing buttons after landing.
		if (skater.AirState(skater.lState) && skater.tracker.airTimer > 0.5f && landingPads.GetDisabledWithAnimations())
		{
			landingPads.SetEnabled(true);
		}

		// Pads are dimmed to 0.25 while jumping.airTime exceeds the elapsed air timer by more than
		// one second, and return to full alpha within the last second. For example, 3.0 against
		// 1.2 leaves 1.8 and dims, while 3.0 against 2.5 leaves 0.5 and shows at full alpha.
		if (skater.AirState(skater.lState) && skater.tracker.airTimer > 0.5f)
		{
			float scoreBonus = skater.jumping.airTime - skater.tracker.airTimer;
			float alpha = 1.0f;
			if (scoreBonus > 1f)
			{
				alpha = 0.25f;
			}
			landingPads.SetAlphaRecursively(alpha);
		}
		
		if (skater.AirState(skater.lState) && skater.tracker.airTimer > 0.5f && carveHandleLeft.GetEnabledWithAnimations() == true)
		{
			carveHandleLeft.SetEnabled(false);
			carveHandleRight.SetEnabled(false);
		}
		else
		{
			// On the ground, a held side fades its handle at 2 per second down to 0.2, and a
			// released side recovers to 1 at the same rate. A full fade from 1 to 0.2 therefore
			// takes 0.4 seconds.
			if (skater.input.leftDown)
			{
				if (carveHandleLeftCurrentAlpha > 0.2f)
				{
					carveHandleLeftCurrentAlpha = Mathf.Max(0.2f, carveHandleLeftCurrentAlpha - Time.deltaTime*2f);
				}
				carveHandleLeft.SetAlphaRecursively(carveHandleLeftCurrentAlpha);
			}
			else
			{
				if (carveHandleLeftCurrentAlpha < 1.0f)
				{
					carveHandleLeftCurrentAlpha = Mathf.Min(1.0f, carveHandleLeftCurrentAlpha + Time.deltaTime*2f);
				}
				carveHandleLeft.SetAlphaRecursively(carveHandleLeftCurrentAlpha);
			}
			if (skater.input.rightDown)
			{
				if (carveHandleRightCurrentAlpha > 0.2f)
				{
					carveHandleRightCurrentAlpha = Mathf.Max(0.2f, carveHandleRightCurrentAlpha - Time.deltaTime*2f);
				}
				carveHandleRight.SetAlphaRecursively(carveHandleRightCurrentAlpha);
			}
			else
			{
				if (carveHandleRightCurrentAlpha < 1.0f)
				{
					carveHandleRightCurrentAlpha = Mathf.Min(1.0f, carveHandleRightCurrentAlpha + Time.deltaTime*2f);
				}
				carveHandleRight.SetAlphaRecursively(carveHandleRightCurrentAlpha);
			}
		}
		
		// Leaving the air hides the pads with animation and brings the carve handles back.
		if (!skater.AirState(skater.lState) && landingPads.GetEnabledWithAnimations())
		{
			landingPads.SetEnabled(false);
		}
		if (!skater.AirState(skater.lState) && carveHandleLeft.GetDisabledWithAnimations() == true)
		{
			carveHandleLeft.SetEnabled(true);
			carveHandleRight.SetEnabled(true);
		}

		// if land buttons can be clicked, update skater's input manager
		if (InputEx.GetButton("Land1"))
		{
			skater.input.landTouched[0] = true;
		}
		if (InputEx.GetButton("Land2"))
		{
			skater.input.landTouched[1] = true;
		}

		// joggle the hud on landing
		if (useJoggle)
		{
		    // The dip is a triangle over joggleTime. With 0.15 seconds the half time is 0.075, so
		    // jpct rises from 0 at the start to 1 at the midpoint and falls back to 0. Scaled by
		    // dipHeight -2 on a 768-pixel screen, the peak moves the HUD to originalY + 2, and the
		    // effects camera moves the same way. On expiry or pause, both snap back to their saved
		    // positions.
		    if (joggleTimer > 0)
		    {
		        float jtimer = joggleTime/2;
		        float jpct = joggleTimer/jtimer;
		        if (joggleTimer > jtimer)
		        {
		            jpct = 2.0f - joggleTimer/jtimer;
		        }
		        jpct *= dipHeight*Screen.height/768.0f;
		        int newY = (int)(originalY - jpct);
		        joggleTimer -= Time.deltaTime;
		        if (joggleTimer <= 0.0f || skater.paused)
		        {
		            joggleTimer = 0.0f;
		            newY = originalY;
		        }
		        Vector3 pos = hudRoot.transform.localPosition;
		        pos.y = newY;
		        hudRoot.transform.localPosition = pos;
		        newY = (int)(originalEffectsY - jpct);
		        if (joggleTimer <= 0.0f || skater.paused)
		        {
		            newY = originalEffectsY;
		        }
		        pos = UIEffects.instance.fxCamera.transform.position;
		        pos.y = newY;
		        UIEffects.instance.fxCamera.transform.position = pos;
		    }
		    else if (!skater.AirState(skater.lState) && skater.AirState(lastFrameState))
		    {
		        justLanded = true;
		        joggleTimer = joggleTime;
		        originalY = (int)hudRoot.transform.localPosition.y;
		        originalEffectsY = (int)UIEffects.instance.fxCamera.transform.position.y;
		    }
		}
		else if (!skater.AirState(skater.lState) && skater.AirState(lastFrameState))
		{
            justLanded = true;
        }
		
		
		// Stored last so the next call can detect the change from air to ground.
		lastFrameState = skater.lState;
	}

	/// <summary>
	/// Moves the two arrow markers to mirror the carve input. The touch offset is clamped to half
	/// the slide-touch offset and normalised to -1..1; crouching shifts it by the crouch offset.
	/// Example: maxOffset 20 and leftCarve 10 give 0.5, so the left arrow moves to x = -10 + 45*0.5
	/// = 12.5 and y = 80 - 105*0.5 = 27.5. At -0.5, x is again 12.5 and y is 80 + 115*0.5 = 137.5.
	/// </summary>
	void UpdateCarveHandles()
	{
		float maxOffset = skater.input.GetSlideTouchOffset()/2f;
		
		//left carve handle
		float pct = skater.input.leftCarve;
		if (skater.input.state == PlayerInput.BoardTouchState.CROUCHING) {
			pct-=skater.input.GetCrouchTouchOffset(); }
		
		pct = Mathf.Max(Mathf.Min(maxOffset, pct), -maxOffset) / maxOffset;
		
		if (skater.input.leftDown)
		{
			if (pct > 0)
			{
				offset.x = leftNeutralX + (leftMaxX-leftNeutralX)*pct;
				offset.y = neutralY + (maxUpY-neutralY)*pct;
			}
			else if (pct < 0)
			{
				offset.x = leftNeutralX - (leftMaxX-leftNeutralX)*pct;
				offset.y = neutralY - (maxDownY-neutralY)*pct;
			}
		}
		else
		{
            offset.x = leftNeutralX;
			offset.y = neutralY;
		}

		arrowLeftUp.SetPosition(offset);

		//right carve handle
		pct = -skater.input.rightCarve;
		if (skater.input.state == PlayerInput.BoardTouchState.CROUCHING) {
			pct+=skater.input.GetCrouchTouchOffset(); }
		
		pct = Mathf.Max(Mathf.Min(maxOffset, pct), -maxOffset) / maxOffset;
		
		if (skater.input.rightDown)
		{
			if (pct < 0)
			{
				offset.x = rightNeutralX - (rightMaxX-rightNeutralX)*pct;
				offset.y = neutralY - (maxUpY-neutralY)*pct;
			}
			else if (pct > 0)
			{
				offset.x = rightNeutralX + (rightMaxX-rightNeutralX)*pct;
				offset.y = neutralY + (maxDownY-neutralY)*pct;
			}
		}
		else
		{
			offset.x = rightNeutralX;
			offset.y = neutralY;
		}

		arrowRightUp.SetPosition(offset);
	}
	
	/// <summary>
	/// Registered on the page element in Init; returns false for every element and event.
	/// </summary>
	public bool HudCallback(UIElement element, UIEvent ev)
	{
		return false;
	}

	
	/// <summary>
	/// Plays one tick per second over the last five seconds, with pitch falling from 1.15 to 0.95.
	/// canPlayCountdown alternates between bands, so each band plays once even though this runs
	/// every frame: the 5 band needs the flag true and sets it false, the 4 band needs false and
	/// sets it true, and so on. Because the timer holds whole seconds, each band matches exactly
	/// one value, from 5 down to 1, and 0 plays nothing.
	/// </summary>
	private void CountdownSound(float timer)
	{
		if (timer <= 5 && timer > 4 && canPlayCountdown)
		{
			if (UISounds.instance.countdown != null)
			{
				UISounds.instance.PlayUISound(UISounds.instance.countdown, 1f, 1.15f);	
			}
			
			canPlayCountdown = false;
		}

		if (timer <= 4 && timer > 3 && !canPlayCountdown)
		{
			if (UISounds.instance.countdown != null)
			{
				UISounds.instance.PlayUISound(UISounds.instance.countdown, 1f, 1.1f);	
			}
			
			canPlayCountdown = true;
		}
		if (timer <= 3 && timer > 2 && canPlayCountdown)
		{
			if (UISounds.instance.countdown != null)
			{
				UISounds.instance.PlayUISound(UISounds.instance.countdown, 1f, 1.05f);	
			}
			
			canPlayCountdown = false;
		}
		if (timer <= 2 && timer > 1 && !canPlayCountdown)
		{
			if (UISounds.instance.countdown != null)
			{
				UISounds.instance.PlayUISound(UISounds.instance.countdown, 1f, 1.0f);	
			}
			
			canPlayCountdown = true;
		}
		if (timer <= 1 && timer > .01 && canPlayCountdown)
		{
			if (UISounds.instance.countdown != null)
			{
				UISounds.instance.PlayUISound(UISounds.instance.countdown, 1f, 0.95f);	
			}
			
			canPlayCountdown = false;
		}
	}
	
	/// <summary>
	/// Flag for CountdownSound's alternation between one-second bands; it starts true so the
	/// 5-second tick can play.
	/// </summary>
	private bool canPlayCountdown = true;
	bool showHud = true;

	/// <summary>
	/// Handle offsets are in layout pixels and are scaled by screen height in UpdatePage.
	/// joggleTime and dipHeight set the length and depth of the landing dip.
	/// </summary>
	internal int padHandleOffset=70; //offset from bottom of screen (scaled by resolution) (32bit uiScale=1)
	internal float phoneHandleScale=1.35f;
	internal int phoneHandleOffset=80;	//(ipad 320)
	internal float padHandleScale=1;
	internal float joggleTime = 0.15f; //amount of time screen joggles
	internal float dipHeight = -2.0f; //height of screen joggles
	
	/// <summary>
	/// Index of the next threshold to pass in each bling array below; both are reset to 0 whenever
	/// the trick tracker opens.
	/// </summary>
	private int scoreBlingIdx = 0;
	private int multiplierBlingIdx = 0;
	private int[] scoreBling_thresholds = new int[]{0, 2500, 7500};
	private int[] multiplierBling_thresholds = new int[]{0, 10, 20};
	
	private string trickName = string.Empty;
	private string lastTrickName = string.Empty;
	/// <summary>
	/// Counts down from timeToKeepTimeBonusOn after the bonus time reaches zero.
	/// </summary>
	private float timeBonusOnTimer = 0.0f;
	private float timeToKeepTimeBonusOn = 2.0f;
	
	/// <summary>
	/// Current-frame values copied from the tracker. The last* fields below keep the previous
	/// frame's copies for change detection.
	/// </summary>
	private float displayedSpinAngle;
	private float displayedFlipAngle;
	private float displayedRollAngle;
	private float hangTime;
	private int comboScore;
	private float multiplier;
	private bool justLanded;
	
	private float lastDisplayedSpinAngle;
	private float lastDisplayedFlipAngle;
	private float lastDisplayedRollAngle;
	private float lastHangTime;
	private int lastComboScore;
	private float lastMultiplier;
	
	private GameObject player;
	private Skater skater;

	bool isShowingTrickTracker = false;
	bool isShowingHangTime = false;

	/// <summary>
	/// Arrow positions in the carve handle's local layout: the neutral point, the x limit for each
	/// side, and the y reached at full up or down input. maxDownY and maxUpY also set the carve
	/// travel written to the skater input.
	/// </summary>
	int neutralY = 80;
	int leftNeutralX = -10;
	int rightNeutralX = 15;
	int leftMaxX = 35;
	int rightMaxX = -30;
	int maxDownY = 195;
	int maxUpY = -25;

	UIElement grabsElement = null;
	/// <summary>
	/// Filled in Init in L3, L2, L1, R3, R2, R1 order.
	/// </summary>
	internal UIElement[] grabButtons = new UIElement[6];
	internal UIElement[] landButtons = new UIElement[2];

	UIElement carveHandleLeft = null;
	UIElement carveHandleRight = null;
	UIElement arrowLeftUp = null;
	UIElement arrowRightUp = null;
	
	/// <summary>
	/// Each readout is a ScreenEffect paired with the text component taken from it, and
	/// DestroyEffect nulls both together.
	/// </summary>
	ScreenEffect totalScoreEffect;
	ScreenEffect scoreEffect;
	ScreenEffect mphEffect;
	ScreenEffect trickStringEffect;
	ScreenEffect timerEffect;
	ScreenEffect timeBonusEffect;
	ScreenEffect hangTimeEffect;
	
	ScreenEffectText totalScoreEffectText;
	ScreenEffectText scoreEffectText;
	ScreenEffectText mphEffectText;
	ScreenEffectText trickStringEffectText;
	ScreenEffectText timerEffectText;
	ScreenEffectText timeBonusEffectText;
	ScreenEffectText hangTimeEffectText;

	UIElement landingPads = null;
	internal float leftDownY;
	internal float rightDownY;
	GameObject hudRoot = null;

	/// <summary>
	/// Set by ForceGrabsElement. While grabsForced is true, UpdateGrabs leaves the grabs element's
	/// visibility alone.
	/// </summary>
	bool grabsForced;
	bool grabsForcedOn;

	internal int phoneSmallHandleOffset;
	float lastPct;
	
	// CC-18593 Put grabs under LOD
	private UIElement GrabL1Tweak;
	private UIElement GrabL2Tweak;
	private UIElement GrabL3Tweak;
	private UIElement GrabR1Tweak;
	private UIElement GrabR2Tweak;
	private UIElement GrabR3Tweak;
	private UIElement GrabL1;
	private UIElement GrabL2;
	private UIElement GrabL3;
	private UIElement GrabR1;
	private UIElement GrabR2;
	private UIElement GrabR3;
	private UIElement GrabL1Pulse;
	private UIElement GrabL2Pulse;
	private UIElement GrabL3Pulse;
	private UIElement GrabR1Pulse;
	private UIElement GrabR2Pulse;
	private UIElement GrabR3Pulse;
	
	bool timerBonusActive = false;
	/// <summary>
	/// Previous-frame values for UpdateScore's change checks; all start at 0.
	/// </summary>
	int lastTimer;
	int lastTotalScore;
	int lastScore;
	/// <summary>
	/// Set by a good CloseTrickTracker. It is cleared when the per-trick score's off-good animation
	/// completes, or by ShowHud or EndRunForceScoreUpdate.
	/// </summary>
	bool scoreUpdatingPaused = false;
	/// <summary>
	/// Seconds left before the trick tracker may reopen; it is set to 1.5 when the tracker closes.
	/// </summary>
	float trickTrackerDelay = 0.0f;
	
	#region jogglemethod
	private	bool	useJoggle = false;
	/// <summary>
	/// Counts down from joggleTime during a landing dip. originalY and originalEffectsY hold the
	/// positions to return to.
	/// </summary>
	private float	joggleTimer = 0.0f;
	private int		originalY;
	private int		originalEffectsY = 0;
	#endregion

	/// <summary>
	/// Current handle opacities, kept between frames so fades continue smoothly; Init starts both
	/// at 1.
	/// </summary>
	float carveHandleLeftCurrentAlpha;
	float carveHandleRightCurrentAlpha;

	/// <summary>
	/// Skater state from the previous UpdateLanding call, used to detect a landing.
	/// </summary>
	Skater.Loco	lastFrameState;
	/// <summary>
	/// Scratch vector reused by both arrows in UpdateCarveHandles.
	/// </summary>
	Vector2 offset = new Vector2();
}
