/*
 * Holds designer-tuned values for gameplay, interactions and enemy scaling, and publishes itself
 * through the static Instance in Awake so other code can read them. Awake also starts several
 * static managers and loads saved meta and goal data, but only when OTAManager.Instance already
 * exists at that point. OnEnable initializes one more manager each time the component is enabled.
 * Weapon data is looked up by enum through GetWeaponInfo. Enemy health and damage are picked by
 * the current kit difficulty, and the tier past Medium is scaled by distance run through
 * GetHardEnemyValue.
 */
using UnityEngine;


public class GameSettings : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and never cleared. Reads made before this component's Awake runs see null, and
	/// a second instance in a scene replaces the first.
	/// </summary>
	public static GameSettings Instance;
	
	#region Gameplay

	[Header("Camera")]
	public float CameraJumpMultiplier = 0.4f;
	
	public AnimationCurve CameraSlideAnimCurve;
	public Vector3 CameraSlideOffsetFirstPerson = new Vector3(0, -0.95f, 0);
	public Vector3 CameraSlideOffsetThirdPerson = new Vector3(0, -1.9f, 0.8f);
	public PlayerCamera.TuningInfo StairUpCameraTuning;
	public PlayerCamera.TuningInfo StairDownCameraTuning;
	public PlayerCamera.TuningInfo CoverExitCameraTuning;
	
	[Header("Goals")]
	public float GoalRepeatMultiplier = 1.5f;

	/// <summary>
	/// These two fields come before the next Header, so the Inspector shows them under the Goals
	/// heading.
	/// </summary>
	public float EnemyAttackRange = 1.5f;
	public OnTrack.Ranges EnemyRangesReact = new OnTrack.Ranges(24, 36, 60);
	[Header("Enemies - Ranges & Durations")]
	public GameObject EnemyMeleeColliderPrefab;
	public PlayerCamera.ShakeInfo EnemyAnimCameraShake;
	public float EnemyChainsawStickDuration = 0.5f;
	public float EnemyStakehammerStickDuration = 0.5f;
	
	[Header("Enemies - Health")]
	[SerializeField] private int EnemyIntroHealth = 20;
	[SerializeField] private int EnemyEasyHealth = 50;
	[SerializeField] private int EnemyMediumHealth = 100;
	/// <summary>
	/// The top tier runs from the min value toward the max value as the distance past the hard
	/// start approaches the run distance, shaped by the curve (see GetHardEnemyValue).
	/// </summary>
	[SerializeField] private int EnemyHardMinHealth = 150;
	[SerializeField] private int EnemyHardMaxHealth = 200;
	[SerializeField] private float EnemyHardMaxHealthRunDistance = 1000;
	[SerializeField] private AnimationCurve EnemyHardHealthCurve;
	
	[Header("Enemies - Damage")]
	[SerializeField] private int EnemyIntroDamage = 5;
	[SerializeField] private int EnemyEasyDamage = 10;
	[SerializeField] private int EnemyMediumDamage = 15;
	[SerializeField] private int EnemyHardMinDamage = 10;
	[SerializeField] private int EnemyHardMaxDamage = 30;
	[SerializeField] private float EnemyHardMaxDamageRunDistance = 1000;
	[SerializeField] private AnimationCurve EnemyHardDamageCurve;

	[Header("Pickups")]
	public float HealthMinSpawnTime = 15;
	public int CoinsFromPickup = 10;

	[Header("Weapons - General")]
	public float WeaponSpawnProbability = 0.25f;
	public float WeaponMaxTimeBeforeNextPickup = 8;

	/// <summary>
	/// Each weapon enum value maps to one of these fields in GetWeaponInfo, so a new weapon needs
	/// both a field here and a case there.
	/// </summary>
	[SerializeField] private WeaponInfo WeaponInfoDagger;
	[SerializeField] private WeaponInfo WeaponInfoStake;
	[SerializeField] private WeaponInfo WeaponInfoMachete;
	[SerializeField] private WeaponInfo WeaponInfoKatana;
	[SerializeField] private WeaponInfo WeaponInfoPistols;
	[SerializeField] private WeaponInfo WeaponInfoFlintlock;
	[SerializeField] private WeaponInfo WeaponInfoCrossbow;
	[SerializeField] private WeaponInfo WeaponInfoShotgun;
	[SerializeField] private WeaponInfo WeaponInfoAssaultRifle;
	[SerializeField] private WeaponInfo WeaponInfoGatlingGun;

	/// <summary>
	/// The Header is attached to the chainsaw field, so the Inspector heading appears above it and
	/// also covers the stakehammer field below.
	/// </summary>
	[SerializeField]
	[Header("Weapons - Special (First Person only)")]
	private WeaponInfo WeaponInfoChainsaw;
	[SerializeField] private WeaponInfo WeaponInfoStakehammer;

	[Header("Weapons - Melee")]
	public Weapon.WeaponNames DefaultMeleeWeapon = Weapon.WeaponNames.Stake;
	public float TapToMeleeCooldownPeriod = 0.5f;

	[Header("Weapons - Ranged")]
	public Weapon.WeaponNames DefaultRangedWeapon = Weapon.WeaponNames.Pistols;
	public float SpecialWeaponAttackCooldownPeriod = 0.5f;

	#endregion

	#region QTEs

	[Header("Interactions - QTEs")]
	public OnTrack.Ranges QTERangesReact = new OnTrack.Ranges(17.5f, 40, 70);
	public OnTrack.Ranges QTERangesInputLock = new OnTrack.Ranges(10, 20, 80);
	public OnTrack.Ranges QTERangesCameraBlend = new OnTrack.Ranges(8, 15, 60);
	public OnTrack.Ranges QTERangesInteract = new OnTrack.Ranges(5, 10, 50);

	[Space(20)]
	public float QTETimeScale = 0.025f;
	public float QTESlowDownAccel = 11.25f;
	public float QTESpeedUpAccel = 18.5f;

	/// <summary>
	/// Range limits only the Inspector slider for QTERegularCameraDuration; values assigned from
	/// code are not clamped.
	/// </summary>
	[Range(0, 2)]
	[Space(20)]
	public float QTERegularCameraDuration = 0.5f;
	public float QTERegularFOVOverride = 24;
	public float QTESpecialFOVOverride = 24;
	public float QTETapShootFOVOverride = 24;

	[Space(20)]
	public Vector3 QTECameraRotationSwipeLeft = new Vector3(-0.25f, -2, 0);
	public Vector3 QTECameraRotationSwipeRight = new Vector3(0.25f, 2, 0);
	public Vector3 QTECameraRotationSwipeUp = new Vector3(-2, -0.25f, 0);
	public Vector3 QTECameraRotationSwipeDown = new Vector3(2, 0.25f, 0);

	[Space(20)]
	public float QTEFogDensityOverride = 18;
	public float QTEVignetteFadeTime = 0.5f;
	public Color QTEVignetteColor = new Color(0.094f, 0.067f, 0.02f, 1);

	[Space(20)]
	public string QTETapIntroAnim = "QTE_Shoot_Pullout";
	public float QTETapIntroTimeScale = 0.25f;
	public string QTETapSuccessEnemyTrigger = "QTE_TapSuccess";

	[Space(20)]
	public QTETuning QTETuningEasy;
	public QTETuning QTETuningMedium;
	public QTETuning QTETuningHard;

	public string[] QTETapPlayerAnims;
	public string[] QTETapEnemyAttackAnims;
	public string[] QTETapEnemyHitAnims;

	#endregion

	#region Cover

	public OnTrack.Ranges CoverRangesInputLock = new OnTrack.Ranges(15, 25, 27);
	public OnTrack.Ranges CoverRangesCameraBlendHangBack = new OnTrack.Ranges(6, 8.5f, 15);
	public OnTrack.Ranges CoverRangesCameraBlendSideView = new OnTrack.Ranges(10, 14.5f, 20);
	public OnTrack.Ranges CoverRangesInteract = new OnTrack.Ranges(2.5f, 5, 7.5f);
	public OnTrack.Ranges CoverIntroCameraDurations = new OnTrack.Ranges(0.25f, 0.5f, 0.75f);
	public float CoverShootCameraTransitionDuration = 0.125f;

	[Header("Interactions - Cover")]
	public GameObject CoverSwipeToExitPrefab;
	[Space(20)]
	public PlayerCamera.TuningInfo CoverApproachCameraTuningHangBack;
	public PlayerCamera.TuningInfo CoverApproachCameraTuningLeft;
	public PlayerCamera.TuningInfo CoverApproachCameraTuningRight;

	[Header("Cover Enemies")]
	public FloatMinMax CoverEnemyDuckDurationEasy = new FloatMinMax(1, 3);
	public FloatMinMax CoverEnemyDuckDurationMedium = new FloatMinMax(0.5f, 1.5f);
	public FloatMinMax CoverEnemyDuckDurationHard = new FloatMinMax(0.3f, 0.6f);

	public FloatEasyMedHard CoverEnemyStandDuration = new FloatEasyMedHard(4, 2, 0.75f);
	public FloatEasyMedHard CoverEnemyReloadDuration = new FloatEasyMedHard(2, 1.5f, 1);
	public FloatEasyMedHard CoverEnemyHurtDuration = new FloatEasyMedHard(1, 0.5f, 0.25f);
	public FloatEasyMedHard CoverEnemyPreShootAnimSpeed = new FloatEasyMedHard(1, 0.75f, 0.5f);

	public FloatMinMax CoverEnemyShootRateEasy = new FloatMinMax(0.6f, 1.2f);
	public FloatMinMax CoverEnemyShootRateMedium = new FloatMinMax(0.2f, 0.7f);
	public FloatMinMax CoverEnemyShootRateHard = new FloatMinMax(0.1f, 0.5f);

	public int CoverEnemyMaxShotsInARow = 6;

	#endregion

	#region Gesture Prompts

	[Header("Interactions - Gesture Prompts")]
	public FloatEasyMedHard GesPrDuration = new FloatEasyMedHard(4, 2, 1);

	[Space(20)]
	public OnTrack.Ranges GesPrRangesInputLock = new OnTrack.Ranges(20, 25, 30);
	public OnTrack.Ranges GesPrRangesCameraBlend = new OnTrack.Ranges(15, 20, 25);
	public OnTrack.Ranges GesPrRangesInteract = new OnTrack.Ranges(10, 15, 20);

	[Space(20)]
	[Range(0, 2)]
	public float GesPrApproachCameraDuration = 0.5f;
	public float GesPrExitCameraDelay = 0.25f;
	[Range(0, 2)]
	public float GesPrExitCameraDuration = 0.5f;

	[Space(20)]
	public float GesPrTimeScale = 0.025f;
	public float GesPrSlowDownAccel = 5;
	public float GesPrSpeedUpAccel = 5;

	#endregion

	#region Bullet Time Jump

	[Header("Interactions - Bullet Time Jump")]
	public float BulletTimeScale = 0.1f;
	public float BulletTimeScaleSpeed = 5;
	public float BulletTimeExitCameraDelay = 0.8f;

	[Space(20)]
	public OnTrack.Ranges BulletTimeRangesInteract = new OnTrack.Ranges(8, 16, 24);

	#endregion

	[Header("Blocker Ranges")]
	public float AnimatingBlockerRangeShort = 20;
	public float AnimatingBlockerRangeMedium = 35;
	public float AnimatingBlockerRangeLong = 50;


	/// <summary>
	/// Instance is assigned before the loads below, so any code they reach can already read
	/// GameSettings.Instance.
	/// </summary>
	private void Awake()
	{
		Instance = this;

		// When OTAManager.Instance is null here, none of these managers are started and meta and
		// goal data are not loaded from this component.
		if (OTAManager.Instance != null)
		{
			// The coroutines run on this component, so they stop if its GameObject is deactivated
			// or destroyed.
			StartCoroutine(IAPManager.Init());
			
			AppsFlyerManager.logger.Log("AppsFlyerManager Init");
			AppsFlyerManager.Init();
			UpsightHandler.Init();
			AppsFlyerManager.logger.Log("Upsight Init");

			StartCoroutine(AppsFlyerManager.getToken());
			
			MetaSystem.Load();
			Goals.Load();
		}
	}

	/// <summary>
	/// Runs after Awake and again on every re-enable, so this initialization repeats each time. It
	/// also runs whether or not OTAManager.Instance exists.
	/// </summary>
	private void OnEnable()
	{
		FyberManager.Init();
		AppsFlyerManager.logger.Log("FyberManager Init");
	}

	/// <summary>
	/// Any enum value without a case, such as a newly added member, falls out of the switch and
	/// throws a UnityException.
	/// </summary>
	public WeaponInfo GetWeaponInfo(Weapon.WeaponNames weapon)
	{
		switch (weapon)
		{
			case Weapon.WeaponNames.Dagger: return WeaponInfoDagger;
			case Weapon.WeaponNames.Stake: return WeaponInfoStake;
			case Weapon.WeaponNames.Machete: return WeaponInfoMachete;
			case Weapon.WeaponNames.Katana: return WeaponInfoKatana;
			case Weapon.WeaponNames.Chainsaw: return WeaponInfoChainsaw;
			case Weapon.WeaponNames.Stakehammer: return WeaponInfoStakehammer;
			case Weapon.WeaponNames.Pistols: return WeaponInfoPistols;
			case Weapon.WeaponNames.Flintlocks: return WeaponInfoFlintlock;
			case Weapon.WeaponNames.Crossbow: return WeaponInfoCrossbow;
			case Weapon.WeaponNames.Shotgun: return WeaponInfoShotgun;
			case Weapon.WeaponNames.AssaultRifle: return WeaponInfoAssaultRifle;
			case Weapon.WeaponNames.GatlingGun: return WeaponInfoGatlingGun;
		}

		throw new UnityException("Unhandled Weapon " + weapon);
	}

	/// <summary>
	/// Intro, Easy and Medium return fixed values; every other difficulty falls through to
	/// distance-based scaling.
	/// </summary>
	public int GetEnemyHealth()
	{
		switch (LevelManager.Instance.CurrentKitDifficulty)
		{
			case Kit.Difficulties.Intro: return EnemyIntroHealth;
			case Kit.Difficulties.Easy: return EnemyEasyHealth;
			case Kit.Difficulties.Medium: return EnemyMediumHealth;
		}

		return GetHardEnemyValue(EnemyHardMinHealth, EnemyHardMaxHealth, EnemyHardMaxHealthRunDistance, EnemyHardHealthCurve);
	}

	/// <summary>
	/// Uses the same tiering as GetEnemyHealth, with the damage fields.
	/// </summary>
	public int GetEnemyDamage()
	{
		switch (LevelManager.Instance.CurrentKitDifficulty)
		{
			case Kit.Difficulties.Intro: return EnemyIntroDamage;
			case Kit.Difficulties.Easy: return EnemyEasyDamage;
			case Kit.Difficulties.Medium: return EnemyMediumDamage;
		}

		return GetHardEnemyValue(EnemyHardMinDamage, EnemyHardMaxDamage, EnemyHardMaxDamageRunDistance, EnemyHardDamageCurve);
	}
	
	/// <summary>
	/// Returns minAmount plus a share of (maxAmount - minAmount). The share is
	/// curve.Evaluate(extraDistance / maxDistance) while extraDistance is below maxDistance, and
	/// the full range at or beyond it. Example with 150, 200 and 1000: at 250 extra distance with a
	/// curve value of 0.5 at 0.25, the range of 50 becomes 25 and the result is 175. At 1200 extra
	/// distance the result is 200.
	/// </summary>
	public int GetHardEnemyValue(int minAmount, int maxAmount, float maxDistance, AnimationCurve curve)
	{
		float rangeAmount = maxAmount - minAmount;
		// This uses the overall DistanceRun total, not this run's share, minus the level's
		// hard-run start. If the difference is negative, the curve is sampled below 0.
		float extraDistance = GameStats.Get(GameStats.Floats.DistanceRun) - LevelManager.Instance.HardRunDistanceStart;
		if (extraDistance < maxDistance)
			rangeAmount *= curve.Evaluate(extraDistance / maxDistance);
		
		// The cast truncates, so a scaled range of 24.9 adds 24.
		return minAmount + (int)rangeAmount;
	}

	[System.Serializable]
	public class FloatMinMax
	{
		public FloatMinMax(float min, float max)
		{
			Min = min;
			Max = max;
		}

		public float Min;
		public float Max;

		/// <summary>
		/// UnityEngine.Random.Range for floats can return either bound.
		/// </summary>
		public float GetRandomRange() { return Random.Range(Min, Max); }
	}

	/// <summary>
	/// Holds one value per difficulty. Nothing here selects between them; callers read the field
	/// they need.
	/// </summary>
	[System.Serializable]
	public class FloatEasyMedHard
	{
		public FloatEasyMedHard(float easy, float medium, float hard)
		{
			Easy = easy;
			Medium = medium;
			Hard = hard;
		}

		public float Easy;
		public float Medium;
		public float Hard;
	}
}
