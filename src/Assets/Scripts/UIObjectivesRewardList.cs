using System.Collections.Generic;
using UnityEngine;

public class UIObjectivesRewardList : MonoBehaviour
{
    [SerializeField]
    private GameObject RewardPanelPrefab;

    [SerializeField]
    private GameObject RewardPanelPrefabCoins;

    private List<UIObjectivesRewardPanel> RewardPanels = new List<UIObjectivesRewardPanel>();

    void Awake()
    {
        // Each handler is removed before being added so a repeated Awake cannot register it twice.
        Unlockables.Characters.UnlockedChangedEvent -= UnlockablesChangeCallback;
        Unlockables.Characters.UnlockedChangedEvent += UnlockablesChangeCallback;

        Unlockables.Weapons.UnlockedChangedEvent    -= UnlockablesChangeCallback;
        Unlockables.Weapons.UnlockedChangedEvent    += UnlockablesChangeCallback;

        Unlockables.Environments.UnlockedChangedEvent -= UnlockablesChangeCallback;
		Unlockables.Environments.UnlockedChangedEvent += UnlockablesChangeCallback;
    }

    /// <summary>
    /// Rebuilt on every enable, as the goal group may have changed while this was hidden.
    /// </summary>
    void OnEnable()
    {
        UnlockablesChangeCallback();
    }

    void OnDestroy()
    {
        Unlockables.Characters.UnlockedChangedEvent -= UnlockablesChangeCallback;
        Unlockables.Weapons.UnlockedChangedEvent    -= UnlockablesChangeCallback;

        Unlockables.Environments.UnlockedChangedEvent -= UnlockablesChangeCallback;
    }

    public void UnlockablesChangeCallback()
    {
        //Destroy all current reward panels
        int numChildren = transform.childCount;
        // Destroy is deferred to the end of the frame, so GetChild(i) still sees every child while
        // counting up.
        for (int i=0; i < numChildren; i++)
        {
            GameObject.Destroy(transform.GetChild(i).gameObject);
        }
        RewardPanels.Clear();

        //If there is coins...
        if (Goals.CurrentGoalGroup.RewardCoins != 0)
        {
            // A coin panel appears only for a nonzero coin reward; panels are added in the order
            // coins, character, weapon, environment.
            UIObjectivesRewardPanel panel = AddRewardPanel(RewardPanelPrefabCoins, "ObjRewardPanel_Coins");
            panel.Populate(Goals.CurrentGoalGroup.RewardCoins);
        }

        //Check if there is a character reward attached to this goal which is locked(unlocked means no need to populate a reward)
        Player.Characters character;
        // An item the player already owns gets no panel, even when the goal group lists it.
        if (Goals.CurrentGoalGroup.GetUnlockCharacter(out character) &&
            Unlockables.Characters.GetState(character) == Unlockables.States.Locked)
        {
            UIObjectivesRewardPanel panel = AddRewardPanel(RewardPanelPrefab, "ObjRewardPanel_Character");
            panel.Populate(character);
        }

        //Check if there is a weapon reward attached to this goal which is locked(unlocked means no need to populate a reward)
        Weapon.WeaponNames weapon;
        if (Goals.CurrentGoalGroup.GetUnlockWeapon(out weapon) &&
            Unlockables.Weapons.GetState(weapon) == Unlockables.States.Locked)
        {
            UIObjectivesRewardPanel panel = AddRewardPanel(RewardPanelPrefab, "ObjRewardPanel_Weapon");
            panel.Populate(weapon);
        }

        //Check if there is a level theme reward attached to this goal which is locked(unlocked means no need to populate a reward)
        LevelManager.Environments levelTheme;
        if (Goals.CurrentGoalGroup.GetUnlockEnvironment(out levelTheme) &&
            Unlockables.Environments.GetState(levelTheme) == Unlockables.States.Locked)
        {
            UIObjectivesRewardPanel panel = AddRewardPanel(RewardPanelPrefab, "ObjRewardPanel_Environment");
            panel.Populate(levelTheme);
        }
    }

    private UIObjectivesRewardPanel AddRewardPanel(GameObject prefab, string gameObjectName)
    {
        GameObject rewardObj = GameObject.Instantiate(prefab);
        rewardObj.name = gameObjectName;
        RectTransform rt = rewardObj.GetComponent<RectTransform>();
        // SetParent keeps world position and scale, so both are reset afterwards.
        rt.SetParent(transform);
        rt.localPosition = Vector3.zero;
        rt.localScale = Vector3.one;

        UIObjectivesRewardPanel panel = rewardObj.GetComponent<UIObjectivesRewardPanel>();
        RewardPanels.Add(panel);
        return panel;
    }
}
