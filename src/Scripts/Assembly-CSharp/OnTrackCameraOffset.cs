/*
 * On player contact, switches the camera to first or third person, or applies an override tuning
 * in third person.
 */
using UnityEngine;

public class OnTrackCameraOffset : OnTrack {
	public enum TuningTypes {
		ThirdPersonWithOverride,
		GoToFirstPerson,
		GoToThirdPerson,
	}

	[Header("Camera Offset Control")]
	public TuningTypes TuningType;
	public PlayerCamera.TuningInfo TuningOverride;

	public override Player.CollideReactions PlayerCollided (Player player) {
		PlayerCamera camera = PlayerCamera.Instance;
		switch (this.TuningType) {
		// Leaves first person before applying TuningOverride, so the override always lands in
		// third person.
		case TuningTypes.ThirdPersonWithOverride:
			if (camera.IsInFirstPerson()) {
				camera.GoToThirdPerson(false);
			}
			camera.SetTuning(this.TuningOverride, false);
			break;
		case TuningTypes.GoToFirstPerson:
			camera.GoToFirstPerson(false);
			break;
		case TuningTypes.GoToThirdPerson:
			camera.GoToThirdPerson(false);
			break;
		default:
			throw new UnityException("Unhandled Tuning Type " + this.TuningType);
		}

		return Player.CollideReactions.None;
	}
}
