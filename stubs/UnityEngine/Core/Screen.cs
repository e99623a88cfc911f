// Stand-in for UnityEngine.Screen: a portrait phone screen, 1080 x 1920 unless a test or the player changes it.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
	}
}
