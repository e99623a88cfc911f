/*
 * A serializable group of iOS device generations that share one resolution multiplier and one
 * quality level.
 */
using UnityEngine;

[System.Serializable]
public struct IosDeviceGroup
{
    public UnityEngine.iOS.DeviceGeneration[] devices;
    public float resolutionMultiplier;
    public int qualityLevel;
}
