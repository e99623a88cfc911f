// None and the four swipes have the same numbers as in TouchGestures.GestureTypes (OnTrackQTE compares them as ints);
// Tapping is the QTE's name for GestureTypes.Tap
public enum QTEGestures
{
	None = 0,
	SwipeUp = 1,
	SwipeDown = 2,
	SwipeLeft = 3,
	SwipeRight = 4,
	Tapping = 5
}
