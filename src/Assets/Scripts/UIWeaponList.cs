using System;
using System.Collections.Generic;
using UnityEngine;

// The armory's weapon list: one button per weapon, made from a prefab
public class UIWeaponList : MonoBehaviour
{
	[SerializeField]
	private GameObject WeaponButtonPrefab;

	private List<UIToggleButtonWeaponSelect> WeaponButtons = new List<UIToggleButtonWeaponSelect>();

	// After every Awake, as Populate needs GameSettings and the loaded goals
	void Start()
	{
		// One button per enum value except None, in enum order.
		foreach (Weapon.WeaponNames weapon in Enum.GetValues(typeof(Weapon.WeaponNames)))
		{
			if (weapon == Weapon.WeaponNames.None)
			{
				continue;
			}
			GameObject buttonObj = GameObject.Instantiate(WeaponButtonPrefab);
			buttonObj.name = "Weapon_" + weapon;
			buttonObj.transform.SetParent(transform, false);
			WeaponButtons.Add(buttonObj.GetComponent<UIToggleButtonWeaponSelect>());
		}

		// Subscribed after the buttons exist, so the callback always has a full list to fill.
		Unlockables.Weapons.UnlockedChangedEvent -= UnlockablesChangeCallback;
		Unlockables.Weapons.UnlockedChangedEvent += UnlockablesChangeCallback;
		UnlockablesChangeCallback();
	}

	void OnEnable()
	{
		// On the first enable this runs before Start, while the list is still empty.
		for (int i = 0; i < WeaponButtons.Count; i++)
		{
			WeaponButtons[i].SetInitialState();
		}
	}

	void OnDestroy()
	{
		Unlockables.Weapons.UnlockedChangedEvent -= UnlockablesChangeCallback;
	}

	void UnlockablesChangeCallback()
	{
		for (int i = 0; i < WeaponButtons.Count; i++)
		{
			WeaponButtons[i].Populate((Weapon.WeaponNames)i, this);
			WeaponButtons[i].SetInitialState();
			// The prefab is kept inactive, so the button's OnEnable runs once it knows its weapon
			WeaponButtons[i].gameObject.SetActive(true);
		}
	}
}
