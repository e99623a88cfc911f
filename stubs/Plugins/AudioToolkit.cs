// Stand-in for the ClockStone Audio Toolkit (AudioController, AudioCategory, AudioItem, AudioObject): plays and stops items by name without sound, logging each item played.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioController : MonoBehaviour
{
	public AudioCategory[] AudioCategories = new AudioCategory[0];

	// names of the items played and not yet stopped, in the order they started (no clips: nothing ends by itself)
	[NonSerialized]
	public List<string> PlayingItems = new List<string>();

	private static AudioController instance;
	public static AudioController Instance
	{
		get
		{
			if (instance == null)
				instance = FindObjectOfType<AudioController>();
			return instance;
		}
	}

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	// logs the item played: what the player would hear
	public static AudioObject Play(string audioID)
	{
		if (Instance == null)
			return null;
		Debug.Log("Audio: " + audioID);
		if (!Instance.PlayingItems.Contains(audioID))
			Instance.PlayingItems.Add(audioID);
		return new AudioObject(audioID);
	}

	public static bool Stop(string audioID)
	{
		return Instance != null && Instance.PlayingItems.Remove(audioID);
	}

	public static void StopCategory(string category, float fadeOut)
	{
		AudioCategory cat = GetCategory(category);
		if (cat == null || cat.AudioItems == null)
			return;
		foreach (AudioItem item in cat.AudioItems)
			Instance.PlayingItems.Remove(item.Name);
	}

	// stores the value set; what the category plays at is that value times VolumeControl.VolumeModifiers (GetCategoryVolume)
	public static void SetCategoryVolume(string category, float volume)
	{
		AudioCategory cat = GetCategory(category);
		if (cat == null)
		{
			Debug.LogWarning("No audio category with name " + category);
			return;
		}
		cat.Volume = volume;
	}

	public static float GetCategoryVolume(string category)
	{
		AudioCategory cat = GetCategory(category);
		if (cat == null)
			return 0f;
		float modifier;
		if (!VolumeControl.VolumeModifiers.TryGetValue(category, out modifier))
			modifier = 1f;
		return cat.Volume * modifier;
	}

	// the items come from the AudioController's data in the scene; an item it does not list is made on first use
	public static AudioItem GetAudioItem(string audioID)
	{
		if (Instance == null)
			return null;
		foreach (AudioCategory cat in Instance.AudioCategories)
		{
			if (cat.AudioItems == null)
				continue;
			foreach (AudioItem item in cat.AudioItems)
			{
				if (item.Name == audioID)
					return item;
			}
		}
		AudioItem unlisted;
		if (!Instance.unlistedItems.TryGetValue(audioID, out unlisted))
		{
			unlisted = new AudioItem { Name = audioID };
			Instance.unlistedItems.Add(audioID, unlisted);
		}
		return unlisted;
	}

	[NonSerialized]
	private Dictionary<string, AudioItem> unlistedItems = new Dictionary<string, AudioItem>();

	private static AudioCategory GetCategory(string name)
	{
		if (Instance == null)
			return null;
		foreach (AudioCategory cat in Instance.AudioCategories)
		{
			if (cat.Name == name)
				return cat;
		}
		return null;
	}
}

[Serializable]
public class AudioCategory
{
	public string Name;
	public float Volume = 1f;
	public AudioItem[] AudioItems = new AudioItem[0];
}

[Serializable]
public class AudioItem
{
	public string Name;
	internal int _lastChosen = -1;
}

public class AudioObject
{
	public string audioID;

	public AudioObject(string audioID)
	{
		this.audioID = audioID;
	}
}
