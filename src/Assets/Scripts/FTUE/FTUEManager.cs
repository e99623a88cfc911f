/*
 * Tracks one-time first-use popups and tutorial completion through PlayerPrefs flags. Each FTUE's
 * flag key is the prefix plus the enum name, so FTUEs.Armory uses "FTUEDisplayed_Armory".
 * PopupFTUEIfNecessary queues the popup and sets the flag at once, so a second call shows nothing,
 * but the flag is only written to disk when the popup is dismissed.
 */
using System;
using UnityEngine;

public class FTUEManager {
	public enum FTUEs {
		None,
		MainNav,
		Armory,
		Perks
	}

	[Serializable]
	public class FTUEInfo {
		public FTUEs FTUE;
		public PopupMessageBase.PopupInfo PopupMessage;
	}

	// Various keys
	private const string TutorialFinishedKey = "FTUETutorialFinished";
	private const string PlayerPrefsKey = "FTUEDisplayed_";

	public static void PopupFTUEIfNecessary(FTUEInfo info) {
		if (PlayerPrefs.GetInt(PlayerPrefsKey + info.FTUE, 0) == 0) {
			FromDuskUIManager.Instance.PopupWindow.SetDismissCallback(FTUEDismissedCallback);
			FromDuskUIManager.Instance.PopupWindow.PopupOrQueue(info.PopupMessage);
			PlayerPrefs.SetInt(PlayerPrefsKey + info.FTUE, 1);
		}
	}

	private static void FTUEDismissedCallback() {
		PlayerPrefs.Save();
	}

	public static bool IsTutorialFinished() {
		// Check our prefs
		return PlayerPrefs.GetInt(TutorialFinishedKey, 0) == 1;
	}

	/// <summary>
	/// Writes and saves the flag that IsTutorialFinished reads back as 1.
	/// </summary>
	public static void SetTutorialFinished() {
		PlayerPrefs.SetInt(TutorialFinishedKey, 1);
		PlayerPrefs.Save();
		UpsightHandler.TrackEvent("FTUE.Complete");
	}
}
