using System;
using UnityEngine;

[Serializable]
public class KitConnection : MonoBehaviour {
    public Kit parent;
    public KitConnection connectedTo;

    public Transform locator;

    //Transform last used to initialise the connection.
    //Generators can use this to set back their locators to the intended position after connection.
    public Vector3 originalPosition;
    public Quaternion originalRotation;

    public void Initialise(Kit parent, Transform locator) {
        this.parent = parent;
        this.locator = locator;

        // Stores local values so ResetTransform restores the locator relative to its parent, even
        // if the kit has moved since.
        originalPosition = locator.localPosition;
        originalRotation = locator.localRotation;
    }

    public void ResetTransform() {
        locator.localPosition = originalPosition;
        locator.localRotation = originalRotation;
    }
}
