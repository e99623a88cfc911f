using UnityEngine;

public class EnableDisableInTutorial : MonoBehaviour {

	// This scripts enables or disables the given objects depending on tutorial mode
	[SerializeField]
	private GameObject[] EnableOnlyInTutorial;
	[SerializeField]
	private GameObject[] DisableInTutorial;

	/// <summary>
	/// Runs on every enable, so objects follow the tutorial mode of that moment. Both arrays must
	/// be assigned; an empty array does nothing.
	/// </summary>
	void OnEnable() {
		// Enable and disable accordingly
		for (int i = 0; i < EnableOnlyInTutorial.Length; i++) {
			EnableOnlyInTutorial[i].SetActive(LevelManager.Instance.IsInTutorialMode());
		}

		for (int i = 0; i < DisableInTutorial.Length; i++) {
			DisableInTutorial[i].SetActive(!LevelManager.Instance.IsInTutorialMode());
		}
	}
}
