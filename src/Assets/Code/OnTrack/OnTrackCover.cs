/*
 * Manages a cover stop with one or more CoverPosition children. CoverPositionSettings is matched
 * to those children by index, and both arrays must be the same length. The first time the player
 * reaches the input-lock, camera-blend or interact area, the position nearest the player is
 * chosen, and it also sets the snap start on the spline. Swipes left and right then step through
 * neighbouring positions, and each position's settings decide the cover type and the allowed exit
 * swipes. Enemies are woken at most once per reset. The approach camera type decides whether the
 * camera focuses on the cover on entry or only once the player reaches the position.
 */
using UnityEngine;

public class OnTrackCover : OnTrackInteract
{
    /// <summary>
    /// Zero means SetLaneChangeCameraSpeeds uses the camera's default transition duration.
    /// </summary>
    [Header("Camera"), Range(0, 1), SerializeField] private float CameraDurationOverrideLaneChange = 0;
    [SerializeField] private ApproachCameraTypes ApproachCameraType;

    /// <summary>
    /// Entry i applies to the i-th CoverPosition found among the children, and PostAwake throws if
    /// the counts differ.
    /// </summary>
    [Header("Cover Positions)"), SerializeField]    private CoverPositionInfo[] CoverPositionSettings;

    [Header("Enemies"), SerializeField] private bool WakeUpEnemiesOnStart = true;
    /// <summary>
    /// Woken by ActivateEnemiesNow and checked by AreMoreEnemiesAlive.
    /// </summary>
    public OnTrackEnemy[] Enemies;

    /// <summary>
    /// Optional; SetNextCoverHighlights does nothing when it is null.
    /// </summary>
    [Header("Finish"), SerializeField]  private OnTrackCover NextOnTrackCover;
    public bool ExitWaitsForSwipe;
    public float ExitAccelerationMultOverride;

    [Header("Tutorial (Optional)")]
    public string TutorialText;
    public float TutorialTextDelay = 0;

    private CoverPosition[] CoverPositions;
    /// <summary>
    /// Null means no position has been chosen yet. ResetToStartState clears it, so the next
    /// approach picks the nearest position again.
    /// </summary>
    private CoverPosition CurrentCoverPosition;
    /// <summary>
    /// Indexes both CoverPositions and CoverPositionSettings, so SetCoverPosition must be the only
    /// place that changes it.
    /// </summary>
    private int CurrentCoverPosIndex;
    private PlayerCamera PlayerCameraScript;
    private CoverHighlight[] Highlights;
    /// <summary>
    /// Guards ActivateEnemiesNow so each enemy gets one WakeUp per reset.
    /// </summary>
    private bool EnemiesWokenUp = false;

    // use reaction rect instead of collider boxes
    protected ActionAreaRect ActionAreaReact = new ActionAreaRect();

    [System.Serializable]
    public class CoverPositionInfo
    {
        public Player.CoverTypes CoverType;
        public bool CanExitLeft;
        public bool CanExitUp;
        public bool CanExitRight;
        public bool DoExitAnimation = true;
    };

    private enum ApproachCameraTypes
    {
        HangBack,
        RotateLeft,
        RotateRight,
    }

    // ----------------------------------------------------

    protected override Player.InteractTypes GetInteractType()
    {
        return Player.InteractTypes.Cover;
    }

    /// <summary>
    /// These accessors read the settings of the current position, so they depend on a position
    /// having been set.
    /// </summary>
    public Player.CoverTypes GetCurrentCoverType() { return CoverPositionSettings[CurrentCoverPosIndex].CoverType; }
    public bool CanExitLeft() { return CoverPositionSettings[CurrentCoverPosIndex].CanExitLeft; }
    public bool CanExitRight() { return CoverPositionSettings[CurrentCoverPosIndex].CanExitRight; }
    public bool CanExitUp() { return CoverPositionSettings[CurrentCoverPosIndex].CanExitUp; }
    public bool DoExitAnimation() { return CoverPositionSettings[CurrentCoverPosIndex].DoExitAnimation; }

