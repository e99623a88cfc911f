/*
 * Handles a bullet-time jump: while idle, it offers the jump to a player who is inside its
 * interact area and at about its own height, and an upward swipe starts the jump. The swipe slows
 * time, plays the named camera cutscene, lowers the music, snaps the camera and the player to the
 * jump start, and hides the pause button. It also schedules the exit camera, where the music
 * returns to full volume. Afterwards the object stays disabled and offers nothing more until
 * ResetToStartState sets it back to idle.
 */
using UnityEngine;

public class OnTrackBulletTimeJump : OnTrackInteract
{
    private enum States
    {
        Idle,
        Jumping,
        Disabled,
    }

    [Header("Bullet-time Jump")]
    [SerializeField] private string CutsceneName;
    [SerializeField] private float InteractMaxHeight = 1.5f;

    private States State = States.Idle;

    protected override Player.InteractTypes GetInteractType()
    {
        return Player.InteractTypes.BulletTimeJump;
    }

    protected override bool UsesLocatorSnapStart()
    {
        return true;
    }

    protected override void PostAwake()
    {
        base.PostAwake();

        // set any relays to us
        AnimationEventRelay[] relays = GetComponentsInChildren<AnimationEventRelay>(true);
        for (int i = 0; i < relays.Length; i++) {
            relays[i].reciever = gameObject;
        }
    }

    public override void ResetToStartState()
    {
        base.ResetToStartState();
        // Stops the cutscene animator so a reset object does not keep driving the camera;
        // ReactToPlayerAction turns it back on.
        CameraAnimator.enabled = false;
        State = States.Idle;
    }

    public override bool SetOnTrackStatus(OnTrack.OnTrackStatuses status)
    {
        if (base.SetOnTrackStatus(status)) {
            // Once the object stops being awake, a player still holding it as the current
            // interaction is released.
            if (!IsAwake() && PlayerScript != null && PlayerScript.InteractOnTrack == this) {
                PlayerScript.ResetInteract();
            }
            return true;
        }
        return false;
    }

    public override Player.InteractTypes CanPlayerInteract(Transform playerTrans)
    {
        if (State == States.Idle && IsPlayerInActionArea(PlayerScript, ActionAreaInteract)) {
            // Example: player at y 10.2 and this object at y 9.0 give a gap of 1.2, which is under
            // the default 1.5, so the jump is offered. A gap of exactly 1.5 is not.
            if (Mathf.Abs(PlayerScript.MyTrans.position.y - MyTrans.position.y) < InteractMaxHeight) { // make sure we're at the same height (approx..)
                return Player.InteractTypes.BulletTimeJump;
            }
        }
        return Player.InteractTypes.None;
    }

    public override bool ReactToPlayerAction(TouchGestures.GestureTypes gesture, out Player.ActionStates actionState)
    {
        if (gesture == TouchGestures.GestureTypes.SwipeUp) {
            TimeScaleController.Instance.SetTimeScaleSpeed(GameSettings.Instance.BulletTimeScaleSpeed);
            TimeScaleController.Instance.SetTimeScale(GameSettings.Instance.BulletTimeScale);

            CameraAnimator.enabled = true;
            // Plays the cutscene state on layer 0 from normalized time 0, so it always restarts
            // from the beginning.
            CameraAnimator.Play(CutsceneName, 0, 0);
            actionState = Player.ActionStates.BulletTimeJump;
            AudioController.Play("BulletTime");
            AudioController.SetCategoryVolume("MUSIC", 0.5f);

            PlayerCamera.Instance.SetSnapTargetTransform(PrefabCameraScript.CameraTarget, true);
            PlayerScript.SnapToNode(PlayerSnapNode, PlayerSnapNodeProgress);
            
            State = States.Jumping;
            HUD.Instance.SetPauseButtonVisible(false);
            StartExitCameraAfterDelay(GameSettings.Instance.BulletTimeExitCameraDelay);
            // Leaving the object disabled makes CanPlayerInteract return None until
            // ResetToStartState.
            State = States.Disabled;
            return true;
        }

        actionState = Player.ActionStates.None;
        return false;
    }

    public override void SetExitCamera()
    {
        base.SetExitCamera();
        AudioController.SetCategoryVolume("MUSIC", 1); // will go back to normal over a few seconds
    }

    protected override void PopulateActionAreas(GameSettings gameSettings)
    {
        // The input-lock and camera-blend areas get zero length; only the interact range depends
        // on RangeDistance.
        ActionAreaInputLock.Populate(0, InteractAreaWidth, false);
        ActionAreaInteract.Populate(gameSettings.BulletTimeRangesInteract.GetRange(RangeDistance), InteractAreaWidth, false);
        ActionAreaCameraBlend.Populate(0, InteractAreaWidth, false);
    }
}
