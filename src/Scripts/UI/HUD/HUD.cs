/*
 * Acts as the single scene-wide HUD controller that gameplay code reaches through the static
 * Instance set in Awake. It switches between the main and QTE hierarchies, drives the swipe, tap
 * and tutorial gesture popups, and spawns follow-icons, health bars and pickup flyouts under
 * SpawnedParentTrans from four static recycle pools. When a pickup flyout finishes its animation
 * it calls back here, and that callback is where coins are credited or the main health bar is
 * refreshed. Awake must run before these calls: it creates the gesture popups, empties the pools
 * and checks that each active goal has one goal locator.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/* This script for the main hud and the top level calls* from here * */
public class HUD : MonoBehaviour
{
    [SerializeField, Header("Children")]
    private GameObject MainHUDHierarchy;
    [SerializeField]
    private Transform SpawnedParentTrans;
    [SerializeField]
    private Animator CashAnimator;
    [SerializeField]
    private Animator PopupPerfectAnimator;
    [SerializeField]
    private HUDGetReady GetReadyScript;
    [SerializeField]
    private GameObject PauseButtonHierarchy;

    [SerializeField, Header("Indicators")]
    private GameObject RangeAttackIndicatorPrefab;
    [SerializeField]
    private GameObject HealthBarIndicatorPrefab;
    [SerializeField]
    private GameObject GestureIndicatorPrefab;
    [SerializeField]
    private GameObject GestureIndicatorPrefabMultiDir;
    [SerializeField]
    private GameObject GestureIndicatorPrefabQTE;
    [SerializeField]
    private GameObject TutorialIndicatorPrefab;
    [SerializeField]
    private GameObject TapIndicatorPrefab;

    [Header("Health")]
    public HUDHealthBar MainHealthBar;

    [Header("Weapons")]
    [SerializeField]
    private GameObject WeaponHierarchy;
    [SerializeField]
    private Image WeaponIcon;
    [SerializeField]
    private Text WeaponNameText;
    [SerializeField]
    private Text WeaponAmountText;
    [SerializeField]
    private Image WeaponRemainingBar;


    [Header("Pickups")]
    [SerializeField]
    private GameObject FlyoutCashSmallPrefab;
    [SerializeField]
    private GameObject FlyoutCashLargePrefab;
    /// <summary>
    /// Only its world position is read, as the point that coin flyouts travel to.
    /// </summary>
    [SerializeField]
    private Transform FlyoutCashDestination;
    [SerializeField]
    private GameObject FlyoutHealthPrefab;
    [SerializeField]
    private Transform FlyoutHealthDestination;


    [SerializeField, Header("Notifications")]
    private PopupMessageSlideOn PopupSlideOnScript;

    [SerializeField, Header("Objectives")]
    private GameObject GoalPrefab;
    /// <summary>
    /// Awake throws unless this array's length equals Goals.TotalActiveGoals.
    /// </summary>
    [SerializeField]
    private Transform[] GoalLocators;

    [SerializeField, Header("QTEs")]
    private GameObject QTEHierarchy;
    public HUDHealthBar QTEPlayerHealthBar;
    public HUDHealthBar QTEEnemyHealthBar;

    [SerializeField, Header("Debug")]
    private GameObject[] DebugChildrenToToggle;
    [SerializeField]
    private Text DebugMessage;

    private HUDGesturePopup GestureIndicatorSwipe;
    private HUDGesturePopup GestureIndicatorSwipeMultiDir;
    private HUDGesturePopup GestureIndicatorSwipeQTE;
    /// <summary>
    /// Built from the QTE prefab too, so after SwapQTEGestureIndicators either object can act as
    /// the active QTE indicator.
    /// </summary>
    private HUDGesturePopup GestureIndicatorSwipeUpcoming;
    /// <summary>
    /// Created on the first AddTapIndicator call and reused after that.
    /// </summary>
    private HUDGesturePopup GestureIndicatorTap;
    private HUDTutorialPopup TutorialPopup;
    /// <summary>
    /// Unscaled-time moment before which the tutorial popup will not be hidden;
    /// AddTutorialIndicator sets it.
    /// </summary>
    private float TutorialPopupDismissMinTime;
    /// <summary>
    /// Gathered in OnEnable with inactive children included, so RefreshTutorialSpecificItems also
    /// reaches hidden items.
    /// </summary>
    private DisableInTutorial[] TutorialSpecificItems;
    private Canvas ParentCanvas;
    [SerializeField]
    private float TutorialPopupMinimumTimeOnScreen = 1;


