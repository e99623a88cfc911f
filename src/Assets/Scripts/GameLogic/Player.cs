/*
 * Drives the runner character along the spline network, layering swipe and tap input, lanes,
 * jumps, slides, attacks, cover, QTEs, damage, death and revive on top of forward movement. Each
 * Update first steps speed, gesture input, automatic lane steering and aim IK, then runs the
 * MainStates machine, whose return value decides whether collision, lane, vertical and action
 * sub-states run and the transform moves to the next spline position plus air height. Weapons are
 * built as paired first- and third-person models from prefabs loaded once, and their uses are
 * counted down until the weapon is dropped or a remembered default weapon returns. Many public
 * methods are thin hooks that act only when the current weapon, state or interaction matches, and
 * they rely on Start having built the character rigs through SetCharacter.
 */
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;

public class Player : MonoBehaviour
{
	[HeaderAttribute("Debug")]
	private const bool GodMode = false;

	// Constants
	private const int CollisionLayerMask = 41472;
	/// <summary>
	/// PlayerPrefs key where SetCharacter stores the chosen character as an int when saveSelection
	/// is true; Start reads it back, falling back to InitialCharacter when nothing is saved.
	/// </summary>
	private const string PlayerPrefsKeyCharacter = "SelectedCharacter";
	/// <summary>
	/// What the player is doing on top of running. SetActionState fires the entry effects for each
	/// value and UpdateActionState decides when it ends. Side melee is split into a Start value,
	/// held while the lane change carries the player toward the enemy, and an End value that lands
	/// the hit.
	/// </summary>
	public enum ActionStates
	{
		None,
		Slide,
		MeleeLeftStart,
		MeleeLeftEnd,
		MeleeRightStart,
		MeleeRightEnd,
		MeleeUp,
		BulletTimeJump,
		CoverShooting,
		RunShooting,
		RunMeleeing,
		RunSpecialWeaponAttacking
	};
	/// <summary>
	/// Values double as animator layer indices on the third-person rig; SetLayerWeightAfterDelay
	/// gives weight 1 to the layer matching the character's IsFemale flag and 0 to the other.
	/// </summary>
	public enum AnimLayers
	{
		Male,
		Female
	};
	/// <summary>
	/// Selects prefab and pool in SpawnAttackPFX. ShootCover reuses the regular prefab and pool and
	/// has no case in RecycleAttackPFX, which throws for it.
	/// </summary>
	public enum AttackPFXTypes
	{
		Regular,
		Critical,
		Shield,
		ShootOnTrack,
		ShootCover
	};
	/// <summary>
	/// Cast to int for the saved PlayerPrefs selection and turned into a string to look up
	/// character prefabs, so renaming or reordering members changes both saved selections and
	/// prefab lookups.
	/// </summary>
	public enum Characters
	{
		Freddie,
		Seth,
		Santanico,
		Richie,
		Kate,
		Regulator
	};
	/// <summary>
	/// Result of OnTrack.PlayerCollided, dispatched in HandleCollision. The placeholder members
	/// hold their positions, so removing them would change the numeric value of every reaction
	/// after them.
	/// </summary>
	public enum CollideReactions
	{
		None,
		HurtByScenery,
		HurtByEnemy,
		MeleedEnemy,
		BounceUp,
		InstantDeath,
		BrokeObject,
		TrippedEnemy,
		ShowEOR,
		PickedUpBasicCurrency,
		__Unused10__,
		PickedUpHealth,
		__Unused12__,
		PopupTutorial,
		HurtByFailedGesturePrompt,
		RunAlongTop,
		BumpedOffScenery,
		PickedUpWeapon,
		SlideKickedEnemy
	};
	/// <summary>
	/// Which side the player crouches on behind cover; picks the _L or _R variant of the crouch and
	/// cover animation triggers.
	/// </summary>
	public enum CoverTypes
	{
		CrouchLeft,
		CrouchRight
	};
	/// <summary>
	/// Lane-change progress: set by swipes, bumps, revive, cover exits and automatic steering, and
	/// cleared by UpdateHorizontalState once the player is close enough to the new spline.
	/// </summary>
	private enum HorizontalStates
	{
		None,
		ChangingLaneLeft,
		ChangingLaneRight
	};
	/// <summary>
	/// Blend phases of the look-at IK weight stepped by UpdateIK; BlendingOut drops to Off through
	/// DisableIK once the progress falls below zero.
	/// </summary>
	private enum IKStates
	{
		Off,
		BlendingIn,
		On,
		BlendingOut
	};
	/// <summary>
	/// Kind of interactive on-track object the player is near. The order matters:
	/// UpdateInteractions treats any value greater than InputLocked as an interaction the player
	/// has actually entered.
	/// </summary>
	public enum InteractTypes
	{
		None,
		InputLocked,
		BulletTimeJump,
		Cover,
		QTE,
		GesturePrompt
	};
	/// <summary>
	/// Hurt is the short grace period after a hit, Shield the longer one from the shield perk or a
	/// revive; both run out through InvincibleTimeLeft.
	/// </summary>
	private enum InvincibilityTypes
	{
		None,
		Hurt,
		Shield
	}
	/// <summary>
	/// Top-level state machine. UpdateMainState runs one branch per frame and its return value
	/// decides whether Update goes on to collision, lane, vertical and action updates and moves the
	/// transform; only Running, FastForward, EnteringQTE, WeaponStartup, WeaponFinish and a death
	/// drop can return true.
	/// </summary>
	private enum MainStates
	{
		Disabled,
		Running,
		FastForward,
		HitScenery,
		HitEnemy,
		HitFailedGesturePrompt,
		Dead,
		MovingIntoCoverPos,
		CoverDucking,
		CoverDuck,
		CoverChangingPositionsLeft,
		CoverChangingPositionsRight,
		CoverEmerging,
		CoverShooting,
		CoverStanding,
		CoverHurt,
		WaitingToExitCover,
		EnteringQTE,
		QTE,
		WeaponStartup,
		WeaponFinish
	};
	/// <summary>
	/// Lane to steer into when Revive runs; set from outside through the public ReviveDirection
	/// field and reset to SameLane after each revive and by ResetToBeginning.
	/// </summary>
	public enum ReviveDirections
	{
		SameLane,
		LeftLane,
		RightLane
	}
	/// <summary>
	/// How SetSpeedBehaviour applies a new tier: SmoothChange lets UpdateSpeed accelerate toward
	/// it, SnapCurrent sets the speed at once, and SnapCurrentAndPrevious also overwrites the tier
	/// that SetPrevSpeedBehaviour returns to.
	/// </summary>
	public enum SpeedChangeTypes
	{
		SmoothChange,
		SnapCurrent,
		SnapCurrentAndPrevious
	};
	/// <summary>
	/// Named speed tiers mapped to the SpeedIntro to SpeedHard fields by GetSpeedForBehaviour; Idle
	/// maps to zero.
	/// </summary>
	public enum Speeds
	{
		Idle,
		Intro,
		Easy,
		Medium,
		Hard
	};
	/// <summary>
	/// Vertical motion. None and Sliding count as grounded, Jumping, JumpEnd and Falling as
	/// airborne; SnappingDown is neither, so gravity still acts on it while checks that need an
	/// airborne player skip it.
	/// </summary>
	private enum VerticalStates
	{
		None,
		Jumping,
		SnappingDown,
		JumpEnd,
		Sliding,
		Falling
	}
	/// <summary>
	/// Indices into CurrentWeaponMelee; Total sizes the array. Each melee weapon exists twice, one
	/// copy on the first-person rig and one on the third-person rig.
	/// </summary>
	private enum WeaponSlotsMelee
	{
		ThirdPerson = 0,
		FirstPerson = 1,
		Total = 2
	}
	/// <summary>
	/// Indices into CurrentWeaponRanged for each hand on each rig; a slot stays null when the
	/// weapon's Hand setting does not use that hand.
	/// </summary>
	private enum WeaponSlotsRanged
	{
		ThirdPerson_Left = 0,
		ThirdPerson_Right,
		FirstPerson_Left,
		FirstPerson_Right,
		Total
	}
	// Fields
	[SerializeField]
	private PlayerConfig ConfigSeth;
	[SerializeField]
	private PlayerConfig ConfigSantanico;
	[SerializeField]
	private PlayerConfig ConfigFreddie;
	[SerializeField]
	private PlayerConfig ConfigRichie;
	[SerializeField]
	private PlayerConfig ConfigKate;
	[SerializeField]
	private PlayerConfig ConfigRegulator;

	/// <summary>
	/// Config of the active character, set by SetCharacter and read for audio names, QTE animation
	/// lists and portraits; null until a character has been set.
	/// </summary>
	private PlayerConfig PlayerConfigScript;
	// Properties
	public Characters CurrentCharacter { get; private set; }
	// Initial settings
	[SerializeField]
	[HeaderAttribute ("Characters")]
	private Characters InitialCharacter = Characters.Santanico;

	// Movement
	[SerializeField]
	[HeaderAttribute ("Movement")]
	private float ChangeLanesRatio = 0.1f;
	/// <summary>
	/// Compared with a squared distance in UpdateHorizontalState, so with the default a lane change
	/// ends once the player is within about 0.03 units of the target spline.
	/// </summary>
	[SerializeField]
	private float ChangeLanesSnapThreshold = 0.001f;
	/// <summary>
	/// Scales the per-second speed change in UpdateSpeed; cover exits and the tutorial end
	/// overwrite it, and ResetAccelerationMult restores the value captured in Awake.
	/// </summary>
	public float AccelerationMult = 1.0f;
	public float SpeedIntro = 8.5f;
	public float SpeedEasy = 10.0f;
	public float SpeedMedium = 11.0f;
	public float SpeedHard = 12.0f;
	/// <summary>
	/// Initial upward speed for jumps and BounceUp. With the defaults and Gravity -30.75, a jump
	/// rises for about 0.39 s to roughly 2.34 units above the platform.
	/// </summary>
	[SerializeField]
	private float JumpingVelocity = 12.0f;
	/// <summary>
	/// While coming down, dropping below this height above the platform switches to JumpEnd so the
	/// landing animation starts before touchdown.
	/// </summary>
	[SerializeField]
	private float JumpEndHeight = 0.8f;
	[SerializeField]
	private float Gravity = -30.75f;
	/// <summary>
	/// Downward speed set when swiping down in the air; gravity keeps adding to it until the player
	/// reaches the platform height and starts sliding.
	/// </summary>
	[SerializeField]
	private float SnapDownVelocity = -10.0f;
	[SerializeField]
	private float SlideDuration = 0.75f;
	[RangeAttribute (0.0f, 1.0f)]
	public float SlopeTiltDownward = 0.3f;
	[RangeAttribute (0.0f, 1.0f)]
	public float SlopeTiltUpward;
	/// <summary>
	/// Seconds, measured in fixedTime, that MeleeLeftEnd or MeleeRightEnd lasts before
	/// UpdateActionState returns to None.
	/// </summary>
	[SerializeField]
	private float MeleeSideEndDuration = 0.8f;
	/// <summary>
	/// The three sub-states run independently of MainState and of each other; each is changed
	/// through its setter, which also fires that state's entry effects.
	/// </summary>
	private HorizontalStates HorizontalState;
	private VerticalStates VerticalState;
	private ActionStates ActionState;
	/// <summary>
	/// Seconds of locked swiping after a bullet-time jump starts, passed to SetSwipingUnlockTime.
	/// </summary>
	[SerializeField]
	[HeaderAttribute ("Input")]
	private float InputLockTimeBulletTimeJump = 1.0f;
	public float InputLockTimeDoorBash = 1.0f;
	[SerializeField]
	private float InputLockTimeExitingCover = 1.0f;
	/// <summary>
	/// Swipe lock: 0 means enabled, a positive value is seconds left before UpdateGestureInput
	/// re-enables swiping, and -1 locks it until SetSwipingEnabled or a zero unlock time is set.
	/// </summary>
	private float SwipingUnlockTime;
	/// <summary>
	/// Gate for tap-to-shoot in cover; turned off while a delayed cover tutorial popup is still
	/// waiting to appear.
	/// </summary>
	private bool TapShootingEnabled;
	/// <summary>
	/// Points at the active rig's Animator: CameraBlendToFirstPersonStarted swaps it to the
	/// first-person one and CameraBlendToThirdPersonStarted swaps it back.
	/// </summary>
	[HideInInspector]
	[HeaderAttribute("Animation")]
	public Animator CharacterAnimator;

	/// <summary>
	/// Animator on the slash effect instance created in SetupAttackSlash and played by the FX_
	/// methods.
	/// </summary>
	private Animator SlashAnimator;

	[SerializeField]
	[HeaderAttribute("Effects & Particles")]
	private PFXContainerList PFXList;
	[SerializeField]
	private GameObject RegularHitPFX;
	[SerializeField]
	private GameObject CriticalHitPFX;
	[SerializeField]
	private GameObject ShieldHitPFX;
	[SerializeField]
	private GameObject ShootOnTrackHitPFX;
	[SerializeField]
	private GameObject RagdollGround;
	[SerializeField]
	private ParticleSystem SlidePFX;
	[SerializeField]
	private GameObject GroundBloodPFXPrefab;
	[SerializeField]
	private GameObject ShootNonEnemyPFXPrefab;
	/// <summary>
	/// Kept at the spline position each frame, so the shadow stays on the ground while the player
	/// is in the air.
	/// </summary>
	[SerializeField]
	private Transform DropshadowTrans;
	[SerializeField]
	private GameObject AttackSlashPrefab;
	[SerializeField]
	private Animator Weapon2HAnimator;
	/// <summary>
	/// Handed to the camera as its follow target in Start and released in OnDestroy.
	/// </summary>
	[HeaderAttribute ("Locators")]
	[SerializeField]
	public Transform CameraTarget;
	private PlayerCamera PlayerCameraScript;
	/// <summary>
	/// Ray origin for collisions and running shots; SetVerticalState moves it to the feet locator
	/// while sliding or snapping down, so the head ray then runs at foot height.
	/// </summary>
	[SerializeField]
	private Transform HeadLocator;
	[SerializeField]
	private Transform FeetLocator;

	// Cover
	[SerializeField]
	[HeaderAttribute("Cover")]
	private float CoverEnterShortAnimDistance = 5.0f;
	/// <summary>
	/// Seconds for the slerp between cover spots; each frame adds deltaTime divided by this to
	/// CoverLaneChangeProgress, so 0.75 s at 60 fps is about 45 frames.
	/// </summary>
	[SerializeField]
	private float CoverPositionChangeDuration = 0.75f;
	/// <summary>
	/// After this many seconds in CoverShooting or CoverStanding without a new tap, the player
	/// ducks back down.
	/// </summary>
	[SerializeField]
	private float CoverShootDurationBeforeDuck = 0.5f;
	/// <summary>
	/// Grace period after emerging during which CoverEnemyJustShot does not hurt the player.
	/// </summary>
	[SerializeField]
	private float CoverShootInvincibleDuration = 0.2f;
	[SerializeField]
	private float CoverFlinchDuration = 0.5f;
	/// <summary>
	/// Seconds for the look-at weight to blend fully in or out; Awake turns it into IKBlendSpeed =
	/// 1 / duration, so 0.3 gives about 3.33 per second.
	/// </summary>
	[SerializeField] private float IKBlendDuration = 0.3f;
	private CoverTypes CoverType;
	/// <summary>
	/// Distance from the player to the interaction's start locator when moving into cover begins;
	/// below CoverEnterShortAnimDistance the short entry animation is chosen.
	/// </summary>
	private float InteractSnapDistance;
	private OnTrackPopupTutorial TutorialOnTrack;
	private Vector3 CoverStartPos;
	private Vector3 PrevCoverPosition;
	private Vector3 NewCoverPosition;
	/// <summary>
	/// Squared 1.5 lane widths, set in Awake. A cover move longer than this plays the two-lane
	/// animation and changes splines twice.
	/// </summary>
	private float CoverPositionDistanceThresholdSqr;
	/// <summary>
	/// Progress from 0 to 1 of the slerp between PrevCoverPosition and NewCoverPosition.
	/// </summary>
	private float CoverLaneChangeProgress;
	private float CoverShootInvincibleEndTime;
	/// <summary>
	/// Raycast result of the last cover tap; ShootFromCoverNow reads its transform to find the
	/// enemy hit, and a miss leaves that transform null.
	/// </summary>
	private RaycastHit CoverTapShootHit;
	private Vector3 CoverTapShootPos;
	private SwipeToExitCover CoverSwipeToExitScript;
	[SerializeField]
	private Transform IKTargetTrans;
	[SerializeField]
	private Transform IKTargetPivot;
	[SerializeField]
	private Transform IKTargetPos;
	/// <summary>
	/// FinalIK component on the third-person rig; only its look-at solver weight is driven, and
	/// both hand solvers share the look-at target.
	/// </summary>
	private BipedIK BipedIKScript;
	private IKStates IKState;
	/// <summary>
	/// Current look-at weight in 0 to 1; UpdateIK does nothing while it lies outside that range.
	/// </summary>
	private float IKBlendProgress;
	private float IKBlendSpeed;

	// Damage
	[HeaderAttribute("Damage")]
	[SerializeField]
	private int InitialHealth = 100;
	/// <summary>
	/// Damage from scenery hits, bumps and failed gesture prompts; with 100 starting health the
	/// third such unshielded hit takes health to -20 and kills.
	/// </summary>
	[SerializeField]
	private int SceneryDamage = 40;
	/// <summary>
	/// Damage dealt to enemies while ActionState is Slide; GetAttackDamage returns it before
	/// looking at the weapon.
	/// </summary>
	[SerializeField]
	private int EnemySlideKickDamageDealt = 20;
	/// <summary>
	/// Damage taken when an enemy shoots the player in cover after the emerge grace period.
	/// </summary>
	[SerializeField]
	private int EnemyShootDamage = 30;
	/// <summary>
	/// Added by AddPickupHealth and capped at InitialHealth.
	/// </summary>
	[SerializeField]
	private int HealthPickupAmount = 20;
	/// <summary>
	/// Seconds of Hurt invincibility after non-lethal damage when the caller asks for it.
	/// </summary>
	[SerializeField]
	private float HurtInvincibleDuration = 2.0f;
	[SerializeField]
	private float ShieldDuration = 5.0f;
	/// <summary>
	/// Added to the frame's movement length in UpdateCollision so the rays reach a little beyond
	/// the current position.
	/// </summary>
	[SerializeField]
	private float CollisionRadius = 0.5f;
	[SerializeField]
	private PlayerCamera.TuningInfo DeathDropCameraTuning;
	/// <summary>
	/// Seconds after entering Dead before the revive or end-of-run screen is requested.
	/// </summary>
	[SerializeField]
	private float DeathReviveScreenDelay = 0.75f;
	/// <summary>
	/// Per-frame speed multiplier during a death drop; at 0.95 from speed 10, speed falls below
	/// 0.01 after about 135 frames.
	/// </summary>
	[SerializeField]
	private float DeathDropRunningSlowDown = 0.95f;
	private InvincibilityTypes InvincibilityType;
	/// <summary>
	/// Seconds of invincibility left, counted down by UpdateInvincibility; exactly 0 means
	/// vulnerable, which IsInvincible tests directly.
	/// </summary>
	private float InvincibleTimeLeft;
	/// <summary>
	/// Speeds handed to TimeScaleController when easing time to a stop for a tutorial popup and
	/// when restoring it afterwards.
	/// </summary>
	[HeaderAttribute ("Tutorial Timings")]
	[SerializeField] private float PreTutorialTimeScaleSpeed = 5f;
	[SerializeField] private float PostTutorialTimeScaleSpeed = 50f;
	[HeaderAttribute ("Camera Shake Effects")]
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeHitScenery;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeHitEnemy;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeMelee;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeShoot;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeJumpEnd;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeSnapDownEnd;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeShotByEnemy;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeCoverEntry;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeCoverShoot;
	public PlayerCamera.ShakeInfo CameraShakeQTETapShoot;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeQTEHit;
	/// <summary>
	/// Indexed 0 and 1 by SpecialMoveCameraShake0 and SpecialMoveCameraShake1, so it needs at least
	/// two entries.
	/// </summary>
	[SerializeField] private PlayerCamera.ShakeInfo[] CameraShakesQTESpecialMoves;
	[SerializeField] private PlayerCamera.ShakeInfo CameraShakeDie;
	/// <summary>
	/// Squared enemy attack range from GameSettings, set in Start; IsWithinEnemysAttackRange
	/// further scales it by current speed.
	/// </summary>
	private float EnemyAttackRangeSqr; // squared for efficiency
	// Revive on top of upcoming enemy
	[HideInInspector]
	public ReviveDirections ReviveDirection = ReviveDirections.SameLane;
	/// <summary>
	/// Set when an instant-death trap kills the player, so Revive first switches the spline
	/// follower to a free lane.
	/// </summary>
	private bool MoveToFreeLaneOnRevive;
	// Enemy Knockback
	[HeaderAttribute("Enemy Knockback")]
	public float BloodSplatterSpeedMult = 1.25f;
	public Vector3 EnemyKnockBackMelee = new Vector3 (0.0f, 0.2f, -4.5f);
	public Vector3 EnemyKnockBackMeleeUp = new Vector3 (0.0f, 0.5f, -4.5f);
	public float EnemyKnockBackFrictionDying = 0.93f;
	public Vector3 EnemyKnockBackSpecialWeaponDeath = new Vector3(0.0f, -0.35f, -2.0f);
	/// <summary>
	/// Multiplied by damage in GetEnemyKnockBackVelocity; with a 40-damage weapon the result is
	/// -20.
	/// </summary>
	[SerializeField]
	[HeaderAttribute("Enemy Knockback (hurt)")]
	private float EnemyKnockBackHurt = -0.5f;
	public float EnemyKnockBackFrictionHurt = 0.9f;
	public float EnemyKnockBackStopThreshold = 30.0f;
	/// <summary>
	/// Damage strictly above this flags a big knockback; with the default 100, a 100-damage hit
	/// does not qualify.
	/// </summary>
	[SerializeField]
	private float EnemyBiggerKnockBackDamage = 100.0f;
	public float CriticalDamageMultiplier = 2.0f;
	// Action Areas
	[HeaderAttribute("Action Areas")]
	public ActionAreaRect MeleeForwardsRange = new ActionAreaRect (0.0f, 6.0f, 0.8f, 0.8f, false);
	/// <summary>
	/// Wedges on each side of the facing direction that an enemy must be in to be side-meleed;
	/// while a side melee is starting, the enemy leaving the wedge triggers the hit early.
	/// </summary>
	public ActionAreaWedge MeleeLeftRange = new ActionAreaWedge (0.0f, 7.0f, -20.0f, 35.0f);
	public ActionAreaWedge MeleeRightRange = new ActionAreaWedge (0.0f, 7.0f, 20.0f, 35.0f);
	/// <summary>
	/// Forward direction flattened to the horizontal plane, refreshed after each move; on-track
	/// objects test action areas against it.
	/// </summary>
	private Vector3 FacingRotation = Vector3.zero;
	// Weapons
	private WeaponMelee[] CurrentWeaponMelee = new WeaponMelee[(int)WeaponSlotsMelee.Total];
	private WeaponRanged[] CurrentWeaponRanged = new WeaponRanged[(int)WeaponSlotsRanged.Total];
	/// <summary>
	/// First-person weapon objects that receive animator parameters and Startup and Finish calls;
	/// the second entry is only filled by ranged weapons.
	/// </summary>
	private Weapon[] FirstPersonWeapons = new Weapon[2];
	/// <summary>
	/// Uses deducted per attack, read from the weapon info in SetWeapon; DecreaseWeaponAttacksLeft
	/// clamps the remainder at zero.
	/// </summary>
	private int WeaponAmountUsedPerAttack = 1;
	// Weapons
	[SerializeField]
	private float RunShootRange = 32.0f;
	[SerializeField]
	[HeaderAttribute ("Pickups")]
	private GameObject BasicCurrencyPFXPrefab;
	[SerializeField]
	private GameObject HealthPFXPrefab;
	// Pools
	private RecycleStack BasicCurrencyPFXPool = new RecycleStack ();
	/// <summary>
	/// Recycle stacks for pooled effects; all of them are emptied when the level restarts.
	/// </summary>
	private RecycleStack HealthPFXPool = new RecycleStack ();
	private RecycleStack RegularAttackPFXPool = new RecycleStack ();
	private RecycleStack CriticalAttackPFXPool = new RecycleStack ();
	private RecycleStack ShieldAttackPFXPool = new RecycleStack ();
	private RecycleStack ShootAttackPFXPool = new RecycleStack ();
	private RecycleStack GroundBloodPFXPool = new RecycleStack ();

