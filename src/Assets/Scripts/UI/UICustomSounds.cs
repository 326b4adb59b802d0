using System;
using System.Collections.Generic;
using UnityEngine;

//Manages all custom sounds registered with the UI system through UIRadialOption. It's possible to register a custom sound with more than one UIRadialOption but we don't want to load more than one instance of that AudioClip.
//This class takes control of that, keeps track of how many references their are to an AudioClip, and only deletes the clip when all references are removed.
//To add a reference to a sound call AddClipReference and the UICustomSounds will provide an ID for you to keep identifying the clip with.
//When you want to remove a clip reference call RemoveClipReference, providing the ID that AddClipReference provided you. You will then no longer be able to get access to that AudioClip using the ID.
//Internally we store references in collections that always have the same index. Never add something to one list without adding it to all.
public class UICustomSounds : ScriptableObject
{
	public const string uiCustomSoundsResourcesRelLoc = "CustomSounds";

	/// <summary>
	/// IDs start at 1 and this class only increments the counter, so 0 never names a clip and
	/// removed IDs are not handed out again.
	/// </summary>
	public int lastCustomClipId = 1;
	public List<AudioClip> allCustomClips = new List<AudioClip>();
	public List<int> customClipIds = new List<int>();
	public List<int> customClipRefCounts = new List<int>();

	static UICustomSounds _instance;
	public static UICustomSounds instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = Util.ResourcesLoad(uiCustomSoundsResourcesRelLoc, typeof(UICustomSounds)) as UICustomSounds;
				if(_instance == null)
				{
					// No saved asset found, so this fallback starts with empty lists.
					_instance = ScriptableObject.CreateInstance<UICustomSounds>();
				}
			}
			return _instance;
		}
	}

	public AudioClip GetClip(int ID)
	{
		int index = customClipIds.IndexOf(ID);
		if(index != -1)
		{
			return allCustomClips[index];
		}
		return null;
	}

	public int AddClipReference(AudioClip clip)
	{
		if(clip == null)
		{
			// 0 means no clip; GetClip(0) returns null.
			return 0;
		}
		int index = allCustomClips.IndexOf(clip);
		if(index == -1)
		{
			allCustomClips.Add(clip);
			customClipIds.Add(lastCustomClipId);
			customClipRefCounts.Add(1);
			lastCustomClipId++;
			index = customClipIds.Count - 1;
		}
		else
		{
			customClipRefCounts[index]++;
		}
		return customClipIds[index];
	}

	public void RemoveClipReference(int ID)
	{
		int index = customClipIds.IndexOf(ID);
		if(index != -1)
		{
			// Unknown IDs are ignored. Dropping the last reference removes the same index from all
			// three lists; other clips keep their IDs.
			customClipRefCounts[index]--;
			if(customClipRefCounts[index] == 0)
			{
				allCustomClips.RemoveAt(index);
				customClipIds.RemoveAt(index);
				customClipRefCounts.RemoveAt(index);
			}
		}
	}
}
