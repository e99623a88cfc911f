/*
 * Base for track objects the player interacts with through three areas (input lock, interact,
 * camera blend), which each subclass fills from GameSettings in PopulateActionAreas on every
 * reset. PostAwake caches the player and finds the optional snap locators and prefab camera. It
 * throws if a locator the subclass requires is missing or the camera has no target.
 * CanPlayerInteract reports InputLocked the first time the player is in the lock area, then the
 * subclass's interact type while the player is in the interact area. Update separately fires
 * camera-blend entry, and SetExitCamera shows the pause button again and picks the exit view.
 */
using System;
using UnityEngine;

public abstract class OnTrackInteract : OnTrack
{
    protected enum ExitCameraBehaviours
    {
        NoChange,
        GoToFirstPerson,
        GoToThirdPerson
    }

    [Header("Interact (Hover over Range Distance for colour key)")]
    [SerializeField]
    [Tooltip("Green = Input Lock\nMagenta = Camera Blend Start\nCyan = Interact (eg. player into position)")]
    protected OnTrack.Ranges.Distances RangeDistance;

    [SerializeField]
    protected ActionAreaWidths InteractAreaWidth;

    [SerializeField]
    private OnTrackInteract.ExitCameraBehaviours ExitCameraBehaviour;

    public float InteractEnterSpeedMult = 4f;

    public float InteractStartSnapThreshold = 0.0005f;

    [HideInInspector]
    public SplineNetworkNode PlayerSnapNode;

    [HideInInspector]
    public float PlayerSnapNodeProgress;

    protected Player PlayerScript;

    protected ActionAreaRect ActionAreaInputLock = new ActionAreaRect();

    protected ActionAreaRect ActionAreaInteract = new ActionAreaRect();

    protected ActionAreaRect ActionAreaCameraBlend = new ActionAreaRect();

    /// <summary>
    /// These three flags are cleared together on reset. The lock flag gates the interact area, and
    /// the blend flag makes blend entry fire only once.
    /// </summary>
    protected bool PlayerHasEnteredLockedInArea;

    protected bool PlayerHasReachedInteractionPosition;

    protected bool PlayerHasEnteredCameraBlendArea;

    [HideInInspector]
    public Transform PlayerSnapToLocatorStart;

    protected Transform PlayerSnapToLocatorEnd;

    protected OnTrackPrefabCamera PrefabCameraScript;

    protected Animator CameraAnimator;

    protected virtual Player.InteractTypes GetInteractType()
    {
        return Player.InteractTypes.None;
    }

    protected virtual bool UsesLocatorSnapStart()
    {
        return false;
    }

    protected virtual bool UsesLocatorSnapEnd()
    {
        return false;
    }

    public void StartExitCameraAfterDelay(float delay)
    {
        // Passes this instance and the delay to LevelManager.
        LevelManager.Instance.PrepareInteractExitCamera(this, delay);
    }

    protected override void PostAwake()
    {
        base.PostAwake();
        this.PlayerScript = Player.Instance;
        // Passing true includes inactive children in the search.
        LocatorSnapStart snapStartLocator = base.GetComponentInChildren<LocatorSnapStart>(true);
        if (snapStartLocator != null)
        {
            this.PlayerSnapToLocatorStart = snapStartLocator.transform;
        }
        else if (this.UsesLocatorSnapStart())
        {
            throw new UnityException(string.Concat(new string[]
            {
                "Could not find LocatorSnapStart component anywhere under hierarchy of '",
                base.gameObject.name,
                "', ChildPrefab '",
                (this.ChildPrefab == null) ? "(none)" : this.ChildPrefab.gameObject.name,
                "'"
            }));
        }
        LocatorSnapEnd snapEndLocator = base.GetComponentInChildren<LocatorSnapEnd>(true);
        if (snapEndLocator != null)
        {
            this.PlayerSnapToLocatorEnd = snapEndLocator.transform;
        }
        else if (this.UsesLocatorSnapEnd())
        {
            throw new UnityException(string.Concat(new string[]
            {
                "Could not find LocatorSnapEnd component anywhere under hierarchy of '",
                base.gameObject.name,
                "', ChildPrefab '",
                (this.ChildPrefab == null) ? "(none)" : this.ChildPrefab.gameObject.name,
                "'"
            }));
        }
        // The prefab camera is optional. Without it, CameraAnimator stays null and the camera
        // steps below are skipped.
        this.PrefabCameraScript = base.GetComponentInChildren<OnTrackPrefabCamera>();
        if (this.PrefabCameraScript != null)
        {
            this.CameraAnimator = this.PrefabCameraScript.GetComponent<Animator>();
            if (this.PrefabCameraScript.CameraTarget == null)
            {
                throw new UnityException(string.Concat(new string[]
                {
                    "GameObject '",
                    this.PrefabCameraScript.gameObject.name,
                    "' has no Camera Target set in its PrefabCameraScript component"
                }));
            }
        }
    }

