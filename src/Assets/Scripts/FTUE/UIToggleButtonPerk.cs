using UnityEngine;
using UnityEngine.UI;

public class UIToggleButtonPerk : UIToggleButton {

	// This scripts handles when an perk button is selected when the player is in the
	// perks area of the nav

	[SerializeField]
	[Header("Perk")]
	private Perks.Types PerkType;
	[SerializeField]
	private GameObject CostHierarchy;
	[SerializeField]
	private Text CostLabel;
	[SerializeField]
	private GameObject FreeLabel;
	[SerializeField]
	private GameObject DailyPerkOverlay;

	[SerializeField]
	private SimpleTotalCounter TotalCounter;

	private int Cost;
	/// <summary>
	/// Static, so it is shared by every perk button. SaveDailyPerkChoice on any instance reads the
	/// same flag.
	/// </summary>
	private static bool DailyPerkSelected;

	/// <summary>
	/// Free only while a daily perk is available and this button's type matches it. Otherwise the
	/// perk is paid.
	/// </summary>
	private bool IsDailyPerk() {
		return Perks.IsDailyPerkAvailable() && PerkType == Perks.DailyPerk;
	}

	protected override bool StartSelected() {
		return Perks.Get(PerkType);
	}

	/// <summary>
	/// The free or paid layout is chosen on each enable, before SetInitialState.
	/// </summary>
	void OnEnable() {
		if (IsDailyPerk()) {
			// This is the daily perk
			CostHierarchy.SetActive(false);
			FreeLabel.SetActive(true);
			DailyPerkOverlay.SetActive(true);

			// Make sure to deselect it otherwise
			DailyPerkSelected = false;
		} else {
			CostHierarchy.SetActive(true);
			FreeLabel.SetActive(false);
			DailyPerkOverlay.SetActive(false);

			// Cache the cost and update the UI
			Cost = Perks.GetCost(PerkType);

			if (CostLabel != null) {
				CostLabel.text = Cost.ToString();
			}
		}

		// Update our UI
		SetInitialState();
	}

	protected override bool SelectRequested() {
		if (IsDailyPerk()) {
			// Daily perks are always free, do not worry
			return true;
		}

		// Only checks the balance. The coins are taken in ButtonJustSelected.
		bool success = Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins) >= Cost;

		if (!success) {
			// Failed to purchase, pop the IAP screen
			PanelManager.Instance.SwitchToScreen(PanelID.Perks, PanelID.IAP);
		}

		return success;
	}

	protected override void ButtonJustSelected() {
		if (IsDailyPerk()) {
			DailyPerkSelected = true;
		} else {
			// You were able to buy this, so debit us
			Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, Cost);
			// The counter moves with the coins: plus Cost here, minus Cost on deselect.
			TotalCounter.Add(Cost);
		}

		// Mark that we have done this
		Perks.Set(PerkType, true);

		// Play sfx
		AudioController.Play("UI_PerkSelect");
	}

	// This method is only called if the button was JustSelected = true
	protected override void ButtonJustDeselected() {
		if (IsDailyPerk()) {
			DailyPerkSelected = false;
		} else {
			// Refund the cost
			Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, Cost);
			TotalCounter.Subtract(Cost);
		}

		// Mark that we have undone this
		Perks.Set(PerkType, false);

		// Play sfx
		AudioController.Play("UI_PerkDeSelect");
	}

	public void SaveDailyPerkChoice() {
		// The daily perk is only marked used if it is still selected at save time. Deselecting it
		// clears the flag.
		if (DailyPerkSelected) {
			Perks.SetDailyPerkUsed();
		}
	}
}
