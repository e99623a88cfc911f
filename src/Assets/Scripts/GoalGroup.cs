using UnityEngine;

/// <summary>
/// A set of goals that are worked on together and rewarded together. It keeps a per-goal completed
/// flag so the "COMPLETE!" popup fires once per goal.
/// </summary>
public class GoalGroup
{

	public Goal[] MyGoals;
	/// <summary>
	/// Cached only for the popup. AreAllGoalsComplete and GetIncompleteGoals ask the goals
	/// directly.
	/// </summary>
	private bool[] GoalsCompleted;

	private string UnlockCharacter, UnlockWeapon, UnlockEnvironment;







	public GoalGroup(Goal[] goals, int rewardCoins, string unlockCharacter, string unlockWeapon, string unlockEnvironment)
	{
		this.MyGoals = goals;
		this.RewardCoins = rewardCoins;
		this.UnlockCharacter = unlockCharacter;
		this.UnlockWeapon = unlockWeapon;
		this.UnlockEnvironment = unlockEnvironment;
		// Sized by TotalActiveGoals, not goals.Length, so goals must not hold more entries than
		// that or CheckGoals goes out of range.
		this.GoalsCompleted = new bool[Goals.TotalActiveGoals];
	}

	public int RewardCoins { get; private set; }


	public void Reset()
	{
		// Things like number of kills, etc. must start at 0 when this goal begins:
		for (int i = 0; i < this.MyGoals.Length; i++)
		{
			Goal currGoal = this.MyGoals[i];
			currGoal.RefreshCharacterSpecific();
			currGoal.GoalStarted();
			// Seeds the flag from the restarted state, so CheckGoals only pops up goals that
			// complete after this point.
			this.GoalsCompleted[i] = currGoal.IsCompleted();
		}
	}




	/// <summary>
	/// When includeNonContinuous is false, only continuous goals are tested. A popup shows only on
	/// the false-to-true transition.
	/// </summary>
	public void CheckGoals(bool includeNonContinuous)
	{
		for (int i = 0; i < this.MyGoals.Length; i++)
		{
			Goal goal = this.MyGoals[i];
			if (includeNonContinuous || goal.IsContinuous)
			{
				if (!this.GoalsCompleted[i] && goal.IsCompleted())
				{
					this.GoalsCompleted[i] = true;

					HUD.Instance.ShowPopupMessage(new PopupMessageBase.PopupInfo(
						"COMPLETE!", null, goal.Description, string.Empty, PopupMessageBase.Containers.Default));
				}
			}
		}
	}



	// Returns true IF ALL the goals are completed
	public bool AreAllGoalsComplete()
	{
		bool allComplete = true;
		// Stops at the first incomplete goal. An empty group counts as complete.
		for (int i = 0; allComplete && i < this.MyGoals.Length; allComplete &= this.MyGoals[i].IsCompleted(), i++) ;
		return allComplete;
	}

	public int GetIncompleteGoals()
	{
		int sum = 0;
		for (int i = 0; i < this.MyGoals.Length; i++)
		{
			if (!this.MyGoals[i].IsCompleted())
			{
				sum++;
			}
		}
		return sum;
	}




	/// <summary>
	/// repeatTimes is the number of times the group list has wrapped (0 on the first pass).
	/// </summary>
	public void ApplyRepeatMultiplier(int repeatTimes)
	{
		for (int i = 0; i < this.MyGoals.Length; i++)
		{
			this.MyGoals[i].ApplyRepeatMultiplier(repeatTimes);
		}
	}



	// To be called when a new group is moved to incase we've cancelled an in-progress goal and are re-starting it
	// (no "GoalComplete" message will fire and we'll avoid a situation where we start a goal from a non-zero number!)
	public void TagCurrentAmounts()
	{
		// This goal may be one that has been re-loaded from before, in which case we need to
		// re-subtract the stat value from it without the player knowing:
		for (int i = 0; i < this.MyGoals.Length; i++)
		{
			Goal currGoal = this.MyGoals[i];
			currGoal.TagCurrentAmount();
			// Re-seeds the flags after tagging, so goals already met raise no popup.
			this.GoalsCompleted[i] = currGoal.IsCompleted();
		}
	}


	/// <summary>
	/// Restarts only unfinished NoDamage goals, and completed ones keep their state. It indexes up
	/// to TotalActiveGoals, so MyGoals needs at least that many entries.
	/// </summary>
	public void PlayerWasHurt()
	{
		for (int i = 0; i < Goals.TotalActiveGoals; i++)
		{
			Goal currGoal = this.MyGoals[i];
			if ((currGoal.Flags & Goal.FLAG_NO_DAMAGE) != 0 && !currGoal.IsCompleted())
			{
				currGoal.GoalStarted();
			}
		}
	}




