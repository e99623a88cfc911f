/*
 * Holds per-skybox lighting, fog and vignette values set in the inspector on each skybox prefab.
 * SkyboxController.RefreshLighting reads them after spawning the skybox, and the inspector limits
 * both intensities to 0–8.
 */
using UnityEngine;

public class SkyboxTuning : MonoBehaviour
{
    public Transform SunLocator = null;

    [Header("Main Camera")]
    public Color KeyLightColor = Color.white;
    [Range(0, 8)] public float KeyLightIntensity = 1.2f;
    public Color OnTrackLightColor = Color.white;
    [Range(0, 8)] public float OnTrackLightIntensity = 1.2f;
    public Color AmbientLightColor = Color.blue;

    [Header("Render Settings")]
    public bool EnableFog = true;
    public Color FogColor = Color.black;
    public float FogStartDistance = 2.0f;
    public float FogEndDistance = 35.0f;

    [Header("Other Settings")]
    public Color VignetteColor = Color.black;
}
