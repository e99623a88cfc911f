/*
 * Tracks a Locked, Available or Unlocked state for each character, weapon and environment and
 * persists it in PlayerPrefs. Each category is a static generic Collection keyed by an enum.
 * SetState stores the state, raises UnlockedChangedEvent without arguments and by default saves
 * that key at once. Static Load and Save walk every enum value of each category, and
 * TriggerAllCallbacks raises each collection's event.
 */
using UnityEngine;
using System.Collections.Generic;

public class Unlockables
{
    public enum States
    {
        Locked,
        Available,
        Unlocked,
    }

    public class Collection<T>
    {
        /// <summary>
        /// The event carries no item or state, so listeners must query GetState for what they show.
        /// </summary>
        public delegate void ChangeEvent();
        public event ChangeEvent UnlockedChangedEvent;

        private Dictionary<T, States> Items = new Dictionary<T, States>();

        public void SetState(T item, States unlockState, bool savePlayerPrefs = true)
        {
            if (!Items.ContainsKey(item))
            {
                Items.Add(item, unlockState);
            }
            else
            {
                Items[item] = unlockState;
            }

            // Fires even when the new state equals the old one.
            TriggerCallbackEvent();

            if (savePlayerPrefs)
            {
                // Save(item) writes the key without calling PlayerPrefs.Save; the static Save
                // below does that flush.
                Save(item);
            }
        }

        public void TriggerCallbackEvent()
        {
            if (UnlockedChangedEvent != null)
            {
                UnlockedChangedEvent();
            }
        }

        public States GetState(T item)
        {
            // A key never set reads as Locked.
            return Items.ContainsKey(item) ? Items[item] : States.Locked;
        }

        public string GetPlayerPrefsString(T item)
        {
            // Shares the "Inventory_" prefix with Inventory's collection, but the default ToString
            // gives a different type name. Weapons here and WeaponLevels there get separate keys
            // even though both are keyed by WeaponNames.
            return "Inventory_" + ToString() + "_" + item.ToString();
        }

        public void Load(T item)
        {
            // A missing key reads as 0, which is Locked. Because SetState saves by default,
            // loading writes each key back and fires the event once per key.
            SetState(item, (States)PlayerPrefs.GetInt(GetPlayerPrefsString(item)));
        }

        public void Save(T item)
        {
            PlayerPrefs.SetInt(GetPlayerPrefsString(item), (int)GetState(item));
        }
    }

    public static Collection<Player.Characters> Characters = new Collection<Player.Characters>();
    public static Collection<Weapon.WeaponNames> Weapons = new Collection<Weapon.WeaponNames>();
    public static Collection<LevelManager.Environments> Environments = new Collection<LevelManager.Environments>();

    public static void Save()
    {
        foreach (Player.Characters character in System.Enum.GetValues(typeof(Player.Characters)))
        {
            Characters.Save(character);
        }

        foreach (Weapon.WeaponNames weapon in System.Enum.GetValues(typeof(Weapon.WeaponNames)))
        {
            Weapons.Save(weapon);
        }

        foreach (LevelManager.Environments environment in System.Enum.GetValues(typeof(LevelManager.Environments)))
        {
            Environments.Save(environment);
        }

        PlayerPrefs.Save();
    }

    public static void Load()
    {
        foreach (Player.Characters character in System.Enum.GetValues(typeof(Player.Characters)))
        {
            Characters.Load(character);
        }

        foreach (Weapon.WeaponNames weapon in System.Enum.GetValues(typeof(Weapon.WeaponNames)))
        {
            Weapons.Load(weapon);
        }

        foreach (LevelManager.Environments environment in System.Enum.GetValues(typeof(LevelManager.Environments)))
        {
            Environments.Load(environment);
        }
    }

    public static void TriggerAllCallbacks()
    {
        Characters.TriggerCallbackEvent();
        Weapons.TriggerCallbackEvent();
        Environments.TriggerCallbackEvent();
    }
}
