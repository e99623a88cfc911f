/*
 * Pickup handling health or coins: on contact it hides its art and calls the player and HUD for
 * its type. It returns its type as the collide reaction; any other type throws.
 */
using UnityEngine;

public class OnTrackPickup : OnTrack {
	public Player.CollideReactions type;
    private static float soundLastPlayTime;
    private float coinResetTime = 0.5f;

	public override void ResetToStartState() {
        // Time.fixedTime is compared with the player's last health pickup. For example, with a
        // minimum of 20 s and a pickup 5 s ago, this one is turned off instead of reset.
        if (type == Player.CollideReactions.PickedUpHealth &&
            Time.fixedTime - Player.Instance.TimeLastHealthPickedUp <
            GameSettings.Instance.HealthMinSpawnTime) {
            TurnOffPermanently();
        } else {
            base.ResetToStartState();
        }
	}

	public override Player.CollideReactions PlayerCollided(Player player) {
		ChildPrefab.SetActive(false);
		
		switch (this.type) {
        case Player.CollideReactions.PickedUpHealth:
            Player.Instance.AddPickupHealth(false);
            HUD.Instance.SpawnHealth(transform.position);
            AudioController.Play("Bandage");
            break;

        case Player.CollideReactions.PickedUpBasicCurrency:
            HUD.Instance.SpawnCoins(transform.position, true);
            // soundLastPlayTime is static and shared by every pickup. Coins at 10.0 s and 10.3 s
            // leave _lastChosen alone; one at 11.0 s (over 0.5 s later) resets it to -1.
            if (coinResetTime < Time.time - soundLastPlayTime) {
                AudioController.GetAudioItem("Cash")._lastChosen = -1;
            }
            soundLastPlayTime = Time.time;
            AudioController.Play("Cash");
			break;

		default:
			throw new UnityException("Unhandled Pickup CollideReaction " + this.type);
		}

		return this.type;
	}
}
