/*
 * Shows a pair of screen effects after a reset event: a splatter overlay plus a message picked by
 * the ResetFXTypes value. Activate records the type and starts a countdown. Update runs that
 * countdown on visual delta time and creates both effects when it reaches zero. Deactivate removes
 * them and plays a clear splatter, while ClearFX removes them without it.
 */
using UnityEngine;

public class ResetFX : MonoBehaviour {
	
	private bool isActive = false, isDelayingCreation = false, isDelayingDeletion = false;
	private ResetFXTypes fxType = ResetFXTypes.None;
	
	private ScreenEffect effect;
	private ScreenEffect altEffect;
	private float timer;
	
	/// <summary>
	/// Calling this while already active replaces the current effects, so the newest reset type
	/// wins and its delay starts over.
	/// </summary>
	public void Activate(ResetFXTypes t) {
		if (isActive) {
			ScreenEffect.DestroyEffect(effect);
			ScreenEffect.DestroyEffect(altEffect);
		}
		
		fxType = t;
		timer = GetCreationDelay();
		isDelayingCreation = true;
		
		isActive = true;
	}
	
	private void Update() {
		
		if (fxType == ResetFXTypes.None || !isActive) {
			return;
		}
		
		// A zero-delay type still waits for one Update: the timer starts at 0, goes below it after
		// this subtraction, and the effects appear then. Bail starts at 1, so its effects appear
		// once one unit of visual time has passed.
		timer -= PersistentData.instance.GetDeltaVisualTime();
		
		if (isDelayingCreation) {
			if (timer <= 0) {
				effect = ScreenEffect.CreateEffect(GetEffectName());
				altEffect = ScreenEffect.CreateEffect(GetAltEffectName());
				
				isDelayingCreation = false;
				
				// GetDeletionDelay returns -1 for every type, so the timer is not armed here and
				// the effects stay until Deactivate or ClearFX is called.
				timer = GetDeletionDelay();
				
				if (timer > 0) {
					isDelayingDeletion = true;
				}
			}
		} else if (isDelayingDeletion) {
			if (timer <= 0) {
				Deactivate();
				isDelayingDeletion = false;
			}
		}
	}
	
	/// <summary>
	/// Unlike Deactivate, this spawns no clear splatter and runs even when nothing is active.
	/// </summary>
	public void ClearFX() {
		
		if (effect != null) {
			ScreenEffect.DestroyEffect(effect);
			effect = null;
		}
		if (altEffect != null) {
			ScreenEffect.DestroyEffect(altEffect);
			altEffect = null;
		}
		
		fxType = ResetFXTypes.None;
		isActive = false;
	}
	
	/// <summary>
	/// Does nothing unless the given type is the one currently showing, so a request for an older
	/// type cannot cancel a newer reset.
	/// </summary>
	public void Deactivate(ResetFXTypes t) {
		if (!isActive || fxType != t) {
			return;
		}
		Deactivate();
	}

	public void Deactivate() {
		if (!isActive) {
			return;
		}
		
		if (effect != null) {
			ScreenEffect.DestroyEffect(effect);
			effect = null;
		}
		if (altEffect != null) {
			ScreenEffect.DestroyEffect(altEffect);
			altEffect = null;
		}
		
		ScreenEffect.CreateEffect("UI_SnowSplatterClear");
		
		fxType = ResetFXTypes.None;
		isActive = false;
	}
	
	private string GetAltEffectName() {
		string fx = string.Empty;
		switch (fxType) {
			case ResetFXTypes.Bail:
			fx = "UI_YouBailed";
			break;
			case ResetFXTypes.OutOfBounds:
			fx = "UI_OutOfBounds";
			break;
			case ResetFXTypes.TimeExpired:
			fx = "UI_TimeExpired";
			break;
			case ResetFXTypes.TutorialFailure:
			fx = "UI_TryAgain";
			break;
			case ResetFXTypes.TutorialSuccess:
			fx = "UI_GoodJob";
			break;
		}
		return fx;
	}
	private string GetEffectName() {
		string fx = "UI_SnowSplatter";
		switch (fxType) {
			case ResetFXTypes.Bail:
			case ResetFXTypes.OutOfBounds:
			case ResetFXTypes.TimeExpired:
			case ResetFXTypes.TutorialFailure:
			case ResetFXTypes.TutorialSuccess:
			fx = "UI_SnowSplatter";
			break;
		}
		return fx;
	}
	private float GetCreationDelay() {
		float delay = 0;
		switch (fxType) {
			case ResetFXTypes.Bail:
			delay = 1 ;
			break;
			case ResetFXTypes.OutOfBounds:
			delay = 0 ;
			break;
			case ResetFXTypes.TimeExpired:
			delay = 0 ;
			break;
			case ResetFXTypes.TutorialFailure:
			delay = 0 ;
			break;
			case ResetFXTypes.TutorialSuccess:
			delay = 0.5f ;
			break;
		}
		return delay;
	}
	private float GetDeletionDelay() {
		float delay = -1;
		switch (fxType) {
			case ResetFXTypes.Bail:
			case ResetFXTypes.OutOfBounds:
			case ResetFXTypes.TimeExpired:
			case ResetFXTypes.TutorialFailure:
			case ResetFXTypes.TutorialSuccess:
			break;
		}
		return delay;
	}
}
