/*
 * Holds one trick's entry in a combo: the trick, its spin, flip and roll angles, and scoring and
 * landing state.
 */
using UnityEngine;

public class ComboItem
{
	internal TrickItem trick;

	internal int spinAngle;
	internal int flipAngle;
	internal int rollAngle;

	internal float scalar;
	internal bool addOn;
	internal bool addFrom;
	internal float finalScore;
	internal bool open = true;
	internal LandingStyle landing = LandingStyle.None;
}
