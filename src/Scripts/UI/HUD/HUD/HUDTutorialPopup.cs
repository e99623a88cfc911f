using UnityEngine;
using UnityEngine.UI;

// Tutorial text shown over the game while it waits for the player
public class HUDTutorialPopup : MonoBehaviour
{
	public Text MainTextLabel;
}
