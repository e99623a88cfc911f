using UnityEngine;

// The lights that travel with the player: a key light and a light on the track
public class PlayerLightController : MonoBehaviour
{
	public static PlayerLightController Instance;

	[SerializeField]
	private Light KeyLight;
	[SerializeField]
	private Light OnTrackLight;

	void Awake()
	{
		Instance = this;
	}

	public void EnablePlayerLight(bool enable)
	{
		KeyLight.enabled = enable;
		OnTrackLight.enabled = enable;
	}

	public void SetValuesNow(float keyLightIntensity, Color keyLightColor, float onTrackLightIntensity, Color onTrackLightColor)
	{
		KeyLight.intensity = keyLightIntensity;
		KeyLight.color = keyLightColor;
		OnTrackLight.intensity = onTrackLightIntensity;
		OnTrackLight.color = onTrackLightColor;
	}
}
