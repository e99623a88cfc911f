/*
 * On contact, sends the configured signal (WakeUp by default) to another OnTrack's Notify.
 */
using UnityEngine;

public class OnTrackTriggerOtherOnTrack : OnTrack {
    [Header("Trigger Other OnTrack")]
    [SerializeField]
	private OnTrack OnTrackToSignalOnFinish;
    [SerializeField]
    private SignalTypes OnTrackSignal = SignalTypes.WakeUp;

	public override Player.CollideReactions PlayerCollided(Player player) {
		this.OnTrackToSignalOnFinish.Notify(this.OnTrackSignal);
		return Player.CollideReactions.None;
	}
}
