/*
 * Base behaviour for track objects tied to a kit and spline node. It spawns its art through
 * ObjectWithPrefab, then in PostAwake registers with PauseNotifier, gathers its colliders and
 * starts Asleep. SetOnTrackStatus drives the lifecycle: it enables colliders when the new status
 * is Awake or PlayerNear, disables them otherwise, and after PlayerPassed schedules Deactivate.
 * Subclasses supply behaviour by overriding hooks such as PlayerCollided, GetReactToPlayerArea and
 * Notify. The action-area tests compare this object's transform with the player's.
 */
using UnityEngine;
using System.Collections;

public class OnTrack : ObjectWithPrefab {
	[System.Serializable]
	public class Ranges {
		public enum Distances {
			Short,
			Medium,
			Long,
		};

		public float DistanceShort;
		public float DistanceMedium;
		public float DistanceLong;

		public Ranges(float distanceShort, float distanceMedium, float distanceLong) {
			this.DistanceShort = distanceShort;
			this.DistanceMedium = distanceMedium;
			this.DistanceLong = distanceLong;
		}

		/// <summary>
		/// Maps each enum value to its matching field; a value outside the three cases throws a
		/// UnityException.
		/// </summary>
		public float GetRange(Distances distance) {
			switch (distance) {
			case Distances.Short: return this.DistanceShort;
			case Distances.Medium: return this.DistanceMedium;
			case Distances.Long: return this.DistanceLong;
			default: throw new UnityException("Unhandled range distance " + distance);
			}
		}
	}



	#region Static

	protected static readonly ActionAreaRect EmptyActionAreaRect = new ActionAreaRect(0, 0, 0, 0, false);

	private static readonly Bounds EmptyBounds = new Bounds(Vector3.zero, Vector3.zero);

	#endregion



	#region Serialized

	[Header("OnTrack")]
	[SerializeField]
	private float PlayerPassedTimeBeforeDeactivating = 2f;

	#endregion



	#region Serialized

	[HideInInspector]
	public Kit parentKit;

	[HideInInspector]
	public SplineNetworkNode splineNode;

	[HideInInspector]
	public float splineNodeT;

	#endregion



	#region Public Methods

	public virtual bool IsAsleep() {
		return (this.OnTrackStatus == OnTrackStatuses.Asleep);
	}

	public virtual bool IsAwake() {
		// PlayerNear counts as awake, so colliders stay enabled while the player approaches.
		return (this.OnTrackStatus == OnTrackStatuses.Awake || this.OnTrackStatus == OnTrackStatuses.PlayerNear);
	}

	#endregion



	#region Virtual Methods

	/// <summary>
	/// Forwards the GameSettings singleton; subclasses override the parameterised overload, whose
	/// default returns the all-zero rect.
	/// </summary>
	protected virtual ActionArea GetReactToPlayerArea() {
		return GetReactToPlayerArea(GameSettings.Instance);
	}

	protected virtual ActionArea GetReactToPlayerArea(GameSettings gameSettingsScript) {
		return EmptyActionAreaRect;
	}

	#endregion



	#region Getters / Setters

	/// <summary>
	/// Reports only the first collider's bounds, or zero-size bounds at the origin when no
	/// colliders were found.
	/// </summary>
	public Bounds GetColliderBounds() {
		return (Colliders.Length > 0 ? Colliders[0].bounds : EmptyBounds);
	}

	public virtual bool StayCollidableWhenHit {
		get {
			return false;
		}
	}

	#endregion



	#region Destruction

	/// <summary>
	/// Runs after CreateChildPrefab, so GetComponentsInChildren includes colliders inside the
	/// spawned art. Asleep is assigned directly rather than through SetOnTrackStatus, so colliders
	/// are not toggled here.
	/// </summary>
	protected override void PostAwake() {
		this.OnTrackStatus = OnTrackStatuses.Asleep;
		PauseNotifier.AddOnTrack(this);
        this.Colliders = GetComponentsInChildren<Collider>();
        this.MyTrans = this.transform;
	}

	/// <summary>
	/// Removes the registration made in PostAwake.
	/// </summary>
	protected virtual void OnDestroy() {
		PauseNotifier.RemoveOnTrack(this);
	}

	#endregion



	#region Pausability

	/// <summary>
	/// Disabling the component stops its Update-style callbacks, but a running DeactivateAfterDelay
	/// coroutine keeps going.
	/// </summary>
	public virtual void Pause() {
		this.enabled = false;
	}

    public virtual void Unpause() {
		this.enabled = true;
    }

	public virtual void ResetToStartState() {
		SetOnTrackStatus(OnTrackStatuses.Awake);
	}



