/*
 * Runs a quick-time-event encounter: as the player crosses its action areas it wakes the enemy,
 * optionally runs it in, sets fog, vignette, camera and a segmented enemy health bar, then steps
 * through QTEMoves. AdvanceQTESequence is a state machine whose first switch picks the next
 * SequenceStates value and whose second starts that state's prompt, replay or tapping. Update
 * polls touch input against timer fields, where zero means idle, and calls AdvanceQTESequence
 * again when timers expire. A failed move sets Fail and play resumes with the next move.
 * QTESequenceComplete restores the scene and marks the interaction passed.
 */
using UnityEngine;
using SignalTypes = OnTrack.SignalTypes;

public class OnTrackQTE : OnTrackInteract
{
	public static bool ShowDebugInfo = true;

    /// <summary>
    /// Fog density change per second of scaled time in BlendFogTo.
    /// </summary>
    const float FogChangeSpeed = 1.0f;
    /// <summary>
    /// Seconds of Time.fixedTime between replay steps of a finished regular combo.
    /// </summary>
    const float RegularAnimTimeBeforeNextMove = 1.0f;
    /// <summary>
    /// The enemy attack trigger fires this many unscaled seconds before the gesture deadline.
    /// </summary>
    const float AttackTimeBeforeEndOfGesture = 0.5f;
    /// <summary>
    /// Unscaled pause after a correct mid-combo gesture before the next one is prompted.
    /// </summary>
    const float SuccessTimeBeforeNextGesture = 0.5f;

    [SerializeField, Header("Tuning")]
    QTEDifficulties Difficulty;
    [SerializeField]
    SpawnStates SpawnState;
    /// <summary>
    /// Player-to-start-locator distance at or beyond which the run offset reaches its full
    /// RunSpeed.
    /// </summary>
    [SerializeField, Header("Running To Meet Player")]
    float PlayerDistanceToStartRunning;
    /// <summary>
    /// Nonzero enables running: it is both the maximum forward offset in UpdateRunning and the
    /// animator's RunSpeed parameter.
    /// </summary>
    [SerializeField]
    float RunSpeed;
    /// <summary>
    /// Added to the run offset, so the offset never drops below this value while running.
    /// </summary>
    [SerializeField]
    float RunEarlyStopDistance = .5f;
    [SerializeField, Header("Tutorial")]
    string TutorialText;
    /// <summary>
    /// Ordered moves; CurrentMoveIndex walks it from 0, and stepping past the end completes the
    /// sequence.
    /// </summary>
    [UnityEngine.HideInInspector]
    public System.Collections.Generic.List<QTEMove> QTEMoves = new System.Collections.Generic.List<QTEMove>();
    [UnityEngine.HideInInspector]
    public bool MainListFoldedOut;

    protected ActionAreaRect ActionAreaReact = new ActionAreaRect();
    Animator CharacterAnimator;
    Transform RegularMovesCameraTarget;
    Transform TappingMovesCameraTarget;
    SequenceStates SequenceState;
    /// <summary>
    /// Starts at -1 so the first StartNextMove lands on move 0; its parity also picks the attack
    /// side.
    /// </summary>
    int CurrentMoveIndex;
    /// <summary>
    /// Position in CurrentMove.Gestures, used for both the prompt pass and the replay pass of a
    /// regular move; StartNextMove resets it to 0.
    /// </summary>
    int RegularMoveGestureIndex;
    QTEMove CurrentMove;
    QTEGestures CurrentGesture;

    /// <summary>
    /// Absolute times of pending steps, with 0 meaning not running. Deadline, attack cue and
    /// success delay use Time.unscaledTime, so time-scale changes do not stretch them;
    /// RegularMoveAdvanceTime uses Time.fixedTime.
    /// </summary>
    float GestureEndTime;
    float StartAttackAnimTime;
    float GestureSuccessAdvanceTime;
    float RegularMoveAdvanceTime;

    /// <summary>
    /// Taps landed in the current Tapping move; StartGesture resets it and HurtOrKillPlayer refunds
    /// that many health segments.
    /// </summary>
    int TapCount;
    /// <summary>
    /// Captured only when a fog override is configured, so completion can blend back to it.
    /// </summary>
    float OriginalFog;
    QTETuning Tuning;
    /// <summary>
    /// Authored rotation of the regular camera target; SetCameraTarget adds swipe offsets to this
    /// base rather than to the current rotation.
    /// </summary>
    Vector3 RegularCameraTargetOriginalEulers;

    [UnityEngine.HideInInspector]
    public bool isMoveCombo;

	/// <summary>
	/// Starts at 1 in PrepareHealthBar and drops one segment per hit reaction, tap or special
	/// finish.
	/// </summary>
	float HealthBarValue;
	float HealthBarSegmentSize;

    protected override ActionArea GetReactToPlayerArea(GameSettings gameSettingsScript) { return ActionAreaReact; }
	protected override bool UsesLocatorSnapStart() { return true; }
	protected override bool UsesLocatorSnapEnd() { return true; }

    /// <summary>
    /// Transform.FindChild matches a name or slash path relative to the child prefab's root, not
    /// arbitrary descendants.
    /// </summary>
    public Transform GetChildTransformInChildPrefab(string childName)
    {
        return ChildPrefab.transform.FindChild(childName);
    }

