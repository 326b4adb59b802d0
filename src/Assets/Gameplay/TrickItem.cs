/*
 * A trick record of type, score and name that sorts by trick type alone.
 */
using UnityEngine;
using System;

public class TrickItem : IComparable
{
	public TrickItem() {}
	
	public TrickItem(Skater.TrickType trickTypeIn, int scoreIn, string nameIn) {
		trickType = trickTypeIn;
		score = scoreIn;
		name = nameIn;
	}
	
	public Skater.TrickType trickType;
	public int score;
	public string name;
	
	// used for our sorted list of tricks
	public int CompareTo(object obj){
		if (obj is TrickItem) {
			TrickItem temp = (TrickItem) obj;
			// Score and name are ignored, so two tricks of the same type compare as equal (0).
			return trickType.CompareTo(temp.trickType);
		}
		// A null argument fails the type test too and throws.
		throw new ArgumentException("object is not a Temperature");
	}
}
