using System.Collections.Generic;
using UnityEngine;

// Pauses the player and every OnTrack of the loaded level (they register themselves)
public class PauseNotifier : MonoBehaviour
{
	public static bool IsPaused { get; private set; }

	private static List<OnTrack> OnTracks = new List<OnTrack>();
	private static List<OnTrack> PausedOnTracks = new List<OnTrack>();

	public static void AddOnTrack(OnTrack onTrack)
	{
		if (!OnTracks.Contains(onTrack))
		{
			OnTracks.Add(onTrack);
		}
	}

	public static void RemoveOnTrack(OnTrack onTrack)
	{
		OnTracks.Remove(onTrack);
		PausedOnTracks.Remove(onTrack);
	}

	public static void Reset()
	{
		OnTracks.Clear();
		PausedOnTracks.Clear();
		IsPaused = false;
	}

	public void Pause()
	{
		IsPaused = true;
		Player.Instance.Pause();

		// Only the running ones: those switched off for good must stay off on Unpause
		for (int i = 0; i < OnTracks.Count; i++)
		{
			if (OnTracks[i].enabled && !PausedOnTracks.Contains(OnTracks[i]))
			{
				OnTracks[i].Pause();
				PausedOnTracks.Add(OnTracks[i]);
			}
		}
	}

	public void Unpause()
	{
		IsPaused = false;
		Player.Instance.Unpause();

		for (int i = 0; i < PausedOnTracks.Count; i++)
		{
			PausedOnTracks[i].Unpause();
		}
		PausedOnTracks.Clear();
	}
}
