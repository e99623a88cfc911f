using System;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleButtonLevelSelect : UIToggleButton {

	// This scripts handles when an event button is selected when the player is in the
	// Events area of the nav

	[SerializeField]
	private Image EventImage;
	[SerializeField]
	private Text TitleText;
	[SerializeField]
	private GameObject NewTag;
	[SerializeField]
	private Material LockedMaterial;
	[SerializeField]
	private Material AvailableMaterial;
	[SerializeField]
	private Text CostText;
	[SerializeField]
	private Text ObjectiveSetUnlockText;

	public UILevelInfo Info { get; private set; }

	protected override Unlockables.States GetUnlockState() {
		return Unlockables.Environments.GetState(Info.Environment);
	}

	protected override bool UnlockRequested() {
		// The cost key is the environment's enum name, the same key Populate uses for the cost
		// text.
		if (InGameCosts.TryPurchase(Info.Environment.ToString())) {
			// Success!
			Unlockables.Environments.SetState(Info.Environment, Unlockables.States.Unlocked, true);
			// Repopulate so the material and texts match the unlocked state.
			Populate(Info);
			return true;
		} else {
			// Not enough money, pop the IAP screen
			PanelManager.Instance.SwitchToScreen(PanelID.LevelSelect, PanelID.IAP);
			// False tells the caller that the unlock did not happen.
			return false;
		}
	}

	protected override void ButtonJustSelected() {
		SetLevel();
		// The level is applied before going back to the previous screen.
		PanelManager.Instance.NavigateBack();
	}

	public void SetLevel() {
		// Update the level manager singleton
		LevelManager.Instance.CurrentLevelInfo.Title = Info.Title;
		LevelManager.Instance.CurrentLevelInfo.Description = Info.Description;
		LevelManager.Instance.CurrentLevelInfo.LevelPrefabName = Info.LevelPrefabName;

		// Update the Scene manager which will update the player
		UISceneManager.Instance.SetEnvironment(Info.Environment, true);
	}

	// This method should be called once by the parent list immediately after
	// instantiating us so that we know what event we're supposed to display
	public void Populate(UILevelInfo missionInfo) {
		Info = missionInfo;

		Unlockables.States state = Unlockables.Environments.GetState(Info.Environment);

		TitleText.text = missionInfo.Title;
		EventImage.sprite = missionInfo.EventImage;

		// Every state except Locked, Available included, gets no material override.
		switch (state) {
		case Unlockables.States.Locked:
			// Set locked material
			EventImage.material = LockedMaterial;
			break;
		default:
			// Unset locked material
			EventImage.material = null;
			break;
		}

		// The cost text is only written for Available. In other states it keeps its previous text.
		if (state == Unlockables.States.Available) {
			CostText.text = InGameCosts.AllCostsFromCSV[Info.Environment.ToString()].CostCoins.ToString();
		}

		// Sets are shown numbered from 1, so index 0 reads "SET 1". If several sets unlock this
		// environment the last one wins; if none does, the text is left as it was.
		for (int i = 0; i < GoalCSVReader.AllGoalsFromCSV.Count; i++) {
			if (GoalCSVReader.AllGoalsFromCSV[i].DoesUnlock(Info.Environment)) {
				ObjectiveSetUnlockText.text = "COMPLETE OBJECTIVE SET " + (i + 1);
			}
		}
	}
}
