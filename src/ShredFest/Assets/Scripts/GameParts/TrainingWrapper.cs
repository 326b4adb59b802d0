/*
 * Wraps a single TrainingData value in a ScriptableObject so Unity can store it as an asset.
 */
using UnityEngine;

public class TrainingWrapper : ScriptableObject 
{
	public TrainingData trainingData;
}
