/*
 * Swaps in the skybox prefab for an environment and applies the lighting, fog, camera background,
 * vignette and sun glow tuned on it. SetEnvironment destroys the old skybox children, instantiates
 * the prefab under SkyboxSpawnParent and keeps its SkyboxTuning. It then calls RefreshLighting,
 * which copies that tuning into PlayerLightController, RenderSettings, the skybox camera and the
 * screen covers. The object switches itself off in Start and stays off until TurnOnOrOff is
 * called.
 */
using UnityEngine;

public class SkyboxController : MonoBehaviour
{
    public static SkyboxController Instance = null;

    [SerializeField] private Transform SkyboxSpawnParent = null;
    [SerializeField] private GameObject SkyboxPrefabTemple = null;
    [SerializeField] private GameObject SkyboxPrefabDesert = null;
    [SerializeField] private GameObject SkyboxPrefabWarehouse = null;
    [SerializeField] private GameObject SkyboxPrefabNightDesert = null;

    private SkyboxTuning CurrentTuning = null;

    public void TurnOnOrOff(bool enable)
    {
        gameObject.SetActive(enable);
    }

    public void Toggle()
    {
        // Uses activeSelf, this object's own flag, regardless of its parents' state.
        TurnOnOrOff(!gameObject.activeSelf);
    }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        TurnOnOrOff(false);
    }

    public void SetEnvironment(LevelManager.Environments environment)
    {
        // Remove any old skyboxes
        for (int i = 0; i < SkyboxSpawnParent.childCount; i++)
        {
            Destroy(SkyboxSpawnParent.GetChild(i).gameObject);
        }

        GameObject skyboxPrefab = null;
        switch (environment)
        {
            case LevelManager.Environments.Temple:     skyboxPrefab = SkyboxPrefabTemple; break;
            case LevelManager.Environments.Desert:     skyboxPrefab = SkyboxPrefabDesert; break;
            case LevelManager.Environments.Warehouse:  skyboxPrefab = SkyboxPrefabWarehouse; break;
            // Wilderness is mapped to the night desert prefab field.
            case LevelManager.Environments.Wilderness: skyboxPrefab = SkyboxPrefabNightDesert; break;
            default: throw new UnityException("Unhandled environment " + environment + " for skybox");
        }

        // Instantiate new skybox
        GameObject skybox = Instantiate(skyboxPrefab);
        Utils.ParentAndResetTransform(skybox.transform, SkyboxSpawnParent);
        CurrentTuning = skybox.GetComponent<SkyboxTuning>();
        // When this throws, CurrentTuning is left null, so a later RefreshLighting only turns the
        // player light off.
        if (CurrentTuning == null)
        {
            throw new UnityException("Could not find SkyboxTuning component attached to " + skybox.name);
        }

        RefreshLighting();
    }

    public void RefreshLighting()
    {
        // The player light is turned off even when there is no tuning; StartLevel turns it back
        // on.
        PlayerLightController.Instance.EnablePlayerLight(false);

        if (CurrentTuning != null)
        {
            // Set lighting tuning
            PlayerLightController.Instance.SetValuesNow(
                CurrentTuning.KeyLightIntensity,
                CurrentTuning.KeyLightColor,
                CurrentTuning.OnTrackLightIntensity,
                CurrentTuning.OnTrackLightColor);
            RenderSettings.ambientSkyColor = CurrentTuning.AmbientLightColor;

            // Set render settings
            Color backgroundColor = CurrentTuning.FogColor;
            PlayerCamera.Instance.SkyboxCamera.backgroundColor = backgroundColor;
            RenderSettings.fogColor = backgroundColor;
            RenderSettings.fogStartDistance = CurrentTuning.FogStartDistance;
            RenderSettings.fogEndDistance = CurrentTuning.FogEndDistance;
            RenderSettings.fog = CurrentTuning.EnableFog;

            // Set other settings
            ScreenCover.Instances[(int)PlayerCamera.CoverTypes.Vignette].FadeOn(0.5f, CurrentTuning.VignetteColor);

            // Set the sun flare, if needed
            if (CurrentTuning.SunLocator != null)
            {
                ScreenSunGlow.Instance.ShowSunGlow(CurrentTuning.SunLocator);
            }
            else
            {
                ScreenSunGlow.Instance.HideSunGlow();
            }
        }
    }
}
