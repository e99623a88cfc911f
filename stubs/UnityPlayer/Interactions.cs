// Stand-in for the Unity player on a phone: builds placeholder on-track interaction prefabs (cover with its enemies, QTE,
// gesture-prompt door, bullet-time jump, cutscene, camera offsets) for the level patterns, the placeholder clips whose
// animation events their flows wait for (player rig, HUD gesture indicators, enemies, prefab cameras), and what the
// screen shows of them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Interactions
{
	// Layer 13 (Shootable): the cover tap raycast (layers 9 and 13) hits it
	public const int LayerShootable = (int)Layers.Shootable;

	// How long a HUD gesture indicator takes to appear before its swipe (or tap) period starts, in real seconds
	public const float GestureAppearTime = 0.4f;

	// The enemies of a cover stand this far to the side of the cover and ahead of it (outside the lanes, so that the
	// player's running-shot ray along the track does not hit them; inside the kit's geometry bounds)
	static readonly Vector3 CoverEnemyLeft = new Vector3(-3f, 0f, 12f);
	static readonly Vector3 CoverEnemyRight = new Vector3(3f, 0f, 12f);

	// ---------------------------------------------------------------- patterns (added to Levels' lists)

	// A cover in the middle lane with two positions (middle and right lane) and an enemy for each; the exit waits for a
	// swipe (up, or left from the middle) or, without exitWaitsForSwipe, happens by itself once both enemies are dead.
	public static GameObject CoverPattern(string name, bool exitWaitsForSwipe)
	{
		return Levels.Pattern(name, p => Cover(p, 12f, exitWaitsForSwipe));
	}

	// A QTE vampire in the middle lane: a swipe, a two-swipe combo, a tap-mash and a finisher
	public static GameObject QTEPattern(string name)
	{
		return Levels.Pattern(name, p => QTE(p, 20f));
	}

	// A door in the middle lane to break with a right swipe
	public static GameObject DoorPattern(string name)
	{
		return Levels.Pattern(name, p => Door(p, 22f, TouchGestures.GestureTypes.SwipeRight));
	}

	// A car across the lanes to jump over in bullet time with a swipe up
	public static GameObject BulletTimeJumpPattern(string name)
	{
		return Levels.Pattern(name, p => BulletTimeJump(p, 20f));
	}

	// A cutscene (the camera watches an ambush, the HUD hides) and, further on, back to first person
	public static GameObject CutscenePattern(string name)
	{
		return Levels.Pattern(name, p =>
		{
			Cutscene(p, 3f);
			CameraOffset(p, 28f, OnTrackCameraOffset.TuningTypes.GoToFirstPerson);
		});
	}

	// Third person for a stretch, then first person again
	public static GameObject CameraOffsetPattern(string name)
	{
		return Levels.Pattern(name, p =>
		{
			CameraOffset(p, 5f, OnTrackCameraOffset.TuningTypes.GoToThirdPerson);
			CameraOffset(p, 25f, OnTrackCameraOffset.TuningTypes.GoToFirstPerson);
		});
	}

	// ---------------------------------------------------------------- on-tracks

	public static OnTrackCover Cover(GameObject parent, float z, bool exitWaitsForSwipe)
	{
		OnTrackEnemyCover left = CoverEnemy(parent, "CoverEnemy_L", new Vector3(0f, 0f, z) + CoverEnemyLeft);
		OnTrackEnemyCover right = CoverEnemy(parent, "CoverEnemy_R", new Vector3(0f, 0f, z) + CoverEnemyRight);

		GameObject go = Levels.Place(parent, "Cover", 0, z);
		OnTrackCover cover = Build.Add<OnTrackCover>(go);
		cover.OnTrackPrefab = CoverArt();
		Interact(cover, OnTrack.Ranges.Distances.Short, "GoToFirstPerson");
		Build.Set(cover, "CoverPositionSettings", new[]
		{
			new OnTrackCover.CoverPositionInfo { CoverType = Player.CoverTypes.CrouchLeft, CanExitLeft = true, CanExitUp = true, DoExitAnimation = true },
			new OnTrackCover.CoverPositionInfo { CoverType = Player.CoverTypes.CrouchRight, CanExitUp = true, DoExitAnimation = true },
		});
		cover.Enemies = new OnTrackEnemy[] { left, right };
		cover.ExitWaitsForSwipe = exitWaitsForSwipe;
		return cover;
	}

	// A gunman who runs two metres into place when the player comes near, then ducks, stands and shoots from there
	public static OnTrackEnemyCover CoverEnemy(GameObject parent, string name, Vector3 position)
	{
		GameObject go = Build.Child(parent, name);
		go.transform.localPosition = position + new Vector3(Mathf.Sign(position.x) * 0.5f, 0f, 2f);
		OnTrackEnemyCover enemy = Build.Add<OnTrackEnemyCover>(go);
		enemy.OnTrackPrefab = CoverEnemyArt();
		Build.Set(enemy, "RunSpeed", 4f);
		// The path's point sits on the path's own position, so that a mirrored kit (which flips its on-tracks and the path)
		// keeps the enemy's spot mirrored too
		GameObject path = Build.Child(go, "Path");
		path.transform.localPosition = position - go.transform.localPosition;
		Build.Child(path, "Point_0");
		Build.Set(enemy, "ChildPath", path.transform);
		SetEnum(enemy, "EndOfPathBehaviour", "Shoot");
		return enemy;
	}

	public static OnTrackQTE QTE(GameObject parent, float z)
	{
		GameObject go = Levels.Place(parent, "QTE", 0, z);
		OnTrackQTE qte = Build.Add<OnTrackQTE>(go);
		qte.OnTrackPrefab = QTEArt();
		Interact(qte, OnTrack.Ranges.Distances.Short, "GoToFirstPerson");
		Build.Set(qte, "Difficulty", QTEDifficulties.Easy);
		Build.Set(qte, "TutorialText", "SWIPE THE WAY THE ARROW POINTS!");
		qte.QTEMoves = new List<QTEMove>
		{
			Move(QTEMoveTypes.Regular, QTEGestures.SwipeLeft),
			Move(QTEMoveTypes.Regular, QTEGestures.SwipeUp, QTEGestures.SwipeRight),
			Move(QTEMoveTypes.Tapping, QTEGestures.Tapping),
			Move(QTEMoveTypes.Special, QTEGestures.SwipeDown),
		};
		return qte;
	}

	public static QTEMove Move(QTEMoveTypes type, params QTEGestures[] gestures)
	{
		QTEMove move = new QTEMove();
		move.MoveType = type;
		move.Gestures = new List<QTEGestures>(gestures);
		return move;
	}

	public static OnTrackGesturePrompt Door(GameObject parent, float z, TouchGestures.GestureTypes gesture)
	{
		GameObject go = Levels.Place(parent, "DoorPrompt", 0, z);
		OnTrackGesturePrompt door = Build.Add<OnTrackGesturePrompt>(go);
		door.OnTrackPrefab = DoorArt();
		Interact(door, OnTrack.Ranges.Distances.Short, "GoToFirstPerson");
		Build.Set(door, "ApproachPlayerAnimTrigger", "Door_Approach");
		Build.Set(door, "ApproachCameraAnimTrigger", "Door_Approach");
		Build.Set(door, "GestureType", gesture);
		Build.Set(door, "AnimTriggerSuccess", "Door_Break");
		Build.Set(door, "AnimTriggerFail", "Door_Shut");
		Build.Set(door, "PlayerAnimTriggerFail", "Door_Fail");
		return door;
	}

	public static OnTrackBulletTimeJump BulletTimeJump(GameObject parent, float z)
	{
		GameObject go = Levels.Place(parent, "BulletTimeJump", 0, z);
		OnTrackBulletTimeJump jump = Build.Add<OnTrackBulletTimeJump>(go);
		jump.OnTrackPrefab = BulletTimeJumpArt();
		Interact(jump, OnTrack.Ranges.Distances.Short, "GoToFirstPerson");
		Build.Set(jump, "CutsceneName", "CS_BulletTimeJump");
		return jump;
	}

	// A trigger across the lanes: the camera watches the ambush (CS_DoorAmbush) with the HUD hidden, then comes back
	public static OnTrackCutscenes Cutscene(GameObject parent, float z)
	{
		GameObject go = Levels.Place(parent, "Cutscene", 0, z);
		OnTrackCutscenes cutscene = Build.Add<OnTrackCutscenes>(go);
		cutscene.OnTrackPrefab = CutsceneArt();
		cutscene.CutScene = OnTrackCutscenes.CutsceneTypes.CS_DoorAmbush;
		Build.Set(cutscene, "HideHUD", true);
		Levels.Hitbox(go, new Vector3(0f, 1f, 0f), AcrossLanes(2f));
		return cutscene;
	}

	// A trigger across the lanes that switches the camera
	public static OnTrackCameraOffset CameraOffset(GameObject parent, float z, OnTrackCameraOffset.TuningTypes type)
	{
		GameObject go = Levels.Place(parent, "CameraOffset_" + type, 0, z);
		OnTrackCameraOffset offset = Build.Add<OnTrackCameraOffset>(go);
		offset.TuningType = type;
		Levels.Hitbox(go, new Vector3(0f, 1f, 0f), AcrossLanes(2f));
		return offset;
	}

	// The inspector values every interaction here shares: ranges, a width over the three lanes, the camera after it
	static void Interact(OnTrackInteract onTrack, OnTrack.Ranges.Distances range, string exitCamera)
	{
		Build.Set(onTrack, "RangeDistance", range);
		Build.Set(onTrack, "InteractAreaWidth", ActionAreaWidths.ThreeLanes);
		SetEnum(onTrack, "ExitCameraBehaviour", exitCamera);
	}

	static Vector3 AcrossLanes(float height)
	{
		return new Vector3(Levels.Lanes * SplineNetwork.defaultDistanceBetweenSplines + 0.5f, height, 0.5f);
	}

	// ---------------------------------------------------------------- art prefabs (OnTrackPrefab)

	// Two cover positions (middle lane, right lane), each with its cameras aimed at the enemy it faces
	static GameObject CoverArt()
	{
		return Prefabs.Get("Cover_Crates", () =>
		{
			GameObject go = new GameObject("Cover_Crates");
			CoverPositionAt(go, "CoverPosition_0", 0f, CoverEnemyLeft);
			CoverPositionAt(go, "CoverPosition_1", SplineNetwork.defaultDistanceBetweenSplines, CoverEnemyRight);
			return go;
		});
	}

	static void CoverPositionAt(GameObject art, string name, float x, Vector3 enemy)
	{
		GameObject go = Build.Child(art, name);
		go.transform.localPosition = new Vector3(x, 0f, 0f);
		CoverPosition position = Build.Add<CoverPosition>(go);
		Vector3 aim = enemy + new Vector3(-x, 1f, 0f);
		position.CameraTargetInCover = Locator(go, "CameraTargetInCover", new Vector3(0f, 1.4f, -1.2f), aim);
		position.CameraTargetShooting = Locator(go, "CameraTargetShooting", new Vector3(0.3f, 1.8f, -0.4f), aim);
		Build.Add<CoverHighlight>(Build.Child(go, "Highlight", false));
	}

	// A child of parent at position (in parent's space) looking at target (in parent's space too)
	static Transform Locator(GameObject parent, string name, Vector3 position, Vector3 target)
	{
		Transform t = Build.Child(parent, name).transform;
		t.localPosition = position;
		t.localRotation = Quaternion.LookRotation(target - position);
		return t;
	}

	static GameObject CoverEnemyArt()
	{
		return Prefabs.Get("CoverEnemy_Gunman", () =>
		{
			GameObject go = new GameObject("CoverEnemy_Gunman");
			Build.Add<EnemyConfig>(go).EnemyType = EnemyConfig.EnemyTypes.Human;
			GameObject body = Build.Child(go, "Body");
			Animator anim = Build.Add<Animator>(body);
			Build.Add<AnimationEventRelay>(body);
			anim.AddClip("CVR_Crouch", 0.3f, Prefabs.Relay("CoverDuckingFinished"));
			// "CVR_Stand" emerges from the crouch; from a shot it only stands
			anim.AddTransitionClip("CVR_Crouch", "CVR_Stand", 0.3f, Prefabs.Relay("CoverEmergingFinished"));
			anim.AddClip("CVR_PreShoot", 0.3f, Prefabs.Relay("CoverPreShootFinished"));
			anim.AddClip("CVR_Shoot", 0.1f, Prefabs.Relay("CoverShootGun"));
			body.layer = LayerShootable;
			BoxCollider box = Build.Add<BoxCollider>(body);
			box.center = new Vector3(0f, 1f, 0f);
			box.size = new Vector3(1f, 2f, 1f);
			EnemyHitPFXLocators hits = Build.Add<EnemyHitPFXLocators>(body);
			hits.HitLocator = Build.Child(body, "HitLocator").transform;
			hits.HitUpLocator = Build.Child(body, "HitUpLocator").transform;
			hits.HitDownLocator = Build.Child(body, "HitDownLocator").transform;
			hits.HitLeftLocator = Build.Child(body, "HitLeftLocator").transform;
			hits.HitRightLocator = Build.Child(body, "HitRightLocator").transform;
			hits.HitLocator.localPosition = new Vector3(0f, 1.3f, 0f);
			GameObject healthBar = Build.Child(body, "HealthBarLocator");
			healthBar.transform.localPosition = new Vector3(0f, 2.2f, 0f);
			Build.Add<EnemyIconLocator>(healthBar).IconType = EnemyIconLocator.IconTypes.HealthBar;
			Build.Add<WeaponRanged>(Build.Child(body, "Gun"));
			return go;
		});
	}

	// The vampire (its animator first, so that OnTrackQTE takes it as the character's), the player's snap locators, the
	// regular and tapping camera locators, and the prefab camera for the finisher
	static GameObject QTEArt()
	{
		return Prefabs.Get("QTE_Vampire", () =>
		{
			GameObject go = new GameObject("QTE_Vampire");
			GameObject body = Build.Child(go, "Vampire");
			Animator anim = Build.Add<Animator>(body);
			Build.Add<AnimationEventRelay>(body);
			anim.AddClip("QTE_AttackLeft", 1f, Prefabs.Relay("StartCameraShake", "HurtOrKillPlayer"));
			anim.AddClip("QTE_AttackRight", 1f, Prefabs.Relay("StartCameraShake", "HurtOrKillPlayer"));
			// Tap-mash (GameSettings.QTETap*Anims): each hit reaction ends in an attack unless the next tap comes first
			anim.AddClip("QTE_TapAttack", 1f, Prefabs.Relay("HurtOrKillPlayer"));
			anim.AddClip("QTE_TapHit", 0.8f, Prefabs.Relay("HurtOrKillPlayer"));
			anim.AddClip("QTE_TapSuccess", 0.5f, Prefabs.Relay("AdvanceQTESequence"));

			Build.Add<LocatorSnapStart>(Build.Child(go, "LocatorSnapStart")).transform.localPosition = new Vector3(0f, 0f, -2f);
			Build.Add<LocatorSnapEnd>(Build.Child(go, "LocatorSnapEnd")).transform.localPosition = new Vector3(0f, 0f, 4f);
			Vector3 face = new Vector3(0f, 1.3f, 0f);
			Build.Add<LocatorCamera>(Locator(go, "CameraRegularMoves", new Vector3(1.2f, 1.7f, -4.5f), face).gameObject).CameraType = LocatorCamera.CameraTypes.QTERegularMoves;
			Build.Add<LocatorCamera>(Locator(go, "CameraTapping", new Vector3(-1f, 1.5f, -4f), face).gameObject).CameraType = LocatorCamera.CameraTypes.QTETapping;
			PrefabCamera(go, new Vector3(2.5f, 1.8f, -2.5f), face, "QTE_Special", 1f);
			return go;
		});
	}

	static GameObject DoorArt()
	{
		return Prefabs.Get("Door_Wooden", () =>
		{
			GameObject go = new GameObject("Door_Wooden");
			GameObject door = Build.Child(go, "Door");
			Build.Add<Animator>(door);
			Build.Add<AnimationEventRelay>(door);
			Levels.Hitbox(door, new Vector3(0f, 1f, 0f), new Vector3(1.4f, 2f, 0.3f));
			Build.Add<LocatorSnapStart>(Build.Child(go, "LocatorSnapStart"));
			PrefabCamera(go, new Vector3(1.5f, 1.8f, -5f), new Vector3(0f, 1f, 0f), "Door_Approach", 0.5f, Prefabs.Relay("ResumePlayerCamera"));
			return go;
		});
	}

	// A car across the lanes, the spot the player jumps from, and the side camera of the jump
	static GameObject BulletTimeJumpArt()
	{
		return Prefabs.Get("BTJ_Car", () =>
		{
			GameObject go = new GameObject("BTJ_Car");
			Levels.Hitbox(Build.Child(go, "Car"), new Vector3(0f, 0.6f, 0f), new Vector3(Levels.Lanes * SplineNetwork.defaultDistanceBetweenSplines + 0.5f, 1.2f, 2f));
			Build.Add<LocatorSnapStart>(Build.Child(go, "LocatorSnapStart")).transform.localPosition = new Vector3(0f, 0f, -5f);
			PrefabCamera(go, new Vector3(4f, 1.5f, 0f), new Vector3(0f, 1.5f, -1f), "CS_BulletTimeJump", 1f);
			return go;
		});
	}

	// The camera of the cutscene: its clip hands the camera back (CutsceneComplete) when it has played
	static GameObject CutsceneArt()
	{
		return Prefabs.Get("CS_DoorAmbush_Camera", () =>
		{
			GameObject go = new GameObject("CS_DoorAmbush_Camera");
			PrefabCamera(go, new Vector3(3f, 3f, 12f), new Vector3(0f, 1f, 4f), OnTrackCutscenes.CutsceneTypes.CS_DoorAmbush.ToString(), 1.5f,
				"ResetCameraFOV", "Relay:SignalOtherOnTrack", "Relay:CutsceneComplete");
			return go;
		});
	}

	// An OnTrackPrefabCamera with its target, its animator (one clip) and the relay of the clip's events to the on-track
	static OnTrackPrefabCamera PrefabCamera(GameObject art, Vector3 position, Vector3 target, string clip, float length, params string[] events)
	{
		GameObject go = Build.Child(art, "PrefabCamera");
		OnTrackPrefabCamera camera = Build.Add<OnTrackPrefabCamera>(go);
		camera.CameraTarget = Locator(go, "CameraTarget", position, target);
		Animator anim = Build.Add<Animator>(go);
		anim.AddClip(clip, length, events);
		Build.Add<AnimationEventRelay>(go);
		Build.Add<AnimTimeScaleControl>(go);
		return camera;
	}

	// ---------------------------------------------------------------- clips on the player's rig and the HUD

	// The events the player's rig sends (through its AnimationEventRelay) for cover and QTE moves
	public static void PlayerClips(Animator anim)
	{
		foreach (string side in new[] { "L", "R" })
		{
			// The player moves into cover as the clip's PositionLerp goes from 0 to 1
			anim.AddClip("CVR_Enter_" + side, 0.6f, Prefabs.Relay("CoverEntryFinished"));
			anim.AddCurve("CVR_Enter_" + side, "PositionLerp", 0f, 1f);
			anim.AddClip("CVR_EnterShort_" + side, 0.4f, Prefabs.Relay("CoverEntryFinished"));
			anim.AddCurve("CVR_EnterShort_" + side, "PositionLerp", 0f, 1f);
			anim.AddClip("CVR_Crouch_" + side, 0.25f, Prefabs.Relay("CoverDuckingFinished"));
			anim.AddClip("CVR_Exit_" + side, 0.5f, Prefabs.Relay("SetAccelerationCoverExit0", "SetAccelerationCoverExit1", "SetAccelerationCoverExit2"));
		}
		anim.AddClip("CVR_Exit_F", 0.5f, Prefabs.Relay("SetAccelerationCoverExit0", "SetAccelerationCoverExit1", "SetAccelerationCoverExit2"));
		anim.AddClip("CVR_Stand", 0.2f, Prefabs.Relay("CoverEmergingFinished"));
		foreach (string dir in new[] { "Up", "Down", "Left", "Right" })
			anim.AddClip("QTE_Swipe" + dir, 0.3f, Prefabs.Relay("HitQTEEnemyNow"));
		anim.AddClip("QTE_Special", 1f, Prefabs.Relay("AdvanceQTESequence"));
		anim.AddClip("QTE_FlinchLeft", 0.5f, Prefabs.Relay("FlinchFinished"));
		anim.AddClip("QTE_FlinchRight", 0.5f, Prefabs.Relay("FlinchFinished"));
	}

	// A HUD gesture indicator plays a clip named after the gesture; when it has appeared, its swipe (or tap) period
	// starts. The indicators animate in real time, also in slow motion.
	public static void GestureIndicatorClips(HUDGesturePopup popup)
	{
		Animator anim = popup.Anim;
		anim.updateMode = AnimatorUpdateMode.UnscaledTime;
		foreach (string gesture in new[] { "SwipeUp", "SwipeDown", "SwipeLeft", "SwipeRight", "SwipeLeftRight", "SwipeUpDown" })
		{
			anim.AddClip(gesture, GestureAppearTime, "StartSwipePeriod");
			anim.AddClip(gesture + "_QueueActivate", GestureAppearTime, "StartSwipePeriod");
		}
		anim.AddClip("Disable", 0.3f, "DisableAnimFinished");
		if (popup.gameObject.name == "HUD_TapIndicator")
			TapIndicator(popup);
	}

	// The tap indicator appears (and starts the tap period) when it is enabled, and fills up with the taps
	static void TapIndicator(HUDGesturePopup popup)
	{
		popup.IndicatorType = HUDGesturePopup.IndicatorTypes.Tap;
		popup.AnimTriggerOnEnable = "TapStart";
		popup.Anim.AddClip("TapStart", GestureAppearTime, "StartTapPeriod");
		Image fill = Scenes.Img(popup.gameObject, "Fill");
		fill.type = Image.Type.Filled;
		Build.Set(popup, "FillImage", fill);
	}

	// ---------------------------------------------------------------- the scene's settings for interactions

	public static void WireGameSettings(GameSettings settings)
	{
		settings.CoverSwipeToExitPrefab = SwipeToExitCoverPrefab();
		settings.QTETapPlayerAnims = new[] { "QTE_TapShoot" };
		settings.QTETapEnemyAttackAnims = new[] { "QTE_TapAttack" };
		settings.QTETapEnemyHitAnims = new[] { "QTE_TapHit" };
	}

	static GameObject SwipeToExitCoverPrefab()
	{
		return Prefabs.Get("SwipeToExitCover", () =>
		{
			GameObject go = new GameObject("SwipeToExitCover");
			SwipeToExitCover indicator = Build.Add<SwipeToExitCover>(go);
			Build.Set(indicator, "ArrowLeft", Build.Child(go, "ArrowLeft", false));
			Build.Set(indicator, "ArrowRight", Build.Child(go, "ArrowRight", false));
			Build.Set(indicator, "ArrowUp", Build.Child(go, "ArrowUp", false));
			return go;
		});
	}

	// ---------------------------------------------------------------- the screen during a run

	// The gesture the HUD asks for ("now" once it has appeared and waits for the swipe or tap), the cover exit arrows, the
	// camera's view and slow motion
	public static void Screen(StringBuilder text)
	{
		if (LevelManager.Instance == null || LevelManager.Instance.CurrentLevel == null || PlayerCamera.Instance == null || Player.Instance == null)
			return;
		List<string> gestures = new List<string>();
		foreach (HUDGesturePopup popup in UnityEngine.Object.FindObjectsOfType<HUDGesturePopup>())
		{
			string shown = Shows(popup);
			if (shown != null)
				gestures.Add(shown);
		}
		if (gestures.Count > 0)
			text.AppendLine("gesture: " + string.Join(", ", gestures));
		foreach (SwipeToExitCover exit in UnityEngine.Object.FindObjectsOfType<SwipeToExitCover>())
		{
			List<string> arrows = new List<string>();
			foreach (Transform arrow in exit.transform)
			{
				if (arrow.gameObject.activeSelf)
					arrows.Add(arrow.name.Replace("Arrow", "swipe ").ToLowerInvariant());
			}
			text.AppendLine("leave cover: " + string.Join(", ", arrows));
		}
		text.AppendLine("camera: " + CameraView(PlayerCamera.Instance));
		if (Time.timeScale < 0.999f)
			text.AppendLine("slow motion: x" + Time.timeScale.ToString("0.###", CultureInfo.InvariantCulture));
	}

	static string Shows(HUDGesturePopup popup)
	{
		if (!popup.gameObject.activeInHierarchy || popup.Anim == null)
			return null;
		if (popup.IndicatorType == HUDGesturePopup.IndicatorTypes.Tap)
			return "tap!";
		string state = popup.Anim.CurrentState;
		if (string.IsNullOrEmpty(state) || state == "Idle" || state == "Disable")
			return null;
		bool done = popup.Anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
		if (state.EndsWith("_Success"))
			return done ? null : state.Replace("_Success", " done");
		if (state.EndsWith("_Fail"))
			return done ? null : state.Replace("_Fail", " missed");
		if (state.EndsWith("_QueueSpawn"))
			return state.Replace("_QueueSpawn", " next");
		// once it has appeared, its period is on: swipe now
		return state.Replace("_QueueActivate", "") + (done ? " now" : "");
	}

	static string CameraView(PlayerCamera camera)
	{
		string view = Build.Get(camera, "View").ToString();
		Transform snap = (Transform)Build.Get(camera, "SnapTarget");
		bool following = camera.State == PlayerCamera.States.FollowTarget || camera.State == PlayerCamera.States.TransitioningToFollow;
		string shown = view == "FirstPerson" ? "first person" : view == "ThirdPerson" || following ? "third person" : "on " + (snap != null ? snap.name : "?");
		if (camera.State != PlayerCamera.States.FollowTarget && camera.State != PlayerCamera.States.SnappedToTarget)
			shown += " (blending)";
		return shown;
	}

	// ---------------------------------------------------------------- helpers

	// Sets an enum field whose type is private to its class, by the value's name
	static void SetEnum(object target, string field, string value)
	{
		Type type = Build.Get(target, field).GetType();
		Build.Set(target, field, Enum.Parse(type, value));
	}
}
