/*
 * Component whose only data is a camera type chosen from two QTE values.
 */
using UnityEngine;

public class LocatorCamera : MonoBehaviour {
	public enum CameraTypes {
		QTERegularMoves,
		QTETapping,
	}
	
	public CameraTypes CameraType;
}
