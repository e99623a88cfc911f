using System.Collections.Generic;
using UnityEngine;

public class Weapon : MonoBehaviour
{
	// The number of each name is sent to the Animators as the "WeaponType" float, and None must stay last
	// (Player loads one prefab for every name before it)
	public enum WeaponNames
	{
		Dagger,
		Stake,
		Machete,
		Katana,
		Pistols,
		Flintlocks,
		Crossbow,
		Shotgun,
		AssaultRifle,
		GatlingGun,
		Chainsaw,
		Stakehammer,
		None
	}

	private Animator _Anim;
	private Animator Anim
	{
		get
		{
			if (_Anim == null)
			{
				_Anim = GetComponentInChildren<Animator>(true);
			}
			return _Anim;
		}
	}

	public static string GetName(WeaponNames weapon)
	{
		return weapon.ToString().ToUpper();
	}

	public static string GetDescription(WeaponNames weapon)
	{
		return GameSettings.Instance.GetWeaponInfo(weapon).Description;
	}

	public static Sprite GetLargeImage(WeaponNames weapon)
	{
		return GameSettings.Instance.GetWeaponInfo(weapon).LargeImage;
	}

	// Name of the weapon's prefab in the weapons asset bundle (without ".prefab")
	public static string GetWeaponPrefabFileNameInGame(WeaponNames weapon)
	{
		return "WP_" + weapon + "_InGame";
	}

	// The weapons the player takes into a run: every unlocked one
	public static WeaponNames[] GetSelectedWeapons()
	{
		var selected = new List<WeaponNames>();
		for (int i = 0; i < (int)WeaponNames.None; i++)
		{
			if (Unlockables.Weapons.GetState((WeaponNames)i) == Unlockables.States.Unlocked)
			{
				selected.Add((WeaponNames)i);
			}
		}
		return selected.ToArray();
	}

	// A random weapon out of the selected ones, for an on-track pickup or the StartWithWeapon perk
	public static WeaponNames GetWeaponToSpawn()
	{
		var weapons = GetSelectedWeapons();
		return weapons[Random.Range(0, weapons.Length)];
	}

	public static bool IsDefaultWeapon(WeaponNames weapon)
	{
		return weapon == GameSettings.Instance.DefaultMeleeWeapon || weapon == GameSettings.Instance.DefaultRangedWeapon;
	}

	public void SetAnimFloat(string name, float value)
	{
		Anim.SetFloat(name, value);
	}

	public void SetAnimTrigger(string trigger)
	{
		Anim.SetTrigger(trigger);
	}

	// Same trigger names as the character's Animator gets at the same moment
	public void Startup()
	{
		SetAnimTrigger("WeaponStartup");
	}

	public void Finish()
	{
		SetAnimTrigger("WeaponFinished");
	}
}
