using UnityEngine;

//placed on each 3d thing on the main menu scene
//enables and disables the correct elements depending on selected environment
public class UIMenuScene3D : MonoBehaviour {

    /// <summary>
    /// UISceneManager keeps active only the scene whose environment matches the selection.
    /// </summary>
    public LevelManager.Environments environment;
}
