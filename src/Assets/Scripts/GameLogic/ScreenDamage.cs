using UnityEngine;
using UnityEngine.UI;

// Blood splashed over the screen when the player is hurt; it fades away
public class ScreenDamage : MonoBehaviour
{
	// Set by the player when hurt: 0 (none) to 1
	public static float BloodAmount;

	[SerializeField]
	private float FadeSpeed = 1f;

	private Image BloodImage;

	void Awake()
	{
		BloodImage = GetComponent<Image>();
	}

	void Update()
	{
		BloodAmount = Mathf.MoveTowards(BloodAmount, 0, FadeSpeed * Time.deltaTime);
		Color color = BloodImage.color;
		color.a = BloodAmount;
		BloodImage.color = color;
	}
}
