/*
 * Holds inspector references to a character Animator and a camera snap Transform.
 */
using UnityEngine;

public class FirstPersonArtController : MonoBehaviour {
	public Animator CharacterAnimator;
    public Transform CameraSnapTarget;
}
