/*
 * Drives one track enemy as a state machine stored in State. SetState runs each state's entry work
 * (animator triggers, sounds, timers, knockback velocity, kill bookkeeping) and Update runs the
 * per-frame work (running, knockback decay, cover timers, special-weapon pinning). Player input
 * arrives through ReactToPlayerAction, PlayerCollided and ReactToSpecialWeapon, and damage goes
 * through GetHit, which drains ShieldHealth before Health. Setup runs in order: ChildPrefabCreated
 * caches art components, PostAwake sets health and the melee collider, Start caches the player and
 * weapon, and ResetToStartState restores health, shield and the react area. The public
 * Cover*Finished, MeleeFinished and CoverShootGun methods advance the cover and melee cycles from
 * outside.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OnTrackEnemy : OnTrack
{	
	[Header("Player Approach")]
	[SerializeField] protected Ranges.Distances ReactDistance;
	[SerializeField] protected ActionAreaWidths ReactAreaWidth;
	/// <summary>
	/// Any value other than None selects an "Intro_" animation named after the enum member, and
	/// that animation's length becomes the wait before running.
	/// </summary>
	[SerializeField] protected SpawnStates SpawnState;
	[SerializeField][HeaderAttribute("Enemy")] private Material FlashMaterial;
	[Header("Health (Non-zero 'Shield Health' needs Prefab with Shield)")]
	public int ShieldHealth;
	[SerializeField] protected float RunSpeed = 2;
	[SerializeField][Header("Running (General)")] private float PreRunDelay;
	[SerializeField] protected float TurnSpeedMult = 10;

	/// <summary>
	/// The names of the non-None members, apart from Alive_FirstFrame, are joined to "Intro_" to
	/// make animator state names, so renaming one needs a matching animator state.
	/// </summary>
	protected enum SpawnStates
	{
		None,
		Fall,
		FromLeft,
		FromRight,
		FromLeftSlide,
		FromRightSlide,
		Alive_FirstFrame
	}
	
	/// <summary>
	/// IsAlive treats the shot, hit, tripped, dying and special-weapon states as dead, so any new
	/// death state must also be added there.
	/// </summary>
	public enum States
	{
		Disabled,
		Idle,
		WaitBeforeRunning,
		Running,
		ShotInCover,
		ShotOnTrack,
		Tripped,
		HitLeft,
		HitRight,
		HitUp,
		Dying,
		KnockedBack,
		MeleeingForwards,
		MeleeingLeft,
		MeleeingRight,
		CoverDucking,
		CoverDuck,
		CoverEmerging,
		CoverPreShoot,
		CoverShooting,
		CoverStanding,
		CoverReloading,	
		CoverHurt,
		HitByChainsaw,
		HitByStakehammer,
		DeathBySpecialWeapon
	}
	
	/// <summary>
	/// Seconds that Flash keeps FlashMaterial on the skinned renderers.
	/// </summary>
	private float FlashDuration = 0.05f;
	
	public enum CoverDifficulties
	{
		Easy,
		Medium,
		Hard
	}
	
	protected States State;
	private float StateStartTime;
	protected Animator CharacterAnimator;
	/// <summary>
	/// Filled in the same order as SkinnedRenderers, so Flash can restore each renderer by index.
	/// </summary>
	private List<Material> OrigMaterials = new List<Material>();
	private Renderer[] SkinnedRenderers;
	protected Player PlayerScript;
	protected Vector3 EulerAngles;
	private Vector3 KnockBackVelocity;
	protected ActionAreaRect ActionAreaReact = new ActionAreaRect();
	private EnemyShield ShieldScript;
	protected float CoverStateDuration;
	protected WeaponRanged MyWeapon;
	/// <summary>
	/// Shots left in the current burst; StartShooting sets it to a random count and Update
	/// decrements it after each shot.
	/// </summary>
	private int CoverShotsInARowLeft = 1;
	/// <summary>
	/// Set by MeleeFinished; while true, CheckForMeleeingPlayer starts no new melee.
	/// </summary>
	protected bool MeleeDone = false;
	private GameObject MeleeCollider;
	private Transform HealthBarLocator;
	private EnemyHitPFXLocators HitLocatorScript;
	/// <summary>
	/// Absolute Time.fixedTime at which the current cover shot ends, set when CoverShooting is
	/// entered.
	/// </summary>
	private float CoverShotFinishTime;
	private int Health;
	private int StartShieldHealth;
	private EnemyConfig Config;
	
	protected override ActionArea GetReactToPlayerArea(GameSettings gameSettingsScript)
	{
		return ActionAreaReact;
	}
	
	/// <summary>
	/// Moves the whole object along its own forward axis by RunSpeed units per second, scaled by
	/// this frame's delta time.
	/// </summary>
	protected void RunForward1Frame()
	{
		MyTrans.position += MyTrans.forward * RunSpeed * Time.deltaTime;
	}
	
	/// <summary>
	/// When true, the cover cycle goes stand, then duck, then emerge between bursts; when false, it
	/// goes reload, then pre-shoot.
	/// </summary>
	protected virtual bool CoverDuckBetweenShots
	{
		get { return false; }
	}

	protected virtual CoverDifficulties CoverDifficulty
	{
		get { return CoverDifficulties.Medium; }
	}

	protected virtual bool MeleeWhenNearPlayer
	{
		get { return true; }
	}
	
	protected virtual bool HealthBarVisible
	{
		get { return false; }
	}
	
	public Transform GetShotLocator()
	{
		return HitLocatorScript.GetRandomLocator();
	}
	
	/// <summary>
	/// Caches the animator, renderers, materials, hit locators and config from the spawned art.
	/// Every EnemyIconLocator must be of type HealthBar or an exception is thrown, and EnemyConfig
	/// is searched for even on inactive children. With a spawn state, the intro clip is played at
	/// time 0 and evaluated once with Update(0), then the animator is disabled, so the enemy holds
	/// the intro's first pose until WakeUp turns it back on.
	/// </summary>
	protected override void ChildPrefabCreated()
	{
		AnimRelayCommon.LinkChildAnimRelays(gameObject);
		
		CharacterAnimator = ChildPrefab.GetComponentInChildren<Animator>();
		
		SkinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (Renderer renderer in SkinnedRenderers)
		{
			OrigMaterials.Add(renderer.material);
		}

		HitLocatorScript = GetComponentInChildren<EnemyHitPFXLocators>();
		foreach (EnemyIconLocator iconLocator in GetComponentsInChildren<EnemyIconLocator>())
		{
			switch (iconLocator.IconType)
			{
			case EnemyIconLocator.IconTypes.HealthBar:
				HealthBarLocator = iconLocator.transform;
				break;
			default:
				throw new UnityException("Unhandled EnemyIconLocator Icon Type " + iconLocator.IconType);
			}
		}

		Config = GetComponentInChildren<EnemyConfig>(true);
		if (Config == null)
		{
			throw new UnityException("Could not find EnemyConfig script attached to " + ChildPrefab.name);
		}

		if (HealthBarVisible && HealthBarLocator == null)
		{
			throw new UnityException("EnemyIconLocator with type HealthBar not found under hierarchy of '" + base.gameObject.name + "', child art '" 
					+ ChildPrefab.gameObject.name + "'");
		}
		
		if (SpawnState != SpawnStates.None)
		{
			CharacterAnimator.Play("Intro_" + SpawnState.ToString(), 0, 0);
			CharacterAnimator.Update(0);
			CharacterAnimator.enabled = false;
		}
	}

	/// <summary>
	/// Base setup must run first because MyTrans and ChildPrefab are used here. EulerAngles keeps
	/// the starting rotation for RotateTowards to build on. A non-zero ShieldHealth requires an
	/// EnemyShield somewhere in the hierarchy, active or not. The melee collider is made once per
	/// enemy and then only moved and toggled by SetMeleeCollider.
	/// </summary>
	protected override void PostAwake()
	{
		base.PostAwake();

		EulerAngles = MyTrans.eulerAngles;

		Health = GameSettings.Instance.GetEnemyHealth();
		StartShieldHealth = ShieldHealth;

		if (ShieldHealth != 0)
		{
			ShieldScript = GetComponentInChildren<EnemyShield>(true);
			if (ShieldScript == null)
			{
				throw new UnityException("Shield Health set to " + ShieldHealth + ", but could not find 'EnemyShield' component inside '"
					+ gameObject.name + "' with child prefab '" + ChildPrefab.name + "'. Please set a prefab with Shield for this OnTrack.");
			}
		}

		MeleeCollider = Instantiate(GameSettings.Instance.EnemyMeleeColliderPrefab);
		Utils.ParentAndResetTransform(MeleeCollider.transform, MyTrans);

		SetState(States.Idle);
	}
	
	public override void Pause()
	{
		// Freezing the animator through its speed keeps it in its current pose; Unpause sets the
		// speed back to 1.
		base.Pause();
		CharacterAnimator.speed = 0;
	}
	
	public override void Unpause()
	{
		base.Unpause();
		CharacterAnimator.speed = 1;
	}
	
	/// <summary>
	/// Puts the enemy back to its spawn values: melee collider off, react area rebuilt, health and
	/// shield refilled, state Idle. The shield object is turned back on because a broken shield is
	/// detached and sent flying in GetHit.
	/// </summary>
	public override void ResetToStartState()
	{
		base.ResetToStartState();
		
		SetMeleeCollider(false);
		ActionAreaReact.Populate(GameSettings.Instance.EnemyRangesReact.GetRange(ReactDistance), ReactAreaWidth, false);
		Health = GameSettings.Instance.GetEnemyHealth();
		ShieldHealth = StartShieldHealth;
		SetState(States.Idle);

		if (ShieldHealth != 0)
		{
			ShieldScript.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// When the base accepts the status, an awake, idle, shielded enemy with no spawn intro is
	/// switched to the shield idle pose.
	/// </summary>
	public override bool SetOnTrackStatus(OnTrackStatuses status)
	{
		if (base.SetOnTrackStatus(status))
		{
			if (IsAwake() && State == States.Idle && ShieldScript != null && SpawnState == SpawnStates.None)
			{
				CharacterAnimator.Play("Shield_Idle");
			}
			return true;
		}
		return false;
	}
	
	protected override void Deactivate()
	{
		base.Deactivate();
		
		gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Turning collision off also turns off the melee hitbox, so a dying or ducking enemy cannot
	/// hurt the player.
	/// </summary>
	public override void SetCollidable(bool collidable)
	{
		base.SetCollidable(collidable);
		
		if (!collidable)
		{
			SetMeleeCollider(false);
		}
	}
	
	public override void DisableFromKitDespawn()
	{
		base.DisableFromKitDespawn();
		DisableChildObjects();
	}
	
	protected override void PlayerEnteredReactArea()
	{
		base.PlayerEnteredReactArea();

		WakeUp();
	}

	/// <summary>
	/// Chooses how the enemy starts moving. A spawn intro restarts the intro clip and uses its
	/// length as PreRunDelay. Otherwise a non-zero PreRunDelay waits first, a non-zero RunSpeed
	/// runs at once, and if both are zero the enemy stays in its current state.
	/// </summary>
	protected void WakeUp()
	{
		if (SpawnState != SpawnStates.None)
		{
			CharacterAnimator.enabled = true;
			CharacterAnimator.Play("Intro_" + SpawnState.ToString(), 0, 0);
			PreRunDelay = CharacterAnimator.GetCurrentAnimatorStateInfo(0).length;
			SetState(States.WaitBeforeRunning);
		}
		else if (PreRunDelay != 0)
		{
			SetState(States.WaitBeforeRunning);
        }
        else if (RunSpeed != 0)
        {
            SetState(States.Running);
        }
	}
	
	public override bool CanReactToPlayerAction(TouchGestures.GestureTypes gesture)
	{
		return (gesture != TouchGestures.GestureTypes.None) && IsAlive();
	}
	
	/// <summary>
	/// Left and right swipes only return the player's melee action and do no damage here. A swipe
	/// up deals damage at once through GetHit with HitUp as the death state. Any gesture on a dead
	/// enemy returns false with ActionStates.None.
	/// </summary>
	public override bool ReactToPlayerAction(TouchGestures.GestureTypes gesture, out Player.ActionStates actionState)
	{
		if (gesture == TouchGestures.GestureTypes.SwipeLeft && IsAlive())
		{
			actionState = Player.ActionStates.MeleeLeftStart;
			return true;
		}
		else if (gesture == TouchGestures.GestureTypes.SwipeRight && IsAlive())
		{
			actionState = Player.ActionStates.MeleeRightStart;
			return true;
		}
		else if (gesture == TouchGestures.GestureTypes.SwipeUp && IsAlive())
		{
			GetHit(States.HitUp);
			actionState = Player.ActionStates.MeleeUp;
			return true;
		}
		
		actionState = Player.ActionStates.None;
		return false;
	}
	
	public override bool CanReactToSpecialWeapon(Weapon.WeaponNames weapon)
	{
		return IsAlive();
	}
	
	/// <summary>
	/// Chainsaw and Stakehammer put the enemy into a pinned state, which Update turns into
	/// DeathBySpecialWeapon after a configured time; any other weapon goes straight to Dying.
	/// </summary>
	public override void ReactToSpecialWeapon(Weapon.WeaponNames weapon)
	{
		switch (weapon)
		{
		case Weapon.WeaponNames.Chainsaw:
			SetState(States.HitByChainsaw);
            AudioController.Play("E_Pain_Gun");
            AudioController.Play("E_Impact_Chainsaw");
			break;
		case Weapon.WeaponNames.Stakehammer:
			SetState(States.HitByStakehammer);
            AudioController.Play("E_Pain_Gun");
            AudioController.Play("E_Impact_Chainsaw");
			break;
		default:
			SetState(States.Dying);
			break;
		}
    }
	
	/// <summary>
	/// A sliding player trips and damages the enemy and counts a slide melee stat. A side-meleeing
	/// player gets MeleedEnemy with no damage done here. In every other case the player is reported
	/// as hurt.
	/// </summary>
	public override Player.CollideReactions PlayerCollided(Player player)
	{
		if (player.IsSliding())
		{
			GetHit(States.Tripped);
			GameStats.Add(GameStats.Ints.MeleesDown, 1);
			UpsightHandler.TrackEvent("Culebra_Kill.Slide");
			return Player.CollideReactions.SlideKickedEnemy;
		}
		else if (player.IsMeleeingLeft() || player.IsMeleeingRight())
		{
			UpsightHandler.TrackEvent("Culebra_Kill.SideSwipe");
			return Player.CollideReactions.MeleedEnemy;
		}
		else
		{
			UpsightHandler.TrackEvent("Culebra_Kill.SwipeUp");
            return Player.CollideReactions.HurtByEnemy;
		}
	}
	
	/// <summary>
	/// The enemy's ranged weapon is optional and is searched for even on inactive children; when
	/// none is found, the cover shots still notify the player but fire nothing.
	/// </summary>
	protected virtual void Start()
	{
		PlayerScript = Player.Instance;
		MyWeapon = GetComponentInChildren<WeaponRanged>(true);
		if (MyWeapon != null)
		{
			MyWeapon.SetAttackAudio("E_Cover_GunFire");
		}
	}
	
	/// <summary>
	/// Assigns State and the state's start time before running its entry work, so entry code such
	/// as SetMeleeCollider and CalcCoverShotFinishTime sees the new state. Leaving CoverPreShoot
	/// sets the animator speed back to 1, because that state changes it. A state with no case here
	/// throws an exception.
	/// </summary>
	public void SetState(States state)
	{
		if (State == States.CoverPreShoot)
		{
			CharacterAnimator.speed = 1;
		}
		State = state;
		StateStartTime = Time.fixedTime;

		switch (State)
		{
		case States.Disabled:
			enabled = false;
			break;
		case States.Idle:
			break;
		case States.WaitBeforeRunning:
		case States.Running:
			// On first activation the art is hidden, so the object is moved one run step before
			// the art is shown. RunSpeed is passed only for Running, which leaves the waiting
			// state on a standstill animation.
			if (!ChildPrefab.activeSelf)
			{
				UpdateRunning();
				ChildPrefab.SetActive(true);
			}
			CharacterAnimator.SetFloat("RunSpeed", State == States.Running ? RunSpeed : 0);
			break;
		// Health only drops while above zero. If the enemy survives, it flashes and the nested
		// SetState moves it to CoverHurt. Otherwise it plays the shot death and OnKilled marks it
		// passed. The pain sounds below then still play using whatever State is at that point.
		case States.ShotInCover:
			if (Health > 0)
			{
				Health -= PlayerScript.GetAttackDamage();
				if (Health > 0)
				{
					StartCoroutine(Flash());
					SetState(States.CoverHurt);
				}
				else
				{
					CharacterAnimator.SetTrigger("Dying_Shot");
					OnKilled();
				}
			}
			if (Config.EnemyType == EnemyConfig.EnemyTypes.Culebra)
			{
				AudioController.Play("E_Pain_Gun");
				AudioController.Play("E_Knife_Impact");
			}
			else
			{
				AudioController.Play("E_Cover_Pain");
			}
			break;
		case States.ShotOnTrack:
			CharacterAnimator.SetTrigger("Dying_ShotMultiple");
			AudioController.Play("E_Pain_Gun");
			AudioController.Play("E_Knife_Impact");
			OnKilled();
			break;
		case States.Tripped:
			CharacterAnimator.SetTrigger("Dying_Tripped");
			AudioController.Play("E_Pain");
			AudioController.Play ("E_Knife_Impact");
			// Knockback is the player's current speed scaled by a melee factor; Update then slides
			// only the art (ChildPrefab) with this velocity and decays it.
			KnockBackVelocity = PlayerScript.CurrentSpeed * PlayerScript.EnemyKnockBackMelee;
			OnKilled();
			break;
		case States.HitLeft:
			CharacterAnimator.SetTrigger("Dying_HitLeft");
			AudioController.Play("E_Pain");
			AudioController.Play("E_Knife_Impact");
			KnockBackVelocity = PlayerScript.CurrentSpeed * PlayerScript.EnemyKnockBackMelee;
			OnKilled();
			break;
		case States.HitRight:
			CharacterAnimator.SetTrigger("Dying_HitRight");
			AudioController.Play("E_Pain");
			AudioController.Play ("E_Knife_Impact");
			KnockBackVelocity = PlayerScript.CurrentSpeed * PlayerScript.EnemyKnockBackMelee;
			OnKilled();
			break;
		case States.HitUp:
			CharacterAnimator.SetTrigger("Dying_HitUp");
			AudioController.Play("E_Pain");
			AudioController.Play ("E_Knife_Impact");
			KnockBackVelocity = PlayerScript.CurrentSpeed * PlayerScript.EnemyKnockBackMeleeUp;
			OnKilled();
			break;
		case States.Dying:
			// do nothing, already triggered by another state (e.g. shattered)
			break;
		case States.KnockedBack:
			AudioController.Play("Knockback_Impact");
			bool useShieldKnockback;
			// Here the velocity is along the enemy's own forward axis, and Update moves the whole
			// object with it until it has slowed down.
			KnockBackVelocity = MyTrans.forward * PlayerScript.GetEnemyKnockBackVelocity(out useShieldKnockback);
			CharacterAnimator.SetFloat("KnockbackType", PlayerScript.RunShootAnimNo);
			
			CharacterAnimator.SetTrigger(useShieldKnockback ? "Shield_Knockback" : "Knockback");
			break;
		case States.MeleeingForwards:
			CharacterAnimator.SetTrigger("MeleeForwards");
			SetMeleeCollider(true);
			AudioController.Play("Growl");
			break;
		case States.MeleeingLeft:
			CharacterAnimator.SetTrigger("MeleeLeft");
			SetMeleeCollider(true);
			AudioController.Play("Growl");
			break;
		case States.MeleeingRight:
			CharacterAnimator.SetTrigger("MeleeRight");
			AudioController.Play("Growl");
			SetMeleeCollider(true);
			break;
		case States.CoverDucking:
			SetCollidable(false);
			CharacterAnimator.SetTrigger("CVR_Crouch");
			// Each time the enemy ducks, it draws a random duck time from the min-max range for
			// its difficulty; Update leaves CoverDuck once this time has passed.
			CoverStateDuration = GetRndDifficultyValue(GameSettings.Instance.CoverEnemyDuckDurationEasy, GameSettings.Instance.CoverEnemyDuckDurationMedium, GameSettings.Instance.CoverEnemyDuckDurationHard);
			break;
		case States.CoverDuck:
			break;
		case States.CoverEmerging:
			CharacterAnimator.SetTrigger("CVR_Stand");
			break;
		case States.CoverPreShoot:
			CharacterAnimator.SetTrigger("CVR_PreShoot");
			// Pre-shoot playback speed depends on the difficulty; it is set back to 1 when the
			// state is left.
			CharacterAnimator.speed = GetDifficultyValue(GameSettings.Instance.CoverEnemyPreShootAnimSpeed);
			break;
		case States.CoverShooting:
			CharacterAnimator.SetTrigger("CVR_Shoot");
			CalcCoverShotFinishTime();
			break;
		case States.CoverStanding:
			CharacterAnimator.SetTrigger("CVR_Stand");
			CoverStateDuration = GetDifficultyValue(GameSettings.Instance.CoverEnemyStandDuration);
			break;
		case States.CoverReloading:
			CharacterAnimator.SetTrigger("CVR_Reload");
			CoverStateDuration = GetDifficultyValue(GameSettings.Instance.CoverEnemyReloadDuration);
			break;
		case States.CoverHurt:
			// Frame parity picks the flinch side: an even frameCount flinches left, an odd one
			// right.
			if ((Time.frameCount & 1) == 0)
			{
				CharacterAnimator.Play("CVR_FlinchLeft", 0, 0);
			}
			else
			{
				CharacterAnimator.Play("CVR_FlinchRight", 0, 0);
			}
			AudioController.Play("E_Cover_Pain");
			break;
		case States.HitByChainsaw:
			CharacterAnimator.SetTrigger("Dying_SW_Chainsaw");
			SetCollidable(false);
			// Special-weapon hits count a combo hit at once, and it counts as critical when the
			// random roll is below CriticalKillOdds; the kill itself follows later as
			// DeathBySpecialWeapon.
			AddComboKill(UnityEngine.Random.Range(0f, 1f) < PlayerScript.CriticalKillOdds);
			break;
		case States.HitByStakehammer:
			CharacterAnimator.SetTrigger("Dying_SW_Jackhammer");
			SetCollidable(false);
			AddComboKill(UnityEngine.Random.Range(0f, 1f) < PlayerScript.CriticalKillOdds);
			break;
		case States.DeathBySpecialWeapon:
			KnockBackVelocity = PlayerScript.CurrentSpeed * PlayerScript.EnemyKnockBackSpecialWeaponDeath;
			OnKilled();
			break;
		default:
			throw new UnityException("Unhandled enemy state " + State);
		}
	}
	
	/// <summary>
	/// Alive means the player has not passed the enemy and it is in no death state. This relies on
	/// the order of OnTrackStatuses, and OnKilled sets PlayerPassed, so a killed enemy fails this
	/// check.
	/// </summary>
	public bool IsAlive()
	{
		return OnTrackStatus < OnTrackStatuses.PlayerPassed
				&& State != States.ShotInCover
				&& State != States.ShotOnTrack
				&& State != States.Tripped
				&& State != States.HitLeft
				&& State != States.HitRight
				&& State != States.HitUp
				&& State != States.Dying
				&& State != States.HitByChainsaw
				&& State != States.HitByStakehammer
				&& State != States.DeathBySpecialWeapon;
	}

	/// <summary>
	/// Draws a random value from the min-max range for this enemy's CoverDifficulty;
	/// GetDifficultyValue below returns a fixed per-difficulty value.
	/// </summary>
	private float GetRndDifficultyValue(GameSettings.FloatMinMax minMaxEasy, GameSettings.FloatMinMax minMaxMedium, GameSettings.FloatMinMax minMaxHard)
	{
		switch (CoverDifficulty)
		{
		case CoverDifficulties.Easy:
			return minMaxEasy.GetRandomRange();
		case CoverDifficulties.Medium:
			return minMaxMedium.GetRandomRange();
		case CoverDifficulties.Hard:
			return minMaxHard.GetRandomRange();
		default:
			throw new UnityException("Unhandled Cover Difficulty " + CoverDifficulty);
		}
	}

	private float GetDifficultyValue(GameSettings.FloatEasyMedHard easyMedHard)
	{
		switch (CoverDifficulty)
		{
		case CoverDifficulties.Easy:
			return easyMedHard.Easy;
		case CoverDifficulties.Medium:
			return easyMedHard.Medium;
		case CoverDifficulties.Hard:
			return easyMedHard.Hard;
		default:
			throw new UnityException("Unhandled Cover Difficulty " + CoverDifficulty);
		}
	}

	/// <summary>
	/// The shot end time is measured from StateStartTime, so it must be called after SetState has
	/// stamped CoverShooting's start.
	/// </summary>
	private void CalcCoverShotFinishTime()
	{
		float delay = GetRndDifficultyValue(GameSettings.Instance.CoverEnemyShootRateEasy, GameSettings.Instance.CoverEnemyShootRateMedium, GameSettings.Instance.CoverEnemyShootRateHard);
		CoverShotFinishTime = StateStartTime + delay;
	}
	
	/// <summary>
	/// Damages the enemy and returns true when the hit kills it. A critical roll multiplies damage
	/// and the result is truncated to int, for example 3 times 1.5 gives 4. Extra damage past the
	/// shield carries into Health: ShieldHealth 3 and damage 5 leave ShieldHealth at -2, so Health
	/// loses 2. A survivor is knocked back and flashes; a kill spawns an effect of a type chosen by
	/// dieState and enters dieState.
	/// </summary>
	public bool GetHit(States dieState)
	{
		bool criticalHit = UnityEngine.Random.Range(0f, 1f) < PlayerScript.CriticalKillOdds;
		int damage = (int)(PlayerScript.GetAttackDamage() * (criticalHit ? PlayerScript.CriticalDamageMultiplier : 1));

		if (ShieldHealth > 0)
		{
			PlayerScript.SpawnAttackPFX(GetAttackPFXPos(dieState), Player.AttackPFXTypes.Shield);
			
			ShieldHealth -= damage;
			if (ShieldHealth <= 0)
			{
				Health += ShieldHealth;
				ShieldHealth = 0;
				ShieldScript.DetachAndFlyAway(new Vector3(0, 10, 0));
				
				AudioController.Play("Knockback_RemoveShield");
			}
			else
			{
				ShieldScript.PlayBulletSparksPFX();
			}
		}
		else
		{
			Health -= damage;
		}
		
		if (Health > 0)
		{
			SetState(States.KnockedBack);
			StartCoroutine(Flash());
			AddComboKill(criticalHit);
			return false;
		}
		else
		{
			// don't spawn Regular PFX if critical
			Player.AttackPFXTypes pfxType;
			if (dieState == States.ShotOnTrack)
			{
				pfxType = Player.AttackPFXTypes.ShootOnTrack;
			}
			else if (dieState == States.ShotInCover)
			{
				pfxType = Player.AttackPFXTypes.ShootCover;
			}
			else if (criticalHit)
			{
				pfxType = Player.AttackPFXTypes.Critical;
			}
			else
			{
				pfxType = Player.AttackPFXTypes.Regular;
			}
			PlayerScript.SpawnAttackPFX(GetAttackPFXPos(dieState), pfxType);
			Combo.instance.RegisterHit(criticalHit ? Combo.HitTypes.CriticalHit : Combo.HitTypes.RegularKill);
			SetState(dieState);
			return true;
		}
	}
	
	/// <summary>
	/// A critical hit also spawns a critical effect at the general hit locator before the combo is
	/// counted.
	/// </summary>
	private void AddComboKill(bool isCritical)
	{
		if (isCritical)
		{
			PlayerScript.SpawnAttackPFX(GetAttackPFXPos(States.KnockedBack), Player.AttackPFXTypes.Critical);
			Combo.instance.RegisterHit(Combo.HitTypes.CriticalHit);
		}
		else
		{
			Combo.instance.RegisterHit(Combo.HitTypes.RegularHit);
		}
	}
	
	/// <summary>
	/// Maps each death state to its directional hit locator; every other state, knockback included,
	/// uses the general HitLocator.
	/// </summary>
	private Transform GetAttackPFXPos(States dieState)
	{
		if (HitLocatorScript == null)
		{
			throw new UnityException("Could not find EnemyHitPFXLocators component attached to '" + gameObject.name + "' or its child art prefab '" + ChildPrefab.gameObject.name + "'");
		}
		
		switch (dieState)
		{
		case States.Tripped:
			return HitLocatorScript.HitDownLocator;
		case States.HitLeft:
			return HitLocatorScript.HitLeftLocator;
		case States.HitRight:
			return HitLocatorScript.HitRightLocator;
		case States.HitUp:
			return HitLocatorScript.HitUpLocator;
		default:
			return HitLocatorScript.HitLocator;
		}
	}
	
	/// <summary>
	/// Marking the enemy PlayerPassed is what makes IsAlive false from now on. The weapon impact
	/// sound depends on the player's current weapon, and other weapons play none. The enemy's
	/// weapon is hidden and collision is turned off.
	/// </summary>
	private void OnKilled()
	{
		SetOnTrackStatus(OnTrackStatuses.PlayerPassed);
		
		GameStats.Add(GameStats.Ints.Kills, 1);
		
		if (Config.EnemyType == EnemyConfig.EnemyTypes.Culebra)
		{
			AudioController.Play("Null");
		}
		else
		{
			AudioController.Play("E_Cover_Death");
		}
		switch(Player.Instance.CurrentWeapon)
		{
		case Weapon.WeaponNames.Katana:
			AudioController.Play("Wep_Katana_Impact");
			break;
		case Weapon.WeaponNames.Machete:
			AudioController.Play("Wep_Katana_Impact");
			break;
		case Weapon.WeaponNames.Dagger:
			AudioController.Play("E_Impact_Gib");
			break;
		case Weapon.WeaponNames.Stake:
			AudioController.Play("E_Impact_Gib");
			break;
		default:
			break;
		}
		DisableChildObjects();
		SetCollidable(false);
	}
	
	private void DisableChildObjects()
	{
		if (MyWeapon != null)
		{
			MyWeapon.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Swaps every skinned renderer to FlashMaterial for FlashDuration seconds, then restores the
	/// cached materials by index, but only if Health is still above zero at that point.
	/// </summary>
	IEnumerator Flash()
	{
		for (int i=0; i<SkinnedRenderers.Length; i++)
		{
			SkinnedRenderers[i].material = FlashMaterial;
		}
		yield return new WaitForSeconds(FlashDuration);
		if (Health > 0)
		{
			for (int i=0; i<SkinnedRenderers.Length; i++)
			{
				SkinnedRenderers[i].material = OrigMaterials[i];
			}
		}
	}
	
	public void Shot()
	{
		SetState(States.ShotInCover);
	}
	
	/// <summary>
	/// Enabling places the hitbox one spline spacing ahead of, to the left of, or to the right of
	/// the enemy, depending on the current melee state, so State must already be a melee state or
	/// an exception is thrown. Disabling only deactivates it.
	/// </summary>
	private void SetMeleeCollider(bool enabled)
	{
		if (enabled)
		{
			Vector3 pos = Vector3.zero;
			switch (State)
			{
			case States.MeleeingForwards:
				pos.z = SplineNetwork.defaultDistanceBetweenSplines;
				break;
			case States.MeleeingLeft:
				pos.x = -SplineNetwork.defaultDistanceBetweenSplines;
				break;
			case States.MeleeingRight:
				pos.x = SplineNetwork.defaultDistanceBetweenSplines;
				break;
			default:
				throw new UnityException("Unhandled enemy State " + State + " for positioning Melee Collider");
			}
			MeleeCollider.transform.localPosition = pos;
		}
		
		MeleeCollider.SetActive(enabled);
	}
	
	void Update()
	{
		switch (State)
		{
		case States.Idle:
		case States.Disabled:
			if (IsAwake())
			{
				CheckForMeleeingPlayer();
			}
			break;
		case States.WaitBeforeRunning:
			// State timers compare against Time.fixedTime, the same clock SetState stamps into
			// StateStartTime.
			if (Time.fixedTime - StateStartTime > PreRunDelay)
			{
				SetState(States.Running);
			}
			break;
		case States.Running:
			UpdateRunning();
			CheckForMeleeingPlayer();
			break;
		case States.Tripped:
		case States.HitLeft:
		case States.HitRight:
		case States.HitUp:
		case States.DeathBySpecialWeapon:
			// Velocity is multiplied by the friction factor once per frame, so the slide fades out
			// over time; for example, a factor of 0.9 leaves about 35% of the speed after 10
			// frames.
			ChildPrefab.transform.localPosition += KnockBackVelocity * Time.deltaTime;
			KnockBackVelocity *= PlayerScript.EnemyKnockBackFrictionDying;
			break;
		case States.KnockedBack:
			MyTrans.position += KnockBackVelocity * Time.deltaTime;
			KnockBackVelocity *= PlayerScript.EnemyKnockBackFrictionHurt;
			// The threshold is compared against the squared speed. Once below it, the enemy
			// becomes collidable again and runs on, or goes Idle if RunSpeed is zero.
			if (KnockBackVelocity.sqrMagnitude < PlayerScript.EnemyKnockBackStopThreshold)
			{
				SetCollidable(true);
				SetState(RunSpeed != 0 ? States.Running : States.Idle);
			}
			break;
		case States.MeleeingForwards:
		case States.MeleeingLeft:
		case States.MeleeingRight:
			// stops at player, so goes back to idle there; don't stay in melee state though, so player can react by releasing jump button
			break;
		case States.CoverDuck:
			if (Time.fixedTime > StateStartTime + CoverStateDuration)
			{
				SetState(States.CoverEmerging);
			}
			break;
		case States.CoverStanding:
			RotateTowards(PlayerScript.MyTrans.position);
			if (Time.fixedTime > StateStartTime + CoverStateDuration)
			{
				DuckOrShoot();
			}
			break;
		case States.CoverShooting:
			RotateTowards(PlayerScript.MyTrans.position);
			if (Time.fixedTime > CoverShotFinishTime)
			{
				// Each shot ends when CoverShotFinishTime passes. Re-entering CoverShooting
				// restamps the start time and draws a new delay, so a burst of 3 fires three timed
				// shots before standing or reloading.
				CoverShotsInARowLeft--;
				if (CoverShotsInARowLeft > 0)
				{
					SetState(States.CoverShooting);
				}
				else if (CoverDuckBetweenShots)
				{
					SetState(States.CoverStanding);
				}
				else
				{
					SetState(States.CoverReloading);
				}
			}
			break;
		case States.CoverReloading:
			if (Time.fixedTime > StateStartTime + CoverStateDuration)
			{
				SetState(States.CoverPreShoot);
			}
			break;
		case States.CoverHurt:
			// The hurt duration is looked up from the difficulty each frame rather than stored
			// when the state starts.
			if (Time.fixedTime > StateStartTime + GetDifficultyValue(GameSettings.Instance.CoverEnemyHurtDuration))
			{
				CoverHurtFinished();
			}
			break;
		case States.HitByChainsaw:
			// While the player still has the special weapon, the enemy is pinned to the weapon's
			// attack point; when the stick time runs out, the knockback death follows.
			if (PlayerScript.HasSpecialWeapon())
			{
				MyTrans.position = PlayerScript.GetSpecialWeaponAttackPos();
			}
			if (Time.fixedTime > StateStartTime + GameSettings.Instance.EnemyChainsawStickDuration)
			{
				SetState(States.DeathBySpecialWeapon);
			}
			break;
		case States.HitByStakehammer:
			if (PlayerScript.HasSpecialWeapon())
			{
				MyTrans.position = PlayerScript.GetSpecialWeaponAttackPos();
			}
			if (Time.fixedTime > StateStartTime + GameSettings.Instance.EnemyStakehammerStickDuration)
			{
				SetState(States.DeathBySpecialWeapon);
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Subclasses can override this to change what happens after a cover flinch; by default the
	/// enemy goes back into the duck-or-shoot cycle.
	/// </summary>
	protected virtual void CoverHurtFinished()
	{
		DuckOrShoot();
	}

	private void DuckOrShoot()
	{
		if (CoverDuckBetweenShots)
		{
			// An enemy that is already ducking or ducked is not sent into ducking again.
			if (State != States.CoverDucking && State != States.CoverDuck)
			{
				SetState(States.CoverDucking);
			}
		}
		else
		{
			SetState(States.CoverPreShoot);
		}
	}

	private void StartShooting()
	{
		// Random.Range with int bounds excludes the upper bound, so a maximum of 3 gives bursts of
		// 1, 2 or 3 shots.
		CoverShotsInARowLeft = UnityEngine.Random.Range(1, GameSettings.Instance.CoverEnemyMaxShotsInARow + 1);
		SetState(States.CoverShooting);
	}

	/// <summary>
	/// The target's direction is turned into an angle relative to the enemy's facing. With a yaw of
	/// 0 and the player at (+1, 0, +1), the angle is 45, the relative angle is -45, and the enemy
	/// melees right. Anything within 5 degrees either side gives a forward melee.
	/// </summary>
	private void CheckForMeleeingPlayer()
	{
		if (!MeleeWhenNearPlayer)
		{
			return;
		}

		Vector3 diff;
		if (!MeleeDone && PlayerScript.IsWithinEnemysAttackRange(MyTrans.position, out diff))
		{
			float angle = Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;
			float relativeAngle = -Mathf.DeltaAngle(MyTrans.eulerAngles.y, angle); // minus as in Unity an object with Y rotation = 20 is rotating left
			
			if (relativeAngle < -5)
			{
				SetState(States.MeleeingRight);
			}
			else if (relativeAngle > 5)
			{
				SetState(States.MeleeingLeft);
			}
			else
			{
				SetState(States.MeleeingForwards);
			}
		}
	}
	
	protected virtual void UpdateRunning()
	{
		RunForward1Frame();
	}
	
	/// <summary>
	/// The enemy turns only around Y, by the remaining angle times TurnSpeedMult times the delta
	/// time: a 30 degree gap with a multiplier of 10 at 0.02 seconds turns it 6 degrees this frame.
	/// Gaps of 0.5 degrees or less are ignored to prevent jitter.
	/// </summary>
	protected void RotateTowards(Vector3 target)
	{
		Vector3 diff = target - MyTrans.position;
		float angle = Mathf.Atan2(diff.x, diff.z) * Mathf.Rad2Deg;
		
		// if Player crosses on other side, switch over, so don't spiral all the way around
		angle = Utils.WrapAngleTowards(angle, EulerAngles.y);
		
		var angleChange = angle - EulerAngles.y;
		if (Mathf.Abs(angleChange) > 0.5f)
		{
			EulerAngles.y += angleChange * TurnSpeedMult * Time.deltaTime;
		}

		// Writing the full cached EulerAngles back keeps X and Z at their PostAwake values.
		MyTrans.eulerAngles = EulerAngles;
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
	}
	
	/// <summary>
	/// Ends the duck animation; from here Update counts CoverStateDuration before the enemy
	/// emerges.
	/// </summary>
	public void CoverDuckingFinished()
	{
		SetState(States.CoverDuck);
	}
	
	/// <summary>
	/// Collision comes back only once the enemy is fully standing again, because CoverDucking
	/// turned it off.
	/// </summary>
	public void CoverEmergingFinished()
	{
		SetCollidable(true);
		SetState(States.CoverPreShoot);
	}
	
	/// <summary>
	/// The player is told about the shot even when the enemy has no weapon.
	/// </summary>
	public void CoverShootGun()
	{
		if (MyWeapon != null)
		{
			MyWeapon.Attack();
		}
		Player.Instance.CoverEnemyJustShot();
	}
	
	/// <summary>
	/// Marking the melee as done stops CheckForMeleeingPlayer from starting another melee, and the
	/// hitbox is turned off before the enemy goes back to Idle.
	/// </summary>
	public void MeleeFinished()
	{
		MeleeDone = true;
		SetMeleeCollider(false);
		SetState(States.Idle);
	}
	
	/// <summary>
	/// A new burst length is chosen each time the pre-shoot ends, so burst sizes vary from one
	/// cover cycle to the next.
	/// </summary>
	public void CoverPreShootFinished()
	{
		StartShooting();
	}

	public void StartCameraShake()
	{
		PlayerCamera.Instance.StartCameraShake(GameSettings.Instance.EnemyAnimCameraShake);
	}
}
