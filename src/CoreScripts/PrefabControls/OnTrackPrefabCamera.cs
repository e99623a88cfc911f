using UnityEngine;

/// <summary>
/// Camera Controller for prefabs that contain their own track.
/// </summary>
public class OnTrackPrefabCamera : MonoBehaviour
{
	public Transform CameraTarget;

	public void SetCameraFov( float fov )
	{
		// Only sets the target; the FOV is reached during the next snap transition.
		PlayerCamera.Instance.SetNewSnapFOV( fov );
	}

	public void ResetCameraFOV()
	{
		PlayerCamera.Instance.SnapToFollowingFOV();
	}
}
