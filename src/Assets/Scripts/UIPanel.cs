using UnityEngine;

// One screen of the UI, owned by PanelManager
public class UIPanel : MonoBehaviour
{
	// The first-time popup of this screen (None: it has none)
	[SerializeField]
	private FTUEManager.FTUEInfo FTUE;

	public void EnablePanel()
	{
		gameObject.SetActive(true);
		if (FTUE.FTUE != FTUEManager.FTUEs.None)
		{
			FTUEManager.PopupFTUEIfNecessary(FTUE);
		}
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
