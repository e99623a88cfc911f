/*
 * Tracks the rate-us prompt with the "RateState" PlayerPrefs integer. Values below 2 mean the
 * prompt should show, and both button handlers write values that stop it.
 */
using UnityEngine;

public class UIShouldShowRateUsPanel : MonoBehaviour
{
	public static bool ShouldShowRateUsPanel()
	{
		// GetInt returns 0 when the key is unset, so a fresh install shows the panel.
		int playerPrefValue = PlayerPrefs.GetInt("RateState");
		if (playerPrefValue < 2)
		{
            return true;
		}

		return false;
	}

    public void RateUsClick()
    {
		PlayerPrefs.SetInt("RateState", 3);
    }

	public void NoRateClick()
	{
		PlayerPrefs.SetInt("RateState", 2);
	}
	
	public void DisableScreen()
	{
        PanelManager.Instance.DisableScreen(PanelID.RateUs);
	}
}