    #region Update

    private bool Failed()
    {
        return SequenceState == SequenceStates.Fail;
    }


    void PlaySucessAudio()
    {
        AudioController.Play("QTE_Pass");
    }
    void PlayFailAudio()
    {
        AudioController.Play("QTE_Fail");
    }

    /// <summary>
    /// Even move indices attack from the left and odd ones from the right: index 0 or 2 gives left,
    /// 1 gives right.
    /// </summary>
    bool IsAttackingFromLeft()
    {
        return (CurrentMoveIndex & 1) == 0;
    }

    public float GetSwipeDuration()
    {
        return Tuning.SwipeDuration;
    }

    bool IsFastForwardHeld() { return Input.touchCount > 3 || Input.GetKey(KeyCode.F); }

    private void RefreshHealthBar(bool snapImmediately)
    {
        HUD.Instance.SetHealth(HUD.Instance.QTEEnemyHealthBar, HealthBarValue, snapImmediately);
    }

    /// <summary>
    /// With an empty QTEMoves, Count - 1 is -1, so even the starting index counts as the last move.
    /// </summary>
    public bool IsOnLastMove()
    {
        return CurrentMoveIndex >= QTEMoves.Count - 1;
    }
    /// <summary>
    /// The last-move check runs first, so the index + 1 lookup stays in range.
    /// </summary>
    public bool IsNextMoveARegularMove()
    {
        return !IsOnLastMove() && QTEMoves[CurrentMoveIndex + 1].MoveType == QTEMoveTypes.Regular;
    }

    protected override Player.InteractTypes GetInteractType() { return Player.InteractTypes.QTE; }

    /// <summary>
    /// Each area takes the entry picked by RangeDistance from its GameSettings QTE range table, all
    /// with InteractAreaWidth.
    /// </summary>
    protected override void PopulateActionAreas(GameSettings gameSettings)
    {
        ActionAreaInputLock.Populate(gameSettings.QTERangesInputLock.GetRange(RangeDistance), InteractAreaWidth, false);
        ActionAreaInteract.Populate(gameSettings.QTERangesInteract.GetRange(RangeDistance), InteractAreaWidth, false);
        ActionAreaCameraBlend.Populate(gameSettings.QTERangesCameraBlend.GetRange(RangeDistance), InteractAreaWidth, false);
        ActionAreaReact.Populate(gameSettings.QTERangesReact.GetRange(RangeDistance), InteractAreaWidth, false);
    }


    /// <summary>
    /// Throws unless at least one LocatorCamera, inactive ones included, sits under the child
    /// prefab; a later locator of the same type overrides an earlier one.
    /// </summary>
    protected override void ChildPrefabCreated()
    {
        //Animation
        CharacterAnimator = ChildPrefab.GetComponentInChildren<Animator>();
        AnimRelayCommon.LinkChildAnimRelays(gameObject);

        //Cameras
        LocatorCamera[] cameraLocators = ChildPrefab.GetComponentsInChildren<LocatorCamera>(true);
        if (cameraLocators == null || cameraLocators.Length == 0)
        {
            throw new UnityException("Could not find LocatorCamera anywhere under " + ChildPrefab.name);
        }
        for (int i = 0; i < cameraLocators.Length; i++)
        {
            LocatorCamera current = cameraLocators[i];
            if (current.CameraType == LocatorCamera.CameraTypes.QTERegularMoves)
            {
                RegularMovesCameraTarget = current.transform;
                RegularCameraTargetOriginalEulers = RegularMovesCameraTarget.localEulerAngles;

            }
            else if (current.CameraType == LocatorCamera.CameraTypes.QTETapping)
            {
                TappingMovesCameraTarget = current.transform;
            }
        }

        //The start animation
        if (SpawnState != SpawnStates.None)
        {
            // Update(0) applies the intro's first frame at once, and disabling the animator
            // freezes that pose until PlayerEnteredReactArea re-enables it and restarts the clip.
            CharacterAnimator.Play("Intro_" + SpawnState.ToString(), 0, 0);
            CharacterAnimator.Update(0);
            CharacterAnimator.enabled = false;
        }
    }

    /// <summary>
    /// Returns to PreQTE with index -1 and re-reads the difficulty tuning, which PrepareHealthBar
    /// and the gesture timer read later.
    /// </summary>
    public override void ResetToStartState()
    {
        base.ResetToStartState();
        CurrentMoveIndex = -1;
        CurrentMove = null;
        CurrentMove = null;
        CurrentGesture = QTEGestures.None;
        SequenceState = SequenceStates.PreQTE;
        CacheTuning();

        if (RunSpeed != 0)
        {
            //Leaving active if player is behind the qte, just deactivating if run speed
            //When it's active, OnEnable is called.  When we call SetActive(false), the run logic won't be called
            ChildPrefab.SetActive(false);
            // Adds a 180° turn about Y on every reset; PlayerReachedInteractionPosition later
            // zeroes the local rotation.
            CharacterAnimator.transform.localEulerAngles += Vector3.up * 180f;
        }
    }

