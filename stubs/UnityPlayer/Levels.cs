// Stand-in placeholder level prefabs built in code: the environments bundle's levels (Levels.csv) and the tutorial level,
// as the level designers' kit tools leave them in the prefabs (kits, spline nodes, geometry boxes, on-track objects), no art.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Levels
{
	// A kit is a straight run of KitLength metres along its local z, with Lanes lanes 1.5 m apart (x = -1.5, 0, 1.5)
	public const float KitLength = 30f;
	public const int Lanes = 3;
	public const float NodeSpacing = 5f;
	public const string StartLocator = "KitStart_01";
	public const string EndLocator = "KitEnd_01";

	// Layer 9 (CollideWithPlayer): the player's collision raycasts hit it
	public const int LayerCollideWithPlayer = (int)Layers.CollideWithPlayer;

	// The environments bundle's level prefabs by name (with or without ".prefab"); null if unknown.
	public static GameObject Provide(string name)
	{
		if (name.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase))
			name = name.Substring(0, name.Length - ".prefab".Length);
		if (name.Equals(OtaServer.TutorialLevel, StringComparison.OrdinalIgnoreCase))
			return Prefabs.Get(OtaServer.TutorialLevel, () => TutorialLevel(OtaServer.TutorialLevel));
		foreach (LevelManager.Environments e in Enum.GetValues(typeof(LevelManager.Environments)))
		{
			string level = "Level_" + e;
			if (name.Equals(level, StringComparison.OrdinalIgnoreCase))
				return Prefabs.Get(level, () => RegularLevel(level, e));
		}
		return null;
	}

	// ---------------------------------------------------------------- on-track patterns (EndlessMode, per difficulty)
	// Each list holds pattern prefabs: a root whose children are OnTracks placed in kit space (Pattern, Place).
	// EndlessMode picks one at random for every kit it spawns.

	public static List<GameObject> IntroPatterns()
	{
		return new List<GameObject>
		{
			Pattern("Pattern_Intro_Clear", p => { }),
		};
	}

	public static List<GameObject> EasyPatterns()
	{
		return new List<GameObject>
		{
			Pattern("Pattern_Easy_ObstacleLeft", p => Obstacle(p, -1, 15f)),
			Pattern("Pattern_Easy_ObstacleRight", p => Obstacle(p, 1, 15f)),
			Pattern("Pattern_Easy_WeaponThenEnemy", p => { Combat.WeaponsAcross(p, 3f); Combat.Enemy(p, -1, 29f); }),
			Pattern("Pattern_Easy_EnemyRunAtPlayer", p => Combat.Enemy<OnTrackEnemyRunAtPlayer>(p, 1, 29f)),
			Pattern("Pattern_Easy_Coins", p => Combat.Coins(p, 0, 5f, 6)),
			Pattern("Pattern_Easy_CoinsAndHealth", p => { Combat.Coins(p, -1, 5f, 6); Combat.Health(p, 0, 15f); }),
			Pattern("Pattern_Easy_Crate", p => { Combat.Breakable(p, 1, 15f); Combat.Coins(p, 1, 18f, 3); }),
			Pattern("Pattern_Easy_Car", p => { Combat.BounceUp(p, -1, 12f); Combat.Coins(p, 1, 5f, 6); }),
			Interactions.DoorPattern("Pattern_Door"),
			Interactions.BulletTimeJumpPattern("Pattern_BulletTimeJump"),
			Interactions.CutscenePattern("Pattern_Cutscene"),
			Interactions.CameraOffsetPattern("Pattern_ThirdPerson"),
		};
	}

	public static List<GameObject> MediumPatterns()
	{
		return new List<GameObject>
		{
			Pattern("Pattern_Medium_ObstaclesLeft", p => { Obstacle(p, -1, 10f); Obstacle(p, -1, 20f); }),
			Pattern("Pattern_Medium_ObstaclesRight", p => { Obstacle(p, 1, 10f); Obstacle(p, 1, 20f); }),
			Pattern("Pattern_Medium_PistolsThenEnemies", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Pistols); Combat.EnemyRow(p, 1, 20f, 3, 4f); }),
			Pattern("Pattern_Medium_PistolsThenFlintlocks", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Pistols); Combat.WeaponsAcross(p, 15f, Weapon.WeaponNames.Flintlocks); }),
			Pattern("Pattern_Medium_StakeThenShieldEnemy", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Stake); Combat.Enemy<OnTrackEnemy>(p, -1, 29f, 2f, true); }),
			Pattern("Pattern_Medium_Platform", p => { Combat.Platform(p, 1, 8f); Combat.Coins(p, 1, 22f, 3); }),
			Pattern("Pattern_Medium_Pit", p => { Combat.Coins(p, -1, 3f, 4); Combat.Pit(p, -1, 15f); }),
			Pattern("Pattern_Medium_Stomper", p => { Combat.Coins(p, 1, 3f, 4); Combat.Stomper(p, 1, 15f); }),
			Pattern("Pattern_Medium_Gate", p => Combat.Gate(p, -1, 20f)),
			Pattern("Pattern_Medium_Ambush", p => { Combat.FallingSign(p, 2f); Combat.Tripwire(p, 6f, Combat.Ambusher(p, 1, 28f)); }),
			Interactions.CoverPattern("Pattern_Cover", true),
			Interactions.QTEPattern("Pattern_QTE"),
		};
	}

	public static List<GameObject> HardPatterns()
	{
		return new List<GameObject>
		{
			Pattern("Pattern_Hard_ObstaclesSides", p => { Obstacle(p, -1, 10f); Obstacle(p, 1, 20f); }),
			Pattern("Pattern_Hard_ChainsawThenEnemies", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Chainsaw); Combat.EnemyRow(p, 0, 18f, 2, 8f); }),
			Pattern("Pattern_Hard_StakehammerThenEnemies", p => { Combat.WeaponsAcross(p, 3f, Weapon.WeaponNames.Stakehammer); Combat.EnemyRow(p, 0, 18f, 2, 8f); }),
			Pattern("Pattern_Hard_EnemiesMeetPlayer", p => { Combat.EnemyMeetingPlayer(p, -1, 25f); Combat.EnemyMeetingPlayer(p, 1, 29f); }),
			Interactions.CoverPattern("Pattern_CoverAutoExit", false),
			Interactions.QTEPattern("Pattern_QTE"),
		};
	}

	// A pattern prefab (made once): fill adds its OnTracks under the root
	public static GameObject Pattern(string name, Action<GameObject> fill)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			fill(go);
			return go;
		});
	}

	// An empty child of a pattern (or an on_track_container) in a lane (-1 left, 0 middle, 1 right), z metres into the kit
	public static GameObject Place(GameObject parent, string name, int lane, float z)
	{
		GameObject go = Build.Child(parent, name);
		go.transform.localPosition = new Vector3(lane * SplineNetwork.defaultDistanceBetweenSplines, 0f, z);
		return go;
	}

	// A collider on layer 9 that the player's collision raycasts (from the feet at 0.1 m and the head at 1.7 m) hit
	public static BoxCollider Hitbox(GameObject go, Vector3 center, Vector3 size)
	{
		go.layer = LayerCollideWithPlayer;
		BoxCollider box = Build.Add<BoxCollider>(go);
		box.center = center;
		box.size = size;
		return box;
	}

	// A plain obstacle (OnTrack: hurts the player who runs into it) in one lane
	public static OnTrack Obstacle(GameObject parent, int lane, float z)
	{
		GameObject go = Place(parent, "Obstacle", lane, z);
		OnTrack onTrack = Build.Add<OnTrack>(go);
		Hitbox(go, new Vector3(0f, 1f, 0f), new Vector3(1.2f, 2f, 0.5f));
		return onTrack;
	}

	// ---------------------------------------------------------------- levels

	public static GameObject RegularLevel(string name, LevelManager.Environments environment)
	{
		GameObject root = new GameObject(name);
		LevelContainer level = Container(root, LevelContainer.LevelTypes.Regular, "Music_" + environment);
		GameObject geometry = Geometry("Geo_" + environment + "_Track");
		level.kits.startKit = BakedKit(level, "Kit_" + environment + "_Start", geometry, 2);

		EndlessMode endless = Build.Add<EndlessMode>(root);
		endless.triggerKit = level.kits.startKit;
		endless.triggerKitLocator = EndLocator;
		endless.introKitsElementNo = 0;
		endless.endlessKitData = new List<EndlessMode.EndlessKitData>
		{
			KitData(EndlessKit("Kit_" + environment + "_Intro", geometry), 1),
			KitData(EndlessKit("Kit_" + environment + "_StraightA", geometry), 1),
			KitData(EndlessKit("Kit_" + environment + "_StraightB", geometry), 2),
			KitData(EndlessKit("Kit_" + environment + "_StraightC", geometry), 1),
			KitData(EndlessKit("Kit_" + environment + "_StraightD", geometry), 1),
		};
		return root;
	}

	// A short fixed track: a popup for each swipe, then the tutorial's end of run
	public static GameObject TutorialLevel(string name)
	{
		GameObject root = new GameObject(name);
		LevelContainer level = Container(root, LevelContainer.LevelTypes.Tutorial, "Music_Tutorial");
		Kit kit = BakedKit(level, "Kit_Tutorial", Geometry("Geo_Tutorial_Track"), 5);
		level.kits.startKit = kit;

		GameObject onTracks = kit.GetOrCreateContainer(Kit.ON_TRACK_CONTAINER_NAME);
		TutorialPopup(onTracks, 30f, TouchGestures.GestureTypes.SwipeLeft, "SWIPE LEFT TO CHANGE LANE");
		TutorialPopup(onTracks, 50f, TouchGestures.GestureTypes.SwipeRight, "SWIPE RIGHT TO CHANGE LANE");
		TutorialPopup(onTracks, 70f, TouchGestures.GestureTypes.SwipeUp, "SWIPE UP TO JUMP");
		TutorialPopup(onTracks, 90f, TouchGestures.GestureTypes.SwipeDown, "SWIPE DOWN TO SLIDE");
		GameObject end = Place(onTracks, "ShowEOR", 0, 110f);
		Build.Add<OnTrackShowEOR>(end);
		Hitbox(end, new Vector3(0f, 1f, 0f), new Vector3(Lanes * SplineNetwork.defaultDistanceBetweenSplines + 1.5f, 2f, 0.5f));
		return root;
	}

	// A popup across every lane
	static OnTrackPopupTutorial TutorialPopup(GameObject parent, float z, TouchGestures.GestureTypes gesture, string text)
	{
		GameObject go = Place(parent, "PopupTutorial_" + gesture, 0, z);
		OnTrackPopupTutorial popup = Build.Add<OnTrackPopupTutorial>(go);
		popup.GestureToShow = gesture;
		popup.PopupText = text;
		Hitbox(go, new Vector3(0f, 1f, 0f), new Vector3(Lanes * SplineNetwork.defaultDistanceBetweenSplines + 1.5f, 2f, 0.5f));
		return popup;
	}

	// The level prefab's root: LevelContainer, its SplineNetwork and its KitContainer
	static LevelContainer Container(GameObject root, LevelContainer.LevelTypes type, string music)
	{
		LevelContainer level = Build.Add<LevelContainer>(root);
		level.LevelType = type;
		level.MusicName = music;
		level.splineNetwork = Build.Add<SplineNetwork>(Build.Child(root, "SplineNetwork"));
		level.kits = Build.Add<KitContainer>(Build.Child(root, "Kits"));
		return level;
	}

	// ---------------------------------------------------------------- kits

	// The geometry a kit repeats: an empty box as wide as the lanes and one kit long (its bounds are what Kit reads)
	public static GameObject Geometry(string name)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			MeshRenderer box = Build.Add<MeshRenderer>(go);
			box.localBounds = new Bounds(new Vector3(0f, -0.5f, KitLength * 0.5f), new Vector3(Lanes * SplineNetwork.defaultDistanceBetweenSplines + 3f, 1f, KitLength));
			return go;
		});
	}

	// What Kit reads: "KitLocators" (a name with "Start" is a parent connection, the others child connections) and
	// "Path" (spline group 0: one spline a lane, left to right, each a row of node transforms)
	static void KitChildren(GameObject go)
	{
		GameObject locators = Build.Child(go, "KitLocators");
		Build.Child(locators, StartLocator);
		Build.Child(locators, EndLocator).transform.localPosition = new Vector3(0f, 0f, KitLength);

		GameObject group = Build.Child(Build.Child(go, "Path"), "SplineGroup_0");
		for (int lane = 0; lane < Lanes; lane++)
		{
			GameObject spline = Build.Child(group, "Spline_" + lane);
			float x = (lane - (Lanes - 1) * 0.5f) * SplineNetwork.defaultDistanceBetweenSplines;
			for (int i = 0; i * NodeSpacing <= KitLength; i++)
				Build.Child(spline, "Node_" + i).transform.localPosition = new Vector3(x, 0f, i * NodeSpacing);
		}
	}

	// A kit of a level prefab, baked as the kit tools store it: connections, geometry instances and spline nodes
	static Kit BakedKit(LevelContainer level, string name, GameObject geometry, int repetitions)
	{
		GameObject go = Build.Child(level.kits.gameObject, name);
		Kit kit = Build.Add<Kit>(go);
		kit.geometryPrefab = geometry;
		kit.repetitions = repetitions;
		kit.levelContainer = level;
		KitChildren(go);
		kit.Initialise();
		kit.GenerateGeometry(kit.geometryPrefab);
		Kit.RebuildSplines(kit);
		return kit;
	}

	// A kit prefab for EndlessMode, which builds its connections, geometry and splines when it makes its pool
	static GameObject EndlessKit(string name, GameObject geometry)
	{
		return Prefabs.Get(name, () =>
		{
			GameObject go = new GameObject(name);
			Build.Add<Kit>(go).geometryPrefab = geometry;
			KitChildren(go);
			return go;
		});
	}

	static EndlessMode.EndlessKitData KitData(GameObject kitPrefab, int repeatCount)
	{
		EndlessMode.EndlessKitData data = new EndlessMode.EndlessKitData();
		data.prefab = kitPrefab;
		data.repeatCount = repeatCount;
		data.startLocator = StartLocator;
		EndlessMode.EndlessKitDataConnection end = new EndlessMode.EndlessKitDataConnection();
		end.endLocator = EndLocator;
		end.startLocatorNameForFixedKit = string.Empty;
		end.endLocatorNameForFixedKit = string.Empty;
		end.onTrackPatternsIntroForFixedKit = new List<GameObject>();
		end.onTrackPatternsEasyForFixedKit = new List<GameObject>();
		end.onTrackPatternsMediumForFixedKit = new List<GameObject>();
		end.onTrackPatternsHardForFixedKit = new List<GameObject>();
		data.childConnections = new List<EndlessMode.EndlessKitDataConnection> { end };
		data.onTrackPatternsIntro = IntroPatterns();
		data.onTrackPatternsEasy = EasyPatterns();
		data.onTrackPatternsMedium = MediumPatterns();
		data.onTrackPatternsHard = HardPatterns();
		return data;
	}
}
