/// <summary>
/// 	An individual version number.
/// </summary>
public static class CurrentBundleVersion
{
	public static readonly string Version = "0.5";
	public static readonly string BuildDate = "2016-12-12";
}

/// <summary>
/// 	Stick this on some text somewhere in the game to describe the version that was created
/// </summary>
public class VersionNumber : UILabelBase
{
	protected override void Awake()
	{
		base.Awake();

		// Reads as "v", the version, then the build date in parentheses.
		LabelText.text = "v" + CurrentBundleVersion.Version + " (" + CurrentBundleVersion.BuildDate + ")";
	}

	public void ToggleVisibility()
	{
		LabelText.enabled = !LabelText.enabled;
		// Keeps the QTE debug info shown exactly while the version label is shown.
		OnTrackQTE.ShowDebugInfo = LabelText.enabled;
	}
}
