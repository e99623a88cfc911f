// Stand-in for the Unity player on a phone: the program's start. Starts the OTA server stand-in, registers the
// placeholder scenes, loads "OTA" and plays the game from typed commands (one a line), running frames in between.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	// Environment: UNITY_PLAYERPREFS, UNITY_CACHE (default: files under <temp>/RunFromDuskTillDawn), UNITY_RANDOM_SEED,
	// OTA_BINARY (the binary number the server answers; another one than Scenes.BinaryNumber asks for an update),
	// OTA_OFFLINE=1 (no server: the OTA scene finds no connection), OTA_PORT (the server's port on 127.0.0.1, default
	// 47381: a fixed address, so that the bundles cached by one run are found by the next, online or not).
	public static int Main(string[] args)
	{
		string home = Path.Combine(Path.GetTempPath(), "RunFromDuskTillDawn");
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")))
			PlayerPrefs.FilePath = Path.Combine(home, "PlayerPrefs.txt");
		if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_CACHE")))
			Caching.CachePath = Path.Combine(home, "UnityCache");

		OtaServer server = null;
		string portText = Environment.GetEnvironmentVariable("OTA_PORT");
		int port = string.IsNullOrEmpty(portText) ? 47381 : int.Parse(portText, CultureInfo.InvariantCulture);
		string url = "http://127.0.0.1:" + port;
		if (Environment.GetEnvironmentVariable("OTA_OFFLINE") != "1")
		{
			int binary = Scenes.BinaryNumber;
			string binaryText = Environment.GetEnvironmentVariable("OTA_BINARY");
			if (!string.IsNullOrEmpty(binaryText))
				binary = int.Parse(binaryText, CultureInfo.InvariantCulture);
			try
			{
				server = OtaServer.Start(null, binary, new[] { 1, 1, 1, 1 }, port);
			}
			catch (Exception e) when (e is HttpListenerException || e is SocketException)
			{
				Console.Out.WriteLine("OTA server: port " + port + " is busy (" + e.Message + "), using a free one");
				server = OtaServer.Start(null, binary, new[] { 1, 1, 1, 1 });
			}
			url = server.Url;
		}

		Scenes.Register(url);
		Scenes.SceneBuilt = name => Console.Out.WriteLine("--- scene " + name + " loaded ---");
		UnityEngine.SceneManagement.SceneManager.LoadScene("OTA");
		try
		{
			string line;
			while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
			{
				if (!Commands.Run(line))
					break;
			}
			// Like Unity, the player writes PlayerPrefs to disk when the application quits
			PlayerPrefs.Save();
		}
		finally
		{
			if (server != null)
				server.Stop();
		}
		return 0;
	}

}

