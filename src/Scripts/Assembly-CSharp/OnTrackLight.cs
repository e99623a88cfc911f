/*
 * Extends OnTrack with two private float fields and no methods.
 */
using UnityEngine;

public class OnTrackLight : OnTrack {
    [Header("Light Control")]
	private float OriginalIntensity;
    private float Intensity;
}
