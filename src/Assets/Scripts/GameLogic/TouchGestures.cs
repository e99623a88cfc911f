using UnityEngine;

// Turns the touch (mouse button 0) into at most one gesture a frame
public class TouchGestures : MonoBehaviour
{
	// None and the four swipes have the same numbers as in QTEGestures (OnTrackQTE compares them as ints)
	public enum GestureTypes
	{
		None = 0,
		SwipeUp = 1,
		SwipeDown = 2,
		SwipeLeft = 3,
		SwipeRight = 4,
		Tap = 5,
		SwipeLeftRight = 6,
		SwipeUpDown = 7
	}

	// Distances are fractions of Screen.height; durations are unscaled seconds (gestures happen in slow motion too)
	[SerializeField]
	private float SwipeMinDistance = 0.05f;
	[SerializeField]
	private float TapMaxDistance = 0.02f;
	[SerializeField]
	private float TapMaxDuration = 0.5f;

	private bool Touching;
	private Vector3 TouchStartPos;
	private float TouchStartTime;
	private int LastFrame = -1;
	private GestureTypes FrameGesture;

	// Keeps following the touch on frames where nobody asks for a gesture
	void Update()
	{
		UpdateGestures();
	}

	public GestureTypes UpdateGestures()
	{
		if (Time.frameCount != LastFrame)
		{
			LastFrame = Time.frameCount;
			FrameGesture = ReadTouch();
		}
		return FrameGesture;
	}

	// Forgets the current touch: nothing more is reported until the next touch starts
	public void ResetGestures()
	{
		Touching = false;
		FrameGesture = GestureTypes.None;
	}

	private GestureTypes ReadTouch()
	{
		if (Input.GetMouseButtonDown(0))
		{
			Touching = true;
			TouchStartPos = Input.mousePosition;
			TouchStartTime = Time.unscaledTime;
		}
		if (!Touching)
		{
			return GestureTypes.None;
		}

		bool released = Input.GetMouseButtonUp(0);
		if (!released && !Input.GetMouseButton(0))
		{
			Touching = false;
			return GestureTypes.None;
		}

		Vector3 delta = Input.mousePosition - TouchStartPos;
		float distance = delta.magnitude;
		if (distance >= SwipeMinDistance * Screen.height)
		{
			Touching = false;
			if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
			{
				return delta.x < 0.0f ? GestureTypes.SwipeLeft : GestureTypes.SwipeRight;
			}
			return delta.y < 0.0f ? GestureTypes.SwipeDown : GestureTypes.SwipeUp;
		}

		if (released)
		{
			Touching = false;
			if (distance <= TapMaxDistance * Screen.height && Time.unscaledTime - TouchStartTime <= TapMaxDuration)
			{
				return GestureTypes.Tap;
			}
		}
		return GestureTypes.None;
	}
}