    /* HUD and Singleton -> references hierarchies of HUDs: gameplay, QTE, etc and top level calls specific events.*/


    public static HUD Instance;
    public enum HealthBars
    {
        Main,
        QTEPlayer,
        QTEEnemy,
    }
    /// <summary>
    /// Static, so the pools outlive any single HUD; Awake empties all four when a HUD wakes.
    /// </summary>
    public static RecycleStack RecyclePoolRangeAttack = new RecycleStack();
    public static RecycleStack RecyclePoolHealthBar = new RecycleStack();
    public static RecycleStack RecyclePoolCoins = new RecycleStack();
    public static RecycleStack RecyclePoolHealth = new RecycleStack();

    public delegate void ChangeEvent();
    public event ChangeEvent GoalChangedEvent;

    void Awake()
    {
        // Every other script reaches the HUD through this, and TriggerGoalChangedEvent and the
        // health flyout callback also go through it.
        Instance = this;

        EmptyRecyclePools();

        ParentCanvas = GetComponentInParent<Canvas>();

        DisablePopupPerfect();

        GetReadyScript.gameObject.SetActive(false);

        // The Hide methods null-check these popups, so a Hide call that comes before this point
        // skips them instead of failing.
        CreateGestureIndicators();

        // Each active goal needs its own locator; a count mismatch raises an exception at the end
        // of Awake.
        if (GoalLocators.Length != Goals.TotalActiveGoals)
        {
            throw new UnityException("Number of GoalLocators error: expected " + Goals.TotalActiveGoals + ", found " + GoalLocators.Length);
        }
    }
    void OnEnable()
    {
        // Refresh
        TutorialSpecificItems = GetComponentsInChildren<DisableInTutorial>(true);
    }
    void Update()
    {
        // Goals
        Goals.Check();
    }

    
    //HUD Single USE calls  - outside of triggered HUD functions, these should just be used once each or structured carefully.

    //Refresh all settings for the HUD to defaults
    public void ResetToDefaultView()
    {
        // The weapon panel stays hidden until EnableWeaponAmountRemaining shows it again.
        MainHUDHierarchy.SetActive(true);
        QTEHierarchy.SetActive(false);
        WeaponHierarchy.SetActive(false);

        HideGestureIndicator();
        HideUpcomingGestureIndicator();
        HideTapIndicator();

        // Snaps instead of animating, so the main bar shows current health with no transition.
        MainHealthBar.SetValue(Player.Instance.GetHealthPercent());
        MainHealthBar.ShowShield(Perks.Get(Perks.Types.Shield));
    }
    public void ShowQTEView()
    {
        MainHUDHierarchy.SetActive(false);
        QTEHierarchy.SetActive(true);

        // Snapped because the QTE bar has only just been shown and may still hold an older fill
        // value.
        SetHealth(QTEPlayerHealthBar, Player.Instance.GetHealthPercent(), true);
    }
    public void RefreshTutorialSpecificItems()
    {
        for (int i = 0; i < TutorialSpecificItems.Length; ++i)
        {
            TutorialSpecificItems[i].Refresh();
        }
    }
    public void SetPauseButtonVisible(bool enable)
    {
        PauseButtonHierarchy.SetActive(enable);
    }
    public void SetPauseButtonVisibleAfterDelay(bool enable, float delay)
    {
        // WaitForSeconds counts scaled time, so while Time.timeScale is zero the visibility change
        // waits until time resumes.
        StartCoroutine(SetPauseButtonVisibleAfter(enable, delay));
    }
    private IEnumerator SetPauseButtonVisibleAfter(bool enable, float delay)
    {
        yield return new WaitForSeconds(delay);
        SetPauseButtonVisible(enable);
    }
    public void ShowGetReady()
    {
        GetReadyScript.gameObject.SetActive(true);
        GetReadyScript.StartCountdown();
    }



    //Metagame/Objectives 

    public void TriggerGoalChangedEvent()
    {
        // The event is raised on Instance; with no subscribers nothing happens.
        if (Instance.GoalChangedEvent != null)
        {
            Instance.GoalChangedEvent();
        }
    }
    //recycle everything recyclable for indicators
    private void EmptyRecyclePools()
    {
        RecyclePoolRangeAttack.Empty();
        RecyclePoolHealthBar.Empty();
        RecyclePoolCoins.Empty();
        RecyclePoolHealth.Empty();
    }
    public HUDIndicatorIcon AddRangeAttackIndicator(Transform transformToFollow)
    {
        // The indicator is reparented without keeping its world position, and Setup is given the
        // same pool the object was taken from.
        GameObject newIndicator = RecyclePoolRangeAttack.RetrieveOrCreate(RangeAttackIndicatorPrefab, true);
        newIndicator.transform.SetParent(SpawnedParentTrans, false);
        HUDIndicatorIcon script = newIndicator.GetComponent<HUDIndicatorIcon>();
        script.Setup(transformToFollow, RecyclePoolRangeAttack);
        return script;
    }



