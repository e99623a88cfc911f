using UnityEngine;

// Pickup effect (coins, health); goes back to the player's pool for its pickup type
public class PFXPickup : PFXWithEndCallback
{
	public Player.CollideReactions CollideReaction;

	protected override void EffectFinished()
	{
		Player.Instance.RecyclePickupPFX(this);
	}
}