    void CacheTuning()
    {
        switch (Difficulty)
        {
            case QTEDifficulties.Easy:
                Tuning = GameSettings.Instance.QTETuningEasy;
                break;
            case QTEDifficulties.Medium:
                Tuning = GameSettings.Instance.QTETuningMedium;
                break;
            case QTEDifficulties.Hard:
                Tuning = GameSettings.Instance.QTETuningHard;
                break;
            default:
                throw new UnityException("Unhandled Difficulty " + Difficulty);
        }
    }

    /// <summary>
    /// Acts only when the base accepts the change. UpdateRunning runs before SetActive(true), so a
    /// running enemy is already at its offset when shown; on leaving the awake state, a player
    /// still pointing at this interaction is reset.
    /// </summary>
    public override bool SetOnTrackStatus(OnTrack.OnTrackStatuses status)
    {
        if (base.SetOnTrackStatus(status))
        {
            if (IsAwake())
            {
                if (RunSpeed != 0)
                {
                    UpdateRunning();
                    ChildPrefab.SetActive(true);
                    CharacterAnimator.SetFloat("RunSpeed", RunSpeed);
                }
            }
            else
            {
                //check if we need to deselect this one
                if (PlayerScript != null && PlayerScript.InteractOnTrack == this)
                {
                    PlayerScript.ResetInteract();
                }
            }
            return true;
        }
        return false;
    }


    /// <summary>
    /// Re-enables the animator frozen in ChildPrefabCreated and replays the intro from its start.
    /// </summary>
    protected override void PlayerEnteredReactArea()
    {
        base.PlayerEnteredReactArea();

        //Animation
        if (SpawnState != SpawnStates.None)
        {
            CharacterAnimator.enabled = true;
            CharacterAnimator.Play("Intro_" + SpawnState.ToString(), 0, 0);
        }

    }


    /// <summary>
    /// Advancing from PreQTE calls StartNextMove, which enters the first move's state.
    /// </summary>
    void StartSequenceNow()
    {
        Player.Instance.InteractOnTrack = this;
        CameraAnimator.enabled = true;

        AdvanceQTESequence();
    }

    public override void Notify(SignalTypes signal)
    {
        switch (signal)
        {
            case SignalTypes.WakeUp:
                {
                    //we just need to make sure the player exits the vehicle and instantly faces us
                    PlayerEnteredInputLockedArea();
                    PlayerReachedInteractionPosition();
                }
                break;
        }
    }

    /// <summary>
    /// Wakes the enemy if it is still below Awake and builds the health bar from QTEMoves and
    /// Tuning before any move runs.
    /// </summary>
    public override void PlayerEnteredInputLockedArea()
    {
        base.PlayerEnteredInputLockedArea();

        if (OnTrackStatus < OnTrackStatuses.Awake)
        {
            SetOnTrackStatus(OnTrackStatuses.Awake);
        }

        // A zero override leaves fog alone; OriginalFog is captured before the blend starts.
        if (GameSettings.Instance.QTEFogDensityOverride != 0)
        {
            OriginalFog = RenderSettings.fogDensity;
            StartCoroutine(BlendFogTo(GameSettings.Instance.QTEFogDensityOverride));
        }

        ScreenCover.Instances[(int)PlayerCamera.CoverTypes.Vignette].
            FadeOut(GameSettings.Instance.QTEVignetteFadeTime, GameSettings.Instance.QTEVignetteColor);

		PrepareHealthBar();

        PlayerScript.SetSpeedBehaviour(Player.Speeds.Hard, Player.SpeedChangeTypes.SmoothChange);
    }

    protected override void PlayerEnteredCameraBlendArea()
    {
        base.PlayerEnteredCameraBlendArea();


        if (QTEMoves.Count == 0)
        {
            throw new UnityException("QTE does not have any moves");
        }
        // Only the first move picks the entry camera; for Special and Tapping the special camera
        // clip is loaded at frame 0 with speed 0, and StartSpecialMove later sets speed to 1.
        QTEMoveTypes moveType = QTEMoves[0].MoveType;
        switch (moveType)
        {
            case QTEMoveTypes.Regular:
                SetCameraTarget(moveType);
                break;
            case QTEMoveTypes.Special:
            case QTEMoveTypes.Tapping:
                CameraAnimator.Play(PlayerScript.GetQTESpecialAnim(), 0, 0);
                CameraAnimator.speed = 0;
                SetCameraTarget(moveType);
                break;
            default:
                throw new UnityException("Unhandled QTE Move Type " + moveType);
        }

        PlayerScript.CharacterAnimator.SetTrigger("QTE_Entrance");
    }

    public override void PlayerReachedInteractionPosition()
    {
        base.PlayerReachedInteractionPosition();

        //no footsteps and only music
        AudioController.SetCategoryVolume("Footstep", 0);
        AudioController.SetCategoryVolume("MUSIC", 0.5f);

        //positioning fun
        Transform characterCustomAnimTrans = CharacterAnimator.transform;
        // Zeroing rotation and position undoes the reset's 180° turn and any run offset before the
        // player is snapped to the start locator at idle.
        CharacterAnimator.transform.localEulerAngles = Vector3.zero;
		characterCustomAnimTrans.localPosition = Vector3.zero;

        PlayerScript.SnapToPosition(PlayerSnapToLocatorStart);
        PlayerScript.SetSpeedBehaviour(Player.Speeds.Idle, Player.SpeedChangeTypes.SnapCurrent);

        //controller player animations
        StartSequenceNow();

    }

