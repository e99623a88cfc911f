using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// The boot screen of the "OTA" scene: download progress, "please wait", popups, then the game scene
public class OTAUIController : MonoBehaviour
{
	public enum DisplayTypes
	{
		Progress,
		PleaseWait,
	}

	public static OTAUIController Instance;

	[SerializeField]
	private string GameSceneName = "Game";

	[SerializeField]
	private GameObject ProgressHierarchy;
	[SerializeField]
	private Text MessageText;
	[SerializeField]
	private Image ProgressBar;
	[SerializeField]
	private Text ProgressText;
	[SerializeField]
	private GameObject PleaseWaitHierarchy;
	[SerializeField]
	private PopupWindowUI Popup;

	void Awake()
	{
		Instance = this;
	}

	public void SetDisplayType(DisplayTypes type)
	{
		ProgressHierarchy.SetActive(type == DisplayTypes.Progress);
		PleaseWaitHierarchy.SetActive(type == DisplayTypes.PleaseWait);
	}

	public void ShowOTAProgress(string message, float progress, string progressText)
	{
		SetDisplayType(DisplayTypes.Progress);
		MessageText.text = message;
		ProgressBar.fillAmount = progress;
		ProgressText.text = progressText;
	}

	// The popup's button closes it and runs the callback
	public void ShowPopupMessage(PopupMessageBase.PopupInfo info, Action callback)
	{
		Popup.SetDismissCallback(callback);
		Popup.PopupOrQueue(info);
	}

	public void LoadGameScene()
	{
		SceneManager.LoadScene(GameSceneName);
	}
}
