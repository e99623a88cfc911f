using UnityEngine;

// Full-screen shield effect, driven by its Animator's triggers ("Enable", "Hit", "Off")
public class ScreenShieldOverlay : MonoBehaviour
{
	public static ScreenShieldOverlay Instance;

	private Animator Anim;

	void Awake()
	{
		Instance = this;
		Anim = GetComponent<Animator>();
	}

	public void TriggerOverlayAnim(string trigger)
	{
		Anim.SetTrigger(trigger);
	}
}
