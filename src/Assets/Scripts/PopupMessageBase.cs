using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Shows one popup message at a time; the others wait in a queue
public class PopupMessageBase : MonoBehaviour
{
	public enum Containers
	{
		Default,
		SmallMessage,
	}

	[Serializable]
	public class PopupInfo
	{
		public string Title;
		public Sprite Image;
		public string Message;
		public string ButtonText;
		public Containers Container;

		public PopupInfo(string title, Sprite image, string message, string buttonText, Containers container)
		{
			Title = title;
			Image = image;
			Message = message;
			ButtonText = buttonText;
			Container = container;
		}
	}

	// One child hierarchy per Containers value; only the popup's own one is shown
	[SerializeField]
	private GameObject[] ContainerHierarchies = new GameObject[0];
	[SerializeField]
	private Text TitleText;
	[SerializeField]
	private Image PopupImage;
	[SerializeField]
	private Text MessageText;
	[SerializeField]
	private Text ButtonText;

	private Queue<PopupInfo> QueuedPopups = new Queue<PopupInfo>();
	private bool IsShowing;

	// A popup asked for now waits in the queue
	protected bool WillQueue
	{
		get { return IsShowing && gameObject.activeSelf; }
	}

	public virtual void PopupOrQueue(PopupInfo info)
	{
		if (WillQueue)
		{
			QueuedPopups.Enqueue(info);
		}
		else
		{
			Show(info);
		}
	}

	protected virtual void Show(PopupInfo info)
	{
		IsShowing = true;
		gameObject.SetActive(true);

		for (int i = 0; i < ContainerHierarchies.Length; i++)
		{
			ContainerHierarchies[i].SetActive(i == (int)info.Container);
		}

		TitleText.text = info.Title;
		MessageText.text = info.Message;
		ButtonText.text = string.IsNullOrEmpty(info.ButtonText) ? "OK" : info.ButtonText;
		PopupImage.sprite = info.Image;
		PopupImage.gameObject.SetActive(info.Image != null);
	}

	// Closes the popup (its button calls this) and shows the next one
	public virtual void Dismiss()
	{
		IsShowing = false;
		if (QueuedPopups.Count > 0)
		{
			Show(QueuedPopups.Dequeue());
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
