/*
 * Attaches to a game object but runs no code on Awake.
 */
using UnityEngine;

public class EnableInBeta : MonoBehaviour {

	void Awake() {

	}
}
