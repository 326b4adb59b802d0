/*
 * Receives animation events and plays the matching UI clip from the UISounds singleton: countdown
 * ticks and go, landing grades, combo grades, time up and out of bounds. Each handler plays only
 * when both the SoundManager and UISounds instances exist and the game is not paused, so events
 * fired while paused, or before those singletons exist, make no sound.
 */
using UnityEngine;

[AddComponentMenu("Audio/UI Animation Sound Events")]
public class UIAnimationSoundEvents : MonoBehaviour
{
	private void Start()
	{
	}

	/// <summary>
	/// Only the countdown tick takes a pitch from the event and plays at volume 1; the other
	/// handlers pass just the clip.
	/// </summary>
	private void Countdown(float pitch)
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.countdown, 1f, pitch);
		}
	}

	private void CountdownGo()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.countdownGo);
		}
	}

	private void PerfectLanding()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.perfectLanding);
		}
	}

	private void SloppyLanding()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.sloppyLanding);
		}
	}

	private void GoodCombo()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.goodCombo);
		}
	}

	private void GreatCombo()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.greatCombo);
		}
	}

	private void TimesUp()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.timeUp);
		}
	}

	/// <summary>
	/// Out of bounds plays the objectiveFail clip.
	/// </summary>
	private void OutOfBounds()
	{
		if (SoundManager.instance != null && UISounds.instance != null && !PersistentData.IsGameStatePaused())
		{
			UISounds.instance.PlayUISound(UISounds.instance.objectiveFail);
		}
	}
}