    private void SetCoverPosition(int index)
    {
        CurrentCoverPosIndex = index;
        CurrentCoverPosition = CoverPositions[CurrentCoverPosIndex];
    }

    protected override void PostAwake()
    {
        // Includes inactive children; throws a UnityException when no CoverPosition exists or when
        // the settings count does not match.
        base.PostAwake();
        
        PlayerCameraScript = PlayerCamera.Instance;
        CoverPositions = GetComponentsInChildren<CoverPosition>(true);
        if (CoverPositions == null || CoverPositions.Length == 0) {
            throw new UnityException("Could not find any CoverPosition components under the hierarchy of '" + gameObject.name + "'");
        }
        if (CoverPositions.Length != CoverPositionSettings.Length) {
            throw new UnityException("Number of 'Cover Position Settings' (" + CoverPositionSettings.Length + ") in OnTrackCover object '" + gameObject.name + "' does not match number of 'Cover Positions' (" + CoverPositions.Length + ") in the art prefab '" + ChildPrefab.name + "'");
        }

        Highlights = GetComponentsInChildren<CoverHighlight>(true);
        CurrentCoverPosition = null;
    }

    public override void ResetToStartState()
    {
        base.ResetToStartState();
        EnemiesWokenUp = false;
        CurrentCoverPosition = null;

        // Highlights stay hidden until the player next enters the input-locked area.
        SetHighlights(false);
    }

    public override void PlayerEnteredInputLockedArea()
    {
        base.PlayerEnteredInputLockedArea();

        // When this is off, enemies wake only through a WakeUpChildObjects signal or a direct
        // ActivateEnemiesNow call.
        if (WakeUpEnemiesOnStart) {
            ActivateEnemiesNow();
        }

        // choose starting cover based on nearest Cover location
        if (CurrentCoverPosition == null) {
            FindStartingCoverPosition();
        }

        SetHighlights(true);
    }

    public override void PlayerEnteredInteractArea()
    {
        // choose starting cover based on nearest Cover location
        if (CurrentCoverPosition == null) {
            FindStartingCoverPosition();
        }

        // The crouch type comes from the chosen position's settings, so a position must be chosen
        // first.
        PlayerScript.StartEnteringCoverCrouch(GetCurrentCoverType());

        //--- Camera ---

        // apply default fovs as specified in the tuning block
        for (int i = 0; i < CoverPositions.Length; i++) {
            // A zero FOV means use the default. The default is written back into the component, so
            // later entries see a non-zero value: with a default of 60, the field becomes 60 and
            // stays 60.
            if (CoverPositions[i].CameraFOVOverride == 0) {
                CoverPositions[i].CameraFOVOverride = PlayerCameraScript.GetDefaultFOV();
            }
        }

        // Rotating approach types wait for PlayerReachedInteractionPosition before focusing on the
        // cover.
        if (ApproachCameraType == ApproachCameraTypes.HangBack) {
            FocusCameraOnCoverPosition();
        }
    }

    private void FocusCameraOnCoverPosition()
    {
        // snap focus on cover position, use fov for it (or reset back)
        PlayerCameraScript.SetSnapTargetTransform(CurrentCoverPosition.CameraTargetInCover, false);
        PlayerCameraScript.SetNewSnapFOV(CurrentCoverPosition.CameraFOVOverride);
    }

    protected override void PlayerEnteredCameraBlendArea()
    {
        base.PlayerEnteredCameraBlendArea();

        if (CurrentCoverPosition == null) {
            FindStartingCoverPosition();
        }

        // The intro transition duration comes from the tuning range picked by RangeDistance.
        PlayerCameraScript.SetTransitionDuration(GameSettings.Instance.CoverIntroCameraDurations.GetRange(RangeDistance));

        //--- Camera ---

        // in 1st person?
        if (PlayerCameraScript.IsInFirstPerson()) {
            // snap back to 3rd person
            PlayerCameraScript.GoToThirdPerson(false);
        }

        // Any enum value without a case throws.
        switch (ApproachCameraType) {
            case ApproachCameraTypes.HangBack:
                PlayerCameraScript.SetTuning(GameSettings.Instance.CoverApproachCameraTuningHangBack, false);
                break;
            case ApproachCameraTypes.RotateLeft:
                PlayerCameraScript.SetTuning(GameSettings.Instance.CoverApproachCameraTuningLeft, false);
                break;
            case ApproachCameraTypes.RotateRight:
                PlayerCameraScript.SetTuning(GameSettings.Instance.CoverApproachCameraTuningRight, false);
                break;
            default:
                throw new UnityException("Unhandled Approach Camera Type " + ApproachCameraType);
        }
    }

