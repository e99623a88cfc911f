using UnityEngine;
using UnityEngine.UI;

// Full-screen Image that shows more as the player's health goes down
public class ScreenHealthVignette : MonoBehaviour
{
	public static ScreenHealthVignette Instance;

	private Image VignetteImage;

	void Awake()
	{
		Instance = this;
		VignetteImage = GetComponent<Image>();
	}

	// percent: the player's health. The lower it is the more the vignette shows; 0 (dead, end of run) clears it
	public void SetHealthVignette(float percent)
	{
		Color color = VignetteImage.color;
		color.a = percent > 0 ? 1 - Mathf.Clamp01(percent) : 0;
		VignetteImage.color = color;
	}
}
