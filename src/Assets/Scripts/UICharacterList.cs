using System;
using System.Collections.Generic;
using UnityEngine;

// The character select list: one button per character, made from a prefab
public class UICharacterList : MonoBehaviour
{
	[SerializeField]
	private GameObject CharacterButtonPrefab;

	// Portrait and background of each character, in the order of Player.Characters
	[SerializeField]
	private UIToggleButtonCharacterSelect.CharacterInfo[] CharacterInfos;

	private List<UIToggleButtonCharacterSelect> CharacterButtons = new List<UIToggleButtonCharacterSelect>();

	// After every Awake, as Populate needs the Player and the loaded goals
	void Start()
	{
		foreach (Player.Characters character in Enum.GetValues(typeof(Player.Characters)))
		{
			GameObject buttonObj = GameObject.Instantiate(CharacterButtonPrefab);
			buttonObj.name = "Character_" + character;
			buttonObj.transform.SetParent(transform, false);
			CharacterButtons.Add(buttonObj.GetComponent<UIToggleButtonCharacterSelect>());
		}

		Unlockables.Characters.UnlockedChangedEvent -= UnlockablesChangeCallback;
		Unlockables.Characters.UnlockedChangedEvent += UnlockablesChangeCallback;
		UnlockablesChangeCallback();
	}

	void OnEnable()
	{
		for (int i = 0; i < CharacterButtons.Count; i++)
		{
			CharacterButtons[i].SetInitialState();
		}
	}

	void OnDestroy()
	{
		Unlockables.Characters.UnlockedChangedEvent -= UnlockablesChangeCallback;
	}

	void UnlockablesChangeCallback()
	{
		for (int i = 0; i < CharacterButtons.Count; i++)
		{
			CharacterButtons[i].Populate((Player.Characters)i, CharacterInfos[i]);
			CharacterButtons[i].SetInitialState();
		}
	}
}
