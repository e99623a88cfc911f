// Stand-in for UnityEngine.Application: OpenURL prints the address, Quit asks the loop to end.

namespace UnityEngine
{
	public static class Application
	{
		public static int targetFrameRate { get; set; } = -1;

		// The player is always playing; there is no editor
		public static bool isPlaying { get { return true; } }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Engine.QuitRequested = true;
		}
	}
}
