using UnityEngine;

// Required beside PlayAudio on the LevelManager; nothing in the code asks it to do anything
public class StopAudio : MonoBehaviour
{
}
