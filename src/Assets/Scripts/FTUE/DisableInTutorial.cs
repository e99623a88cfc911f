using UnityEngine;

public class DisableInTutorial : MonoBehaviour {

	// This scripts disables the given gameobject when the player is in the tutorial event.
	// Useful for things like set clocks and decorations

	// The pre-init value of our active state
	private bool? OriginalActiveState = null;

	// Virtual so it can be overridden by child classes
	public virtual bool ShouldBeDisabled() {
		return LevelManager.Instance.IsInTutorialMode();
	}

	// Used to reset and turn on or off this gameobject
	public void Refresh() {
		if (ShouldBeDisabled()) {
			OriginalActiveState = OriginalActiveState ?? gameObject.activeSelf;
			gameObject.SetActive(false);
		} else if (OriginalActiveState != null) {
			gameObject.SetActive(OriginalActiveState == true ? true : false);
		}
	}
}
