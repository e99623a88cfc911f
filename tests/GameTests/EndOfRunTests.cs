// J25, J26, J27 (with J28): the end of a run, as the player plays it: revive, the end-of-run screen and its records,
// the goals and their rewards.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EndOfRunTests
{
	static readonly string CoinsKey = "Inventory_" + Inventory.Currencies + "_Coins";

	// Boots to the main menu with the tutorial and the first-time popups done and these coins saved, and seeds Random
	// (save adds more to the save)
	static GameBoot Boot(int coins, Action save = null)
	{
		GameBoot game = new GameBoot();
		PlayerPrefs.SetInt("FTUETutorialFinished", 1);
		PlayerPrefs.SetInt("FTUEDisplayed_MainNav", 1);
		PlayerPrefs.SetInt("FTUEDisplayed_Perks", 1);
		PlayerPrefs.SetInt(CoinsKey, coins);
		if (save != null)
			save();
		game.Boot();
		UnityEngine.Random.InitState(7);
		return game;
	}

	static int Coins { get { return Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins); } }

	static bool Shows(PanelID id)
	{
		return PanelManager.Instance.IsScreenEnabled(id);
	}

	// Runs frames until the condition holds (false if it did not within maxSeconds of game time)
	static bool RunUntil(Func<bool> condition, float maxSeconds)
	{
		for (float t = 0f; t < maxSeconds && !condition(); t += Engine.FrameStep)
			Engine.Frame();
		return condition();
	}

	// Plays on, swiping into the lane of the nearest obstacle, trap or enemy that the screen shows ahead, until done()
	// holds (false if it did not within maxSeconds of game time)
	static bool RunIntoHazardsUntil(Func<bool> done, float maxSeconds)
	{
		for (float t = 0f; t < maxSeconds; t += 0.25f)
		{
			if (done())
				return true;
			Match ahead = Regex.Match(Commands.Screen(), "^ahead: (.*)$", RegexOptions.Multiline);
			string hazard = ahead.Success
				? ahead.Groups[1].Value.Split(new[] { "; " }, StringSplitOptions.None).FirstOrDefault(item => Regex.IsMatch(item, "^(Obstacle|Crate|Car|Pit|Stomper|Gate|Enemy)"))
				: null;
			if (hazard != null && hazard.EndsWith("left"))
				Commands.Swipe("left");
			else if (hazard != null && hazard.EndsWith("right"))
				Commands.Swipe("right");
			Engine.Run(0.25f);
		}
		return done();
	}

	[Fact]
	public void J25_PaysContinue0ThenContinue1ToReviveThenTheThirdDeathEndsTheRun()
	{
		using (GameBoot game = Boot(1000))
		{
			Assert.True(Commands.Click("Button_Play"));

			// First death: the Revive panel counts down from 5 and asks InGameCosts Continue0
			Assert.True(RunIntoHazardsUntil(() => Shows(PanelID.Revive), 240f));
			Assert.True(Player.Instance.IsDead());
			Assert.Contains("Panel_Revive/Button_ReviveCash/Cost: 50", Commands.Screen());
			Assert.Contains("Panel_Revive/TimerNumber: 5", Commands.Screen());
			Engine.Run(1.1f);
			Assert.Contains("Panel_Revive/TimerNumber: 4", Commands.Screen());
			int coins = Coins;
			Assert.True(Commands.Click("Button_ReviveCash"));
			Assert.Equal(coins - 50, Coins);
			Assert.Equal(coins - 50, PlayerPrefs.GetInt(CoinsKey));
			Assert.True(game.Logged("Upsight event RunInfo.Death.Revive {Revive=1}"));

			// Full health, a shield, and the run goes on after the get-ready countdown
			string screen = Commands.Screen();
			Assert.Contains("panels: Panel_Hud", screen);
			Assert.Contains("Panel_Hud/Main/HealthBar/Bar: bar 1.00", screen);
			Assert.Contains("GetReadyText: GET READY", screen);
			Assert.False(Player.Instance.IsDead());
			Assert.Equal(1f, Player.Instance.GetHealthPercent());
			Assert.Equal("Enable", ScreenShieldOverlay.Instance.GetComponent<Animator>().CurrentState);
			Assert.True(PauseNotifier.IsPaused);
			float distance = GameStats.GetThisRun(GameStats.Floats.DistanceRun);
			Engine.Run(2f);
			Assert.False(PauseNotifier.IsPaused);
			Assert.DoesNotContain("GET READY", Commands.Screen());
			Engine.Run(1f);
			Assert.True(GameStats.GetThisRun(GameStats.Floats.DistanceRun) > distance + 5f);

			// Second death: Continue1
			Assert.True(RunIntoHazardsUntil(() => Shows(PanelID.Revive), 240f));
			Assert.Contains("Panel_Revive/Button_ReviveCash/Cost: 150", Commands.Screen());
			coins = Coins;
			Assert.True(Commands.Click("Button_ReviveCash"));
			Assert.Equal(coins - 150, Coins);
			Assert.True(game.Logged("Upsight event RunInfo.Death.Revive {Revive=2}"));
			Assert.False(Player.Instance.IsDead());

			// Third death: no more revives, straight to the end-of-run screen
			Assert.True(RunIntoHazardsUntil(() => Player.Instance.IsDead(), 240f));
			Assert.True(RunIntoHazardsUntil(() => Shows(PanelID.EOR) || Shows(PanelID.Revive), 5f));
			Assert.True(Shows(PanelID.EOR));
			Assert.False(Shows(PanelID.Revive));
			Assert.False(game.Logged("{Revive=3}"));
		}
	}

	[Fact]
	public void J26_TheEndOfRunScreenSavesNewRecordsMarksTheDistanceRecordAndReturnsToTheMenuWithPerksReset()
	{
		using (GameBoot game = Boot(1000, () =>
		{
			PlayerPrefs.SetFloat("GameStats_Best_DistanceRun", 10f);
			PlayerPrefs.SetInt("GameStats_Best_Kills", 999);
		}))
		{
			// A perk bought for this run
			Assert.True(Commands.Click("Button_Perks"));
			Assert.True(Commands.Click("Perk_DoubleCash"));
			Assert.True(Perks.Get(Perks.Types.DoubleCash));
			Assert.True(Commands.Click("Button_Back"));
			Assert.True(Commands.Click("Button_Play"));

			// Death, no revive: the end-of-run screen
			Assert.True(RunIntoHazardsUntil(() => Shows(PanelID.Revive), 240f));
			Assert.True(Commands.Click("Button_ReviveSkip"));
			Engine.Run(1f);
			Assert.True(Shows(PanelID.EOR));
			Assert.False(Shows(PanelID.Revive));
			Assert.Single(game.Log, line => line == "Audio: UI_Fail");

			// This run's stats against the bests: new ones saved, the old Kills record kept, the distance record marked
			float distance = GameStats.GetThisRun(GameStats.Floats.DistanceRun);
			Assert.True(distance > 10f);
			Assert.Equal(distance, PlayerPrefs.GetFloat("GameStats_Best_DistanceRun"));
			Assert.Equal(GameStats.GetThisRun(GameStats.Floats.DurationRun), PlayerPrefs.GetFloat("GameStats_Best_DurationRun"));
			Assert.Equal(GameStats.GetThisRun(GameStats.Ints.CoinsCollected), PlayerPrefs.GetInt("GameStats_Best_CoinsCollected"));
			Assert.Equal(999, PlayerPrefs.GetInt("GameStats_Best_Kills"));
			Assert.Contains("GameStats_Best_DistanceRun", File.ReadAllText(PlayerPrefs.FilePath));
			string screen = Commands.Screen();
			Assert.Contains("Panel_Eor/NewHighScore/NewHighScoreText: NEW RECORD!", screen);

			// A one-liner from Loc_OneLiners
			string oneLiner = Regex.Match(screen, "Panel_Eor/OneLiner: (.*)").Groups[1].Value.Trim();
			string[] oneLiners = File.ReadAllLines(Path.Combine(OtaServer.FindDesignFolder(), "Loc_OneLiners.csv")).Select(line => line.Split('\t')[0]).ToArray();
			Assert.Contains(oneLiner, oneLiners);

			// Continue (once the goals' bars have filled): back to the main menu, perks reset
			Assert.True(RunUntil(() => Commands.Screen().Contains("Button_Continue"), 10f));
			Assert.True(Commands.Click("Button_Continue"));
			Assert.True(Shows(PanelID.MainNav));
			Assert.True(Shows(PanelID.MenuScene));
			Assert.False(Shows(PanelID.EOR));
			Assert.False(Shows(PanelID.HUD));
			Assert.False(Perks.Get(Perks.Types.DoubleCash));
			Assert.Contains("Button_Play", Commands.Screen());
		}
	}

	[Fact]
	public void J27_GoalsProgressInARunCanBeSkippedAndACompletedGroupPaysUnlocksAndMovesOn()
	{
		// A returning player: the first group's 500 metres run, 95 of its 100 coins collected
		using (GameBoot game = Boot(250, () =>
		{
			PlayerPrefs.SetString("GameStats_DistanceRun", "500:0:0:500:0:0:0");
			PlayerPrefs.SetString("GameStats_CoinsCollected", "95:0:0:95:0:0:0");
		}))
		{
			// The objectives panel shows the group's progress
			Assert.True(Commands.Click("Button_Objectives"));
			Assert.True(RunUntil(() => Commands.Screen().Contains("Button_Back"), 5f));
			string screen = Commands.Screen();
			Assert.Contains("Objective_0/Text: RUN 500 METERS!", screen);
			Assert.Contains("Objective_0/RemainingAmount: COMPLETED!", screen);
			Assert.Contains("Objective_1/Text: KILL 10 ENEMIES!", screen);
			Assert.Contains("Objective_1/RemainingAmount: 10 TO GO!", screen);
			Assert.Contains("Objective_2/Bar: bar 0.95", screen);
			Assert.Contains("Objective_2/RemainingAmount: 5 TO GO!", screen);
			Assert.Contains("Objective_1/Skip/Button_Skip/Cost: 200", screen);

			// Skipping the kills costs 200 coins; skipping the coins goal with the 50 left opens the IAP panel
			Assert.True(Commands.Click("Button_Skip"));
			Assert.Equal(50, Coins);
			Assert.Equal(50, PlayerPrefs.GetInt(CoinsKey));
			Assert.True(game.Logged("Upsight event Goal.Skipped {Goal=KILL 10 ENEMIES!}"));
			Assert.Contains("Objective_1/RemainingAmount: COMPLETED!", Commands.Screen());
			Assert.True(Commands.Click("Button_Skip"));
			Assert.Equal(50, Coins);
			Assert.True(Shows(PanelID.IAP));
			Assert.False(Shows(PanelID.Objectives));
			Assert.True(Commands.Click("Button_Back"));
			Assert.True(Shows(PanelID.Objectives));
			Assert.True(RunUntil(() => Commands.Screen().Contains("Button_Back"), 5f));
			Assert.True(Commands.Click("Button_Back"));
			Assert.True(Shows(PanelID.MainNav));

			// In the run, the coins goal completes: "COMPLETE!"
			Assert.True(Commands.Click("Button_Play"));
			Assert.True(RunUntil(() => Commands.Screen().Contains("PopupSlideOn/Title: COMPLETE!"), 120f));
			Assert.Contains("PopupSlideOn/Message: COLLECT 100 COINS!", Commands.Screen());

			// Death, the revive countdown runs out: the end-of-run screen's goals fill up and the group is done
			Assert.True(RunIntoHazardsUntil(() => Shows(PanelID.Revive), 240f));
			int coins = Coins;
			Assert.True(RunUntil(() => Shows(PanelID.EOR), 6f));
			Assert.False(Shows(PanelID.Revive));
			Assert.True(RunUntil(() => Shows(PanelID.RateUs), 10f));
			Assert.Single(game.Log, line => line == "Audio: UI_Fail");

			// Its 200 coins and the dagger, each with its popup; the next group starts, saved
			Assert.Equal(coins + 200, Coins);
			Assert.Contains("PopupWindow/Message: YOU HAVE BEEN AWARDED 200 COINS!", Commands.Screen());
			Assert.True(Commands.Click("Button_OK"));
			Assert.Contains("PopupWindow/Title: WEAPON UNLOCKED", Commands.Screen());
			Assert.True(Commands.Click("Button_OK"));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Weapons.GetState(Weapon.WeaponNames.Dagger));
			Assert.True(game.Logged("Upsight event Goal.Complete {Goal=COLLECT 100 COINS!}"));
			Assert.True(game.Logged("Upsight event Set.Complete {Set_Number=0}"));
			Assert.Equal(1, PlayerPrefs.GetInt("Goals_ListIdx"));
			Assert.Contains("Panel_Eor/ObjectivesList/Objective_0/Text: PERFORM 10 SLASHES TO THE SIDE!", Commands.Screen());

			// The rate-us panel
			Assert.True(Commands.Click("Button_NoRate"));
			Assert.False(Shows(PanelID.RateUs));
			Assert.Equal(2, PlayerPrefs.GetInt("RateState"));
			Assert.False(UIShouldShowRateUsPanel.ShouldShowRateUsPanel());
		}
	}
}
