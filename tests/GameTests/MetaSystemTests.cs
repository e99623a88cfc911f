// J35: save, load and reset of meta progress.
using System.IO;
using UnityEngine;
using Xunit;

public class MetaSystemTests
{
	[Fact]
	public void LoadSetsFirstTimeValuesSavedCoinsComeBackAndResetClearsThem()
	{
		using (GameBoot game = new GameBoot())
		{
			MetaSystem.Load();

			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Santanico));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Weapons.GetState(Weapon.WeaponNames.Stake));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Weapons.GetState(Weapon.WeaponNames.Pistols));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Environments.GetState(LevelManager.Environments.Wilderness));
			Assert.Equal(Unlockables.States.Locked, Unlockables.Characters.GetState(Player.Characters.Seth));
			Assert.Contains("SaveDataExists", File.ReadAllText(PlayerPrefs.FilePath));

			Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, 250);
			MetaSystem.Save();
			Inventory.Currencies.Set(Inventory.CurrencyTypes.Coins, 0);
			PlayerPrefs.FilePath = PlayerPrefs.FilePath;
			MetaSystem.Load();
			Assert.Equal(250, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));

			// Reset reloads the goals from the design bundle, so the content is downloaded first, as at boot
			game.Boot();
			Assert.Equal(250, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));

			MetaSystem.Reset();

			Assert.Equal(0, Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Santanico));
			PlayerPrefs.FilePath = PlayerPrefs.FilePath;
			Assert.Equal(0, PlayerPrefs.GetInt("Inventory_" + Inventory.Currencies + "_Coins"));
			Assert.Equal(1, PlayerPrefs.GetInt("SaveDataExists"));
		}
	}
}
