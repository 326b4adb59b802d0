/*
 * Turns a board's integer stats into gameplay values: trick unlocks and trick slot counts come
 * from a private trick stat, and speed, landing, spin and big-air tuning come from the public
 * stats. Each getter recomputes from the current field values, so a changed stat takes effect on
 * the next call. Start only looks up the equipped inventory item and returns.
 */
using UnityEngine;

public class BoardStats : MonoBehaviour {
	/// <summary>
	/// Private and set to 8 here, which makes every TrickUnlocked call return true,
	/// NumberOfTrickSlots return 6 and the scoring multiplier 1.0.
	/// </summary>
	private int trickStat = 8;
	/// <summary>
	/// BigAirTypes reads this back with one subtracted, so a value of 1 yields 0.
	/// </summary>
	public int bigAirType;
	public int speedStat = 1;
	public int toughStat = 1;
	public int spinStat = 1;
	public int bigAirStat = 1;
	public int airControlStat = 1;
	public void Start () {
		// Returns early if either singleton or the board inventory is missing, so the item lookup
		// below never dereferences null.
		if (PersistentData.instance == null || PersistentData.instance.theBoardInv == null){
			return;
		}
		if (ItemManager.instance == null){
			return;
		}
		
		int item = PersistentData.instance.theBoardInv.item;
		Item theItem = ItemManager.instance.GetItem(item);
		if (theItem.board != null){
		}
		return;
	}
	
	/// <summary>
	/// Gives one slot more than the stat, capped at 6: a stat of 3 gives 4, and any stat of 5 or
	/// more gives 6.
	/// </summary>
	public int NumberOfTrickSlots(){
		if (trickStat <= 5){
			return (trickStat +1);
		} else {
			return (6);
		}
	}
	
	/// <summary>
	/// Unlocks are cumulative tiers, and each threshold check returns false once the stat is below
	/// it. With a stat of 4, GrabNose returns true, while GrabNuclear hits the below-5 check and
	/// returns false.
	/// </summary>
	public bool TrickUnlocked(Skater.TrickType trick){
		switch (trick){
		case Skater.TrickType.GrabMelon:
		case Skater.TrickType.GrabFS:
			return true;
		}
		if (trickStat < 2){
			return false;
		}
		
		if (trick == Skater.TrickType.GrabMute){
			return true;
		}
		if (trickStat < 3){
			return false;
		}
		if (trick == Skater.TrickType.GrabTail){
			return true;
		}
		if (trickStat < 4){
			return false;
		}
		if (trick == Skater.TrickType.GrabNose){
			return true;
		}
		if (trickStat < 5){
			return false;
		}
		if (trick == Skater.TrickType.GrabNuclear){
			return true;
		}
		
		if (trickStat < 6){
			return false;
		}
		switch (trick){
		case Skater.TrickType.GrabBSTweaked:
		case Skater.TrickType.GrabNoseTweaked:
		case Skater.TrickType.GrabMelonTweaked:
		case Skater.TrickType.GrabMuteTweaked:
		case Skater.TrickType.GrabNuclearTweaked:
		case Skater.TrickType.GrabFSTweaked:
		case Skater.TrickType.GrabTailTweaked:
			return true;
		}
		
		if (trickStat < 7){
			return false;
		}
		switch (trick){
		case Skater.TrickType.GrabStaleFish:
		case Skater.TrickType.GrabMethod:
		case Skater.TrickType.GrabCrail:
		case Skater.TrickType.GrabStaleFishTweaked:
		case Skater.TrickType.GrabMethodTweaked:
		case Skater.TrickType.GrabCrailTweaked:
			return true;
		}
		
		// A stat of 8 or more unlocks every trick type not listed in the tiers above.
		if (trickStat >= 8){
			return true;
		}
	
		return false;
	}
	
	/// <summary>
	/// Uses the same threshold as the tweaked-grab tier in TrickUnlocked, which is a stat of 6 or
	/// more.
	/// </summary>
	public bool CanTweak(){
		if (trickStat > 5){
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Only stats 9 and 10 earn a bonus; every other value, including values above 10, scores at
	/// 1.0.
	/// </summary>
	public float TrickStatScoringmultiplier(){
		if (trickStat == 9){
			return 1.1f;
		} else if (trickStat == 10){
			return 1.2f;
		} else {
			return 1.0f;
		}
	}

	//physics relevant public functions
	public float SpeedCap() {
		// Grows linearly with speedStat: a stat of 4 gives 30 + 10 = 40.
		return 30f + speedStat * 2.5f;
	}
	
	public float SlowToFastAccelerationKick() {
		return 10f + speedStat * 2f;
	}
	
	public float MaxLandingSpeed() { 
		// A tough stat of 2 allows landings up to 50.
		return 30f + toughStat * 10f;
	}
	
	public float BonkSpeed() {
		return 8 + toughStat;
	}
	
	public float RecoverSpeedPercent() {
		// Each tough point adds 0.05: a stat of 3 gives 0.85.
		return 0.7f + 0.05f * toughStat;
	}
	
	public float SpinSpeed() {
		// Both spin and flip rates grow by a tenth of their base per spin point, so a stat of 5
		// gives 270 here and 360 in FlipSpeed.
		return 180f + spinStat * 18f;
	}
	
	public float FlipSpeed() {
		return 240f + spinStat * 24;
	}
	
	public int BigAirTypes() {
		return bigAirType-1;
	}
		
	/// <summary>
	/// The threshold falls by 0.5 per point, from 7 at stat 2 down to 3 at stat 10. Stats of zero
	/// or below return the same large value as stat 1, and stats above 10 return 1.
	/// </summary>
	public float BigAirMin() {
		switch (bigAirStat){
		case 1:
			return 10000f;
		case 2:
			return 7f;
		case 3:
			return 6.5f;
		case 4:
			return 6f;
		case 5:
			return 5.5f;
		case 6:
			return 5f;
		case 7:
			return 4.5f;
		case 8:
			return 4f;
		case 9:
			return 3.5f;
		case 10:
			return 3f;
		}
		if (bigAirStat > 10){
			return 1f;
		}
		
		return 10000f;
	}
	
	public float BigAirBuffer() {
		// Steps down from 3 at stat 1 to 1 at stat 10; any other value, including zero or above
		// 10, falls back to 1.
		switch (bigAirStat){
		case 1:
			return 3f;
		case 2:
			return 2.5f;
		case 3:
			return 2f;
		case 4:
			return 1.9f;
		case 5:
			return 1.8f;
		case 6:
			return 1.7f;
		case 7:
			return 1.6f;
		case 8:
			return 1.4f;
		case 9:
			return 1.2f;
		case 10:
			return 1f;
		}
		
		return 1f;
	}
	
	public float BigAirSlowMoMult() {
		// Shrinks from 1 at stat 1 to 0.5 at stat 10; values outside 1 to 10 get 1, the same as
		// stat 1.
		switch (bigAirStat){
		case 1:
			return 1f;
		case 2:
			return 0.9f;
		case 3: 
			return 0.8f;
		case 4:
			return 0.75f;
		case 5:
			return 0.7f;
		case 6:
			return 0.65f;
		case 7:
			return 0.6f;
		case 8:
			return 0.55f;
		case 9:
			return 0.525f;
		case 10:
			return 0.5f;
		}
		
		return 1f;
	}
	
	public float GetAirControlVelBoost(){
		// Float division, so a stat of 3 yields 0.3 rather than an integer 0.
		return (airControlStat /10f);
	}
}
