/*
 * On player contact, starts the serialized camera shake and reports no collision reaction.
 */
using UnityEngine;

public class OnTrackCameraShake : OnTrack {
    [Header("Camera Shake")]
    [SerializeField]
    private PlayerCamera.ShakeInfo CameraShake;
	public override Player.CollideReactions PlayerCollided (Player player) {
		PlayerCamera.Instance.StartCameraShake(this.CameraShake);
		return Player.CollideReactions.None;
	}
}
