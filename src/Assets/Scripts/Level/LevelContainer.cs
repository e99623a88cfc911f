/*
 * Scene-level holder of the kit container and spline network, reachable through the static
 * Instance. It forwards visibility updates and resets to KitContainer. It also owns the
 * runtime-only EnabledKits set that KitContainer reads and edits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelContainer : MonoBehaviour {

    public enum LevelTypes {
        Regular,
        Tutorial,
        Test
    }

    public enum StartingCameraTypes {
        FirstPerson,
        ThirdPerson
    }

	public KitContainer kits;
	public SplineNetwork splineNetwork;

    /// <summary>
    /// NonSerialized keeps this set out of the scene data, so it starts empty each time the level
    /// loads.
    /// </summary>
    [NonSerialized] public HashSet<Kit> EnabledKits = new HashSet<Kit>();


    [Header("Audio")]
    public string MusicName;


    [Header("Level specific")]
    public LevelTypes LevelType;


    public static LevelContainer Instance;

    private void Awake() {
        Instance = this;
    }

    /// <summary>
    /// Picks the spline node nearest the start kit's first start locator, comparing squared
    /// distances. It returns null when no start kit is assigned or the container holds no nodes.
    /// </summary>
    public static SplineNetworkNode GetStartNode() {
        Kit startKit = Instance.kits.startKit;

        if (startKit == null) {
            Debug.LogError("[LevelContainer] startKit has not been assigned for level: " + Instance.name);
            return null;
        }

        Transform startLocator = startKit.GetFirstStartLocator();

        GameObject splineNodeContainer = startKit.GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME);

        SplineNetworkNode best = null;
        float bestScore = float.MaxValue;
        foreach (var node in splineNodeContainer.GetComponentsInChildren<SplineNetworkNode>(true)) {
            var currentScore = (node.transform.position - startLocator.position).sqrMagnitude;
            if (best == null || currentScore < bestScore) {
                best = node;
                bestScore = currentScore;
            }
        }
        return best;
    }

    public void UpdateRoomVisibility(SplineNetworkNode playerPosition, bool resetVisibility) {
        kits.UpdateKitVisibility(playerPosition, resetVisibility);
    }

    /// <summary>
    /// The kit is flagged culled as well as removed, so later visibility passes treat it as off.
    /// </summary>
    public void EndlessModeRemovedKit(Kit kit) {
		EnabledKits.Remove(kit);
		kit.SetAllOnTracksCulled(true);
		kit.SetAllGeometryCulled(true);
		kit.isKitCulled = true;
	}
	public void EndlessModeInstantiatedOnTracks(Kit kit) {
        kits.DeactivateOnTracks(kit);
	}

	public void ResetLevel() {
		kits.ResetLevel();
	}
}
