/*
 * Keeps the player's currency amounts, per-weapon levels and collectible counts in memory and
 * persists them to PlayerPrefs. Each category is a static generic Collection keyed by an enum that
 * maps each key to an int. AmountChangedEvent is raised on every change made through Add,
 * including changes made via Subtract, Set and Load. The static Save and Load walk every value of
 * each enum, so all keys are written or read, and Save flushes PlayerPrefs at the end.
 */
using UnityEngine;
using System.Collections.Generic;

public class Inventory
{
    public enum CurrencyTypes
    {
        Coins
    }

    public enum CollectibleTypes
    {
        BloodPack,
        Fang,
    }

    public class Collection<T>
    {
        /// <summary>
        /// Listeners receive the key and its new total after each change.
        /// </summary>
        public delegate void ChangeEvent(T type, int newAmount);
        public event ChangeEvent AmountChangedEvent;

        private Dictionary<T, int> Items = new Dictionary<T, int>();

        public void Add(T item, int amount)
        {
            if (!Items.ContainsKey(item))
            {
                Items.Add(item, 0);
            }
            // Totals are not clamped here. Add with a negative amount can go below zero, and only
            // Subtract checks the balance.
            Items[item] += amount;

            if (AmountChangedEvent != null)
            {
                AmountChangedEvent(item, Items[item]);
            }
        }

        public bool Subtract(T item, int amount)
        {
            // A key never added fails even for an amount of zero. With 100 coins, Subtract(Coins,
            // 150) returns false and leaves 100, while Subtract(Coins, 100) leaves 0.
            if (!Items.ContainsKey(item) || Items[item] < amount)
            {
                Debug.LogWarning("Inventory item " + item + " is going into negative");
                return false;
            }
            Add(item, -amount);
            return true;
        }

        public void Set(T item, int amount)
        {
            // Removing the key first makes Add start from zero, so the stored value becomes
            // exactly amount and the event reports it.
            Items.Remove(item);
            Add(item, amount);
        }

        public int Get(T item)
        {
            return Items.ContainsKey(item) ? Items[item] : 0;
        }

        private string GetPlayerPrefsString(T item)
        {
            // ToString here is the object default, the collection's type name including T, so each
            // collection type gets its own keys. A currency key ends in "_Coins".
            return "Inventory_" + ToString() + "_" + item.ToString();
        }

        public void Load(T item)
        {
            // PlayerPrefs.GetInt returns 0 for a missing key, so a first run loads every amount as
            // 0 and still raises the change event.
            Set(item, PlayerPrefs.GetInt(GetPlayerPrefsString(item)));
        }

        public void Save(T item)
        {
            PlayerPrefs.SetInt(GetPlayerPrefsString(item), Get(item));
        }
    }

    // Public, static usage
    public static Collection<CurrencyTypes> Currencies = new Collection<CurrencyTypes>();
    public static Collection<Weapon.WeaponNames> WeaponLevels = new Collection<Weapon.WeaponNames>();
    public static Collection<CollectibleTypes> Collectibles = new Collection<CollectibleTypes>();

    public static void Save()
    {
        // Keys never added are written as 0, because Get returns 0 for them.
        foreach (CurrencyTypes currencyType in System.Enum.GetValues(typeof(CurrencyTypes)))
        {
            Currencies.Save(currencyType);
        }

        foreach (Weapon.WeaponNames weapon in System.Enum.GetValues(typeof(Weapon.WeaponNames)))
        {
            WeaponLevels.Save(weapon);
        }

        foreach (CollectibleTypes collectibleType in System.Enum.GetValues(typeof(CollectibleTypes)))
        {
            Collectibles.Save(collectibleType);
        }

        // Flushes all the SetInt calls above to storage in one step.
        PlayerPrefs.Save();
    }

    public static void Load()
    {
        foreach (CurrencyTypes currencyType in System.Enum.GetValues(typeof(CurrencyTypes)))
        {
            Currencies.Load(currencyType);
        }

        foreach (Weapon.WeaponNames weapon in System.Enum.GetValues(typeof(Weapon.WeaponNames)))
        {
            WeaponLevels.Load(weapon);
        }

        foreach (CollectibleTypes collectibleType in System.Enum.GetValues(typeof(CollectibleTypes)))
        {
            Collectibles.Load(collectibleType);
        }
    }
}
