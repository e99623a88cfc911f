/*
 * Runs a timed swipe-gesture prompt on the track. As the player approaches, the input-lock area
 * speeds them up. The camera-blend area starts the approach camera, the prompt sound and the
 * player's approach animation. The interact area shows the swipe prompt and sets the state to
 * Appearing. The public StartGesturePeriod then sets a deadline from the difficulty, and Update
 * checks gestures every frame while the prompt is active. The first gesture, or the deadline
 * passing, settles Succeeded or Failed, which PlayerCollided later reads to choose between
 * breaking the object and hurting the player.
 */
using UnityEngine;

public class OnTrackGesturePrompt : OnTrackInteract
{
    private enum Difficulties
    {
        Easy,
        Medium,
        Hard
    }

    private enum GestureStates
    {
        Asleep,
        Appearing,
        WaitingForInput,
        Succeeded,
        Failed
    }

    [Header("Approach & Exit")]
    [SerializeField]
    private string ApproachPlayerAnimTrigger;

    [SerializeField]
    private string ApproachCameraAnimTrigger;

    [Header("Gesture")]
    [SerializeField]
    private TouchGestures.GestureTypes GestureType;

    [SerializeField]
    private OnTrackGesturePrompt.Difficulties Difficulty = OnTrackGesturePrompt.Difficulties.Medium;

    [Header("Animations")]
    [SerializeField]
    private string AnimTriggerSuccess;

    [SerializeField]
    private string AnimTriggerFail;

    [SerializeField]
    private string PlayerAnimTriggerFail;

    [Header("Speed")]
    [SerializeField]
    private float PlayerAccelerationMult = 3f;

    private Animator CharacterAnimator;

    /// <summary>
    /// Read by WaitingForGesture, Update and PlayerCollided. At collision, any state other than
    /// Succeeded counts as failure, including Asleep.
    /// </summary>
    private OnTrackGesturePrompt.GestureStates GestureState;

    /// <summary>
    /// Deadline in unscaled time. 0 means no deadline is running, so while Appearing only a
    /// gesture, never a timeout, can end the prompt.
    /// </summary>
    private float GestureEndTime;

    private void PlaySucessAudio()
    {
        AudioController.Play("QTE_Pass");
    }

    private void PlayFailAudio()
    {
        AudioController.Play("QTE_Fail");
    }

    protected override Player.InteractTypes GetInteractType()
    {
        return Player.InteractTypes.GesturePrompt;
    }

    public bool WaitingForGesture()
    {
        // True in exactly the two states in which Update checks for gestures.
        return this.GestureState == OnTrackGesturePrompt.GestureStates.Appearing || this.GestureState == OnTrackGesturePrompt.GestureStates.WaitingForInput;
    }

    protected override void ChildPrefabCreated()
    {
        this.CharacterAnimator = this.ChildPrefab.GetComponentInChildren<Animator>();
        AnimRelayCommon.LinkChildAnimRelays(base.gameObject);
    }

    public override void ResetToStartState()
    {
        base.ResetToStartState();
        this.GestureState = OnTrackGesturePrompt.GestureStates.Asleep;
        this.GestureEndTime = 0f;
    }

    public override bool SetOnTrackStatus(OnTrack.OnTrackStatuses status)
    {
        if (!base.SetOnTrackStatus(status))
        {
            return false;
        }
        // If the status change leaves this object not awake while the player is still bound to it,
        // the player's interaction is cleared so it doesn't stay attached to an inactive prompt.
        if (!this.IsAwake() && this.PlayerScript != null && this.PlayerScript.InteractOnTrack == this)
        {
            this.PlayerScript.ResetInteract();
        }
        return true;
    }

    public override Player.CollideReactions PlayerCollided(Player player)
    {
        // These steps run on every collision, whatever the outcome: camera transition duration,
        // acceleration reset, speed behaviour and swipe unlock time.
        PlayerCamera.Instance.SetTransitionDuration(GameSettings.Instance.GesPrExitCameraDuration);
        this.PlayerScript.ResetAccelerationMult();
        this.PlayerScript.SetPrevSpeedBehaviour();
        this.PlayerScript.SetSwipingUnlockTime(this.PlayerScript.InputLockTimeDoorBash);
        // Failed, Appearing, WaitingForInput and Asleep all land here, so a player who never
        // swiped is hurt.
        if (this.GestureState != OnTrackGesturePrompt.GestureStates.Succeeded)
        {
            this.CharacterAnimator.SetTrigger(this.AnimTriggerFail);
            return Player.CollideReactions.HurtByFailedGesturePrompt;
        }
        // Only a success schedules the exit camera and adds to the door bash stat.
        this.StartExitCameraAfterDelay(GameSettings.Instance.GesPrExitCameraDelay);
        GameStats.Add(GameStats.Ints.DoorBashes, 1);
        this.CharacterAnimator.SetTrigger(this.AnimTriggerSuccess);
        return Player.CollideReactions.BrokeObject;
    }

