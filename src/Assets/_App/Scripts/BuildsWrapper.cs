using UnityEngine;

/// <summary>
/// The playable characters asset (Resources "builds.json.txt"); SaveData's selectedCharacter indexes builds.
/// </summary>
public class BuildsWrapper : ScriptableObject
{
	public Build[] builds;
}
