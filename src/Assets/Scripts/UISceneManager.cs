/*
 * Holds one pre-game 3D scene per LevelManager environment, all created in Awake under
 * SceneParent. SetEnvironment shows only the matching scene and moves the player to
 * CharacterLocator. Start applies the saved current environment and tells the level list to select
 * its button. This relies on Start running after UILevelList's Awake has set its Instance.
 */
using UnityEngine;

public class UISceneManager : MonoBehaviour
{
    public static UISceneManager Instance;
    public Transform CharacterLocator;
    public Transform SceneParent;

    private UIMenuScene3D[] Scenes;

    void Awake()
    {
        Instance = this;
        CreateScenesIfNecessary();
    }

    void Start()
    {
        SetEnvironment(LevelManager.Instance.CurrentEnvironment);
        UILevelList.Instance.RefreshEnvironment();
    }

    public void SetEnvironment(LevelManager.Environments environment, bool saveSelection = false)
    {
        for (int i = 0; i < Scenes.Length; i++)
        {
            UIMenuScene3D scene = Scenes[i];
            // Only the matching scene is activated. The player is reset there with the ragdoll
            // off, and all other scenes are deactivated.
            if (scene.environment == environment)
            {
                scene.gameObject.SetActive(true);
                Player.Instance.SetRagdollEnabled(false);
                Player.Instance.MyTrans.position = CharacterLocator.position;
                Player.Instance.MyTrans.rotation = CharacterLocator.rotation;
            }
            else
            {
                scene.gameObject.SetActive(false);
            }
        }

        // The choice is stored in LevelManager every time, but it is saved only when saveSelection
        // is true.
        LevelManager.Instance.CurrentEnvironment = environment;
        if (saveSelection)
        {
            LevelManager.Instance.SaveEnvironmentSelection();
        }
    }

    private void CreateScenesIfNecessary()
    {
        if (Scenes == null)
        {
            //Get number of scenes(1 per environment)
            int numScenes = System.Enum.GetValues(typeof(LevelManager.Environments)).Length;
            Scenes = new UIMenuScene3D[numScenes];

            //Instantiate each scene
            for (int i = 0; i < numScenes; i++)
            {
                LevelManager.Environments environment = (LevelManager.Environments)i;
                // The prefab name is "PreGameScene_" followed by the environment's enum name.
                GameObject scene = GameObject.Instantiate(OTAManager.Instance.GetPreGameScenePrefab("PreGameScene_" + environment));
                Utils.ParentAndResetTransform(scene.transform, SceneParent);
                // A prefab without a UIMenuScene3D leaves a null entry, and SetEnvironment would
                // then throw on it.
                Scenes[i] = scene.GetComponent<UIMenuScene3D>();
            }
        }
    }
}
