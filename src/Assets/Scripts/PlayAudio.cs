using UnityEngine;

// Plays Audio Toolkit items by name (the level music)
public class PlayAudio : MonoBehaviour
{
	public void PlayClip(string audioId)
	{
		AudioController.Play(audioId);
	}
}
