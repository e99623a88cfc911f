using System;
using System.Collections.Generic;
using UnityEngine;

// The front end's popup window, with the unlock messages
public class PopupWindowUI : PopupMessageBase
{
	private Action DismissCallback;
	private Action NextDismissCallback;
	private Queue<Action> QueuedDismissCallbacks = new Queue<Action>();

	public void PopupOrQueueCharacterUnlock(Player.Characters character)
	{
		PopupOrQueueUnlock("CHARACTER UNLOCKED", Player.Instance.GetCharacterName(character, true).ToUpper());
	}

	public void PopupOrQueueWeaponUnlock(Weapon.WeaponNames weapon)
	{
		PopupOrQueueUnlock("WEAPON UNLOCKED", Weapon.GetName(weapon));
	}

	public void PopupOrQueueEnvironmentUnlock(LevelManager.Environments environment)
	{
		PopupOrQueueUnlock("LOCATION UNLOCKED", environment.ToString().ToUpper());
	}

	private void PopupOrQueueUnlock(string title, string name)
	{
		PopupOrQueue(new PopupInfo(title, null, "YOU HAVE UNLOCKED " + name + "!", "OK", Containers.Default));
	}

	// The callback runs once, when the next popup shown or queued is closed
	public void SetDismissCallback(Action callback)
	{
		NextDismissCallback = callback;
	}

	public override void PopupOrQueue(PopupInfo info)
	{
		if (WillQueue)
		{
			QueuedDismissCallbacks.Enqueue(NextDismissCallback);
		}
		else
		{
			DismissCallback = NextDismissCallback;
		}
		NextDismissCallback = null;
		base.PopupOrQueue(info);
	}

	public override void Dismiss()
	{
		Action callback = DismissCallback;
		DismissCallback = QueuedDismissCallbacks.Count > 0 ? QueuedDismissCallbacks.Dequeue() : null;
		base.Dismiss();
		if (callback != null)
		{
			callback();
		}
	}
}
