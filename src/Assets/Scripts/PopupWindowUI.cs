using System;
using UnityEngine;

// The front end's popup window, with the unlock messages
public class PopupWindowUI : PopupMessageBase
{
	private Action DismissCallback;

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

	// The callback runs once, when the popup is next closed
	public void SetDismissCallback(Action callback)
	{
		DismissCallback = callback;
	}

	public override void Dismiss()
	{
		Action callback = DismissCallback;
		DismissCallback = null;
		base.Dismiss();
		if (callback != null)
		{
			callback();
		}
	}
}
