// J8, J9, J10, J34, J23, J24: a run, from the main menu's Play button through the track, as the player plays it.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunTests
{
	// Boots to the main menu (tutorial done unless said), seeds Random so the run repeats, and presses Play
	static GameBoot Play(bool tutorialFinished = true)
	{
		GameBoot game = new GameBoot();
		if (tutorialFinished)
			PlayerPrefs.SetInt("FTUETutorialFinished", 1);
		game.Boot();
		UnityEngine.Random.InitState(7);
		Assert.True(Commands.Click("Button_Play"));
		return game;
	}

	// Runs frames until the condition holds (false if it did not within maxSeconds of unscaled time)
	static bool RunUntil(Func<bool> condition, float maxSeconds)
	{
		for (float t = 0f; t < maxSeconds; t += Engine.FrameStep)
		{
			if (condition())
				return true;
			Engine.Frame();
		}
		return condition();
	}

	static float Lane { get { return Player.Instance.FollowSplineScript.CurrentNode.transform.position.x; } }

	[Fact]
	public void J8_PlayStartsTheSelectedLevelWithIntroHudAndAnalytics()
	{
		Perks.Set(Perks.Types.DoubleCash, true);
		using (GameBoot game = Play())
		{
			Assert.Equal("Level_Wilderness(Clone)", LevelManager.Instance.CurrentLevel.name);
			Assert.True(PlayerCamera.Instance.IsInIntroAnimation);
			Assert.Equal(Player.Characters.Santanico, Player.Instance.CurrentCharacter);
			Assert.True(game.Logged("Upsight event RunInfo.WeaponSelected {Weapon=Stake}"));
			Assert.True(game.Logged("Upsight event RunInfo.CharacterSelected {Character=Santanico}"));
			Assert.True(game.Logged("Upsight event RunInfo.LocationSelected {Location=WILDERNESS}"));
			Assert.True(game.Logged("Upsight event RunInfo.PerkSelected {Perk=DoubleCash}"));

			Engine.Run(1f);
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.HUD));
			Assert.True(RunUntil(() => !PlayerCamera.Instance.IsInIntroAnimation, 8f));
			Assert.True(Player.Instance.IsSwipingEnabled());
			string screen = Commands.Screen();
			Assert.Contains("panels: Panel_Hud", screen);
			Assert.Contains("HealthBar/Bar: bar 1.00", screen);
			Assert.Contains("run: distance", screen);
			Assert.Contains("Button_Pause", screen);
			Assert.True(Player.Instance.transform.position.z > 30f);
		}
		Perks.Reset();
	}

	[Fact]
	public void J9_RunsAlongTheSplineShowsKitsAheadCullsKitsBehindAndCountsDistance()
	{
		using (GameBoot game = Play())
		{
			Kit startKit = LevelContainer.Instance.kits.startKit;
			Engine.Run(8f);
			float distance = GameStats.GetThisRun(GameStats.Floats.DistanceRun);
			float duration = GameStats.GetThisRun(GameStats.Floats.DurationRun);
			Assert.True(distance > 0f && duration > 0f);

			Engine.Run(10f);
			float z = Player.Instance.transform.position.z;
			Assert.True(z > 150f);
			Assert.True(GameStats.GetThisRun(GameStats.Floats.DistanceRun) > distance + 80f);
			Assert.True(GameStats.GetThisRun(GameStats.Floats.DurationRun) > duration + 9f);
			Assert.False(startKit.gameObject.activeSelf);
			Assert.DoesNotContain(startKit, LevelContainer.Instance.EnabledKits);
			Assert.Contains(LevelContainer.Instance.EnabledKits, k => k.gameObject.activeSelf && k.transform.position.z > z + 60f);

			// Two metres back along the spline lies behind the player
			Vector3 behind, direction;
			Assert.True(Player.Instance.FollowSplineScript.GetRelativePosition(-2f, out behind, out direction));
			Assert.Equal(z - 2f, behind.z, 1);
		}
	}

	[Fact]
	public void J10_SwipesChangeLaneJumpAndSlide()
	{
		using (GameBoot game = Play())
		{
			Assert.True(RunUntil(() => Player.Instance.IsSwipingEnabled(), 8f));
			Commands.Swipe("left");
			Engine.Run(0.5f);
			Assert.Equal(-1.5f, Lane);
			Assert.Equal(-1.5f, Player.Instance.transform.position.x, 1);

			// No lane further left: the player stays in this one
			Commands.Swipe("left");
			Engine.Run(0.5f);
			Assert.Equal(-1.5f, Lane);

			Commands.Swipe("right");
			Engine.Run(0.5f);
			Assert.Equal(0f, Lane);

			Commands.Swipe("up");
			Engine.Run(0.2f);
			Assert.True(Player.Instance.transform.position.y > 1f);
			Engine.Run(1f);
			Assert.Equal(0f, Player.Instance.transform.position.y, 2);

			Commands.Swipe("down");
			Assert.True(Player.Instance.IsSliding());
			Engine.Run(1f);
			Assert.False(Player.Instance.IsSliding());
		}
	}

	[Fact]
	public void J34_EndlessModeSpawnsKitsAheadRemovesThemBehindAndRaisesTheDifficulty()
	{
		// Two intro kits, as a level may ask: the second is the intro kit's other instance, not the first again
		EndlessMode level = Levels.Provide("Level_Wilderness").GetComponent<EndlessMode>();
		level.introPatternsToSpawn = 2;
		try
		{
			using (GameBoot game = Play())
			{
				// A shorter tuning than the level's, so that Hard comes within the test's run
				EndlessMode endless = LevelContainer.Instance.GetComponent<EndlessMode>();
				endless.easyPatternsToSpawn = 6;
				endless.mediumPatternsToSpawn = 1;
				Kit firstEndlessKit = LevelContainer.Instance.kits.startKit.childConnections[0].connectedTo.parent;
				Assert.NotEqual(firstEndlessKit, firstEndlessKit.childConnections[0].connectedTo.parent);
				Assert.Equal(Kit.Difficulties.Intro, LevelManager.Instance.CurrentKitDifficulty);

				Kit.Difficulties last = Kit.Difficulties.Intro;
				Assert.True(RunUntil(() =>
				{
					Kit.Difficulties now = LevelManager.Instance.CurrentKitDifficulty;
					Assert.True(now >= last);
					last = now;
					return now == Kit.Difficulties.Hard;
				}, 40f));
				Assert.False(Player.Instance.IsDead());

				// The kit the run entered first has been removed; the track goes on ahead through connected kits
				Assert.False(firstEndlessKit.gameObject.activeSelf);
				Assert.True(firstEndlessKit.childConnections.Concat(firstEndlessKit.parentConnections).All(c => c.connectedTo == null));
				SplineNetworkNode node = Player.Instance.FollowSplineScript.CurrentNode;
				float z = node.transform.position.z;
				while (node.next != null && node.transform.position.z < z + 120f)
					node = node.next;
				Assert.True(node.transform.position.z >= z + 120f);
				Assert.True(node.kit != Player.Instance.FollowSplineScript.CurrentNode.kit);

				// Listing a kit's on-tracks again keeps them
				Kit kit = LevelContainer.Instance.EnabledKits.First(k => k.onTrackVisibilities.Count > 0);
				int count = kit.onTrackVisibilities.Count;
				kit.CreateOnTrackList();
				Engine.Frame();
				Assert.Equal(count, kit.onTrackVisibilities.Count);
				Assert.All(kit.onTrackVisibilities, v => Assert.True(v.onTrack != null));

				// A kit whose start locator is off its origin still starts where the kit before it ends
				Kit parent = Player.Instance.FollowSplineScript.CurrentNode.kit, child = parent.childConnections[0].connectedTo.parent;
				Transform start = child.parentConnections[child.startLocatorUsed].locator;
				start.localPosition = new Vector3(0f, 0f, -2f);
				parent.RefreshTransforms();
				Assert.True((start.position - parent.childConnections[0].locator.position).magnitude < 0.01f);
			}
		}
		finally
		{
			level.introPatternsToSpawn = 1;
		}
	}

	[Fact]
	public void J23_FirstPlayRunsTheTutorialWhosePopupsWaitForTheirSwipe()
	{
		using (GameBoot game = Play(false))
		{
			Assert.True(RunUntil(() => LevelManager.Instance.IsInTutorialMode(), 1f));
			string[] swipes = { "left", "right", "up", "down" };
			string[] texts = { "SWIPE LEFT TO CHANGE LANE", "SWIPE RIGHT TO CHANGE LANE", "SWIPE UP TO JUMP", "SWIPE DOWN TO SLIDE" };
			for (int i = 0; i < swipes.Length; i++)
			{
				Assert.True(RunUntil(() => Time.timeScale == 0f, 10f));
				Assert.Contains(texts[i], Commands.Screen());
				Assert.DoesNotContain("Button_Pause", Commands.Screen());
				float z = Player.Instance.transform.position.z;
				Engine.Run(1f);
				Assert.Equal(z, Player.Instance.transform.position.z);
				if (i == 0)
				{
					Commands.Swipe("right");
					Engine.Run(0.5f);
					Assert.Contains(texts[i], Commands.Screen());
				}

				Commands.Swipe(swipes[i]);
				Engine.Run(0.5f);
				Assert.True(Time.timeScale > 0f);
				Assert.DoesNotContain(texts[i], Commands.Screen());
				if (i == 0)
					Assert.Equal(-1.5f, Lane);
			}

			Assert.True(RunUntil(() => PanelManager.Instance.IsScreenEnabled(PanelID.EORTutorial), 10f));
			Assert.False(FTUEManager.IsTutorialFinished());
			Assert.True(Commands.Click("Button_Continue"));
			Assert.True(FTUEManager.IsTutorialFinished());
			Assert.True(game.Logged("Upsight event FTUE.Complete"));
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainNav));
			Assert.Contains("CurrentEnvironmentName: WILDERNESS", Commands.Screen());
			Assert.Contains("CurrentCharacterName: Santanico Pandemonium", Commands.Screen());
		}
	}

	[Fact]
	public void J24_PauseStopsEverythingResumeCountsDownBackKeyResumesAndQuitsOnTheMainMenu()
	{
		using (GameBoot game = new GameBoot())
		{
			PlayerPrefs.SetInt("FTUETutorialFinished", 1);
			game.Boot();
			Commands.Key("escape");
			Assert.True(Engine.QuitRequested);
			Assert.True(game.Logged("Player quit application"));
			Engine.QuitRequested = false;

			Assert.True(Commands.Click("Button_Play"));
			Assert.True(RunUntil(() => Player.Instance.IsSwipingEnabled(), 8f));
			Assert.True(Commands.Click("Button_Pause"));
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.Pause));
			Assert.True(PauseNotifier.IsPaused);
			Assert.False(Player.Instance.enabled);
			OnTrack[] onTracks = UnityEngine.Object.FindObjectsOfType<OnTrack>();
			Assert.NotEmpty(onTracks);
			Assert.All(onTracks, o => Assert.False(o.enabled));
			float z = Player.Instance.transform.position.z;
			Engine.Run(2f);
			Assert.Equal(z, Player.Instance.transform.position.z);

			// The back key presses the Pause panel's Resume: the get-ready countdown, then play goes on
			Commands.Key("escape");
			Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.Pause));
			Assert.False(Engine.QuitRequested);
			Assert.Contains("GET READY", Commands.Screen());
			Assert.True(PauseNotifier.IsPaused);
			Engine.Run(2f);
			Assert.False(PauseNotifier.IsPaused);
			Assert.DoesNotContain("GET READY", Commands.Screen());
			Assert.True(Player.Instance.enabled);
			Assert.All(onTracks.Where(o => o != null), o => Assert.True(o.enabled));
			z = Player.Instance.transform.position.z;
			Engine.Run(1f);
			Assert.True(Player.Instance.transform.position.z > z + 5f);
		}
	}
}
