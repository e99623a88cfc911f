using UnityEngine;
using UnityEngine.UI;

public class DragToRotate : MonoBehaviour
{
	public Transform TransformToRotate;
	public float SpeedMult = 0.5f;
	public float MaxSpeed = 100f;
	public float ActiveScreenMinY = 0.4f;
	public float ActiveScreenMaxY = 0.7f;

	private Vector3 localEulerAngles;
	private Vector3 lastTouchPosition;
	private bool isDragging;

	void Awake() {
		localEulerAngles = TransformToRotate.localEulerAngles;
		isDragging = false;
	}

	void OnEnable() {
		isDragging = false;
	}

	void OnDisable() {
		isDragging = false;
		TransformToRotate.localEulerAngles = localEulerAngles = Vector3.zero;
	}

	void Update() {
		if (isDragging) {
			// We're currently dragging, update our rotation
			if (Input.GetMouseButtonUp(0)) {
				// We're done dragging
				isDragging = false;
			} else {
				Vector3 currentTouch = Input.mousePosition;
				localEulerAngles.y -= Mathf.Clamp((currentTouch.x - lastTouchPosition.x) * SpeedMult, -MaxSpeed, MaxSpeed);
				lastTouchPosition = currentTouch;
			}
		} else if (Input.GetMouseButtonDown(0)) {
			// We're not dragging. First, ensure we clicked in the area we're looking for.
			lastTouchPosition = Input.mousePosition;
			if (lastTouchPosition.y > Screen.height * ActiveScreenMinY
			    && lastTouchPosition.y < Screen.height * ActiveScreenMaxY) {
				// We're in the valid Y range
				isDragging = true;
			}
		}

		// Always update the Euler angles
		TransformToRotate.transform.localEulerAngles = localEulerAngles;
	}
}
