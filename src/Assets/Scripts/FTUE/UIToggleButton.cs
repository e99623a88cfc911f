using UnityEngine;

public class UIToggleButton : MonoBehaviour {

	// Base of the front end's item buttons (levels, characters, weapons, perks).
	// A press does what the item's unlock state allows: buy it early when locked (with an IAP if it has an IAP
	// price, else with coins), unlock it when available, and select or deselect it when unlocked.

	[Header("State hierarchies")]
	[SerializeField]
	private GameObject LockedHierarchy;
	[SerializeField]
	private GameObject AvailableHierarchy;
	[SerializeField]
	private GameObject UnlockedHierarchy;
	[SerializeField]
	private GameObject SelectedHierarchy;

	protected bool SuccessfulIAPPurhcase;

	private bool IsSelected;

	protected virtual bool HasIAPEarlyUnlock() {
		return false;
	}

	protected virtual string GetIAPProductID() {
		return string.Empty;
	}

	protected virtual Unlockables.States GetUnlockState() {
		return Unlockables.States.Unlocked;
	}

	// Returns true if the item is now unlocked
	protected virtual bool UnlockRequested() {
		return false;
	}

	protected virtual void ProcessUnlock() {
	}

	protected virtual bool StartSelected() {
		return false;
	}

	// Returns true if the item may be selected
	protected virtual bool SelectRequested() {
		return true;
	}

	protected virtual void ButtonJustSelected() {
	}

	protected virtual void ButtonJustDeselected() {
	}

	public void SetInitialState() {
		IsSelected = GetUnlockState() == Unlockables.States.Unlocked && StartSelected();
		ShowState();
	}

	// The Button's onClick calls this
	public void ButtonPressed() {
		switch (GetUnlockState()) {
		case Unlockables.States.Locked:
			if (HasIAPEarlyUnlock()) {
				IAPManager.BuyNonConsumable(GetIAPProductID(), IAPPurchaseSucceeded, IAPPurchaseFailed);
			} else {
				UnlockRequested();
			}
			break;
		case Unlockables.States.Available:
			UnlockRequested();
			break;
		case Unlockables.States.Unlocked:
			if (IsSelected) {
				IsSelected = false;
				ButtonJustDeselected();
			} else if (SelectRequested()) {
				IsSelected = true;
				ButtonJustSelected();
			}
			break;
		}

		ShowState();
	}

	private void IAPPurchaseSucceeded() {
		SuccessfulIAPPurhcase = true;
		ProcessUnlock();
		ShowState();
		FromDuskUIManager.Instance.PopupIAPMessage(true);
	}

	private void IAPPurchaseFailed(string error) {
		FromDuskUIManager.Instance.PopupIAPMessage(false, error);
	}

	private void ShowState() {
		Unlockables.States state = GetUnlockState();
		LockedHierarchy.SetActive(state == Unlockables.States.Locked);
		AvailableHierarchy.SetActive(state == Unlockables.States.Available);
		UnlockedHierarchy.SetActive(state == Unlockables.States.Unlocked);
		SelectedHierarchy.SetActive(IsSelected);
	}
}
