using UnityEngine;

// Where a character model holds its weapons
public class PlayerLocators : MonoBehaviour
{
	public Transform LeftHand;
	public Transform RightHand;
}