    protected override void PopulateActionAreas(GameSettings gameSettings)
    {
        // Each area's range comes from its GesPr table in GameSettings, indexed by this object's
        // RangeDistance. All three share the same width.
        this.ActionAreaInputLock.Populate(gameSettings.GesPrRangesInputLock.GetRange(this.RangeDistance), this.InteractAreaWidth, false);
        this.ActionAreaInteract.Populate(gameSettings.GesPrRangesInteract.GetRange(this.RangeDistance), this.InteractAreaWidth, false);
        this.ActionAreaCameraBlend.Populate(gameSettings.GesPrRangesCameraBlend.GetRange(this.RangeDistance), this.InteractAreaWidth, false);
    }

    public override void PlayerEnteredInputLockedArea()
    {
        base.PlayerEnteredInputLockedArea();
        // This multiplier stays in effect until PlayerCollided calls ResetAccelerationMult.
        this.PlayerScript.AccelerationMult = this.PlayerAccelerationMult;
        this.PlayerScript.SetSpeedBehaviour(Player.Speeds.Hard, Player.SpeedChangeTypes.SmoothChange);
    }

    protected override void PlayerEnteredCameraBlendArea()
    {
        base.PlayerEnteredCameraBlendArea();
        AudioController.Play("QTE_DoorBash_Prompt");
        // SetCameraTarget sets GesPrApproachCameraDuration as the transition duration before
        // snapping the camera to the prefab's target.
        this.SetCameraTarget();
        this.CameraAnimator.Play(this.ApproachCameraAnimTrigger);
        this.PlayerScript.CharacterAnimator.SetTrigger(this.ApproachPlayerAnimTrigger);
    }

    public override void PlayerEnteredInteractArea()
    {
        base.PlayerEnteredInteractArea();
        this.PlayerScript.ShowSwipeGestureQTE(this.GestureType.ToString());
        // Appearing already accepts gestures, but GestureEndTime stays 0 until StartGesturePeriod
        // runs, so there is no timeout yet.
        this.GestureState = OnTrackGesturePrompt.GestureStates.Appearing;
    }

    protected override void Update()
    {
        base.Update();
        switch (this.GestureState)
        {
            case OnTrackGesturePrompt.GestureStates.Appearing:
            case OnTrackGesturePrompt.GestureStates.WaitingForInput:
                this.UpdateSwiping();
                break;
        }
    }

    public void StartGesturePeriod()
    {
        // Calls in any other state are ignored, so a second call while WaitingForInput doesn't
        // extend the deadline.
        if (this.GestureState == OnTrackGesturePrompt.GestureStates.Appearing)
        {
            float duration;
            switch (this.Difficulty)
            {
                case OnTrackGesturePrompt.Difficulties.Easy:
                    duration = GameSettings.Instance.GesPrDuration.Easy;
                    break;

                case OnTrackGesturePrompt.Difficulties.Medium:
                    duration = GameSettings.Instance.GesPrDuration.Medium;
                    break;

                case OnTrackGesturePrompt.Difficulties.Hard:
                    duration = GameSettings.Instance.GesPrDuration.Hard;
                    break;

                default:
                    throw new UnityException("Unhandled difficulty " + this.Difficulty);
            }
            // Unscaled time keeps the deadline unaffected by Time.timeScale. For example, at
            // unscaled time 12.0 with a duration of 1.5, the prompt times out after 13.5.
            this.GestureEndTime = Time.unscaledTime + duration;
            // The HUD prompt animation is paced to the same duration as the deadline.
            HUD.Instance.MatchQTESwipeGestureSpeedToDuration(duration);
            this.GestureState = OnTrackGesturePrompt.GestureStates.WaitingForInput;
        }
    }

    private void UpdateSwiping()
    {
        TouchGestures.GestureTypes gesture = this.PlayerScript.TouchGestureScript.UpdateGestures();
        // A frame with no gesture before the deadline does nothing. Any gesture, right or wrong,
        // ends the prompt at once.
        if (gesture != TouchGestures.GestureTypes.None || (this.GestureEndTime != 0f && Time.unscaledTime > this.GestureEndTime))
        {
            // On timeout the gesture is None, so it takes the failure branch unless GestureType is
            // itself None.
            if (gesture == this.GestureType)
            {
                this.PlaySucessAudio();
                this.GestureState = OnTrackGesturePrompt.GestureStates.Succeeded;
                this.PlayerScript.FinishGesture(this.GestureType.ToString(), true);
            }
            else
            {
                this.PlayFailAudio();
                this.GestureState = OnTrackGesturePrompt.GestureStates.Failed;
                this.PlayerScript.FinishGesture(this.GestureType.ToString(), false);
                this.PlayerScript.CharacterAnimator.SetTrigger(this.PlayerAnimTriggerFail);
            }
            // Both outcomes reset the time scale and clear the deadline. The new state stops
            // Update from calling this method again.
            TimeScaleController.Instance.ResetTimeScale(GameSettings.Instance.GesPrSpeedUpAccel);
            this.GestureEndTime = 0f;
        }
    }

    private void SetCameraTarget()
    {
        PlayerCamera.Instance.SetTransitionDuration(GameSettings.Instance.GesPrApproachCameraDuration);
        PlayerCamera.Instance.SetSnapTargetTransform(this.PrefabCameraScript.CameraTarget, false);
    }

    public void ResumePlayerCamera()
    {
    }
}
