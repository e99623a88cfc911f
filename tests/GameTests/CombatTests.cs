// J11-J17: melee, combo, shooting, weapons, coins and health, obstacles, damage and death, each played through the Play
// button with the player's swipes and taps against on-track objects the level's patterns place ahead.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class CombatTests
{
	// Boots to the main menu, makes first the first endless kit's pattern and then every later kit's, and presses Play.
	// Weapon pickups always appear (the designers' spawn odds set to 1), so that a test need not wait for them.
	static GameBoot Play(Track track, Action beforePlay = null)
	{
		GameBoot game = new GameBoot();
		PlayerPrefs.SetInt("FTUETutorialFinished", 1);
		game.Boot();
		GameSettings.Instance.WeaponSpawnProbability = 1f;
		if (beforePlay != null)
			beforePlay();
		UnityEngine.Random.InitState(3);
		Assert.True(Commands.Click("Button_Play"));
		return game;
	}

	// Runs frames until the condition holds (false if it did not within maxSeconds of game time)
	static bool RunUntil(Func<bool> condition, float maxSeconds = 20f)
	{
		for (float t = 0f; t < maxSeconds; t += Engine.FrameStep)
		{
			if (condition())
				return true;
			Engine.Frame();
		}
		return condition();
	}

	static Player Me { get { return Player.Instance; } }

	static float Ahead(Component c)
	{
		return c.transform.position.z - Me.transform.position.z;
	}

	// The nearest living enemy in front of the player
	static OnTrackEnemy NextEnemy()
	{
		return UnityEngine.Object.FindObjectsOfType<OnTrackEnemy>().Where(e => e.IsAlive() && Ahead(e) > 0f).OrderBy(Ahead).FirstOrDefault();
	}

	// Runs until the next enemy is within distance metres, and returns it
	static OnTrackEnemy EnemyWithin(float distance)
	{
		Assert.True(RunUntil(() => NextEnemy() != null && Ahead(NextEnemy()) < distance));
		return NextEnemy();
	}

	static string MainState { get { return Build.Get(Me, "MainState").ToString(); } }

	static int Stat(GameStats.Ints stat)
	{
		return GameStats.GetThisRun(stat);
	}

	[Fact]
	public void J11_SwipesTapAndSlideHitEnemiesWithTheMeleeWeaponAndEnemiesRunAtThePlayerAndAttack()
	{
		using (Track track = new Track("J11", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Katana); Combat.Enemy(p, -1, 25f); },
			p => { Combat.Enemy(p, 0, 12f); Combat.Enemy(p, 0, 27f); }))
		using (GameBoot game = Play(track))
		{
			Assert.True(RunUntil(() => Me.CurrentWeapon == Weapon.WeaponNames.Katana && MainState == "Running"));
			Assert.Contains("Weapon/WeaponAmount: " + WeaponStats.GetCurrentDurability(Weapon.WeaponNames.Katana), Commands.Screen());
			Assert.Equal(WeaponStats.GetCurrentCritical(Weapon.WeaponNames.Katana) * 0.01f, Me.CriticalKillOdds);

			// The enemy one lane over woke up and runs; a swipe towards it swings the Katana into it
			OnTrackEnemy enemy = EnemyWithin(5.5f);
			Assert.Equal("Running", Build.Get(enemy, "State").ToString());
			Commands.Swipe(enemy.transform.position.x < Me.transform.position.x ? "left" : "right");
			Assert.True(RunUntil(() => !enemy.IsAlive(), 1f));
			Assert.Equal(1, Stat(GameStats.Ints.MeleesSide));
			Assert.True(game.Logged("Upsight event Culebra_Kill.SideSwipe"));
			Commands.Swipe(Me.transform.position.x < 0f ? "right" : "left");

			// Swipe up, a tap (first person) and a slide at the enemies in the lane
			enemy = EnemyWithin(5.5f);
			Commands.Swipe("up");
			Assert.True(RunUntil(() => !enemy.IsAlive(), 0.2f));
			Assert.Equal(1, Stat(GameStats.Ints.MeleesUp));
			enemy = EnemyWithin(5.5f);
			Commands.Tap();
			Assert.False(enemy.IsAlive());
			Assert.True(game.Logged("Upsight event CeleubraKill.MeleeTap"));
			enemy = EnemyWithin(6f);
			Commands.Swipe("down");
			Assert.True(RunUntil(() => !enemy.IsAlive(), 1f));
			Assert.Equal(1, Stat(GameStats.Ints.MeleesDown));
			Assert.True(game.Logged("Upsight event Culebra_Kill.Slide"));
			Assert.Equal(4, Stat(GameStats.Ints.Kills));
			Assert.Contains("Weapon/WeaponAmount: " + (WeaponStats.GetCurrentDurability(Weapon.WeaponNames.Katana) - 4), Commands.Screen());

			// Left alone, the next one runs at the player and hits
			Assert.True(RunUntil(() => Stat(GameStats.Ints.DamageTaken) > 0));
			Assert.True(game.Logged("Upsight event Culebra_Kill.SwipeUp"));
			Assert.True(Me.CurrentHealth < 100);
		}
	}

	[Fact]
	public void J12_KillsInQuickSuccessionCountUpTheComboAndPayComboCoins()
	{
		using (Track track = new Track("J12", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Pistols); Combat.EnemyRow(p, 0, 22f, 3, 3f); },
			p => Combat.Enemy(p, 0, 29f, 0f)))
		using (GameBoot game = Play(track))
		{
			// Shoots every enemy that comes within 20 m until kills have died
			Func<int, float, bool> shootUntil = (kills, seconds) => RunUntil(() =>
			{
				if (NextEnemy() != null && Ahead(NextEnemy()) < 20f)
					Commands.Tap();
				return Stat(GameStats.Ints.Kills) == kills;
			}, seconds);
			int coins = Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins);
			EnemyWithin(20f);
			Assert.True(shootUntil(3, 4f));

			Assert.Contains("Combo/ComboCounter/ComboText: 3", Commands.Screen());
			int paid = Stat(GameStats.Ints.CoinsCollected);
			Assert.True(paid >= 5);
			Assert.Equal(coins + paid, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
			Assert.Contains("ComboCoinsText: +" + paid, Commands.Screen());

			// One kit on, a lone kill; the next one, three seconds after it, is no combo and pays nothing
			Assert.True(shootUntil(5, 10f));
			Assert.Equal(paid, Stat(GameStats.Ints.CoinsCollected));
		}
	}

	[Fact]
	public void J13_ATapShootsTheRangedWeaponAtTheEnemyInLineAndTheAmmoGoesDown()
	{
		using (Track track = new Track("J13", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Pistols); Combat.Enemy(p, 0, 28f, 0f); }))
		using (GameBoot game = Play(track))
		{
			int ammo = WeaponStats.GetCurrentAmmo(Weapon.WeaponNames.Pistols);
			Assert.True(RunUntil(() => Me.CurrentWeapon == Weapon.WeaponNames.Pistols && MainState == "Running"));
			OnTrackEnemy enemy = EnemyWithin(20f);
			Commands.Tap();
			Assert.True(RunUntil(() => !enemy.IsAlive(), 0.5f));
			Assert.Equal(1, Stat(GameStats.Ints.KillsShotWhileRunning));
			Assert.True(game.Logged("Upsight event Culebra.RangedKill"));
			Assert.Contains("Weapon/WeaponAmount: " + (ammo - 1), Commands.Screen());
		}
	}

	[Fact]
	public void J14_PickupsGiveWeaponsWhoseUsesRunOutToTheDefaultAndSpecialWeaponsKillInTheirArea()
	{
		using (Track track = new Track("J14",
			p => { Combat.WeaponsAcross(p, 2f, Weapon.WeaponNames.Chainsaw); Combat.Enemy(p, 0, 12f, 0f); Combat.WeaponsAcross(p, 17f, Weapon.WeaponNames.Stakehammer); Combat.Enemy(p, 0, 27f, 0f); },
			p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Pistols); Combat.WeaponsAcross(p, 12f, Weapon.WeaponNames.Flintlocks); }))
		using (GameBoot game = Play(track))
		{
			Assert.True(RunUntil(() => Stat(GameStats.Ints.KillsWithChainsaw) == 1));
			Assert.True(RunUntil(() => Stat(GameStats.Ints.KillsWithStakehammer) == 1));

			// Pistols (a default weapon), then Flintlocks: uses from WeaponStats on the HUD after the start-up
			Assert.True(RunUntil(() => Me.CurrentWeapon == Weapon.WeaponNames.Flintlocks && MainState == "Running"));
			Assert.Equal(4, Stat(GameStats.Ints.WeaponsCollected));
			int flintlocks = WeaponStats.GetCurrentAmmo(Weapon.WeaponNames.Flintlocks);
			Assert.Contains("Weapon/WeaponName: Flintlocks", Commands.Screen());
			Assert.Contains("Weapon/WeaponAmount: " + flintlocks, Commands.Screen());

			// Shot empty, the Pistols come back with their ammo
			Assert.True(RunUntil(() =>
			{
				Commands.Tap();
				return Me.CurrentWeapon != Weapon.WeaponNames.Flintlocks;
			}, 12f));
			Assert.Equal(Weapon.WeaponNames.Pistols, Me.CurrentWeapon);
			Assert.Contains("Weapon/WeaponName: Pistols", Commands.Screen());
			Assert.Contains("Weapon/WeaponAmount: " + WeaponStats.GetCurrentAmmo(Weapon.WeaponNames.Pistols), Commands.Screen());

			// With Double Ammo, a default weapon put back keeps the uses it had, not twice them
			Perks.Set(Perks.Types.DoubleAmmo, true);
			Me.SetWeapon(Weapon.WeaponNames.Flintlocks);
			Me.SetWeapon(Weapon.WeaponNames.None);
			Assert.Contains("Weapon/WeaponAmount: " + WeaponStats.GetCurrentAmmo(Weapon.WeaponNames.Pistols), Commands.Screen());
		}
		Perks.Reset();
	}

	[Fact]
	public void J15_CoinsAddCoinsAfterTheirFlyoutAndHealthRestoresHealth()
	{
		using (Track track = new Track("J15", p => { Levels.Obstacle(p, 0, 3f); Combat.Coins(p, 0, 10f, 3); Combat.Health(p, 0, 25f); }))
		using (GameBoot game = Play(track, () => RunUntil(() => Time.fixedTime > GameSettings.Instance.HealthMinSpawnTime + 1f)))
		{
			int coins = Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins);
			Assert.True(RunUntil(() => Me.CurrentHealth == 60));

			// The first coin's flyout is on its way: the coins come when it lands
			Assert.True(RunUntil(() => UnityEngine.Object.FindObjectsOfType<HUDPickupFlyout>().Length > 0));
			Assert.Equal(0, Stat(GameStats.Ints.CoinsCollected));
			Assert.True(RunUntil(() => Stat(GameStats.Ints.CoinsCollected) == 3 * GameSettings.Instance.CoinsFromPickup));
			Assert.Equal(coins + 30, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
			Assert.Contains("coins 30", Commands.Screen());

			Assert.True(RunUntil(() => Me.CurrentHealth == 80));
			Engine.Run(1f);
			Assert.Contains("HealthBar/Bar: bar 0.80", Commands.Screen());
		}
	}

	[Theory]
	[InlineData("Obstacle")]
	[InlineData("Crate")]
	[InlineData("Car")]
	[InlineData("Platform")]
	[InlineData("PlatformBeside")]
	[InlineData("Pit")]
	[InlineData("Stomper")]
	[InlineData("Gate")]
	[InlineData("Ambush")]
	[InlineData("Patrols")]
	public void J16_EachOnTrackKindReactsToThePlayer(string kind)
	{
		Action<GameObject> fill;
		switch (kind)
		{
			case "Obstacle": fill = p => Levels.Obstacle(p, 0, 15f); break;
			case "Crate": fill = p => Combat.Breakable(p, 0, 15f); break;
			case "Car": fill = p => Combat.BounceUp(p, 0, 15f); break;
			case "Platform": fill = p => Combat.Platform(p, 0, 15f); break;
			case "PlatformBeside": fill = p => Combat.Platform(p, -1, 12f); break;
			case "Pit": fill = p => Combat.Pit(p, 0, 15f); break;
			// Three in a row, 10 m apart: some are down whenever the player comes
			case "Stomper": fill = p => { Combat.Stomper(p, 0, 6f); Combat.Stomper(p, 0, 16f); Combat.Stomper(p, 0, 26f); }; break;
			case "Gate": fill = p => Combat.Gate(p, 0, 25f); break;
			case "Ambush": fill = p => { Combat.FallingSign(p, 2f); Combat.Tripwire(p, 6f, Combat.Ambusher(p, 0, 28f)); }; break;
			// Two woken beside the track: one spits at the end of its path, the other runs its two points round and round
			default:
				fill = p =>
				{
					OnTrackEnemyCover spitter = Combat.Ambusher(p, 2, 16f);
					EndOfPath(spitter, "Spit");
					Combat.Tripwire(p, 4f, spitter);
					OnTrackEnemyCover looper = Combat.Ambusher(p, 2, 28f);
					looper.name = "Looper";
					Build.Child(((Transform)Build.Get(looper, "ChildPath")).gameObject, "Point_1").transform.localPosition = new Vector3(0f, 0f, -5f);
					EndOfPath(looper, "LoopPath");
					Combat.Tripwire(p, 6f, looper);
				};
				break;
		}
		using (Track track = new Track("J16_" + kind, fill))
		using (GameBoot game = Play(track))
		{
			OnTrack onTrack = null;
			Assert.True(RunUntil(() => (onTrack = UnityEngine.Object.FindObjectsOfType<OnTrack>().Where(o => Ahead(o) > 0f && Ahead(o) < 5f).FirstOrDefault()) != null));
			switch (kind)
			{
				case "Obstacle":
					Assert.True(RunUntil(() => Me.CurrentHealth == 60, 1f));
					Assert.Equal(40, Stat(GameStats.Ints.DamageTaken));
					break;
				case "Crate":
					Commands.Swipe("down");
					Assert.True(RunUntil(() => !onTrack.gameObject.activeSelf, 1f));
					Assert.Equal(100, Me.CurrentHealth);
					break;
				case "Car":
					Commands.Swipe("up");
					Assert.True(RunUntil(() => Me.transform.position.y > 2.5f, 2f));
					Assert.Equal(100, Me.CurrentHealth);
					break;
				case "Platform":
					Commands.Swipe("up");
					Engine.Run(1f);
					Assert.Equal(1f, Me.transform.position.y, 2);
					Assert.Equal(100, Me.CurrentHealth);
					break;
				case "PlatformBeside":
					Commands.Swipe(onTrack.transform.position.x < 0f ? "left" : "right");
					Engine.Run(1f);
					Assert.Equal(0f, Me.FollowSplineScript.CurrentNode.transform.position.x);
					Assert.Equal(60, Me.CurrentHealth);
					break;
				case "Pit":
				case "Stomper":
					Assert.True(RunUntil(() => Me.IsDead(), 3f));
					break;
				case "Gate":
					Assert.Equal("Trigger", onTrack.GetComponentInChildren<Animator>().CurrentState);
					Assert.True(RunUntil(() => Me.CurrentHealth == 60, 1f));
					break;
				case "Ambush":
					// The sign falls as the player runs under it; the tripwire wakes the enemy beside the track, who runs into the lane
					OnTrackEnemyCover ambusher = UnityEngine.Object.FindObjectOfType<OnTrackEnemyCover>();
					Assert.Equal("Idle", Build.Get(ambusher, "State").ToString());
					Assert.True(RunUntil(() => Build.Get(ambusher, "State").ToString() == "Running", 2f));
					Assert.Equal("Fall", onTrack.GetComponentInChildren<Animator>().CurrentState);
					Assert.True(RunUntil(() => Build.Get(ambusher, "State").ToString() == "Idle", 3f));
					Assert.True(Math.Abs(ambusher.transform.position.x) < 0.5f);
					break;
				default:
					OnTrackEnemyCover[] enemies = UnityEngine.Object.FindObjectsOfType<OnTrackEnemyCover>();
					OnTrackEnemyCover spitter = enemies.First(e => e.name != "Looper"), looper = enemies.First(e => e.name == "Looper");
					Assert.True(RunUntil(() => Build.Get(spitter, "State").ToString() == "Running", 1f));
					Assert.True(RunUntil(() => Build.Get(spitter, "State").ToString() == "Idle", 2f));
					Transform path = (Transform)Build.Get(looper, "ChildPath");
					Func<int, bool> atPoint = i => (looper.transform.position - path.GetChild(i).position).magnitude < 1f;
					Assert.True(RunUntil(() => atPoint(1), 3f));
					Assert.True(RunUntil(() => atPoint(0), 2f));
					Assert.True(RunUntil(() => atPoint(1), 2f));
					break;
			}
		}
	}

	static void EndOfPath(OnTrackEnemyCover enemy, string behaviour)
	{
		Build.Set(enemy, "EndOfPathBehaviour", Enum.Parse(Build.Get(enemy, "EndOfPathBehaviour").GetType(), behaviour));
	}

	[Fact]
	public void J17_TheShieldTakesTheFirstHitThenHitsLowerHealthUntilThePlayerDiesAndTheRevivePanelOpens()
	{
		Perks.Set(Perks.Types.Shield, true);
		using (Track track = new Track("J17", p => Levels.Obstacle(p, 0, 5f), p => Levels.Obstacle(p, 0, 15f)))
		using (GameBoot game = Play(track))
		{
			Assert.True(RunUntil(() => Stat(GameStats.Ints.ShieldsUsed) == 1));
			Assert.Equal(100, Me.CurrentHealth);
			Assert.False(Perks.Get(Perks.Types.Shield));

			Assert.True(RunUntil(() => Me.CurrentHealth == 60));
			Engine.Run(0.5f);
			Assert.Contains("HealthBar/Bar: bar 0.60", Commands.Screen());
			Assert.True(RunUntil(() => Me.IsDead()));
			Assert.Equal(120, Stat(GameStats.Ints.DamageTaken));
			Assert.True(game.Logged("Upsight event RunInfo.Death.Kit"));
			Assert.True(game.Logged("Upsight event RunInfo.Death.Distance"));
			Assert.True(game.Logged("Upsight event RunInformation.Death.Kills {Kills=0}"));

			Assert.True(RunUntil(() => PanelManager.Instance.IsScreenEnabled(PanelID.Revive), 2f));
			Assert.Contains("panels: Panel_Revive", Commands.Screen());
		}
		Perks.Reset();
	}
}
