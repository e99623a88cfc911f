using UnityEngine;

public class SplineNetwork : MonoBehaviour
{
    // Lane width: the distance between neighbouring splines (FollowSpline.MaxLaneChangeDistance, 1.65, must reach the next lane)
    public static float defaultDistanceBetweenSplines = 1.5f;
}
