/*
 * Runs the in-game level lifecycle. It instantiates a level prefab from OTAManager under its own
 * transform, resets camera, lighting, HUD, player, time scale and audio, sends run analytics and
 * fades from the menus into play. A player who has not finished the tutorial is redirected: the
 * tutorial level loads one frame later behind a loading screen and re-enters StartLevel. The class
 * also tracks the selected environment, which is persisted in PlayerPrefs and pushed to
 * SkyboxController when set, along with its display name and image. It tracks the current kit
 * difficulty and the run distance at which Hard began. Awake throws unless PlayAudio and StopAudio
 * are on the same GameObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Loads/manages in-game levels
/// </summary>
public class LevelManager : MonoBehaviour
{
    /// <summary>
    /// Describes the level StartLevel will load. LevelPrefabName is the key passed to
    /// OTAManager.GetLevelPrefab, and Title is also sent as the analytics location.
    /// </summary>
    public class LevelInfo
    {
        public string LevelPrefabName = null;
        public string Title = "[[TITLE GOES HERE]]";
        public string Description = "[[SITUATION/DESCRIPTION GOES HERE]]";
    }

    public enum Environments
    {
        Temple,
        Desert,
        Warehouse,
        Wilderness,
    }

    /// <summary>
    /// PlayerPrefs key holding the selected environment as its enum integer, so reordering
    /// Environments changes what a saved value means.
    /// </summary>
    private const string PlayerPrefsKeyEnvironment = "SelectedEnvironment";

    [SerializeField] private Sprite SpriteTemple = null;
    [SerializeField] private Sprite SpriteDesert = null;
    [SerializeField] private Sprite SpriteWarehouse = null;
    [SerializeField] private Sprite SpriteWilderness = null;

    /// <summary>
    /// InitialEnvironment below is the fallback Awake uses only when PlayerPrefs has no saved
    /// environment.
    /// </summary>
    [Header("Testing")]
    [Header("Environments")]
    [SerializeField] private Environments InitialEnvironment = Environments.Wilderness;

    [SerializeField] private string EnvironmentNameTemple = "TEMPLE";
    [SerializeField] private string EnvironmentNameDesert = "OLD WEST";
    [SerializeField] private string EnvironmentNameWarehouse = "WAREHOUSE";
    [SerializeField] private string EnvironmentNameWilderness = "WILDERNESS";

    /// <summary>
    /// StartLevel compares the requested prefab name with TutorialLevel to decide whether a player
    /// who has not finished the tutorial may proceed.
    /// </summary>
    [Header("Tutorial")]
    [SerializeField] private string TutorialLevel = null;
    [SerializeField] private Environments TutorialEnvironment = Environments.Temple;
    [SerializeField] private Player.Characters TutorialCharacter;

    /// <summary>
    /// Callers fill this before StartLevel. The tutorial path overwrites all three fields.
    /// </summary>
    [HideInInspector] public LevelInfo CurrentLevelInfo = new LevelInfo();
    private PlayAudio PlayAudioScript = null;
    private StopAudio StopAudioScript = null;

    public static LevelManager Instance = null;
    public LevelContainer CurrentLevel { get; private set; }
    public Kit.Difficulties CurrentKitDifficulty { get; private set; }
    /// <summary>
    /// Holds the DistanceRun stat at the moment difficulty last changed to Hard. Other difficulty
    /// changes leave it as it was.
    /// </summary>
    public float HardRunDistanceStart { get; private set; }

    private Environments _CurrentEnvironment;

    public bool IsInTutorialMode()
    {
        return (CurrentLevel != null && CurrentLevel.LevelType == LevelContainer.LevelTypes.Tutorial);
    }

    public bool IsInTestMode()
    {
        return (CurrentLevel != null && CurrentLevel.LevelType == LevelContainer.LevelTypes.Test);
    }

    /// <summary>
    /// Sets Intro directly rather than through UpdateKitDifficuly, so HardRunDistanceStart keeps
    /// its old value.
    /// </summary>
    public void ResetKitDifficulty()
    {
        CurrentKitDifficulty = Kit.Difficulties.Intro;
    }

    public string GetCurrentEnvironmentName()
    {
        return GetEnvironmentName(CurrentEnvironment);
    }

    public void SaveEnvironmentSelection()
    {
        PlayerPrefs.SetInt(PlayerPrefsKeyEnvironment, (int)CurrentEnvironment);
        PlayerPrefs.Save();
    }

    public Environments CurrentEnvironment
    {
        get
        {
            return _CurrentEnvironment;
        }
        set
        {
            _CurrentEnvironment = value;
            // Each assignment, even of the current value, makes SkyboxController destroy and
            // rebuild the skybox.
            SkyboxController.Instance.SetEnvironment(CurrentEnvironment);
        }
    }

    private void Awake()
    {
        // A single static instance; a later Awake on another LevelManager replaces it.
        Instance = this;

        PlayAudioScript = GetComponent<PlayAudio>();
        if (PlayAudioScript == null)
        {
            throw new UnityException("Could not find PlayAudio script attached to GameObject '" + gameObject.name + "'");
        }

        StopAudioScript = GetComponent<StopAudio>();
        if (StopAudioScript == null)
        {
            throw new UnityException("Could not find StopAudio script attached to GameObject '" + gameObject.name + "'");
        }

        // The stored integer is cast back to Environments and written to the field, not the
        // property, so no skybox is built at this point.
        int selectedEnvironment = PlayerPrefs.GetInt(PlayerPrefsKeyEnvironment, (int)InitialEnvironment);
        _CurrentEnvironment = (Environments)selectedEnvironment;
    }

    private void Start()
    {
        // The gameplay child camera stays off in menus until StartLevel enables it.
        PlayerCamera.Instance.SetChildCameraEnabled(false);
    }

    public void StartLevel(bool testLevel = false)
    {
        // Until the tutorial is finished, any level other than TutorialLevel is replaced by the
        // tutorial. The second call from LoadTutorialLevelNextFrame has the tutorial's name set,
        // so it passes this check.
        if (!FTUEManager.IsTutorialFinished() && CurrentLevelInfo.LevelPrefabName != TutorialLevel)
        {
            LoadTutorialLevel();
            return;
        }

        // Clears the previous level and disables the player before the new one is created. This
        // throws if CurrentLevelInfo is null.
        DeleteLoadedLevel();

        // Instantiate the level
        GameObject levelPrefab = OTAManager.Instance.GetLevelPrefab(CurrentLevelInfo.LevelPrefabName);
        GameObject newLevel = GameObject.Instantiate(levelPrefab);
        newLevel.transform.parent = transform;
        Transform trans = newLevel.transform;
        // The chained assignment zeroes both local rotation and local position, so the level sits
        // at this object's origin.
        trans.localEulerAngles = trans.localPosition = Vector3.zero;
        newLevel.SetActive(true);
        // When the component is missing, the exception comes after the new level is already
        // parented and active.
        CurrentLevel = newLevel.GetComponent<LevelContainer>();
        if (CurrentLevel == null)
        {
            throw new UnityException("Could not find LevelContainer script attached to GameObject '" + newLevel.name + "'");
        }

        // Set up the camera
        PlayerCamera.Instance.SetChildCameraEnabled(true);
        PlayerCamera.Instance.GoToLevelStartCamera();

        // Set up player lighting
        PlayerLightController.Instance.EnablePlayerLight(true);

        // Make sure the HUD goal display and player are set up
        Goals.CurrentGoalGroup.TagCurrentAmounts();
        HUD.Instance.ResetToDefaultView();
        HUD.Instance.RefreshTutorialSpecificItems();
        HUD.Instance.SetPauseButtonVisible(false);
        FromDuskUIManager.Instance.ReviveController.Reset();
        Player.Instance.ResetToBeginning();
        TimeScaleController.Instance.ResetTimeScale();

        // Set volume back to default values when level starts (there's some in-game muting that happens, e.g. if the player stops)
        AudioController.SetCategoryVolume("MUSIC", 1.0f);
        AudioController.SetCategoryVolume("Player", 1.0f);
        AudioController.SetCategoryVolume("Weapon", 1.0f);

        // Send Upsight weapons
        Weapon.WeaponNames[] selectedWeapons = Weapon.GetSelectedWeapons();
        // One dictionary is reused and cleared after every TrackEvent, so each event carries a
        // single key. Without the Clear, the second Add of "Weapon" would throw on the duplicate
        // key.
        Dictionary<string, object> eventData = new Dictionary<string, object>(); //tmp dict to hold with weapon event
        for (int i = 0; i < selectedWeapons.Length; i++)
        {
            eventData.Add("Weapon", selectedWeapons[i].ToString());
            UpsightHandler.TrackEvent("RunInfo.WeaponSelected", eventData);
            eventData.Clear();
        }
        //Send character selected
        eventData.Add("Character", Player.Instance.CurrentCharacter.ToString());
        UpsightHandler.TrackEvent("RunInfo.CharacterSelected", eventData);
        eventData.Clear();
        //Send location
        eventData.Add("Location", CurrentLevelInfo.Title);
        UpsightHandler.TrackEvent("RunInfo.LocationSelected", eventData);
        eventData.Clear();
        //Send perk selected
        if(Perks.Get(Perks.Types.DoubleAmmo)){
            eventData.Add("Perk", "DoubleAmmo");
            UpsightHandler.TrackEvent("RunInfo.PerkSelected", eventData);
            eventData.Clear();
        }
        if(Perks.Get(Perks.Types.DoubleCash)){
            eventData.Add("Perk", "DoubleCash");
            UpsightHandler.TrackEvent("RunInfo.PerkSelected", eventData);
            eventData.Clear();
        }
        if(Perks.Get(Perks.Types.Shield)){
            eventData.Add("Perk", "Shield");
            UpsightHandler.TrackEvent("RunInfo.PerkSelected", eventData);
            eventData.Clear();
        }
        if(Perks.Get(Perks.Types.StartWithWeapon)){
            eventData.Add("Perk", "StartWithWeapon");
            UpsightHandler.TrackEvent("RunInfo.PerkSelected", eventData);
            eventData.Clear();
        }
        
        // Play music
        if (!string.IsNullOrEmpty(CurrentLevel.MusicName))
        {
            PlayAudioScript.PlayClip(CurrentLevel.MusicName);
        }

        // Transition from UI to game view
        PanelManager.Instance.DisableAllScreens(true);
        // The first ScreenCover gets a near-instant black FadeOut. After 0.1 s the coroutine turns
        // on the skybox, runs a 3-second black FadeIn and shows only the HUD screen.
        ScreenCover.Instances[0].FadeOut(0.001f, Color.black);
        StartCoroutine(WaitThenFadeInEverything());
    }

    public void DeleteLoadedLevel()
    {
        if (CurrentLevelInfo == null)
        {
            throw new UnityException("Could not start, CurrentLevelInfo is null");
        }

        PlayerCamera.Instance.GoToThirdPerson(true);
        Player.Instance.SetWeapon(Weapon.WeaponNames.None);
        Player.Instance.enabled = false;
        PlayerCamera.Instance.SetState(PlayerCamera.States.FollowTarget);
        PlayerCamera.Instance.SetChildCameraEnabled(false);

        PlayerLightController.Instance.EnablePlayerLight(false);

        // Unity's Destroy is deferred to the end of the frame, so childCount does not change
        // during the loop and each index reaches a different child. Every child of this object is
        // removed, which includes any level StartLevel placed here.
        for (int i = 0; i < transform.childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }

        PauseNotifier.Reset();
    }

    private IEnumerator WaitThenFadeInEverything()
    {
        // WaitForSeconds uses scaled time; StartLevel has just reset the time scale before
        // starting this coroutine.
        yield return new WaitForSeconds(0.1f);
        SkyboxController.Instance.TurnOnOrOff(true);
        ScreenCover.Instances[0].FadeIn(3, Color.black);
        PanelManager.Instance.EnableOnlyScreen(PanelID.HUD);
    }

    public void LoadTutorialLevel()
    {
        // Show loading screen so the user knows something is happening (the next frame might take a few seconds to process)
        PanelManager.Instance.EnableOnlyScreen(PanelID.Loading);

        // Give the UI a chance to refresh once before starting to do the frame-spike-tastic process of loading a level
        StartCoroutine(LoadTutorialLevelNextFrame());
    }

    private IEnumerator LoadTutorialLevelNextFrame()
    {
        // Waits one frame so the loading screen can draw before the heavy level load.
        yield return null;

        UISceneManager.Instance.SetEnvironment(TutorialEnvironment, false);
        Player.Instance.SetCharacter(TutorialCharacter, false, false);
        CurrentLevelInfo.Title = "TUTORIAL";
        CurrentLevelInfo.Description = "Complete the tutorial!";
        CurrentLevelInfo.LevelPrefabName = TutorialLevel;
        // LevelPrefabName now equals TutorialLevel, so StartLevel loads it instead of redirecting
        // again.
        StartLevel();
    }

    public void PrepareInteractExitCamera(OnTrackInteract onTrackInteract, float delay)
    {
        StartCoroutine(InteractExitCameraAfterDelay(onTrackInteract, delay));
    }

    private IEnumerator InteractExitCameraAfterDelay(OnTrackInteract onTrackInteract, float delay)
    {
        // The delay is in seconds of scaled time.
        yield return new WaitForSeconds(delay);
        onTrackInteract.SetExitCamera();
    }

    public void UpdateKitDifficuly(Kit.Difficulties difficulty)
    {
        // Only a real change is recorded. Switching to Hard at a DistanceRun of 1200 stores 1200,
        // and a repeated Hard call leaves it.
        if (difficulty != CurrentKitDifficulty)
        {
            CurrentKitDifficulty = difficulty;

            if (CurrentKitDifficulty == Kit.Difficulties.Hard)
            {
                HardRunDistanceStart = GameStats.Get(GameStats.Floats.DistanceRun);
            }
        }
    }

    /// <summary>
    /// Returns the inspector-set display name. Any value outside the four declared members throws.
    /// </summary>
    public string GetEnvironmentName(Environments environment)
    {
        switch (environment)
        {
            case Environments.Temple:     return EnvironmentNameTemple;
            case Environments.Desert:     return EnvironmentNameDesert;
            case Environments.Warehouse:  return EnvironmentNameWarehouse;
            case Environments.Wilderness: return EnvironmentNameWilderness;
            default: throw new UnityException("Unhandled environment '" + environment + "', cannot get full name");
        }
    }

    /// <summary>
    /// Returns the inspector-set sprite, null if unassigned. Any value outside the four declared
    /// members throws.
    /// </summary>
    public Sprite GetEnvironmentImage(Environments environment)
    {
        switch (environment)
        {
            case Environments.Temple:     return SpriteTemple;
            case Environments.Desert:     return SpriteDesert;
            case Environments.Warehouse:  return SpriteWarehouse;
            case Environments.Wilderness: return SpriteWilderness;
            default: throw new UnityException("Unhandled environment '" + environment + "' for getting popup image");
        }
    }
}
