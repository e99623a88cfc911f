using System;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleButtonCharacterSelect : UIToggleButton {

	// This scripts handles when an event button is selected when the player is in the
	// Character anv area of the nav

	[Header("Hierarchy children")]
	[SerializeField]
	private Text CharacterName;
	[SerializeField]
	private Image PortraitImage;
	[SerializeField]
	private Image BackgroundImage;
	[SerializeField]
	private Text CostText;
	[SerializeField]
	private Text IAPCostText;
	[SerializeField]
	private Text ObjectivesUntilAvailableText;

	private Player.Characters Character;
	private CharacterInfo Info;

	// Returns true if the attached label has anything in it, so IAPs should be checked for early completion
	protected override bool HasIAPEarlyUnlock() {
		return !string.IsNullOrEmpty(IAPCostText.text);
	}

	protected override Unlockables.States GetUnlockState() {
		return Unlockables.Characters.GetState(Character);
	}

	protected override bool UnlockRequested() {
		if (InGameCosts.TryPurchase(Character.ToString())) {
			// Success!
			ProcessUnlock();
			UpsightHandler.TrackUnlockCharacter(Character.ToString(), "Currency");
			return true;
		} else {
			// Not enough money, pop the IAP screen
			PanelManager.Instance.SwitchToScreen(PanelID.CharacterSelect, PanelID.IAP);
			return false;
		}
	}

	protected override void ButtonJustSelected() {
		Player.Instance.SetCharacter(Character, false, true);
		PanelManager.Instance.NavigateBack();
	}

	protected override void ProcessUnlock() {
		// Set our state to unlocked locally
		Unlockables.Characters.SetState(Character, Unlockables.States.Unlocked, true);
		Populate(Character, Info);

		if (SuccessfulIAPPurhcase) {
			UpsightHandler.TrackUnlockCharacter(Character.ToString(), "IAP");
		}
	}

	protected override string GetIAPProductID() {
		return "character_" + Character.ToString().ToLower();
	}

	void OnEnable() {
		if (Unlockables.Characters.GetState(Character) == Unlockables.States.Locked) {
			// We're still locked. Show the objective set that will unlock this.
			for (int i = 0; i < GoalCSVReader.AllGoalsFromCSV.Count; i++) {
				if (GoalCSVReader.AllGoalsFromCSV[i].DoesUnlock(Character)) {
					ObjectivesUntilAvailableText.text = "COMPLETE OBJECTIVE SET " + (i + 1);
				}
			}
		}
	}

	// This method should be called once by the parent list immediately after
	// instantiating us so that we know what event we're supposed to display
	public void Populate(Player.Characters character, CharacterInfo info) {
		Character = character;
		Info = info;
		CharacterName.text = Player.Instance.GetCharacterName(Character, true).ToUpper();
		PortraitImage.sprite = Info.PortraitImage;
		BackgroundImage.sprite = Info.BackgroundImage;

		Unlockables.States state = GetUnlockState();

		switch (state) {
		case Unlockables.States.Locked:
			// We're falling back after an incomplete IAP purchases. Show the cost as an IAP everywhere.
			if (HasIAPEarlyUnlock()) {
				IAPCostText.text = IAPManager.GetCostText(GetIAPProductID());
			}

			break;
		case Unlockables.States.Available:
			CostText.text = InGameCosts.AllCostsFromCSV[Character.ToString()].CostCoins.ToString();
			break;
		case Unlockables.States.Unlocked:
			// Do nothing, they're fully unlocked
			break;
		default:
			throw new UnityException("Unhandled Unlock State " + state);
		}

		// This part is after so that it overrides the IAP set
		for (int i = 0; i < GoalCSVReader.AllGoalsFromCSV.Count; i++) {
			if (GoalCSVReader.AllGoalsFromCSV[i].DoesUnlock(Character)) {
				ObjectivesUntilAvailableText.text = "COMPLETE OBJECTIVE SET " + (i + 1);
			}
		}
	}

	[System.Serializable]
	public class CharacterInfo {
		public Sprite PortraitImage;
		public Sprite BackgroundImage;
	}
}
