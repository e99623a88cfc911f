using UnityEngine;

// Sits beside an Animator and passes its animation events on to another object (usually the owning OnTrack or the Player).
// An animation event calls Relay with the name of the method to call on the receiver.
public class AnimationEventRelay : MonoBehaviour
{
	public GameObject reciever;

	public void Relay(string eventName)
	{
		if (reciever != null)
		{
			reciever.SendMessage(eventName, SendMessageOptions.DontRequireReceiver);
		}
	}
}