	public FollowSpline FollowSplineScript { get; private set; }
	public TouchGestures TouchGestureScript { get; private set; }
	public Transform MyTrans { get; private set; }
	public Transform ArtTrans { get; private set; }
	private RagdollController Ragdoll;
	private GameObject ThirdPersonChild;
	private GameObject FirstPersonChild;
	/// <summary>
	/// Non-zero only during a death drop: PrepareForDeathDrop sets its y to minus the drop
	/// distance, which lowers the ragdoll ground and suppresses hurt blood and shake; the Dead
	/// branch clears it once speed runs out.
	/// </summary>
	private Vector3 RagdollGroundOffset;
	private Vector3 SavedCameraTargetOffset;
	/// <summary>
	/// Head locator's local position captured in Awake and restored whenever the player is not low.
	/// </summary>
	private Vector3 UprightHeadPos;
	[HideInInspector]
	public Vector3 NextSplinePos;

	private float DefaultAccelerationMult;
	public float TargetSpeed { get; private set; }
	/// <summary>
	/// Speed gap captured when a smooth change begins. UpdateSpeed adds SpeedDifference ×
	/// AccelerationMult per second, so any change takes about 1 / AccelerationMult seconds: 8.5 to
	/// 10 at multiplier 1 moves 1.5 per second for one second. Zero means no change is pending.
	/// </summary>
	private float SpeedDifference;
	public float CurrentSpeed { get; private set; }
	/// <summary>
	/// Player height above the spline: equals VerticalOffsetPlatform while grounded and is
	/// integrated from VerticalVelocity otherwise.
	/// </summary>
	private float VerticalOffsetAir;
	/// <summary>
	/// Height of the platform top under the player relative to the spline, 0 when running on the
	/// track itself.
	/// </summary>
	private float VerticalOffsetPlatform;
	/// <summary>
	/// Grace frames before a lost platform is dropped; SetPlatformBelowPlayer sets it to 4 and each
	/// frame whose ray misses counts it down.
	/// </summary>
	private int PlatformBelowInitialFrames;
	private OnTrack PlatformBelowPlayer;
	private float VerticalVelocity;
	private Vector3 NextPosWithHeight;
	/// <summary>
	/// Spline position from the previous lane-change step; zero means unset, and SetMainState and
	/// SetHorizontalState reset it so the next step starts fresh instead of leaping.
	/// </summary>
	private Vector3 PrevSplinePos;
	/// <summary>
	/// Transform position before this frame's move; UpdateCollision casts from it to catch anything
	/// passed through.
	/// </summary>
	private Vector3 PreviousPosition;
	// Speed
	private Speeds CurrentSpeedBehaviour;
	/// <summary>
	/// Tier to return to after cover; recorded only from non-Idle tiers, except
	/// SnapCurrentAndPrevious, which sets it to the new tier.
	/// </summary>
	private Speeds PrevSpeedBehaviour;
	// Separate States
	private MainStates MainState;
	/// <summary>
	/// fixedTime when MainState last changed; the dead, cover shooting and cover hurt timers
	/// measure from it.
	/// </summary>
	private float MainStateStartTime;
	private float SlideTimeLeft;
	private float ActionStateStartTime;
	/// <summary>
	/// None means unarmed; its int value is sent to animators as the WeaponType float.
	/// </summary>
	public Weapon.WeaponNames CurrentWeapon { get; private set; }

	private ChildRenderer[] AllRenderers;
	private Material OriginalPlayerMaterial;
	private WeaponSpecial CurrentWeaponSpecial;
	/// <summary>
	/// Uses the weapon started with, the denominator of the HUD's remaining-amount fraction.
	/// </summary>
	private int WeaponTotalUse;
	/// <summary>
	/// Remaining uses; when an action returns to None with this at or below zero, SetActionState
	/// drops the weapon.
	/// </summary>
	private int WeaponAttacksLeft;
	/// <summary>
	/// fixedTime when SetWeapon last left the player unarmed.
	/// </summary>
	public float TimeLastWeaponEnded { get; private set; }
	private float WeaponCoolDownEndTime;
	/// <summary>
	/// Default weapon set aside when another weapon replaced it, with its remaining uses, so
	/// unequipping brings it back.
	/// </summary>
	private Weapon.WeaponNames PrevDefaultWeapon;
	private int PrevDefaultWeaponAttacksLeft;
	/// <summary>
	/// Weapon and uses held when the player entered a cover or QTE area, put back when that
	/// interaction ends.
	/// </summary>
	private Weapon.WeaponNames PrevPreInteractWeapon;
	private int PrevPreInteractWeaponAttacksLeft;
	/// <summary>
	/// Prefabs indexed by WeaponNames value, loaded on the first SetWeapon call.
	/// </summary>
	private GameObject[] WeaponPrefabs;

	/// <summary>
	/// Enemy targeted by a pending side melee; cleared once the hit is applied or a melee collision
	/// resolves.
	/// </summary>
	private OnTrackEnemy EnemyBeingHit;
	/// <summary>
	/// Critical chance of the current weapon as a 0 to 1 fraction: a stat of 15 gives 0.15.
	/// </summary>
	public float CriticalKillOdds { get; private set; }

	public int CurrentHealth { get; private set; }
	public float TimeLastHealthPickedUp { get; private set; }

	/// <summary>
	/// Current interaction and its object; set by UpdateInteractions and cleared by ResetInteract.
	/// </summary>
	private InteractTypes InteractType;
	[HideInInspector] public OnTrackInteract InteractOnTrack;
	private HUDGesturePopup GestureIndicator;
	private HUDTutorialPopup TutorialIndicator;

	private Animator AnimatorFirstPerson;
	private Animator AnimatorThirdPerson;
	/// <summary>
	/// Animation layer index chosen from the character's IsFemale flag; also used as the layer for
	/// Play calls during QTE and cover flinches.
	/// </summary>
	private int CharacterAnimLayer;
	/// <summary>
	/// True while a weapon startup or finish animation plays; lane-change, jump and landing
	/// triggers are suppressed so they do not interrupt it.
	/// </summary>
	private bool AnimInterruptionLock;

	/// <summary>
	/// Alternates between 0 and 1 so consecutive run attacks fire Attack1 then Attack2.
	/// </summary>
	public int RunShootAnimNo { get; private set; }

	/// <summary>
	/// Start rotation and local offset read from the ground blood prefab in Awake, reapplied each
	/// time a pooled copy is played.
	/// </summary>
	private float GroundBloodStartRotation;
	private Vector3 GroundBloodLocalPos;

	private ParticleSystem ShootNonEnemyPFX;

	// Public static
	public static Player Instance;

	private void SetTapShootingEnabled(bool enable)
	{
		TapShootingEnabled = enable;
	}

	/// <summary>
	/// Records the current position as the start of the next cover slerp.
	/// </summary>
	private void SavePrevCoverPosition(OnTrackCover onTrackCover)
	{
		PrevCoverPosition = MyTrans.position;
	}

	private void SetCrouchAnimTrigger()
	{
		CharacterAnimator.SetTrigger(CoverType == CoverTypes.CrouchLeft ? "CVR_Crouch_L" : "CVR_Crouch_R");
	}

	public bool HasWeapon()
	{
		return CurrentWeapon != Weapon.WeaponNames.None;
	}

	/// <summary>
	/// Checks only the first-person slot; CreateWeaponMelee always fills it together with the
	/// third-person one.
	/// </summary>
	private bool HasMeleeWeapon()
	{
		return CurrentWeaponMelee [(int)WeaponSlotsMelee.FirstPerson] != null;
	}

