/*
 * Tracks which perks are active in a static flag array, prices them from the cost table, and gates
 * a once-per-day free perk through a PlayerPrefs timestamp.
 */
using UnityEngine;

public class Perks
{
	public enum Types
	{
		Shield,
		StartWithWeapon,
		DoubleAmmo,
		DoubleCash,
	}

	private const string DailyPerkPlayerPrefsKey = "DailyPerkLastUsedDay";
	private const string DailyPerkNotificationMessage = "Your daily free Survival Gear perk is ready to claim!\nCome back, and Run from Dusk till Dawn!";
	private static bool[] PerkBools = new bool[System.Enum.GetValues(typeof(Types)).Length];
	/// <summary>
	/// Chosen once when the class initializes, from the day of the month modulo the perk count; day
	/// 14 gives 14 % 4 = 2, which is DoubleAmmo.
	/// </summary>
	public static Types DailyPerk = (Types)(System.DateTime.Now.Day % System.Enum.GetValues(typeof(Types)).Length);


	public static int GetCost(Types type)
	{
		return InGameCosts.AllCostsFromCSV["Perk" + type].CostCoins;
	}


	public static void Set(Types type, bool enabled) { PerkBools[(int)type] = enabled; }

	public static bool Get(Types type) { return PerkBools[(int)type]; }


	/// <summary>
	/// The stored value is a time one day after the last use. With no value, or one that cannot be
	/// parsed, TryParse leaves 0, which decodes to DateTime.MinValue, so the perk reads as
	/// available.
	/// </summary>
	public static bool IsDailyPerkAvailable()
	{
		string lastUsedDayString = PlayerPrefs.GetString(DailyPerkPlayerPrefsKey);
		
		long lastUsedDayLong; long.TryParse(lastUsedDayString, out lastUsedDayLong);
		System.DateTime lastUsedDay = System.DateTime.FromBinary(lastUsedDayLong);

		return lastUsedDay < System.DateTime.Now;
	}

	public static void SetDailyPerkUsed()
	{
		System.DateTime tomorrow = System.DateTime.Now.AddDays(1);
		PlayerPrefs.SetString(DailyPerkPlayerPrefsKey, tomorrow.ToBinary().ToString());
		PlayerPrefs.Save();
	}


	public static void Reset()
	{
		for (int i = 0; i < PerkBools.Length; ++i)
			PerkBools[i] = false;
	}

	public static bool AreAnyPerksSet()
	{
		for (int i = 0; i < PerkBools.Length; ++i)
			if (PerkBools[i])
				return true;

		return false;
	}

	public static int CalcCoins(int baseAmount)
	{
		return Get(Types.DoubleCash) 
			? baseAmount * 2 
			: baseAmount;
	}
}
