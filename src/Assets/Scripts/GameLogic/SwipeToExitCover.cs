using UnityEngine;

// Indicator shown beside the player in cover, with one arrow for every direction the player may swipe to leave
public class SwipeToExitCover : MonoBehaviour
{
	[SerializeField]
	private GameObject ArrowLeft;
	[SerializeField]
	private GameObject ArrowRight;
	[SerializeField]
	private GameObject ArrowUp;

	public void Show(bool canExitLeft, bool canExitRight, bool canExitUp)
	{
		gameObject.SetActive(true);
		ArrowLeft.SetActive(canExitLeft);
		ArrowRight.SetActive(canExitRight);
		ArrowUp.SetActive(canExitUp);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
