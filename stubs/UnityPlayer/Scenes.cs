// Stand-in for the Unity player on a phone: builds the placeholder scenes "OTA" (build index 0) and "Game" in code,
// blank GameObjects carrying the game's own components, wired as the scenes' inspector would wire them, no art.
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
	// The app's binary number, as the OTA scene sets OTAManager.currentBinaryNumber; the server answers it by default.
	public const int BinaryNumber = 1;

	// Where OTAManager finds the content (the OTA server stand-in); set before the "OTA" scene loads.
	public static string OtaUrl = "http://127.0.0.1:9";

	// The objects of the last Game scene built, for the player's commands and the tests.
	public static GameObject UIRoot { get; private set; }

	static LevelManager levelManager;

	// Called with the scene's name when a scene has been built (the player prints it).
	public static Action<string> SceneBuilt;

	// Registers the scenes in build order and serves the bundles' placeholder prefabs.
	public static void Register(string otaUrl)
	{
		OtaUrl = otaUrl;
		SceneManager.RegisterScene("OTA", BuildOTA);
		SceneManager.RegisterScene("Game", BuildGame);
		AssetBundle.PrefabProvider = Prefabs.Provide;
		Resources.Provider = LoadResource;
	}

	// Resources/LevelPictures/<name>: a blank sprite of that name.
	static UnityEngine.Object LoadResource(string path, Type type)
	{
		if (!path.StartsWith("LevelPictures/") || !type.IsAssignableFrom(typeof(Sprite)))
			return null;
		Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		sprite.name = path.Substring("LevelPictures/".Length);
		return sprite;
	}

	// ---------------------------------------------------------------- OTA

	public static void BuildOTA()
	{
		GameObject ota = Build.Root("OTAManager");
		Build.Add<OTAManager>(ota,
			"otaLocation", OTAManager.otaLocations.localNetwork,
			"localNetworkURL", OtaUrl,
			"currentBinaryNumber", BinaryNumber);
		Build.Add<AndroidHTTPSWorkaround>(ota);
		Build.Add<SetTargetFramerate>(ota);

		GameObject canvas = Build.Root("Canvas_OTA");
		Build.Add<Canvas>(canvas);
		GameObject ui = UI(canvas, "OTAUI");
		OTAUIController controller = Build.Add<OTAUIController>(ui);
		GameObject progress = UI(ui, "Progress");
		Build.Set(controller, "ProgressHierarchy", progress);
		Build.Set(controller, "MessageText", Label(progress, "Message", "CHECKING FOR CONTENT"));
		Build.Set(controller, "ProgressBar", Img(progress, "ProgressBar"));
		Build.Set(controller, "ProgressText", Label(progress, "ProgressText", ""));
		GameObject wait = UI(ui, "PleaseWait", false);
		Label(wait, "PleaseWaitText", "PLEASE WAIT...");
		Build.Set(controller, "PleaseWaitHierarchy", wait);
		Build.Set(controller, "Popup", Popup<PopupWindowUI>(ui, "Popup"));

		Build.Activate();
		if (SceneBuilt != null)
			SceneBuilt("OTA");
	}

	// ---------------------------------------------------------------- Game

	public static void BuildGame()
	{
		GameObject settings = Build.Root("GameSettings");
		GameSettings gameSettings = Build.Add<GameSettings>(settings);
		WireGameSettings(gameSettings);

		GameObject audio = Build.Root("AudioController");
		AudioController audioController = Build.Add<AudioController>(audio);
		List<AudioCategory> categories = new List<AudioCategory>();
		foreach (string name in new[] { "MUSIC", "MusicMenu", "PLAYER", "Player", "Weapon", "SFX", "FX", "Footstep" })
			categories.Add(new AudioCategory { Name = name, Volume = 1f });
		audioController.AudioCategories = categories.ToArray();

		Build.Add<LocManager>(Build.Root("LocManager"));
		Build.Add<TimeScaleController>(Build.Root("TimeScaleController"));

		GameObject lights = Build.Root("PlayerLights");
		Build.Add<PlayerLightController>(lights,
			"KeyLight", Build.Add<Light>(Build.Child(lights, "KeyLight")),
			"OnTrackLight", Build.Add<Light>(Build.Child(lights, "OnTrackLight")));

		GameObject skybox = Build.Root("Skybox");
		Build.Add<SkyboxController>(skybox,
			"SkyboxSpawnParent", Build.Child(skybox, "SkyboxSpawnParent").transform,
			"SkyboxPrefabTemple", Prefabs.Skybox("Skybox_Temple"),
			"SkyboxPrefabDesert", Prefabs.Skybox("Skybox_Desert"),
			"SkyboxPrefabWarehouse", Prefabs.Skybox("Skybox_Warehouse"),
			"SkyboxPrefabNightDesert", Prefabs.Skybox("Skybox_NightDesert"));

		GameObject cameraRoot = Build.Root("PlayerCamera");
		GameObject mainCamera = Build.Child(cameraRoot, "Main Camera");
		mainCamera.tag = "MainCamera";
		Build.Add<Camera>(mainCamera);
		Build.Add<Camera>(Build.Child(mainCamera, "SkyboxCamera"));
		Build.Add<PlayerCamera>(cameraRoot,
			"CameraTransform", mainCamera.transform,
			"BlendingCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

		GameObject level = Build.Root("LevelManager");
		Build.Add<PlayAudio>(level);
		Build.Add<StopAudio>(level);
		levelManager = Build.Add<LevelManager>(level, "TutorialLevel", OtaServer.TutorialLevel,
			"TutorialEnvironment", LevelManager.Environments.Wilderness, "TutorialCharacter", Player.Characters.Santanico);

		GameObject player = Build.Root("Player");
		WirePlayer(player);

		Build.Add<EnvironmentSwapping>(Build.Root("EnvironmentSwapping"));

		FromDuskUIManager uiManager = Build.Add<FromDuskUIManager>(Build.Root("FromDuskUIManager"));

		// The 3D menu scene (PanelID.MenuScene): the environments' pre-game scenes and the character's spot
		GameObject menuScene = Build.Root("GO_MenuScene");
		Build.Add<UIPanel>(menuScene);
		GameObject sceneParent = Build.Child(menuScene, "SceneParent");
		GameObject characterLocator = Build.Child(menuScene, "CharacterLocator");
		Build.Add<UISceneManager>(menuScene).SceneParent = sceneParent.transform;
		menuScene.GetComponent<UISceneManager>().CharacterLocator = characterLocator.transform;
		DragToRotate drag = Build.Add<DragToRotate>(Build.Child(menuScene, "DragToRotate"));
		drag.TransformToRotate = player.transform.Find("Art");

		// The screens shown when the scene starts (all panels are awake once, as in the scene file)
		PanelManager panelManager = Build.Add<PanelManager>(Build.Root("PanelManager"),
			"FirstScreens", new[] { PanelID.MainNav, PanelID.MenuScene, PanelID.Background, PanelID.Currency });

		UIRoot = Build.Root("Canvas");
		Build.Add<Canvas>(UIRoot);
		Camera uiCamera = Build.Add<Camera>(Build.Child(UIRoot, "UICamera"));
		Build.Set(uiManager, "UICamera", uiCamera);

		for (int i = 0; i < 4; i++)
		{
			GameObject cover = UI(UIRoot, "ScreenCover_" + i);
			Img(cover);
			Build.Add<ScreenCover>(cover, "Index", i);
		}
		Build.Add<ScreenHealthVignette>(Img(UI(UIRoot, "ScreenHealthVignette")).gameObject);
		GameObject shield = UI(UIRoot, "ScreenShieldOverlay");
		Build.Add<Animator>(shield);
		Build.Add<ScreenShieldOverlay>(shield);
		Build.Add<ScreenSunGlow>(Img(UI(UIRoot, "ScreenSunGlow")).gameObject);

		UIPanel[] panels = new UIPanel[Enum.GetValues(typeof(PanelID)).Length];
		foreach (PanelID id in Enum.GetValues(typeof(PanelID)))
		{
			if (id == PanelID.MenuScene)
			{
				panels[(int)id] = menuScene.GetComponent<UIPanel>();
				continue;
			}
			GameObject panel = UI(UIRoot, PanelName(id));
			Build.Add<Animator>(panel);
			panels[(int)id] = Build.Add<UIPanel>(panel);
			FillPanel(id, panel, panelManager, uiManager);
		}
		panelManager.panels = panels;

		uiManager.PopupWindow = Popup<PopupWindowUI>(UIRoot, "PopupWindow");

		Build.Activate();
		if (SceneBuilt != null)
			SceneBuilt("Game");
	}

	// The GameObject names the panels have in the scene (PanelEnum.cs)
	public static string PanelName(PanelID id)
	{
		switch (id)
		{
			case PanelID.HUD: return "Panel_Hud";
			case PanelID.EOR: return "Panel_Eor";
			case PanelID.BackNav: return "GO_BackNav";
			case PanelID.MenuScene: return "GO_MenuScene";
			case PanelID.DailyRewards: return "GO_DailyRewards";
			case PanelID.StoryMode_Dialog: return "Panel_StoryModeDialog";
			default: return "Panel_" + id;
		}
	}

	// ---------------------------------------------------------------- game objects

	public static WeaponInfo.WeaponTypes WeaponType(Weapon.WeaponNames weapon)
	{
		switch (weapon)
		{
			case Weapon.WeaponNames.Dagger:
			case Weapon.WeaponNames.Stake:
			case Weapon.WeaponNames.Machete:
			case Weapon.WeaponNames.Katana:
				return WeaponInfo.WeaponTypes.Melee;
			case Weapon.WeaponNames.Chainsaw:
			case Weapon.WeaponNames.Stakehammer:
				return WeaponInfo.WeaponTypes.Special;
			default:
				return WeaponInfo.WeaponTypes.Ranged;
		}
	}

	static void WireGameSettings(GameSettings settings)
	{
		for (int i = 0; i < (int)Weapon.WeaponNames.None; i++)
		{
			Weapon.WeaponNames weapon = (Weapon.WeaponNames)i;
			WeaponInfo info = new WeaponInfo();
			info.WeaponType = WeaponType(weapon);
			info.Hand = weapon == Weapon.WeaponNames.Pistols || weapon == Weapon.WeaponNames.Flintlocks
				? WeaponInfo.Hands.OneInEachHand : WeaponInfo.Hands.Right;
			info.AmountUsedPerAttack = 1;
			info.Description = "THE " + Weapon.GetName(weapon);
			info.Icon = NamedSprite("Icon_" + weapon);
			info.LargeImage = NamedSprite("Image_" + weapon);
			info.OnTrackPickupArt = Combat.WeaponPickupArt(weapon);
			string field = weapon == Weapon.WeaponNames.Flintlocks ? "WeaponInfoFlintlock" : "WeaponInfo" + weapon;
			Build.Set(settings, field, info);
		}
		AnimationCurve linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Build.Set(settings, "EnemyHardHealthCurve", linear);
		Build.Set(settings, "EnemyHardDamageCurve", linear);
		settings.CameraSlideAnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		settings.EnemyMeleeColliderPrefab = Combat.EnemyMeleeCollider();
		Interactions.WireGameSettings(settings);
	}

	public static Sprite NamedSprite(string name)
	{
		Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
		sprite.name = name;
		return sprite;
	}

	static void WirePlayer(GameObject go)
	{
		Build.Add<FollowSpline>(go);
		Build.Add<TouchGestures>(go);
		GameObject art = Build.Child(go, "Art");
		Player player = Build.Add<Player>(go);

		foreach (Player.Characters c in Enum.GetValues(typeof(Player.Characters)))
			Build.Set(player, "Config" + c, CharacterConfig(c));

		Transform Locator(string name, float y)
		{
			Transform t = Build.Child(go, name).transform;
			t.localPosition = new Vector3(0f, y, 0f);
			return t;
		}
		player.CameraTarget = Locator("CameraTarget", 1.6f);
		Build.Set(player, "HeadLocator", Locator("HeadLocator", 1.7f));
		Build.Set(player, "FeetLocator", Locator("FeetLocator", 0.1f));
		Build.Set(player, "DropshadowTrans", Locator("Dropshadow", 0f));
		Transform ikTarget = Locator("IKTarget", 1.5f);
		Build.Set(player, "IKTargetTrans", ikTarget);
		GameObject ikPivot = Build.Child(go, "IKTargetPivot");
		Build.Set(player, "IKTargetPivot", ikPivot.transform);
		Build.Set(player, "IKTargetPos", Build.Child(ikPivot, "IKTargetPos").transform);
		Build.Set(player, "RagdollGround", Build.Child(go, "RagdollGround", false));
		Build.Set(player, "SlidePFX", Build.Add<ParticleSystem>(Build.Child(art, "SlidePFX")));
		Build.Set(player, "Weapon2HAnimator", Build.Add<Animator>(Build.Child(art, "Weapon2H")));

		PFXContainerList pfx = Build.Add<PFXContainerList>(Build.Child(go, "PFX"));
		Build.Set(pfx, "EntriesDeath", new[] { Prefabs.Particles("PFX_BloodSpray01"), Prefabs.Particles("PFX_Lightning01") });
		Build.Set(player, "PFXList", pfx);

		Build.Set(player, "RegularHitPFX", AttackPFX("PFX_HitRegular", Player.AttackPFXTypes.Regular));
		Build.Set(player, "CriticalHitPFX", AttackPFX("PFX_HitCritical", Player.AttackPFXTypes.Critical));
		Build.Set(player, "ShieldHitPFX", AttackPFX("PFX_HitShield", Player.AttackPFXTypes.Shield));
		Build.Set(player, "ShootOnTrackHitPFX", AttackPFX("PFX_HitShootOnTrack", Player.AttackPFXTypes.ShootOnTrack));
		Build.Set(player, "BasicCurrencyPFXPrefab", PickupPFX("PFX_PickupCoin", Player.CollideReactions.PickedUpBasicCurrency));
		Build.Set(player, "HealthPFXPrefab", PickupPFX("PFX_PickupHealth", Player.CollideReactions.PickedUpHealth));
		Build.Set(player, "GroundBloodPFXPrefab", Prefabs.GroundBlood());
		Build.Set(player, "ShootNonEnemyPFXPrefab", Prefabs.Particles("PFX_ShootNonEnemy"));
		Build.Set(player, "AttackSlashPrefab", Prefabs.AttackSlash());
	}

	static GameObject AttackPFX(string name, Player.AttackPFXTypes type)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Build.Add<ParticleSystem>(go);
			Build.Add<PFXWithEndCallback>(go, "AttackType", type);
			return go;
		});
	}

	static GameObject PickupPFX(string name, Player.CollideReactions reaction)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Build.Add<ParticleSystem>(go);
			Build.Add<PFXPickup>(go).CollideReaction = reaction;
			return go;
		});
	}

	public static PlayerConfig CharacterConfig(Player.Characters character)
	{
		PlayerConfig config = Build.Asset<PlayerConfig>("Config" + character);
		switch (character)
		{
			case Player.Characters.Freddie: config.FullName = "Freddie Gonzalez"; break;
			case Player.Characters.Seth: config.FullName = "Seth Gecko"; break;
			case Player.Characters.Santanico: config.FullName = "Santanico Pandemonium"; config.IsFemale = true; break;
			case Player.Characters.Richie: config.FullName = "Richie Gecko"; break;
			case Player.Characters.Kate: config.FullName = "Kate Fuller"; config.IsFemale = true; break;
			default: config.FullName = "The " + character; break;
		}
		config.ShortName = character.ToString();
		config.LargeSprite = NamedSprite("Portrait_" + character);
		config.SmallSprite = NamedSprite("Icon_" + character);
		config.AudioImpact = "P_Impact";
		config.AudioPickup = "P_Pickup";
		config.AudioVOGrunt = "VO_" + character + "_Grunt";
		config.AudioVOPain = "VO_" + character + "_Pain";
		config.QTESpecialMove = "QTE_Special";
		config.QTEAnimsSwipeUp = new[] { "QTE_SwipeUp" };
		config.QTEAnimsSwipeDown = new[] { "QTE_SwipeDown" };
		config.QTEAnimsSwipeLeft = new[] { "QTE_SwipeLeft" };
		config.QTEAnimsSwipeRight = new[] { "QTE_SwipeRight" };
		return config;
	}

	// ---------------------------------------------------------------- panels

	static void FillPanel(PanelID id, GameObject panel, PanelManager panelManager, FromDuskUIManager uiManager)
	{
		switch (id)
		{
			case PanelID.HUD: FillHUD(panel, panelManager); break;
			case PanelID.MainNav: FillMainNav(panel, panelManager); break;
			case PanelID.LevelSelect:
			{
				LocLabel(panel, "Title", LocManager.Categories.Frontend, 8);
				UILevelList list = Build.Add<UILevelList>(UI(panel, "LevelList"));
				Build.Set(list, "EventButtonPrefab", Prefabs.LevelButton());
				Build.Set(list, "IntervalX", 300f);
				BackButton(panel, panelManager);
				break;
			}
			case PanelID.EOR:
				uiManager.EORControllerMain = FillEOR(panel, "FailedInitial", false);
				break;
			case PanelID.EORTutorial:
				uiManager.EORControllerTutorial = FillEOR(panel, "On", true);
				break;
			case PanelID.Pause:
			{
				LocLabel(panel, "Title", LocManager.Categories.HUD, 1);
				Button resume = Button(panel, "Button_Resume", panelManager, "DisableScreen", PanelID.Pause);
				resume.onClick.AddPersistentListener(UIRoot.transform.Find(PanelName(PanelID.HUD)).GetComponent<HUD>(), "ShowGetReady");
				LocLabel(resume.gameObject, "Text", LocManager.Categories.HUD, 2);
				Build.Add<AndroidBackButton>(resume.gameObject);
				// Quit: saves and reloads the game scene, which starts at the main menu
				Button quit = Button(panel, "Button_Quit", Build.Add<ReloadCurrentScene>(panel), "ReloadScene");
				LocLabel(quit.gameObject, "Text", LocManager.Categories.HUD, 3);
				break;
			}
			case PanelID.Revive:
			{
				UIReviveController revive = Build.Add<UIReviveController>(panel);
				Build.Set(revive, "TimerFillImage", Bar(panel, "TimerFill"));
				Build.Set(revive, "TimerNumberText", Label(panel, "TimerNumber", "5"));
				Button cash = Button(panel, "Button_ReviveCash", revive, "CashButtonPressed");
				Build.Set(revive, "ButtonReviveCash", cash);
				Build.Set(revive, "TextReviveCash", Label(cash.gameObject, "Cost", ""));
				Button(panel, "Button_ReviveSkip", revive, "ReviveSkipped", null, "NO THANKS");
				uiManager.ReviveController = revive;
				break;
			}
			case PanelID.Settings:
			{
				VolumeControl volume = Build.Add<VolumeControl>(panel);
				LocLabel(panel, "MusicLabel", LocManager.Categories.Frontend, 12);
				Slider(panel, "Slider_Music", volume, "SetMusicLevel");
				LocLabel(panel, "SFXLabel", LocManager.Categories.Frontend, 13);
				Slider(panel, "Slider_SFX", volume, "SetSFXLevel");
				BackButton(panel, panelManager);
				break;
			}
			case PanelID.CharacterSelect:
			{
				LocLabel(panel, "Title", LocManager.Categories.Frontend, 2);
				UICharacterList list = Build.Add<UICharacterList>(UI(panel, "CharacterList"));
				Build.Set(list, "CharacterButtonPrefab", Prefabs.CharacterButton());
				List<UIToggleButtonCharacterSelect.CharacterInfo> infos = new List<UIToggleButtonCharacterSelect.CharacterInfo>();
				foreach (Player.Characters c in Enum.GetValues(typeof(Player.Characters)))
					infos.Add(new UIToggleButtonCharacterSelect.CharacterInfo { PortraitImage = NamedSprite("Portrait_" + c), BackgroundImage = NamedSprite("Background_" + c) });
				Build.Set(list, "CharacterInfos", infos.ToArray());
				uiManager.CharacterList = list;
				BackButton(panel, panelManager);
				break;
			}
			case PanelID.Objectives:
			{
				LocLabel(panel, "Title", LocManager.Categories.Frontend, 5);
				UIObjectivesList list = Build.Add<UIObjectivesList>(UI(panel, "ObjectivesList"));
				Build.Set(list, "GoalPrefab", Prefabs.Goal());
				GameObject rewards = UI(panel, "Rewards");
				UIObjectivesRewardList rewardList = Build.Add<UIObjectivesRewardList>(rewards);
				Build.Set(rewardList, "RewardPanelPrefab", Prefabs.RewardPanel("UI_ObjRewardPanel"));
				Build.Set(rewardList, "RewardPanelPrefabCoins", Prefabs.RewardPanel("UI_ObjRewardPanelCoins"));
				Build.Set(list, "RewardInfoScript", rewardList);
				Build.Set(list, "DisableDuringAnimations", BackButton(panel, panelManager).gameObject);
				break;
			}
			case PanelID.RateUs:
			{
				UIShouldShowRateUsPanel rate = Build.Add<UIShouldShowRateUsPanel>(panel);
				UIOpenURL url = Build.Add<UIOpenURL>(panel);
				Label(panel, "Message", "ENJOYING THE GAME? PLEASE RATE US!");
				Button rateUs = Button(panel, "Button_RateUs", rate, "RateUsClick", null, "RATE US");
				rateUs.onClick.AddPersistentListener(url, "OpenURLAndroidOnly", "https://play.google.com/store/apps/details?id=com.example.game");
				rateUs.onClick.AddPersistentListener(url, "OpenUrliOSOnly", "http://itunes.apple.com/app/example-game/id0000000000");
				rateUs.onClick.AddPersistentListener(rate, "DisableScreen");
				Button(panel, "Button_NoRate", rate, "NoRateClick", null, "NO THANKS").onClick.AddPersistentListener(rate, "DisableScreen");
				Button(panel, "Button_Later", rate, "DisableScreen", null, "LATER");
				break;
			}
			case PanelID.Armory:
			{
				LocLabel(panel, "Title", LocManager.Categories.Frontend, 3);
				UIArmoryController armory = Build.Add<UIArmoryController>(panel);
				armory.WeaponList = Build.Add<UIWeaponList>(UI(panel, "WeaponList"));
				Build.Set(armory.WeaponList, "WeaponButtonPrefab", Prefabs.WeaponButton());
				uiManager.ArmoryController = armory;
				SetFTUE(panel, FTUEManager.FTUEs.Armory, "THE ARMORY", "SEE WHAT EACH WEAPON CAN DO, AND WHAT IT COSTS TO UNLOCK OR UPGRADE IT.");
				BackButton(panel, panelManager);
				break;
			}
			case PanelID.Perks:
				FillPerks(panel, panelManager);
				break;
			case PanelID.IAP:
			{
				LocLabel(panel, "Title", LocManager.Categories.Frontend, 6);
				UIIAPController shop = Build.Add<UIIAPController>(UI(panel, "Products"));
				Build.Set(shop, "ProductButtonPrefab", Prefabs.ProductButton());
				uiManager.IAPController = shop;
				// The ad button: its first child shows while an ad is ready
				GameObject ad = UI(panel, "Button_WatchAd");
				Img(ad);
				Build.Add<Button>(ad);
				Label(UI(ad, "AdReady"), "Text", "WATCH AN AD FOR BLOOD MONEY");
				Build.Add<UIWatchAdForCoins>(ad, "coinTextObject", Label(ad, "Reward", ""));
				BackButton(panel, panelManager);
				break;
			}
			case PanelID.Shop:
			case PanelID.Statistics:
			case PanelID.Credits:
				BackButton(panel, panelManager);
				break;
		}
	}

	static void FillPerks(GameObject panel, PanelManager panelManager)
	{
		LocLabel(panel, "Title", LocManager.Categories.Frontend, 4);
		GameObject total = UI(panel, "Total");
		Label(total, "TotalLabel", "SPENT");
		SimpleTotalCounter counter = Build.Add<SimpleTotalCounter>(total, "TotalText", Label(total, "TotalText", "0"));
		UIToggleButtonPerk anyPerk = null;
		foreach (Perks.Types type in Enum.GetValues(typeof(Perks.Types)))
		{
			GameObject go = UI(panel, "Perk_" + type);
			Img(go);
			UIToggleButtonPerk perk = Build.Add<UIToggleButtonPerk>(go, "PerkType", type, "TotalCounter", counter);
			Label(go, "Name", type == Perks.Types.StartWithWeapon ? "START WITH A WEAPON" : type == Perks.Types.DoubleAmmo ? "DOUBLE AMMO"
				: type == Perks.Types.DoubleCash ? "DOUBLE CASH" : "SHIELD");
			WireToggleButton(perk);
			GameObject cost = UI(go, "Cost");
			Build.Set(perk, "CostHierarchy", cost);
			Build.Set(perk, "CostLabel", Label(cost, "CostText", ""));
			Build.Set(perk, "FreeLabel", LocLabel(go, "FreeLabel", LocManager.Categories.Frontend, 16).gameObject);
			Build.Set(perk, "DailyPerkOverlay", UI(go, "DailyPerkOverlay"));
			anyPerk = perk;
		}
		SetFTUE(panel, FTUEManager.FTUEs.Perks, "PERKS", "BUY SURVIVAL GEAR FOR YOUR NEXT RUN. ONE PERK IS FREE EVERY DAY!");
		BackButton(panel, panelManager);

		// Starting a run uses up the daily perk if it was chosen
		Button play = UIRoot.transform.Find(PanelName(PanelID.MainNav) + "/Button_Play").GetComponent<Button>();
		play.onClick.AddPersistentListener(anyPerk, "SaveDailyPerkChoice");
	}

	// A screen's first-time popup (UIPanel.FTUE)
	static void SetFTUE(GameObject panel, FTUEManager.FTUEs ftue, string title, string message)
	{
		FTUEManager.FTUEInfo info = new FTUEManager.FTUEInfo();
		info.FTUE = ftue;
		info.PopupMessage = new PopupMessageBase.PopupInfo(title, null, message, "OK", PopupMessageBase.Containers.Default);
		Build.Set(panel.GetComponent<UIPanel>(), "FTUE", info);
	}

	static void FillMainNav(GameObject panel, PanelManager panelManager)
	{
		SetFTUE(panel, FTUEManager.FTUEs.MainNav, "WELCOME!", "PICK A CHARACTER, A WEAPON AND A PLACE, THEN RUN FROM DUSK TILL DAWN!");
		UIMainNavPopulator populator = Build.Add<UIMainNavPopulator>(panel);
		Build.Set(populator, "CurrentCharacterName", Label(panel, "CurrentCharacterName", ""));
		Build.Set(populator, "CurrentCharacterPortrait", Img(panel, "CurrentCharacterPortrait"));
		Build.Set(populator, "NextCharacterName", Label(panel, "NextCharacterName", ""));
		Build.Set(populator, "CurrentEnvironmentName", Label(panel, "CurrentEnvironmentName", ""));

		LocButton(panel, "Button_Play", 1).onClick.AddPersistentListener(levelManager, "StartLevel", false);
		NavButton(panel, "Button_Characters", panelManager, PanelID.CharacterSelect, 2);
		NavButton(panel, "Button_Armory", panelManager, PanelID.Armory, 3);
		NavButton(panel, "Button_Perks", panelManager, PanelID.Perks, 4);
		NavButton(panel, "Button_Objectives", panelManager, PanelID.Objectives, 5);
		NavButton(panel, "Button_Shop", panelManager, PanelID.IAP, 6);
		NavButton(panel, "Button_Settings", panelManager, PanelID.Settings, 7);
		NavButton(panel, "Button_LevelSelect", panelManager, PanelID.LevelSelect, 8);
		Build.Add<AndroidBackButtonQuit>(panel);
	}

	static void FillHUD(GameObject panel, PanelManager panelManager)
	{
		HUD hud = Build.Add<HUD>(panel);
		GameObject main = UI(panel, "Main");
		Build.Set(hud, "MainHUDHierarchy", main);
		Build.Set(hud, "SpawnedParentTrans", UI(panel, "Spawned").transform);
		Build.Set(hud, "CashAnimator", Build.Add<Animator>(UI(main, "Cash")));
		GameObject perfect = UI(panel, "PopupPerfect");
		Build.Set(hud, "PopupPerfectAnimator", Build.Add<Animator>(perfect));
		GameObject getReady = UI(panel, "GetReady");
		Build.Add<PauseNotifier>(getReady);
		Label(getReady, "GetReadyText", "GET READY");
		Build.Set(hud, "GetReadyScript", Build.Add<HUDGetReady>(getReady));
		GameObject pause = UI(main, "PauseButton");
		Button pauseButton = Button(pause, "Button_Pause", panelManager, "EnableScreen", PanelID.Pause);
		pauseButton.onClick.AddPersistentListener(getReady.GetComponent<PauseNotifier>(), "Pause");
		Build.Add<DisableInTutorial>(pauseButton.gameObject);
		Build.Set(hud, "PauseButtonHierarchy", pause);

		Build.Set(hud, "RangeAttackIndicatorPrefab", Indicator<HUDIndicatorIcon>("HUD_RangeAttackIndicator"));
		Build.Set(hud, "HealthBarIndicatorPrefab", Indicator<HUDIndicatorHealthBar>("HUD_HealthBarIndicator"));
		Build.Set(hud, "GestureIndicatorPrefab", Prefabs.GestureIndicator("HUD_GestureIndicator"));
		Build.Set(hud, "GestureIndicatorPrefabMultiDir", Prefabs.GestureIndicator("HUD_GestureIndicatorMultiDir"));
		Build.Set(hud, "GestureIndicatorPrefabQTE", Prefabs.GestureIndicator("HUD_GestureIndicatorQTE"));
		Build.Set(hud, "TapIndicatorPrefab", Prefabs.GestureIndicator("HUD_TapIndicator"));
		Build.Set(hud, "TutorialIndicatorPrefab", Prefabs.Get("HUD_TutorialPopup", () =>
		{
			GameObject go = new GameObject("HUD_TutorialPopup");
			go.AddComponent<RectTransform>();
			HUDTutorialPopup popup = Build.Add<HUDTutorialPopup>(go);
			popup.MainTextLabel = Label(go, "MainText", "");
			return go;
		}));

		hud.MainHealthBar = HealthBar(main, "HealthBar");
		GameObject weapon = UI(main, "Weapon");
		Build.Set(hud, "WeaponHierarchy", weapon);
		Build.Set(hud, "WeaponIcon", Img(weapon, "WeaponIcon"));
		Build.Set(hud, "WeaponNameText", Label(weapon, "WeaponName", ""));
		Build.Set(hud, "WeaponAmountText", Label(weapon, "WeaponAmount", ""));
		Build.Set(hud, "WeaponRemainingBar", Img(weapon, "WeaponRemainingBar"));

		Build.Set(hud, "FlyoutCashSmallPrefab", Flyout("HUD_FlyoutCashSmall"));
		Build.Set(hud, "FlyoutCashLargePrefab", Flyout("HUD_FlyoutCashLarge"));
		Build.Set(hud, "FlyoutHealthPrefab", Flyout("HUD_FlyoutHealth"));
		Build.Set(hud, "FlyoutCashDestination", UI(main, "CashDestination").transform);
		Build.Set(hud, "FlyoutHealthDestination", UI(main, "HealthDestination").transform);
		Build.Set(hud, "PopupSlideOnScript", Popup<PopupMessageSlideOn>(panel, "PopupSlideOn"));

		Build.Set(hud, "GoalPrefab", Prefabs.Get("HUD_Goal", () => { GameObject g = new GameObject("HUD_Goal"); g.AddComponent<RectTransform>(); return g; }));
		Transform[] goalLocators = new Transform[Goals.TotalActiveGoals];
		for (int i = 0; i < goalLocators.Length; i++)
			goalLocators[i] = UI(main, "GoalLocator_" + i).transform;
		Build.Set(hud, "GoalLocators", goalLocators);

		GameObject qte = UI(panel, "QTE", false);
		Build.Set(hud, "QTEHierarchy", qte);
		hud.QTEPlayerHealthBar = HealthBar(qte, "QTEPlayerHealthBar");
		hud.QTEEnemyHealthBar = HealthBar(qte, "QTEEnemyHealthBar");

		GameObject combo = UI(main, "Combo");
		Combo comboScript = Build.Add<Combo>(combo, "m_exipreDuration", 2f);
		GameObject comboAnim = UI(combo, "ComboCounter");
		Build.Set(comboScript, "m_animator", Build.Add<Animator>(comboAnim));
		Build.Set(comboScript, "m_comboText", Label(comboAnim, "ComboText", ""));
		GameObject comboCoins = UI(main, "ComboCoins");
		Animator comboCoinsAnim = Build.Add<Animator>(comboCoins, "m_DefaultState", "Idle");
		comboCoinsAnim.AddClip("Idle", 0f, "ResetCashText");
		Build.Add<HUDComboCoins>(comboCoins,
			"m_animator", comboCoinsAnim,
			"m_text", Label(comboCoins, "ComboCoinsText", "+0"));

		Build.Add<HUDCharacterName>(Label(main, "CharacterName", "").gameObject);
	}

	static HUDHealthBar HealthBar(GameObject parent, string name)
	{
		GameObject go = UI(parent, name);
		HUDHealthBar bar = Build.Add<HUDHealthBar>(go);
		Build.Set(bar, "bar", Bar(go, "Bar"));
		Build.Set(bar, "healthBarAnimator", Build.Add<Animator>(go));
		Build.Set(bar, "shieldHierarchy", UI(go, "Shield", false));
		return bar;
	}

	static GameObject Indicator<T>(string name) where T : HUDIndicatorIcon
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			T icon = Build.Add<T>(go);
			icon.Anim = Build.Add<Animator>(go);
			return go;
		});
	}

	static GameObject Flyout(string name)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			Build.Add<HUDPickupFlyout>(go);
			return go;
		});
	}

	static EORController FillEOR(GameObject panel, string animIn, bool tutorial)
	{
		EORController eor = Build.Add<EORController>(panel,
			"MainAnimator", panel.GetComponent<Animator>(),
			"AnimIn", animIn);
		if (!tutorial)
		{
			Build.Set(eor, "OneLinerText", Label(panel, "OneLiner", ""));
			Build.Set(eor, "NewHighScoreHierarchy", UI(panel, "NewHighScore", false));
			Label(panel.transform.Find("NewHighScore").gameObject, "NewHighScoreText", "NEW RECORD!");
			Button done = Button(panel, "Button_Continue", eor, "ReturnToFrontend", null, "CONTINUE");
			// The goals' bars fill up to this run's progress before the player can go on
			UIObjectivesList goals = Build.Add<UIObjectivesList>(UI(panel, "ObjectivesList"));
			Build.Set(goals, "GoalPrefab", Prefabs.Goal());
			Build.Set(goals, "DisableDuringAnimations", done.gameObject);
		}
		else
		{
			Build.Set(eor, "NewHighScoreHierarchy", UI(panel, "NewHighScore", false));
			Label(panel, "TutorialComplete", "TUTORIAL COMPLETE!");
			Button button = Button(panel, "Button_Continue", eor, "SetTutorialFinished", null, "CONTINUE");
			button.onClick.AddPersistentListener(eor, "ReturnToFrontend");
		}
		return eor;
	}

	// A popup window: one container per PopupMessageBase.Containers, the texts, and an OK button that dismisses it.
	public static T Popup<T>(GameObject parent, string name) where T : PopupMessageBase
	{
		GameObject go = UI(parent, name);
		T popup = Build.Add<T>(go);
		List<GameObject> containers = new List<GameObject>();
		foreach (PopupMessageBase.Containers c in Enum.GetValues(typeof(PopupMessageBase.Containers)))
			containers.Add(UI(go, "Container_" + c));
		Build.Set(popup, "ContainerHierarchies", containers.ToArray());
		Build.Set(popup, "TitleText", Label(go, "Title", ""));
		Build.Set(popup, "PopupImage", Img(go, "Image"));
		Build.Set(popup, "MessageText", Label(go, "Message", ""));
		Button ok = Button(go, "Button_OK", popup, "Dismiss");
		Build.Set(popup, "ButtonText", Label(ok.gameObject, "Text", "OK"));
		go.SetActive(false);
		return popup;
	}

	// The front end's toggle buttons: their Button calls UIToggleButton.ButtonPressed
	public static void WireToggleButton(UIToggleButton toggle)
	{
		Button button = Build.Add<Button>(toggle.gameObject);
		button.onClick.AddPersistentListener(toggle, "ButtonPressed");
		GameObject locked = UI(toggle.gameObject, "Locked", false);
		Label(locked, "Text", "LOCKED");
		Build.Set(toggle, "LockedHierarchy", locked);
		Build.Set(toggle, "AvailableHierarchy", UI(toggle.gameObject, "Available", false));
		Build.Set(toggle, "UnlockedHierarchy", UI(toggle.gameObject, "Unlocked", false));
		GameObject selected = UI(toggle.gameObject, "Selected", false);
		Label(selected, "Text", "SELECTED");
		Build.Set(toggle, "SelectedHierarchy", selected);
	}

	// ---------------------------------------------------------------- UI pieces

	public static GameObject UI(GameObject parent, string name, bool active = true)
	{
		GameObject go = Build.Child(parent, name, active);
		go.AddComponent<RectTransform>();
		return go;
	}

	public static Text Label(GameObject parent, string name, string text)
	{
		Text label = Build.Add<Text>(UI(parent, name));
		label.text = text;
		return label;
	}

	static Text LocLabel(GameObject parent, string name, LocManager.Categories category, int line)
	{
		Text label = Label(parent, name, "");
		UILocTextLabel loc = Build.Add<UILocTextLabel>(label.gameObject);
		loc.Category = category;
		loc.CSVLineNo = line;
		return label;
	}

	public static Image Img(GameObject parent, string name)
	{
		return Build.Add<Image>(UI(parent, name));
	}

	// A filled Image: a bar that shows its fillAmount
	public static Image Bar(GameObject parent, string name)
	{
		Image bar = Img(parent, name);
		bar.type = Image.Type.Filled;
		return bar;
	}

	static Image Img(GameObject go)
	{
		return Build.Add<Image>(go);
	}

	public static Button Button(GameObject parent, string name, UnityEngine.Object target, string method, object argument = null, string text = null)
	{
		GameObject go = UI(parent, name);
		Build.Add<Image>(go);
		Button button = Build.Add<Button>(go);
		if (target != null)
			button.onClick.AddPersistentListener(target, method, argument);
		if (text != null)
			Label(go, "Text", text);
		return button;
	}

	static Button LocButton(GameObject parent, string name, int frontendLine)
	{
		Button button = Button(parent, name, null, null);
		LocLabel(button.gameObject, "Text", LocManager.Categories.Frontend, frontendLine);
		return button;
	}

	static void NavButton(GameObject parent, string name, PanelManager panelManager, PanelID to, int frontendLine)
	{
		Button button = LocButton(parent, name, frontendLine);
		button.onClick.AddPersistentListener(panelManager, "NavigateTo", to);
	}

	static Button BackButton(GameObject panel, PanelManager panelManager)
	{
		Button button = LocButton(panel, "Button_Back", 11);
		button.onClick.AddPersistentListener(panelManager, "NavigateBack");
		Build.Add<AndroidBackButton>(button.gameObject);
		return button;
	}

	static Slider Slider(GameObject parent, string name, UnityEngine.Object target, string method)
	{
		Slider slider = Build.Add<Slider>(UI(parent, name));
		slider.SetValueWithoutNotify(1f);
		slider.onValueChanged.AddPersistentListener(target, method);
		return slider;
	}
}
