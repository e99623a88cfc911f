// J4-J7, J23, J28-J30, J33, J36: the front end, driven through the buttons, sliders and back key a player uses.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FrontEndTests : IDisposable
{
	// The perks chosen and the store's test answers are static: none is left for the next test
	public void Dispose()
	{
		Perks.Reset();
		IAP.ClearTestState();
	}

	static string CoinsKey { get { return "Inventory_" + Inventory.Currencies + "_Coins"; } }

	static int Coins { get { return Inventory.Currencies.Get(Inventory.CurrencyTypes.Coins); } }

	// A new player with some coins saved, and no store prices yet; the store stand-in set up by the test first (it answers
	// unpaid by default)
	static GameBoot Start(int coins, Action beforeBoot = null)
	{
		Perks.Reset();
		IAP.ClearTestState();
		((IDictionary)typeof(IAPCosts).GetField("database", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		GameBoot game = new GameBoot();
		PlayerPrefs.SetInt(CoinsKey, coins);
		if (beforeBoot != null)
			beforeBoot();
		game.Boot();
		Commands.Click("Button_OK");   // the main menu's first-time popup
		return game;
	}

	static bool PopupShows(string text)
	{
		return FromDuskUIManager.Instance.PopupWindow.gameObject.activeSelf && Commands.Screen().Contains(text);
	}

	[Fact]
	public void J4_LevelSelectBuysALockedPlaceWithCoinsThenSelectsIt()
	{
		using (GameBoot game = Start(500))
		{
			Assert.True(Commands.Click("Button_LevelSelect"));
			Assert.Contains("TitleText: OLD WEST", Commands.Screen());
			Assert.True(Commands.Click("OLD WEST"));   // Desert costs 1000: the shop opens
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.IAP));
			Assert.True(game.Logged("Coins is going into negative"));
			Assert.Equal(Unlockables.States.Locked, Unlockables.Environments.GetState(LevelManager.Environments.Desert));

			Assert.True(Commands.Click("Button_WatchAd"));
			Assert.True(Commands.Click("Button_Back"));
			Assert.True(Commands.Click("OLD WEST"));
			Assert.Equal(0, Coins);
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Environments.GetState(LevelManager.Environments.Desert));

			Assert.True(Commands.Click("OLD WEST"));
			Assert.Equal((int)LevelManager.Environments.Desert, PlayerPrefs.GetInt("SelectedEnvironment"));
			Assert.Contains("CurrentEnvironmentName: OLD WEST", Commands.Screen());
			UIMenuScene3D[] shown = UnityEngine.Object.FindObjectsOfType<UIMenuScene3D>();
			Assert.Single(shown);
			Assert.Equal(LevelManager.Environments.Desert, shown[0].environment);
			Assert.StartsWith("Skybox_Desert", ((SkyboxTuning)Build.Get(SkyboxController.Instance, "CurrentTuning")).name);
		}
	}

	[Fact]
	public void J5_ALockedCharacterShowsItsStorePriceAndAnUnpaidIAPLeavesItLockedAndTheCoins()
	{
		using (GameBoot game = Start(1500))
		{
			Assert.True(Commands.Click("Button_Characters"));
			Assert.Contains("Character_Kate/Locked/IAPCostText: $1.99", Commands.Screen());
			Assert.True(Commands.Click("Character_Kate"));
			Assert.True(PopupShows("PURCHASE FAILED!"));
			Assert.Equal(Unlockables.States.Locked, Unlockables.Characters.GetState(Player.Characters.Kate));
			Assert.Equal(1500, Coins);
		}
	}

	[Fact]
	public void J5_OfflineCharacterSelectBuysWithCoinsAndSelects()
	{
		using (GameBoot game = Start(1500, IAP.SetTestOffline))
		{
			Assert.True(Commands.Click("Button_Characters"));
			Assert.Equal(6, UnityEngine.Object.FindObjectsOfType<UIToggleButtonCharacterSelect>().Length);
			Assert.True(Commands.Click("Character_Seth"));   // 1500 coins
			Assert.Equal(0, Coins);
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Seth));
			Assert.True(Commands.Click("Character_Seth"));
			Assert.Equal((int)Player.Characters.Seth, PlayerPrefs.GetInt("SelectedCharacter"));
			Assert.Equal(Player.Characters.Seth, Player.Instance.CurrentCharacter);
			Assert.Contains("CurrentCharacterName: Seth Gecko", Commands.Screen());

			Assert.True(Commands.Click("Button_Characters"));
			Assert.DoesNotContain(Commands.Screen().Split('\n'), l => l.Contains("Character_Seth/") && l.Contains("OBJECTIVE SET"));
			Assert.True(Commands.Click("Character_Richie"));   // no coins left: the shop opens
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.IAP));
		}
	}

	[Fact]
	public void J6_ArmoryShowsEveryWeaponWithStatsAndPrices()
	{
		using (GameBoot game = Start(0))
		{
			Assert.True(Commands.Click("Button_Armory"));
			Assert.Equal(12, UnityEngine.Object.FindObjectsOfType<UIToggleButtonWeaponSelect>().Length);
			string screen = Commands.Screen();
			Assert.Contains("Weapon_Shotgun/WeaponName: SHOTGUN", screen);
			Assert.Contains("Weapon_Shotgun/Description: THE SHOTGUN", screen);
			Assert.Contains("Weapon_Shotgun/BarDamage: bar 0.60", screen);        // 60 of the best 100
			Assert.Contains("Weapon_Shotgun/AmmoOrDurability: AMMO", screen);
			Assert.Contains("Weapon_Chainsaw/AmmoOrDurability: DURABILITY", screen);
			Assert.Contains("Weapon_Shotgun/Locked/Text: LOCKED", screen);
			Assert.Contains("Weapon_Shotgun/CostText: 1000", screen);             // ShotgunFastUnlock
			Assert.Contains("Weapon_Stake/CostText: 300", screen);                // StakeUpgrade (unlocked)
			Assert.Contains("Weapon_Shotgun/ObjectivesUntilAvailableText: COMPLETE OBJECTIVE SET 4", screen);
			Assert.DoesNotContain("Weapon_Stake/ObjectivesUntilAvailableText", screen);
		}
	}

	[Fact]
	public void J7_PerksCostCoinsOrOpenTheShopAndTheDailyPerkIsFreeOnce()
	{
		using (GameBoot game = Start(200))
		{
			Perks.Types daily = Perks.DailyPerk;
			Perks.Types paid = daily == Perks.Types.Shield ? Perks.Types.StartWithWeapon : Perks.Types.Shield;
			Perks.Types dear = daily == Perks.Types.DoubleCash ? Perks.Types.DoubleAmmo : Perks.Types.DoubleCash;
			int cost = Perks.GetCost(paid);

			Assert.True(Commands.Click("Button_Perks"));
			Assert.Contains("Perk_" + daily + "/FreeLabel: FREE DAILY PERK", Commands.Screen());
			Assert.True(Commands.Click("Perk_" + paid));
			Assert.Equal(200 - cost, Coins);
			Assert.True(Perks.Get(paid));
			Assert.Contains("TotalText: " + cost, Commands.Screen());

			Assert.True(Commands.Click("Perk_" + dear));   // more than the coins left: the shop opens
			Assert.False(Perks.Get(dear));
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.IAP));
			Assert.True(Commands.Click("Button_Back"));

			Assert.True(Commands.Click("Perk_" + daily));
			Assert.True(Perks.Get(daily));
			Assert.Equal(200 - cost, Coins);
			Assert.True(Perks.IsDailyPerkAvailable());
			Assert.True(Commands.Click("Button_Back"));
			Assert.True(Commands.Click("Button_Play"));   // the run uses it up until tomorrow
			Assert.NotEqual("", PlayerPrefs.GetString("DailyPerkLastUsedDay"));
			Assert.False(Perks.IsDailyPerkAvailable());
			Engine.Run(1f);
			Assert.Contains("ComboCoinsText: +0", Commands.Screen());   // the run counts only the coins it gains
		}
	}

	[Fact]
	public void J23_MainNavArmoryAndPerksShowTheirFirstTimePopupOnce()
	{
		Perks.Reset();
		IAP.ClearTestState();
		using (GameBoot game = new GameBoot().Boot())
		{
			Assert.True(PopupShows("WELCOME!"));
			Assert.True(Commands.Click("Button_OK"));
			Assert.Equal(1, PlayerPrefs.GetInt("FTUEDisplayed_MainNav"));

			Assert.True(Commands.Click("Button_Armory"));
			Assert.True(PopupShows("THE ARMORY"));
			Assert.True(Commands.Click("Button_OK"));
			Assert.True(Commands.Click("Button_Back"));
			Assert.True(Commands.Click("Button_Perks"));
			Assert.True(PopupShows("BUY SURVIVAL GEAR"));
			Assert.True(Commands.Click("Button_OK"));
			Assert.Equal(1, PlayerPrefs.GetInt("FTUEDisplayed_Perks"));
			Assert.True(Commands.Click("Button_Back"));

			Assert.True(Commands.Click("Button_Armory"));
			Assert.False(FromDuskUIManager.Instance.PopupWindow.gameObject.activeSelf);

			Engine.Reset();
			game.Boot();
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainNav));
			Assert.False(FromDuskUIManager.Instance.PopupWindow.gameObject.activeSelf);
		}
	}

	[Fact]
	public void J28_RateUsButtonsSetRateStateAndOpenTheStore()
	{
		using (GameBoot game = Start(0))
		{
			// What UIObjectivesList does when a set of objectives is complete
			PanelManager.Instance.EnableScreen(PanelID.RateUs);
			Assert.True(Commands.Click("Button_NoRate"));
			Assert.Equal(2, PlayerPrefs.GetInt("RateState"));
			Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.RateUs));

			PanelManager.Instance.EnableScreen(PanelID.RateUs);
			Assert.True(Commands.Click("Button_RateUs"));
			Assert.Equal(3, PlayerPrefs.GetInt("RateState"));
			Assert.True(game.Logged("Application.OpenURL: https://play.google.com/store/apps/details?id=com.example.game"));
			Assert.False(PanelManager.Instance.IsScreenEnabled(PanelID.RateUs));
			Assert.False(UIShouldShowRateUsPanel.ShouldShowRateUsPanel());
		}
	}

	[Fact]
	public void J29_ShopListsTheProductsAndGrantsOnlyWhatTheStoreCallsPaid()
	{
		using (GameBoot game = Start(0))
		{
			Assert.True(Commands.Click("Button_Shop"));
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.IAP));
			Assert.Equal(IAPManager.productIDs.Length, FromDuskUIManager.Instance.IAPController.transform.childCount);
			Assert.Contains("IAP_coins_1000/ItemName: Pile of Blood Money", Commands.Screen());
			Assert.Contains("IAP_coins_1000/Price: $0.99", Commands.Screen());

			Assert.True(Commands.Click("IAP_coins_1000"));
			Assert.True(PopupShows("PURCHASE FAILED!"));
			Assert.Equal(0, Coins);
			Assert.True(Commands.Click("Button_OK"));

			IAP.SetTestPurchasePaid("coins_1000");
			IAP.SetTestPurchasePaid("character_seth");
			Assert.True(Commands.Click("IAP_coins_1000"));
			Assert.True(PopupShows("PURCHASE SUCCESSFUL!"));
			Assert.Equal(1000, Coins);
			Assert.Equal(1000, PlayerPrefs.GetInt(CoinsKey));
			Assert.True(game.Logged("AppsFlyer event af_purchase {af_currency=USD, af_revenue=$0.99, af_quantity=1}"));
			Assert.True(Commands.Click("Button_OK"));
			Assert.True(Commands.Click("IAP_character_seth"));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Seth));
		}
	}

	[Fact]
	public void J29_TheAndroidRestoreUnlocksAWeaponOrCharacterTheStoreStillHoldsAndConsumesIt()
	{
		GooglePurchase katana = new GooglePurchase { productId = "weapon_katana", developerPayload = "consume" };
		GooglePurchase kate = new GooglePurchase { productId = "character_kate" };
		using (GameBoot game = Start(0, () => IAP.androidPurchasedItems.AddRange(new[] { katana, kate })))
		{
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Weapons.GetState(Weapon.WeaponNames.Katana));
			Assert.Equal(1, Inventory.WeaponLevels.Get(Weapon.WeaponNames.Katana));
			Assert.Equal(Unlockables.States.Unlocked, Unlockables.Characters.GetState(Player.Characters.Kate));
			Assert.Equal(new[] { kate }, IAP.androidPurchasedItems);
		}
	}

	[Fact]
	public void J30_WatchingAnAdPays500CoinsAndShowsTheRewardPopup()
	{
		using (GameBoot game = Start(0))
		{
			Assert.True(Commands.Click("Button_Shop"));
			Assert.True(Commands.Click("Button_WatchAd"));
			Assert.Equal(500, Coins);
			Assert.Equal(500, PlayerPrefs.GetInt(CoinsKey));
			Assert.True(PopupShows("You've been awarded 500 Blood Money!"));
			Assert.True(game.Logged("Upsight event Ad_Reward {Coins=500}"));
			Assert.True(Commands.Click("Button_OK"));

			// The next ad is ready at once in the stand-in network, so the button is active again
			Assert.True(GameObject.Find("Button_WatchAd").GetComponent<Button>().interactable);
			Assert.True(Commands.Click("Button_WatchAd"));
			Assert.Equal(1000, Coins);
		}
	}

	[Fact]
	public void J33_VolumeSlidersSetTheMusicAndSoundCategories()
	{
		using (GameBoot game = Start(0))
		{
			Assert.True(Commands.Click("Button_Settings"));
			Assert.True(Commands.Slide("Slider_Music", 0.25f));
			Assert.Equal(0.25f, AudioController.GetCategoryVolume("MUSIC"));
			Assert.Equal(0.25f, AudioController.GetCategoryVolume("MusicMenu"));
			Assert.Equal(1f, AudioController.GetCategoryVolume("SFX"));
			Assert.True(Commands.Slide("Slider_SFX", 0.5f));
			Assert.Equal(0.5f, AudioController.GetCategoryVolume("SFX"));
			Assert.Equal(0.5f, AudioController.GetCategoryVolume("Player"));
			Assert.Equal(0.25f, AudioController.GetCategoryVolume("MUSIC"));
			Commands.Slide("Slider_Music", 1f);
			Commands.Slide("Slider_SFX", 1f);
		}
	}

	[Fact]
	public void J36_QuitFromThePauseMenuSavesAndReloadsTheGameScene()
	{
		using (Track track = new Track("J36", p => Combat.Coins(p, 0, 10f, 3)))
		using (GameBoot game = Start(0, () => PlayerPrefs.SetInt("FTUETutorialFinished", 1)))
		{
			Assert.True(Commands.Click("Button_Play"));
			for (int i = 0; i < 2000 && Coins < 30; i++)   // coins picked up on the run, not saved yet
				Engine.Frame();
			Assert.Equal(30, Coins);
			Assert.Equal(0, PlayerPrefs.GetInt(CoinsKey));
			PanelManager before = PanelManager.Instance;
			Assert.True(Commands.Click("Button_Pause"));
			Assert.True(Commands.Click("Button_Quit"));
			Engine.Run(0.5f);

			Assert.False(ReferenceEquals(before, PanelManager.Instance));
			Assert.True(PanelManager.Instance.IsScreenEnabled(PanelID.MainNav));
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(30, PlayerPrefs.GetInt(CoinsKey));
			Assert.Equal(30, Coins);
		}
	}
}
