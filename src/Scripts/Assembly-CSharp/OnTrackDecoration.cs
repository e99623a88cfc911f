/*
 * Subclass of OnTrack that adds no members or overrides.
 */
using UnityEngine;

public class OnTrackDecoration : OnTrack {
}