    /// <summary>
    /// Compares squared distances, so no square roots are taken. The comparison is strict, so ties
    /// keep the lower index: squared distances 16, 9, 9 select index 1. The chosen position's
    /// transform then becomes the snap start, and its spline node and progress are looked up; the
    /// method throws if no spline position is found.
    /// </summary>
    private void FindStartingCoverPosition()
    {
        // choose starting cover based on nearest Cover location
        SetCoverPosition(0);
        float nearestCoverDist = (CurrentCoverPosition.transform.position - PlayerScript.MyTrans.position).sqrMagnitude;
        for (int i = 1; i < CoverPositions.Length; i++) {
            float dist = (CoverPositions[i].transform.position - PlayerScript.MyTrans.position).sqrMagnitude;
            if (dist < nearestCoverDist) {
                SetCoverPosition(i);
                nearestCoverDist = dist;
            }
        }

        // update snap-start info
        PlayerSnapToLocatorStart = CurrentCoverPosition.transform;
        if (!parentKit.GetClosestSplinePosition(PlayerSnapToLocatorStart.position, out PlayerSnapNode, out PlayerSnapNodeProgress)) {
            throw new UnityException("Could not find closest spline position to " + PlayerSnapToLocatorStart.name + " at " + PlayerSnapToLocatorStart.position + ", using kit " + parentKit);
        }
    }

    public override void Notify(SignalTypes signal)
    {
        if (signal == SignalTypes.WakeUpChildObjects) {
            ActivateEnemiesNow();
        }
    }

    protected override void PopulateActionAreas(GameSettings gameSettings)
    {
        ActionAreaInputLock.Populate(gameSettings.CoverRangesInputLock.GetRange(RangeDistance), InteractAreaWidth, false);
        ActionAreaInteract.Populate(gameSettings.CoverRangesInteract.GetRange(RangeDistance), InteractAreaWidth, false);
        // HangBack uses its own blend range, and both rotating types share the side-view range.
        var blends = (ApproachCameraType == ApproachCameraTypes.HangBack) ? gameSettings.CoverRangesCameraBlendHangBack : gameSettings.CoverRangesCameraBlendSideView;
        ActionAreaCameraBlend.Populate(blends.GetRange(RangeDistance), InteractAreaWidth, false);
        ActionAreaReact.Populate(0, InteractAreaWidth, false);
    }

    public override void PlayerReachedInteractionPosition()
    {
        base.PlayerReachedInteractionPosition();
        // Snaps the player's speed straight to idle so they stop at the cover.
        PlayerScript.SetSpeedBehaviour(Player.Speeds.Idle, Player.SpeedChangeTypes.SnapCurrent);

        switch (ApproachCameraType) {
            case ApproachCameraTypes.HangBack:
                break;
            case ApproachCameraTypes.RotateLeft:
            case ApproachCameraTypes.RotateRight:
                // now that we've rotated start rotating around position camera (which has rotation baked in)
                FocusCameraOnCoverPosition();
                break;
            default:
                throw new UnityException("Unhandled Approach Camera Type " + ApproachCameraType);
        }
    }

    public void ActivateEnemiesNow()
    {
        // Repeated calls are ignored until ResetToStartState clears the flag.
        if (!EnemiesWokenUp) {
            EnemiesWokenUp = true;
            for (int i = 0; i < Enemies.Length; i++) {
                Enemies[i].Notify(SignalTypes.WakeUp);
            }
        }
    }