	/// <summary>
	/// Returns true only when the status actually changes. Repeating the same status is a no-op, so
	/// colliders are not re-toggled and a second delay coroutine is not started. The coroutine
	/// starts only while the object itself is active.
	/// </summary>
	public virtual bool SetOnTrackStatus(OnTrackStatuses status) {
		if (this.OnTrackStatus != status) {
			this.OnTrackStatus = status;
			SetCollidable(IsAwake());

			if (this.OnTrackStatus == OnTrackStatuses.PlayerPassed && gameObject.activeSelf) {
				StartCoroutine(DeactivateAfterDelay(PlayerPassedTimeBeforeDeactivating));
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// WaitForSeconds uses scaled time, so the delay stretches if Time.timeScale is lowered.
	/// </summary>
	private IEnumerator DeactivateAfterDelay(float delay) {
		yield return new WaitForSeconds(delay);
		Deactivate();
	}

	#endregion



	#region Virtuals

	protected virtual void Deactivate() {
		this.enabled = false;
	}

	public virtual void SetCollidable(bool collidable) {
		// Colliders stays null until PostAwake runs, for example in edit mode where Awake returns
		// early.
		if (this.Colliders == null) {
			return;
		}

		for (int i = 0; i < this.Colliders.Length; i++) {
			this.Colliders[i].enabled = collidable;
		}
	}

	/// <summary>
	/// The object is deactivated before the status change, so activeSelf is false and no delay
	/// coroutine starts. Deactivate is therefore called directly, and it still runs when the status
	/// was already PlayerPassed.
	/// </summary>
	protected void TurnOffPermanently() {
		this.SetCollidable(false);
		if (this.ChildPrefab != null) {
			this.ChildPrefab.SetActive(false);
		}
		this.gameObject.SetActive(false);

		SetOnTrackStatus(OnTrackStatuses.PlayerPassed);
		Deactivate();
	}

	public virtual void DisableFromKitDespawn() {
		this.gameObject.SetActive(false);
	}

	#endregion



	#region Public Methods

	/// <summary>
	/// Tests whether this object lies in an area anchored on the player and the player's facing,
	/// scaled by the player's speed.
	/// </summary>
	public bool IsInPlayersActionArea(Player playerScript, ActionArea actionArea, Vector3 playerFacingRotation) {
		return actionArea.IsTransformInside(this.MyTrans, playerScript.MyTrans, playerFacingRotation, playerScript.CurrentSpeed);
	}

	/// <summary>
	/// The reverse test: is the player inside an area anchored on this object, using this object's
	/// cached flat facing?
	/// </summary>
	public bool IsPlayerInActionArea(Player playerScript, ActionArea actionArea) {
		return actionArea.IsTransformInside(playerScript.MyTrans, this.MyTrans, this.FacingRotation, playerScript.CurrentSpeed);
	}

	/// <summary>
	/// The flag latches, so PlayerEnteredReactArea fires at most once while it stays set.
	/// </summary>
	public void CheckForReactingToPlayer(Player playerScript) {
		if (!this.PlayerHasEnteredReactArea) {
			if (IsPlayerInActionArea(playerScript, GetReactToPlayerArea())) {
				this.PlayerHasEnteredReactArea = true;
				PlayerEnteredReactArea();
			}
		}
	}

	#endregion



	#region Virtual Methods

	protected virtual void PlayerEnteredReactArea() {
	}


	public virtual Player.InteractTypes CanPlayerInteract(Transform playerTrans) {
		return Player.InteractTypes.None;
	}

	public virtual bool CanReactToPlayerAction(TouchGestures.GestureTypes gesture) {
		return false;
	}

	public virtual bool ReactToPlayerAction(TouchGestures.GestureTypes gesture, out Player.ActionStates actionState) {
		actionState = Player.ActionStates.None;
		return false;
	}

	public virtual bool CanReactToSpecialWeapon(Weapon.WeaponNames weapon) {
		return false;
	}

	public virtual void ReactToSpecialWeapon(Weapon.WeaponNames weapon) {
	}

	/// <summary>
	/// Subclasses that don't override this report HurtByScenery.
	/// </summary>
	public virtual Player.CollideReactions PlayerCollided(Player player) {
		return Player.CollideReactions.HurtByScenery;
	}

	#endregion



	#region Public Methods

	public bool IsThisYourCollider(Collider collider) {
		for (int i = 0; i < this.Colliders.Length; i++) {
			if (this.Colliders[i] == collider) {
				return true;
			}
		}

		return false;
	}

	#endregion



	#region Virtual Methods

	public virtual void Notify(SignalTypes notification) {
	}

	#endregion

	#region Classes

	public enum OnTrackStatuses {
		Asleep,
		Awake,
		PlayerNear,
		PlayerPassed,
	}

	public enum SignalTypes {
		None,
		WakeUpChildObjects,
		WakeUp,
	}

	#endregion



	#region Internal Properties

	protected Collider[] Colliders;

	protected Transform MyTrans;

	protected OnTrackStatuses OnTrackStatus;

	protected bool PlayerHasEnteredReactArea;

	#endregion



	#region Getters / Setters

	/// <summary>
	/// Computed once on first read and cached, so later rotations are not reflected. It is not
	/// renormalised: a forward of (0, 0.6, 0.8) yields (0, 0, 0.8).
	/// </summary>
	private Vector3 FacingRotation {
		get {
			if (!this._FacingRotation.HasValue) {
				UpdateFacingRotation();
			}
			return this._FacingRotation.Value;
		}
	}

	#endregion



	#region Private Properties

	private Vector3? _FacingRotation;	// always get this through the FacingRotation property

	#endregion



	#region Private Methods

	private void UpdateFacingRotation() {
		Vector3 facing = MyTrans.forward;
		facing.y = 0;
		_FacingRotation = facing;
	}

	#endregion
}
