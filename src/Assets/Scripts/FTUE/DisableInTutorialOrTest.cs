/*
 * Disables the object in tutorial mode and also in test mode.
 */
using UnityEngine;

public class DisableInTutorialOrTest : DisableInTutorial {

	public override bool ShouldBeDisabled() {
		return LevelManager.Instance.IsInTutorialMode() || LevelManager.Instance.IsInTestMode();
	}
}
