/*
 * Loads the "Objectives" design CSV through OTAManager and turns each data row into a GoalGroup of
 * three goals, plus a coin reward and three unlock names. The result is stored in AllGoalsFromCSV.
 * ReadGoals skips the header, blank rows and rows with the wrong column count, then hands each
 * goal cell to CreateGoal. CreateGoal maps the goal name to a Goal subclass, folds the
 * '+'-separated flag names into one uint and calls Populate. Each ReadGoals call builds a fresh
 * list, so callers must read AllGoalsFromCSV only after ReadGoals has run.
 */
using System.Collections.Generic;
using UnityEngine;

public class GoalCSVReader
{

	/// <summary>
	/// Null until ReadGoals first runs; each later call swaps in a new list instead of appending.
	/// </summary>
	public static List<GoalGroup> AllGoalsFromCSV { get; private set; }



	// COLUMNS

	// Keep this enum in sync with the column order in the csv:
	private enum CSVPos
	{
		Goal1,
		Goal1Total,
		Goal1Flags,
		Goal2,
		Goal2Total,
		Goal2Flags,
		Goal3,
		Goal3Total,
		Goal3Flags,
		RewardCoins,
		UnlockCharacter,
		UnlockWeapon,
		UnlockEnvironment
	};





	public static void ReadGoals()
	{
		AllGoalsFromCSV = new List<GoalGroup>();

		// The enum has 13 members, so a row must split into exactly 13 comma-separated fields; a
		// comma inside any cell changes the count and the row is skipped.
		int numColumns = System.Enum.GetValues(typeof(CSVPos)).Length;

		string goalGroupsCSV = OTAManager.Instance.LoadDesignCSVFile("Objectives");
		string[] lines = goalGroupsCSV.Split('\n');

		// Skip the first line! it's just headers
		for (int i = 1; i < lines.Length; i++)
		{
			string line = lines[i];
			// Whitespace-only lines, such as a trailing empty line at the end of the file, are
			// ignored without logging.
			if (string.IsNullOrEmpty(line.Trim()))
			{
				continue;
			}
			string[] cols = line.Split(',');
			// The reported row number is the index into lines, so the header is row 0 and the
			// first data row is row 1.
			if (cols.Length != numColumns)
			{
				Debug.LogError("CSV row " + i + ": Incorrect number of columns (has " + cols.Length + ", expected " + numColumns);
				continue;
			}

			// Create the goals
			Goal[] newGoals = new Goal[Goals.TotalActiveGoals];
			// Each Total cell goes through int.Parse, so an empty or non-numeric total throws and
			// ends the whole read. The flags cell "NoDamage+OneRun" splits into two names, and an
			// empty cell yields one empty string, which CreateGoal ignores.
			newGoals[0] = CreateGoal(cols[(int)CSVPos.Goal1], int.Parse(cols[(int)CSVPos.Goal1Total]), (cols[(int)CSVPos.Goal1Flags].Split('+')), i);
			newGoals[1] = CreateGoal(cols[(int)CSVPos.Goal2], int.Parse(cols[(int)CSVPos.Goal2Total]), (cols[(int)CSVPos.Goal2Flags].Split('+')), i);
			newGoals[2] = CreateGoal(cols[(int)CSVPos.Goal3], int.Parse(cols[(int)CSVPos.Goal3Total]), (cols[(int)CSVPos.Goal3Flags].Split('+')), i);

			// Assign coin rewards to it
			string coins = cols[(int)CSVPos.RewardCoins];
			// An empty coin cell means no coin reward (0) rather than a parse error.
			int coinsVal = string.IsNullOrEmpty(coins) ? 0 : int.Parse(coins);

			// Finish it off
			AllGoalsFromCSV.Add(new GoalGroup(newGoals, coinsVal, cols[(int)CSVPos.UnlockCharacter], cols[(int)CSVPos.UnlockWeapon], cols[(int)CSVPos.UnlockEnvironment]));
		}
	}




	/// <summary>
	/// Throws UnityException on an unknown goal name or flag name, which aborts ReadGoals and
	/// leaves AllGoalsFromCSV holding only the rows read so far.
	/// </summary>
	private static Goal CreateGoal(string goalName, int total, string[] flagsStr, int rowNo)
	{
		// Create the message
		Goal newGoal;
		switch (goalName)
		{
			case "BulletTimeJumps": newGoal = new GoalBulletTimeJumps(); break;
			case "Coins": newGoal = new GoalCoins(); break;
			case "DoorBashes": newGoal = new GoalDoorBashes(); break;
			case "Kills": newGoal = new GoalKills(); break;
			case "KillsHeavy": newGoal = new GoalKillsHeavy(); break;
			case "KillsInCover": newGoal = new GoalKillsInCover(); break;
			case "KillsShotWhileRunning": newGoal = new GoalKillsShotWhileRunning(); break;
			case "KillsWithChainsaw": newGoal = new GoalKillsWithChainsaw(); break;
			case "KillsWithStakehammer": newGoal = new GoalKillsWithStakehammer(); break;
			case "Items": newGoal = new GoalItems(); break;
			case "MeleesDown": newGoal = new GoalMeleesDown(); break;
			case "MeleesSide": newGoal = new GoalMeleesSide(); break;
			case "MeleesUp": newGoal = new GoalMeleesUp(); break;
			case "RunDistance": newGoal = new GoalRunDistance(); break;
			case "RunDuration": newGoal = new GoalRunDuration(); break;
			case "ShieldsUsed": newGoal = new GoalShieldsUsed(); break;
			case "Weapons": newGoal = new GoalWeapons(); break;
			default: throw new UnityException("Unhandled goal type '" + goalName + "' in CSV row " + rowNo);
		}

		// Bit mask the flags
		uint flags = 0;
		// Flag values are summed, so listing the same name twice in one cell adds its value twice.
		for (int i = 0; i < flagsStr.Length; i++)
		{
			switch (flagsStr[i])
			{
				// An empty entry comes from an empty flags cell or from doubled or trailing '+'
				// signs, and adds nothing.
				case "": break;
				case "NoDamage": flags += Goal.FLAG_NO_DAMAGE; break;
				case "NoKills": flags += Goal.FLAG_NO_KILLS; break;
				case "NoCoins": flags += Goal.FLAG_NO_COINS; break;
				case "PlayAsFreddie": flags += Goal.FLAG_USE_FREDDIE; break;
				case "PlayAsSeth": flags += Goal.FLAG_USE_SETH; break;
				case "PlayAsSantanico": flags += Goal.FLAG_USE_SANTANICO; break;
				case "PlayAsRichie": flags += Goal.FLAG_USE_RICHIE; break;
				case "PlayAsKate": flags += Goal.FLAG_USE_KATE; break;
				case "PlayAsRegulator": flags += Goal.FLAG_USE_REGULATOR; break;
				case "OneRun": flags += Goal.FLAG_ONE_RUN; break;
				default: throw new UnityException("Unhandled flag '" + flagsStr[i] + "' in CSV row " + rowNo);
			}
		}

		// Assign properties
		newGoal.Populate(total, flags);
		return newGoal;
	}
}
