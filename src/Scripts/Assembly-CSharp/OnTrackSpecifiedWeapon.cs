/*
 * Uses the serialized Weapon instead of a spawned random choice, setting WeaponName before the art
 * lookup.
 */
using UnityEngine;

public class OnTrackSpecifiedWeapon : OnTrackWeapon {
    [Header("Specified Weapon")]
    [SerializeField]
    private Weapon.WeaponNames Weapon;

	protected override GameObject GetChildArtPrefab() {
	    WeaponName = Weapon;
	    return GameSettings.Instance.GetWeaponInfo(WeaponName).OnTrackPickupArt;
	}
}