	public void GiveReward()
	{
		// Coins
		if (this.RewardCoins != 0)
		{
			// A zero coin reward gives no currency and shows no popup.
			this.RewardCurrency(Inventory.CurrencyTypes.Coins, "COINS", this.RewardCoins);
		}

		// Character
		Player.Characters character;
		// Unlock cells are optional. An empty cell means no unlock of that kind.
		if (this.GetUnlockCharacter(out character))
		{
			// (Only when still locked - ensures doesn't pop up message when unlocking already-unlocked character)
			if (Unlockables.Characters.GetState(character) == Unlockables.States.Locked)
			{
				this.ProcessUnlock(character);
			}
		}

		// Weapon
		Weapon.WeaponNames weapon;
		if (this.GetUnlockWeapon(out weapon))
		{
			// (Only when still locked - ensures doesn't pop up message when unlocking already-unlocked weapon)
			if (Unlockables.Weapons.GetState(weapon) == Unlockables.States.Locked)
			{
				this.ProcessUnlock(weapon);
			}
		}

		// Environment
		LevelManager.Environments environment;
		if (this.GetUnlockEnvironment(out environment))
		{
			// (Only when still locked - ensures doesn't pop up message when unlocking already-unlocked environment)
			if (Unlockables.Environments.GetState(environment) == Unlockables.States.Locked)
			{
				this.ProcessUnlock(environment);
			}
		}

		// Make sure the user isn't told we've gone down, just before we upload all these changes again
		PlayerPrefs.Save();

		// YAY!
		AudioController.Play("UI_Success");
	}



	public bool GetUnlockCharacter(out Player.Characters character)
	{
		// Enum.Parse is case-sensitive and throws ArgumentException if the cell is not a
		// Player.Characters name. When this returns false, the out value is only a placeholder.
		if (!string.IsNullOrEmpty(this.UnlockCharacter))
		{
			character = (Player.Characters)System.Enum.Parse(typeof(Player.Characters), this.UnlockCharacter);
			return true;
		}
		else
		{
			character = Player.Characters.Freddie;
			return false;
		}
	}


	public bool GetUnlockWeapon(out Weapon.WeaponNames weapon)
	{
		// Same rules as GetUnlockCharacter. Dagger is only a placeholder when this returns false.
		if (!string.IsNullOrEmpty(this.UnlockWeapon))
		{
			weapon = (Weapon.WeaponNames)System.Enum.Parse(typeof(Weapon.WeaponNames), this.UnlockWeapon);
			return true;
		}
		else
		{
			weapon = Weapon.WeaponNames.Dagger;
			return false;
		}
	}


	public bool GetUnlockEnvironment(out LevelManager.Environments environment)
	{
		// Same rules as GetUnlockCharacter. Temple is only a placeholder when this returns false.
		if (!string.IsNullOrEmpty(this.UnlockEnvironment))
		{
			environment = (LevelManager.Environments)System.Enum.Parse(typeof(LevelManager.Environments), this.UnlockEnvironment);
			return true;
		}
		else
		{
			environment = LevelManager.Environments.Temple;
			return false;
		}
	}




	private void RewardCurrency(Inventory.CurrencyTypes currencyType, string currencyText, int amount)
	{
		Inventory.Currencies.Add(currencyType, amount);
		FromDuskUIManager.Instance.PopupWindow.PopupOrQueue(new PopupMessageBase.PopupInfo(
			"REWARD", null, "YOU HAVE BEEN AWARDED " + amount + " " + currencyText + "!", "Collect", PopupMessageBase.Containers.SmallMessage)
		);
	}
	private void ProcessUnlock(Player.Characters character)
	{
		Unlockables.Characters.SetState(character, Unlockables.States.Unlocked, true);
		FromDuskUIManager.Instance.PopupWindow.PopupOrQueueCharacterUnlock(character);
		UpsightHandler.TrackUnlockCharacter(character.ToString(), "Natural");
	}
	private void ProcessUnlock(Weapon.WeaponNames weapon)
	{
		Unlockables.Weapons.SetState(weapon, Unlockables.States.Unlocked, true);
		UpsightHandler.TrackUnlockWeapon(weapon.ToString(), "Natural");
		FromDuskUIManager.Instance.PopupWindow.PopupOrQueueWeaponUnlock(weapon);
	}
	private void ProcessUnlock(LevelManager.Environments environment)
	{
		Unlockables.Environments.SetState(environment, Unlockables.States.Unlocked, true);
		FromDuskUIManager.Instance.PopupWindow.PopupOrQueueEnvironmentUnlock(environment);
	}





	/// <summary>
	/// Returns false when the group unlocks no character, so the placeholder from
	/// GetUnlockCharacter never matches.
	/// </summary>
	public bool DoesUnlock(Player.Characters character)
	{
		Player.Characters unlocksCharacter;
		return (this.GetUnlockCharacter(out unlocksCharacter) && unlocksCharacter == character);
	}

	public bool DoesUnlock(Weapon.WeaponNames weapon)
	{
		Weapon.WeaponNames unlocksWeapon;
		return (this.GetUnlockWeapon(out unlocksWeapon) && unlocksWeapon == weapon);
	}

	public bool DoesUnlock(LevelManager.Environments environment)
	{
		LevelManager.Environments unlocksEnvironment;
		return (this.GetUnlockEnvironment(out unlocksEnvironment) && unlocksEnvironment == environment);
	}
}
