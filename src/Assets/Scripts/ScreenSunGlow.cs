using UnityEngine;

// Glow drawn over the sun of the skybox
public class ScreenSunGlow : MonoBehaviour
{
	public static ScreenSunGlow Instance;

	private Transform SunLocator;
	private Canvas ParentCanvas;

	void Awake()
	{
		Instance = this;
		ParentCanvas = GetComponentInParent<Canvas>();
	}

	public void ShowSunGlow(Transform sunLocator)
	{
		SunLocator = sunLocator;
		gameObject.SetActive(true);
	}

	public void HideSunGlow()
	{
		SunLocator = null;
		gameObject.SetActive(false);
	}

	void LateUpdate()
	{
		if (SunLocator != null)
		{
			transform.localPosition = (Vector3)ParentCanvas.WorldToCanvas(SunLocator.position, PlayerCamera.Instance.SkyboxCamera);
		}
	}
}