    //Indicator / UserInput feedback 

    //Enter damage state in gameplay -> indicator 
    public HUDIndicatorHealthBar AddHealthBarIndicator(Transform transformToFollow)
    {
        GameObject newIndicator = RecyclePoolHealthBar.RetrieveOrCreate(HealthBarIndicatorPrefab, true);
        newIndicator.transform.SetParent(SpawnedParentTrans, false);
        HUDIndicatorHealthBar script = newIndicator.GetComponent<HUDIndicatorHealthBar>();
        script.Setup(transformToFollow, RecyclePoolHealthBar);
        return script;
    }
    //Create all gesture indicator types and hide them away
    private void CreateGestureIndicators()
    {
        GestureIndicatorSwipe = CreateGestureIndicator(GestureIndicatorPrefab);
        GestureIndicatorSwipeMultiDir = CreateGestureIndicator(GestureIndicatorPrefabMultiDir);
        GestureIndicatorSwipeQTE = CreateGestureIndicator(GestureIndicatorPrefabQTE);
        // Also uses the QTE prefab, because it takes turns with the QTE indicator as the active
        // one.
        GestureIndicatorSwipeUpcoming = CreateGestureIndicator(GestureIndicatorPrefabQTE);
        // Sets the three swipe indicators to Idle; the upcoming indicator is not touched here.
        HideGestureIndicator();
    }
    //Create an indicator
    /* 
     * Indicator Prefabs:
     * -Prefabs for the different combat styles
     * -one action QTE indicator
     * -tutorial indicator and guide*/
    private HUDGesturePopup CreateGestureIndicator(GameObject prefab)
    {
        GameObject obj = Instantiate<GameObject>(prefab);
        // Passing false for worldPositionStays keeps the prefab's own local layout under the
        // canvas parent.
        obj.transform.SetParent(SpawnedParentTrans, false);
        return obj.GetComponent<HUDGesturePopup>();
    }

    //Public calls for the start and end of an indicator, or extension of an indicator when chaining
    //Show them on the screen , chaining etc if required 

    //Show the indicator 
    public HUDGesturePopup ShowGestureIndicator(string gestureName)
    {
        ShowGestureIndicator(gestureName, ref GestureIndicatorSwipe);
        return GestureIndicatorSwipe;
    }
    //show the continuous direction indicator
    public HUDGesturePopup ShowGestureIndicatorMultiDir(string gestureName)
    {
        ShowGestureIndicator(gestureName, ref GestureIndicatorSwipeMultiDir);
        return GestureIndicatorSwipeMultiDir;
    }
    //QTE indicators
    public HUDGesturePopup ShowGestureIndicatorQTE(string gestureName)
    {
        ShowGestureIndicator(gestureName, ref GestureIndicatorSwipeQTE);
        return GestureIndicatorSwipeQTE;
    }
    // chainging multiples of them on the fly: only QTEs chain for now tho
    public void ShowUpcomingGestureIndicator(string gestureName)
    {
        // Plays the state "<gesture>_QueueSpawn", so "Up" plays "Up_QueueSpawn"; the animator
        // controller needs a state with that exact name.
        ShowGestureIndicator(gestureName + "_QueueSpawn", ref GestureIndicatorSwipeUpcoming);
    }
    private void ShowGestureIndicator(string gestureName, ref HUDGesturePopup popup)
    {
        // The object is activated before Play so its animator can run. Play restarts the named
        // state on layer 0 from time 0. Speed goes back to 1 so that a slowdown from
        // MatchQTESwipeGestureSpeedToDuration does not carry over.
        popup.gameObject.SetActive(true);
        popup.Anim.Play(gestureName, 0, 0);
        popup.Anim.speed = 1f;
    }
    //Slow the animation match the cut surpass duration 
    public void MatchQTESwipeGestureSpeedToDuration(float duration)
    {
        // Speed is the inverse of the duration: 2 seconds gives speed 0.5, so a one-second clip
        // lasts two seconds. Call this after ShowGestureIndicatorQTE, because that method resets
        // speed to 1.
        GestureIndicatorSwipeQTE.Anim.speed = 1f / duration;
    }

