using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Full-screen Image that fades its colour. Reached through Instances[Index]:
// 0 level-start fade, 1 black fades, 3 vignette (PlayerCamera.CoverTypes.Vignette)
public class ScreenCover : MonoBehaviour
{
	public static List<ScreenCover> Instances = new List<ScreenCover>();

	[SerializeField]
	private int Index;

	private Image CoverImage;
	private Color FromColor;
	private Color ToColor;
	private float Duration;
	private float Elapsed;

	void Awake()
	{
		while (Instances.Count <= Index)
		{
			Instances.Add(null);
		}
		Instances[Index] = this;

		CoverImage = GetComponent<Image>();
		ToColor = CoverImage.color;
	}

	// From fully covered in color to clear
	public void FadeIn(float duration, Color color)
	{
		StartFade(color, Transparent(color), duration);
	}

	// From clear to fully covered in color
	public void FadeOut(float duration, Color color)
	{
		StartFade(Transparent(color), color, duration);
	}

	// From what is shown now to color
	public void FadeOn(float duration, Color color)
	{
		StartFade(CoverImage.color, color, duration);
	}

	// From what is shown now to clear
	public void FadeOff(float duration, Color color)
	{
		StartFade(CoverImage.color, Transparent(color), duration);
	}

	private static Color Transparent(Color color)
	{
		color.a = 0;
		return color;
	}

	private void StartFade(Color from, Color to, float duration)
	{
		FromColor = from;
		ToColor = to;
		Duration = duration;
		Elapsed = 0;
		CoverImage.color = from;
	}

	void Update()
	{
		if (Elapsed >= Duration)
		{
			CoverImage.color = ToColor;
			return;
		}

		Elapsed += Time.unscaledDeltaTime;
		CoverImage.color = Color.Lerp(FromColor, ToColor, Mathf.Clamp01(Elapsed / Duration));
	}
}
