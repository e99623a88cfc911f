/*
 * Static wrappers around the Upsight SDK: initialisation, custom events with optional property
 * dictionaries, unlock events, and the coin-bank user attribute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UpsightHandler : MonoBehaviour
{

    public static void Init()
    {
        Upsight.init();
        Upsight.setLoggerLevel(UpsightLoggerLevel.Verbose);
    }

    public static void TrackEvent(string name, Dictionary<string, object> dictionaryValues)
    {
        // An empty name or empty dictionary sends nothing. The dictionary must not be null, since
        // its Keys are read.
        if (!string.IsNullOrEmpty(name) && dictionaryValues.Keys.Count > 0)
        {
            Upsight.recordCustomEvent(name, dictionaryValues);
        }
    }

    public static void TrackUnlockWeapon(string weaponName, string unlockType)
    {
        Dictionary<string, object> weapon = new Dictionary<string, object>();
        weapon.Add("Weapon", weaponName);
        // The event name is suffixed with unlockType. For example, an unlockType of "Coins"
        // records "Weapon_Unlock.Coins".
        Upsight.recordCustomEvent("Weapon_Unlock."+unlockType, weapon);
    }

    public static void TrackUnlockCharacter(string characterName, string unlockType)
    {
        Dictionary<string, object> character = new Dictionary<string, object>();
        character.Add("Character", characterName);
        Upsight.recordCustomEvent("Character_Unlock."+unlockType, character);
    }

    public static void TrackUnlockEnvironment(string environmentName, string unlockType)
    {
        Dictionary<string, object> environment = new Dictionary<string, object>();
        environment.Add("Environment", environmentName);
        Upsight.recordCustomEvent("Environment_Unlock."+unlockType, environment);
    }

    public static void TrackEvent(string name)
    {
        // Sends the event without properties and without the empty-name check of the other
        // overload.
        Upsight.recordCustomEvent(name, null);
    }
    
    public static void UpdateCoinAttribute()
	{
		// Reports GameStats' CoinsCollected under the "CoinBank" user attribute.
		Upsight.setUserAttributeInt("CoinBank", GameStats.Get(GameStats.Ints.CoinsCollected));
	}
}
