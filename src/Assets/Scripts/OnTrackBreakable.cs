/*
 * Lets a sliding player smash the obstacle, which deactivates it; any other collision hurts the
 * player.
 */
using UnityEngine;

public class OnTrackBreakable : OnTrack {

  public override Player.CollideReactions PlayerCollided(Player player) {
    if (player.IsSliding()) {
      gameObject.SetActive(false);
      return Player.CollideReactions.BrokeObject;
    }

    return Player.CollideReactions.HurtByScenery;
  }
}
