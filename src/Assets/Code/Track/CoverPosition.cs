/*
 * Camera targets and FOV for one cover spot; OnTrackCover replaces an FOV of 0 with the default.
 */
using UnityEngine;

public class CoverPosition : MonoBehaviour
{
    [Header("Camera")]
    public Transform CameraTargetInCover;
    public Transform CameraTargetShooting;
    public float CameraFOVOverride;
}
