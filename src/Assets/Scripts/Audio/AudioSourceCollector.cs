using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The gameplay AudioSources that are currently enabled; sound components register in OnEnable and leave in OnDisable.
/// </summary>
public static class AudioSourceCollector
{
	private static List<AudioSource> sources = new List<AudioSource>();

	public static void AddSource(AudioSource source)
	{
		if (source == null)
		{
			return;
		}
		sources.RemoveAll(s => s == null);
		if (!sources.Contains(source))
		{
			sources.Add(source);
		}
	}

	public static void RemoveSource(AudioSource source)
	{
		sources.Remove(source);
	}
}
