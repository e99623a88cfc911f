using UnityEngine;

public class OnTrackRunAlongTop : OnTrack {
  [Header("Run Along Top")]
  [SerializeField] bool PlayerAlwaysOnTop;

  public override bool StayCollidableWhenHit {
    get { return true; }
  }

  public override Player.CollideReactions PlayerCollided(Player player) {
    //only run along the top if colliding from the top
    if (PlayerAlwaysOnTop || player.transform.position.y > GetColliderBounds().max.y - 0.3f)
      return Player.CollideReactions.RunAlongTop;
    return Player.CollideReactions.BumpedOffScenery;
  }
}
