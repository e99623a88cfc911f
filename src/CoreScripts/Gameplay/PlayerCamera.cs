/*
 * Places a camera rig each LateUpdate: the root (MyTrans) sits on a followed or snap target, and
 * the child CameraTransform holds the tilt, local offset and shake, with a skybox camera kept at
 * the same FOV. While following, yaw eases toward the spline's facing direction and the child sits
 * at the current TuningInfo offset; when snapped, the root copies the snap transform and the child
 * is zeroed. Transitions between the two blend through StateTransitionProgress shaped by
 * BlendingCurve, and SetState resets progress and FOV per state and reports blend starts and
 * finishes to Player.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// \brief Follows the move split
public class PlayerCamera : MonoBehaviour
{
	public enum States
	{
		FollowTarget,
		TransitioningToSnapped,
		SnappedToTarget,
		TransitioningToFollow,
		TransitioningToNewSnapped
	}

	public enum CoverTypes { Vignette = 3 }

	enum Views
	{
		FirstPerson,
		ThirdPerson,
		SnappedToTarget
	}

	[SerializeField]
	float LevelStartCameraDuration = 3.0f;

	[SerializeField]
	Transform CameraTransform;

	[SerializeField][Header("Level Start")]
	TuningInfo TuningLevelStart;

	[Header("Following Player")][SerializeField]
	TuningInfo TuningThirdPerson;

	[SerializeField]
	float FirstPersonFOV = 60.0f;

	[SerializeField]
	AnimationCurve BlendingCurve;


	/// <summary>
	/// Settings for following the target. RotationAngleOffset is added to the target yaw, TiltAngle
	/// is the child's pitch and OffsetFromTarget its local position; a FOVOverride of 0 leaves the
	/// following FOV as it is, and BlendDuration is the seconds SetTuning takes to ease in.
	/// </summary>
	[System.Serializable]
	public class TuningInfo
	{
		public float RotationAngleOffset = 0.0f;
		public float FOVOverride = 0.0f;
		public float TiltAngle = 16.0f;
		public float RotateSpeedMult = 3.0f;
		public Vector3 OffsetFromTarget = new Vector3( 0, 2.6f, -4.5f );
		public float BlendDuration = 0.5f;
	}

	[System.Serializable]
	public class ShakeInfo
	{
		public float Duration = 0.5f;
		public float ShakeAmountHorizontal = 0.3f;
		public float ShakeAmountVertical = 0.1f;
		public float ShakeAmountIntoScreen = 0.0f;
		public float SpeedHorizontal = 40;
		public float SpeedVertical = 20;
		public float SpeedIntoScreen = 0;
	}

	public States State { get; private set; }

	Transform MyTrans;
	TuningInfo CurrentTuning;
	Views View;

	Transform FollowTarget;
	Transform SnapTarget;
	[HideInInspector]
	public Transform FirstPersonTarget;

	// \brief Turning angles
	float TargetYaw;
	float EulerPitch;
	float EulerBaseYaw;
	Vector3 EulerAnglesBase;
	Vector3 EulerAnglesCameraTrans;
	[HideInInspector]
	public float ActionRotationY;

	// \brief How far to move the camera when the player moves on the track
	Vector3 PlayerMoveOffset;

	// \brief Camera Shaking
	ShakeInfo CameraShake;
	float CameraShakeEndTime;
	Vector3 CameraShakeOffset;

	// \brief For blending between tunings
	float BlendSpeed;
	/// <summary>
	/// Tuning blend position from 0 to 1; exactly 0 means no blend is running, which is why
	/// SetTuning starts it at 0.001.
	/// </summary>
	float BlendProgress;
	float BlendPrevTiltAngle;
	Vector3 BlendPrevOffsetFromTarget;
	float BlendPrevFOV;

	// \brief For blending the player-driven move split X position
	Vector3 TargetPlayerMoveOffset;
	float PlayerMoveOffsetSpeed;
	Vector3 PrevPlayerMoveOffset;
	float PlayerMoveOffsetProgress;

	// \brief For blending between snapped and following states
	float StateTransitionSpeed;
	/// <summary>
	/// 0 means fully following and 1 fully on the snap target; transitions toward a snap count up,
	/// and the return to following counts down.
	/// </summary>
	float StateTransitionProgress;
	[SerializeField][Range(0.0f, 2.0f)]
	float PlayerMoveOffsetDuration = 0.3f;
	[SerializeField]
	float FacingLookAheadDistance = 3.0f;

	float FollowingFOV;
	float PrevSnapFOV;
	float TargetSnapFOV;

	Vector3 PrevPos;
	Quaternion PrevRot;
	Vector3 PrevSnapTargetPos;
	Vector3 PrevSnapTargetEulers;

	Vector3 PositionOffset = Vector3.zero;

	[Range(0.0f, 2.0f)]
	[Header("Snapped To Locator")][SerializeField]
	float DefaultTransitionDuration = 1.0f;

	public static PlayerCamera Instance;
	public Camera ChildCamera { get; private set; }
	public Camera SkyboxCamera { get; private set; }
	public bool IsInIntroAnimation { get; private set; }

	public void SetFollowTargetTransform( Transform target )
	{
		FollowTarget = target;
	}

	public bool IsInFirstPerson()
	{
		return View == Views.FirstPerson;
	}

	public void SetChildCameraEnabled( bool enable )
	{
		ChildCamera.enabled = enable;
	}

	Vector3 LerpEulers( Vector3 a, Vector3 b, float t )
	{
		return new Vector3( Mathf.LerpAngle( a.x, b.x, t ), Mathf.LerpAngle( a.y, b.y, t ), Mathf.LerpAngle( a.z, b.z, t ) );
	}

	/// <summary>
	/// Progress covers 0 to 1 in the given seconds of scaled time, so 0.5 s gives a speed of 2.
	/// </summary>
	public void SetTransitionDuration( float seconds )
	{
		StateTransitionSpeed = 1.0f / seconds;
	}

	public void SetDefaultTransitionDuration()
	{
		SetTransitionDuration( DefaultTransitionDuration );
	}

	public void SetNewSnapFOV( float fov )
	{
		PrevSnapFOV = ChildCamera.fieldOfView;
		TargetSnapFOV = fov;
	}

	public void SnapToFollowingFOV()
	{
		TargetSnapFOV = PrevSnapFOV = FollowingFOV;
		SkyboxCamera.fieldOfView = ChildCamera.fieldOfView = FollowingFOV;
	}

	public void SnapToTargetFOV()
	{
		float targetFOV = TargetSnapFOV;
		SkyboxCamera.fieldOfView = targetFOV;
		ChildCamera.fieldOfView = targetFOV;
		PrevSnapFOV = targetFOV;
	}

	public float GetDefaultFOV()
	{
		return FollowingFOV;
	}
	public float GetOverallPositionY()
	{
		return CameraTransform.position.y;
	}
	public Vector3 GetOverallEulers()
	{
		return EulerAnglesBase + EulerAnglesCameraTrans;
	}

	/// <summary>
	/// Registers the static Instance and reads the starting FOV from the scene camera, which
	/// becomes the following FOV and both snap endpoints; the skybox camera must be the first child
	/// of CameraTransform.
	/// </summary>
	void Awake()
	{
		Instance = this;
		MyTrans = transform;
		PlayerMoveOffset = Vector3.zero;
		CameraShake = null;
		CameraShakeEndTime = 0.0f;
		CameraShakeOffset = Vector3.zero;
		BlendProgress = PlayerMoveOffsetProgress = 0;
		ChildCamera = CameraTransform.GetComponent<Camera>();
		SkyboxCamera = CameraTransform.GetChild( 0 ).GetComponent<Camera>();
		PrevSnapFOV = ChildCamera.fieldOfView;
		TargetSnapFOV = PrevSnapFOV;
		SetDefaultTransitionDuration();

		FollowingFOV = PrevSnapFOV;
	}

	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// With a null target only the view changes and Player is notified; the state is left alone. An
	/// immediate snap puts the root on the target with the child zeroed; otherwise a transition
	/// starts, to TransitioningToNewSnapped from any snapped state and to TransitioningToSnapped
	/// from following.
	/// </summary>
	void SetSnapTargetTransform( Transform target, bool snapToTargetImmediately, Views view )
	{
		SnapTarget = target;
		View = view;
		if ( SnapTarget != null )
		{
			if ( snapToTargetImmediately )
			{
				SnapPositionsAndAngles( target );
				SetState( States.SnappedToTarget );
				EulerAnglesBase = EulerAnglesCameraTrans = Vector3.zero;
				CameraTransform.localEulerAngles = CameraTransform.localPosition = Vector3.zero;
				StateTransitionProgress = 1.0f;
			}
			else
			{
				switch ( State )
				{
					case States.SnappedToTarget:
					case States.TransitioningToSnapped:
					case States.TransitioningToNewSnapped:
						SetState( States.TransitioningToNewSnapped );
						break;
					case States.FollowTarget:
					case States.TransitioningToFollow:
						SetState( States.TransitioningToSnapped );
						break;
				}
			}
		}

		if ( View == Views.FirstPerson )
		{
			Player.Instance.CameraBlendToFirstPersonStarted();
		}
		else
		{
			Player.Instance.CameraBlendToThirdPersonStarted();
		}
	}

	public void SetSnapTargetTransform( Transform target, bool snapToTargetImmediately )
	{
		SetSnapTargetTransform( target, snapToTargetImmediately, Views.SnappedToTarget );
	}

	/// <summary>
	/// A FOVOverride of 0 keeps the previous FollowingFOV. With snapToTarget the root jumps onto
	/// FollowTarget with the new yaw, tilt and FOV; otherwise the current pitch, child offset and
	/// FOV become the blend start, e.g. a BlendDuration of 0.5 gives speed 2, or half a second of
	/// unscaled time.
	/// </summary>
	public void SetTuning( PlayerCamera.TuningInfo tuningInfo, bool snapToTarget )
	{
		CurrentTuning = tuningInfo;
		if ( CurrentTuning.FOVOverride != 0.0f )
		{
			FollowingFOV = CurrentTuning.FOVOverride;
		}

		if ( snapToTarget )
		{
			SnapPositionsAndAngles( FollowTarget );
			SnapToFollowingFOV();
		}
		else
		{
			BlendPrevTiltAngle = EulerPitch;
			BlendPrevOffsetFromTarget = CameraTransform.localPosition;
			BlendPrevFOV = ChildCamera.fieldOfView;
			BlendSpeed = 1.0f / CurrentTuning.BlendDuration;
			BlendProgress = 0.001f;
		}
	}

	public void GoToLevelStartCamera()
	{
		StartCoroutine( LevelStartCameraControl() );
	}

	/// <summary>
	/// Intro sequence: the first-person model is enabled, one frame later the camera cuts to third
	/// person with the level-start tuning and holds for LevelStartCameraDuration in scaled time,
	/// then blends into first person, polled each frame until it reaches SnappedToTarget.
	/// </summary>
	IEnumerator LevelStartCameraControl()
	{
		IsInIntroAnimation = true;
		Player.Instance.EnableFirstPersonModel();
		yield return new WaitForEndOfFrame();

		GoToThirdPerson( true );
		SetTuning( TuningLevelStart, true );
		yield return new WaitForSeconds( LevelStartCameraDuration );
		GoToFirstPerson( false );

		while ( State != States.SnappedToTarget )
		{
			yield return new WaitForEndOfFrame();
		}

		// Switch into gameplay camera
		SetTuning( TuningThirdPerson, false );
		Player.Instance.LevelStartCameraFinished();
		IsInIntroAnimation = false;
	}

	/// <summary>
	/// SetNewSnapFOV runs after SetSnapTargetTransform so its start FOV is the camera's FOV at call
	/// time. On the immediate path SetState(SnappedToTarget) already applied the old TargetSnapFOV,
	/// so SnapToTargetFOV runs again to apply FirstPersonFOV.
	/// </summary>
	public void GoToFirstPerson( bool snapToTarget )
	{
		SetSnapTargetTransform( FirstPersonTarget, snapToTarget, Views.FirstPerson );
		SetNewSnapFOV( FirstPersonFOV );

		if ( snapToTarget )
		{
			Player.Instance.CameraBlendToFirstPersonFinished();
			SnapToTargetFOV();
		}
	}

	/// <summary>
	/// The state changes only when the view is not already third person. The yaw is then set
	/// straight to FollowTarget's yaw plus the tuning offset (the offset alone without a target),
	/// even when the rest of the move is blended.
	/// </summary>
	public void GoToThirdPerson( bool snapToTarget )
	{
		if ( View != Views.ThirdPerson )
		{
			SetState( snapToTarget ? States.FollowTarget : States.TransitioningToFollow );
			View = Views.ThirdPerson;
		}
		SetTuning( TuningThirdPerson, snapToTarget );
		float yAngle = FollowTarget != null ? FollowTarget.eulerAngles.y : 0.0f;
		EulerAnglesBase.y = EulerBaseYaw = TargetYaw = yAngle + CurrentTuning.RotationAngleOffset;

		Player.Instance.CameraBlendToThirdPersonStarted();
		if ( snapToTarget )
		{
			Player.Instance.DisableFirstPersonModel();
			Player.Instance.CameraBlendToThirdPersonFinished();
		}
	}

	/// <summary>
	/// Per-state setup. Entering FollowTarget restores the default transition duration, so a custom
	/// SetTransitionDuration lasts until then. TransitioningToFollow starts at 1 and counts down
	/// with PrevSnapFOV set to FollowingFOV, so the FOV lerp in UpdateTransition runs from the snap
	/// FOV back to the following one.
	/// </summary>
	public void SetState( States state )
	{
		State = state;
		switch ( State )
		{
			case States.FollowTarget:
				SnapToFollowingFOV();
				SetDefaultTransitionDuration();
				break;
			case States.TransitioningToSnapped:
				StateTransitionProgress = 0.0f;
				break;
			case States.TransitioningToFollow:
				PrevSnapFOV = FollowingFOV;
				StateTransitionProgress = 1.0f;
				break;
			case States.TransitioningToNewSnapped:
				PrevSnapTargetPos = MyTrans.position;
				PrevSnapTargetEulers = MyTrans.eulerAngles;
				StateTransitionProgress = 0.0f;
				break;
			case States.SnappedToTarget:
				if ( View == Views.FirstPerson )
				{
					Player.Instance.CameraBlendToFirstPersonFinished();
				}
				else
				{
					Player.Instance.CameraBlendToThirdPersonFinished();
				}
				SnapToTargetFOV();
				break;
		}
	}

	/// <summary>
	/// Resets the rotations, puts the root on the target, and sets yaw to the target's yaw plus the
	/// tuning offset and pitch to TiltAngle; a null target only zeroes the angle fields. Either
	/// way, any running tuning blend is cancelled.
	/// </summary>
	public void SnapPositionsAndAngles( Transform target )
	{
		if ( target != null )
		{
			EulerAnglesCameraTrans = EulerAnglesBase = Vector3.zero;
			MyTrans.position = target.position;
			EulerAnglesBase.y = EulerBaseYaw = TargetYaw = target.eulerAngles.y + CurrentTuning.RotationAngleOffset;
			EulerAnglesCameraTrans.x = EulerPitch = CurrentTuning.TiltAngle;
			CameraTransform.localEulerAngles = EulerAnglesCameraTrans;
		}
		else
		{
			EulerPitch = EulerBaseYaw = TargetYaw = ActionRotationY = 0.0f;
		}
		BlendProgress = 0.0f;
	}

	public void SetVerticalOffset( float yOffset )
	{
		PositionOffset.y = yOffset;
	}

	/// <summary>
	/// Blends from the current move offset; a PlayerMoveOffsetDuration of 0.3 gives a speed of
	/// about 3.33, so the move takes roughly 0.3 s of unscaled time.
	/// </summary>
	public void SetPlayerMoveOffset( Vector3 newOffset )
	{
		PrevPlayerMoveOffset = PlayerMoveOffset;
		TargetPlayerMoveOffset = newOffset;
		PlayerMoveOffsetProgress = 0.001f;
		PlayerMoveOffsetSpeed = 1.0f / PlayerMoveOffsetDuration;
	}

	void LateUpdate()
	{
		float dTime = Time.deltaTime;
		switch ( State )
		{
			case States.FollowTarget:
				UpdateFollowTarget( dTime );
				MyTrans.eulerAngles = EulerAnglesBase;
				MyTrans.position = FollowTarget.position;
				break;
			case States.TransitioningToSnapped:
				UpdateFollowTarget( dTime );
				UpdateTransition( dTime, true );
				break;
			case States.SnappedToTarget:
				MyTrans.eulerAngles = SnapTarget.eulerAngles;
				CameraTransform.localEulerAngles = CameraTransform.localPosition = Vector3.zero;
				MyTrans.position = SnapTarget.position;
				break;
			case States.TransitioningToFollow:
				UpdateFollowTarget( dTime );
				UpdateTransition( dTime, false );
				break;
			case States.TransitioningToNewSnapped:
				CameraTransform.localEulerAngles = CameraTransform.localPosition = Vector3.zero;
				UpdateTransition( dTime, true );
				break;
		}

		// Each state above rewrites CameraTransform.localPosition earlier in the frame, so this
		// offset is applied once and does not build up.
		if ( CameraShake != null )
		{
			UpdateCameraShake( dTime );
			CameraTransform.localPosition += CameraShakeOffset;
		}

	}

	/// <summary>
	/// Both blends here advance in unscaled time, so they keep pace in slow motion, while state
	/// transitions use scaled deltaTime. Once its progress passes 1, the move offset lands on its
	/// target and the progress returns to 0 to mark it idle.
	/// </summary>
	void UpdateFollowTarget( float dTime )
	{
		RotateTowardsFacingAngle( dTime );
		if ( PlayerMoveOffsetProgress != 0.0f )
		{
			PlayerMoveOffsetProgress += PlayerMoveOffsetSpeed * Time.unscaledDeltaTime;
			if ( PlayerMoveOffsetProgress > 1.0f )
			{
				PlayerMoveOffset = TargetPlayerMoveOffset;
				PlayerMoveOffsetProgress = 0.0f;
			}
			else
			{
				float curveParam = BlendingCurve.Evaluate( PlayerMoveOffsetProgress );
				float paramB = 1.0f - curveParam;
				PlayerMoveOffset = PrevPlayerMoveOffset * paramB + TargetPlayerMoveOffset * curveParam;
			}
		}

		if ( BlendProgress != 0.0f )
		{
			BlendProgress += BlendSpeed * Time.unscaledDeltaTime;
			bool completedTransition = BlendProgress > 1.0f;
			if ( completedTransition )
			{
				BlendProgress = 1.0f;
			}
			float curveParam = BlendingCurve.Evaluate( BlendProgress );
			float paramB = 1.0f - curveParam;
			EulerPitch = paramB * BlendPrevTiltAngle + curveParam * CurrentTuning.TiltAngle;
			EulerAnglesCameraTrans.x = EulerPitch;
			CameraTransform.localEulerAngles = EulerAnglesCameraTrans;

			Vector3 posTo = CurrentTuning.OffsetFromTarget + PositionOffset + PlayerMoveOffset;
			if ( CurrentTuning.FOVOverride != 0.0f )
			{
				float newFOV = paramB * BlendPrevFOV + curveParam * CurrentTuning.FOVOverride;

				SkyboxCamera.fieldOfView = newFOV;
				ChildCamera.fieldOfView = newFOV;
			}
			CameraTransform.localPosition = paramB * BlendPrevOffsetFromTarget + curveParam * posTo;

			if ( completedTransition )
			{
				BlendProgress = 0;

				Player.Instance.CameraBlendToThirdPersonFinished();
			}
		}
		else
		{
			CameraTransform.localPosition = CurrentTuning.OffsetFromTarget + PositionOffset + PlayerMoveOffset;
		}

		EulerAnglesBase.y = EulerBaseYaw + ActionRotationY;
	}

	/// <summary>
	/// Takes the target yaw from the spline direction FacingLookAheadDistance ahead, using Atan2(x,
	/// z) so +z is 0 and +x is 90 degrees; if the lookup fails, the previous TargetYaw stays. Each
	/// frame closes RotateSpeedMult times dTime of the gap: with 3 and 1/60 s, a 20 degree gap
	/// shrinks by 1 degree, and gaps of 0.5 degrees or less are left alone.
	/// </summary>
	void RotateTowardsFacingAngle( float dTime )
	{
		Vector3 frontPos, facing;
		if ( Player.Instance.FollowSplineScript.GetRelativePosition( FacingLookAheadDistance, out frontPos, out facing ) )
		{
			TargetYaw = Mathf.Atan2( facing.x, facing.z ) * Mathf.Rad2Deg; 
		}

		float targetYaw = TargetYaw + CurrentTuning.RotationAngleOffset;
		targetYaw = Utils.WrapAngleTowards( targetYaw, EulerBaseYaw );
		float delta = targetYaw - EulerBaseYaw;

		if ( Mathf.Abs( delta ) > 0.5f )
		{
			EulerBaseYaw += delta * CurrentTuning.RotateSpeedMult * dTime;
		}
	}

	/// <summary>
	/// Moves progress by StateTransitionSpeed times scaled dTime; passing 1 or 0 clamps it and
	/// calls SetState, and the pose below is still written with the clamped value that frame. A 1 s
	/// duration at 60 fps moves progress about 0.017 per frame.
	/// </summary>
	void UpdateTransition( float dTime, bool towardsSnapping )
	{
		if ( towardsSnapping )
		{
			StateTransitionProgress += StateTransitionSpeed * dTime;
			if ( StateTransitionProgress > 1.0f )
			{
				StateTransitionProgress = 1.0f;
				SetState( States.SnappedToTarget );
			}
		}
		else
		{
			StateTransitionProgress -= StateTransitionSpeed * dTime;
			if ( StateTransitionProgress < 0.0f )
			{
				StateTransitionProgress = 0.0f;
				SetState( States.FollowTarget );
			}
		}
		float curveParam = BlendingCurve.Evaluate( StateTransitionProgress );
		float paramB = 1.0f - curveParam;

		if ( State == States.TransitioningToNewSnapped )
		{
			MyTrans.position = PrevSnapTargetPos * paramB + SnapTarget.position * curveParam;
			MyTrans.eulerAngles = Utils.WrapAnglesTowards( PrevSnapTargetEulers, SnapTarget.eulerAngles ) * paramB + SnapTarget.eulerAngles * curveParam;
		}
		else
		{
			// The root moves from FollowTarget toward SnapTarget while the child's offset and tilt
			// fade to zero, so at a curve value of 1 the camera sits exactly on the snap
			// transform.
			MyTrans.position = FollowTarget.position * paramB + SnapTarget.position * curveParam;
			MyTrans.eulerAngles = Utils.WrapAnglesTowards( EulerAnglesBase, SnapTarget.eulerAngles ) * paramB + SnapTarget.eulerAngles * curveParam;
			CameraTransform.localPosition = (CurrentTuning.OffsetFromTarget + PositionOffset + PlayerMoveOffset) * paramB + Vector3.zero * curveParam;
			CameraTransform.localEulerAngles = EulerAnglesCameraTrans * paramB + Vector3.zero * curveParam;
		}
		// Example: a PrevSnapFOV of 60, a TargetSnapFOV of 40 and a curve value of 0.25 give 55.
		float newFOV = PrevSnapFOV * paramB + TargetSnapFOV * curveParam;
		SkyboxCamera.fieldOfView = newFOV;
		ChildCamera.fieldOfView = newFOV;
	}

	/// <summary>
	/// Replaces any running shake; the end time uses realtimeSinceStartup, so the shake lasts
	/// Duration real seconds whatever the time scale.
	/// </summary>
	public void StartCameraShake( ShakeInfo cameraShake )
	{
		CameraShake = cameraShake;
		CameraShakeEndTime = Time.realtimeSinceStartup + CameraShake.Duration;
	}

	/// <summary>
	/// Strength falls linearly from 1 to 0 over Duration and scales a sine of the remaining time.
	/// With a Duration of 0.5 and 0.25 s left, strength is 0.5 and horizontal is sin(0.25 × 40) ×
	/// 0.3 × 0.5, about -0.08; past the end, the shake and its offset are cleared.
	/// </summary>
	void UpdateCameraShake( float dTime )
	{
		float timeToEnd = CameraShakeEndTime - Time.realtimeSinceStartup;
		if ( timeToEnd < 0.0f )
		{
			CameraShakeEndTime = 0.0f;
			CameraShakeOffset = Vector3.zero;
			CameraShake = null;
		}
		else
		{
			float strength = timeToEnd / CameraShake.Duration;
			if ( CameraShake.ShakeAmountHorizontal != 0.0f )
			{
				CameraShakeOffset.x = Mathf.Sin( timeToEnd * CameraShake.SpeedHorizontal ) * CameraShake.ShakeAmountHorizontal * strength;
			}
			if ( CameraShake.ShakeAmountVertical != 0.0f )
			{
				CameraShakeOffset.y = Mathf.Sin( timeToEnd * CameraShake.SpeedVertical ) * CameraShake.ShakeAmountVertical * strength;
			}
			if ( CameraShake.ShakeAmountIntoScreen != 0.0f )
			{
				CameraShakeOffset.z = Mathf.Sin( timeToEnd * CameraShake.SpeedIntoScreen ) * CameraShake.ShakeAmountIntoScreen * strength;
			}
		}
	}

}