    #endregion Update


    /// <summary>
    /// Until the player reaches position only the run offset updates. Afterwards, while the player
    /// lives, Tapping polls taps and other states poll gestures; the gesture check does nothing
    /// while no deadline is set, and both advance timers are checked every frame.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (!PlayerHasReachedInteractionPosition && IsAwake())
        {
            if (RunSpeed != 0)
            {
                UpdateRunning();
            }
        }
        else if (!PlayerScript.IsDead())
        {
            if (SequenceState == SequenceStates.Tapping)
            {
                UpdateTapMashing();
            }
            else
            {
                UpdateGestureIfNecessary();
            }
            UpdateRegularMoveAnimIfNecessary();
            UpdateGestureSuccessTimerIfNecessary();
        }
    }

    /// <summary>
    /// Offset = min(distance / PlayerDistanceToStartRunning, 1) * RunSpeed + RunEarlyStopDistance.
    /// Example: distance 10, start distance 20, RunSpeed 8, early stop 0.5 gives 0.5 * 8 + 0.5 =
    /// 4.5 along local forward, shrinking as the player closes in.
    /// </summary>
    void UpdateRunning()
    {
        float run = (PlayerSnapToLocatorStart.position - PlayerScript.MyTrans.position).magnitude;

        run = run / PlayerDistanceToStartRunning;

        if (run > 1)
        {
            run = 1;
        }

        float distance = run * RunSpeed;

        distance += RunEarlyStopDistance;

        CharacterAnimator.transform.localPosition = Vector3.forward * distance;
    }

    void SetCameraTarget(QTEMoveTypes moveType)
    {
        Transform t;
        switch (moveType)
        {
            case QTEMoveTypes.Regular:
                t = RegularMovesCameraTarget;
                if (t == null)
                {
                    throw new UnityException("QTE '" + gameObject.name + "' has no RegularMovesCameraTarget set");
                }


                // if throwing gesture, then apply euler rotation

                Vector3 euler = RegularCameraTargetOriginalEulers;

                // Swipe offsets apply only during the replay pass. The rotation is rebuilt from
                // the original each call, so any other state restores the authored angle.
                if (SequenceState == SequenceStates.RegularMoveAnims)
                {
                    if (CurrentGesture == QTEGestures.SwipeUp)
                    {
                        euler += GameSettings.Instance.QTECameraRotationSwipeUp;
                    } else if (CurrentGesture == QTEGestures.SwipeLeft)
                    {
                        euler += GameSettings.Instance.QTECameraRotationSwipeLeft;
                    } else if (CurrentGesture == QTEGestures.SwipeRight)
                    {
                        euler += GameSettings.Instance.QTECameraRotationSwipeRight;
                    } else if (CurrentGesture == QTEGestures.SwipeDown) {
                        euler += GameSettings.Instance.QTECameraRotationSwipeDown;
                    }
                    PlayerCamera.Instance.SetTransitionDuration(GameSettings.Instance.QTERegularCameraDuration);
                }
                else
                {
                    PlayerCamera.Instance.SetDefaultTransitionDuration();
                }

                RegularMovesCameraTarget.localEulerAngles = euler;

                // Zero means no FOV override.
                if (GameSettings.Instance.QTERegularFOVOverride != 0)
                {
                    PlayerCamera.Instance.SetNewSnapFOV(GameSettings.Instance.QTERegularFOVOverride);
                    
                }


                break;
            case QTEMoveTypes.Special:
                // Special moves frame with the camera prefab's target and a short 0.125 s
                // transition.
                t = PrefabCameraScript.CameraTarget;
                PlayerCamera.Instance.SetTransitionDuration(0.125f);
                PlayerCamera.Instance.SnapToFollowingFOV();

                break;
            case QTEMoveTypes.Tapping:
                t = TappingMovesCameraTarget;
                PlayerCamera.Instance.SetDefaultTransitionDuration();
                PlayerCamera.Instance.SnapToFollowingFOV();
                break;
            default:
                throw new UnityException("Unhandled QTE Move Type " + moveType);
        }
        PlayerCamera.Instance.SetSnapTargetTransform(t, false);
    }

    /// <summary>
    /// Runs only while GestureEndTime is set, which StartGestureTimer does and StartGesture does
    /// not. A timeout passes true only for Special moves. A wrong gesture passes true, and
    /// FailedMove then cues the attack only if its cue has not fired yet.
    /// </summary>
    void UpdateGestureIfNecessary()
    {
        if (GestureEndTime != 0)
        {
            if (Time.unscaledTime > GestureEndTime)
            {
                FailedMove(CurrentMove.MoveType == QTEMoveTypes.Special);
            }
            else
            {
                StartAttackAnimIfNecessary();
                TouchGestures.GestureTypes gesture = PlayerScript.TouchGestureScript.UpdateGestures();

                // Compares underlying integers of two different enums, so a match requires
                // corresponding members to share numeric values.
                if (((int)gesture) == ((int)CurrentGesture))
                {
                    PlaySucessAudio();
                    FinishGesture(true);

                    // Only the final gesture of a regular combo advances immediately; earlier
                    // gestures advance through GestureSuccessAdvanceTime set in FinishGesture.
                    if (SequenceState == SequenceStates.RegularMoveGestures && RegularMoveGestureIndex == CurrentMove.Gestures.Count - 1)
                    { //we finished a combo
                        AdvanceQTESequence();
                    }
                }
                else if (gesture != TouchGestures.GestureTypes.None)
                {
                    FailedMove(true);
                }
            }
        }
    }

    void UpdateRegularMoveAnimIfNecessary()
    {
        if (RegularMoveAdvanceTime != 0)
        {
            // Each expiry replays the next gesture animation or, after the last one, starts the
            // next move.
            if (Time.fixedTime > RegularMoveAdvanceTime)
            {
                RegularMoveAdvanceTime = 0;
                AdvanceQTESequence();
            }
        }
    }

    void UpdateGestureSuccessTimerIfNecessary()
    {
        if (GestureSuccessAdvanceTime != 0)
        {
            if (Time.unscaledTime > GestureSuccessAdvanceTime)
            {
                // Cleared before advancing so the timer fires once.
                GestureSuccessAdvanceTime = 0;
                AdvanceQTESequence();
            }
        }
    }

    /// <summary>
    /// Cleared on firing, so the attack triggers at most once per gesture; FailedMove treats a
    /// nonzero value as the attack not yet started.
    /// </summary>
    public void StartAttackAnimIfNecessary()
    {
        if (StartAttackAnimTime != 0)
        {
            if (Time.unscaledTime > StartAttackAnimTime)
            {
                StartAttackAnimTime = 0;
                if (CurrentMove.MoveType == QTEMoveTypes.Regular)
                {
                    CharacterAnimator.SetTrigger(GetNextAttackAnimTriggerName());
                }
            }
        }
    }

    /// <summary>
    /// Special moves read gesture 0 because StartNextMove resets RegularMoveGestureIndex.
    /// </summary>
    void CacheCurrentGesture()
    {
        switch (SequenceState)
        {
            case SequenceStates.RegularMoveGestures:
            case SequenceStates.RegularMoveAnims:
            case SequenceStates.SpecialMove:
                CurrentGesture = CurrentMove.Gestures[RegularMoveGestureIndex];
                break;
            case SequenceStates.Tapping:
                CurrentGesture = QTEGestures.Tapping;
                break;
            default:
                CurrentGesture = QTEGestures.None;
                break;
        }
    }

    /// <summary>
    /// Each tap resets the slowdown set by StartTapping and drops one segment. Reaching
    /// Tuning.TapTimes, for example tap 12 of 12, moves to PostTapping; otherwise triggers cycle by
    /// TapCount modulo array length, so with 3 player anims tap 4 picks entry 1. Progress is
    /// TapCount / TapTimes, e.g. 6 / 12 = 0.5.
    /// </summary>
    void UpdateTapMashing()
    {
        bool success = PlayerScript.TouchGestureScript.UpdateGestures() == TouchGestures.GestureTypes.Tap;

        if (success)
        {
            TimeScaleController.Instance.ResetTimeScaleImmediately();
            TapCount++;
            if (TapCount >= Tuning.TapTimes)
            {
                SequenceState = SequenceStates.PostTapping;
                PlaySucessAudio();
                FinishGesture(true);
                CharacterAnimator.SetTrigger(GameSettings.Instance.QTETapSuccessEnemyTrigger);
                CharacterAnimator.speed = 1;
                StartCoroutine(HideTapGestureAfterDelay(.3f));
            }
            else
            {
                PlayerCamera.Instance.StartCameraShake(PlayerScript.CameraShakeQTETapShoot);
                PlayerScript.CharacterAnimator.SetTrigger
                (
                    GameSettings.Instance.QTETapPlayerAnims[TapCount % GameSettings.Instance.QTETapPlayerAnims.Length]
                );
                CharacterAnimator.SetTrigger
                (
                    GameSettings.Instance.QTETapEnemyHitAnims[TapCount % GameSettings.Instance.QTETapEnemyHitAnims.Length]
                );
                CharacterAnimator.speed = Tuning.AttackAnimSpeedDuringTapping;
            }


            PlayerScript.UpdateTapGesture((float)TapCount / (float)Tuning.TapTimes);

            //on tap, take damage :)
            DropHealthBar();
        }
    }

    /// <summary>
    /// WaitForSeconds counts scaled time, so a slowed time scale lengthens the delay.
    /// </summary>
    System.Collections.IEnumerator HideTapGestureAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayerScript.HideTapGesture();
    }

    public void AdvanceQTESequence()
    {
        switch (SequenceState)
        {
            case SequenceStates.PreQTE: //regular move
                // An empty list only logs a warning; StartNextMove then finds no move and
                // completes at once.
                if (QTEMoves.Count == 0)
                {
                    Debug.LogWarning("OnTrackQTE '" + gameObject.name + "' has no QTEs in its sequence!");
                }
                PlayerScript.SetQTEState();
                CurrentMoveIndex = -1;
                StartNextMove();
                break;
            case SequenceStates.RegularMoveGestures:
            case SequenceStates.RegularMoveAnims:
                // Regular moves go through their gestures twice: as timed prompts, then as a
                // replay. With 2 gestures the order is prompt 0, prompt 1, anim 0, anim 1, then
                // the next move.
                if (++RegularMoveGestureIndex < CurrentMove.Gestures.Count) //increment combo
                {
                    CacheCurrentGesture();
                }
                else //combo complete, proceed to next move
                {
                    RegularMoveGestureIndex = 0;
                    if (SequenceState == SequenceStates.RegularMoveGestures)
                    {
                        CurrentMove = QTEMoves[CurrentMoveIndex];
                        SequenceState = SequenceStates.RegularMoveAnims;
                        CacheCurrentGesture();
                    }
                    else
                    {
                        StartNextMove();
                    }
                }
                break;
            case SequenceStates.SpecialMove:
                StartNextMove();
                break;
            // Tapping stays here; UpdateTapMashing moves it to PostTapping.
            case SequenceStates.Tapping:
                break;
            case SequenceStates.PostTapping:
                StartNextMove();
                break;
            // A failure does not end the sequence; play resumes with the next move.
            case SequenceStates.Fail:
                StartNextMove();
                break;
            default:
                throw new UnityException("Unhandled SequenceState " + SequenceState);
        }


        // The second pass starts what the new state needs; PostTapping, Fail and Finished need
        // nothing here.
        switch (SequenceState)
        {
            case SequenceStates.RegularMoveGestures:
                StartGesture();
                break;
            case SequenceStates.RegularMoveAnims:
                PlayerScript.StartQTEAnim(CurrentGesture);
                RegularMoveAdvanceTime = Time.fixedTime + RegularAnimTimeBeforeNextMove;
                break;
            case SequenceStates.SpecialMove:
                StartSpecialMove();
                break;
            case SequenceStates.Tapping:
                StartTapping();
                StartGesture();
                break;
            default:
                break;
        }

    }
    /// <summary>
    /// Past the last move it completes the sequence but leaves CurrentMove on the last move, so
    /// isMoveCombo below still reflects that move.
    /// </summary>
    void StartNextMove()
    {
        CurrentMoveIndex += 1;
        if (CurrentMoveIndex < QTEMoves.Count)
        {
            RegularMoveGestureIndex = 0;
            CurrentMove = QTEMoves[CurrentMoveIndex];
            switch (CurrentMove.MoveType)
            {
                case QTEMoveTypes.Regular:
                    SequenceState = SequenceStates.RegularMoveGestures;
                    CacheCurrentGesture();
                    break;
                case QTEMoveTypes.Special:
                    SequenceState = SequenceStates.SpecialMove;
                    CacheCurrentGesture();
                    SetCameraTarget(QTEMoveTypes.Special);
                    break;
                case QTEMoveTypes.Tapping:
                    SequenceState = SequenceStates.Tapping;
                    CacheCurrentGesture();
                    SetCameraTarget(QTEMoveTypes.Tapping);
                    break;
                default:
                    throw new UnityException("Unhandled QTE Move Type " + CurrentMove.MoveType);
            }

        }
        else
        {
            QTESequenceComplete();
        }

        // check if move combo
        isMoveCombo = CurrentMove != null && CurrentMove.Gestures.Count > 1;
    }

    /// <summary>
    /// Shows the prompt only, with the deadline set by StartGestureTimer. Skipped after a failure
    /// or while a deadline is already running.
    /// </summary>
    public void StartGesture()
    {
        if (Failed())
        {
            return;
        }

        if (GestureEndTime != 0)
        {
            //shouldn't happen, but just in case this is already started, don't bother
            return;
        }

        AudioController.Play("QTE_Prompt");

        if (CurrentMove.MoveType == QTEMoveTypes.Tapping)
        {
            PlayerScript.ShowTapGesture();
        }
        else if (CurrentGesture != QTEGestures.None)
        {
            if (CurrentMove.MoveType == QTEMoveTypes.Regular)
            {
                // The first gesture of a combo opens the indicator and later ones swap it; the
                // next gesture is previewed while one remains.
                if (RegularMoveGestureIndex == 0)
                {
                    PlayerScript.ShowSwipeGestureQTE(CurrentGesture.ToString());
                }
                else
                {
                    PlayerScript.SwapGestureIndicators(CurrentGesture.ToString());
                }
                if (RegularMoveGestureIndex < CurrentMove.Gestures.Count - 1) //not the last one
                {
                    PlayerScript.ShowUpcomingSwipeGesture(CurrentMove.Gestures[RegularMoveGestureIndex + 1].ToString());
                }
            }
            else //special
            {
                PlayerScript.ShowSwipeGestureQTE(CurrentGesture.ToString());
            }
        }

        // The tutorial text appears only on the first gesture of the first move.
        if (CurrentMoveIndex == 0 && RegularMoveGestureIndex == 0 && !string.IsNullOrEmpty(TutorialText))
        {
            PlayerScript.ShowTutorialText(TutorialText);
        }
        TapCount = 0; //just to init
    }

    /// <summary>
    /// Example: SwipeDuration 1.5 at unscaled time 10 gives a deadline of 11.5 and an attack cue at
    /// 11.0.
    /// </summary>
    public void StartGestureTimer()
    {
        GestureEndTime = Time.unscaledTime + Tuning.SwipeDuration;
        StartAttackAnimTime = GestureEndTime - AttackTimeBeforeEndOfGesture;
    }

    void StartSpecialMove()
    {
        string specialAnim = PlayerScript.GetQTESpecialAnim();
        // An empty anim name skips the triggers and audio, but the gesture is still prompted and
        // the paused camera clip resumes.
        if (!string.IsNullOrEmpty(specialAnim))
        {
            PlayerScript.CharacterAnimator.SetTrigger(specialAnim);
            CharacterAnimator.SetTrigger(specialAnim);
            CameraAnimator.SetTrigger(specialAnim);
            AudioController.Play("QTE_Finisher_Prompt");
        }
        StartGesture();
        CameraAnimator.speed = 1f;
    }

    /// <summary>
    /// The enemy starts its first attack clip at the tapping speed while time is slowed; the first
    /// tap resets the time scale.
    /// </summary>
    void StartTapping()
    {
        PlayerScript.CharacterAnimator.SetTrigger(GameSettings.Instance.QTETapIntroAnim);
        CharacterAnimator.SetTrigger(GameSettings.Instance.QTETapEnemyAttackAnims[0]);
        CharacterAnimator.speed = Tuning.AttackAnimSpeedDuringTapping;
        TimeScaleController.Instance.SetTimeScale(GameSettings.Instance.QTETapIntroTimeScale);
    }

    /// <summary>
    /// Any gesture other than Up, Left or Right maps to Down. Drops one segment, matching the one
    /// segment per regular gesture that PrepareHealthBar budgets, and reframes the camera.
    /// </summary>
    public void StartRegularHitReaction()
    {
        string dir;
        if (CurrentGesture == QTEGestures.SwipeUp)
        {
            dir = "Up";
        }
        else if (CurrentGesture == QTEGestures.SwipeLeft)
        {
            dir = "Left";
        }
        else if (CurrentGesture == QTEGestures.SwipeRight)
        {
            dir = "Right";
        }
        else
        {
            dir = "Down";
        }
        CharacterAnimator.SetTrigger("QTE_Hit" + dir);
        DropHealthBar();
        SetCameraTarget(QTEMoveTypes.Regular);
    }

    /// <summary>
    /// Clears the deadline and attack cue. With combo gestures left in RegularMoveGestures it
    /// schedules the next prompt; a successful final gesture of a multi-gesture combo shows
    /// Perfect. Whenever the current move is Special it drops one segment and plays the character's
    /// finisher audio.
    /// </summary>
    void FinishGesture(bool success)
    {
        if (CurrentGesture != QTEGestures.None)
        {
            PlayerScript.FinishGesture(CurrentGesture.ToString(), success);
        }
        GestureEndTime = StartAttackAnimTime = 0;
        PlayerScript.TouchGestureScript.ResetGestures();
        PlayerScript.RemoveTutorialPopup();

        if (SequenceState == SequenceStates.RegularMoveGestures)
        {
            if (RegularMoveGestureIndex < CurrentMove.Gestures.Count - 1)
            {
               GestureSuccessAdvanceTime = Time.unscaledTime + SuccessTimeBeforeNextGesture;
            }
            else if (success && CurrentMove.Gestures.Count != 1)
            {
                HUD.Instance.ShowPopupPerfect();
            }
        }

        if (CurrentMove.MoveType == QTEMoveTypes.Special)
        {

			DropHealthBar();

            switch (Player.Instance.CurrentCharacter)
            {
                case Player.Characters.Freddie:
                    AudioController.Play("Finisher_Freddie");
                    break;
                case Player.Characters.Santanico:
                    AudioController.Play("Finisher_Santanico");
                    break;
                case Player.Characters.Regulator:
                    AudioController.Play("Finisher_Regulator");
                    break;

            }

        }

        // Eases the time scale back after a failure or the final gesture; mid-combo successes keep
        // it.
        if (!success || RegularMoveGestureIndex >= CurrentMove.Gestures.Count - 1)
        {
            TimeScaleController.Instance.ResetTimeScale(GameSettings.Instance.QTESpeedUpAccel);
        }
    }

    public void QTESequenceComplete()
    {
        // Read before the state is overwritten. After an earlier failure StartNextMove sets a new
        // state, so only a failed last move makes this false.
        bool killed = !Failed();
        SequenceState = SequenceStates.Finished;

        PlayerScript.EndQTE(PlayerSnapToLocatorEnd.position);

        if (GameSettings.Instance.QTEFogDensityOverride != 0)
        {
            StartCoroutine(BlendFogTo(OriginalFog));
        }

        ScreenCover.Instances[(int)PlayerCamera.CoverTypes.Vignette].
            FadeOff(GameSettings.Instance.QTEVignetteFadeTime, GameSettings.Instance.QTEVignetteColor);

        SetExitCamera();

        ScreenCover.Instances[1].FadeOff(0.125f, Color.black);

        TimeScaleController.Instance.ResetTimeScale();


        //Footsteps and Normal Music
        AudioController.SetCategoryVolume("Footstep", 1);
        AudioController.SetCategoryVolume("MUSIC", 1f);

        if (killed)
        { //killed
            GameStats.Add(GameStats.Ints.Kills, 1);
            GameStats.Add(GameStats.Ints.KillsHeavy, 1);
        }

        SetOnTrackStatus(OnTrack.OnTrackStatuses.PlayerPassed);
        // Collapses the input-lock and interact areas to zero distance once the encounter is
        // passed.
        ActionAreaInputLock.MinDistance = ActionAreaInputLock.MaxDistance = 0;
        ActionAreaInteract.MinDistance = ActionAreaInteract.MaxDistance = 0;
        PlayerScript.SetPrevSpeedBehaviour();



    }


    public void FailedMove(bool startAttackAnim)
    {
        PlayFailAudio();
        // The state becomes Fail before FinishGesture, so that method skips its combo-advance
        // branch.
        if (SequenceState == SequenceStates.SpecialMove) //ocassionally special moves don't work so we detect it and send hit react
        {
            CharacterAnimator.SetTrigger(GetNextAttackAnimTriggerName());
            PlayerCamera.Instance.SetSnapTargetTransform(RegularMovesCameraTarget, true);
        }
        else if (startAttackAnim && StartAttackAnimTime != 0) //the attack before the end of the gesture hasn't started yet
        {
            CharacterAnimator.SetTrigger(GetNextAttackAnimTriggerName());
        }
        SequenceState = SequenceStates.Fail;
        FinishGesture(false);
        PlayerScript.SetQTEState();
        PlayerScript.SetWeapon(Weapon.WeaponNames.None);
        PlayerScript.CharacterAnimator.SetTrigger("QTE_Cower");
    }

    string GetNextAttackAnimTriggerName()
    {
        return IsAttackingFromLeft() ? "QTE_AttackLeft" : "QTE_AttackRight";
    }

    /// <summary>
    /// The direction is chosen once; each frame steps FogChangeSpeed * deltaTime until the target
    /// is crossed, so it can overshoot by one step. Example: 0.02 to 0.1 at 60 fps takes 5 steps
    /// and ends near 0.103.
    /// </summary>
    System.Collections.IEnumerator BlendFogTo(float density)
    {
        if (RenderSettings.fogDensity < density)
        {
            while (RenderSettings.fogDensity < density)
            {
                RenderSettings.fogDensity += FogChangeSpeed * Time.deltaTime;
                yield return null;
            }
        }
        else
        {
            while (RenderSettings.fogDensity > density)
            {
                RenderSettings.fogDensity -= FogChangeSpeed * Time.deltaTime;
                yield return null;
            }
        }
    }


	/// <summary>
	/// Segments: regular moves add their gesture count, Tapping adds Tuning.TapTimes and others add
	/// 1. Example: 3-gesture regular, tapping with 12 and one special give 16 segments of 0.0625.
	/// With no moves the float division yields infinity instead of throwing.
	/// </summary>
	void PrepareHealthBar()
	{
		float totalSegments = 0;
		for (int i = 0; i < QTEMoves.Count; i++)
		{
            QTEMove curr = QTEMoves[i];
			if (curr.MoveType == QTEMoveTypes.Regular)
			{
				totalSegments += curr.Gestures.Count;
			}
			else if (curr.MoveType == QTEMoveTypes.Tapping)
			{
				totalSegments += Tuning.TapTimes;
			}
			else
			{
				totalSegments++;
			}
		}
		HealthBarSegmentSize = 1f / totalSegments;
		HealthBarValue = 1f;
		RefreshHealthBar(true);
	}

	void DropHealthBar()
	{
		HealthBarValue -= HealthBarSegmentSize;
		RefreshHealthBar(false);
	}

    /// <summary>
    /// For Tapping, refunds the segments taken by the taps so far; 5 taps at 0.0625 add back
    /// 0.3125.
    /// </summary>
    public void HurtOrKillPlayer()
    {
        if (CurrentMove.MoveType == QTEMoveTypes.Tapping)
        {
            PlayerScript.HideTapGesture();
            HealthBarValue += HealthBarSegmentSize * TapCount; //refund some health
            RefreshHealthBar(false);
        }
        Player.Instance.HurtFromQTE(Tuning.AttackDamage, IsAttackingFromLeft() ? "Left" : "Right");
    }

    public void MeleeFinished()
    {

    }

    public void StartCameraShake()
    {
        PlayerCamera.Instance.StartCameraShake(GameSettings.Instance.EnemyAnimCameraShake);
	}



    #region Helper Enums


    enum CameraStartAreaTypes
    {
        QTECameraStart3LRect,
        QTECameraStart1LRect,
        QTECameraStartLeftRect,
        QTECameraStartRightRect
    }

    /// <summary>
    /// Regular moves pass through RegularMoveGestures then RegularMoveAnims; tapping moves pass
    /// through Tapping then PostTapping.
    /// </summary>
    enum SequenceStates
    {
        PreQTE,
        RegularMoveGestures,
        RegularMoveAnims,
        SpecialMove,
        Tapping,
        PostTapping,
        Fail,
        Finished
    }

    /// <summary>
    /// Names are appended to "Intro_" to form the intro clip, e.g. FromLeft plays Intro_FromLeft;
    /// None plays no intro.
    /// </summary>
    enum SpawnStates
    {
        None,
        Fall,
        FromLeft,
        FromRight,
        FromLeftSlide,
        FromRightSlide
    }

    #endregion Helper Enums
}