    //Hide then again
    public void HideGestureIndicator()
    {
        // Indicators are hidden by returning them to their Idle state, not by deactivating them.
        if (GestureIndicatorSwipe != null)
        {
            GestureIndicatorSwipe.Anim.Play("Idle", 0, 0);
        }
        if (GestureIndicatorSwipeMultiDir != null)
        {
            GestureIndicatorSwipeMultiDir.Anim.Play("Idle", 0, 0);
        }
        if (GestureIndicatorSwipeQTE != null)
        {
            GestureIndicatorSwipeQTE.Anim.Play("Idle", 0, 0);
        }
    }
    public void HideUpcomingGestureIndicator()
    {
        if (GestureIndicatorSwipeUpcoming != null)
        {
            GestureIndicatorSwipeUpcoming.Anim.Play("Idle", 0, 0);
        }
    }
    public HUDGesturePopup SwapQTEGestureIndicators(string gestureName)
    {
        // Swap!
        HUDGesturePopup temp = GestureIndicatorSwipeQTE;
        // After the swap, the queued indicator becomes the active QTE one and gets the
        // "<gesture>_QueueActivate" trigger. The previously active object becomes the slot that
        // the next ShowUpcomingGestureIndicator fills.
        GestureIndicatorSwipeQTE = GestureIndicatorSwipeUpcoming;
        GestureIndicatorSwipeUpcoming = temp;
        GestureIndicatorSwipeQTE.Anim.SetTrigger(gestureName + "_QueueActivate");
        return GestureIndicatorSwipeQTE;
    }

    //Tap form of indicator
    public HUDGesturePopup AddTapIndicator()
    {

        // Created only on first use; later calls only reactivate it.
        if (GestureIndicatorTap == null)
        {
            GameObject obj = Instantiate<GameObject>(TapIndicatorPrefab);
            obj.transform.SetParent(SpawnedParentTrans, false);
            GestureIndicatorTap = obj.GetComponent<HUDGesturePopup>();
        }
        GestureIndicatorTap.gameObject.SetActive(true);
        return GestureIndicatorTap;
    }
    public void HideTapIndicator()
    {
        if (GestureIndicatorTap != null)
        {
            GestureIndicatorTap.gameObject.SetActive(false);
        }
    }


    //Dedicated Tutorial indicator for all gestures 
    public HUDTutorialPopup AddTutorialIndicator()
    {
        if (TutorialPopup == null)
        {
            GameObject obj = Instantiate<GameObject>(TutorialIndicatorPrefab);
            obj.transform.SetParent(SpawnedParentTrans, false);
            TutorialPopup = obj.GetComponent<HUDTutorialPopup>();
        }
        TutorialPopup.gameObject.SetActive(true);
        // Unscaled time keeps the minimum on-screen time running while the game is paused.
        TutorialPopupDismissMinTime = Time.unscaledTime + TutorialPopupMinimumTimeOnScreen;
        return TutorialPopup;
    }
    //removal functions for tutorial indicator 
    public void HideTutorialIndicator(GameObject gameObj)
    {
        // Hides the shared TutorialPopup no earlier than TutorialPopupDismissMinTime. With the
        // default minimum of 1, a popup shown at 10.0 and asked to hide at 10.3 stays on screen
        // until 11.0.
        StartCoroutine(RemoveTutorialPopupAfterMinDelay());
    }
    private IEnumerator RemoveTutorialPopupAfterMinDelay()
    {
        // Checks once per frame instead of waiting a fixed delay, so it uses the latest deadline
        // even if AddTutorialIndicator ran again in the meantime.
        while (Time.unscaledTime < TutorialPopupDismissMinTime)
        {
            yield return null;
        }
        TutorialPopup.gameObject.SetActive(false);
    }



    //GameState feedback       - !!! Use HUDGesturePopup Class !!!
    //State in a QTE 
    public void ShowPopupPerfect()
    {
        PopupPerfectAnimator.gameObject.SetActive(true);
        PopupPerfectAnimator.Play("Flash", 0, 0);
        AudioController.Play("QTE_Perfect");
    }
    public void DisablePopupPerfect()
    {
        PopupPerfectAnimator.gameObject.SetActive(false);
    }
    //state when starting the game / ending a QTE
    public void ShowShield(bool visible)
    {
        MainHealthBar.ShowShield(visible);
    }

