/*
 * Runs the timed revive offer. Enabling it looks up the coin cost for the current revive, mutes
 * the Weapon audio category, and starts a countdown. Update ticks down the number and fill, and it
 * closes the panel for the end-of-run screen when time runs out. Buying a revive stops the
 * countdown and revives the player. TimesRevived persists across enables until Reset clears it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIReviveController : MonoBehaviour
{
    [SerializeField]
    [Header("Timer")]
    private Image TimerFillImage;
    [SerializeField]
    private Text TimerNumberText;

    [Header("Buttons")]
    [SerializeField]
    private Button ButtonReviveCash;
    [SerializeField]
    private Text TextReviveCash;

    [Header("Tuning")]
    [SerializeField]
    private int MaxReviveTimes = 2;
    [SerializeField]
    private float CountdownTime = 5f;

    private int CoinsRequired;
    private float TimeRemaining;
    private int CurrentSeconds;
    /// <summary>
    /// Counts paid revives. It picks the cost key in OnEnable and is checked against MaxReviveTimes
    /// in CanRevive.
    /// </summary>
    private int TimesRevived;
    private bool CountdownActive; 

    public void Reset()
    {
        TimesRevived = 0;
    }

    public bool CanRevive()
    {
        // With the default MaxReviveTimes of 2, revives are allowed while TimesRevived is 0 or 1.
        return TimesRevived < MaxReviveTimes;
    }

    void OnEnable()
    {
        // Builds the key from the revive count, so the first offer looks up "Continue0". A missing
        // key makes the revive cost 0 coins.
        string reviveCoinCostName = "Continue" + TimesRevived;
        if (InGameCosts.AllCostsFromCSV.ContainsKey(reviveCoinCostName))
        {
            InGameCosts.CostInfo costInfo = InGameCosts.AllCostsFromCSV[reviveCoinCostName];
            CoinsRequired   = costInfo.CostCoins;
        }
        else
        {
            CoinsRequired = 0;
        }

        TextReviveCash.text = CoinsRequired.ToString();

        TimeRemaining   = CountdownTime;
        // -1 never matches a displayed second, so the first Update always writes the number and
        // plays the counter sound.
        CurrentSeconds  = -1;
        AudioController.SetCategoryVolume("Weapon", 0f);
        CountdownActive = true;
    }

    void Update()
    {
        if (!CountdownActive)
        {
            return;
        }

        TimeRemaining -= Time.deltaTime;
        // ReviveSkipped sets the time to 0, so the next frame's subtraction drops below zero and
        // lands here.
        if (TimeRemaining < 0)
        {
            TimeRemaining = 0;
            PanelManager.Instance.Transition(PanelID.Revive, "Off");
            FromDuskUIManager.Instance.PopupEORScreen();
        }

        // The display rounds up. For example, 4.3 s left shows 5, 0.2 s shows 1, and the clamped 0
        // also shows 1.
        int displaySeconds = (int) TimeRemaining + 1; //by adding 1 second, it will display 5,4,3,2,1 and skip zero
        if (CurrentSeconds != displaySeconds)
        {
            CurrentSeconds = displaySeconds;
            TimerNumberText.text = CurrentSeconds.ToString();
            AudioController.Play("UI_Counter");
        }
        // The fill shrinks linearly. For example, 2.5 s of a 5 s countdown gives 0.5.
        TimerFillImage.fillAmount = TimeRemaining / CountdownTime;
    }

    public void CashButtonPressed()
    {
        Revive(Inventory.CurrencyTypes.Coins, CoinsRequired);
    }

    public void ReviveSkipped()
    {
        TimeRemaining = 0;
    }

    private void Revive(Inventory.CurrencyTypes currency, int amount)
    {
        // Everything below runs only when Subtract succeeds. Otherwise nothing changes and the
        // countdown keeps running.
        if (Inventory.Currencies.Subtract(currency, amount))
        {
			CountdownActive = false;
            Inventory.Save();
            Player.Instance.Revive();
            TimesRevived++;
            AudioController.Play("UI_Purchase");
            AudioController.StopCategory("Weapon", 0.1f);
            Dictionary<string, object> revive = new Dictionary<string, object>();
            revive.Add("Revive", TimesRevived);
            UpsightHandler.TrackEvent("RunInfo.Death.Revive", revive);
        }
    }
}
