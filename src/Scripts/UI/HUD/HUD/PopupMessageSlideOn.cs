using UnityEngine;

// HUD notification that slides on, stays a moment and goes away by itself
public class PopupMessageSlideOn : PopupMessageBase
{
	[SerializeField]
	private float DisplayDuration = 2f;

	private float TimeLeft;

	protected override void Show(PopupInfo info)
	{
		base.Show(info);
		TimeLeft = DisplayDuration;
	}

	private void Update()
	{
		TimeLeft -= Time.unscaledDeltaTime;
		if (TimeLeft <= 0)
		{
			Dismiss();
		}
	}
}
