// Stand-in for the Unity player on a phone: builds placeholder on-track prefabs (enemies, pickups, weapon pickups, obstacles, traps, triggers) and the patterns that place them, with hitboxes and animation events, no art.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class Combat
{
	// Layers the player's raycasts look at: CollideWithPlayer (collision, platforms, running shots), Shootable (collision,
	// running shots), Pickups (collision only)
	public const int LayerCollideWithPlayer = (int)Layers.CollideWithPlayer;
	public const int LayerShootable = (int)Layers.Shootable;
	public const int LayerPickups = (int)Layers.Pickups;

	// ---------------------------------------------------------------- scene-side prefabs (GameSettings' inspector)

	// GameSettings.EnemyMeleeColliderPrefab: the box an attacking enemy swings into the player's way (OnTrackEnemy moves it
	// a lane ahead or to the side and switches it on and off)
	public static GameObject EnemyMeleeCollider()
	{
		return Prefabs.Get("EnemyMeleeCollider", () =>
		{
			GameObject go = new GameObject("EnemyMeleeCollider");
			Box(go, LayerCollideWithPlayer, new Vector3(0f, 1f, 0f), new Vector3(1f, 2f, 0.5f));
			return go;
		});
	}

	// WeaponInfo.OnTrackPickupArt: the weapon lying on the track
	public static GameObject WeaponPickupArt(Weapon.WeaponNames weapon)
	{
		string name = "PU_" + weapon;
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Box(go, LayerPickups, new Vector3(0f, 1f, 0f), new Vector3(0.8f, 2f, 0.8f));
			return go;
		});
	}

	// The character rigs' attack clips: a tap's "Attack1"/"Attack2" fires the ranged weapon in one hand or the other
	// (each handler checks that its weapon is the current one); the melee swings play the slash effects. A weapon's
	// start-up and finish play to their end (their events put the player back to running): the running moves a swipe or
	// tap starts meanwhile wait for them.
	public static void CharacterClips(Animator anim)
	{
		string[] runningMoves = { "Attack1", "Attack2", "Jump", "Slide", "SwipeLeft", "SwipeRight",
			"MeleeLeft_Start", "MeleeLeft", "MeleeRight_Start", "MeleeRight", "MeleeUp" };
		anim.HoldTriggers("WeaponStartup", runningMoves);
		anim.HoldTriggers("WeaponFinished", runningMoves);
		anim.AddClip("Attack1", 0.1f, "Relay:AttackPistolL", "Relay:AttackFlintlockL", "Relay:AttackCrossbowA",
			"Relay:AttackShotgunA", "Relay:AttackAssaultRifleA", "Relay:AttackGatlingGunA");
		anim.AddClip("Attack2", 0.1f, "Relay:AttackPistolR", "Relay:AttackFlintlockR", "Relay:AttackCrossbowB",
			"Relay:AttackShotgunB", "Relay:AttackAssaultRifleB", "Relay:AttackGatlingGunB");
		anim.AddClip("MeleeLeft", 0.3f, "Relay:FX_AttackLeft");
		anim.AddClip("MeleeRight", 0.3f, "Relay:FX_AttackRight");
		anim.AddClip("MeleeUp", 0.3f, "Relay:FX_AttackUp");
	}

	// ---------------------------------------------------------------- art prefabs (ObjectWithPrefab.OnTrackPrefab)

	// An enemy: EnemyConfig, hit locators, a health-bar locator, a shootable body, an Animator whose melee clips end
	// with MeleeFinished (relayed to the OnTrackEnemy) and whose intro clips give the wait before running.
	public static GameObject EnemyArt(string name, EnemyConfig.EnemyTypes type, bool shield)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Build.Add<EnemyConfig>(go).EnemyType = type;
			Animator anim = Build.Add<Animator>(go);
			Build.Add<AnimationEventRelay>(go);
			foreach (string melee in new[] { "MeleeForwards", "MeleeLeft", "MeleeRight" })
				anim.AddClip(melee, 0.6f, "Relay:StartCameraShake", "Relay:MeleeFinished");
			foreach (string intro in new[] { "Fall", "FromLeft", "FromRight", "FromLeftSlide", "FromRightSlide" })
				anim.AddClip("Intro_" + intro, 0.8f);
			anim.AddClip("Intro_Alive_FirstFrame", 0.05f);

			EnemyHitPFXLocators locators = Build.Add<EnemyHitPFXLocators>(go);
			locators.HitLocator = Locator(go, "HitLocator", new Vector3(0f, 1.2f, 0f));
			locators.HitUpLocator = Locator(go, "HitUpLocator", new Vector3(0f, 1.6f, 0f));
			locators.HitDownLocator = Locator(go, "HitDownLocator", new Vector3(0f, 0.3f, 0f));
			locators.HitLeftLocator = Locator(go, "HitLeftLocator", new Vector3(-0.3f, 1.2f, 0f));
			locators.HitRightLocator = Locator(go, "HitRightLocator", new Vector3(0.3f, 1.2f, 0f));
			Build.Add<EnemyIconLocator>(Locator(go, "HealthBarLocator", new Vector3(0f, 2.2f, 0f)).gameObject).IconType = EnemyIconLocator.IconTypes.HealthBar;
			Box(go, LayerShootable, new Vector3(0f, 1f, 0f), new Vector3(0.9f, 2f, 0.9f));

			if (shield)
			{
				GameObject shieldGo = Build.Child(go, "Shield");
				shieldGo.transform.localPosition = new Vector3(0f, 1f, 0.4f);
				EnemyShield enemyShield = Build.Add<EnemyShield>(shieldGo);
				Build.Set(enemyShield, "BulletSparksPrefab", Prefabs.Particles("PFX_BulletSparks"));
				Build.Set(enemyShield, "BulletSparksLocator", Build.Child(shieldGo, "BulletSparksLocator").transform);
			}
			return go;
		});
	}

	// A coin or a health pack floating over the lane
	public static GameObject PickupArt(string name)
	{
		return Art(name, LayerPickups, new Vector3(0f, 1f, 0f), new Vector3(0.8f, 2f, 0.8f));
	}

	// A box of scenery on the player's collision layer, with an Animator holding the given clips (none: no Animator)
	public static GameObject Art(string name, int layer, Vector3 center, Vector3 size, params string[] clips)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Box(go, layer, center, size);
			if (clips.Length > 0)
			{
				Animator anim = Build.Add<Animator>(go);
				foreach (string clip in clips)
					anim.AddClip(clip, 1f);
			}
			return go;
		});
	}

	// ---------------------------------------------------------------- on-track objects (children of a pattern)

	// An enemy in a lane (-1 left, 0 middle, 1 right) z metres into the kit, facing the player; RunSpeed 0 stands still
	public static T Enemy<T>(GameObject pattern, int lane, float z, float runSpeed = 2f, bool shield = false) where T : OnTrackEnemy
	{
		GameObject go = Levels.Place(pattern, "Enemy", lane, z);
		go.transform.localEulerAngles = new Vector3(0f, 180f, 0f);
		T enemy = Build.Add<T>(go,
			"ReactDistance", OnTrack.Ranges.Distances.Short,
			"ReactAreaWidth", ActionAreaWidths.ThreeLanes,
			"RunSpeed", runSpeed);
		enemy.OnTrackPrefab = shield ? EnemyArt("CH_Culebra_Shield", EnemyConfig.EnemyTypes.Culebra, true)
			: EnemyArt("CH_Culebra", EnemyConfig.EnemyTypes.Culebra, false);
		if (shield)
			enemy.ShieldHealth = 20;
		return enemy;
	}

	public static OnTrackEnemy Enemy(GameObject pattern, int lane, float z, float runSpeed = 2f)
	{
		return Enemy<OnTrackEnemy>(pattern, lane, z, runSpeed);
	}

	// An enemy that appears (Intro_Alive_FirstFrame) when the player comes near and runs to meet the player at its spot
	public static OnTrackEnemyRunMeetPlayerAtPos EnemyMeetingPlayer(GameObject pattern, int lane, float z)
	{
		OnTrackEnemyRunMeetPlayerAtPos enemy = Enemy<OnTrackEnemyRunMeetPlayerAtPos>(pattern, lane, z, 12f);
		Build.Set(enemy, "SpawnState", Enum.Parse(Build.Get(enemy, "SpawnState").GetType(), "Alive_FirstFrame"));
		enemy.OnTrackPrefab = EnemyArt("CH_Bandit", EnemyConfig.EnemyTypes.Human, false);
		return enemy;
	}

	public static OnTrackPickup Coin(GameObject pattern, int lane, float z)
	{
		OnTrackPickup coin = Build.Add<OnTrackPickup>(Levels.Place(pattern, "Coin", lane, z));
		coin.type = Player.CollideReactions.PickedUpBasicCurrency;
		coin.OnTrackPrefab = PickupArt("PU_Coin");
		return coin;
	}

	// A row of coins, one every 3 m
	public static void Coins(GameObject pattern, int lane, float z, int count)
	{
		for (int i = 0; i < count; i++)
			Coin(pattern, lane, z + i * 3f);
	}

	public static OnTrackPickup Health(GameObject pattern, int lane, float z)
	{
		OnTrackPickup health = Build.Add<OnTrackPickup>(Levels.Place(pattern, "Health", lane, z));
		health.type = Player.CollideReactions.PickedUpHealth;
		health.OnTrackPrefab = PickupArt("PU_Health");
		return health;
	}

	// A weapon pickup: a random one of the selected weapons (OnTrackWeapon), or the one given (OnTrackSpecifiedWeapon).
	// The art comes from WeaponInfo.OnTrackPickupArt, so OnTrackPrefab stays unset.
	public static OnTrackWeapon WeaponPickup(GameObject pattern, int lane, float z, Weapon.WeaponNames weapon = Weapon.WeaponNames.None)
	{
		GameObject go = Levels.Place(pattern, "Weapon", lane, z);
		if (weapon == Weapon.WeaponNames.None)
			return Build.Add<OnTrackWeapon>(go);
		OnTrackSpecifiedWeapon specified = Build.Add<OnTrackSpecifiedWeapon>(go);
		Build.Set(specified, "Weapon", weapon);
		return specified;
	}

	// A crate that breaks when slid into, and hurts otherwise
	public static OnTrackBreakable Breakable(GameObject pattern, int lane, float z)
	{
		OnTrackBreakable crate = Build.Add<OnTrackBreakable>(Levels.Place(pattern, "Crate", lane, z));
		crate.OnTrackPrefab = Art("Crate_Breakable", LayerCollideWithPlayer, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 0.6f));
		return crate;
	}

	// A low car roof, 10 m long: landing on it bounces the player up; running into its side hurts
	public static OnTrackBounceUp BounceUp(GameObject pattern, int lane, float z)
	{
		OnTrackBounceUp car = Build.Add<OnTrackBounceUp>(Levels.Place(pattern, "Car", lane, z));
		car.OnTrackPrefab = Art("Car_BounceUp", LayerCollideWithPlayer, new Vector3(0f, 0.3f, 5f), new Vector3(1.2f, 0.6f, 10f));
		return car;
	}

	// A 1 m high platform, 12 m long: jumped onto, the player runs along its top; run into, it bumps the player a lane
	public static OnTrackRunAlongTop Platform(GameObject pattern, int lane, float z)
	{
		OnTrackRunAlongTop platform = Build.Add<OnTrackRunAlongTop>(Levels.Place(pattern, "Platform", lane, z));
		platform.OnTrackPrefab = Art("Platform_RunAlongTop", LayerCollideWithPlayer, new Vector3(0f, 0.5f, 6f), new Vector3(1.2f, 1f, 12f));
		return platform;
	}

	// A pit, 3 m long: falling in kills (the player drops 5 m); an invincible player is moved to a free lane
	public static OnTrackInstantDeath Pit(GameObject pattern, int lane, float z)
	{
		OnTrackInstantDeath pit = Build.Add<OnTrackInstantDeath>(Levels.Place(pattern, "Pit", lane, z),
			"PlayerDropDistance", 5f);
		pit.InvincibleBehaviour = OnTrackInstantDeath.InvincibleBehaviours.ChangeLane;
		pit.OnTrackPrefab = Art("Pit_InstantDeath", LayerCollideWithPlayer, new Vector3(0f, 0f, 1.5f), new Vector3(1.2f, 0.4f, 3f));
		return pit;
	}

	// A stomper over the lane that comes down, waits and rises again (OnTrackMovingTrap moves its art)
	public static OnTrackMovingTrap Stomper(GameObject pattern, int lane, float z)
	{
		OnTrackMovingTrap trap = Build.Add<OnTrackMovingTrap>(Levels.Place(pattern, "Stomper", lane, z),
			"MovementType", OnTrackMovingTrap.MovementTypes.StompDown);
		trap.OnTrackPrefab = Art("Trap_Stomper", LayerCollideWithPlayer, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 1f));
		return trap;
	}

	// A gate that swings shut ("Trigger") when the player comes within the short range, and hurts who runs into it
	public static OnTrackAnimatingBlocker Gate(GameObject pattern, int lane, float z)
	{
		OnTrackAnimatingBlocker gate = Build.Add<OnTrackAnimatingBlocker>(Levels.Place(pattern, "Gate", lane, z));
		gate.OnTrackPrefab = Art("Blocker_Gate", LayerCollideWithPlayer, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 0.3f), "Trigger");
		return gate;
	}

	// A sign over the track that falls ("Fall") when the player runs under it
	public static OnTrackTriggerAnimation FallingSign(GameObject pattern, float z)
	{
		OnTrackTriggerAnimation sign = Build.Add<OnTrackTriggerAnimation>(Levels.Place(pattern, "Sign", 0, z));
		sign.AnimationName = "Fall";
		sign.OnTrackPrefab = Art("Sign_Falling", LayerCollideWithPlayer, new Vector3(0f, 1f, 0f), new Vector3(5f, 2f, 0.3f), "Fall");
		return sign;
	}

	// A tripwire across the lanes that wakes the given OnTrack (OnTrackTriggerOtherOnTrack)
	public static OnTrackTriggerOtherOnTrack Tripwire(GameObject pattern, float z, OnTrack target)
	{
		GameObject go = Levels.Place(pattern, "Tripwire", 0, z);
		Box(go, LayerCollideWithPlayer, new Vector3(0f, 1f, 0f), new Vector3(5f, 2f, 0.3f));
		OnTrackTriggerOtherOnTrack wire = Build.Add<OnTrackTriggerOtherOnTrack>(go);
		Build.Set(wire, "OnTrackToSignalOnFinish", target);
		return wire;
	}

	// An enemy waiting beside the track at z (right of the lanes, still over the kit's ground, where the kit keeps its
	// on-track objects) that, once woken by a signal, runs into the lane 3 m nearer and stands there. Its path (a child the
	// enemy moves beside itself on Awake) sits on that spot, unrotated, so that a mirrored kit's flip moves it too.
	public static OnTrackEnemyCover Ambusher(GameObject pattern, int lane, float z)
	{
		GameObject go = Levels.Place(pattern, "Ambusher", 2, z);
		go.transform.localEulerAngles = new Vector3(0f, 270f, 0f);
		GameObject path = Build.Child(go, "Path");
		path.transform.position = new Vector3(lane * SplineNetwork.defaultDistanceBetweenSplines, 0f, z - 3f);
		path.transform.rotation = Quaternion.identity;
		Build.Child(path, "Point_0");
		OnTrackEnemyCover enemy = Build.Add<OnTrackEnemyCover>(go,
			"RunSpeed", 8f,
			"ChildPath", path.transform);
		enemy.OnTrackPrefab = EnemyArt("CH_Culebra", EnemyConfig.EnemyTypes.Culebra, false);
		return enemy;
	}

	// ---------------------------------------------------------------- pattern pieces

	// The same weapon pickup in every lane (None: a random one of the selected weapons in each)
	public static void WeaponsAcross(GameObject pattern, float z, Weapon.WeaponNames weapon = Weapon.WeaponNames.None)
	{
		for (int lane = -1; lane <= 1; lane++)
			WeaponPickup(pattern, lane, z, weapon);
	}

	// Enemies standing in a row in one lane, gap metres apart
	public static void EnemyRow(GameObject pattern, int lane, float z, int count, float gap)
	{
		for (int i = 0; i < count; i++)
			Enemy(pattern, lane, z + i * gap, 0f);
	}

	// ---------------------------------------------------------------- the screen

	// During a run: this run's counts (GameStats) that the HUD has no text for, and what the player sees of the track:
	// the on-track objects still in play up to 40 m ahead, nearest first, with their lane relative to the player's
	// ("your lane", "1 lane left", ...)
	public static void Screen(StringBuilder text)
	{
		Player player = Player.Instance;
		if (player == null || HUD.Instance == null || !HUD.Instance.gameObject.activeInHierarchy)
			return;
		List<string> counts = new List<string>();
		foreach (GameStats.Ints stat in Enum.GetValues(typeof(GameStats.Ints)))
		{
			if (stat != GameStats.Ints.CoinsCollected && GameStats.GetThisRun(stat) != 0)
				counts.Add(stat + " " + GameStats.GetThisRun(stat));
		}
		if (counts.Count > 0)
			text.AppendLine("this run: " + string.Join(", ", counts));
		Transform me = player.transform;
		float height = me.position.y - player.FollowSplineScript.CurrentNode.transform.position.y;
		if (height > 0.05f)
			text.AppendLine("you: " + height.ToString("0.0", CultureInfo.InvariantCulture) + " m above the track");
		List<KeyValuePair<float, string>> seen = new List<KeyValuePair<float, string>>();
		foreach (OnTrack onTrack in UnityEngine.Object.FindObjectsOfType<OnTrack>())
		{
			if (!onTrack.gameObject.activeInHierarchy || !Collidable(onTrack))
				continue;
			Vector3 delta = onTrack.transform.position - me.position;
			float ahead = Vector3.Dot(delta, me.forward);
			if (ahead < 0f || ahead > 40f)
				continue;
			int lanes = Mathf.RoundToInt(Vector3.Dot(delta, me.right) / SplineNetwork.defaultDistanceBetweenSplines);
			string lane = lanes == 0 ? "your lane" : Math.Abs(lanes) + (Math.Abs(lanes) == 1 ? " lane " : " lanes ") + (lanes < 0 ? "left" : "right");
			seen.Add(new KeyValuePair<float, string>(ahead, Describe(onTrack) + " " + ahead.ToString("0", CultureInfo.InvariantCulture) + " m, " + lane));
		}
		if (seen.Count == 0)
			return;
		seen.Sort((a, b) => a.Key.CompareTo(b.Key));
		List<string> items = new List<string>();
		for (int i = 0; i < seen.Count && i < 8; i++)
			items.Add(seen[i].Value);
		text.AppendLine("ahead: " + string.Join("; ", items));
	}

	static bool Collidable(OnTrack onTrack)
	{
		foreach (Collider collider in onTrack.GetComponentsInChildren<Collider>())
		{
			if (collider.enabled)
				return true;
		}
		return false;
	}

	static string Describe(OnTrack onTrack)
	{
		string name = onTrack.gameObject.name.Replace("(Clone)", string.Empty);
		OnTrackWeapon weapon = onTrack as OnTrackWeapon;
		if (weapon != null)
			return name + " " + weapon.WeaponName;
		OnTrackEnemy enemy = onTrack as OnTrackEnemy;
		if (enemy != null && enemy.ShieldHealth > 0)
			return name + " (shield)";
		return name;
	}

	// ---------------------------------------------------------------- helpers

	static BoxCollider Box(GameObject go, int layer, Vector3 center, Vector3 size)
	{
		go.layer = layer;
		BoxCollider box = Build.Add<BoxCollider>(go);
		box.center = center;
		box.size = size;
		return box;
	}

	static Transform Locator(GameObject parent, string name, Vector3 position)
	{
		Transform t = Build.Child(parent, name).transform;
		t.localPosition = position;
		return t;
	}
}
