using System.Collections.Generic;
using UnityEngine;

// Turns the UI screens on and off and remembers the way back
public class PanelManager : MonoBehaviour
{
	public static PanelManager Instance;

	// One panel per PanelID, in the order of the enum
	public UIPanel[] panels;

	// The screens shown when the scene starts: the first one, then the others over it
	[SerializeField]
	private PanelID[] FirstScreens = { PanelID.MainNav };

	private PanelID CurrentScreen;
	private List<PanelID> NavHistory = new List<PanelID>();

	void Awake()
	{
		Instance = this;
	}

	// Every panel is awake by now; only the first screens stay on
	void Start()
	{
		EnableOnlyScreen(FirstScreens[0]);
		for (int i = 1; i < FirstScreens.Length; i++)
		{
			EnableScreen(FirstScreens[i]);
		}
	}

	private UIPanel GetPanel(PanelID id)
	{
		return panels[(int)id];
	}

	public void EnableScreen(PanelID id)
	{
		GetPanel(id).EnablePanel();
	}

	public void DisableScreen(PanelID id)
	{
		GetPanel(id).DisablePanel();
	}

	public void TurnOffScreenImmediately(PanelID id)
	{
		GetPanel(id).DisablePanel();
	}

	public bool IsScreenEnabled(PanelID id)
	{
		return GetPanel(id).gameObject.activeSelf;
	}

	public void Transition(PanelID to, string transition)
	{
		GetPanel(to).Transition(transition);
	}

	// Panels turn off at once, so both ways are the same
	public void DisableAllScreens(bool immediately)
	{
		for (int i = 0; i < panels.Length; i++)
		{
			panels[i].DisablePanel();
		}
	}

	public void EnableOnlyScreen(PanelID id)
	{
		DisableAllScreens(true);
		EnableScreen(id);
		CurrentScreen = id;
		NavHistory.Clear();
	}

	public void SwitchToScreen(PanelID from, PanelID to)
	{
		DisableScreen(from);
		EnableScreen(to);
		NavHistory.Add(from);
		CurrentScreen = to;
	}

	// For the scene's buttons (one argument): from the current screen to another
	public void NavigateTo(PanelID to)
	{
		SwitchToScreen(CurrentScreen, to);
	}

	public void AddScreenToNavHistory(PanelID id)
	{
		NavHistory.Add(id);
	}

	public void NavigateBack()
	{
		if (NavHistory.Count == 0)
		{
			return;
		}

		PanelID previous = NavHistory[NavHistory.Count - 1];
		NavHistory.RemoveAt(NavHistory.Count - 1);
		DisableScreen(CurrentScreen);
		EnableScreen(previous);
		CurrentScreen = previous;
	}

	// Goes back to a screen, forgetting the history after it (back to the first screen: with the others shown at the start)
	public void ReturnToScreen(PanelID id)
	{
		int index = NavHistory.LastIndexOf(id);
		if (index >= 0)
		{
			NavHistory.RemoveRange(index, NavHistory.Count - index);
		}
		else
		{
			NavHistory.Clear();
		}

		DisableScreen(CurrentScreen);
		EnableScreen(id);
		CurrentScreen = id;
		if (id == FirstScreens[0])
		{
			for (int i = 1; i < FirstScreens.Length; i++)
			{
				EnableScreen(FirstScreens[i]);
			}
		}
	}
}
