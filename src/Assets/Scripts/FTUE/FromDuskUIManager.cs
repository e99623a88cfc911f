using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class FromDuskUIManager : MonoBehaviour {

	public static FromDuskUIManager Instance;

	// The render layer of the 3D UI
	private const int UI3DLayer = (int)Layers.UI3D;

	// UI variables
	[SerializeField]
	private Camera UICamera;

	public EORController EORControllerMain;
	public EORController EORControllerTutorial;
	public UICharacterList CharacterList;
	public PopupWindowUI PopupWindow;
	public UIIAPController IAPController;
	public UIArmoryController ArmoryController;
	public UIReviveController ReviveController;

	private List<HUDCharacterBase> CharacterScripts = new List<HUDCharacterBase>();

	void Awake() {
		// Yay singleton!
		Instance = this;
	}

	// This method registers a given game object as affected by a character change.
	// Registering lets the UIManager notify it when it does, so you can reload any textures/etc.
	public void RegisterCharacterBase(HUDCharacterBase charScript) {
		if (!CharacterScripts.Contains(charScript)) {
			CharacterScripts.Add(charScript);
		}
	}

	public void UnregisterCharacterBase(HUDCharacterBase charScript) {
		if (CharacterScripts.Contains(charScript)) {
			CharacterScripts.Remove(charScript);
		}
	}

	// Makes all registered scripts update their UIs
	public void RefreshCharacterRelatedUI() {
		for (int i = 0; i < CharacterScripts.Count; i++) {
			CharacterScripts[i].CharacterChanged();
		}
	}

	public void PopupEORScreen() {
		// Before proceeding, save all our current stats
		List<GameStats.Ints> newRecordsInt;
		List<GameStats.Floats> newRecordsFloat;
		GameStats.RunEnded(out newRecordsInt, out newRecordsFloat);

		EORControllerMain.EnableHierarchy();
		EORControllerMain.SetNewRecordDistanceEnabled(newRecordsFloat.Contains(GameStats.Floats.DistanceRun));

		PanelManager.Instance.Transition(PanelID.EOR, "FailedInitial");

		// SFX
		AudioController.Play("UI_Fail");
		AudioController.StopCategory("MUSIC", 1f);
		AudioController.StopCategory("PLAYER", 1f);

		// Prevent the player from moving
		Player.Instance.SetSpeedBehaviour(Player.Speeds.Idle, Player.SpeedChangeTypes.SmoothChange);
		Player.Instance.SetSwipingDisabled();
	}

	public void PopupEORTutorialScreen() {
		// Before proceeding, save all our current stats
		GameStats.Save();

		// SFX
		AudioController.Play("UI_Success");
		AudioController.StopCategory("MUSIC", 1f);
		AudioController.StopCategory("PLAYER", 1f);

		// Prevent the player from moving
		Player.Instance.SetSpeedBehaviour(Player.Speeds.Idle, Player.SpeedChangeTypes.SmoothChange);
		Player.Instance.SetSwipingDisabled();
		StartCoroutine(EnableEORTutorialScreenAfterDelay(1.5f));
	}

	private IEnumerator EnableEORTutorialScreenAfterDelay(float duration) {
		yield return new WaitForSeconds(duration);
		PanelManager.Instance.EnableScreen(PanelID.EORTutorial);
	}

	public void PopupIAPMessage(bool success, string errorMessage = "") {
		string header = success ? "PURCHASE SUCCESSFUL!" : "PURCHASE FAILED!";
		string extra = success ? "THANK YOU FOR YOUR PURCHASE!" : errorMessage;

		PopupWindow.PopupOrQueue(new PopupMessageBase.PopupInfo(
			header,
			null,
			extra,
			"OK",
			PopupMessageBase.Containers.SmallMessage
		));
	}

	// Enables/disables the UI 3D render layer
	public void SetUI3DVisible(bool visible) {
		if (visible) {
			UICamera.cullingMask = UICamera.cullingMask | 1 << UI3DLayer;
		} else {
			UICamera.cullingMask = UICamera.cullingMask & ~(1 << UI3DLayer);
		}
	}
}
