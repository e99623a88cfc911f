/*
 * Plays a camera-animator cutscene when the player collides with this object, or at Start if
 * PlayOnAwake is set. The animator and camera target come from an OnTrackPrefabCamera in the child
 * prefab; if either is missing, only a warning is logged. CutsceneComplete returns the camera to
 * follow mode, resets the time scale, marks the object as passed and restores the HUD. Another
 * OnTrack is signalled either at completion or through SignalOtherOnTrack, depending on
 * CallSignalOnComplete.
 */
using UnityEngine;

public class OnTrackCutscenes : OnTrack
{
    public enum CutsceneTypes
    {
        /// <summary>
        /// Each name must match an animator state, because PlayerCollided plays
        /// CutScene.ToString().
        /// </summary>
        CS_TempleIntro,
        CS_DoorAmbush,
        CS_AmbushFlee,
        CS_GrenadeBehindDoor,
    }

    [Header("Cutscene")]
    public CutsceneTypes CutScene = CutsceneTypes.CS_TempleIntro;
    [SerializeField]            private bool PlayOnAwake = false;
    [SerializeField]            private OnTrack OtherOnTrackToSignal;
    [SerializeField]            private bool HideHUD = false;
    /// <summary>
    /// Both stay null when no OnTrackPrefabCamera is found; PlayerCollided then warns and skips
    /// that step.
    /// </summary>
    private Animator CameraAnimator;
    private Transform CameraTarget;

    [Header("Ontrack Signal")]
    [SerializeField]            private bool CallSignalOnComplete = true;
    [SerializeField]            private SignalTypes OnTrackSignal = SignalTypes.WakeUpChildObjects;

    // -----------------------------------

    protected override void ChildPrefabCreated()
    {
        AnimRelayCommon.LinkChildAnimRelays(this.gameObject); // relay any animation events to us

        // Called without includeInactive, so an OnTrackPrefabCamera on an inactive object is not
        // found.
        OnTrackPrefabCamera cameraScript = GetComponentInChildren<OnTrackPrefabCamera>();
        if (cameraScript != null) {
            CameraAnimator = cameraScript.GetComponent<Animator>();
            CameraTarget = cameraScript.CameraTarget;
        }
        else {
            Debug.LogWarning("Could not find OnTrackPrefabCamera inside hierarchy of '" + OnTrackPrefab.name + "'");
        }
    }

    private void Start()
    {
        if (PlayOnAwake) {
            // Runs the same path as a real collision, using the player singleton.
            PlayerCollided(Player.Instance);
        }
    }

    public override Player.CollideReactions PlayerCollided(Player player)
    {
        // focus snap camera on target (must be in prefab)
        if (CameraTarget != null) {
            PlayerCamera.Instance.SetSnapTargetTransform(CameraTarget, true);
        }
        else {
            Debug.LogWarning("CameraTarget not found under hierarchy of '" + gameObject.name + "' - ignoring", gameObject);
        }

        if (CameraAnimator != null) {
            // from: http://docs.unity3d.com/ScriptReference/Animator.Play.html
            //   When triggering a new state from script, use Play to make sure the state is triggered at the same frame regardless of frametimings;
            //   i.e. when triggering transitions by script you generally want to favor "Play" over "SetTrigger", "SetFloat" etc.
            CameraAnimator.enabled = true;
            CameraAnimator.Play(CutScene.ToString(), 0, 0);
        }
        else {
            Debug.LogWarning("CameraAnimator not found under hierarchy of '" + gameObject.name + "' - ignoring", gameObject);
        }

        if (HideHUD) {
            PanelManager.Instance.panels[(int)PanelID.HUD].DisablePanel();
        }
        
        // The cutscene asks for no collision reaction from the player.
        return Player.CollideReactions.None;
    }

    public void CutsceneComplete()
    {
        // The camera is switched back to follow only while it is snapped or moving toward the
        // snap, so any other camera state is left alone.
        if (PlayerCamera.Instance.State == PlayerCamera.States.TransitioningToSnapped ||
             PlayerCamera.Instance.State == PlayerCamera.States.SnappedToTarget) {
            PlayerCamera.Instance.SetState(PlayerCamera.States.TransitioningToFollow);
        }

        // When CallSignalOnComplete is false, the signal is sent only through SignalOtherOnTrack,
        // so the two paths never both fire.
        if (CallSignalOnComplete && OtherOnTrackToSignal != null) {
            OtherOnTrackToSignal.Notify(OnTrackSignal);
        }
        TimeScaleController.Instance.ResetTimeScale();
        SetOnTrackStatus(OnTrackStatuses.PlayerPassed);

        if (HideHUD) {
            // Brings back the HUD panel that PlayerCollided disabled.
            PanelManager.Instance.Transition(PanelID.HUD, "On");
        }
    }

    public void SignalOtherOnTrack()
    {
        if (!CallSignalOnComplete && OtherOnTrackToSignal != null) {
            OtherOnTrackToSignal.Notify(OnTrackSignal);
        }
    }
}