    public override void ResetToStartState()
    {
        base.ResetToStartState();
        // All three flags are cleared so that every area triggers again after a reset.
        this.PlayerHasEnteredLockedInArea = (this.PlayerHasReachedInteractionPosition = (this.PlayerHasEnteredCameraBlendArea = false));
        // Areas are rebuilt on every reset, so the current GameSettings ranges always apply.
        this.PopulateActionAreas(GameSettings.Instance);
        // Runs only when a start locator exists, and throws if no closest spline position is
        // found.
        if (this.PlayerSnapToLocatorStart != null && !this.parentKit.GetClosestSplinePosition(this.PlayerSnapToLocatorStart.position, out this.PlayerSnapNode, out this.PlayerSnapNodeProgress))
        {
            throw new UnityException(string.Concat(new object[]
            {
                "Could not find closest spline position to ",
                this.PlayerSnapToLocatorStart.name,
                " at ",
                this.PlayerSnapToLocatorStart.position,
                ", using kit ",
                this.parentKit
            }));
        }
    }

    public override bool SetOnTrackStatus(OnTrack.OnTrackStatuses status)
    {
        if (!base.SetOnTrackStatus(status))
        {
            return false;
        }
        if (this.CameraAnimator != null && !this.IsAwake())
        {
            // Disabled while not awake. PlayerEnteredCameraBlendArea enables it again.
            this.CameraAnimator.enabled = false;
        }
        return true;
    }

    public override Player.InteractTypes CanPlayerInteract(Transform playerTrans)
    {
        // Because the flag is set here, InputLocked is returned once per reset. Later calls fall
        // through to the interact check.
        if (this.IsAwake() && (!this.PlayerHasEnteredLockedInArea && this.IsPlayerInActionArea(this.PlayerScript, this.ActionAreaInputLock)))
        {
            this.PlayerHasEnteredLockedInArea = true;
            return Player.InteractTypes.InputLocked;
        }
        // The interact area counts only after the lock area has been entered; before that, the
        // result is None.
        if (this.IsAwake() && this.PlayerHasEnteredLockedInArea && this.IsPlayerInActionArea(this.PlayerScript, this.ActionAreaInteract))
        {
            return this.GetInteractType();
        }
        return Player.InteractTypes.None;
    }

    public virtual void PlayerEnteredInputLockedArea()
    {
        this.PlayerScript.SetSwipingDisabled();
    }

    public virtual void PlayerEnteredInteractArea()
    {
    }

    public virtual void PlayerExitedInteractionArea(Player playerScript)
    {
        // Clears the interaction only if the player is bound to this object, not to another
        // interactable.
        if (playerScript.InteractOnTrack == this)
        {
            playerScript.ResetInteract();
        }
    }

    public virtual void PlayerReachedInteractionPosition()
    {
        this.PlayerHasReachedInteractionPosition = true;
    }

    protected virtual void PlayerEnteredCameraBlendArea()
    {
        this.PlayerHasEnteredCameraBlendArea = true;
        if (this.CameraAnimator != null)
        {
            this.CameraAnimator.enabled = true;
        }
        HUD.Instance.SetPauseButtonVisible(false);
    }

    protected virtual void Update()
    {
        // While fast-forwarding, the blend check is skipped, so blend entry can fire later if the
        // player is still inside the area.
        if (this.PlayerScript.IsFastForwarding())
        {
            return;
        }
        // A MaxDistance of 0 means the subclass set no blend area, so the check is skipped
        // entirely.
        if (this.ActionAreaCameraBlend.MaxDistance != 0f && !this.PlayerHasEnteredCameraBlendArea && this.IsPlayerInActionArea(this.PlayerScript, this.ActionAreaCameraBlend))
        {
            this.PlayerEnteredCameraBlendArea();
        }
    }

    protected abstract void PopulateActionAreas(GameSettings gameSettings);

    public virtual void SetExitCamera()
    {
        HUD.Instance.SetPauseButtonVisible(true);
        // With NoChange, neither branch runs and the camera is left as it is.
        if (this.ExitCameraBehaviour == OnTrackInteract.ExitCameraBehaviours.GoToFirstPerson)
        {
            PlayerCamera.Instance.GoToFirstPerson(false);
            return;
        }
        if (this.ExitCameraBehaviour == OnTrackInteract.ExitCameraBehaviours.GoToThirdPerson)
        {
            PlayerCamera.Instance.GoToThirdPerson(false);
        }
    }
}
