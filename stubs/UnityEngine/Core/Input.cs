// Stand-in for UnityEngine.Input: the player stand-in and tests drive it; edges last exactly one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	// Unity's key codes (the numbers match Unity's); the code uses Escape (Android back) and F.
	public enum KeyCode
	{
		Escape = 27, F = 102
	}

	public static class Input
	{
		static Vector3 mouse;
		static bool mouseHeld, mousePressed, mouseReleased, mouseDown, mouseUp;
		static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysPressed = new HashSet<KeyCode>(), keysReleased = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();

		// Mouse button 0 and one touch follow the simulated finger.
		public static void SimulateMouse(Vector3 position, bool held)
		{
			mouse = position;
			if (held && !mouseHeld) mousePressed = true;
			if (!held && mouseHeld) mouseReleased = true;
			mouseHeld = held;
		}

		public static void SimulateKey(KeyCode key, bool held)
		{
			if (held && keysHeld.Add(key)) keysPressed.Add(key);
			if (!held && keysHeld.Remove(key)) keysReleased.Add(key);
		}

		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return mouseHeld ? 1 : 0; } }

		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

		public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		// The presses and releases since the last frame become this frame's edges.
		internal static void BeginFrame()
		{
			mouseDown = mousePressed;
			mouseUp = mouseReleased;
			mousePressed = mouseReleased = false;
			keysDown.Clear();
			keysDown.UnionWith(keysPressed);
			keysUp.Clear();
			keysUp.UnionWith(keysReleased);
			keysPressed.Clear();
			keysReleased.Clear();
		}

		internal static void Reset()
		{
			mouse = Vector3.zero;
			mouseHeld = mousePressed = mouseReleased = mouseDown = mouseUp = false;
			keysHeld.Clear();
			keysPressed.Clear();
			keysReleased.Clear();
			keysDown.Clear();
			keysUp.Clear();
		}
	}
}
