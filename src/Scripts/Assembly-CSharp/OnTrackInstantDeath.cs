/*
 * On contact, optionally prepares a death drop, sets the player's revive direction and reports
 * InstantDeath.
 */
using UnityEngine;

public class OnTrackInstantDeath : OnTrack {
	public enum InvincibleBehaviours {
		Ignore,
		ChangeLane,
		Die,
	}

	[SerializeField]
	private float PlayerDropDistance;

	[SerializeField]
    private Player.ReviveDirections ReviveDirection;

    public InvincibleBehaviours InvincibleBehaviour;

	public override Player.CollideReactions PlayerCollided(Player player) {
		// A drop distance of exactly zero skips the drop preparation.
		if (PlayerDropDistance != 0) {
			Player.Instance.PrepareForDeathDrop(PlayerDropDistance);
		}

        Player.Instance.ReviveDirection = ReviveDirection;

		return Player.CollideReactions.InstantDeath;
	}
}
