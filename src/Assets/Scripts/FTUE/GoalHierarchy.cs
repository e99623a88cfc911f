using UnityEngine;
using UnityEngine.UI;

public class GoalHierarchy : MonoBehaviour {

	// This scripts handles an individual goal on the ObjectivesNav area

	[SerializeField]
	private Text TextLabel;	
	[SerializeField]
	private Image BarImage;
	[SerializeField]
	private Text RemainingAmountLabel;
	[SerializeField]
	private GameObject SkipHierarchy;
	[SerializeField]
	private GameObject CompleteHierarchy;
	[SerializeField]
	private GameObject[] TurnOffIfSkipIsDisabled;
	
	[SerializeField]
	private Text SkipCostText;
	[SerializeField]
	private float BarAnimateSpeed = 0.5f;
	
	private Goal GoalFollowing;
	private float BarProgress;
	private bool SkippingEnabled = false;
	private int SkipCost;
	
	private UIObjectivesList ParentList;

	// Tells this particular hierarchy to sync its bar to the percentage it should theoretically be at,
	// which we can do when all our children goals are inited
	public void PrepareBarAnimation() {
		BarProgress = GoalFollowing.GetTaggedProgress();

		// So that the coins update
		UpdateHUD();
	}

	// Returns true of the toggle is animating and the game cannot continue
	public bool IsAnimating() {
		return enabled; // We toggle this to true while the bar animates
	}

	public void SetParentObjectiveList(UIObjectivesList parentList) {
		ParentList = parentList;
	}

	public void SnapBarProgressNow() {
		BarProgress = GoalFollowing.GetProgress();
	}
	
	public void Populate(Goal goal, bool snapToCurrentProgress, bool skippingEnabled, int skipCost) {
		GoalFollowing = goal;

		TextLabel.text = GoalFollowing.Description;
		SkippingEnabled = skippingEnabled;

		for (int i = 0; i < TurnOffIfSkipIsDisabled.Length; i++) {
			TurnOffIfSkipIsDisabled[i].SetActive(skippingEnabled);
		}

		if (SkippingEnabled) {
			SkipCost = skipCost;
			SkipCostText.text = SkipCost.ToString();
		}

		if (snapToCurrentProgress) {
			SnapBarProgressNow();
		}

		RefreshSkipOrCompleteVisibility();
		UpdateHUD();

		// Disable us by default, we'll enable later if we want to animate
		enabled = false;
	}

	// Goal completed states are handled in Update, so just make sure we're listening for that
	public void StartBarAnimationIfNecessary() {
		if (BarProgress < GoalFollowing.GetProgress() - 0.0001f) {
			enabled = true;
		}
	}

	private void RefreshSkipOrCompleteVisibility() {
		bool goalCompleted = GoalFollowing.IsCompleted();
		SkipHierarchy.SetActive(!goalCompleted);
		CompleteHierarchy.SetActive(goalCompleted);
	}

	public void UpdateHUD() {
		BarImage.fillAmount = BarProgress;
		if (BarProgress > 0.999f) {
			RemainingAmountLabel.text = "COMPLETED!";
		} else {
			RemainingAmountLabel.text = (GoalFollowing.TotalNeeded - GoalFollowing.GetCurrent())
				+ " TO GO!";
		}
	}

	void Update() {
		// The goal either just completed or is in the middle of filling, nothing else
		if (BarProgress < GoalFollowing.GetProgress()) {
			// Increment our bar, and don't wait for any more yet
			BarProgress += BarAnimateSpeed * Time.deltaTime;
		} else {
			// We're done, snap ourselves to full and toggle us off
			BarProgress = GoalFollowing.GetProgress();

			// Tag ourselves so we can repopulate later
			GoalFollowing.TagCurrentAmount();

			// Update our hierarchies
			RefreshSkipOrCompleteVisibility();

			if (GoalFollowing.IsCompleted()) {
				// Upsight
				var eventInfo = new System.Collections.Generic.Dictionary<string, object>();
				eventInfo.Add("Goal", GoalFollowing.Description);
				UpsightHandler.TrackEvent("Goal.Complete", eventInfo);

				// Notify our parent so it can restore all the buttons
				ParentList.ChildGoalJustCompleted();
			}

			// Disable us so we don't waste time
			enabled = false;
		}

		UpdateHUD();
	}

	public void SkipButtonPressed() {
		if (!SkippingEnabled) {
			// If skipping isn't allowed, back out!
			return;
		}
		
		if (GoalFollowing.IsCompleted()) {
			// Already skipped, don't charge the player
			return;
		}
		
		bool success = Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins) >= SkipCost;
		
		if (success) {
			// You were able to buy this, so do the skip
			GoalFollowing.SetComplete();
			RefreshSkipOrCompleteVisibility();

			// Animate the bar to be full
			BarProgress = 1;
			UpdateHUD();

			// Upsight
			var eventInfo = new System.Collections.Generic.Dictionary<string, object>();
			eventInfo.Add("Goal", GoalFollowing.Description);
			UpsightHandler.TrackEvent("Goal.Skipped", eventInfo);
			
			// Subtract our coins
			Inventory.Currencies.Subtract(Inventory.CurrencyTypes.Coins, SkipCost);
			
			// Play SFX
			AudioController.Play("UI_Purchase");

			ParentList.ChildGoalJustCompleted();
		} else {
			// Failed to purchase, switch to the IAP screen
			// We hack the nav history to ensure you can return to the previous screen
			PanelID previousScreen = PanelManager.Instance.IsScreenEnabled(PanelID.EOR) ? PanelID.EOR : PanelID.MainNav;
			PanelManager.Instance.AddScreenToNavHistory(previousScreen);
			PanelManager.Instance.SwitchToScreen(PanelID.Objectives, PanelID.IAP);
			
			// Play SFX
			AudioController.Play("UI_Error");
		}
	}
}
