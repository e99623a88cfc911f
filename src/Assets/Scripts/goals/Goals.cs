using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static tracker of the active goal group. The position is stored as an index into the list plus
/// the number of times the list has wrapped.
/// </summary>
public class Goals
{

	private const string PlayerPrefsKeyListIdx = "Goals_ListIdx";
	private const string PlayerPrefsKeyWrapTimes = "Goals_WrapTimes";
	/// <summary>
	/// Stored as "Goals_GoalStart0" to "Goals_GoalStart2", one key per active goal.
	/// </summary>
	private const string PlayerPrefsKeyGoalStartAmount = "Goals_GoalStart";  // Add index to end of this

	private static int GoalGroupListIdx;
	private static int GoalGroupListWrapTimes;

	/// <summary>
	/// When set, the next Check also tests non-continuous goals, and then the flag is cleared.
	/// </summary>
	public static bool CheckAllOnNextFrame;






	/// <summary>
	/// Must stay 3. The CSV reader fills exactly three goals, and Load, Save and PlayerWasHurt
	/// index that many.
	/// </summary>
	public static readonly int TotalActiveGoals = 3;





	private static List<GoalGroup> AllGoals = new List<GoalGroup>();
	public static GoalGroup CurrentGoalGroup { get; private set; }

	public static int GetCurrentGoalGroupNumber()
	{
		// Keeps counting across wraps, for example 20 groups wrapped twice at index 5 gives 45.
		return (GoalGroupListWrapTimes * AllGoals.Count) + GoalGroupListIdx;
	}










	// ==================== SETUP / CAREER START ==================== \\
	public static void Load()
	{
		// Load the idx that we came up to last time we played
		GoalGroupListIdx = PlayerPrefs.GetInt(PlayerPrefsKeyListIdx);
		// Missing keys read as 0, so a first launch starts at group 0 with no wraps. Both values
		// must be read before RefreshAllGoals uses them.
		GoalGroupListWrapTimes = PlayerPrefs.GetInt(PlayerPrefsKeyWrapTimes);

		// Read the goals from the files
		GoalCSVReader.ReadGoals();

		// Read the start amounts from the saved prefs
		Goals.RefreshAllGoals(true);
		// Runs after RefreshAllGoals has reset the current group, so the saved start amounts are
		// the last ones written.
		for (int i = 0; i < Goals.TotalActiveGoals; i++)
		{
			Goals.CurrentGoalGroup.MyGoals[i].StartAmount = PlayerPrefs.GetInt(PlayerPrefsKeyGoalStartAmount + i);
		}
	}


	public static void Save()
	{
		// Save the idx for next time
		PlayerPrefs.SetInt(PlayerPrefsKeyListIdx, GoalGroupListIdx);
		PlayerPrefs.SetInt(PlayerPrefsKeyWrapTimes, GoalGroupListWrapTimes);

		// Save each goal's start amount, which really only matters for goals that never showed the player their value go from non-zero to zero
		for (int i = 0; i < Goals.TotalActiveGoals; i++)
		{
			PlayerPrefs.SetInt(PlayerPrefsKeyGoalStartAmount + i, Goals.CurrentGoalGroup.MyGoals[i].StartAmount);
		}
	}




	private static void RefreshAllGoals(bool reloadFromCSV)
	{
		// Refresh the CSV List and apply the Repeat Multiplier
		if (reloadFromCSV)
		{
			AllGoals.Clear();
			// Copies references, so AllGoals shares its GoalGroup objects with
			// GoalCSVReader.AllGoalsFromCSV.
			AllGoals.AddRange(GoalCSVReader.AllGoalsFromCSV);
		}
		for (int i = 0; i < AllGoals.Count; i++)
		{
			// Every group gets the current wrap count, not only the active one.
			AllGoals[i].ApplyRepeatMultiplier(GoalGroupListWrapTimes);
		}
		// Refresh all details that depend on the CSV and the Index & Repeat Multiplier
		Goals.CurrentGoalGroup = AllGoals[GoalGroupListIdx];
		Goals.CurrentGoalGroup.Reset();
	}