// The player's commands: what a finger or the back key does on the phone, and what the screen shows.
public static class Commands
{
	// Runs one command line; false at "quit". Unknown commands are reported and skipped.
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#"))
			return true;
		try
		{
			switch (words[0].ToLowerInvariant())
			{
				case "wait":
					Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
					return true;
				case "swipe":
					Swipe(words[1]);
					return true;
				case "tap":
					Tap();
					return true;
				case "click":
					Click(string.Join(" ", words, 1, words.Length - 1));
					return true;
				case "slide":
					Slide(words[1], float.Parse(words[2], CultureInfo.InvariantCulture));
					return true;
				case "key":
					Key(words[1]);
					return true;
				case "screen":
					Console.Out.Write(Screen());
					return true;
				case "quit":
					return false;
			}
		}
		catch (IndexOutOfRangeException)
		{
		}
		catch (FormatException)
		{
		}
		Console.Out.WriteLine("? " + line.Trim() + "   (commands: wait S, swipe left|right|up|down, tap, click NAME, slide NAME V, key escape, screen, quit)");
		return true;
	}

	// A finger dragged across a quarter of the screen over a few frames, from the centre.
	public static void Swipe(string direction)
	{
		Vector3 centre = new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0f);
		float reach = UnityEngine.Screen.height * 0.25f;
		Vector3 delta;
		switch (direction.ToLowerInvariant())
		{
			case "left": delta = new Vector3(-reach, 0f, 0f); break;
			case "right": delta = new Vector3(reach, 0f, 0f); break;
			case "up": delta = new Vector3(0f, reach, 0f); break;
			case "down": delta = new Vector3(0f, -reach, 0f); break;
			default: throw new FormatException();
		}
		Vector3 start = centre - delta * 0.5f;
		const int steps = 4;
		Input.SimulateMouse(start, true);
		Engine.Frame();
		for (int i = 1; i <= steps && !Engine.QuitRequested; i++)
		{
			Input.SimulateMouse(start + delta * ((float)i / steps), true);
			Engine.Frame();
		}
		Input.SimulateMouse(start + delta, false);
		Engine.Frame();
	}

	// A short touch at the centre of the screen.
	public static void Tap()
	{
		Vector3 centre = new Vector3(UnityEngine.Screen.width * 0.5f, UnityEngine.Screen.height * 0.5f, 0f);
		Input.SimulateMouse(centre, true);
		Engine.Frame();
		Input.SimulateMouse(centre, false);
		Engine.Frame();
	}

	// Presses the active UI Button on the GameObject named name, then runs a frame. When no button has that name, a
	// button showing that text is pressed (instantiated buttons share a name, e.g. the level list's).
	public static bool Click(string name)
	{
		Button target = null;
		foreach (Button button in ActiveButtons())
		{
			if (button.gameObject.name == name)
			{
				target = button;
				break;
			}
		}
		if (target == null)
		{
			foreach (Button button in ActiveButtons())
			{
				if (string.Equals(LabelOf(button), name, StringComparison.OrdinalIgnoreCase))
				{
					target = button;
					break;
				}
			}
		}
		if (target == null)
		{
			Console.Out.WriteLine("No active button named '" + name + "'");
			return false;
		}
		try
		{
			if (!target.Press())
				Console.Out.WriteLine("Button '" + name + "' is not interactable");
		}
		catch (Exception e)
		{
			Debug.LogException(e);
		}
		Engine.Frame();
		return true;
	}

	static List<Button> ActiveButtons()
	{
		List<Button> buttons = new List<Button>();
		foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			if (button.enabled && button.gameObject.activeInHierarchy)
				buttons.Add(button);
		}
		return buttons;
	}

	// The first non-empty active text on or under the button
	static string LabelOf(Button button)
	{
		foreach (Text label in button.GetComponentsInChildren<Text>())
		{
			if (label.enabled && !string.IsNullOrEmpty(label.text))
				return label.text;
		}
		return null;
	}

	// Moves the active UI Slider on the GameObject named name to value, then runs a frame.
	public static bool Slide(string name, float value)
	{
		foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
		{
			if (slider.gameObject.name == name && slider.gameObject.activeInHierarchy && slider.enabled && slider.interactable)
			{
				try
				{
					slider.Set(value);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				Engine.Frame();
				return true;
			}
		}
		Console.Out.WriteLine("No active slider named '" + name + "'");
		return false;
	}

	// The Android back key (escape), pressed for one frame.
	public static void Key(string key)
	{
		if (key.ToLowerInvariant() != "escape" && key.ToLowerInvariant() != "back")
			throw new FormatException();
		Input.SimulateKey(KeyCode.Escape, true);
		Engine.Frame();
		Input.SimulateKey(KeyCode.Escape, false);
		Engine.Frame();
	}

	// What the screen shows: the active panels, the text of every active UI Text, the fill of every active filled Image
	// (a bar) and the buttons that can be clicked.
	public static string Screen()
	{
		StringBuilder text = new StringBuilder();
		List<string> panels = new List<string>();
		if (PanelManager.Instance != null && PanelManager.Instance.panels != null)
		{
			foreach (UIPanel panel in PanelManager.Instance.panels)
			{
				if (panel != null && panel.gameObject.activeInHierarchy)
					panels.Add(panel.gameObject.name);
			}
		}
		else
		{
			foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
			{
				if (root.activeInHierarchy && root.GetComponent<Canvas>() != null)
				{
					foreach (Transform child in root.transform)
					{
						if (child.gameObject.activeSelf)
							panels.Add(child.gameObject.name);
					}
				}
			}
		}
		text.AppendLine("--- screen (" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + ", " + Time.time.ToString("0.00", CultureInfo.InvariantCulture) + " s) ---");
		text.AppendLine("panels: " + string.Join(", ", panels));
		foreach (Graphic graphic in UnityEngine.Object.FindObjectsOfType<Graphic>())
		{
			if (!graphic.enabled || !graphic.gameObject.activeInHierarchy)
				continue;
			Text label = graphic as Text;
			Image bar = graphic as Image;
			if (label != null && !string.IsNullOrEmpty(label.text))
				text.AppendLine("  " + PathOf(label.transform) + ": " + label.text.Replace("\n", " / "));
			else if (bar != null && bar.type == Image.Type.Filled)
				text.AppendLine("  " + PathOf(bar.transform) + ": bar " + bar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture));
		}
		// During a run: the distance and coins of this run (GameStats), which the HUD has no text for
		if (HUD.Instance != null && HUD.Instance.gameObject.activeInHierarchy)
			text.AppendLine("run: distance " + GameStats.GetThisRun(GameStats.Floats.DistanceRun).ToString("0", CultureInfo.InvariantCulture)
				+ " m, coins " + GameStats.GetThisRun(GameStats.Ints.CoinsCollected));
		Interactions.Screen(text);
		Combat.Screen(text);
		List<Button> active = ActiveButtons();
		List<string> buttons = new List<string>();
		foreach (Button button in active)
		{
			if (!button.interactable)
				continue;
			string entry = button.gameObject.name;
			if (active.FindAll(other => other.gameObject.name == entry).Count > 1 && LabelOf(button) != null)
				entry += " [" + LabelOf(button) + "]";
			buttons.Add(entry);
		}
		text.AppendLine("buttons: " + string.Join(", ", buttons));
		List<string> sliders = new List<string>();
		foreach (Slider slider in UnityEngine.Object.FindObjectsOfType<Slider>())
		{
			if (slider.enabled && slider.gameObject.activeInHierarchy)
				sliders.Add(slider.gameObject.name + " = " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
		}
		if (sliders.Count > 0)
			text.AppendLine("sliders: " + string.Join(", ", sliders));
		return text.ToString();
	}

	// The object's name under its panel (or root), e.g. "Panel_MainNav/Button_Play/Text"
	static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null && p.parent != null; p = p.parent)
			path = p.name + "/" + path;
		return path;
	}
}
