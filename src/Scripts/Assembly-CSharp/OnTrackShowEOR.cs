/*
 * On contact, reports ShowEOR without other side effects.
 */
using UnityEngine;

public class OnTrackShowEOR : OnTrack {
	public override Player.CollideReactions PlayerCollided(Player player) {
        return Player.CollideReactions.ShowEOR;
    }
}