    public bool AreMoreEnemiesAlive()
    {
        // Returns true as soon as one enemy is alive; an empty array gives false.
        for (int i = 0; i < Enemies.Length; i++) {
            if (Enemies[i].IsAlive())
                return true;
        }

        return false;
    }

    public string GetExitGestureIndicatorName()
    {
        // Directions are appended in the order Left, Right, Up, so left plus up gives
        // "SwipeLeftUp". With no exits allowed, an error is logged and "SwipeUp" is returned.
        string name = "Swipe";
        if (CanExitLeft()) {
            name += "Left";
        }
        if (CanExitRight()) {
            name += "Right";
        }
        if (CanExitUp()) {
            name += "Up";
        }
        if (name == "Swipe") {
            Debug.LogError("No exit directions found for Cover object " + gameObject.name + " position " + CurrentCoverPosIndex + ", defaulting to Up");
            name += "Up";
        }
        return name;
    }

    public bool DoesGestureMatchExitState(TouchGestures.GestureTypes gesture)
    {
        // Only up, left and right swipes can match, and each only when the current position allows
        // that exit.
        return ((gesture == TouchGestures.GestureTypes.SwipeUp && CanExitUp()) ||
                (gesture == TouchGestures.GestureTypes.SwipeLeft && CanExitLeft()) ||
                (gesture == TouchGestures.GestureTypes.SwipeRight && CanExitRight()));
    }

    public CoverPosition MoveToNewCoverPosition(TouchGestures.GestureTypes gesture)
    {
        // Returns the new position, or null when the swipe leads nowhere, in which case the
        // current position is kept.
        int index = CheckForNewCoverPosition(gesture);
        if (index >= 0) {
            SetCoverPosition(index);
            return CurrentCoverPosition;
        }
        return null;
    }
    /// <summary>
    /// Checks only the array bounds, not the exit flags, and changes no state. With three positions
    /// at index 2, a right swipe gives -1 and a left swipe gives 1.
    /// </summary>
    public int CheckForNewCoverPosition(TouchGestures.GestureTypes gesture)
    {
        if (gesture == TouchGestures.GestureTypes.SwipeLeft && CurrentCoverPosIndex > 0) {
            return CurrentCoverPosIndex - 1;
        }
        if (gesture == TouchGestures.GestureTypes.SwipeRight && CurrentCoverPosIndex < CoverPositions.Length - 1) {
            return CurrentCoverPosIndex + 1;
        }
        return -1;
    }

    public void ChangeToCurrentShootingCamera()
    {
        // The camera's FOV is snapped to its target first; then the duration is set before the new
        // target, so the move to the shooting view uses the cover shoot duration.
        PlayerCameraScript.SnapToTargetFOV();
        PlayerCameraScript.SetTransitionDuration(GameSettings.Instance.CoverShootCameraTransitionDuration);
        PlayerCameraScript.SetSnapTargetTransform(CurrentCoverPosition.CameraTargetShooting, false);
    }
    public void ChangeToCurrentDuckingCamera()
    {
        PlayerCameraScript.SnapToTargetFOV();
        PlayerCameraScript.SetTransitionDuration(GameSettings.Instance.CoverShootCameraTransitionDuration);
        PlayerCameraScript.SetSnapTargetTransform(CurrentCoverPosition.CameraTargetInCover, false);
    }

    public void SetLaneChangeCameraSpeeds()
    {
        if (CameraDurationOverrideLaneChange != 0) {
            PlayerCameraScript.SetTransitionDuration(CameraDurationOverrideLaneChange);
        }
        else {
            PlayerCameraScript.SetDefaultTransitionDuration();
        }
    }

    // --------------------------------------------------------------

    public void SetNextCoverHighlights(bool enable)
    {
        if (NextOnTrackCover != null) {
            NextOnTrackCover.SetHighlights(enable);
        }
    }

    /// <summary>
    /// Turns the GameObject of each CoverHighlight found in PostAwake on or off, including ones
    /// that started inactive.
    /// </summary>
    public void SetHighlights(bool enable)
    {
        for (int i = 0; i < Highlights.Length; i++) {
            Highlights[i].gameObject.SetActive(enable);
        }
    }
}