	/// <summary>
	/// True when either first-person hand holds a ranged weapon; one-handed weapons fill only one
	/// side.
	/// </summary>
	private bool HasRangedWeapon()
	{
		return CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Left] != null ||
			   CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Right] != null;
	}

	public bool HasSpecialWeapon()
	{
		return CurrentWeaponSpecial != null;
	}

	/// <summary>
	/// Point ahead of the player by the special weapon's offset; requires a special weapon to be
	/// equipped, since CurrentWeaponSpecial is dereferenced.
	/// </summary>
	public Vector3 GetSpecialWeaponAttackPos()
	{
		return MyTrans.position + MyTrans.forward * CurrentWeaponSpecial.AttackPositionOffset;
	}
	
	public void SnapToNode(SplineNetworkNode node, float progress)
	{
		FollowSplineScript.SnapToNode(node, progress);
	}

	/// <summary>
	/// Moves the player and NextSplinePos together so the next Update does not pull the player back
	/// toward the old spline position.
	/// </summary>
	public void SnapToPosition(Transform target)
	{
		MyTrans.position = NextSplinePos = target.position;
		MyTrans.rotation = target.rotation;
	}

	public Vector3 GetFacingRotation()
	{
		return FacingRotation;
	}

	/// <summary>
	/// Zeroing y keeps the vector horizontal; it is not renormalised, so on a slope its length is
	/// below 1.
	/// </summary>
	private void UpdateFacingRotation()
	{
		FacingRotation = MyTrans.forward;
		FacingRotation.y = 0.0f;
	}

	private bool IsGrounded()
	{
		return VerticalState == VerticalStates.None || VerticalState == VerticalStates.Sliding;
	}

	private bool IsAirborne()
	{
		return VerticalState == VerticalStates.Jumping ||
			   VerticalState == VerticalStates.JumpEnd ||
			   VerticalState == VerticalStates.Falling;
	}

	public bool IsSliding()
	{
		return VerticalState == VerticalStates.Sliding;
	}

	public bool IsMeleeingLeft()
	{
		return ActionState == ActionStates.MeleeLeftStart ||
			   ActionState == ActionStates.MeleeLeftEnd;
	}

	public bool IsMeleeingRight()
	{
		return ActionState == ActionStates.MeleeRightStart ||
			   ActionState == ActionStates.MeleeRightEnd;
	}

	/// <summary>
	/// Tutorial mode counts as permanent invincibility; otherwise any non-zero time left, from
	/// either Hurt or Shield, counts.
	/// </summary>
	private bool IsInvincible()
	{
		return LevelManager.Instance.IsInTutorialMode() || InvincibleTimeLeft != 0.0f;
	}
	
	public bool IsDead()
	{
		return MainState == MainStates.Dead;
	}

	public bool IsFastForwarding()
	{
		return MainState == MainStates.FastForward;
	}

	/// <summary>
	/// Only an exact 0 counts as enabled; both a countdown and the -1 lock read as disabled.
	/// </summary>
	public bool IsSwipingEnabled()
	{
		return SwipingUnlockTime == 0.0f;
	}

	public void SetQTEState()
	{
		SetMainState(MainStates.QTE);
	}

	public string GetQTESpecialAnim()
	{
		return PlayerConfigScript.QTESpecialMove;
	}

	/// <summary>
	/// Caches components and builds per-instance helpers, throwing if FollowSpline, TouchGestures
	/// or the Art child is missing; the character rigs themselves are built later, in Start.
	/// </summary>
	private void Awake()
	{
		// The static instance is overwritten by whichever Player wakes last.
		Instance = this;
		
		// Cache necessary components
		MyTrans = transform;
		UpdateFacingRotation();
		FollowSplineScript = gameObject.GetComponent<FollowSpline> ();
		if (FollowSplineScript == null) {
			throw new UnityException ("FollowSpline script not found on GameObject '" + gameObject.name + "'");
		}
		TouchGestureScript = gameObject.GetComponent<TouchGestures> ();
		if (TouchGestureScript == null) {
			throw new UnityException ("TouchGesture script not found on GameObject '" + gameObject.name + "'");
		}
		ArtTrans = MyTrans.FindChild ("Art");
		if (ArtTrans == null) {
			throw new UnityException ("Could not find child hierarchy named 'Art' on GameObject '" + gameObject.name + "'");
		}
		// Only the prefab's values are read here; pooled copies are spawned later in
		// SpawnAttackPFX.
		var groundBlood = GroundBloodPFXPrefab.GetComponent<ParticleSystem>();
		GroundBloodStartRotation = groundBlood.startRotation;
		GroundBloodLocalPos = groundBlood.transform.localPosition;

		SetupAttackSlash();

		// Members
		UprightHeadPos = HeadLocator.localPosition;
		SetupNonEnemyShootPFX();
		DefaultAccelerationMult = AccelerationMult;
		// 1.5 lane widths, squared to compare against sqrMagnitude: a spacing of 2 gives 3 units
		// and a threshold of 9.
		CoverPositionDistanceThresholdSqr = SplineNetwork.defaultDistanceBetweenSplines * 1.5f *  SplineNetwork.defaultDistanceBetweenSplines * 1.5f;
		IKBlendSpeed = 1.0f / IKBlendDuration;
		// States
		MainState = MainStates.Disabled;
		HorizontalState = HorizontalStates.None;
		VerticalState = VerticalStates.None;
		ActionState = ActionStates.None;
		PFXList.Initialise (transform);
		CurrentWeapon = Weapon.WeaponNames.None;
		// Swiping starts locked at -1 until LevelStartCameraFinished or a tutorial popup unlocks
		// it.
		SetSwipingDisabled ();
		SetTapShootingEnabled (true);
	}
	
	/// <summary>
	/// Builds the saved character with forceRefresh, because CurrentCharacter starts at the enum's
	/// first member and SetCharacter would otherwise return early when that character is the saved
	/// one.
	/// </summary>
	private void Start()
	{
		PlayerCameraScript = PlayerCamera.Instance;
		EnemyAttackRangeSqr = GameSettings.Instance.EnemyAttackRange * GameSettings.Instance.EnemyAttackRange;
		var characterInt = PlayerPrefs.GetInt (PlayerPrefsKeyCharacter, (int)InitialCharacter);
		SetCharacter ((Characters)characterInt, true);
		// The ragdoll starts off so the animators drive the rig.
		SetRagdollEnabled (false);
		PlayerCameraScript.SetFollowTargetTransform (CameraTarget);
	}

	/// <summary>
	/// Rebuilds both rigs for a character: destroys the old ones, unequips, instantiates new third-
	/// and first-person prefabs under Art, relinks animation relays, hooks up IK, returns the
	/// camera to third person, snaps speed to Idle and plays idle. DestroyImmediate removes the old
	/// rigs at once, so later lookups and relay linking only find the new ones.
	/// </summary>
	public void SetCharacter(Characters character, bool forceRefresh = false, bool saveSelection = false)
	{
		if (!forceRefresh && CurrentCharacter == character) {
			return;
		}
		CurrentCharacter = character;
		PlayerConfigScript = GetPlayerConfig(CurrentCharacter);
		// The layer index is stored now but applied by SetLayerWeightAfterDelay once the new
		// Animator is initialised.
		CharacterAnimLayer = PlayerConfigScript.IsFemale ? (int)AnimLayers.Female : (int)AnimLayers.Male;

		if (ThirdPersonChild != null) {
			DestroyImmediate (ThirdPersonChild);
			ThirdPersonChild = null;
		}
		if (FirstPersonChild != null) {
			DestroyImmediate (FirstPersonChild);
			FirstPersonChild = null;
		}
		SetWeapon (Weapon.WeaponNames.None);

		GameObject thirdPerson, firstPerson;
		OTAManager.Instance.GetCharacterPrefabs (CurrentCharacter.ToString (), out thirdPerson, out firstPerson);
		ThirdPersonChild = Instantiate (thirdPerson);
		Utils.ParentAndResetTransform (ThirdPersonChild.transform, ArtTrans);
		AnimatorThirdPerson = ThirdPersonChild.GetComponent<Animator> ();
		if (AnimatorThirdPerson == null) {
			throw new UnityException ("Could not find Animator component (for third person rig) on object " + ThirdPersonChild.name);
		}
		FirstPersonChild = Instantiate (firstPerson);
		Utils.ParentAndResetTransform (FirstPersonChild.transform, ArtTrans);
		var fpArt = FirstPersonChild.GetComponent<FirstPersonArtController> ();
		if (fpArt == null) {
			throw new UnityException ("Could not find FirstPersonArtController component on object " + FirstPersonChild.name);
		}
		AnimatorFirstPerson = fpArt.CharacterAnimator;
		PlayerCameraScript.FirstPersonTarget = fpArt.CameraSnapTarget;

		AnimRelayCommon.LinkChildAnimRelays (gameObject);
		StartCoroutine (SetLayerWeightAfterDelay ());

		Ragdoll = ThirdPersonChild.GetComponent<RagdollController> ();

		BipedIKScript = ThirdPersonChild.GetComponent<BipedIK>();
		// Both hand solvers share the look-at target, and DisableIK leaves the component off with
		// zero weight until cover aiming turns it on.
		BipedIKScript.solvers.lookAt.target = IKTargetTrans;
		DisableIK();
		BipedIKScript.solvers.leftHand.target = BipedIKScript.solvers.rightHand.target = BipedIKScript.solvers.lookAt.target;

		PlayerCameraScript.GoToThirdPerson (true);
		// SnapCurrentAndPrevious makes Idle the previous tier as well, so a tier from an earlier
		// character or run is not resumed.
		SetSpeedBehaviour (Speeds.Idle, SpeedChangeTypes.SnapCurrentAndPrevious);
		if (FromDuskUIManager.Instance != null) {
			FromDuskUIManager.Instance.RefreshCharacterRelatedUI();
		}
		PlayIdleAnim();

		// Only explicit selections are saved; Start passes false so loading the saved choice does
		// not rewrite it.
		if (saveSelection) {
			PlayerPrefs.SetInt(PlayerPrefsKeyCharacter, (int)CurrentCharacter);
		}
	}

	/// <summary>
	/// Maps each character to its serialized config; an unassigned inspector field comes back as
	/// null rather than throwing.
	/// </summary>
	public PlayerConfig GetPlayerConfig(Characters character)
	{
		switch (character) {
			case Characters.Freddie: return ConfigFreddie;
			case Characters.Seth: return ConfigSeth;
			case Characters.Santanico: return ConfigSantanico;
			case Characters.Richie: return ConfigRichie;
			case Characters.Kate: return ConfigKate;
			case Characters.Regulator: return ConfigRegulator;
			default: throw new UnityException("Unhandled character " + CurrentCharacter + " for getting PlayerConfig");
		}
	}

	public Sprite GetCharacterPortrait(Characters character)
	{
		return GetPlayerConfig(character).LargeSprite;
	}

	public Sprite GetCurrentCharactersPortrait()
	{
		// Returns null while no character has been set up yet.
		return PlayerConfigScript == null ? null : PlayerConfigScript.LargeSprite;
	}

	/// <summary>
	/// Polls every 0.2 s until the third-person Animator is initialised, then weights the
	/// character's layer 1 and the other layer 0.
	/// </summary>
	private IEnumerator SetLayerWeightAfterDelay()
	{
		while (!AnimatorThirdPerson.isInitialized) {
			yield return new WaitForSeconds(0.2f);
		}
		AnimatorThirdPerson.SetLayerWeight ((int)AnimLayers.Male, CharacterAnimLayer == (int)AnimLayers.Male ? 1.0f : 0.0f);
		AnimatorThirdPerson.SetLayerWeight ((int)AnimLayers.Female, CharacterAnimLayer == (int)AnimLayers.Female ? 1.0f : 0.0f);
	}

	public void PlayIdleAnim()
	{
		DisableIK();
		AnimatorThirdPerson.Play ("Idle", 0, 0f);
	}

	/// <summary>
	/// Fires the idle-variation trigger with a 1 in 5 chance; the int overload of Random.Range
	/// excludes the upper bound, giving 0 to 4.
	/// </summary>
	public void SwitchIdle()
	{
		if (Random.Range(0, 5) == 0) {
			AnimatorThirdPerson.SetTrigger ("SwitchIdle");
		}
	}

	public string GetCurrentCharactersName(bool fullName)
	{
		return GetCharacterName(CurrentCharacter, fullName);
	}

	public string GetCharacterName(Characters character, bool fullName)
	{
		var cfg = GetPlayerConfig(character);
		return fullName ? cfg.FullName : cfg.ShortName;
	}

	/// <summary>
	/// Zero enables swiping and clears any gesture tracked so far; positive values count down in
	/// UpdateGestureInput, and negative values stay locked.
	/// </summary>
	public void SetSwipingUnlockTime(float duration)
	{
		SwipingUnlockTime = duration;
		if (SwipingUnlockTime == 0.0f) {
			TouchGestureScript.ResetGestures ();
		}
	}

	public void SetSwipingEnabled()
	{
		SetSwipingUnlockTime (0.0f);
	}

	public void SetSwipingDisabled()
	{
		SetSwipingUnlockTime (-1.0f);
	}

	/// <summary>
	/// The count is one less than the number of WeaponNames members and each index is cast back to
	/// a name, so the members must be numbered from 0 and the member left out must be the last one.
	/// </summary>
	private void LoadWeaponPrefabsIfNecessary()
	{
		if (WeaponPrefabs == null) {
			var numWeapons = System.Enum.GetValues(typeof(Weapon.WeaponNames)).Length - 1;
			WeaponPrefabs = new GameObject[numWeapons];
			for (int i = 0; i < numWeapons; i++) {
				var weaponName = ((Weapon.WeaponNames)i);
				WeaponPrefabs[i] = OTAManager.Instance.GetWeaponPrefab(Weapon.GetWeaponPrefabFileNameInGame(weaponName));
			}
		}
	}

	/// <summary>
	/// Equips a weapon or, with None, unequips. A real change destroys all old models, builds new
	/// ones by weapon type and reads the uses per attack. Uses are then refilled, from ammo for
	/// ranged and durability otherwise, and doubled by the DoubleAmmo perk unless a remembered
	/// amount was restored. Calling it with the current weapon builds nothing but still refills the
	/// uses.
	/// </summary>
	public void SetWeapon(Weapon.WeaponNames weapon)
	{
		LoadWeaponPrefabsIfNecessary();

		var weaponChanged		= CurrentWeapon != weapon;
		var weaponAmountRestored	= false;
		if (weaponChanged) {
			// Remove previous weapon
			for (int i = 0; i < CurrentWeaponMelee.Length; i++) {
				if (CurrentWeaponMelee [i] != null) {
					Destroy (CurrentWeaponMelee [i].gameObject);
					CurrentWeaponMelee [i] = null;
				}
			}
			for (int i = 0; i < CurrentWeaponRanged.Length; i++) {
				if (CurrentWeaponRanged [i] != null) {
					Destroy (CurrentWeaponRanged [i].gameObject);
					CurrentWeaponRanged [i] = null;
				}
			}
			if (CurrentWeaponSpecial != null) {
				Destroy (CurrentWeaponSpecial.gameObject);
				CurrentWeaponSpecial = null;
			}
			FirstPersonWeapons [0] = FirstPersonWeapons [1] = null;
		}
		// Store previous default weapon and its remaining attacks
		if (weaponChanged) {
			// Example: default pistols with 5 uses left are replaced by a shotgun, so pistols and
			// 5 are remembered; when the shotgun is unequipped with None, weapon becomes pistols
			// and the 5 uses return. Any other change clears the memory.
			if (CurrentWeapon != Weapon.WeaponNames.None && Weapon.IsDefaultWeapon(CurrentWeapon)) {
				PrevDefaultWeapon = CurrentWeapon;
				PrevDefaultWeaponAttacksLeft = WeaponAttacksLeft;
			}
			// Restore default weapon and its remaining attacks
			else {
				if (weapon == Weapon.WeaponNames.None && PrevDefaultWeapon != Weapon.WeaponNames.None) {
					weaponAmountRestored = true;
					weapon = PrevDefaultWeapon;
				}
				PrevDefaultWeapon = Weapon.WeaponNames.None;
			}
		}
		// Assign weapon and create its child weapon model(s)
		CurrentWeapon = weapon;
		if (CurrentWeapon != Weapon.WeaponNames.None) {
			if (weaponChanged) {
				// Find weapon type and whether it goes in both hands or not
				var weaponType = GameSettings.Instance.GetWeaponInfo(CurrentWeapon).WeaponType;
				switch (weaponType) {
					case WeaponInfo.WeaponTypes.Melee: {
						CreateWeaponMelee(CurrentWeapon);

						// Store melee weapon range
						MeleeForwardsRange.MaxDistance = WeaponStats.GetCurrentRange(CurrentWeapon);
					}
					break;
					case WeaponInfo.WeaponTypes.Ranged: {
						CreateWeaponRanged(CurrentWeapon);
					}
					break;
					case WeaponInfo.WeaponTypes.Special: {
						CreateWeaponSpecial(CurrentWeapon);
					}
					break;
					default: throw new UnityException("Unhandled Weapon Type " + weaponType);
				}
				WeaponAmountUsedPerAttack = GameSettings.Instance.GetWeaponInfo(CurrentWeapon).AmountUsedPerAttack;
			}

			// Get amount of uses - if weapon was restored, get remaining uses from prior use
			if (weaponAmountRestored) {
				WeaponTotalUse = WeaponAttacksLeft = PrevDefaultWeaponAttacksLeft;
			} else {
				// HasRangedWeapon is checked after the models exist, so ranged weapons read ammo
				// while melee and special weapons read durability.
				WeaponTotalUse = WeaponAttacksLeft = HasRangedWeapon() ? WeaponStats.GetCurrentAmmo(CurrentWeapon)
																	   : WeaponStats.GetCurrentDurability(CurrentWeapon);
			}
			// Boost bullets
			if (Perks.Get(Perks.Types.DoubleAmmo) && !weaponAmountRestored) {
				WeaponTotalUse = WeaponAttacksLeft = WeaponTotalUse * 2;
			}

			// Store critical odds
			CriticalKillOdds = WeaponStats.GetCurrentCritical(CurrentWeapon) * 0.01f;

			// Show HUD weapon amount indicator
			HUD.Instance.EnableWeaponAmountRemaining (CurrentWeapon.ToString (), WeaponAttacksLeft);
		}
		else {
			// Not reached when a remembered default weapon was restored, since weapon is no longer
			// None by then.
			TimeLastWeaponEnded = Time.fixedTime;
		}

		RefreshCharacterAnimParams ();

		AnimRelayCommon.LinkChildAnimRelays (gameObject);
	}

	/// <summary>
	/// Builds two copies from the same prefab, one on each rig's right-hand locator, and registers
	/// only the first-person copy for animator updates.
	/// </summary>
	private void CreateWeaponMelee(Weapon.WeaponNames weapon)
	{
		// Create HUD object
		var weaponObj0 = Instantiate(WeaponPrefabs[(int)weapon]);
		var weapon0 = weaponObj0.GetComponent<WeaponMelee>();
		if (weapon0 == null) {
			throw new UnityException("Could not find WeaponMelee script attached to " + weaponObj0);
		}

		// Create in-game object, and assign it to HUD's weapon model
		var weaponObj1 = Instantiate(WeaponPrefabs[(int)weapon]);
		var weapon1 = weaponObj1.GetComponent<WeaponMelee>();
		if (weapon1 == null)
		{
			throw new UnityException("Could not find WeaponMelee script attached to " + weaponObj1);
		}

		// Attach child weapon model
		Utils.ParentAndResetTransform(weapon0.transform, GetWeaponLocator(FirstPersonChild, false));
		Utils.ParentAndResetTransform(weapon1.transform, GetWeaponLocator(ThirdPersonChild, false));
		// Store it
		CurrentWeaponMelee[(int)WeaponSlotsMelee.FirstPerson] = weapon0;
		CurrentWeaponMelee[(int)WeaponSlotsMelee.ThirdPerson] = weapon1;
		FirstPersonWeapons[0] = CurrentWeaponMelee[(int)WeaponSlotsMelee.FirstPerson];
		FirstPersonWeapons[1] = null;
	}

	/// <summary>
	/// Builds a first-person and a third-person copy for each hand the weapon's Hand setting uses,
	/// so OneInEachHand yields four objects and FirstPersonWeapons holds null for any unused hand.
	/// </summary>
	private void CreateWeaponRanged(Weapon.WeaponNames weapon)
	{
		// Left hand weapon
		var hand = GameSettings.Instance.GetWeaponInfo(weapon).Hand;
		if (hand == WeaponInfo.Hands.Left || hand == WeaponInfo.Hands.OneInEachHand)
		{
			var weaponObj0 = Instantiate(WeaponPrefabs[(int)weapon]);
			var weapon0 = weaponObj0.GetComponent<WeaponRanged>();
			if (weapon0 == null)
			{
				throw new UnityException("Could not find WeaponRanged script attached to " + weaponObj0);
			}

			// Create in-game object, and assign it to HUD's weapon model
			var weaponObj2 = Instantiate(WeaponPrefabs[(int)weapon]);
			var weapon2 = weaponObj2.GetComponent<WeaponRanged>();
			if (weapon2 == null)
			{
				throw new UnityException("Could not find WeaponRanged script attached to " + weaponObj2);
			}

			// Attach child weapon model
			Utils.ParentAndResetTransform(weapon0.transform, GetWeaponLocator(FirstPersonChild, true));
			Utils.ParentAndResetTransform(weapon2.transform, GetWeaponLocator(ThirdPersonChild, true));
			// Store it
			CurrentWeaponRanged[(int)WeaponSlotsRanged.FirstPerson_Left] = weapon0;
			CurrentWeaponRanged[(int)WeaponSlotsRanged.ThirdPerson_Left] = weapon2;
		}
		// Right hand weapon
		if (hand == WeaponInfo.Hands.Right || hand == WeaponInfo.Hands.OneInEachHand)
		{
			// Create HUD object
			var weaponObj1 = Instantiate(WeaponPrefabs[(int)weapon]);
			var weapon1 = weaponObj1.GetComponent<WeaponRanged>();
			if (weapon1 == null)
			{
				throw new UnityException("Could not find WeaponRanged script attached to " + weaponObj1);
			}

			// Create in-game object, and assign it to HUD's weapon model
			var weaponObj3 = Instantiate(WeaponPrefabs[(int)weapon]);
			var weapon3 = weaponObj3.GetComponent<WeaponRanged>();
			if (weapon3 == null)
			{
				throw new UnityException("Could not find WeaponRanged script attached to " + weaponObj3);
			}

			// Attach child weapon model
			Utils.ParentAndResetTransform(weapon1.transform, GetWeaponLocator(FirstPersonChild, false));
			Utils.ParentAndResetTransform(weapon3.transform, GetWeaponLocator(ThirdPersonChild, false));
			// Store it
			CurrentWeaponRanged[(int)WeaponSlotsRanged.FirstPerson_Right] = weapon1;
			CurrentWeaponRanged[(int)WeaponSlotsRanged.ThirdPerson_Right] = weapon3;
		}
		FirstPersonWeapons[0] = CurrentWeaponRanged[(int)WeaponSlotsRanged.FirstPerson_Left];
		FirstPersonWeapons[1] = CurrentWeaponRanged[(int)WeaponSlotsRanged.FirstPerson_Right];
	}

	/// <summary>
	/// Only a first-person model is made, on the hand given by the weapon info; neither ranged nor
	/// melee arrays hold it.
	/// </summary>
	private void CreateWeaponSpecial(Weapon.WeaponNames weapon)
	{
		var weaponObj = Instantiate(WeaponPrefabs[(int)weapon]);
		CurrentWeaponSpecial = weaponObj.GetComponent<WeaponSpecial>();
		Utils.ParentAndResetTransform(CurrentWeaponSpecial.transform,
									  GetWeaponLocator(FirstPersonChild, GameSettings.Instance.GetWeaponInfo(weapon).Hand == WeaponInfo.Hands.Left));
		FirstPersonWeapons[0] = CurrentWeaponSpecial;
		FirstPersonWeapons[1] = null;
	}

	/// <summary>
	/// Requires a PlayerLocators component on the rig root.
	/// </summary>
	private Transform GetWeaponLocator(GameObject characterModel, bool isLeftHand)
	{
		var chilLocators = characterModel.GetComponent<PlayerLocators>();
		return isLeftHand ? chilLocators.LeftHand : chilLocators.RightHand;
	}

	/// <summary>
	/// Deactivates only the first child of each third-person hand locator, which is where
	/// CreateWeapon methods parent the models.
	/// </summary>
	private void HideThirdPersonWeapons()
	{
		var locator = GetWeaponLocator (ThirdPersonChild, false);
		if (locator.childCount != 0) {
			locator.GetChild (0).gameObject.SetActive (false);
		}
		locator = GetWeaponLocator (ThirdPersonChild, true);
		if (locator.childCount != 0) {
			locator.GetChild (0).gameObject.SetActive (false);
		}
	}

	private void SetupNonEnemyShootPFX()
	{
		var obj = Instantiate(ShootNonEnemyPFXPrefab);
		obj.transform.parent = ArtTrans;
		ShootNonEnemyPFX = obj.GetComponent<ParticleSystem>();
	}
	
	/// <summary>
	/// Uses the weapon copy on the rig the camera shows. The hit side comes from HorizontalState;
	/// the stat, camera shake and use deduction happen whichever side, if any, was applied.
	/// </summary>
	private void AttackMeleeSide()
	{
		WeaponSlotsMelee weaponSlot = PlayerCameraScript.IsInFirstPerson() ? WeaponSlotsMelee.FirstPerson : WeaponSlotsMelee.ThirdPerson;
		var weapon = CurrentWeaponMelee [(int)weaponSlot];
		if (weapon == null) {
			throw new UnityException ("Can't perform side attack - no melee weapon equipped. An earlier check should've prevented it even getting here.");
		}
		if (HorizontalState == HorizontalStates.ChangingLaneLeft)
		{
			// The second argument is true only when a targeted enemy has no shield health left.
			weapon.Attack (WeaponMelee.AttackTypes.Left, EnemyBeingHit != null && EnemyBeingHit.ShieldHealth == 0);
			HandleHittingEnemy (OnTrackEnemy.States.HitLeft);
			if (ActionState == ActionStates.MeleeLeftStart)
			{
				SetActionState (ActionStates.MeleeLeftEnd);
			}
		}
		if (HorizontalState == HorizontalStates.ChangingLaneRight)
		{
			weapon.Attack (WeaponMelee.AttackTypes.Right, EnemyBeingHit != null && EnemyBeingHit.ShieldHealth == 0);
			HandleHittingEnemy (OnTrackEnemy.States.HitRight);
			if (ActionState == ActionStates.MeleeRightStart)
			{
				SetActionState (ActionStates.MeleeRightEnd);
			}
		}
		GameStats.Add(GameStats.Ints.MeleesSide, 1);
		PlayerCameraScript.StartCameraShake(CameraShakeMelee);
		DecreaseWeaponAttacksLeft();
	}

	/// <summary>
	/// Clamped at zero: a weapon using 3 per attack with 2 left goes to 0, not -1; the HUD then
	/// receives the remaining count and its fraction of the starting total.
	/// </summary>
	private void DecreaseWeaponAttacksLeft()
	{
		// Decrease by amount used per attack
		WeaponAttacksLeft -= WeaponAmountUsedPerAttack;
		if (WeaponAttacksLeft < 0) {
			WeaponAttacksLeft = 0;
		}
		// Show amount remaining
		HUD.Instance.SetWeaponAmountRemaining (WeaponAttacksLeft, (float)WeaponAttacksLeft / (float)WeaponTotalUse);
	}
	
	/// <summary>
	/// Needs a melee weapon on the visible rig and throws otherwise; applies the upward hit to any
	/// targeted enemy and spends one attack's uses.
	/// </summary>
	public void AttackMeleeUp()
	{
		WeaponSlotsMelee weaponSlot = PlayerCameraScript.IsInFirstPerson() ? WeaponSlotsMelee.FirstPerson : WeaponSlotsMelee.ThirdPerson;
		var weapon = CurrentWeaponMelee [(int)weaponSlot];
		if (weapon == null) {
			throw new UnityException ("Can't perform upward attack - no melee weapon equipped. Should have had an earlier check and never reach this far.");
		}
		weapon.Attack (WeaponMelee.AttackTypes.Up, 
					   EnemyBeingHit != null && EnemyBeingHit.ShieldHealth == 0);
		HandleHittingEnemy (OnTrackEnemy.States.HitUp);
		GameStats.Add(GameStats.Ints.MeleesUp, 1);
		PlayerCameraScript.StartCameraShake(CameraShakeMelee);
		DecreaseWeaponAttacksLeft();
	}
	
	private void NonEnemyShot(RaycastHit hitInfo)
	{
		ShootNonEnemyPFX.transform.position = hitInfo.point;
		ShootNonEnemyPFX.Play();
	}
	
	/// <summary>
	/// Melee weapons take priority; otherwise each present ranged hand first gets the WeaponType
	/// float, then the trigger. Special weapons are in neither array, so they receive nothing here.
	/// </summary>
	private void SetWeaponAnimTrigger(string trigger)
	{
		if (CurrentWeaponMelee [(int)WeaponSlotsMelee.FirstPerson] != null) {
			CurrentWeaponMelee [(int)WeaponSlotsMelee.FirstPerson].SetAnimTrigger (trigger);
		} else {
			if (CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Left] != null) {
				CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Left].SetAnimFloat ("WeaponType", (int)CurrentWeapon);
				CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Left].SetAnimTrigger (trigger);
			}
			if (CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Right] != null) {
				CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Right].SetAnimFloat ("WeaponType", (int)CurrentWeapon);
				CurrentWeaponRanged [(int)WeaponSlotsRanged.FirstPerson_Right].SetAnimTrigger (trigger);
			}
		}
	}

	/// <summary>
	/// SetWeapon refills uses, so the saved count is written back afterwards and the HUD refreshed
	/// to match.
	/// </summary>
	private void RestorePreInteractionWeapon()
	{
		SetWeapon (PrevPreInteractWeapon);
		PrevPreInteractWeapon = Weapon.WeaponNames.None;
		WeaponAttacksLeft = PrevPreInteractWeaponAttacksLeft;
		HUD.Instance.SetWeaponAmountRemaining (WeaponAttacksLeft, (float)WeaponAttacksLeft / (float)WeaponTotalUse);
	}

	/// <summary>
	/// Slide kicks deal fixed damage; anything else needs a weapon and throws when unarmed.
	/// </summary>
	public int GetAttackDamage()
	{
		if (ActionState == ActionStates.Slide) {
			return EnemySlideKickDamageDealt;
		}
		if (CurrentWeapon == Weapon.WeaponNames.None) {
			throw new UnityException("Unhandled ActionState '" + ActionState + "' for getting attack damage");
		}
		return WeaponStats.GetCurrentDamage(CurrentWeapon);
	}

	/// <summary>
	/// Returns damage times EnemyKnockBackHurt, negative with the defaults: 30 damage gives -15.
	/// bigKnockBack is set when damage exceeds EnemyBiggerKnockBackDamage.
	/// </summary>
	public float GetEnemyKnockBackVelocity(out bool bigKnockBack)
	{
		var damageDealt = GetAttackDamage();
		bigKnockBack = damageDealt > EnemyBiggerKnockBackDamage;
		return damageDealt * EnemyKnockBackHurt;
	}

	private void OnDestroy()
	{
		if (PlayerCamera.Instance != null) {
			PlayerCamera.Instance.SetFollowTargetTransform (null);
		}
	}

	/// <summary>
	/// Animators are switched off before the ragdoll takes over so they stop posing the bones, and
	/// the ragdoll ground is placed under the player plus any death drop offset.
	/// </summary>
	public void SetRagdollEnabled(bool enable)
	{
		if (enable) {
			AnimatorThirdPerson.enabled = AnimatorFirstPerson.enabled = false;
			RagdollGround.SetActive (true);
			RagdollGround.transform.position = MyTrans.position + RagdollGroundOffset;
			Ragdoll.EnableRagdoll ();
		} else {
			Ragdoll.DisableRagdoll();
			RagdollGround.SetActive (false);
			AnimatorThirdPerson.enabled = AnimatorFirstPerson.enabled = true;
		}
	}

	/// <summary>
	/// Puts everything back for a fresh run: spline and level at the start, full health, no
	/// interaction, intro speed snapped, Running with the run animation, zeroed positions and
	/// offsets, emptied effect pools and normal time. Swiping is locked here and unlocked by
	/// LevelStartCameraFinished.
	/// </summary>
	public void ResetToBeginning()
	{
		SetRagdollEnabled (false);

		// Snap 'Follow Spline' to node progress, 0
		FollowSplineScript.SnapToNode (LevelContainer.GetStartNode (), 0);
		LevelContainer.Instance.ResetLevel();
		LevelContainer.Instance.UpdateRoomVisibility(FollowSplineScript.CurrentNode, true);
		TouchGestureScript.ResetGestures();
		if (CoverSwipeToExitScript != null)
		{
			Destroy (CoverSwipeToExitScript.gameObject);
			CoverSwipeToExitScript = null;
		}

		CurrentHealth = InitialHealth;
		ResetInteract();

		SetSpeedBehaviour(Speeds.Intro, SpeedChangeTypes.SnapCurrentAndPrevious);
		HUD.Instance.SetHealth(HUD.Instance.MainHealthBar, GetHealthPercent(), true);
		ScreenHealthVignette.Instance.SetHealthVignette(GetHealthPercent());

		GameStats.RunStarted();
		LevelManager.Instance.ResetKitDifficulty();
		SetSwipingDisabled();
		SetMainState(MainStates.Running);
		CharacterAnimator.Play("Run", 0, 0.0f);
		SetInvincibility(InvincibilityTypes.None, 0.0f);
		EnemyBeingHit = null;

		// Position player
		MyTrans.position = NextSplinePos = NextPosWithHeight = PrevSplinePos = PreviousPosition = Vector3.zero;
		VerticalOffsetPlatform = 0.0f;
		VerticalVelocity = 0.0f;
		RagdollGroundOffset = Vector3.zero;
		ReviveDirection = ReviveDirections.SameLane;
		MoveToFreeLaneOnRevive = false;

		DisableIK();

		// A perk can start the run armed; the third-person weapon models are hidden right after
		// creation.
		if (Perks.Get (Perks.Types.StartWithWeapon)) {
			var weapon = Weapon.GetWeaponToSpawn();
			// Weapon
			SetWeapon (weapon);
			HideThirdPersonWeapons ();
		}

		BasicCurrencyPFXPool.Empty();
		HealthPFXPool.Empty();
		RegularAttackPFXPool.Empty();
		CriticalAttackPFXPool.Empty();
		ShieldAttackPFXPool.Empty();
		ShootAttackPFXPool.Empty();
		GroundBloodPFXPool.Empty();

		ScreenCover.Instances [1].FadeIn (0.5f, Color.black);

		// Unpause re-enables the component, since MainState is now Running.
		Time.timeScale = 1.0f;
		Unpause ();
	}

	public void ResetInteract()
	{
		InteractType = InteractTypes.None;
		InteractOnTrack = null;
	}

	/// <summary>
	/// In tutorial mode swiping stays locked until a tutorial popup unlocks it.
	/// </summary>
	public void LevelStartCameraFinished()
	{
		if (!LevelManager.Instance.IsInTutorialMode()) {
			SetSwipingEnabled ();
		}
		HUD.Instance.SetPauseButtonVisible (true);
	}

	/// <summary>
	/// Disabling the component stops Update; the animator is frozen with speed 0 rather than
	/// disabled.
	/// </summary>
	public void Pause()
	{
		enabled = false;
		CharacterAnimator.speed = 0.0f;
	}
	
	/// <summary>
	/// Leaves the component disabled while MainState is Disabled, and clears gestures so touches
	/// made during the pause are not acted on.
	/// </summary>
	public void Unpause()
	{
		var enable = MainState != MainStates.Disabled;
		enabled = enable;
		CharacterAnimator.speed = 1.0f;
		TouchGestureScript.ResetGestures();
	}

	public void ShowTapGesture()
	{
		GestureIndicator = HUD.Instance.AddTapIndicator();
	}

	/// <summary>
	/// Creates the indicator on first use, so it works without a prior ShowTapGesture call.
	/// </summary>
	public void UpdateTapGesture(float progress)
	{
		if (GestureIndicator == null)
		{
			ShowTapGesture();
		}
		GestureIndicator.Anim.SetTrigger("Tap");
		GestureIndicator.SetFillAmount(progress);
	}

	public void HideTapGesture()
	{
		if (GestureIndicator != null)
		{
			HUD.Instance.HideTapIndicator ();
			GestureIndicator = null;
		}
	}

	/// <summary>
	/// The two combined gestures need the multi-direction indicator.
	/// </summary>
	public void ShowSwipeGesture(string gestureName)
	{
		if (gestureName == "SwipeLeftRight" || gestureName == "SwipeUpDown") {
			GestureIndicator = HUD.Instance.ShowGestureIndicatorMultiDir(gestureName);
		} else {
			GestureIndicator = HUD.Instance.ShowGestureIndicator(gestureName);
		}
	}

	public void ShowSwipeGestureQTE(string gestureName)
	{
		GestureIndicator = HUD.Instance.ShowGestureIndicatorQTE(gestureName);
	}

	public void ShowUpcomingSwipeGesture(string gestureName)
	{
		HUD.Instance.ShowUpcomingGestureIndicator(gestureName);
	}

	public void SwapGestureIndicators(string gestureName)
	{
		GestureIndicator = HUD.Instance.SwapQTEGestureIndicators(gestureName);
	}

	/// <summary>
	/// Slows time for an active QTE, starting its timer and matching the HUD swipe speed to its
	/// duration, or for a gesture prompt still waiting; a prompt whose gesture was already done
	/// early keeps normal speed.
	/// </summary>
	public void StartGesturePeriod()
	{
		if (InteractOnTrack != null) {
			if (InteractOnTrack.GetType() == typeof(OnTrackQTE)) {
				// Slow down
				TimeScaleController.Instance.SetTimeScaleSpeed(GameSettings.Instance.QTESlowDownAccel);
				TimeScaleController.Instance.SetTimeScale(GameSettings.Instance.QTETimeScale);

				var onTrackQTE = (OnTrackQTE)InteractOnTrack;
				if (onTrackQTE != null) {
					onTrackQTE.StartGestureTimer();
					onTrackQTE.StartAttackAnimIfNecessary();
					HUD.Instance.MatchQTESwipeGestureSpeedToDuration(onTrackQTE.GetSwipeDuration());
				}
			}
			else if (InteractOnTrack.GetType() == typeof(OnTrackGesturePrompt))
			{
				var onTrackGesturePrompt = (OnTrackGesturePrompt)InteractOnTrack;
				// If they didn't already finish the gesture early, start the period now.
				if (onTrackGesturePrompt.WaitingForGesture()) {
					TimeScaleController.Instance.SetTimeScaleSpeed(GameSettings.Instance.GesPrSlowDownAccel);
					TimeScaleController.Instance.SetTimeScale(GameSettings.Instance.GesPrTimeScale);

					onTrackGesturePrompt.StartGesturePeriod();
				}
			}
		}
	}

	public void RemoveGestureIndicator()
	{
		if (GestureIndicator != null)
		{
			HUD.Instance.HideGestureIndicator ();
			GestureIndicator = null;
		}
	}

	/// <summary>
	/// Plays the success or failure variant of the gesture indicator's animation at normal speed
	/// and hides the upcoming indicator on failure; in tutorial mode swiping is relocked unless the
	/// current popup opts out.
	/// </summary>
	public void FinishGesture(string gestureName, bool success)
	{
		if (GestureIndicator != null && GestureIndicator.IndicatorType == HUDGesturePopup.IndicatorTypes.Gesture) {
			GestureIndicator.Anim.SetTrigger (gestureName + (success ? "_Success" : "_Fail"));
			GestureIndicator.Anim.speed = 1.0f;
		}
		if (!success) {
			HUD.Instance.HideUpcomingGestureIndicator ();
		}

		// Tutorial - disabled swiping if successfully finished
		if (LevelManager.Instance.IsInTutorialMode ()) {
			if (TutorialOnTrack != null) {
				if (TutorialOnTrack.LockInputOnDismiss) {
					SetSwipingDisabled();
				}
			} else {
				SetSwipingDisabled();
			}
		}
	}

	/// <summary>
	/// Eases time to a stop and unlocks swiping so the shown gesture can be made;
	/// UpdateGestureInput then ignores other gestures until one matches.
	/// </summary>
	public void ShowTutorialPopup(OnTrackPopupTutorial onTrack)
	{
		TutorialOnTrack = onTrack;
		TimeScaleController.Instance.SetTimeScaleSpeed(PreTutorialTimeScaleSpeed);
		TimeScaleController.Instance.SetTimeScale(0f);
		if (TutorialOnTrack.GestureToShow != TouchGestures.GestureTypes.None) {
			ShowSwipeGesture(TutorialOnTrack.GestureToShow.ToString());
		}
		if (!string.IsNullOrEmpty(TutorialOnTrack.PopupText)) {
			ShowTutorialText(TutorialOnTrack.PopupText);
		}
		SetSwipingEnabled ();
	}

	public void ShowTutorialText(string text)
	{
		TutorialIndicator = HUD.Instance.AddTutorialIndicator();
		TutorialIndicator.MainTextLabel.text = text;
	}

	/// <summary>
	/// Relocks swiping when the popup asks for it or when no popup is recorded, and removes
	/// whichever indicators are showing.
	/// </summary>
	public void RemoveTutorialPopup()
	{
		if (TutorialOnTrack != null) {
			if (TutorialOnTrack.LockInputOnDismiss) {
				SetSwipingDisabled();
			}
			if (TutorialOnTrack.GestureToShow != TouchGestures.GestureTypes.None) {
				RemoveGestureIndicator();
			}
		} else {
			SetSwipingDisabled();
		}

		if (TutorialIndicator != null)
		{
			HUD.Instance.HideTutorialIndicator(TutorialIndicator.gameObject);
			TutorialIndicator = null;
		}
	}
	
	/// <summary>
	/// Only for a vulnerable, living player: the negative y offset later lowers the ragdoll ground
	/// by the drop distance and keeps the Dead branch moving along the spline while slowing.
	/// </summary>
	public void PrepareForDeathDrop(float distance)
	{
		if (!IsInvincible() && !IsDead()) {
			RagdollGroundOffset.y = -distance;
			PlayerCameraScript.SetTuning(DeathDropCameraTuning, false);
		}
	}

	/// <summary>
	/// Restores health and animation, then resumes by the interaction the player died in: cover
	/// returns to shooting, a QTE completes on its last move or re-enters without a shield, a
	/// bullet-time jump resumes running, a gesture prompt only schedules the pause button, and open
	/// track resumes running. Cover and QTE skip the get-ready countdown and first-person camera.
	/// </summary>
	public void Revive()
	{
		AudioController.Play(LevelManager.Instance.CurrentLevel.MusicName);
		PanelManager.Instance.Transition(PanelID.Revive, "Off");
		PanelManager.Instance.Transition(PanelID.HUD, "On");
		
		CurrentHealth = InitialHealth;
		HUD.Instance.SetHealth(HUD.Instance.MainHealthBar, GetHealthPercent(), true);
		SetRagdollEnabled(false);
		if (MoveToFreeLaneOnRevive) {
			FollowSplineScript.SwitchToFreeLane ();
			MoveToFreeLaneOnRevive = false;
		}

		bool reviveWithShield = true;
		bool startCountdown = true;
		if (InteractOnTrack != null)
		{
			if (InteractOnTrack.GetType() == typeof(OnTrackCover))
			{
				startCountdown = false;
				SetMainState(MainStates.CoverShooting);
			}
			else if (InteractOnTrack.GetType() == typeof (OnTrackQTE))
			{
				startCountdown = false;
				var onTrackQTE = ((OnTrackQTE)InteractOnTrack);
				if (onTrackQTE.IsOnLastMove())
				{
					onTrackQTE.QTESequenceComplete();
					SetMainState(MainStates.Running);
					SetSwipingEnabled();
					
				}
				else
				{
					SetMainState(MainStates.EnteringQTE);
					if (onTrackQTE.IsNextMoveARegularMove()) {
						CharacterAnimator.SetTrigger ("QTE_MeleeAnticipation");
					}
					reviveWithShield = false;
				}
			}
			else if (InteractOnTrack.GetType () == typeof (OnTrackBulletTimeJump)) {
				SetMainState (MainStates.Running);
			}
			else if (InteractOnTrack.GetType () == typeof (OnTrackGesturePrompt)) {
				HUD.Instance.SetPauseButtonVisibleAfterDelay (true, 1.5f);
			}
		}
		else
		{
			SetMainState(MainStates.Running);
		}
		enabled = true;
		// Speed snaps back to the target instead of accelerating up from the death slowdown.
		CurrentSpeed = TargetSpeed;
		if (reviveWithShield) {
			SetInvincibility (InvincibilityTypes.Shield, ShieldDuration);
		}
		if (ReviveDirection == ReviveDirections.LeftLane) {
			SetHorizontalState (HorizontalStates.ChangingLaneLeft);
		} else if (ReviveDirection == ReviveDirections.RightLane) {
			SetHorizontalState (HorizontalStates.ChangingLaneRight);
		}
		ReviveDirection = ReviveDirections.SameLane;

		if (startCountdown) {
			StartCoroutine (ShowFirstPersonModelFor1Frame());

			HUD.Instance.ShowGetReady ();
			PlayerCameraScript.GoToFirstPerson(false);
		}
	}

	IEnumerator ShowFirstPersonModelFor1Frame()
	{
		FirstPersonChild.SetActive (true);
		yield return new WaitForEndOfFrame ();
		FirstPersonChild.SetActive (false);
	}

	/// <summary>
	/// Pulls the effect from its pool and parents it to the level so it is left behind as the
	/// player moves, starting it with a velocity of forward × speed × BloodSplatterSpeedMult.
	/// Regular and critical hits also drop ground blood at the spline position, turned to the
	/// player's heading.
	/// </summary>
	public void SpawnAttackPFX(Transform locator, AttackPFXTypes attackType)
	{
		GameObject prefab;
		RecycleStack pool;
		bool spawnsGroundBlood = false;
		switch (attackType)
		{
		case AttackPFXTypes.Regular:
			prefab = RegularHitPFX;
			pool = RegularAttackPFXPool;
			spawnsGroundBlood = true;
			break;
		case AttackPFXTypes.Critical:
			prefab = CriticalHitPFX;
			pool = CriticalAttackPFXPool;
			spawnsGroundBlood = true;
			break;
		case AttackPFXTypes.Shield:
			prefab = ShieldHitPFX;
			pool = ShieldAttackPFXPool;
			break;
		case AttackPFXTypes.ShootOnTrack:
			prefab = ShootOnTrackHitPFX;
			pool = ShootAttackPFXPool;
			break;
		case AttackPFXTypes.ShootCover:
			prefab = RegularHitPFX;
			pool = RegularAttackPFXPool;
			break;
		default: throw new UnityException("Unhandled AttackPFXType " + attackType);
		}
		var pfx = pool.RetrieveOrCreate (prefab, true);
		pfx.transform.parent = LevelManager.Instance.transform;
		pfx.transform.rotation = locator.rotation;
		pfx.GetComponent<PFXWithEndCallback>().StartEffect (locator.position + prefab.transform.localPosition,
															MyTrans.forward * CurrentSpeed * BloodSplatterSpeedMult);
		
		// Spawn ground blood
		if (spawnsGroundBlood) {
			var groundBlood = GroundBloodPFXPool.RetrieveOrCreate(GroundBloodPFXPrefab, true).transform;
			Utils.ParentAndResetTransform(groundBlood, ArtTrans);
			groundBlood.position = NextSplinePos;
			groundBlood.localPosition = groundBlood.localPosition + GroundBloodLocalPos;
			// Heading in radians plus the prefab's own start rotation: facing 90° adds about
			// 1.571.
			groundBlood.GetComponent<GroundBloodController>().Play(MyTrans.eulerAngles.y * Mathf.Deg2Rad + GroundBloodStartRotation, 
																   GroundBloodPFXPool);
		}
	}
	
	public void RecycleAttackPFX(GameObject gameObj, AttackPFXTypes attackType)
	{
		switch (attackType)
		{
			case AttackPFXTypes.Regular: RegularAttackPFXPool.Recycle(gameObj); break;
			case AttackPFXTypes.Critical: CriticalAttackPFXPool.Recycle(gameObj); break;
			case AttackPFXTypes.Shield: ShieldAttackPFXPool.Recycle(gameObj); break;
			case AttackPFXTypes.ShootOnTrack: ShootAttackPFXPool.Recycle(gameObj); break;
			default: throw new UnityException("Unhandled AttackPFXType " + attackType);
		}
	}

	/// <summary>
	/// Fraction of starting health: 60 of 100 gives 0.6.
	/// </summary>
	public float GetHealthPercent()
	{
		return (float)CurrentHealth / (float)InitialHealth;
	}

	/// <summary>
	/// Sends the target speed, not the current one, plus the weapon type to the active animator and
	/// each first-person weapon; UpdateSpeed overwrites Speed on the animator while a change is in
	/// progress.
	/// </summary>
	private void RefreshCharacterAnimParams() {
		if (CharacterAnimator != null) {
			CharacterAnimator.SetFloat("Speed", TargetSpeed);
			CharacterAnimator.SetFloat("WeaponType", (int)CurrentWeapon);

			if (FirstPersonWeapons[0] != null) {
				FirstPersonWeapons[0].SetAnimFloat("Speed", TargetSpeed);
				FirstPersonWeapons[0].SetAnimFloat("WeaponType", (int)CurrentWeapon);
			}
			if (FirstPersonWeapons[1] != null) {
				FirstPersonWeapons[1].SetAnimFloat("Speed", TargetSpeed);
				FirstPersonWeapons[1].SetAnimFloat("WeaponType", (int)CurrentWeapon);
			}
		}
	}

	public void SetAcceleration(float acceleration)
	{
		AccelerationMult = acceleration;
	}

	/// <summary>
	/// Fixed acceleration presets for leaving cover; at 0.01 a smooth speed change takes 100 s, at
	/// 1 it takes 1 s.
	/// </summary>
	public void SetAccelerationCoverExit0()
	{
		AccelerationMult = 0.01f;
	}

	public void SetAccelerationCoverExit1()
	{
		AccelerationMult = 0.025f;
	}

	public void SetAccelerationCoverExit2()
	{
		AccelerationMult = 1f;
	}

	public void ResetAccelerationMult()
	{
		AccelerationMult = DefaultAccelerationMult;
	}

	public void CoverEntryFinished()
	{
		PlayerCameraScript.StartCameraShake(CameraShakeCoverEntry);
	}

	public void CoverDuckingFinished()
	{
		SetMainState(MainStates.CoverDuck);
	}

	public void CoverEmergingFinished()
	{
		SetMainState(MainStates.CoverShooting);
	}

	/// <summary>
	/// Paired hooks fire only when the named weapon is equipped, so a hook for any other weapon
	/// does nothing.
	/// </summary>
	public void AttackPistolL()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Pistols) {
			AttackRangedLeft();
		}
	}

	public void AttackPistolR()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Pistols) {
			AttackRangedRight();
		}
	}

	public void AttackFlintlockL()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Flintlocks) {
			AttackRangedLeft();
		}
	}

	public void AttackFlintlockR()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Flintlocks) {
			AttackRangedRight();
		}
	}

	/// <summary>
	/// Weapons without left and right hands have A and B hooks that both fire the same shot.
	/// </summary>
	public void AttackCrossbowA()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Crossbow) {
			AttackRanged();
		}
	}

	public void AttackCrossbowB()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Crossbow) {
			AttackRanged();
		}
	}

	public void AttackShotgunA()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Shotgun) {
			AttackRanged();
		}
	}

	public void AttackShotgunB()
	{
		if (CurrentWeapon == Weapon.WeaponNames.Shotgun) {
			AttackRanged();
		}
	}

	public void AttackAssaultRifleA()
	{
		if (CurrentWeapon == Weapon.WeaponNames.AssaultRifle) {
			AttackRanged();
		}
	}

	public void AttackAssaultRifleB()
	{
		if (CurrentWeapon == Weapon.WeaponNames.AssaultRifle) {
			AttackRanged();
		}
	}

	public void AttackGatlingGunA()
	{
		if (CurrentWeapon == Weapon.WeaponNames.GatlingGun) {
			AttackRanged();
		}
	}

	public void AttackGatlingGunB()
	{
		if (CurrentWeapon == Weapon.WeaponNames.GatlingGun) {
			AttackRanged();
		}
	}

	private void AttackRangedLeft()
	{
		var slot = PlayerCameraScript.IsInFirstPerson() ? WeaponSlotsRanged.FirstPerson_Left
														: WeaponSlotsRanged.ThirdPerson_Left;
		TryAttackRanged(slot);
	}

	private void AttackRangedRight()
	{
		var slot = PlayerCameraScript.IsInFirstPerson() ? WeaponSlotsRanged.FirstPerson_Right
														: WeaponSlotsRanged.ThirdPerson_Right;
		TryAttackRanged(slot);
	}

	/// <summary>
	/// Fires from the left slot of the visible rig and falls back to the right slot when the left
	/// is empty.
	/// </summary>
	private void AttackRanged()
	{
		if (PlayerCameraScript.IsInFirstPerson()) {
			if (!TryAttackRanged(WeaponSlotsRanged.FirstPerson_Left)) {
				TryAttackRanged(WeaponSlotsRanged.FirstPerson_Right);
			}
		} else {
			if (!TryAttackRanged(WeaponSlotsRanged.ThirdPerson_Left)) {
				TryAttackRanged(WeaponSlotsRanged.ThirdPerson_Right);
			}
		}
	}

	/// <summary>
	/// Each shot from a filled slot also raycasts straight ahead from the head, so the running shot
	/// hits whatever lies along the player's forward direction.
	/// </summary>
	private bool TryAttackRanged(WeaponSlotsRanged slot)
	{
		if (CurrentWeaponRanged [(int)slot] != null) {
			CurrentWeaponRanged [(int)slot].Attack ();
			CheckForRunningShotEnemy ();
			return true;
		}
		return false;
	}

	private void HandleHittingEnemy(OnTrackEnemy.States enemyState)
	{
		if (EnemyBeingHit != null)
		{
			EnemyBeingHit.GetHit (enemyState);
			EnemyBeingHit = null;
		}
	}
	
	/// <summary>
	/// Looks for an enemy component on the hit collider or its parents; anything else gets the
	/// surface impact effect. GetHit returning true counts toward the running-shot kill stat.
	/// </summary>
	private void CheckForRunningShotEnemy()
	{
		var layers = 8704;
		RaycastHit hitInfo;
		if (Physics.Raycast(HeadLocator.position, MyTrans.forward, out hitInfo, RunShootRange, layers))
		{
			OnTrackEnemy onTrackEnemy = hitInfo.collider.gameObject.GetComponentInParent<OnTrackEnemy>();
			if (onTrackEnemy == null)
			{
				onTrackEnemy = hitInfo.collider.gameObject.GetComponentInParent<OnTrackEnemyRunMeetPlayerAtPos>();
			}
			if (onTrackEnemy != null)
			{
				// Hit
				if (onTrackEnemy.GetHit(OnTrackEnemy.States.ShotOnTrack))
				{
					GameStats.Add(GameStats.Ints.KillsShotWhileRunning, 1);
					UpsightHandler.TrackEvent("Culebra.RangedKill");
				}
			}
			else
			{
				NonEnemyShot(hitInfo);
			}
		}
	}
	
	public void RunShootingFinished()
	{
		SetActionState(ActionStates.None);
	}

	/// <summary>
	/// Only a player still in QTE is snapped to the spline nearest endPosition and returned to
	/// running; the HUD reset and weapon restore happen in every case.
	/// </summary>
	public void EndQTE(Vector3 endPosition)
	{
		if (MainState == MainStates.QTE) {
			ResetInteract ();
			SetSwipingEnabled ();
			FollowSplineScript.SnapToClosestSplinePosition(endPosition);
			CharacterAnimator.Play ("Run", CharacterAnimLayer, 0.0f);
			SetMainState (MainStates.Running);
			RefreshCharacterAnimParams ();
		}
		HUD.Instance.ResetToDefaultView();
		RestorePreInteractionWeapon();
	}

	public void SetWeaponsDefaultMelee()
	{
		SetWeapon(GameSettings.Instance.DefaultMeleeWeapon);
	}

	public void SetWeaponsQTEMelee()
	{
		SetWeapon(Weapon.WeaponNames.Machete);
	}

	public void SetWeaponsDefaultRanged()
	{
		SetWeapon(GameSettings.Instance.DefaultRangedWeapon);
	}

	public void SetWeaponsNone()
	{
		SetWeapon(Weapon.WeaponNames.None);
	}

	/// <summary>
	/// A cast to OnTrackQTE throws for a different interaction type, so the null check covers only
	/// a missing interaction.
	/// </summary>
	public void AdvanceQTESequence()
	{
		var onTrackQTE = (OnTrackQTE)InteractOnTrack;
		if (onTrackQTE == null) {
			throw new UnityException("AdvanceQTESequence called but Player has no current OnTrackQTE");
		}
		onTrackQTE.AdvanceQTESequence ();
	}

	public void StartQTEGesture()
	{
		var onTrackQTE = (OnTrackQTE)InteractOnTrack;
		if (onTrackQTE == null) {
			throw new UnityException("AdvanceQTESequence called but Player has no current OnTrackQTE");
		}
		onTrackQTE.StartGesture ();
	}

	public void HitQTEEnemyNow()
	{
		var onTrackQTE = (OnTrackQTE)InteractOnTrack;
		if (onTrackQTE == null) {
			throw new UnityException("AdvanceQTESequence called but Player has no current OnTrackQTE");
		}
		onTrackQTE.StartRegularHitReaction ();
		PlayerCameraScript.StartCameraShake (CameraShakeQTEHit);
	}

	/// <summary>
	/// After a QTE flinch, the hurt grace is cleared and the sequence moves on.
	/// </summary>
	public void FlinchFinished()
	{
		if (MainState == MainStates.QTE) {
			SetInvincibility (InvincibilityTypes.None, 0.0f);
			AdvanceQTESequence();
		}
	}

	public void UnlockPlayerMovement()
	{
		SetSwipingEnabled ();
	}

	public void PlaySlideEffect()
	{
		SlidePFX.Play ();
	}

	public void SpecialMoveCameraShake0()
	{
		PlayerCameraScript.StartCameraShake (CameraShakesQTESpecialMoves[0]);
	}

	public void SpecialMoveCameraShake1()
	{
		PlayerCameraScript.StartCameraShake (CameraShakesQTESpecialMoves[1]);
	}

	private void SetupAttackSlash()
	{
		var slash = Instantiate (AttackSlashPrefab);
		slash.transform.parent = ArtTrans;
		SlashAnimator = slash.GetComponent<Animator> ();
	}

	/// <summary>
	/// Requires the current interaction to be a QTE; combo moves play the combo variant of the
	/// slash.
	/// </summary>
	public void FX_QTEAttackLeft()
	{
		SlashAnimator.Play (((OnTrackQTE)InteractOnTrack).isMoveCombo ? "QTE_ComboAttack_Left" : "QTE_Attack_Left", 0, 0.0f);
	}

	public void FX_QTEAttackRight()
	{
		SlashAnimator.Play (((OnTrackQTE)InteractOnTrack).isMoveCombo ? "QTE_ComboAttack_Right" : "QTE_Attack_Right", 0, 0.0f);
	}

	public void FX_QTEAttackRightB()
	{
		SlashAnimator.Play (((OnTrackQTE)InteractOnTrack).isMoveCombo ? "QTE_ComboAttack_RightB" : "QTE_Attack_RightB", 0, 0.0f);
	}

	public void FX_QTEAttackUp()
	{
		SlashAnimator.Play (((OnTrackQTE)InteractOnTrack).isMoveCombo ? "QTE_ComboAttack_Up" : "QTE_Attack_Up", 0, 0.0f);
	}

	public void FX_QTEAttackDown()
	{
		SlashAnimator.Play (((OnTrackQTE)InteractOnTrack).isMoveCombo ? "QTE_ComboAttack_Down" : "QTE_Attack_Down", 0, 0.0f);
	}

	public void FX_AttackLeft()
	{
		SlashAnimator.Play("AttackLeft", 0, 0.0f);
	}
	
	public void FX_AttackRight()
	{
		SlashAnimator.Play("AttackRight", 0, 0.0f);
	}
	
	public void FX_AttackUp()
	{
		SlashAnimator.Play("AttackUp", 0, 0.0f);
	}
	
	public void FX_AttackDown()
	{
		SlashAnimator.Play("AttackDown", 0, 0.0f);
	}

	public void EnableFirstPersonModel()
	{
		FirstPersonChild.SetActive (true);
	}

	public void DisableFirstPersonModel()
	{
		FirstPersonChild.SetActive (false);
	}

	/// <summary>
	/// Releases the animation lock and resumes running; the per-weapon hooks below call it only
	/// when their weapon is current.
	/// </summary>
	public void WeaponStartupComplete()
	{
		AnimInterruptionLock = false;
		SetMainState (MainStates.Running);
	}

	public void UnarmedStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.None) {
			WeaponStartupComplete ();
		}
	}

	public void DaggerStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Dagger) {
			WeaponStartupComplete();
		}
	}

	public void StakeStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Stake) {
			WeaponStartupComplete();
		}
	}

	public void MacheteStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Machete) {
			WeaponStartupComplete();
		}
	}

	public void KatanaStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Katana) {
			WeaponStartupComplete();
		}
	}

	public void PistolsStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Pistols) {
			WeaponStartupComplete();
		}
	}

	public void FlintlockStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Flintlocks) {
			WeaponStartupComplete();
		}
	}

	public void CrossbowStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Crossbow) {
			WeaponStartupComplete();
		}
	}

	public void ShotgunStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Shotgun) {
			WeaponStartupComplete();
		}
	}

	public void AssaultRifleStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.AssaultRifle) {
			WeaponStartupComplete();
		}
	}

	public void GatlingGunStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.GatlingGun) {
			WeaponStartupComplete();
		}
	}

	public void ChainsawStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Chainsaw) {
			WeaponStartupComplete();
		}
	}

	public void StakehammerStartupComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Stakehammer) {
			WeaponStartupComplete();
		}
	}

	/// <summary>
	/// Unequips after the finish animation, which may bring back a remembered default weapon, then
	/// resumes running.
	/// </summary>
	public void WeaponFinishComplete()
	{
		AnimInterruptionLock = false;
		SetWeapon(Weapon.WeaponNames.None);
		SetMainState(MainStates.Running);
	}

	public void DaggerFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Dagger) {
			WeaponFinishComplete();
		}
	}

	public void StakeFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Stake) {
			WeaponFinishComplete();
		}
	}

	public void MacheteFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Machete) {
			WeaponFinishComplete();
		}
	}

	public void KatanaFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Katana) {
			WeaponFinishComplete();
		}
	}

	public void PistolsFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Pistols) {
			WeaponFinishComplete();
		}
	}

	public void FlintlockFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Flintlocks) {
			WeaponFinishComplete();
		}
	}

	public void CrossbowFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Crossbow) {
			WeaponFinishComplete();
		}
	}

	public void ShotgunFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Shotgun) {
			WeaponFinishComplete();
		}
	}

	public void AssaultRifleFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.AssaultRifle) {
			WeaponFinishComplete();
		}
	}

	public void GatlingGunFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.GatlingGun) {
			WeaponFinishComplete();
		}
	}

	public void ChainsawFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Chainsaw) {
			WeaponFinishComplete();
		}
	}

	public void StakehammerFinishComplete() {
		if (CurrentWeapon == Weapon.WeaponNames.Stakehammer) {
			WeaponFinishComplete();
		}
	}

	/// <summary>
	/// Records the state and start time, clears PrevSplinePos, disables the component for Disabled,
	/// then runs the new state's entry effects. The &amp;= never re-enables the component, so
	/// leaving Disabled needs enabled set elsewhere, as Revive and Unpause do.
	/// </summary>
	private void SetMainState(MainStates state)
	{
		MainState = state;
		MainStateStartTime = Time.fixedTime;
		PrevSplinePos = Vector3.zero;
		enabled &= MainState != MainStates.Disabled;
		switch(MainState)
		{
			case MainStates.Running:
				SetSpeedBehaviour(CurrentSpeedBehaviour, SpeedChangeTypes.SmoothChange);
				break;

			case MainStates.FastForward:
				break;

			case MainStates.HitScenery:
				PlayHurtEffects(string.Empty, CameraShakeHitScenery);
				break;
				
			case MainStates.HitEnemy:
				PlayHurtEffects(string.Empty, CameraShakeHitEnemy);
				break;

			case MainStates.HitFailedGesturePrompt:
				PlayHurtEffects(string.Empty, CameraShakeHitScenery);
				break;
			
			// Forces the third-person camera so the body is visible, plays death effects, resets
			// time scale, swaps the music and hands the body to the ragdoll.
			case MainStates.Dead:
				if (PlayerCameraScript.IsInFirstPerson())
				{
					PlayerCameraScript.GoToThirdPerson(true);
				}
				PFXList.PlayAtPosition((int)PFXContainerList.ListEntriesDeath.Lightning01, MyTrans.position);
				PanelManager.Instance.DisableScreen(PanelID.HUD);
				PlayHurtEffects(null, CameraShakeDie);
				TimeScaleController.Instance.ResetTimeScaleImmediately();
				AudioController.Play("Mus_Death");
				AudioController.Stop("Mus_Main");
				AudioController.Stop(LevelManager.Instance.CurrentLevel.MusicName);
				SetRagdollEnabled(true);
				break;
			
			// Equips the default ranged weapon and stops any lane change. Cover picks its entry
			// animation by distance and side: 3 units from a right-side cover with the default
			// threshold 5 gives CVR_EnterShort_R.
			case MainStates.MovingIntoCoverPos:
				SetWeapon(GameSettings.Instance.DefaultRangedWeapon);
				SetHorizontalState(HorizontalStates.None);
				var snapLocationPos = InteractOnTrack.PlayerSnapToLocatorStart.position;
				InteractSnapDistance = (snapLocationPos - MyTrans.position).magnitude;
				
				// Sound and animation
				AudioController.Play(PlayerConfigScript.AudioVOGrunt);
				if (InteractOnTrack.GetType() == typeof(OnTrackCover))
				{
					SetSwipingDisabled();
					var entryAnim = "CVR_Enter";
					if (InteractSnapDistance < CoverEnterShortAnimDistance)
					{
						entryAnim += "Short";
					}
					var coverBeingEntered = (OnTrackCover)InteractOnTrack;
					entryAnim += coverBeingEntered.GetCurrentCoverType() == CoverTypes.CrouchRight ? "_R" : "_L";
					CharacterAnimator.SetTrigger(entryAnim);
				}
				break;

			// Starts blending aim IK out and crouches body and two-handed weapon; snapping to Idle
			// records the running tier as previous, so SetPrevSpeedBehaviour can resume it on
			// exit.
			case MainStates.CoverDucking:
				IKEnd();
				CharacterAnimator.SetTrigger(CoverType == CoverTypes.CrouchLeft ? "CVR_Crouch_L" : "CVR_Crouch_R");
				Weapon2HAnimator.SetTrigger(CoverType == CoverTypes.CrouchLeft ? "CVR_Crouch_L" : "CVR_Crouch_R");
				SetSpeedBehaviour(Speeds.Idle, SpeedChangeTypes.SnapCurrent);
				var onTrackCover = (OnTrackCover)InteractOnTrack;
				if (onTrackCover.AreMoreEnemiesAlive())
				{
					onTrackCover.ChangeToCurrentDuckingCamera();
				}
				break;

			// With no enemies left, the player leaves cover straight away.
			case MainStates.CoverDuck:
				var onTrackCoverDuck = (OnTrackCover)InteractOnTrack;
				if (!onTrackCoverDuck.AreMoreEnemiesAlive ()) {
					FinishCoverShooting (onTrackCoverDuck);
				}
				break;

			case MainStates.CoverChangingPositionsLeft:
				CoverChangePositions(true);
				AudioController.Play(PlayerConfigScript.AudioVOGrunt);
				AudioController.Play("P_Swipe");
				break;

			case MainStates.CoverChangingPositionsRight:
				CoverChangePositions(false);
				AudioController.Play(PlayerConfigScript.AudioVOGrunt);
				AudioController.Play("P_Swipe");
				break;

			// Emerging starts the short window in which enemy shots are ignored.
			case MainStates.CoverEmerging:
				CharacterAnimator.SetTrigger("CVR_Stand");
				Weapon2HAnimator.SetTrigger("CVR_Stand");
				((OnTrackCover)InteractOnTrack).ChangeToCurrentShootingCamera();
				CoverShootInvincibleEndTime = Time.fixedTime + CoverShootInvincibleDuration;
				break;

			case MainStates.CoverShooting:
				ShootFromCoverNow();
				break;

			case MainStates.CoverStanding:
				break;

			// Blends aim out and plays the flinch; UpdateMainState moves on to CoverStanding after
			// CoverFlinchDuration.
			case MainStates.CoverHurt:
				IKEnd();
				PlayHurtEffects(null, CameraShakeShotByEnemy);
				CharacterAnimator.Play("CVR_Flinch", CharacterAnimLayer, 0.0f);
				break;

			// IK is switched off outright rather than blended, the camera pulls back to third
			// person and the swipe-to-exit indicator appears.
			case MainStates.WaitingToExitCover:
				BipedIKScript.enabled = false;
				PlayerCameraScript.SetDefaultTransitionDuration();
				PlayerCameraScript.GoToThirdPerson(false);
				PlayerCameraScript.SetTuning(GameSettings.Instance.CoverExitCameraTuning, false);
				((OnTrackCover)InteractOnTrack).SetNextCoverHighlights(true);
				ShowCoverExitIndicator();
				break;

			case MainStates.EnteringQTE:
				SetSwipingDisabled();
				HUD.Instance.ShowQTEView();
				break;

			case MainStates.QTE:
				CharacterAnimator.SetFloat("Speed", 0.0f);
				break;

			// AnimInterruptionLock stays set until the matching StartupComplete hook clears it.
			case MainStates.WeaponStartup:
				CharacterAnimator.SetTrigger("WeaponStartup");
				AnimInterruptionLock = true;
				if (FirstPersonWeapons[0] != null)
				{
					FirstPersonWeapons[0].Startup();
				}
				if (FirstPersonWeapons[1] != null)
				{
					FirstPersonWeapons[1].Startup();
				}
				break;

			case MainStates.WeaponFinish:
				CharacterAnimator.SetTrigger("WeaponFinished");
				AnimInterruptionLock = true;
				if (FirstPersonWeapons[0] != null)
				{
					FirstPersonWeapons[0].Finish();
				}
				if (FirstPersonWeapons[1] != null)
				{
					FirstPersonWeapons[1].Finish();
				}
				break;
		}
	}

	/// <summary>
	/// Builds the move trigger from distance and direction, for example CVR_Move_2L_L for a
	/// two-lane move left, and moves the spline follower one or two lanes to match.
	/// </summary>
	private void CoverChangePositions(bool movingLeft)
	{
		var onTrackCover = (OnTrackCover)InteractOnTrack;

		bool doubleCoverChange = (NewCoverPosition - PrevCoverPosition).sqrMagnitude > CoverPositionDistanceThresholdSqr;
		var anim = new System.Text.StringBuilder("CVR_Move_");
		anim.Append(doubleCoverChange ? "2L_" : "1L_");
		anim.Append(movingLeft ? "L" : "R");
		CharacterAnimator.SetTrigger(anim.ToString());
		// Move sections once or twice
		for (int i = 0; i < (doubleCoverChange ? 2 : 1); i++) {
			FollowSplineScript.ChangeSplines (movingLeft ? FollowSpline.SplineChangeTypes.Left : FollowSpline.SplineChangeTypes.Right);
		}
		CoverLaneChangeProgress = 0.0f;

		onTrackCover.SetLaneChangeCameraSpeeds ();
	}

	/// <summary>
	/// Blood and camera shake are skipped during a death drop, when RagdollGroundOffset is
	/// non-zero; the health bar, vignette and impact and pain audio always play.
	/// </summary>
	private void PlayHurtEffects(string animName, PlayerCamera.ShakeInfo cameraShakeType)
	{
		ScreenDamage.BloodAmount = 0.5f;
		if (!string.IsNullOrEmpty(animName))
		{
			CharacterAnimator.SetTrigger(animName);
		}
		if (RagdollGroundOffset == Vector3.zero)
		{
			PFXList.PlayAtPosition((int)PFXContainerList.ListEntriesDeath.BloodSpray01, MyTrans.position);
			PlayerCamera.Instance.StartCameraShake (cameraShakeType);
		}
		
		HUD.Instance.SetHealth(HUD.Instance.MainHealthBar, GetHealthPercent(), false);
		ScreenHealthVignette.Instance.SetHealthVignette(GetHealthPercent());
		// Sound
		AudioController.Play(PlayerConfigScript.AudioImpact);
		AudioController.Play(PlayerConfigScript.AudioVOPain);
	}

	/// <summary>
	/// Fires both hands, then resolves the hit from the raycast stored by the last tap; the cover's
	/// ActivateEnemiesNow is called after every shot, hit or miss.
	/// </summary>
	private void ShootFromCoverNow()
	{
		PlayerCameraScript.StartCameraShake (CameraShakeCoverShoot);

		// Allow both guns to fire
		AttackRangedLeft();
		AttackRangedRight();

		// Figure out what the player has hit
		var hit = CoverTapShootHit.transform;
		if (hit != null) {
			// Let the enemy know they've been hit
			var enemy = hit.GetComponentInParent<OnTrackEnemy>();
			if (enemy != null) {
				var shotLocator = enemy.GetShotLocator();
				SpawnAttackPFX(shotLocator, AttackPFXTypes.ShootCover);
				enemy.Shot();
				GameStats.Add (GameStats.Ints.KillsInCover, 1);
			}
		}
		var onTrackCover = (OnTrackCover)InteractOnTrack;
		onTrackCover.ActivateEnemiesNow ();
	}

	/// <summary>
	/// Starts a lane change only if the spline follower accepts it; the swipe animation is skipped
	/// while airborne, during any action, in an input-locked area or under the animation lock, but
	/// the swipe sound still plays. None simply ends the change.
	/// </summary>
	private void SetHorizontalState(HorizontalStates state, string animTriggerOverride = null)
	{
		HorizontalState = state;
		PrevSplinePos = Vector3.zero;

		switch (HorizontalState)
		{
			case HorizontalStates.ChangingLaneLeft:
				if (FollowSplineScript.ChangeSplines(FollowSpline.SplineChangeTypes.Left))
				{
					if (!IsAirborne() && ActionState == ActionStates.None &&
						InteractType != InteractTypes.InputLocked && !AnimInterruptionLock) {
						CharacterAnimator.SetTrigger (!string.IsNullOrEmpty (animTriggerOverride) ? animTriggerOverride : "SwipeLeft");
					}
					AudioController.Play("P_Swipe");
				}
				break;

			case HorizontalStates.ChangingLaneRight:
				if (FollowSplineScript.ChangeSplines(FollowSpline.SplineChangeTypes.Right))
				{
					if (!IsAirborne() && ActionState == ActionStates.None &&
						InteractType != InteractTypes.InputLocked && !AnimInterruptionLock) {
						CharacterAnimator.SetTrigger (!string.IsNullOrEmpty (animTriggerOverride) ? animTriggerOverride : "SwipeRight");
					}
					AudioController.Play("P_Swipe");
				}
				break;
		}
	}

	/// <summary>
	/// Moves the head locator down to the feet for low states and back up otherwise, then applies
	/// the entry effects.
	/// </summary>
	private void SetVerticalState(VerticalStates state)
	{
		VerticalState = state;

		if (VerticalState == VerticalStates.Sliding ||
			VerticalState == VerticalStates.SnappingDown)
		{
			HeadLocator.localPosition = FeetLocator.localPosition;
		}
		else
		{
			HeadLocator.localPosition = UprightHeadPos;
		}
		
		switch (VerticalState)
		{
			case VerticalStates.None:
				PlayerCameraScript.SetPlayerMoveOffset(Vector3.zero);
				VerticalOffsetAir = VerticalOffsetPlatform;
				VerticalVelocity = 0.0f;
				break;

			case VerticalStates.Jumping:
				// The jump animation plays unless it would override an action, with a slide
				// allowed through when the animation lock is off.
				if(ActionState == ActionStates.None ||
				   ActionState == ActionStates.BulletTimeJump ||
				   (ActionState == ActionStates.Slide && !AnimInterruptionLock))
				{
					CharacterAnimator.ResetTrigger ("JumpEnd");
					CharacterAnimator.SetTrigger("Jump");
					SetWeaponAnimTrigger("Jump");
				}
				AudioController.Play("P_Jump");
				AudioController.Play(PlayerConfigScript.AudioVOGrunt);
				// The jump starts from the current platform height.
				VerticalOffsetAir = VerticalOffsetPlatform;
				VerticalVelocity = JumpingVelocity;
				PlayerCameraScript.SetPlayerMoveOffset(Vector3.zero);
				break;

			case VerticalStates.SnappingDown:
				VerticalVelocity = SnapDownVelocity;
				break;

			case VerticalStates.JumpEnd:
				if (!AnimInterruptionLock)
				{
					CharacterAnimator.SetTrigger("JumpEnd");
					SetWeaponAnimTrigger("JumpEnd");
				}
				AudioController.Play("P_Land");
				break;

			case VerticalStates.Sliding:
				SlideTimeLeft = SlideDuration;
				PlayerCameraScript.SetPlayerMoveOffset (PlayerCameraScript.IsInFirstPerson () ? 
				                                        GameSettings.Instance.CameraSlideOffsetFirstPerson : 
				                                        GameSettings.Instance.CameraSlideOffsetThirdPerson);
				break;
			case VerticalStates.Falling:
				PlayerCameraScript.SetPlayerMoveOffset(Vector3.zero);
				VerticalVelocity = 0.0f;
				break;
		}
	}

	/// <summary>
	/// Stores the state and start time, then fires entry effects. Returning to None drops an
	/// exhausted weapon, so uses reaching zero mid-attack do not remove the weapon until the attack
	/// ends.
	/// </summary>
	private void SetActionState(ActionStates state)
	{
		ActionState = state;
		ActionStateStartTime = Time.fixedTime;

		switch (ActionState)
		{
			case ActionStates.None:
				if (WeaponAttacksLeft <= 0) {
					SetWeapon(Weapon.WeaponNames.None);
				}
				break;
			
			case ActionStates.Slide:
				if (VerticalState == VerticalStates.SnappingDown) {
					CharacterAnimator.SetTrigger ("Slide");
				}
				else if (VerticalState == VerticalStates.Sliding) {
					PlaySlideEffect();
					CharacterAnimator.SetTrigger ("Slide");
				}
				SetWeaponAnimTrigger ("Slide");
				AudioController.Play("P_Slide");
				AudioController.Play(PlayerConfigScript.AudioVOGrunt);
				break;
				
			case ActionStates.MeleeLeftStart:
				CharacterAnimator.SetTrigger("MeleeLeft_Start");
				SetWeaponAnimTrigger("MeleeLeft_Start");
				break;
				
			// The side hit is applied as the End state begins.
			case ActionStates.MeleeLeftEnd:
				CharacterAnimator.SetTrigger("MeleeLeft");
				SetWeaponAnimTrigger("MeleeLeft");
				AttackMeleeSide();
				if (EnemyBeingHit != null) {
					EnemyBeingHit.SetCollidable(false);
				}
				break;
				
			case ActionStates.MeleeRightStart:
				CharacterAnimator.SetTrigger("MeleeRight_Start");
				SetWeaponAnimTrigger("MeleeRight_Start");
				break;
				
			case ActionStates.MeleeRightEnd:
				CharacterAnimator.SetTrigger("MeleeRight");
				SetWeaponAnimTrigger("MeleeRight");
				AttackMeleeSide();
				if (EnemyBeingHit != null) {
					EnemyBeingHit.SetCollidable(false);
				}
				break;
				
			case ActionStates.MeleeUp:
				CharacterAnimator.SetTrigger("MeleeUp");
				SetWeaponAnimTrigger("MeleeUp");
				AttackMeleeUp();
				break;
				
			case ActionStates.BulletTimeJump:
				SetSwipingUnlockTime(InputLockTimeBulletTimeJump);
				SetInvincibility(InvincibilityTypes.None, 0.0f);
				GameStats.Add(GameStats.Ints.BulletTimeJumps, 1);
				break;

			// Alternates Attack1 and Attack2, spends a use and sets the cooldown to one over the
			// fire rate: a rate of 4 gives 0.25 s.
			case ActionStates.RunShooting:
				CharacterAnimator.SetTrigger("Attack" + (RunShootAnimNo + 1));
				SetWeaponAnimTrigger("Attack" + (RunShootAnimNo + 1));
				RunShootAnimNo = 1 - RunShootAnimNo;
				DecreaseWeaponAttacksLeft();
				WeaponCoolDownEndTime = Time.fixedTime + (1.0f / WeaponStats.GetCurrentRate(CurrentWeapon));
				break;

			// No use is spent here; the tap handler deducts one only when an enemy is in range.
			case ActionStates.RunMeleeing:
				CharacterAnimator.SetTrigger("Attack" + (RunShootAnimNo + 1));
				SetWeaponAnimTrigger("Attack" + (RunShootAnimNo + 1));
				RunShootAnimNo = 1 - RunShootAnimNo;
				WeaponCoolDownEndTime = Time.fixedTime + GameSettings.Instance.TapToMeleeCooldownPeriod;
				break;

			case ActionStates.RunSpecialWeaponAttacking:
				CharacterAnimator.SetTrigger("Attack1");
				SetWeaponAnimTrigger("Attack1");
				CurrentWeaponSpecial.Attack (ArtTrans);
				WeaponCoolDownEndTime = Time.fixedTime + GameSettings.Instance.SpecialWeaponAttackCooldownPeriod;
				break;
		}
	}
	
	public void CameraBlendToFirstPersonStarted()
	{
		CharacterAnimator = AnimatorFirstPerson;
		CharacterAnimator.speed = 1.0f;
	}

	/// <summary>
	/// Hides the third-person rig, updates the first-person animator once, and plays the weapon
	/// startup: armed through the WeaponStartup state and its lock, unarmed by playing the clip
	/// directly.
	/// </summary>
	public void CameraBlendToFirstPersonFinished()
	{
		AnimatorThirdPerson.gameObject.SetActive(false);
		FirstPersonChild.SetActive(true);
		CharacterAnimator.Update(Time.deltaTime);
		if (CurrentWeapon != Weapon.WeaponNames.None) {
			SetMainState (MainStates.WeaponStartup);
		} else {
			CharacterAnimator.Play ("WeaponStartup", 0, 0.0f);
			if (FirstPersonWeapons [0] != null) {
				FirstPersonWeapons [0].Startup ();
			}
			if (FirstPersonWeapons [1] != null) {
				FirstPersonWeapons [1].Startup ();
			}
		}
		if (CharacterAnimator.isInitialized) {
			RefreshCharacterAnimParams ();
		}
	}

	public void CameraBlendToThirdPersonStarted()
	{
		CharacterAnimator = AnimatorThirdPerson;
		CharacterAnimator.speed = 1.0f;
		ThirdPersonChild.SetActive (true);
		FirstPersonChild.SetActive (false);
		RefreshCharacterAnimParams ();
	}

	public void CameraBlendToThirdPersonFinished()
	{
	}

	/// <summary>
	/// Completes a side melee still in its Start phase, or otherwise ends a slide.
	/// </summary>
	private void FinishMeleeIfNecessary()
	{
		if (ActionState == ActionStates.MeleeLeftStart) {
			SetActionState (ActionStates.MeleeLeftEnd);
		} else if (ActionState == ActionStates.MeleeRightStart) {
			SetActionState (ActionStates.MeleeRightEnd);
		} else if (IsSliding()) {
			SetVerticalState (VerticalStates.None);
		}
	}

	// Checks if the player is within attack range of an enemy - taking into account player's speed
	public bool IsWithinEnemysAttackRange(Vector3 enemyPos, out Vector3 delta)
	{
		// Check if the enemy is close enough to hit the player first.
		delta = MyTrans.position - enemyPos;
		// The squared range is multiplied by current speed, so the allowed distance grows with the
		// square root of speed: range 4 at speed 9 allows distances under 12.
		return delta.sqrMagnitude < EnemyAttackRangeSqr * CurrentSpeed;
	}

	/// <summary>
	/// Moves the IK target to the aim point and yaws it to the bearing from the player; blending in
	/// starts unless IK is already fully on.
	/// </summary>
	private void IKAimAtTargetPos()
	{
		IKTargetTrans.position = IKTargetPos.position;
		var delta = IKTargetTrans.position - MyTrans.position;
		var rotation = Vector3.up * (Mathf.Atan2(delta.x, delta.z) * Mathf.Rad2Deg);
		IKTargetTrans.eulerAngles = rotation;
		if (IKState != IKStates.On) {
			IKState = IKStates.BlendingIn;
		}
		BipedIKScript.enabled = true;
		RefreshIKWeights();
	}
	
	/// <summary>
	/// Starts blending out from full weight even if the blend in had not finished.
	/// </summary>
	private void IKEnd()
	{
		IKBlendProgress = 1.0f;
		IKState = IKStates.BlendingOut;
	}

	/// <summary>
	/// A smooth change to the tier already set does nothing; snaps always apply. Snapping from Easy
	/// to Idle with SnapCurrent keeps Easy as the previous tier, while SnapCurrentAndPrevious would
	/// make it Idle.
	/// </summary>
	public void SetSpeedBehaviour(Speeds behaviour, SpeedChangeTypes changeType = SpeedChangeTypes.SmoothChange)
	{
		// Only set prev after we ourselves have started running - don't want a situation where
		// we start running, go to cover, and exit to get the level start speed as our prev speed - a bit weird for gameplay.
		if (changeType != SpeedChangeTypes.SmoothChange || CurrentSpeedBehaviour != behaviour) {
			if (CurrentSpeedBehaviour != Speeds.Idle) {
				PrevSpeedBehaviour = CurrentSpeedBehaviour;
			}
			CurrentSpeedBehaviour = behaviour;
			TargetSpeed = GetSpeedForBehaviour (CurrentSpeedBehaviour);

			if (changeType == SpeedChangeTypes.SmoothChange) {
				SpeedDifference = TargetSpeed - CurrentSpeed;
			} else {
				CurrentSpeed = TargetSpeed;
				SpeedDifference = 0.0f;
				RefreshCharacterAnimParams ();

				if (changeType == SpeedChangeTypes.SnapCurrentAndPrevious) {
					PrevSpeedBehaviour = CurrentSpeedBehaviour;
				}
			}
		}
	}

	private float GetSpeedForBehaviour(Speeds behaviour)
	{
		switch (behaviour)
		{
		case Speeds.Idle: 		return 0.0f;
		case Speeds.Intro: 		return SpeedIntro;
		case Speeds.Easy: 		return SpeedEasy;
		case Speeds.Medium: 	return SpeedMedium;
		case Speeds.Hard: 		return SpeedHard;
		default: 				throw new UnityException("Unhandled Player Speed Behaviour " + behaviour);
		}
	}

	public void SetPrevSpeedBehaviour()
	{
		SetSpeedBehaviour(PrevSpeedBehaviour, SpeedChangeTypes.SmoothChange);
	}

	public void CoverEnemyJustShot()
	{
		if (MainState == MainStates.CoverShooting && Time.fixedTime > CoverShootInvincibleEndTime) {
			HurtPlayer (EnemyShootDamage, MainStates.CoverHurt, true);
		}
	}

	/// <summary>
	/// No effect in tutorial mode or under any invincibility. A shield perk absorbs the hit and
	/// grants shield time; otherwise health drops, lethal damage calls Die, and survivable damage
	/// optionally starts the hurt grace before entering hurtState. Any damage ends the combo and
	/// breaks the current goal group.
	/// </summary>
	private void HurtPlayer(int damage, MainStates hurtState, bool setInvincible)
	{
		if(LevelManager.Instance.IsInTutorialMode())
		{
			return;
		}

		if (InvincibilityType == InvincibilityTypes.None)
		{
			// Check perk
			if (Perks.Get(Perks.Types.Shield))
			{
				// Shield takes a hit sparing us the pain and allow us to carry on as usual
				Perks.Set(Perks.Types.Shield, false);
				SetInvincibility(InvincibilityTypes.Shield, ShieldDuration);
				GameStats.Add(GameStats.Ints.ShieldsUsed, 1);
				HUD.Instance.ShowShield(false);
			}
			// Hurt us
			else
			{
				CurrentHealth -= damage;
				GameStats.Add(GameStats.Ints.DamageTaken, damage);
				if (CurrentHealth <= 0)
				{
					if (hurtState == MainStates.HitFailedGesturePrompt)
					{
						PlayerCameraScript.GoToThirdPerson(true);
					}

					Die ();
				}
				else
				{
					if (setInvincible)
					{
						SetInvincibility(InvincibilityTypes.Hurt, HurtInvincibleDuration);
					}

					SetMainState(hurtState);
				}
				Combo.instance.EndCounting();
				// Break goals
				Goals.CurrentGoalGroup.PlayerWasHurt();
			}
		}
	}
	
	/// <summary>
	/// Ignored during fast forward; otherwise clamps health to 0 before entering Dead and reports
	/// the death.
	/// </summary>
	private void Die()
	{
		if (MainState == MainStates.FastForward) {
			return;
		}
		
		CurrentHealth = 0;
		SetMainState(MainStates.Dead);
		
		SubmitUpsightDeathInfo();
	}

	/// <summary>
	/// Sends one event per fact, reusing and clearing a single dictionary between them; deaths in
	/// interactions other than QTE and cover send no position type.
	/// </summary>
	private void SubmitUpsightDeathInfo()
	{
		Dictionary<string, object> data = new Dictionary<string, object> ();
		data.Add("Kit", FollowSplineScript.CurrentNode.kit.debugName);
		UpsightHandler.TrackEvent ("RunInfo.Death.Kit", data);
		data.Clear ();

		if (InteractOnTrack != null) {
			if (InteractOnTrack.GetType () == typeof(OnTrackQTE)) {
				data.Add ("PositionType", "QTE");
				UpsightHandler.TrackEvent ("RunInfo.Death.TrackType", data);
				data.Clear ();
			} else if (InteractOnTrack.GetType () == typeof(OnTrackCover)) {
				data.Add ("PositionType", "Cover");
				UpsightHandler.TrackEvent ("RunInfo.Death.TrackType", data);
				data.Clear ();
			}
		} else {
			data.Add ("PositionType", "OnTrack");
			UpsightHandler.TrackEvent ("RunInfo.Death.TrackType", data);
			data.Clear();
		}

		data.Add ("Distance", GameStats.GetThisRun(GameStats.Floats.DistanceRun));
		UpsightHandler.TrackEvent ("RunInfo.Death.Distance", data);
		data.Clear ();

		data.Add ("Coins", GameStats.GetThisRun(GameStats.Ints.CoinsCollected));
		UpsightHandler.TrackEvent ("RunInfo.Death.CoinsCollected", data);
		data.Clear ();

		data.Add ("Kills", GameStats.GetThisRun(GameStats.Ints.Kills));
		UpsightHandler.TrackEvent ("RunInformation.Death.Kills", data);
		data.Clear ();

		UpsightHandler.UpdateCoinAttribute ();
	}
	
	/// <summary>
	/// Hurts with QTE as the hurt state, so a survivor stays in the QTE, then plays the flinch
	/// trigger with the given suffix, updates the QTE health bar and restores normal time.
	/// </summary>
	public void HurtFromQTE(int damage, string animTriggerSuffix)
	{
		HurtPlayer (damage, MainStates.QTE, true);
		PlayHurtEffects("QTE_Flinch" + animTriggerSuffix, CameraShakeHitEnemy);
		HUD.Instance.SetHealth(HUD.Instance.QTEPlayerHealthBar, GetHealthPercent(), false);
		TimeScaleController.Instance.ResetTimeScaleImmediately();
	}

	private void SetInvincibilityEffect(InvincibilityTypes effect)
	{
		switch(effect)
		{
			case InvincibilityTypes.None:
				ScreenShieldOverlay.Instance.TriggerOverlayAnim("Off");
				break;
				
			case InvincibilityTypes.Hurt:
				ScreenShieldOverlay.Instance.TriggerOverlayAnim("Hit");
				break;
				
			case InvincibilityTypes.Shield:
				ScreenShieldOverlay.Instance.TriggerOverlayAnim("Enable");
				break;
			
			default: throw new UnityException("Unhandled InvincibleEffect " + effect);
		}
	}

	/// <summary>
	/// Only Shield and None change the overlay; Hurt sets the timer alone.
	/// </summary>
	private void SetInvincibility(InvincibilityTypes type, float duration)
	{
		InvincibilityType = type;
		if (InvincibilityType == InvincibilityTypes.None) {
			InvincibleTimeLeft = 0.0f;
			SetInvincibilityEffect(InvincibilityTypes.None);
		} else {
			if (InvincibilityType == InvincibilityTypes.Shield) {
				SetInvincibilityEffect(InvincibilityTypes.Shield);
			}
			InvincibleTimeLeft = duration;
		}
	}

	/// <summary>
	/// Health is capped at InitialHealth: 90 plus 20 becomes 100.
	/// </summary>
	public void AddPickupHealth(bool refreshHUDBar)
	{
		CurrentHealth += HealthPickupAmount;
		ScreenHealthVignette.Instance.SetHealthVignette(GetHealthPercent());
		if (CurrentHealth > InitialHealth)
		{
			CurrentHealth = InitialHealth;
		}
		if (refreshHUDBar)
		{
			HUD.Instance.SetHealth(HUD.Instance.MainHealthBar, Instance.GetHealthPercent(), false);
		}
	}
	
	public void RecyclePickupPFX(PFXPickup pfx)
	{
		switch (pfx.CollideReaction)
		{
			case CollideReactions.PickedUpBasicCurrency: BasicCurrencyPFXPool.Recycle(pfx.gameObject); break;
			case CollideReactions.PickedUpHealth: HealthPFXPool.Recycle(pfx.gameObject); break;
			default: throw new UnityException("Unhandled CollideReaction '" + pfx.CollideReaction + "' for recycling PFX");
		}
	}

	/// <summary>
	/// Picks a random trigger from the character's list for the gesture; each list must be
	/// non-empty, or indexing fails.
	/// </summary>
	public void StartQTEAnim(QTEGestures gesture)
	{
		string animName;
		switch (gesture) {
		case QTEGestures.SwipeUp:
			animName = PlayerConfigScript.QTEAnimsSwipeUp [Random.Range (0, PlayerConfigScript.QTEAnimsSwipeUp.Length)];
			break;
		case QTEGestures.SwipeLeft:
			animName = PlayerConfigScript.QTEAnimsSwipeLeft [Random.Range (0, PlayerConfigScript.QTEAnimsSwipeLeft.Length)];
			break;
		case QTEGestures.SwipeRight:
			animName = PlayerConfigScript.QTEAnimsSwipeRight [Random.Range (0, PlayerConfigScript.QTEAnimsSwipeRight.Length)];
			break;
		case QTEGestures.SwipeDown:
			animName = PlayerConfigScript.QTEAnimsSwipeDown [Random.Range (0, PlayerConfigScript.QTEAnimsSwipeDown.Length)];
			break;
		default: throw new UnityException ("Unhandled gesture '" + gesture + "' for Player QTE anim");
		}
		CharacterAnimator.SetTrigger (animName);
	}

	/// <summary>
	/// The lerp into cover starts one frame's movement ahead along the run direction, and the cover
	/// side is stored for the crouch triggers.
	/// </summary>
	public void StartEnteringCoverCrouch(CoverTypes coverType)
	{
		CoverStartPos = MyTrans.position + MyTrans.forward * CurrentSpeed * Time.deltaTime;
		CoverType = coverType;
	}

	/// <summary>
	/// If the main state does not want spline movement, only invincibility ticks. Otherwise
	/// collision is checked before the lane and vertical updates, and the transform is then set
	/// from NextSplinePos plus air height.
	/// </summary>
	private void Update()
	{
		UpdateSpeed();
		UpdateGestureInput();
		UpdateAutoLaneChange();
		UpdateIK();
		if(!UpdateMainState())
		{
			UpdateInvincibility();
			return;
		}

		UpdateCollision();
		UpdateHorizontalState();
		UpdateVerticalState();
		UpdateActionState();

		PreviousPosition = MyTrans.position;

		NextPosWithHeight = NextSplinePos;
		NextPosWithHeight.y += VerticalOffsetAir;
		MyTrans.position = NextPosWithHeight;
		DropshadowTrans.position = NextSplinePos;
		Instance.FollowSplineScript.UpdateFacing(HorizontalState != HorizontalStates.None && CurrentSpeedBehaviour != Speeds.Idle, VerticalOffsetPlatform + VerticalOffsetAir);
		UpdateFacingRotation();
		UpdateInvincibility();
	}

	/// <summary>
	/// Stops when the gap to the target changes sign or both gaps are small, their product at most
	/// 0.01: gaps 0.2 then 0.04 give 0.008 and speed snaps to the target. Speed then goes to
	/// whichever animator is active.
	/// </summary>
	private void UpdateSpeed()
	{
		if (SpeedDifference != 0.0f)
		{
			// Change speed
			var prevCachedBehaviourDiff = TargetSpeed - CurrentSpeed;
			CurrentSpeed += (SpeedDifference * AccelerationMult) * Time.deltaTime;
			var behaviourDiff = TargetSpeed - CurrentSpeed;
			// Check to see if it crossed over or not - if not, we need to help the slide
			if (behaviourDiff * prevCachedBehaviourDiff <= 0.01f)
			{
				CurrentSpeed = TargetSpeed;
				SpeedDifference = 0.0f;
			}
			Animator animator;
			if(CharacterAnimator.gameObject.activeInHierarchy) {
				animator = CharacterAnimator;
			} else {
				animator = (AnimatorFirstPerson.gameObject.activeInHierarchy) ? AnimatorFirstPerson : AnimatorThirdPerson;
			}
			animator.SetFloat("Speed", CurrentSpeed);
		}
	}

	private bool UpdateMainState()
	{
		switch (MainState)
		{
		case MainStates.Disabled:
			return false;

		case MainStates.Running:
			
			if (HasSpecialWeapon()) {
				UpdateSpecialWeapon ();
			}
			return UpdateWalking();
			
		// Held with four or more touches or the F key; releasing drops invincibility, resets time
		// scale and resumes running.
		case MainStates.FastForward:
			
			// Release of Fast forward?
			if(Input.touchCount < 4 && !Input.GetKey(KeyCode.F))
			{
				SetInvincibility(InvincibilityTypes.None, 0.0f);
				Time.timeScale = 1.0f;
				SetMainState (MainStates.Running);
				return false;
			}
			
			return UpdateFollowingSpline();
			
		case MainStates.HitScenery:
		case MainStates.HitEnemy:
		case MainStates.HitFailedGesturePrompt:
			
			var invincibleTimeLeft = InvincibleTimeLeft - Time.fixedTime;
			if (invincibleTimeLeft < HurtInvincibleDuration)
			{
				SetMainState(MainStates.Running);
			}
			return false;
			
		// The revive or end screen is requested once the delay passes, and ShowGoalFailed disables
		// the component so it is not requested again.
		case MainStates.Dead:
			if (Time.fixedTime > MainStateStartTime + DeathReviveScreenDelay) {
				ShowGoalFailed(false);
			}
			if (RagdollGroundOffset == Vector3.zero)
			{
				return false;
			}
			// Slow running
			CurrentSpeed *= DeathDropRunningSlowDown;
			if (CurrentSpeed < 0.01f)
			{
				CurrentSpeed = 0.0f;
				RagdollGroundOffset = Vector3.zero;
			}
			RagdollGround.transform.position = MyTrans.position + RagdollGroundOffset;
			return UpdateFollowingSpline();
			
		// Position follows the animator's PositionLerp curve from CoverStartPos to the locator
		// while the yaw turns toward the locator's. Inside the squared snap threshold the player
		// snaps: cover ducks on its side, any other interaction resumes running, and the
		// interaction is told it was reached.
		case MainStates.MovingIntoCoverPos:
			
			// Lerp into position
			var locatorPos = InteractOnTrack.PlayerSnapToLocatorStart.position;
			var deltaPos = locatorPos - MyTrans.position;
			var mag = deltaPos.sqrMagnitude;
			var lerpPos = CharacterAnimator.GetFloat("PositionLerp");
			// If the distance is under the threshold, just snap into place now
			if (mag < InteractOnTrack.InteractStartSnapThreshold)
			{
				MyTrans.position = locatorPos;
				if (InteractOnTrack.PlayerSnapNode != null) {
					SnapToNode (InteractOnTrack.PlayerSnapNode, InteractOnTrack.PlayerSnapNodeProgress);
				}
				// Cover - set crouch
				if (InteractOnTrack.GetType () == typeof(OnTrackCover)) {
					var onTrackCover = (OnTrackCover)InteractOnTrack;
					SavePrevCoverPosition(onTrackCover);
					CoverType = onTrackCover.GetCurrentCoverType ();
					SetCrouchAnimTrigger ();
					SetMainState (MainStates.CoverDuck);
					onTrackCover.SetHighlights (false);

					// A cover with tutorial text shows it after its delay, with tap shooting
					// paused meanwhile.
					if (!string.IsNullOrEmpty (onTrackCover.TutorialText)) {
						StartCoroutine (PopupTutorialTextAfterDelay(onTrackCover.TutorialText, onTrackCover.TutorialTextDelay));
					}
				}
					// Assume it's QTE - go to default state and wait for tap
				else {
					SetMainState(MainStates.Running);
				}
				InteractOnTrack.PlayerReachedInteractionPosition();
				lerpPos = 1.0f;
			}
				// Otherwise, lerp towards it and turn to face it
			else
			{
				var targetAngle = Utils.WrapAngleTowards(InteractOnTrack.PlayerSnapToLocatorStart.eulerAngles.y, MyTrans.eulerAngles.y);
				var delta = new Vector3(0.0f, targetAngle - MyTrans.eulerAngles.y, 0.0f);
				MyTrans.position = Vector3.Lerp(CoverStartPos, locatorPos, lerpPos);
				MyTrans.eulerAngles = MyTrans.eulerAngles + delta * InteractOnTrack.InteractEnterSpeedMult * Time.deltaTime;
				UpdateCollision();
			}
			return false;
			
		case MainStates.CoverDucking:
			// Checks current swipe - aiming or ducking decided there
			UpdateCoverGestures(false);
			return false;
			
		case MainStates.CoverDuck:
			// Checks current swipe - aiming or ducking decided there
			UpdateCoverGestures(true);
			return false;

		// Progress above 1 is clamped so the slerp ends exactly on the new spot, and the crouch
		// side is read again from the cover.
		case MainStates.CoverChangingPositionsLeft:
		case MainStates.CoverChangingPositionsRight:
			CoverLaneChangeProgress += Time.deltaTime / CoverPositionChangeDuration;
			if (CoverLaneChangeProgress > 1.0f) {
				CoverType = ((OnTrackCover)InteractOnTrack).GetCurrentCoverType();
				CoverLaneChangeProgress = 1.0f;
				SetCrouchAnimTrigger();
				SetMainState(MainStates.CoverDuck);
			}
			MyTrans.position = Vector3.Slerp(PrevCoverPosition, NewCoverPosition, CoverLaneChangeProgress);
			UpdateCollision();
			return false;
		
		case MainStates.CoverEmerging:
			return false;
			
		// Without a tap for CoverShootDurationBeforeDuck the player ducks; a tap restarts the
		// timer by entering CoverShooting again.
		case MainStates.CoverShooting:
		case MainStates.CoverStanding:
			// Side change?
			if (Time.fixedTime > MainStateStartTime + CoverShootDurationBeforeDuck)
			{
				SetMainState(MainStates.CoverDucking);
			}
			// Checks current swipe - aiming or ducking decided there
			else {
				UpdateCoverGestures(false);
			}
			return false;

		case MainStates.CoverHurt:
			// Flinch completed
			if (Time.fixedTime > MainStateStartTime + CoverFlinchDuration)
			{
				SetMainState(MainStates.CoverStanding);
			}
			return false;

		// Only a gesture the cover accepts as an exit ends the wait.
		case MainStates.WaitingToExitCover:
			// Find out what gesture is being done
			var gesture = TouchGestureScript.UpdateGestures();
			if (gesture != TouchGestures.GestureTypes.None && ((OnTrackCover)InteractOnTrack).DoesGestureMatchExitState(gesture)) {
				CoverSwipeToExitScript.Hide();
				ExitCoverNow(gesture);
			}
			return false;
			
		// Keeps running until the snap locator is more than 45° off the player's heading, meaning
		// it has been passed.
		case MainStates.EnteringQTE:
			// Wait to hit target
			if (PassedPosition (InteractOnTrack.PlayerSnapToLocatorStart.position)) {
				InteractOnTrack.PlayerReachedInteractionPosition();
				SetMainState (MainStates.QTE);
				return false;
			}
			return UpdateFollowingSpline ();
			
		case MainStates.QTE:
			// QTE trigger handled elsewhere
			return false;
			
		case MainStates.WeaponStartup:
		case MainStates.WeaponFinish:
			
			return UpdateWalking ();
			
		default: throw new UnityException("Unhandled MainState " + MainState);
		}
	}

	// MainState.Running - also some other states
	private bool UpdateWalking()
	{
		bool follow = UpdateFollowingSpline ();
		UpdateInteractions ();
		return follow;
	}

	/// <summary>
	/// Shows the end-of-run screen when skipping revive or when revive is unavailable, otherwise
	/// the revive panel, and disables the component.
	/// </summary>
	private void ShowGoalFailed(bool skipRevive)
	{
		if (skipRevive || !FromDuskUIManager.Instance.ReviveController.CanRevive()) {
			FromDuskUIManager.Instance.PopupEORScreen();
		} else {
			PanelManager.Instance.Transition(PanelID.Revive, "On");
		}
		enabled = false;
	}

	private IEnumerator ShowGoalFailedAfterDelay(bool skipRevive, float duration)
	{
		PanelManager.Instance.DisableScreen(PanelID.HUD);
		if (InteractOnTrack != null) {
			InteractOnTrack.enabled = false;
		}
		yield return new WaitForSeconds(duration);
		ShowGoalFailed(skipRevive);
	}

	/// <summary>
	/// Runs the EnteringQTE branch in a loop within one call, moving the transform on each pass;
	/// each pass advances by the same frame step, so the loop ends only once that movement carries
	/// the player past the locator.
	/// </summary>
	public void FastForwardToQTE()
	{
		SetMainState(MainStates.EnteringQTE);
		InteractType = InteractTypes.InputLocked;
		while (MainState != MainStates.QTE) {
			UpdateMainState();
			PreviousPosition = MyTrans.position;
			NextPosWithHeight = NextSplinePos;
			NextPosWithHeight.y += VerticalOffsetAir;
			MyTrans.position = NextPosWithHeight;
		}
	}
	
	/// <summary>
	/// Compares the bearing to the point with the heading: a point straight ahead differs by 0°,
	/// one beside the player by 90°, and anything over 45° counts as passed.
	/// </summary>
	private bool PassedPosition(Vector3 pos)
	{
		var delta = pos - MyTrans.position;
		var angle = Mathf.Atan2(delta.x, delta.z) * Mathf.Rad2Deg;
		var angleDiff = Mathf.DeltaAngle(angle, MyTrans.eulerAngles.y);
		return Mathf.Abs(angleDiff) > 45.0f;
	}

	/// <summary>
	/// Scans active on-track objects in enabled kits and stops at the first that can react, lies
	/// inside the action area and accepts the action; short-circuiting means ReactToPlayerAction
	/// runs only on objects that passed the earlier tests.
	/// </summary>
	public bool CheckActionAgainstOnTracks(TouchGestures.GestureTypes gesture, ActionArea actionArea, out OnTrack onTrackReacted, out ActionStates actionState)
	{
		foreach (var kit in LevelContainer.Instance.EnabledKits)
		{
			for (int i = 0; i < kit.onTrackVisibilities.Count; i++)
			{
				var onTrack = kit.onTrackVisibilities[i].onTrack;
				if (onTrack.gameObject.activeSelf &&
				    onTrack.CanReactToPlayerAction(gesture) &&
					onTrack.IsInPlayersActionArea(this, actionArea, FacingRotation) &&
					onTrack.ReactToPlayerAction(gesture, out actionState))
				{
					onTrackReacted = onTrack;
					return true;
				}
			}
		}
		onTrackReacted = null;
		actionState = ActionStates.None;
		return false;
	}
	
	/// <summary>
	/// Every active object scanned first checks for reacting to the player; the first whose
	/// CanPlayerInteract is not None is returned and must derive from OnTrackInteract.
	/// </summary>
	public bool CheckUpcomingInteractions(out InteractTypes interactType, out OnTrackInteract interactOnTrack)
	{
		foreach (var kit in LevelContainer.Instance.EnabledKits)
		{
			for (int i = 0; i < kit.onTrackVisibilities.Count; i++) {
				var onTrack = kit.onTrackVisibilities[i].onTrack;
				if (!onTrack.gameObject.activeSelf) {
					continue;
				}
				onTrack.CheckForReactingToPlayer(this);
				interactType = onTrack.CanPlayerInteract (MyTrans);
				if (interactType != InteractTypes.None) {
					interactOnTrack = (OnTrackInteract)onTrack;
					if (interactOnTrack == null) {
						throw new UnityException("Error - object that returns Player.Interact value '" + interactType + "' needs to derive from OnTrackInteract");
					}
					return true;
				}
			}
		}
		interactType = InteractTypes.None;
		interactOnTrack = null;
		return false;
	}

	/// <summary>
	/// With no interaction it looks for one and either locks input for the guided path or enters
	/// it. In an input-locked area it waits for a value above InputLocked; in any other it notifies
	/// the object once the player is out of range.
	/// </summary>
	private bool UpdateInteractions()
	{
		switch (InteractType)
		{
		case InteractTypes.None:
			if (CheckUpcomingInteractions (out InteractType, out InteractOnTrack)) {
				// Keep in a state where the player is forced down the interactive lane path.
				if (InteractType == InteractTypes.InputLocked) {
					SetSwipingDisabled();
					InteractOnTrack.PlayerEnteredInputLockedArea ();
				} else {
					EnteredInteractArea();
				}
				return true;
			}
			break;
			
		case InteractTypes.InputLocked:
			InteractOnTrack.CheckForReactingToPlayer (this);
			InteractType = InteractOnTrack.CanPlayerInteract (MyTrans);
			if (InteractType > InteractTypes.InputLocked) {
				EnteredInteractArea ();
				return true;
			}
			break;

		default:
			InteractType = InteractOnTrack.CanPlayerInteract (MyTrans);
			if (InteractType == InteractTypes.None) {
				InteractOnTrack.PlayerExitedInteractionArea (this);
				return true;
			}
			break;
			
		}
		return false;
	}

	/// <summary>
	/// Walks forward along the current lane's nodes: reaching the snap node means stay, finding it
	/// as a left or right neighbour starts a lane change that way, and finding no route logs an
	/// error.
	/// </summary>
	private void UpdateAutoLaneChange()
	{
		// Check if heading towards an input locked location
		if (InteractType != InteractTypes.InputLocked) {
			return;
		}
		
		var posNode = InteractOnTrack.PlayerSnapNode;
		for (var testNode = FollowSplineScript.CurrentNode; testNode != null; testNode = testNode.next) {
			if (testNode == posNode) {
				return;
			}
			if (testNode.side [(int)SplineNetworkNode.SideTypes.Left] == posNode) {
				SetHorizontalState (HorizontalStates.ChangingLaneLeft);
				return;
			}
			if (testNode.side [(int)SplineNetworkNode.SideTypes.Right] == posNode) {
				SetHorizontalState (HorizontalStates.ChangingLaneRight);
				return;
			}
		}
		Debug.LogError ("Could not find route to target SplineNode");
	}

	/// <summary>
	/// Blending in clamps at 1 and switches to On; blending out ends in DisableIK once below 0.
	/// </summary>
	private void UpdateIK()
	{
		if (IKBlendProgress < 0 || IKBlendProgress > 1) {
			return;
		}
		switch (IKState) {
		case IKStates.Off:
			break;
		case IKStates.BlendingIn:
			IKBlendProgress += IKBlendSpeed * Time.deltaTime;
			if (IKBlendProgress > 1.0f) {
				IKBlendProgress = 1.0f;
				IKState = IKStates.On;
			}
			RefreshIKWeights();
			break;
		case IKStates.On:
			RefreshIKWeights();
			break;
		case IKStates.BlendingOut:
			IKBlendProgress -= IKBlendSpeed * Time.deltaTime;
			if (IKBlendProgress < 0.0f) {
				DisableIK();
			}
			RefreshIKWeights();
			break;
		default: throw new UnityException("Unhanded IKState " + IKState);
		}
	}
	
	private void DisableIK()
	{
		IKBlendProgress = 0.0f;
		IKState = IKStates.Off;
		BipedIKScript.enabled = false;
	}
	
	private void RefreshIKWeights()
	{
		BipedIKScript.solvers.lookAt.IKPositionWeight = IKBlendProgress;
	}
	
	/// <summary>
	/// Saves the current weapon and uses before changing anything, so cover, which equips the
	/// default ranged weapon, and QTE, which equips the machete, can later restore them.
	/// </summary>
	private void EnteredInteractArea()
	{
		InteractOnTrack.PlayerEnteredInteractArea ();
		PrevPreInteractWeapon = CurrentWeapon;
		PrevPreInteractWeaponAttacksLeft = WeaponAttacksLeft;
		switch (InteractType) {
		case InteractTypes.Cover:
			SetMainState (MainStates.MovingIntoCoverPos);
			break;
		case InteractTypes.QTE:
			SetWeaponsQTEMelee ();
			SetMainState (MainStates.EnteringQTE);
			break;
		}
	}
	
	/// <summary>
	/// Gestures are ignored once no enemies remain. A tap shoots when allowed and not paused; other
	/// swipes move between cover spots only when allowLaneChange and only if the cover returns a
	/// new spot, which also retargets the camera.
	/// </summary>
	private void UpdateCoverGestures(bool allowLaneChange)
	{
		// Only update gestures if there are more enemies left alive - otherwise, just idle for extra time bonus
		var onTrackCover = (OnTrackCover)InteractOnTrack;
		if (!onTrackCover.AreMoreEnemiesAlive ()) {
			return;
		}

		// What gestures did they do?
		var gesture = TouchGestureScript.UpdateGestures();
		if (gesture == TouchGestures.GestureTypes.None) {
		} else if (gesture == TouchGestures.GestureTypes.Tap) {
			if (TapShootingEnabled && !PauseNotifier.IsPaused) {
				PlayerTappedToShoot (onTrackCover);
			}
		}
		else if (allowLaneChange) {
			SavePrevCoverPosition(onTrackCover);
			var newCoverPos = onTrackCover.MoveToNewCoverPosition(gesture);
			if (newCoverPos != null) {
				NewCoverPosition = newCoverPos.transform.position;
				PlayerCameraScript.SetSnapTargetTransform(newCoverPos.CameraTargetInCover, false);
				PlayerCameraScript.SetNewSnapFOV(newCoverPos.CameraFOVOverride);
				// Any gesture other than SwipeLeft that yields a spot counts as a move right.
				SetMainState(gesture == TouchGestures.GestureTypes.SwipeLeft ? MainStates.CoverChangingPositionsLeft
                                                                             : MainStates.CoverChangingPositionsRight);
				TouchGestureScript.ResetGestures();
			}
		}
	}

	/// <summary>
	/// Raycasts from the tap for the hit, places the aim point 6 units along the ray, converts it
	/// into the player's yaw frame for the IK target and starts aiming; a standing player shoots at
	/// once, a ducking one emerges first.
	/// </summary>
	private void PlayerTappedToShoot(OnTrackCover onTrack)
	{
		var ray = PlayerCamera.Instance.ChildCamera.ScreenPointToRay (Input.mousePosition);
		Physics.Raycast(ray, out CoverTapShootHit, float.MaxValue, 8704);
		CoverTapShootPos = ray.origin + (ray.direction * 6.0f);
		var yrot = Quaternion.Euler(0.0f, -MyTrans.eulerAngles.y, 0.0f);
		var targetPosRelative = yrot * (CoverTapShootPos - MyTrans.position);
		IKTargetPos.localPosition = targetPosRelative;
		IKAimAtTargetPos();

		if (MainState == MainStates.CoverShooting || MainState == MainStates.CoverStanding) {
			SetMainState(MainStates.CoverShooting);
		} else {
			SetMainState(MainStates.CoverEmerging);
		}

		if (!string.IsNullOrEmpty(onTrack.TutorialText)){
			RemoveTutorialPopup();
			TimeScaleController.Instance.ResetTimeScale(PostTutorialTimeScaleSpeed);
		}
	}
	
	/// <summary>
	/// Exits by swipe if the cover requires it, otherwise automatically to the left, then right,
	/// then forward, taking the first allowed.
	/// </summary>
	private void FinishCoverShooting(OnTrackCover onTrack)
	{
		IKEnd();
		if (onTrack.ExitWaitsForSwipe) {
			SetMainState(MainStates.WaitingToExitCover);
		} else if (onTrack.CanExitLeft()) {
			ExitCoverNow(TouchGestures.GestureTypes.SwipeLeft);
		} else if (onTrack.CanExitRight()) {
			ExitCoverNow(TouchGestures.GestureTypes.SwipeRight);
		} else {
			ExitCoverNow(TouchGestures.GestureTypes.SwipeUp);
		}
	}
	
	/// <summary>
	/// The indicator is created once and reparented to the player each time it is shown.
	/// </summary>
	private void ShowCoverExitIndicator()
	{
		if (CoverSwipeToExitScript == null) {
			var obj = Instantiate(GameSettings.Instance.CoverSwipeToExitPrefab);
			CoverSwipeToExitScript = obj.GetComponent<SwipeToExitCover>();
			if (CoverSwipeToExitScript == null)
			{
				throw new UnityException("Could not find SwipeToExitCover component attached to " + GameSettings.Instance.CoverSwipeToExitPrefab);
			}
		}
		Utils.ParentAndResetTransform(CoverSwipeToExitScript.transform, MyTrans);
		var onTrack = (OnTrackCover)InteractOnTrack;
		CoverSwipeToExitScript.Show(onTrack.CanExitLeft(), onTrack.CanExitRight(), onTrack.CanExitUp());
	}
	
	/// <summary>
	/// Locks swiping briefly, returns the camera, marks the cover passed, restores the pre-cover
	/// weapon, applies any acceleration override and resumes the pre-cover speed tier, then plays
	/// the exit matching the gesture.
	/// </summary>
	private void ExitCoverNow(TouchGestures.GestureTypes gesture)
	{
		IKEnd();
		TouchGestureScript.ResetGestures ();
		SetSwipingUnlockTime (InputLockTimeExitingCover);
		PlayerCameraScript.SetDefaultTransitionDuration();
		PlayerCameraScript.GoToThirdPerson (false);

		var onTrack = (OnTrackCover)InteractOnTrack;
		onTrack.SetOnTrackStatus(OnTrack.OnTrackStatuses.PlayerPassed);
		ResetInteract ();
		RestorePreInteractionWeapon();
		if (onTrack.ExitAccelerationMultOverride != 0.0f) {
			AccelerationMult = onTrack.ExitAccelerationMultOverride;
		}
		SetPrevSpeedBehaviour ();
		SetMainState (MainStates.Running);

		// Trigger anim
		RefreshCharacterAnimParams ();
		switch (gesture) {
		case TouchGestures.GestureTypes.SwipeLeft:
			SetHorizontalState (HorizontalStates.ChangingLaneLeft, "CVR_Exit_L");
			SetSpeedBehaviour (CurrentSpeedBehaviour, SpeedChangeTypes.SmoothChange);
			break;
		case TouchGestures.GestureTypes.SwipeRight:
			SetHorizontalState (HorizontalStates.ChangingLaneRight, "CVR_Exit_R");
			SetSpeedBehaviour (CurrentSpeedBehaviour, SpeedChangeTypes.SmoothChange);
			break;
		case TouchGestures.GestureTypes.SwipeUp:
			SetHorizontalState (HorizontalStates.None);
			SetVerticalState (VerticalStates.None);
			if (onTrack.DoExitAnimation()) {
				CharacterAnimator.SetTrigger ("CVR_Exit_F");
			} else {
				CharacterAnimator.SetTrigger ("CVR_Exit_None");
			}
			break;
		default: throw new UnityException("Unhandled exit gesture " + gesture);
		}
		onTrack.SetExitCamera ();
	}
	
	/// <summary>
	/// Each frame closes a tenth of the sideways gap, scaled by time scale and by frame time
	/// relative to 60 fps, so the approach slows as it nears: at 60 fps a 3-unit gap first closes
	/// by 0.3.
	/// </summary>
	private void UpdateHorizontalState()
	{
		switch (HorizontalState) {
		case HorizontalStates.None:
			break;
			
		case HorizontalStates.ChangingLaneLeft:
		case HorizontalStates.ChangingLaneRight:
			
			// Check if we've met the target spline
			if (PrevSplinePos == Vector3.zero) {
				PrevSplinePos = NextSplinePos; // So there are no leaps
			}
			// prevPos is the player's position carried forward by the spline's own movement this
			// frame, at spline height, so only the sideways gap is closed.
			var nextSplinePosDelta = NextSplinePos - PrevSplinePos;
			var prevPos = MyTrans.position + nextSplinePosDelta;
			prevPos.y = NextSplinePos.y; // For just to the side instead of at the height of the player
			var lerpDelta = NextSplinePos - prevPos;
			var lerpMag = lerpDelta.sqrMagnitude;
			if (lerpMag < ChangeLanesSnapThreshold) {

				FollowSplineScript.SnapFacingAngle(NextSplinePos);
				SetHorizontalState (HorizontalStates.None);
			} else {
				// Lerp towards the new lane!
				var scaledDelta = lerpDelta * ChangeLanesRatio * Time.timeScale;
				var newPos = prevPos + (IsFastForwarding() ? scaledDelta : scaledDelta * Time.deltaTime * 60.0f);
				PrevSplinePos = NextSplinePos;
				NextSplinePos = newPos;
			}
			break;
			
		default: throw new UnityException("Unhandled HorizontalState " + HorizontalState);
		}
	}
	
	/// <summary>
	/// Integrates gravity for any non-grounded state; crossing below the platform lands, turning a
	/// snap-down into a slide and anything else into None. While on a platform, a 1.5-unit downward
	/// ray from one unit above the feet tracks its top, and misses count down the grace frames
	/// before falling.
	/// </summary>
	private void UpdateVerticalState()
	{
		if (IsGrounded()) {
			VerticalOffsetAir = VerticalOffsetPlatform;
		}
		if (VerticalState == VerticalStates.Sliding) {
			SlideTimeLeft -= Time.deltaTime;
			if (SlideTimeLeft < 0.0f) {
				SlideTimeLeft = 0.0f;
				SetVerticalState (VerticalStates.None);
			}
		} else {
			if (!IsGrounded()) {
				VerticalVelocity += Gravity * Time.deltaTime;
				VerticalOffsetAir += VerticalVelocity * Time.deltaTime;
				if (VerticalOffsetAir < VerticalOffsetPlatform) {
					if (VerticalState == VerticalStates.SnappingDown) {
						VerticalOffsetAir = VerticalOffsetPlatform;
						VerticalVelocity = 0.0f;
						SetVerticalState (VerticalStates.Sliding);
						PlayerCameraScript.StartCameraShake(CameraShakeSnapDownEnd);
					} else {
						PlayerCameraScript.StartCameraShake(CameraShakeJumpEnd);
						SetVerticalState(VerticalStates.None);
					}
				}
				else {
					if (VerticalState == VerticalStates.Jumping || VerticalState == VerticalStates.Falling) {
						if (VerticalVelocity < 0.0f && VerticalOffsetAir < VerticalOffsetPlatform + JumpEndHeight) {
							SetVerticalState (VerticalStates.JumpEnd);
						}
					}
				}
				
				PlayerCameraScript.SetVerticalOffset (-VerticalOffsetAir * GameSettings.Instance.CameraJumpMultiplier);
			}
		}

		// Check if still on a platform! Kinda similar to the FollowSpline, but a little different
		if (PlatformBelowPlayer != null)
		{
			var layers = 512;
			RaycastHit hit;

			var castDistance = 1.5f;
			
			var rayHit = Physics.Raycast(FeetLocator.position + Vector3.up, Vector3.down, out hit, castDistance, layers);
			var hitIsPlatform = rayHit & PlatformBelowPlayer.IsThisYourCollider (hit.collider);
			if (hitIsPlatform)
			{
				VerticalOffsetPlatform = hit.point.y - NextSplinePos.y;
			} else {
				OnTrackRunAlongTop newPlatform;
				// Hitting another run-along-top object swaps to it and restarts the grace count.
				if (rayHit && FindOnTrackScript<OnTrackRunAlongTop>(hit.collider.gameObject, out newPlatform)) {
					SetPlatformBelowPlayer(newPlatform);
				} else {
					--PlatformBelowInitialFrames;
					if (PlatformBelowInitialFrames <= 0) {
						PlatformBelowPlayer = null;
						VerticalOffsetPlatform = 0.0f;
						// Falling only starts from a grounded state, so a jump already in progress
						// keeps its arc.
						if (VerticalState == VerticalStates.None || VerticalState == VerticalStates.Sliding) {
							SetVerticalState (VerticalStates.Falling);
						}
					}
				}
			}
		}
	}

	private void SetPlatformBelowPlayer(OnTrack onTrackScript)
	{
		PlatformBelowPlayer = onTrackScript;
		PlatformBelowInitialFrames = 4;
	}

	private void UpdateActionState()
	{
		switch (ActionState)
		{
		case ActionStates.None:
			break;
			
		case ActionStates.Slide:
			// Only ends when player hits floor
			if (VerticalState != VerticalStates.Sliding) {
				SetActionState (ActionStates.None);
			}
			break;
			
		case ActionStates.MeleeLeftStart:
			// Cancel early if we are meleeing an enemy (only) and we've passed the target
			if (EnemyBeingHit != null && !EnemyBeingHit.IsInPlayersActionArea (this, MeleeLeftRange, FacingRotation)) {
				SetActionState (ActionStates.MeleeLeftEnd);
			}
			break;
			
		case ActionStates.MeleeRightStart:
			// Cancel early if we are meleeing an enemy (only) and we've passed the target
			if (EnemyBeingHit != null && !EnemyBeingHit.IsInPlayersActionArea (this, MeleeRightRange, FacingRotation)) {
				SetActionState (ActionStates.MeleeRightEnd);
			}
			break;

		case ActionStates.MeleeLeftEnd:
		case ActionStates.MeleeRightEnd:
			if (Time.fixedTime - ActionStateStartTime > MeleeSideEndDuration) {
				SetActionState (ActionStates.None);
			}
			break;
			
		case ActionStates.MeleeUp:
			// Ends once no longer jumping
			if (VerticalState != VerticalStates.Jumping) {
				SetActionState (ActionStates.None);
			}
			break;
			
		// Landing ends the bullet-time jump: time scale and music are restored, the interaction
		// cleared and a roll played.
		case ActionStates.BulletTimeJump:
			// Ends on landing
			if (IsGrounded()) {
				TimeScaleController.Instance.ResetTimeScale ();
				ResetInteract ();
				AudioController.SetCategoryVolume ("MUSIC", 0.7f);
				PlayerCameraScript.StartCameraShake (CameraShakeJumpEnd);
				CharacterAnimator.SetTrigger ("Roll");
				SetActionState(ActionStates.None);
			}
			break;
			
		case ActionStates.CoverShooting:
			break;

		case ActionStates.RunShooting:
		case ActionStates.RunMeleeing:
		case ActionStates.RunSpecialWeaponAttacking:
			// Run attacks end when the cooldown passes or the player leaves the ground.
			if (!IsGrounded() || Time.fixedTime > WeaponCoolDownEndTime)
			{
				SetActionState(ActionStates.None);
			}
			break;
			
		default: throw new UnityException("Unhandled ActionState " + ActionState);
		}
	}
	
	/// <summary>
	/// Counts down in frame time; once it reaches zero SetInvincibility clears both timer and
	/// overlay.
	/// </summary>
	private void UpdateInvincibility()
	{
		if (InvincibleTimeLeft != 0.0f)
		{
			InvincibleTimeLeft -= Time.deltaTime;
			if (InvincibleTimeLeft <= 0.0f)
			{
				SetInvincibility(InvincibilityTypes.None, 0.0f);
			}
		}
	}
	
	/// <summary>
	/// Distance and time are only counted outside the camera's intro animation. Returns true only
	/// while the follower stays on or changes nodes.
	/// </summary>
	private bool UpdateFollowingSpline()
	{
		FollowSpline.FollowResults followRes = FollowSplineScript.UpdateFollowing(out NextSplinePos, CurrentSpeed);

		// Update run stats
		if (!PlayerCameraScript.IsInIntroAnimation) {
			float deltaTime = Time.deltaTime;
			GameStats.Add(GameStats.Floats.DistanceRun, CurrentSpeed * deltaTime);
			GameStats.Add(GameStats.Floats.DurationRun, deltaTime);
		}

		LevelContainer.Instance.UpdateRoomVisibility(FollowSplineScript.CurrentNode, false);
		return (followRes == FollowSpline.FollowResults.SameNode || followRes == FollowSpline.FollowResults.NodeChanged);
	}

	/// <summary>
	/// While locked, the unlock timer counts down and input is ignored; -1 never counts down. With
	/// a tutorial popup up, only a matching gesture gets through, dismissing the popup before being
	/// handled normally.
	/// </summary>
	private void UpdateGestureInput()
	{
		if (SwipingUnlockTime != 0.0f) {
			if (SwipingUnlockTime > 0.0f) {
				SwipingUnlockTime -= Time.deltaTime;
				if (SwipingUnlockTime < 0.0f) {
					SwipingUnlockTime = 0.0f;
				}
			}
			return;
		}
		
		var gesture = TouchGestureScript.UpdateGestures();
		
		// Activate tutorial popup?
		if (TutorialOnTrack != null) {
			bool gestureMatchesPopupGesture = false;
			if (gesture != TouchGestures.GestureTypes.None) {
				switch (TutorialOnTrack.GestureToShow) {
				case TouchGestures.GestureTypes.SwipeLeftRight:
					gestureMatchesPopupGesture = gesture == TouchGestures.GestureTypes.SwipeLeft ||
						gesture == TouchGestures.GestureTypes.SwipeRight;
					break;
				case TouchGestures.GestureTypes.SwipeUpDown:
					gestureMatchesPopupGesture = gesture == TouchGestures.GestureTypes.SwipeUp ||
						gesture == TouchGestures.GestureTypes.SwipeDown;
					break;
				default:
					gestureMatchesPopupGesture = gesture == TutorialOnTrack.GestureToShow;
					break;
				}
			}
			if (gestureMatchesPopupGesture) {
				CompleteTutorialPopup ();
			} else {
				// Only listen for correct gesture if the tutorial is active
				return;
			}
		}

		OnTrack onTrack;
		ActionStates actionState;
		switch (gesture)
		{
		case TouchGestures.GestureTypes.None:
			break;
			
		// Starts a left melee when an enemy is in the left wedge, then changes lane left unless a
		// right melee is still starting, so that melee keeps its lane change.
		case TouchGestures.GestureTypes.SwipeLeft:
			// First - check for an enemy we can attack
			if (!IsSliding() && HasMeleeWeapon() &&
				CheckActionAgainstOnTracks (gesture, MeleeLeftRange, out onTrack, out actionState)) {
				SetActionState (ActionStates.MeleeLeftStart);
				// Store the enemy so we can attack him when we get there
				var enemy = onTrack.GetComponentInParent<OnTrackEnemy> ();
				if (enemy != null) {
					EnemyBeingHit = enemy;
				}
			}
			if (ActionState != ActionStates.MeleeRightStart)
			{
				SetHorizontalState (HorizontalStates.ChangingLaneLeft);
			}
			break;
			
		case TouchGestures.GestureTypes.SwipeRight:
			// First - check for an enemy we can attack
			if (!IsSliding() && HasMeleeWeapon() &&
				CheckActionAgainstOnTracks (gesture, MeleeRightRange, out onTrack, out actionState)) {
				SetActionState (ActionStates.MeleeRightStart);
				// Store the enemy so we can attack him when we get there
				var enemy = onTrack.GetComponentInParent<OnTrackEnemy> ();
				if (enemy != null) {
					EnemyBeingHit = enemy;
				}
			}
			if (ActionState != ActionStates.MeleeLeftStart)
			{
				SetHorizontalState (HorizontalStates.ChangingLaneRight);
			}
			break;
			
		// On the ground it starts a slide unless already sliding; in the air it snaps down, which
		// becomes a slide on landing.
		case TouchGestures.GestureTypes.SwipeDown:
			bool changeActionState;
			if (IsGrounded()) {
				if (VerticalState != VerticalStates.Sliding) {
					SetVerticalState (VerticalStates.Sliding);
					changeActionState = true;
				}
				else {
					changeActionState = false;
				}
			}
			else {
				SetVerticalState (VerticalStates.SnappingDown);
				changeActionState = true;
			}
			if (changeActionState) {
				SetActionState (ActionStates.Slide);
			}
			break;
			
		// In a bullet-time jump area the interaction picks the action; elsewhere an upward melee
		// is tried. Either way a grounded player also jumps.
		case TouchGestures.GestureTypes.SwipeUp:

			switch (InteractType) {

			// If the player is jumping onto a platform in the current and they are also hitting them
			// the platform will prevent them from gaining the height needed to reach it
			case InteractTypes.BulletTimeJump:
				InteractOnTrack.ReactToPlayerAction(gesture, out actionState);
				SetActionState(actionState);
				break;
						
			default:
				// First - can the player do an upwards melee strike?
				if (HasMeleeWeapon() &&
				    CheckActionAgainstOnTracks (gesture, MeleeForwardsRange, out onTrack, out actionState)) {
					SetActionState (actionState);
				}
					
				break;
			}

			// Jump if on the ground
			if (IsGrounded())
			{
				SetVerticalState(VerticalStates.Jumping);
			}

			break;
			
		// Only in first person and not while sliding or already run-attacking; melee weapons
		// always swing but spend a use only on a target in range, and ranged weapons shoot.
		case TouchGestures.GestureTypes.Tap:
			
			// Only can shoot if in first person..
			if (PlayerCameraScript.IsInFirstPerson() &&
				ActionState != ActionStates.RunShooting && ActionState != ActionStates.RunMeleeing && !IsSliding())
			{
				// Check for an enemy we can melee..
				if (HasMeleeWeapon()) {
					// Uses the SwipeUp action against the forward area, so tap melee hits whatever
					// an upward swipe would.
					if (CheckActionAgainstOnTracks(TouchGestures.GestureTypes.SwipeUp, MeleeForwardsRange, out onTrack, out actionState)) {
						// Kill!
						UpsightHandler.TrackEvent("CeleubraKill.MeleeTap");
						DecreaseWeaponAttacksLeft();
					}
					SetActionState(ActionStates.RunMeleeing);
				} else if (HasRangedWeapon()) {
					SetActionState(ActionStates.RunShooting);
				}
			}
			
			break;
			
		default: throw new UnityException("Unhandled TouchGesture " + gesture);
		}
	}

	/// <summary>
	/// Every object in the special weapon's attack area that can react is hit, each costing a use
	/// and counting a chainsaw or stakehammer kill.
	/// </summary>
	private void UpdateSpecialWeapon()
	{
		foreach (var kit in LevelContainer.Instance.EnabledKits) {
			for (int i = 0; i < kit.onTrackVisibilities.Count; i++) {
				var onTrack = kit.onTrackVisibilities [i].onTrack;
				if (onTrack.gameObject.activeSelf &&
					onTrack.CanReactToSpecialWeapon (CurrentWeapon) &&
					onTrack.IsInPlayersActionArea (this, CurrentWeaponSpecial.ActionAreaAttack, FacingRotation)) {
						
					SetActionState (ActionStates.RunSpecialWeaponAttacking);
					onTrack.ReactToSpecialWeapon (CurrentWeapon);
					DecreaseWeaponAttacksLeft ();

					// Stats - kills by specials
					switch (CurrentWeapon) {
					case Weapon.WeaponNames.Chainsaw: GameStats.Add (GameStats.Ints.KillsWithChainsaw, 1); break;
					case Weapon.WeaponNames.Stakehammer: GameStats.Add (GameStats.Ints.KillsWithStakehammer, 1); break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Tap shooting is off during the delay, then time eases to a stop and the text appears.
	/// </summary>
	private IEnumerator PopupTutorialTextAfterDelay(string text, float delay)
	{
		SetTapShootingEnabled(false);
		yield return new WaitForSeconds(delay);
		TimeScaleController.Instance.SetTimeScaleSpeed(PreTutorialTimeScaleSpeed);
		TimeScaleController.Instance.SetTimeScale(0f);
		ShowTutorialText(text);
		SetTapShootingEnabled(true);
	}

	/// <summary>
	/// Dismisses the popup, clears gesture state and restores time at the post-tutorial speed.
	/// </summary>
	private void CompleteTutorialPopup()
	{
		RemoveTutorialPopup ();
		TouchGestureScript.ResetGestures ();
		TimeScaleController.Instance.ResetTimeScale(PostTutorialTimeScaleSpeed);
		TutorialOnTrack = null;
	}
	
	/// <summary>
	/// Handles every collider whose bounds contain the head or feet locator; bounds are
	/// axis-aligned, so rotated colliders cover a larger box.
	/// </summary>
	public void CheckCollision(Collider[] colliders)
	{
		for (int i = 0; i < colliders.Length; i++) {
			var bounds = colliders[i].bounds;
			if(bounds.Contains(HeadLocator.position) || bounds.Contains(FeetLocator.position))
			{
				HandleCollision(colliders[i].gameObject);
			}
		}
	}
	
	/// <summary>
	/// Casts along this frame's movement from the previous position toward the current one, feet
	/// first; the head ray runs only if the feet ray hit nothing, so at most one collision is
	/// handled per call.
	/// </summary>
	private void UpdateCollision()
	{
		var delta = PreviousPosition - MyTrans.position;
		var distance = delta.magnitude + CollisionRadius;
		RaycastHit hit;
		if (Physics.Raycast(FeetLocator.position + delta, -delta, out hit, distance, CollisionLayerMask))
		{
			HandleCollision (hit.collider.gameObject);
		}
		else
		{
			if (Physics.Raycast(HeadLocator.position + delta, -delta, out hit, distance, CollisionLayerMask))
			{
				HandleCollision (hit.collider.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Nothing collides during a bullet-time jump. Otherwise the first OnTrack on the object or its
	/// ancestors reports a reaction, which is applied, and the object is then made non-collidable
	/// unless it asks to stay collidable.
	/// </summary>
	private void HandleCollision(GameObject otherGameObj)
	{
		// Active bullet time jump?
		if (ActionState == ActionStates.BulletTimeJump)
		{
			return;
		}
		OnTrack onTrack;
		if (FindOnTrackScript<OnTrack>(otherGameObj, out onTrack)) {
			var reaction = onTrack.PlayerCollided(this);
			switch (reaction) {
			case CollideReactions.None:
				break;
				
			case CollideReactions.HurtByScenery:
				if (!IsInvincible ()) {
					HurtPlayer (SceneryDamage, MainStates.HitScenery, true);
				}
				break;
				
			case CollideReactions.HurtByEnemy:
				if (!IsInvincible ()) {
					HurtPlayer (GameSettings.Instance.GetEnemyDamage(), MainStates.HitEnemy, true);
				}
				break;
				
			case CollideReactions.MeleedEnemy:
				// Shake the camera
				PlayerCameraScript.StartCameraShake(CameraShakeMelee);

				FinishMeleeIfNecessary ();
				EnemyBeingHit = null;
				break;
				
			case CollideReactions.BounceUp:
				VerticalVelocity = JumpingVelocity;
				break;
			
			// Adopting a new platform stops vertical motion and, unless in None, plays the
			// landing.
			case CollideReactions.RunAlongTop:
				if (PlatformBelowPlayer != onTrack) {
					VerticalVelocity = 0.0f;
					SetPlatformBelowPlayer (onTrack);

					if (VerticalState != VerticalStates.None) {
						SetVerticalState (VerticalStates.JumpEnd);
					}
				}
				break;

			// An invincible player follows the trap's rule: pass through, move to a free lane, or
			// die anyway. A vulnerable player with the shield perk loses the shield instead of
			// dying, possibly moved aside; without it the player dies and will revive in a free
			// lane.
			case CollideReactions.InstantDeath:					
				if (!IsDead ()) {
					// Check environment types
					var onTrackIsTrap = (OnTrackInstantDeath)onTrack;
					// Invincible - check behaviour
					if (IsInvincible ()) {
						switch (onTrackIsTrap.InvincibleBehaviour) {
						// Ignore - not a trap
						case OnTrackInstantDeath.InvincibleBehaviours.Ignore:
							onTrackIsTrap.SetCollidable (false);
							break;
						// Change lane
						case OnTrackInstantDeath.InvincibleBehaviours.ChangeLane:
							FollowSplineScript.SwitchToFreeLane ();
							onTrackIsTrap.SetCollidable (false);
							break;
						// Kill
						case OnTrackInstantDeath.InvincibleBehaviours.Die:
							Die();
							MoveToFreeLaneOnRevive = true;
							break;
						default: throw new UnityException("Unhandled Invincible Behaviour '" + onTrackIsTrap.InvincibleBehaviour + "' on object '" + onTrackIsTrap.name + "'");
						}
					}
					// Not invincible - check for shield
					else if (Perks.Get(Perks.Types.Shield)) {
						// With the shield perk set, HurtPlayer consumes the shield and deals no
						// damage.
						HurtPlayer(100, MainStates.Running, true);
						if (onTrackIsTrap.InvincibleBehaviour == OnTrackInstantDeath.InvincibleBehaviours.ChangeLane) {
							FollowSplineScript.SwitchToFreeLane ();
						}
					}
					// Otherwise - death
					else {
						Die();
						MoveToFreeLaneOnRevive = true;
					}
				}
				break;
				
			case CollideReactions.BrokeObject:
				// Shake the camera
				PlayerCameraScript.StartCameraShake(CameraShakeMelee);
				break;
			
			// In the tutorial the player slows to a stop and the tutorial end screen opens;
			// otherwise the end-of-run screen opens and speed snaps to Idle.
			case CollideReactions.ShowEOR:
				if (LevelManager.Instance.IsInTutorialMode()) 
				{
					PlayerCameraScript.GoToThirdPerson(false);
					SetAcceleration(0.5f);
					SetSpeedBehaviour(Speeds.Idle, SpeedChangeTypes.SmoothChange);
					FromDuskUIManager.Instance.PopupEORTutorialScreen();
				} 
				else 
				{
					ShowGoalFailed(true);
					SetSpeedBehaviour(Speeds.Idle, SpeedChangeTypes.SnapCurrentAndPrevious);
				}
				break;
			
				// Spawns the pickup effect and records the time; health itself is not changed
				// here.
				case CollideReactions.PickedUpHealth:
					var healthPfxInGame = HealthPFXPool.RetrieveOrCreate(HealthPFXPrefab, true);
					healthPfxInGame.transform.parent = LevelManager.Instance.transform;
					var healthPfx = healthPfxInGame.GetComponent<PFXPickup>();
					if (healthPfx == null) {
						throw new UnityException("Could not find PickupFX component attached to GameObject '" + healthPfxInGame.name + "'");
					}
					healthPfx.StartEffect( 
						onTrack.transform.position + HealthPFXPrefab.transform.localPosition, 
						Vector3.zero);
					TimeLastHealthPickedUp = Time.fixedTime;
					break;
				
				case CollideReactions.PickedUpBasicCurrency:
					var bcPfxInGame = BasicCurrencyPFXPool.RetrieveOrCreate(BasicCurrencyPFXPrefab, true);
					bcPfxInGame.transform.parent = LevelManager.Instance.transform;
					var bcPfx = bcPfxInGame.GetComponent<PFXPickup>();
					if (bcPfx == null) {
						throw new UnityException("Could not find PickupFX component attached to GameObject '" + bcPfxInGame.name + "'");
					}
					bcPfx.StartEffect( 
						onTrack.transform.position + BasicCurrencyPFXPrefab.transform.localPosition, 
						Vector3.zero);
					HUD.Instance.OnPickupCashStart();
					break;
				
				case CollideReactions.PopupTutorial:
					break;

			// Invincible during fast forward removes the object and returns to first person;
			// otherwise the exit camera is scheduled. A vulnerable player schedules it only if the
			// hit will not kill, so 40 damage at 60 health schedules it and at 40 health does not.
			case CollideReactions.HurtByFailedGesturePrompt: { // Player hit a train, but failed a gesture prompt earlier!
					if (IsInvincible())
					{
						if (IsFastForwarding()) {
							onTrack.DisableFromKitDespawn();
							PlayerCameraScript.GoToFirstPerson(false);
						}
						else {
							InteractOnTrack.StartExitCameraAfterDelay(GameSettings.Instance.GesPrExitCameraDelay);
						}
					} else {
						if (Perks.Get(Perks.Types.Shield) || CurrentHealth > SceneryDamage)
						{
							InteractOnTrack.StartExitCameraAfterDelay(GameSettings.Instance.GesPrExitCameraDelay);
						}
						HurtPlayer(SceneryDamage, MainStates.HitFailedGesturePrompt, true);
					}
				}
				break;

			// A lane change in progress is reversed; with none, a vulnerable player is pushed into
			// a free lane.
			case CollideReactions.BumpedOffScenery:
				var invincible = IsInvincible();
				if (!invincible) {
					HurtPlayer(SceneryDamage, MainStates.HitScenery, true);
				}
				// Bump one way
				if (HorizontalState == HorizontalStates.ChangingLaneLeft) {
					SetHorizontalState (HorizontalStates.ChangingLaneRight);
				}
				// Or the other
				else if (HorizontalState == HorizontalStates.ChangingLaneRight) {
					SetHorizontalState (HorizontalStates.ChangingLaneLeft);
				}
				// Or carry on with bump if not changing lanes
				else if (!invincible) {
					FollowSplineScript.SwitchToFreeLane ();
				}
				break;

			// Ignored during fast forward; otherwise equips the weapon and plays its startup.
			case CollideReactions.PickedUpWeapon:
				if (MainState != MainStates.FastForward) {
					GameStats.Add (GameStats.Ints.WeaponsCollected, 1);
					SetWeapon (((OnTrackWeapon)onTrack).WeaponName);
					SetMainState (MainStates.WeaponStartup);
				}
				break;

			// With a weapon a use is spent; unarmed and vulnerable, the player is hurt instead.
			case CollideReactions.SlideKickedEnemy:
				// Shake the camera
				PlayerCameraScript.StartCameraShake(CameraShakeMelee);

				// Follow through with a real melee
				if (HasWeapon()) {
					DecreaseWeaponAttacksLeft();
				} else if (!IsInvincible ()) {
					HurtPlayer (GameSettings.Instance.GetEnemyDamage(), MainStates.HitEnemy, true);
				}
				FinishMeleeIfNecessary ();
				EnemyBeingHit = null;
				break;
				
			default: throw new UnityException("Unhandled player collision reaction " + reaction);
			}

			// Go off the track
			if (!onTrack.StayCollidableWhenHit)
			{
				onTrack.SetCollidable(false);
			}
		}
	}
		
	private IEnumerator ReloadSceneAfter1Second()
	{
		yield return new WaitForSeconds(1.0f);
		ReloadCurrentScene.ReloadNow();
	}
	
	/// <summary>
	/// Checks the object, then each ancestor up to the root, returning the first T found.
	/// </summary>
	private bool FindOnTrackScript<T>(GameObject gameObj, out T onTrackScript)
	{
		onTrackScript = gameObj.GetComponent<T>();
		if (onTrackScript != null) {
			return true;
		}
		for (var searchObj = gameObj.transform.parent; searchObj != null; searchObj = searchObj.parent) {
			onTrackScript = searchObj.GetComponent<T>();
			if (onTrackScript != null) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Wraps a renderer and snapshots its materials, shaders and colours at construction so they
	/// can be swapped and restored. Reading Renderer.materials yields this renderer's own material
	/// instances, so edits do not reach other renderers.
	/// </summary>
	private class ChildRenderer
	{
		private Renderer MyRenderer;
		private Material[] Materials;
		private List<Material> OriginalMaterials = new List<Material>();
		private List<Shader> OriginalShaders = new List<Shader>();
		private List<Color> OriginalColors = new List<Color>();

		public ChildRenderer(Renderer renderer)
		{
			MyRenderer = renderer;
			Materials = MyRenderer.materials;
			for (int i = 0; i < Materials.Length; i++)
			{
				OriginalMaterials.Add(Materials[i]);
				OriginalShaders.Add(Materials[i].shader);
				// Materials without a _Color property record white, and RestoreOriginalShaders
				// skips their colour.
				OriginalColors.Add(Materials[i].HasProperty("_Color") ? Materials[i].color : Color.white);
			}
		}

		/// <summary>
		/// Writes the array back, since changing entries of the array returned by materials does
		/// not change the renderer.
		/// </summary>
		public void SetMaterial(Material material)
		{
			var materials = MyRenderer.materials;
			for (int j = 0; j < materials.Length; j++) {
				materials[j] = material;
			}
			MyRenderer.materials = materials;
		}
		
		/// <summary>
		/// Edits the cached material instances in place, without reassigning the array.
		/// </summary>
		public void SetShaderAndColor(Shader shader, Color color)
		{
			for (int j = 0; j < Materials.Length; j++)
			{
				Materials[j].shader = shader;
				Materials[j].color = color;
			}
		}

		public void ScrollMaterialUVs(Vector2 scrollOffset)
		{
			for (int j = 0; j < MyRenderer.materials.Length; j++)
			{
				MyRenderer.materials[j].SetVector("OverlayOffset", scrollOffset);
			}
		}
		
		/// <summary>
		/// Re-caches Materials afterwards so later shader edits apply to the restored set.
		/// </summary>
		public void RestoreOriginalMaterials()
		{
			var materials = MyRenderer.materials;
			for (int j = 0; j < materials.Length; j++)
			{
				materials[j] = OriginalMaterials[j];
				materials[j].mainTextureOffset = Vector2.zero;
			}
			MyRenderer.materials = materials;
			Materials = MyRenderer.materials;
		}

		public void RestoreOriginalShaders()
		{
			for (int j = 0; j < Materials.Length; j++)
			{
				Materials[j].shader = OriginalShaders[j];
				if (Materials[j].HasProperty("_Color")) {
					Materials[j].color = OriginalColors[j];
				}
			}
		}
	}

}
