using UnityEngine;

// One screen of the UI, owned by PanelManager
public class UIPanel : MonoBehaviour
{
	public void EnablePanel()
	{
		gameObject.SetActive(true);
	}

	public void DisablePanel()
	{
		gameObject.SetActive(false);
	}

	// Plays the named trigger ("On", "Off", "FailedInitial") on the panel's Animator. "Off" turns the panel off at once.
	public void Transition(string transition)
	{
		if (transition != "Off")
		{
			EnablePanel();
		}

		Animator anim = GetComponent<Animator>();
		if (anim != null)
		{
			anim.SetTrigger(transition);
		}

		if (transition == "Off")
		{
			DisablePanel();
		}
	}
}
