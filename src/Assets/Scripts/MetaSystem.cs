/*
 * Coordinates loading, saving and wiping of all persisted progress across Inventory, Unlockables
 * and GameStats. Load reads all three. On a first run, when the SaveDataExists flag reads 0, it
 * grants the starting unlocks, sets the flag and saves. Reset deletes all PlayerPrefs and calls
 * Load, which takes the first-run path again, then reloads goals.
 */
using UnityEngine;

public class MetaSystem
{
    private const string SaveDataExistsKey = "SaveDataExists";

    public static void Load()
    {
        Inventory.Load();
        Unlockables.Load();
        GameStats.Load();

        if (PlayerPrefs.GetInt(SaveDataExistsKey) == 0)
        {
            SetFirstTimeValues();

            PlayerPrefs.SetInt(SaveDataExistsKey, 1);
            Save();
        }
    }

    public static void Save()
    {
        Inventory.Save();
        Unlockables.Save();
        GameStats.Save();
    }

    public static void Reset()
    {
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
        Load();
        Goals.Load();
    }

    private static void SetFirstTimeValues()
    {
        // The true argument saves each granted state to PlayerPrefs immediately.
        Unlockables.Characters.SetState   (Player.Characters.Santanico,       Unlockables.States.Unlocked, true);
        Unlockables.Weapons.SetState       (Weapon.WeaponNames.Stake,          Unlockables.States.Unlocked, true);
        Unlockables.Weapons.SetState       (Weapon.WeaponNames.Pistols,        Unlockables.States.Unlocked, true);
        Unlockables.Environments.SetState  (LevelManager.Environments.Wilderness, Unlockables.States.Unlocked, true);
    }
}
