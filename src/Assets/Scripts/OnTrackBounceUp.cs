using UnityEngine;

public class OnTrackBounceUp : OnTrack {

  public override Player.CollideReactions PlayerCollided(Player player) {
    //only bounce if colliding from the top
    if (player.transform.position.y > GetColliderBounds().max.y - 0.3f)
      return Player.CollideReactions.BounceUp;
    // Contact more than 0.3 units below the collider's top counts as a side hit.
    return Player.CollideReactions.HurtByScenery;
  }
}
