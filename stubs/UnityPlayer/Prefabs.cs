// Stand-in for the Unity player on a phone: builds the placeholder prefabs (no art) that the asset bundles and the
// scenes' inspector fields name, with the components and animation events the code looks up.
using System;
using System.Collections.Generic;
using RootMotion.FinalIK;
using UnityEngine;
using UnityEngine.UI;

public static class Prefabs
{
	static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);

	// AssetBundle.PrefabProvider: the bundles' GameObject assets by name (with or without ".prefab"); null if unknown.
	public static GameObject Provide(string name)
	{
		if (name.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
			name = name.Substring(0, name.Length - ".prefab".Length);
		foreach (Player.Characters c in Enum.GetValues(typeof(Player.Characters)))
		{
			if (name.Equals("CH_" + c + "_ThirdPerson", StringComparison.OrdinalIgnoreCase))
				return Get(name, () => CharacterThirdPerson(name));
			if (name.Equals("CH_" + c + "_FirstPerson", StringComparison.OrdinalIgnoreCase))
				return Get(name, () => CharacterFirstPerson(name));
		}
		foreach (LevelManager.Environments e in Enum.GetValues(typeof(LevelManager.Environments)))
		{
			if (name.Equals("PreGameScene_" + e, StringComparison.OrdinalIgnoreCase))
				return Get(name, () => PreGameScene(name, e));
		}
		for (int i = 0; i < (int)Weapon.WeaponNames.None; i++)
		{
			Weapon.WeaponNames w = (Weapon.WeaponNames)i;
			if (name.Equals(Weapon.GetWeaponPrefabFileNameInGame(w), StringComparison.OrdinalIgnoreCase))
				return Get(name, () => WeaponInGame(name, w));
		}
		return Levels.Provide(name);
	}

	// A prefab asset (in no scene, never awake), made once.
	public static GameObject Get(string name, Func<GameObject> build)
	{
		GameObject prefab;
		if (!made.TryGetValue(name, out prefab) || prefab == null)
		{
			prefab = Engine.BuildPrefab(build);
			made[name] = prefab;
		}
		return prefab;
	}

	// The animation events every character rig sends through its AnimationEventRelay to the Player.
	public static string[] Relay(params string[] methods)
	{
		string[] events = new string[methods.Length];
		for (int i = 0; i < methods.Length; i++)
			events[i] = "Relay:" + methods[i];
		return events;
	}

	// One clip serves every weapon: each <Weapon>StartupComplete handler checks that its weapon is the current one.
	static string[] WeaponEvents(string suffix, string unarmed)
	{
		List<string> methods = new List<string>();
		if (unarmed != null)
			methods.Add(unarmed);
		for (int i = 0; i < (int)Weapon.WeaponNames.None; i++)
		{
			Weapon.WeaponNames w = (Weapon.WeaponNames)i;
			methods.Add((w == Weapon.WeaponNames.Flintlocks ? "Flintlock" : w.ToString()) + suffix);
		}
		return Relay(methods.ToArray());
	}

	static Animator CharacterAnimator(GameObject go)
	{
		Animator anim = Build.Add<Animator>(go);
		Build.Add<AnimationEventRelay>(go);
		anim.AddClip("Idle", 1f);
		anim.AddClip("WeaponStartup", 0.5f, WeaponEvents("StartupComplete", "UnarmedStartupComplete"));
		anim.AddClip("WeaponFinished", 0.5f, WeaponEvents("FinishComplete", null));
		Combat.CharacterClips(anim);
		Interactions.PlayerClips(anim);
		return anim;
	}

	static void Hands(GameObject go)
	{
		PlayerLocators locators = Build.Add<PlayerLocators>(go);
		locators.LeftHand = Build.Child(go, "LeftHand").transform;
		locators.RightHand = Build.Child(go, "RightHand").transform;
	}

	public static GameObject CharacterThirdPerson(string name)
	{
		GameObject go = new GameObject(name);
		CharacterAnimator(go);
		Build.Add<RagdollController>(go);
		Build.Add<BipedIK>(go);
		Hands(go);
		Build.Add<SphereCollider>(Build.Child(go, "Pelvis")).enabled = false;
		return go;
	}

	public static GameObject CharacterFirstPerson(string name)
	{
		GameObject go = new GameObject(name);
		FirstPersonArtController art = Build.Add<FirstPersonArtController>(go);
		art.CharacterAnimator = CharacterAnimator(go);
		art.CameraSnapTarget = Build.Child(go, "CameraSnapTarget").transform;
		art.CameraSnapTarget.localPosition = new Vector3(0f, 1.6f, 0f);
		Hands(go);
		return go;
	}

	public static GameObject PreGameScene(string name, LevelManager.Environments environment)
	{
		GameObject go = new GameObject(name);
		Build.Add<UIMenuScene3D>(go).environment = environment;
		return go;
	}

	public static GameObject WeaponInGame(string name, Weapon.WeaponNames weapon)
	{
		GameObject go = new GameObject(name);
		switch (Scenes.WeaponType(weapon))
		{
			case WeaponInfo.WeaponTypes.Melee: Build.Add<WeaponMelee>(go); break;
			case WeaponInfo.WeaponTypes.Ranged: Build.Add<WeaponRanged>(go); break;
			default: Build.Add<WeaponSpecial>(go); break;
		}
		Animator anim = Build.Add<Animator>(go);
		anim.AddClip("WeaponStartup", 0.5f);
		anim.AddClip("WeaponFinished", 0.5f);
		return go;
	}

	// Scene-side prefabs (the inspector's references to project prefabs)

	public static GameObject Skybox(string name)
	{
		return Get(name, () =>
		{
			GameObject go = new GameObject(name);
			SkyboxTuning tuning = Build.Add<SkyboxTuning>(go);
			tuning.SunLocator = Build.Child(go, "SunLocator").transform;
			return go;
		});
	}

	public static GameObject Particles(string name)
	{
		return Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Build.Add<ParticleSystem>(go);
			return go;
		});
	}

	public static GameObject GroundBlood()
	{
		return Get("PFX_GroundBlood", () =>
		{
			GameObject go = new GameObject("PFX_GroundBlood");
			Build.Add<ParticleSystem>(go);
			Build.Add<GroundBloodController>(go);
			return go;
		});
	}

	public static GameObject AttackSlash()
	{
		return Get("FX_AttackSlash", () =>
		{
			GameObject go = new GameObject("FX_AttackSlash");
			Build.Add<Animator>(go);
			return go;
		});
	}

	public static GameObject GestureIndicator(string name)
	{
		return Get(name, () =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			HUDGesturePopup popup = Build.Add<HUDGesturePopup>(go);
			popup.Anim = Build.Add<Animator>(go);
			Interactions.GestureIndicatorClips(popup);
			return go;
		});
	}

	// A button of the level list (UILevelList.EventButtonPrefab)
	public static GameObject LevelButton()
	{
		return Get("UI_LevelButton", () =>
		{
			GameObject go = new GameObject("UI_LevelButton");
			go.AddComponent<RectTransform>();
			UIToggleButtonLevelSelect button = Build.Add<UIToggleButtonLevelSelect>(go);
			Build.Set(button, "EventImage", Build.Add<Image>(Build.Child(go, "EventImage")));
			Build.Set(button, "TitleText", Build.Add<Text>(Build.Child(go, "TitleText")));
			Build.Set(button, "NewTag", Build.Child(go, "NewTag", false));
			Scenes.WireToggleButton(button);
			Build.Set(button, "CostText", Build.Add<Text>(Build.Child(go, "CostText")));
			Build.Set(button, "ObjectiveSetUnlockText", Build.Add<Text>(Build.Child((GameObject)Build.Get(button, "LockedHierarchy"), "ObjectiveSetUnlockText")));
			return go;
		});
	}

	// A button of the character list (UICharacterList.CharacterButtonPrefab)
	public static GameObject CharacterButton()
	{
		return Get("UI_CharacterButton", () =>
		{
			GameObject go = new GameObject("UI_CharacterButton");
			go.AddComponent<RectTransform>();
			UIToggleButtonCharacterSelect button = Build.Add<UIToggleButtonCharacterSelect>(go);
			Build.Set(button, "CharacterName", Build.Add<Text>(Build.Child(go, "CharacterName")));
			Build.Set(button, "PortraitImage", Build.Add<Image>(Build.Child(go, "Portrait")));
			Build.Set(button, "BackgroundImage", Build.Add<Image>(Build.Child(go, "Background")));
			Scenes.WireToggleButton(button);
			Build.Set(button, "CostText", Build.Add<Text>(Build.Child(go, "CostText")));
			// The store's price, shown while locked; the placeholder asks the store for it (HasIAPEarlyUnlock)
			GameObject locked = (GameObject)Build.Get(button, "LockedHierarchy");
			Build.Set(button, "IAPCostText", Scenes.Label(locked, "IAPCostText", "$0.99"));
			Build.Set(button, "ObjectivesUntilAvailableText", Build.Add<Text>(Build.Child(locked, "ObjectivesUntilAvailableText")));
			return go;
		});
	}

	// One objective of the objectives list (UIObjectivesList.GoalPrefab), with its skip button
	public static GameObject Goal()
	{
		return Get("UI_Objective", () =>
		{
			GameObject go = new GameObject("UI_Objective");
			go.AddComponent<RectTransform>();
			GoalHierarchy goal = Build.Add<GoalHierarchy>(go);
			Build.Set(goal, "TextLabel", Scenes.Label(go, "Text", ""));
			Build.Set(goal, "BarImage", Scenes.Bar(go, "Bar"));
			Build.Set(goal, "RemainingAmountLabel", Scenes.Label(go, "RemainingAmount", ""));
			GameObject skip = Scenes.UI(go, "Skip");
			Build.Set(goal, "SkipHierarchy", skip);
			Button skipButton = Scenes.Button(skip, "Button_Skip", goal, "SkipButtonPressed", null, "SKIP");
			Build.Set(goal, "SkipCostText", Scenes.Label(skipButton.gameObject, "Cost", ""));
			Build.Set(goal, "CompleteHierarchy", Scenes.UI(go, "Complete", false));
			Scenes.Label(go.transform.Find("Complete").gameObject, "CompleteText", "COMPLETE!");
			return go;
		});
	}

	// A reward of the objective set (UIObjectivesRewardList's prefabs)
	public static GameObject RewardPanel(string name)
	{
		return Get(name, () =>
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			UIObjectivesRewardPanel panel = Build.Add<UIObjectivesRewardPanel>(go);
			Build.Set(panel, "TitleLabel", Scenes.Label(go, "Title", ""));
			Build.Set(panel, "DescriptionLabel", Scenes.Label(go, "Description", ""));
			Build.Set(panel, "ForegroundImage", Scenes.Img(go, "Image"));
			return go;
		});
	}

	// A weapon of the armory (UIWeaponList.WeaponButtonPrefab): name, description, stat bars and prices; saved inactive
	// (the list turns each copy on once it knows its weapon)
	public static GameObject WeaponButton()
	{
		return Get("UI_WeaponButton", () =>
		{
			GameObject go = new GameObject("UI_WeaponButton");
			go.AddComponent<RectTransform>();
			UIToggleButtonWeaponSelect button = Build.Add<UIToggleButtonWeaponSelect>(go);
			Build.Set(button, "WeaponNameText", Scenes.Label(go, "WeaponName", ""));
			Build.Set(button, "WeaponDescriptionText", Scenes.Label(go, "Description", ""));
			Build.Set(button, "WeaponImage", Scenes.Img(go, "Image"));
			Scenes.Label(go, "DamageLabel", "DAMAGE");
			Build.Set(button, "BarDamage", Scenes.Bar(go, "BarDamage"));
			Build.Set(button, "AmmoOrDurabilityText", Scenes.Label(go, "AmmoOrDurability", ""));
			Build.Set(button, "BarAmmoOrDurability", Scenes.Bar(go, "BarAmmoOrDurability"));
			Build.Set(button, "RateOrRangeText", Scenes.Label(go, "RateOrRange", ""));
			Build.Set(button, "BarRateOrRange", Scenes.Bar(go, "BarRateOrRange"));
			Scenes.Label(go, "CriticalLabel", "CRITICAL");
			Build.Set(button, "BarCritical", Scenes.Bar(go, "BarCritical"));
			Scenes.WireToggleButton(button);
			Build.Set(button, "CostText", Scenes.Label(go, "CostText", ""));
			Build.Set(button, "IAPCostText", Scenes.Label(go, "IAPCostText", ""));
			Build.Set(button, "ObjectivesUntilAvailableText", Scenes.Label(go, "ObjectivesUntilAvailableText", ""));
			go.SetActive(false);
			return go;
		});
	}

	// A product of the shop (UIIAPController.ProductButtonPrefab): a Button with the Texts ItemName, Description, Price
	public static GameObject ProductButton()
	{
		return Get("UI_ProductButton", () =>
		{
			GameObject go = new GameObject("UI_ProductButton");
			go.AddComponent<RectTransform>();
			Build.Add<Image>(go);
			Build.Add<Button>(go);
			Scenes.Label(go, "ItemName", "");
			Scenes.Label(go, "Description", "");
			Scenes.Label(go, "Price", "");
			return go;
		});
	}
}