	// ==================== CHANGING THE GOALS ==================== \\
	public static void MoveToNextGoalGroup()
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>();

		// Reports the list index of the group just completed, taken before the increment and
		// without the wrap count.
		parameters.Add("Set_Number", GoalGroupListIdx);
		UpsightHandler.TrackEvent("Set.Complete", parameters);

		// Move idx along
		GoalGroupListIdx++;

		if (GoalGroupListIdx < AllGoals.Count)
		{
			// We just move along the list once
			Goals.CurrentGoalGroup = AllGoals[GoalGroupListIdx];
		}
		else
		{
			// And loop from the end back to the beginning, multiplying each target by an increasing number of times!
			GoalGroupListIdx = 0;
			GoalGroupListWrapTimes++;

			// Update all the goals
			Goals.RefreshAllGoals(false);
			// On a wrap, the group is reset inside RefreshAllGoals, tagged, and then reset again
			// below.
			Goals.CurrentGoalGroup.TagCurrentAmounts();
		}
		// Reset the group first
		Goals.CurrentGoalGroup.Reset();

		// Make sure we save which group we're now on so we don't revert to the current one if the app crashes now!
		MetaSystem.Save();
		Goals.Save();       // Keeps start amounts which may have changed due to reload = 0 or check on next frame flag

		// Update UI
		if (HUD.Instance != null)
		{
			// Skipped when no HUD instance exists.
			HUD.Instance.TriggerGoalChangedEvent();
		}
	}




	// ==================== MAINTAINING GOALS ==================== \\

	public static void Check()
	{
		// Non-continuous goals are tested only when the flag was set, and one call clears it.
		Goals.CurrentGoalGroup.CheckGoals(Goals.CheckAllOnNextFrame);
		Goals.CheckAllOnNextFrame = false;
	}






	// ==================== UI ==================== \\

	public static int GetObjectivesUntilAvailable(Player.Characters character)
	{
		// Counts the objectives left before reaching a group that unlocks the character: this
		// group's incomplete goals, later groups' incomplete goals until the list wraps, and full
		// group sizes after the wrap. For example, 1 left here plus 3 in the next group gives 4.
		// Returns 9999 if no group matches.
		bool wrapped = false;

		// Add all remaining objectives from this group
		int target = GoalGroupListIdx;
		int sum = AllGoals[target].GetIncompleteGoals();

		// Add all complete objectives from the next group until you get to one that unlocks the character
		while (!AllGoals[target].DoesUnlock(character))
		{
			target++;
			if (target == AllGoals.Count)
			{
				target = 0;
				wrapped = true;
			}
			// A full loop back to the current group without a match gives the 9999 sentinel.
			if (target == GoalGroupListIdx)
			{
				Debug.LogWarning("Could not find goal group that unlocks " + character);
				return 9999;
			}
			if (!wrapped)
			{
				sum += AllGoals[target].GetIncompleteGoals();
			}
			else
			{
				// Groups reached after wrapping will be replayed, so all their goals count.
				sum += AllGoals[target].MyGoals.Length;
			}
		}

		return sum;
	}




	/// <summary>
	/// Same counting as the character overload, applied to the group that unlocks the weapon.
	/// </summary>
	public static int GetObjectivesUntilAvailable(Weapon.WeaponNames weapon)
	{
		bool wrapped = false;

		// Add all remaining objectives from this group
		int target = GoalGroupListIdx;
		int sum = AllGoals[target].GetIncompleteGoals();

		// Add all complete objectives from the next group until you get to one that unlocks the weapon
		while (!AllGoals[target].DoesUnlock(weapon))
		{
			target++;
			if (target == AllGoals.Count)
			{
				target = 0;
				wrapped = true;
			}
			if (target == GoalGroupListIdx)
			{
				Debug.LogWarning("Could not find goal group that unlocks " + weapon);
				return 9999;
			}
			if (!wrapped)
			{
				sum += AllGoals[target].GetIncompleteGoals();
			}
			else
			{
				sum += AllGoals[target].MyGoals.Length;
			}
		}

		return sum;
	}
}
