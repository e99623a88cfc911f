// Stand-in for the Fyber SDK (namespace FyberPlugin): only the ad format the game names; FyberManager (src/) holds the ad logic.
namespace FyberPlugin
{
	public enum AdFormat
	{
		REWARDED_VIDEO
	}
}
