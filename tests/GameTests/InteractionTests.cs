// J18-J22: cover, QTE, gesture-prompt door, bullet-time jump, cutscenes and camera offsets, each met in a run
// started with the Play button and played with the player's swipes and taps.
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InteractionTests
{
	[Fact]
	public void J18_CoverShootsTheEnemyAimedAtMovesOnSwipesAndTheExitSwipeRunsOn()
	{
		using (Run run = new Run(Interactions.CoverPattern("Pattern_Cover", true)))
		{
			Assert.True(Until(() => Shows("camera: on CameraTargetInCover") && MainState() == "CoverDuck", 15f));
			Assert.Equal(0f, Player.Instance.transform.position.x, 2);

			// Taps stand up and shoot the enemy the camera points at; the other one shoots back meanwhile
			Assert.True(TapUntil(() => Ints(GameStats.Ints.KillsInCover) == 1 && Ints(GameStats.Ints.DamageTaken) > 0, 10f));
			Assert.True(run.Game.Logged("Audio: E_Cover_Death"));
			Assert.True(run.Game.Logged("Audio: E_Cover_GunFire"));
			Assert.True(Player.Instance.CurrentHealth < 100);

			// A swipe right moves to the other cover position, aimed at the other enemy
			Assert.True(Until(() => MainState() == "CoverDuck", 5f));
			Commands.Swipe("right");
			Assert.True(Until(() => MainState() == "CoverDuck", 2f));
			Assert.Equal(SplineNetwork.defaultDistanceBetweenSplines, Player.Instance.transform.position.x, 2);
			Assert.True(TapUntil(() => Ints(GameStats.Ints.KillsInCover) == 2, 10f));
			Assert.Equal(2, Ints(GameStats.Ints.Kills));

			// All dead: the exit swipe takes the player back to running
			Assert.True(Until(() => Shows("leave cover: swipe up"), 3f));
			Commands.Swipe("up");
			Assert.Equal("Running", MainState());
			float z = Player.Instance.transform.position.z;
			Engine.Run(1f);
			Assert.True(Player.Instance.transform.position.z > z + 3f);
		}
	}

	[Fact]
	public void J19_QTESwipesComboTapsAndFinisherKillTheVampireAndAMissedMoveHurts()
	{
		using (Run run = new Run(Interactions.QTEPattern("Pattern_QTE")))
		{
			Assert.True(Until(() => Shows("gesture: SwipeLeft now"), 15f));
			Assert.Contains("SWIPE THE WAY THE ARROW POINTS!", Commands.Screen());
			Assert.True(Until(() => Time.timeScale < 0.1f, 0.5f));
			// The vampire's attack starts half a second before the swipe's time is up, and the swipe still beats it
			Animator vampire = (Animator)Build.Get(UnityEngine.Object.FindObjectOfType<OnTrackQTE>(), "CharacterAnimator");
			Assert.NotEqual("QTE_AttackLeft", vampire.CurrentState);
			Assert.True(Until(() => vampire.CurrentState == "QTE_AttackLeft", 1.2f));
			Commands.Swipe("left");
			Assert.True(Until(() => Shows("gesture: SwipeUp now, SwipeRight next"), 3f));
			Commands.Swipe("up");
			// The combo's second swipe goes the wrong way: the move fails and the vampire hurts the player
			Assert.True(Until(() => Shows("gesture: SwipeRight now"), 3f));
			Commands.Swipe("left");
			Assert.True(Until(() => Ints(GameStats.Ints.DamageTaken) == 35, 5f));
			Assert.True(run.Game.Logged("Audio: QTE_Fail"));

			// Enough taps land the tap-mash, the right swipe the finisher
			Assert.True(Until(() => Shows("gesture: tap!"), 5f));
			for (int i = 0; i < 12; i++)
				Commands.Tap();
			Assert.True(Until(() => Shows("gesture: SwipeDown now"), 5f));
			Commands.Swipe("down");
			Assert.True(Until(() => MainState() == "Running", 3f));
			Assert.Equal("Idle", ((HUDGesturePopup)Build.Get(HUD.Instance, "GestureIndicatorSwipeQTE")).Anim.CurrentState);

			Assert.True(run.Game.Logged("Audio: QTE_Pass"));
			Assert.Equal(1, Ints(GameStats.Ints.Kills));
			Assert.Equal(1, Ints(GameStats.Ints.KillsHeavy));
			Assert.Contains("HealthBar/Bar: bar 0.65", Commands.Screen());
			// Put back on the track past the vampire (its LocatorSnapEnd, 6 m past where the player stood), running
			float z = Player.Instance.transform.position.z;
			Engine.Run(0.5f);
			Assert.True(Player.Instance.transform.position.z > z + 6f);
			Assert.Equal(1f, Time.timeScale);
		}
	}

	[Fact]
	public void J20_TheRightSwipeBreaksTheDoorAndAWrongOneHurts()
	{
		using (Run run = new Run(Interactions.DoorPattern("Pattern_Door"), Interactions.DoorPattern("Pattern_Door")))
		{
			Assert.True(Until(() => Shows("gesture: SwipeRight now"), 15f));
			Assert.True(Until(() => Time.timeScale < 0.1f, 0.5f));
			Commands.Swipe("right");
			Assert.True(Until(() => Ints(GameStats.Ints.DoorBashes) == 1, 3f));
			Assert.Equal(100, Player.Instance.CurrentHealth);
			Assert.True(run.Game.Logged("Audio: QTE_DoorBash_Prompt"));

			// The next door, swiped the wrong way
			Assert.True(Until(() => Shows("gesture: SwipeRight now"), 10f));
			Commands.Swipe("left");
			Assert.True(Until(() => Ints(GameStats.Ints.DamageTaken) == 40, 3f));
			Assert.Equal(1, Ints(GameStats.Ints.DoorBashes));
			Assert.True(run.Game.Logged("Audio: QTE_Fail"));
			Assert.True(Until(() => Shows("camera: first person") && Shows("buttons: Button_Pause"), 8f));
		}
	}

	[Fact]
	public void J21_ASwipeUpAtTheJumpSlowsTimeAndJumpsOverTheCar()
	{
		using (Run run = new Run(Interactions.BulletTimeJumpPattern("Pattern_BulletTimeJump")))
		{
			Assert.True(Until(() => Build.Get(Player.Instance, "InteractType").ToString() == "BulletTimeJump", 15f));
			Commands.Swipe("up");
			Assert.Equal(1, Ints(GameStats.Ints.BulletTimeJumps));
			Assert.True(run.Game.Logged("Audio: BulletTime"));
			Assert.True(Until(() => Time.timeScale < 0.2f, 1f));
			Assert.Contains("camera: on CameraTarget", Commands.Screen());
			Assert.True(Until(() => Time.timeScale == 1f && Shows("camera: first person"), 15f));
			Assert.Equal(0, Ints(GameStats.Ints.DamageTaken));
		}
	}

	[Fact]
	public void J22_ACutsceneTakesTheCameraAndGivesItBackAndCameraOffsetsSwitchPerson()
	{
		using (Run run = new Run(Interactions.CutscenePattern("Pattern_Cutscene"), Interactions.CameraOffsetPattern("Pattern_ThirdPerson")))
		{
			Assert.True(Until(() => Shows("camera: on CameraTarget"), 15f));
			Assert.DoesNotContain("Panel_Hud", Commands.Screen());
			Assert.Equal(PlayerCamera.States.SnappedToTarget, PlayerCamera.Instance.State);
			Assert.True(Until(() => Shows("panels: Panel_Hud") && Shows("camera: third person"), 3f));
			Assert.True(Until(() => Shows("camera: first person"), 5f));
			Assert.True(PlayerCamera.Instance.IsInFirstPerson());

			// The next kit: third person for a stretch, then first person again
			Assert.True(Until(() => Shows("camera: third person"), 6f));
			Assert.False(PlayerCamera.Instance.IsInFirstPerson());
			Assert.True(Until(() => PlayerCamera.Instance.IsInFirstPerson(), 5f));
		}
	}

	// ---------------------------------------------------------------- helpers

	static string MainState()
	{
		return Build.Get(Player.Instance, "MainState").ToString();
	}

	static int Ints(GameStats.Ints stat)
	{
		return GameStats.GetThisRun(stat);
	}

	static bool Shows(string text)
	{
		return Commands.Screen().Contains(text);
	}

	// Runs frames until condition holds (true) or seconds have passed (false)
	static bool Until(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds; t += Engine.FrameStep)
		{
			if (condition())
				return true;
			Engine.Frame();
		}
		return condition();
	}

	// Taps about four times a second until condition holds
	static bool TapUntil(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += 0.25f)
		{
			Commands.Tap();
			Engine.Run(0.25f - 2 * Engine.FrameStep);
		}
		return condition();
	}

	// A run of the endless level with the tutorial done, pattern first and next (if any) in the kits after it
	sealed class Run : IDisposable
	{
		public readonly GameBoot Game = new GameBoot();
		readonly Action restore;

		public Run(GameObject pattern, GameObject next = null)
		{
			restore = GameBoot.Patterns(pattern, next);
			PlayerPrefs.SetInt("FTUETutorialFinished", 1);
			Game.Boot();
			Assert.True(Commands.Click("Button_Play"));
		}

		public void Dispose()
		{
			restore();
			Game.Dispose();
		}
	}
}
