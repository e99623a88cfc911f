/*
 * Keeps lifetime counters for gameplay events and two float measures. Each is stored as one
 * overall total plus one total per player character and persisted to PlayerPrefs as
 * colon-separated strings. Load must run before any Add or Get, because the value arrays hold no
 * StatsValue objects until it fills them. RunStarted snapshots every total so GetThisRun can
 * return the difference. RunEnded compares those per-run differences with stored bests, writes any
 * new records and then saves all totals.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;


public class GameStats
{
	/// <summary>
	/// Totals are stored under PlayerPrefsKey plus the enum member name, and bests under
	/// PlayerPrefsRecordKey plus the name.
	/// </summary>
	private const string PlayerPrefsKey = "GameStats_";
	private const string PlayerPrefsRecordKey = "GameStats_Best_";

	public enum Ints
	{
		BulletTimeJumps,
		CoinsCollected,
		DamageTaken,
		DoorBashes,
		Kills,
		KillsHeavy,
		KillsInCover,
		KillsShotWhileRunning,
		KillsWithChainsaw,
		KillsWithStakehammer,
		ItemsCollected,
		MeleesDown,
		MeleesSide,
		MeleesUp,
		ShieldsUsed,
		WeaponsCollected,
	}
	
	public enum Floats
	{
		DistanceRun,
		DurationRun,
	}

	/// <summary>
	/// One slot holds the overall total and one slot is kept per character. In saved strings, index
	/// 0 is the total and character c is at index (int)c + 1.
	/// </summary>
	private static readonly int TotalAmountsPerValue = System.Enum.GetValues(typeof(Player.Characters)).Length + 1;
	private static StatsValue<int>[] IntValues = new StatsValue<int>[System.Enum.GetValues(typeof(Ints)).Length];
	private static StatsValue<float>[] FloatValues = new StatsValue<float>[System.Enum.GetValues(typeof(Floats)).Length];


	#region Getting/Setting values
	/// <summary>
	/// Ignored in tutorial mode. Otherwise the amount is added to the overall total and to the
	/// current character's total, and Goals is asked to re-check on the next frame; only integer
	/// stats trigger that re-check.
	/// </summary>
	public static void Add(Ints intStatID, int amount = 1)
	{
		if (LevelManager.Instance.IsInTutorialMode())
			return;

		IntValues[(int)intStatID].Amount += amount;
		IntValues[(int)intStatID].AmountsAsCharacters[(int)Player.Instance.CurrentCharacter] += amount;
		Goals.CheckAllOnNextFrame = true;
	}

	public static void Add(Floats floatStatsID, float amount)
	{
		if (LevelManager.Instance.IsInTutorialMode())
			return;

		FloatValues[(int)floatStatsID].Amount += amount;
		FloatValues[(int)floatStatsID].AmountsAsCharacters[(int)Player.Instance.CurrentCharacter] += amount;
	}

	public static int Get(Ints intID)
	{
		return IntValues[(int)intID].Amount;
	}

	/// <summary>
	/// A null character returns the overall total.
	/// </summary>
	public static int Get(Ints intID, Player.Characters? character)
	{
		return !character.HasValue 
			? Get(intID) 
			: IntValues[(int) intID].AmountsAsCharacters[(int)character.Value];
	}

	/// <summary>
	/// Until RunStarted is called after Load, RunStartAmount is the default 0, so this returns the
	/// lifetime total.
	/// </summary>
	public static int GetThisRun(Ints intID)
	{
		StatsValue<int> statsValue = IntValues[(int)intID];
		return statsValue.Amount - statsValue.RunStartAmount;
	}

	/// <summary>
	/// PlayerPrefs returns 0 when no best has been stored.
	/// </summary>
	public static int GetBest(Ints intID)
	{
		return PlayerPrefs.GetInt(PlayerPrefsRecordKey + intID);
	}

	public static float Get(Floats floatID)
	{
		return FloatValues[(int)floatID].Amount;
	}

	public static float Get(Floats floatID, Player.Characters? character)
	{
		return !character.HasValue
			? Get(floatID)
			: FloatValues[(int)floatID].AmountsAsCharacters[(int)character.Value];
	}

	public static float GetThisRun(Floats floatID)
	{
		StatsValue<float> statsValue = FloatValues[(int)floatID];
		return statsValue.Amount - statsValue.RunStartAmount;
	}

	public static float GetBest(Floats floatID)
	{
		return PlayerPrefs.GetFloat(PlayerPrefsRecordKey + floatID);
	}
	#endregion


	#region Run management

	public static void RunStarted()
	{
		for (int i = 0; i < IntValues.Length; ++i)
			IntValues[i].RunStartAmount = IntValues[i].Amount;
		for (int i = 0; i < FloatValues.Length; ++i)
			FloatValues[i].RunStartAmount = FloatValues[i].Amount;
	}

	/// <summary>
	/// A stat becomes a record only if this run strictly beats the stored best. With no best stored
	/// it reads as 0, so zero-valued runs never count. Example: a stored best of 12 and a run of 15
	/// writes 15 and lists the stat. Save runs last and flushes both the records and the totals.
	/// </summary>
	public static void RunEnded(out List<Ints> newIntRecords, out List<Floats> newFloatRecords)
	{
		newIntRecords = new List<Ints>();
		foreach (Ints stat in System.Enum.GetValues(typeof(Ints)))
		{
			int thisRun = GetThisRun(stat);
			if (PlayerPrefs.GetInt(PlayerPrefsRecordKey + stat) < thisRun)
			{
				PlayerPrefs.SetInt(PlayerPrefsRecordKey + stat, thisRun);
				newIntRecords.Add(stat);
			}
		}
		
		newFloatRecords = new List<Floats>();
		foreach (Floats stat in System.Enum.GetValues(typeof(Floats)))
		{
			float thisRun = GetThisRun(stat);
			if (PlayerPrefs.GetFloat(PlayerPrefsRecordKey + stat) < thisRun)
			{
				PlayerPrefs.SetFloat(PlayerPrefsRecordKey + stat, thisRun);
				newFloatRecords.Add(stat);
			}
		}

		Save();
	}

	#endregion


	#region PlayerPrefs Loading/Saving

	/// <summary>
	/// Rebuilds every StatsValue from PlayerPrefs, replacing in-memory amounts and leaving
	/// RunStartAmount at 0.
	/// </summary>
	public static void Load()
	{
		foreach (Ints stat in System.Enum.GetValues(typeof(Ints)))
		{
			string[] amounts = LoadStringArray(stat.ToString());
			int[] intAmounts = new int[TotalAmountsPerValue];
			for (int i = 0; i < intAmounts.Length; ++i)
			{
				intAmounts[i] = int.Parse(amounts[i]);
			}
			IntValues[(int)stat] = new StatsValue<int>(intAmounts);
		}

		foreach (Floats stat in System.Enum.GetValues(typeof(Floats)))
		{
			string[] amounts = LoadStringArray(stat.ToString());
			float[] floatAmounts = new float[TotalAmountsPerValue];
			for (int i = 0; i < floatAmounts.Length; ++i)
			{
				floatAmounts[i] = float.Parse(amounts[i]);
			}
			FloatValues[(int)stat] = new StatsValue<float>(floatAmounts);
		}
	}

	/// <summary>
	/// Returns TotalAmountsPerValue strings. The stored value split on ':' is used when present and
	/// of the right count; otherwise the result is all "0", with a warning if the count was wrong.
	/// Example with two characters: "7:3:4" gives a total of 7 and character values of 3 and 4,
	/// while "7:3" resets to zeros.
	/// </summary>
	private static string[] LoadStringArray(string playerPrefsSuffix)
	{
		string storedString = PlayerPrefs.GetString(PlayerPrefsKey + playerPrefsSuffix);

		bool storedStringIsValid =
			!string.IsNullOrEmpty(storedString);

		string[] stringAmounts = null;
		if (storedStringIsValid)
		{
			stringAmounts = storedString.Split(':');
			if (stringAmounts.Length != TotalAmountsPerValue)
			{
				Debug.LogWarning(string.Format("Unexpected string length while loading GameStats_: Expected {0} values, got {1}. Combined string = '{2}'. Resetting to zeroes.", TotalAmountsPerValue, stringAmounts.Length, storedString));
				storedStringIsValid = false;
			}
		}

		if (!storedStringIsValid)
		{
			stringAmounts = new string[TotalAmountsPerValue];
			for (int i = 0; i < stringAmounts.Length; ++i)
			{
				stringAmounts[i] = "0";
			}
		}

		return stringAmounts;
	}

	/// <summary>
	/// Writes each stat as its total followed by one ':'-prefixed value per character in enum
	/// order, matching the layout LoadStringArray splits, then flushes PlayerPrefs.
	/// </summary>
	public static void Save()
	{
		System.Text.StringBuilder stringBuilder;

		foreach (Ints stat in System.Enum.GetValues(typeof(Ints)))
		{
			StatsValue<int> statsValue = IntValues[(int)stat];

			stringBuilder = new System.Text.StringBuilder(statsValue.Get().ToString());
			foreach (Player.Characters cha in System.Enum.GetValues(typeof(Player.Characters)))
			{
				stringBuilder.Append(':');
				stringBuilder.Append(statsValue.Get(cha));
			}

			PlayerPrefs.SetString(PlayerPrefsKey + stat, stringBuilder.ToString());
		}

		foreach (Floats stat in System.Enum.GetValues(typeof(Floats)))
		{
			StatsValue<float> statsValue = FloatValues[(int)stat];

			stringBuilder = new System.Text.StringBuilder(statsValue.Get().ToString());
			foreach (Player.Characters cha in System.Enum.GetValues(typeof(Player.Characters)))
			{
				stringBuilder.Append(':');
				stringBuilder.Append(statsValue.Get(cha));
			}
			
			PlayerPrefs.SetString(PlayerPrefsKey + stat, stringBuilder.ToString());
		}

		PlayerPrefs.Save();
	}

	#endregion


	/// <summary>
	/// Amount is the overall total and AmountsAsCharacters holds one total per character.
	/// RunStartAmount is the snapshot of the overall total taken by RunStarted.
	/// </summary>
	private class StatsValue<T>
	{
		public T Amount;
		public T RunStartAmount;
		public T[] AmountsAsCharacters = new T[TotalAmountsPerValue - 1];

		public StatsValue(T[] amounts)
		{
			Set(amounts);
		}

		public T Get()
		{
			return Amount;
		}

		public T Get(Player.Characters character)
		{
			return AmountsAsCharacters[(int) character];
		}

		/// <summary>
		/// Throws unless amounts has exactly TotalAmountsPerValue entries. Entry 0 becomes Amount
		/// and the remaining entries fill the character slots in order.
		/// </summary>
		public void Set(T[] amounts)
		{
			if (amounts.Length != TotalAmountsPerValue)
				throw new UnityException("Unexpected length loading GameStats amount. Expected " + TotalAmountsPerValue + ", got " + amounts.Length);

			Amount = amounts[0];
			for (int i = 0; i < AmountsAsCharacters.Length; ++i)
			{
				AmountsAsCharacters[i] = amounts[i + 1];
			}
		}
	}
}