    //Combat feedback      - !!! Use HUDGesturePopup Class !!!
    //Sets health bar for player 
    public void SetHealth(HUDHealthBar healthBarScript, float percent, bool snapImmediately = false)
    {
        // Snapping sets the fill directly. Otherwise the bar animates over ten fixed steps, but
        // only when this HUD and the bar object are both themselves active; if either is inactive,
        // the call leaves the bar unchanged.
        if (snapImmediately)
        {
            healthBarScript.SetValue(percent);
        }
        else if (gameObject.activeSelf && healthBarScript.gameObject.activeSelf)
        {
            StartCoroutine(healthBarScript.Animate(percent));
        }
    }
    //Coin pickup spawn
    public void SpawnCoins(Vector3 worldPos, bool isSmallAmount)
    {
        GameObject newObj = RecyclePoolCoins.RetrieveOrCreate(isSmallAmount ? FlyoutCashSmallPrefab : FlyoutCashLargePrefab, true);
        // SetParent keeps the world position here, so localPosition and localScale are set
        // explicitly afterwards, with the pickup's world position mapped into the parent canvas'
        // space.
        newObj.transform.SetParent(SpawnedParentTrans);
        newObj.transform.localPosition = (Vector3)ParentCanvas.WorldToCanvas(worldPos, null);
        newObj.transform.localScale = Vector3.one;
        HUDPickupFlyout script = newObj.GetComponent<HUDPickupFlyout>();
        // When the flight ends, OnCoinsParticleSystemFinished credits the coins and returns the
        // object to the coin pool.
        script.Animate(FlyoutCashDestination.position, OnCoinsParticleSystemFinished);
    }
    private void OnCoinsParticleSystemFinished(GameObject gameObj)
    {
        // The per-pickup amount from GameSettings goes through Perks.CalcCoins, and the result is
        // added to both the coin currency and the CoinsCollected stat.
        int amountToAdd = Perks.CalcCoins(GameSettings.Instance.CoinsFromPickup);
        Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, amountToAdd);
        GameStats.Add(GameStats.Ints.CoinsCollected, amountToAdd);
        RecyclePoolCoins.Recycle(gameObj);
        CashAnimator.Play("Add");
    }
    public void OnPickupCashStart()
    {
        CashAnimator.SetTrigger("AddStart");
    }
    //Player health spawn
    public void SpawnHealth(Vector3 worldPos)
    {
        GameObject newObj = RecyclePoolHealth.RetrieveOrCreate(FlyoutHealthPrefab, true);
        newObj.transform.SetParent(SpawnedParentTrans);
        newObj.transform.localPosition = (Vector3)ParentCanvas.WorldToCanvas(worldPos, null);
        newObj.transform.localScale = Vector3.one;
        HUDPickupFlyout script = newObj.GetComponent<HUDPickupFlyout>();
        script.Animate(FlyoutHealthDestination.position, OnHealthParticleSystemFinished);
    }
    private void OnHealthParticleSystemFinished(GameObject gameObj)
    {
        // Animates the main bar to the player's health at the moment the flyout lands, so the bar
        // moves on arrival instead of at pickup.
        Instance.SetHealth(Instance.MainHealthBar, Player.Instance.GetHealthPercent(), false);
        RecyclePoolHealth.Recycle(gameObj);
    }

    //state exposition 
    public void ShowPopupMessage(PopupMessageBase.PopupInfo popupInfo)
    {
        PopupSlideOnScript.gameObject.SetActive(true);
        PopupSlideOnScript.PopupOrQueue(popupInfo);
    }


    //Weapon Displays HUD - displayed at top of HUD
    /* -Handgun 
     * -Shotgun 
     * -ranged weapon*/
    public void EnableWeaponAmountRemaining(string labelText, int amount)
    {
        WeaponHierarchy.SetActive(true);
        // The icon comes from the player's current weapon, not from the label passed in.
        WeaponIcon.sprite = GameSettings.Instance.GetWeaponInfo(Player.Instance.CurrentWeapon).Icon;
        WeaponNameText.text = labelText;

        // Starts with a full bar, since percent 1 means full.
        SetWeaponAmountRemaining(amount, 1);
    }
    public void SetWeaponAmountRemaining(int amount, float percent)
    {
        // A percent of exactly 0 hides the whole weapon panel and leaves the text and fill as they
        // were. Any other value is shown as given: 0.25 with amount 3 gives a quarter-filled bar
        // and the text "3".
        if (percent == 0)
        {
            WeaponHierarchy.SetActive(false);
        }
        else
        {
            WeaponRemainingBar.fillAmount = percent;
            WeaponAmountText.text = amount.ToString();
        }
    }
}
