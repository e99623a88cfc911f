/*
 * Shows the current goal group's objectives, one lazily created GoalHierarchy per active goal, and
 * fills their bars in order. When bars are not snapped, Update acts as a small state machine: it
 * starts each bar's animation only after the previous one stops, then re-enables a blocking
 * object. When a child reports completion and the whole group is done, it pays the reward,
 * advances the group, and refills the same entries.
 */
using UnityEngine;

public class UIObjectivesList : MonoBehaviour
{
    [SerializeField]
    private GameObject GoalPrefab;

    [SerializeField]
    private bool SnapBarAmounts;

    [SerializeField]
    private bool SkippingEnabled = true;

    [SerializeField]
    private GameObject DisableDuringAnimations;

    [Header("Other scripts inside same prefab")]
    [SerializeField]
    private UIObjectivesRewardList RewardInfoScript;

    private GoalHierarchy[] GoalHierarchies;

    private bool Animating;
    /// <summary>
    /// -1 means no goal has started yet. It reaches TotalActiveGoals once the last bar has
    /// finished.
    /// </summary>
    private int AnimatingGoalIdx;
    
    public void OnEnable()
    {
        // Entries are created only on the first enable, so the count is fixed at that time's
        // Goals.TotalActiveGoals. Later enables reuse them.
        if (GoalHierarchies == null)
        {
            GoalHierarchies = new GoalHierarchy[Goals.TotalActiveGoals];
            for (int i = 0; i < Goals.TotalActiveGoals; i++)
            {
                GameObject item = GameObject.Instantiate(GoalPrefab);
                item.name       = "Objective_" + i;
                Utils.ParentAndResetTransform(item.transform, transform);
                GoalHierarchies[i]  = item.GetComponent<GoalHierarchy>();
                if (GoalHierarchies[i] == null)
                {
                    // The prefab must carry a GoalHierarchy component; without one, building the
                    // list stops here.
                    throw new UnityException("Could not find GoalHierarchy component attached to prefab " + GoalPrefab.name);
                }
                GoalHierarchies[i].SetParentObjectiveList(this);
            }
        }

        PopulateObjectives();

        AnimatingGoalIdx = -1;
        if (SnapBarAmounts)
        {
            Animating = false;
        }
        else
        {
            for (int i = 0; i < Goals.TotalActiveGoals; i++)
            {
                GoalHierarchies[i].PrepareBarAnimation();
            }
            // This object is optional. When set, it stays hidden until Update finds every bar
            // done.
            if (DisableDuringAnimations != null)
            {
                DisableDuringAnimations.SetActive(false);
            }
            Animating = true;
        }
    }
    private void PopulateObjectives()
    {
        // The skip cost grows linearly with the group number. For example, a starting cost of 50
        // and an increase of 25 in group 3 give 50 + 25 × 3 = 125 coins.
        int skipGoalCost = InGameCosts.AllCostsFromCSV["SkipObjectiveStartingCost"].CostCoins +
                                InGameCosts.AllCostsFromCSV["SkipObjectiveCostIncrease"].CostCoins * Goals.GetCurrentGoalGroupNumber();
        for (int i = 0; i < Goals.TotalActiveGoals; i++)
        {
            GoalHierarchies[i].Populate(Goals.CurrentGoalGroup.MyGoals[i], true, SkippingEnabled, skipGoalCost);
        }
    }

    public void SkipAllAnims()
    {
        for (int i = 0; i < Goals.TotalActiveGoals; i++)
        {
            // Only snaps the bars. Update still walks the remaining indices, at least one frame
            // each, before Animating clears.
            GoalHierarchies[i].SnapBarProgressNow();
        }
    }

    void Update()
    {
        if (Animating)
        {
            if (AnimatingGoalIdx < Goals.TotalActiveGoals)
            {
                // Advances when nothing has started yet or the current bar has stopped. With 3
                // goals the index goes -1 → 0 → 1 → 2 → 3, and the frame after reaching 3 runs the
                // else branch.
                if (AnimatingGoalIdx < 0 || !GoalHierarchies[AnimatingGoalIdx].IsAnimating())
                {
                    AnimatingGoalIdx++;
                    if (AnimatingGoalIdx < Goals.TotalActiveGoals)
                    {
                        GoalHierarchies[AnimatingGoalIdx].StartBarAnimationIfNecessary();
                    }
                }
            }
            else
            {
                if (DisableDuringAnimations != null)
                {
                    DisableDuringAnimations.SetActive(true);
                }

                Animating = false;
            }
        }
    }

    public void ChildGoalJustCompleted()
    {
        // The reward, group change, and repopulate happen only once every goal in the group is
        // complete. A partial completion just saves progress.
        if (Goals.CurrentGoalGroup.AreAllGoalsComplete())
        {
            Goals.CurrentGoalGroup.GiveReward();
            Goals.MoveToNextGoalGroup();
            // Refills the existing entries with the new group's goals and skip cost; no entries
            // are created or destroyed.
            PopulateObjectives();
            if (RewardInfoScript != null)
            {
                RewardInfoScript.UnlockablesChangeCallback();
            }
            if (UIShouldShowRateUsPanel.ShouldShowRateUsPanel())
            {
                PanelManager.Instance.EnableScreen(PanelID.RateUs);
            }
        }
        else
        {
            MetaSystem.Save();
            Goals.Save();
        }
    }
}
