/*
 * A serializable record that pairs a training event with a screen effect and compares the required
 * count with the triggered count.
 */
using UnityEngine;

[System.Serializable]
public class TrainingInfo
{
    public TrainingEvent trainingEvent;
    public string screenEffect = string.Empty;
    public int numberOfEventsRequired = 1;
    internal int numEventsTriggered = 0;
}
