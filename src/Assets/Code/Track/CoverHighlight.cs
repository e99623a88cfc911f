/*
 * Marker whose GameObjects OnTrackCover shows or hides as cover highlights.
 */
using UnityEngine;

public class CoverHighlight : MonoBehaviour
{
}
