/*
 * Weapon pickup: the art comes from the weapon info for a chosen WeaponName. On reset, it decides
 * whether to appear, and contact reports PickedUpWeapon.
 */
using UnityEngine;

public class OnTrackWeapon : OnTrack {
    public Weapon.WeaponNames WeaponName { get; protected set; }

	protected override GameObject GetChildArtPrefab() {
				WeaponName = Weapon.GetWeaponToSpawn ();
		return GameSettings.Instance.GetWeaponInfo(WeaponName).OnTrackPickupArt;
	}

	public override void ResetToStartState() {
		bool needsWeapon = (Player.Instance.CurrentWeapon == Weapon.WeaponNames.None);
        // It stays only if the player is unarmed and either the roll is below
        // WeaponSpawnProbability or WeaponMaxTimeBeforeNextPickup has elapsed since the last
        // weapon ended. Tutorial mode forces the roll to 0, which passes whenever the probability
        // exceeds 0.
        float randNum = LevelManager.Instance.IsInTutorialMode() ? 0f : UnityEngine.Random.Range(0f, 1f);
        bool meetDropThreshold = (randNum < GameSettings.Instance.WeaponSpawnProbability);
		bool meetTimeThreshold = (Time.fixedTime - Player.Instance.TimeLastWeaponEnded > GameSettings.Instance.WeaponMaxTimeBeforeNextPickup);
	
		if (needsWeapon && (meetDropThreshold || meetTimeThreshold)) {
			base.ResetToStartState();
		} else {
			TurnOffPermanently();
		}
	}

	public override Player.CollideReactions PlayerCollided(Player player) {
		return Player.CollideReactions.PickedUpWeapon;
	}
}
