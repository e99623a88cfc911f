/*
 * Drives a button that plays a rewarded video ad for coins. Enabling it makes the button live only
 * when an ad is ready; otherwise it asks Fyber to load one and turns the button on when the ad
 * arrives. Completing the ad grants rewardAmount coins, saves, logs to Upsight, shows a popup, and
 * preloads the next ad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIWatchAdForCoins : MonoBehaviour
{
    [SerializeField]
    private Text coinTextObject;

    [SerializeField]
    private int rewardAmount = 500;

    void OnEnable()
    {
        // Listeners are cleared first so repeated enables never stack more than one PlayAd
        // handler.
        GetComponent<Button>().onClick.RemoveAllListeners();
        if (FyberManager.IsAdAvailable(FyberPlugin.AdFormat.REWARDED_VIDEO))
        {
            GetComponent<Button>().onClick.AddListener(PlayAd);
            GetComponent<Button>().interactable = true;
            // The first child is shown or hidden together with the button's interactable state.
            transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            GetComponent<Button>().interactable = false;
            transform.GetChild(0).gameObject.SetActive(false);
            // A load is requested only when Fyber is initialised. Otherwise the button stays
            // disabled until the next enable.
            if (FyberManager.IsFyberInitialised())
            { 
                FyberManager.RequestRewardedVideoAd(EnableButtonOnAdReady);
            }

        }
        coinTextObject.text = rewardAmount.ToString();
    }

    void EnableButtonOnAdReady()
    {
        GetComponent<Button>().onClick.RemoveAllListeners();
        GetComponent<Button>().onClick.AddListener(PlayAd);
        GetComponent<Button>().interactable = true;
        transform.GetChild(0).gameObject.SetActive(true);
    }

    void DisableButtonOnAdNotReady()
    {
        GetComponent<Button>().interactable = false;
    }

    public void PlayAd()
    {
        FyberManager.PlayRewardedVideoAd(Reward,  ()=> Debug.Log("User cancelled the ad"));
    }
    
    public void Reward()
    {
        Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, rewardAmount);
        Inventory.Save();
        Dictionary<string, object> coins = new Dictionary<string, object>();
        coins.Add("Coins", rewardAmount);
        UpsightHandler.TrackEvent("Ad_Reward", coins);

        // The popup text interpolates the same rewardAmount that was just added.
        FromDuskUIManager.Instance.PopupWindow.PopupOrQueue(new PopupMessageBase.PopupInfo(
            "Congratulations",
            null,
            "You've been awarded " + rewardAmount + " Blood Money!",
            string.Empty,
            PopupMessageBase.Containers.Default));
        // Disables the button until EnableButtonOnAdReady fires for the preloaded ad.
        GetComponent<Button>().interactable = false;
        GetComponent<Button>().onClick.RemoveAllListeners();
        transform.GetChild(0).gameObject.SetActive(false);
        AudioController.Play("UI_Success");

        //fyber says to preload an ad after the user has watched one
        FyberManager.RequestRewardedVideoAd(EnableButtonOnAdReady);
    }

    void OnDisable()
    {
        // Leaves the button off while hidden; OnEnable decides its state again from ad
        // availability.
        GetComponent<Button>().interactable = false;
    }

}
