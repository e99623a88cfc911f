using UnityEngine;
using UnityEngine.UI;

public class EORController : MonoBehaviour {

	// This scripts handles the eor screen that pops up after being killed

	[SerializeField]
	private Animator MainAnimator;
	[SerializeField]
	private string AnimIn;
	[SerializeField]
	private Text OneLinerText;
	[SerializeField]
	private GameObject NewHighScoreHierarchy;

	/// <summary>
	/// A new one-liner is picked on every enable, not only on the first.
	/// </summary>
	void OnEnable() {
		// Role a new oneliner
		if (OneLinerText != null) {
			OneLinerText.text = LocManager.Instance.GetRandomOneLiner();
		}
	}

	public void EnableHierarchy() {
		MainAnimator.Play(AnimIn);
		// Clears the health vignette so it does not stay over the end screen.
		ScreenHealthVignette.Instance.SetHealthVignette(0);
	}

	public void SetNewRecordDistanceEnabled(bool enable) {
		NewHighScoreHierarchy.SetActive(enable);
}

	public void ReturnToFrontend() {
		PanelManager.Instance.TurnOffScreenImmediately(PanelID.EOR); // Disable immediately so the reward presse doesnt' transition back to this
		PanelManager.Instance.TurnOffScreenImmediately(PanelID.EORTutorial); // Disable immediately so the reward presse doesnt' transition back to this
		// Both end screens are turned off first, then the main nav is shown.
		PanelManager.Instance.ReturnToScreen(PanelID.MainNav);
		UILevelList.Instance.RefreshEnvironment();
		// Perk selections are reset before the next run.
		Perks.Reset();
		Player.Instance.PlayIdleAnim();
	}

	public void SetTutorialFinished() {
		FTUEManager.SetTutorialFinished();
	}
}
