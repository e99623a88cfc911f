// J1-J3, J31, J32: the start through the OTA download to the main menu, and the version gate and no-connection paths.
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
	[Fact]
	public void DownloadsTheBundlesThenShowsTheMainMenu()
	{
		using (GameBoot game = new GameBoot().Boot())
		{
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Assert.True(game.Logged("/iOS/weapons downloaded"));
			Assert.True(game.Logged("Upsight event OTA.Complete"));
			Assert.True(game.Logged("Upsight init"));
			Assert.True(game.Logged("AppsFlyer init com.example.game"));
			Assert.Equal(1, PlayerPrefs.GetInt("OTALoaded_3"));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Santanico));
			string screen = Commands.Screen();
			Assert.Contains("Panel_MainNav", screen);
			Assert.Contains("CurrentEnvironmentName: WILDERNESS", screen);
			Assert.Contains("Button_Play", screen);
			Assert.NotNull(LocManager.Instance);

			// A second start finds the bundles in the cache
			game.Log.Clear();
			Engine.Reset();
			game.Boot();
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Assert.True(game.Logged("/iOS/design from the cache"));
		}
	}

	[Fact]
	public void AnotherBinaryAsksForAnUpdateAndNoConnectionAsksForTheInternet()
	{
		using (GameBoot game = new GameBoot(true, Scenes.BinaryNumber + 1).Boot())
		{
			Assert.Equal("OTA", SceneManager.GetActiveScene().name);
			Assert.Contains("UPDATE REQUIRED", Commands.Screen());
			Assert.True(Commands.Click("Button_OK"));
			Assert.True(game.Logged("Application.OpenURL: http://itunes.apple.com/app/example-game/id0000000000"));
			Assert.True(Engine.QuitRequested);
		}
		using (GameBoot game = new GameBoot(false).Boot())
		{
			Assert.Equal("OTA", SceneManager.GetActiveScene().name);
			Assert.Contains("INTERNET CONNECTION REQUIRED", Commands.Screen());
			Assert.True(Commands.Click("Button_OK"));
			Engine.Run(3f);
			Assert.Contains("INTERNET CONNECTION REQUIRED", Commands.Screen());
		}

		// The server has lost a bundle: its size is unknown, its download fails, and the popup's OK tries again
		using (GameBoot game = new GameBoot())
		{
			IDictionary bundles = (IDictionary)typeof(OtaServer).GetField("bundles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Server);
			object weapons = bundles["weapons"];
			bundles.Remove("weapons");
			game.Boot();
			Assert.Equal("OTA", SceneManager.GetActiveScene().name);
			Assert.True(game.Logged("/iOS/design downloaded"));
			Assert.Contains("Network Error: 404", Commands.Screen());
			bundles["weapons"] = weapons;
			Assert.True(Commands.Click("Button_OK"));
			game.WaitForGameScene();
			Assert.Equal("Game", SceneManager.GetActiveScene().name);

			// A bundle already had but gone from the cache and the server: its error holds the start until OK tries again
			Engine.Reset();
			Caching.CleanCache();
			bundles.Remove("weapons");
			game.Boot();
			Assert.Equal("OTA", SceneManager.GetActiveScene().name);
			Assert.Contains("ERROR OPENING INTERNAL CONTENT: 404", Commands.Screen());
			bundles["weapons"] = weapons;
			Assert.True(Commands.Click("Button_OK"));
			game.WaitForGameScene();
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
		}
	}

	[Fact]
	public void LabelsShowTheirLineInTheSavedLanguage()
	{
		using (GameBoot game = new GameBoot())
		{
			PlayerPrefs.SetInt("CurrentLanguage", 1);
			game.Boot();
			Assert.Contains("Button_Play/Text: JOUER", Commands.Screen());
		}
	}
}
