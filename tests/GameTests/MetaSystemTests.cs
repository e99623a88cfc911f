// J35: save, load and reset of meta progress.
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MetaSystemTests
{
	[Fact]
	public void LoadSetsFirstTimeValuesSavedCoinsComeBackAndResetClearsThem()
	{
		Engine.Reset();
		string folder = Path.Combine(Path.GetTempPath(), "J35-" + Path.GetRandomFileName());
		string prefsFile = Path.Combine(folder, "PlayerPrefs.txt");
		Directory.CreateDirectory(folder);
		PlayerPrefs.FilePath = prefsFile;
		PlayerPrefs.DeleteAll();
		Caching.CachePath = Path.Combine(folder, "Cache");

		MetaSystem.Load();

		Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Santanico));
		Assert.Equal(Unlockables.States.Unlocked, Unlockables.Weapons.GetState(Weapon.WeaponNames.Stake));
		Assert.Equal(Unlockables.States.Unlocked, Unlockables.Weapons.GetState(Weapon.WeaponNames.Pistols));
		Assert.Equal(Unlockables.States.Unlocked, Unlockables.Environments.GetState(LevelManager.Environments.Wilderness));
		Assert.Equal(Unlockables.States.Locked, Unlockables.Characters.GetState(Player.Characters.Seth));
		Assert.Contains("SaveDataExists", File.ReadAllText(prefsFile));

		Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, 250);
		MetaSystem.Save();
		Inventory.Currencies.Set(Inventory.CurrencyTypes.Coins, 0);
		PlayerPrefs.FilePath = prefsFile;
		MetaSystem.Load();
		Assert.Equal(250, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));

		// Reset reloads the goals from the design bundle, so the content is downloaded first, as at boot
		OtaServer server = OtaServer.Start(null, Scenes.BinaryNumber, new[] { 1, 1, 1, 1 });
		try
		{
			Scenes.Register(server.Url);
			SceneManager.LoadScene("OTA");
			for (int i = 0; i < 6000 && SceneManager.GetActiveScene().name != "Game"; i++)
			{
				Engine.Frame();
				Thread.Sleep(1);
			}
			Assert.Equal("Game", SceneManager.GetActiveScene().name);
			Assert.Equal(250, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));

			MetaSystem.Reset();

			Assert.Equal(0, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Santanico));
			PlayerPrefs.FilePath = prefsFile;
			Assert.Equal(0, PlayerPrefs.GetInt("Inventory_" + Inventory.Currencies + "_Coins"));
			Assert.Equal(1, PlayerPrefs.GetInt("SaveDataExists"));
		}
		finally
		{
			server.Stop();
			Engine.Reset();
			Directory.Delete(folder, true);
		}
	}
}
