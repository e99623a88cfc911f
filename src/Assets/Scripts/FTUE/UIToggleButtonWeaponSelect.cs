/*
 * Fills one weapon-list button with the weapon's name, description, image, upgrade-progress bars
 * and prices, and gives the UIToggleButton base its unlock state and store product ID. Populate
 * must run before anything else, because WeaponName drives every lookup here and in OnEnable,
 * which then labels the objective set that unlocks the weapon.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIToggleButtonWeaponSelect : UIToggleButton {

	// This script handles a weapon button in the weapon list

	[SerializeField]
	private Text WeaponNameText;
	[SerializeField]
	private Text WeaponDescriptionText;
	[SerializeField]
	private Image WeaponImage;
	[SerializeField]
	private Image BarDamage;
	[SerializeField]
	private Text AmmoOrDurabilityText;
	[SerializeField]
	private Image BarAmmoOrDurability;
	[SerializeField]
	private Text RateOrRangeText;
	[SerializeField]
	private Image BarRateOrRange;
	[SerializeField]
	private Image BarCritical;
	[SerializeField]
	private Text CostText;
	[SerializeField]
	private Text IAPCostText;
	[SerializeField]
	private Text ObjectivesUntilAvailableText;


	public Weapon.WeaponNames WeaponName { get; private set; }

	protected override Unlockables.States GetUnlockState() {
		return Unlockables.Weapons.GetState(WeaponName);
	}

	protected override string GetIAPProductID() {
		return "weapon_" + WeaponName.ToString().ToLower();
	}

	void OnEnable() {
		// Update the objective set labels
		for (int i = 0; i < GoalCSVReader.AllGoalsFromCSV.Count; i++) {
			// Later matches overwrite earlier ones, so the label names the last matching set,
			// shown one-based: i = 2 gives "COMPLETE OBJECTIVE SET 3". If no set matches, the text
			// is left unchanged.
			if (GoalCSVReader.AllGoalsFromCSV[i].DoesUnlock(WeaponName)) {
				ObjectivesUntilAvailableText.text = "COMPLETE OBJECTIVE SET " + (i + 1);
			}
		}
	}

	// This method should be called once by the parent list immediately after
	// instantiating us so that we know what weapon we're supposed to display
	public void Populate(Weapon.WeaponNames weaponName, UIWeaponList parentList) {
		WeaponName = weaponName;
		WeaponInfo weaponInfo = GameSettings.Instance.GetWeaponInfo(WeaponName);

		WeaponNameText.text = WeaponName.ToString().ToUpper();
		WeaponDescriptionText.text = weaponInfo.Description;
		WeaponImage.sprite = weaponInfo.LargeImage;

		BarDamage.fillAmount = WeaponStats.GetUpgradeProgressDamage(WeaponName);
		BarCritical.fillAmount = WeaponStats.GetUpgradeProgressCritical(WeaponName);

		// Ranged weapons show ammo and rate bars; every other weapon type takes the default branch
		// and shows durability and range instead.
		switch (weaponInfo.WeaponType) {
		case WeaponInfo.WeaponTypes.Ranged:
			AmmoOrDurabilityText.text = "AMMO";
			RateOrRangeText.text = "RATE";

			BarAmmoOrDurability.fillAmount = WeaponStats.GetUpgradeProgressAmmo(WeaponName);
			BarRateOrRange.fillAmount = WeaponStats.GetUpgradeProgressRate(WeaponName);
			break;
		default:
			AmmoOrDurabilityText.text = "DURABILITY";
			RateOrRangeText.text = "RANGE";

			BarAmmoOrDurability.fillAmount = WeaponStats.GetUpgradeProgressDurability(WeaponName);
			BarRateOrRange.fillAmount = WeaponStats.GetUpgradeProgressRange(WeaponName);
			break;
		}

		// The store price is filled in whatever the unlock state.
		IAPCostText.text = IAPManager.GetCostText(GetIAPProductID());

		// Unlocked weapons show the coin cost of their next upgrade and all others the fast-unlock
		// cost. The cost table key is the enum name plus "Upgrade" or "FastUnlock".
		if (GetUnlockState() == Unlockables.States.Unlocked) {
			CostText.text = InGameCosts.AllCostsFromCSV[WeaponName.ToString() + "Upgrade"].CostCoins.ToString();
		} else {
			CostText.text = InGameCosts.AllCostsFromCSV[WeaponName.ToString() + "FastUnlock"].CostCoins.ToString();
		}
	}
}
