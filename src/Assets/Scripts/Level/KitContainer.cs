/*
 * Holds the level's kits and decides, as the player moves, which kits, geometry pieces and
 * on-track objects are active. UpdateKitVisibility first marks every kit in the shared
 * LevelContainer.EnabledKits set as culled. It then clears the cull flags on the geometry behind
 * the player and on a chain of geometry ahead. Finally it applies the flags by toggling
 * GameObjects and pruning the set. The marking and applying passes work on flags held by Kit's
 * geometry instances and on-track records, so they must run in that order. ResetLevel culls
 * everything and forgets the last player position, so the next update runs in full.
 */
using UnityEngine;
using System.Collections.Generic;

public class KitContainer : MonoBehaviour{
    public Kit[] kits { get; private set; }
    public Kit startKit;
    [HideInInspector]
    public bool requiresGeometryGeneration = false;

    public Kit currentPlayerKit { get; private set; }

    /// <summary>
    /// Together with the index below, this records where the last culling pass ran. A null kit and
    /// an index of -1 mean no pass has run yet, so the first update always proceeds.
    /// </summary>
    private Kit lastKitUsedForVisibilityCulling;
    /// <summary>
    /// How many further geometry steps are enabled ahead of the player. Each step is either the
    /// next repetition in the same kit or the first piece of a connected child kit.
    /// </summary>
    public int visibilityRecursionDepth = 8;
    private int lastGeometryIndexUsedForVisibilityCulling = -1;

    /// <summary>
    /// A reusable buffer that is cleared at the start of each UpdateVisibilityDataForOnTrackObjects
    /// call.
    /// </summary>
    private List<Kit.OnTrackVisData> visToDelete = new List<Kit.OnTrackVisData>();

    public void Awake() {
        // The true argument includes inactive kits, which matters because culling and ResetLevel
        // deactivate kit GameObjects.
        kits = GetComponentsInChildren<Kit>(true);

        PerformGeometryGeneration();

        for (int i = 0; i < kits.Length; i++) {
            kits[i].CreateOnTrackList();
        }
    }

    public void PerformGeometryGeneration() {
        if ( !requiresGeometryGeneration ) return;

        // The kits array is filled here when this runs before Awake has assigned it.
        if (kits == null) {
            kits = GetComponentsInChildren<Kit>(true);
        }

        for (int i = 0; i < kits.Length; i++) {
            kits[i].GenerateGeometry(kits[i].geometryPrefab);
        }

        requiresGeometryGeneration = false;
    }

    public void ResetLevel() {
        foreach (Kit kit in kits) {
            DeactivateOnTracks(kit);

            // Geometry and on-track objects are both switched off and flagged culled, so that the
            // next visibility pass re-enables them.
            foreach (Kit.GeometryInstance geometry in kit.geometryInstances) {
                geometry.mesh.SetActive(false);
                geometry.isCulled = true;
            }
            kit.isKitCulled = true;
            LevelContainer.Instance.EnabledKits.Remove(kit);

            kit.gameObject.SetActive(false);
        }
        // Clearing the remembered kit and index stops UpdateKitVisibility from returning early
        // after a reset.
        lastKitUsedForVisibilityCulling = null;
        lastGeometryIndexUsedForVisibilityCulling = -1;
    }

    public void DeactivateOnTracks(Kit kit) {
        for (int i = 0; i < kit.onTrackVisibilities.Count; i++) {
            var onTrackVis = kit.onTrackVisibilities[i];
            onTrackVis.onTrack.gameObject.SetActive(false);
            onTrackVis.isCulled = true;
        }
    }

    #region Rendering Optimization Methods
    public void UpdateKitVisibility(SplineNetworkNode playerPosition, bool resetVisibility) {
        // An index of -1 means the player's position lies in none of the kit's geometry pieces, so
        // visibility is left as it is.
        var geometryIndex = playerPosition.kit.FindGeometryIndex(Player.Instance.transform.position);
        if ( geometryIndex == -1 ) { return; }

        //If the player is not in a new kit/geometry then nothing has changed, do not do anything
        if ( !(playerPosition.kit != lastKitUsedForVisibilityCulling || geometryIndex != lastGeometryIndexUsedForVisibilityCulling) ) { return; }

        // First, on-track objects are moved to the kit they now lie in. Then every enabled kit is
        // only flagged culled; the final loop switches off whatever is still culled.
        foreach (var kitInList in LevelContainer.Instance.EnabledKits) {
            UpdateVisibilityDataForOnTrackObjects(kitInList);
            DisableKit(kitInList);
        }

        //Geometry index 0 is the connection geometry of the kit which is also shared with the parent kit so that needs to be enabled as well
        //We set the geometry index here to enable the parent geometry which will also be enable the connected-to parent kit geometry
        if ( geometryIndex > 0 ) {
            EnableKitGeometry(playerPosition.kit, geometryIndex - 1);
        }
        else {
            //Enable the parent kit connections
            var parentConnections = playerPosition.kit.parentConnections;
            for ( int i = 0; i < parentConnections.Count; i++) {
                var connection = parentConnections[i];
                if ( connection.connectedTo != null ) {
                    // The parent kit's last repetition is the piece that joins onto this kit's
                    // first piece.
                    EnableKitGeometry(connection.connectedTo.parent, connection.connectedTo.parent.repetitions - 1);
                }
            }
        }


        // For example, with a kit of 3 repetitions, the player in piece 1 and a depth of 8, pieces
        // 1 and 2 are enabled. Each connected child kit's piece 0 is then enabled with 6 steps
        // left.
        EnableKitGeometryRecursively(playerPosition.kit, geometryIndex, visibilityRecursionDepth);

        // Kits to drop are collected first, because removing from a HashSet while iterating over
        // it with foreach throws.
        List<Kit> kitsToDisable = new List<Kit>();
        HashSet<Kit> enabledKits = LevelContainer.Instance.EnabledKits;
        foreach ( var kit in enabledKits) {
            if ( kit.isKitCulled ) {
                for (int i = 0; i < kit.onTrackVisibilities.Count; i++) {
                    DisableOnTrack(kit.onTrackVisibilities[i]);
                }
                kitsToDisable.Add(kit);
                kit.gameObject.SetActive(false);
                continue;
            }

            // Only the flags decide the outcome here. Objects are toggled only when their active
            // state differs from the flags, which avoids redundant SetActive calls.
            if ( !kit.gameObject.activeSelf ) {
                kit.gameObject.SetActive(true);
            }

            for (int i = 0; i < kit.onTrackVisibilities.Count; i++) {
                var onTrackObjectData = kit.onTrackVisibilities[i];
                if (onTrackObjectData.isCulled) {
                    if (onTrackObjectData.onTrack.gameObject.activeSelf) {
                        DisableOnTrack(onTrackObjectData);
                    }
                }
                else {
                    if ( !onTrackObjectData.onTrack.gameObject.activeSelf) {
                        EnableOnTrack(onTrackObjectData);
                    }
                }
            }

            for (int i = 0; i < kit.geometryInstances.Count; i++) {
                var geoInstance = kit.geometryInstances[i];
                var mesh = geoInstance.mesh;
                if (geoInstance.isCulled) {
                    if (mesh.activeSelf) {
                        geoInstance.mesh.SetActive(false);
                    }
                }
                else {
                    if ( !geoInstance.mesh.activeSelf ) {
                        geoInstance.mesh.SetActive(true);
                    }
                }
            }
        }

        for (int i = 0; i < kitsToDisable.Count ; i++) {
            enabledKits.Remove(kitsToDisable[i]);
        }

        lastKitUsedForVisibilityCulling = playerPosition.kit;
        lastGeometryIndexUsedForVisibilityCulling = geometryIndex;
    }

    void EnableKitGeometry(Kit kit, int geometryIndex) {
        if (kit == null || geometryIndex > kit.geometryInstances.Count ) { return; }

        kit.geometryInstances[geometryIndex].isCulled = false;
        var onTracks = kit.onTrackVisibilities;
        for (int i = 0; i < onTracks.Count; i++) {
            var onTrack = onTracks[i];
            if (onTrack.geometryIndex == geometryIndex) {
                onTrack.isCulled = false;
            }
        }

        // Adding the kit to EnabledKits makes the applying loop in UpdateKitVisibility visit it.
        // The set ignores duplicates, so enabling several pieces of one kit is harmless.
        LevelContainer.Instance.EnabledKits.Add(kit);
        kit.isKitCulled = false;
    }
    void EnableKitGeometryRecursively(Kit kit, int geometryIndex, int remaining) {
        if (kit == null || geometryIndex > kit.geometryInstances.Count) { return; }

        EnableKitGeometry(kit, geometryIndex);

        if (remaining > 0) {
            // Reaching the kit's last repetition continues the chain into connected child kits.
            // Otherwise the chain steps to the next repetition, using one step either way.
            if (geometryIndex >= kit.repetitions - 1) {
                var childConnections = kit.childConnections;
                for (int i = 0; i < childConnections.Count; i++) {
                    var connection = childConnections[i];
                    if ( connection.connectedTo == null) { continue; }
                    EnableKitGeometryRecursively(connection.connectedTo.parent, 0, remaining - 1);
                }
            }
            else {
                EnableKitGeometryRecursively(kit, geometryIndex + 1, remaining - 1);
            }
        }
    }
    void DisableKit(Kit kit) {
        //We use the gameObject's status here because EnabledKits will not be updated during this visibility pass
        if (kit != null && kit.gameObject.activeSelf) {
            kit.SetAllOnTracksCulled(true);
            kit.SetAllGeometryCulled(true);
            kit.isKitCulled = true;
        }
    }

    void EnableOnTrack(Kit.OnTrackVisData data) {
        // Only an object that is asleep and inactive is reactivated and reset to its start state.
        // An active object keeps its current state.
        if ( data.onTrack.IsAsleep() && !data.onTrack.gameObject.activeSelf) {
            data.onTrack.gameObject.SetActive(true);
            data.onTrack.ResetToStartState();
        }
        data.isCulled = false;
    }
    void DisableOnTrack(Kit.OnTrackVisData data) {
        if (data.onTrack.gameObject.activeSelf) {
            // The despawn call is made only for active objects, but the record is marked culled in
            // every case.
            data.onTrack.DisableFromKitDespawn();
        }
        data.isCulled = true;
    }

    void UpdateVisibilityDataForOnTrackObjects(Kit parentKit) {
        visToDelete.Clear();
        for (int i = 0; i < parentKit.onTrackVisibilities.Count; i++) {
            var data = parentKit.onTrackVisibilities[i];
            // This finds which geometry piece of its kit currently contains the object.
            var geometryIndex = parentKit.FindGeometryIndex(data.onTrack.transform.position);
            //-1 means the onTrackObject was not found on this kit, we check the parents and children then
            if (geometryIndex == -1) {
                var connectionGroups = parentKit.parentConnections;
                //Loop only twice, a kit only has geometry before and after, therefore only check the parent and child groups
                for (int i2 = 0; i2 < 2; i2++) {
                    bool foundGeometry = false;
                    for (int j = 0; j < connectionGroups.Count; j++) {
                        var connection = connectionGroups[j];
                        if (connection.connectedTo == null) { continue; }

                        Kit potentialParent = connection.connectedTo.parent;
                        geometryIndex = potentialParent.FindGeometryIndex(data.onTrack.transform.position);
                        //-1 means the OnTrack object is not in this kit, continue searching
                        if (geometryIndex == -1) { continue; }

                        // Passing true to SetParent keeps the object's world position while moving
                        // it under the new kit's container.
                        GameObject onTrackContainer = potentialParent.GetOrCreateContainer(Kit.ON_TRACK_CONTAINER_NAME);
                        data.onTrack.gameObject.transform.SetParent(onTrackContainer.transform, true);

                        potentialParent.onTrackVisibilities.Add(data);
                        visToDelete.Add(data);

                        data.onTrack.parentKit = potentialParent;
                        data.geometryIndex = geometryIndex;

                        foundGeometry = true;
                        break;
                    }
                    if (foundGeometry) { break; }
                    connectionGroups = parentKit.childConnections;
                }
            }
            else {
                data.geometryIndex = geometryIndex;
            }
        }

        // Removal happens after the loop, because removing entries inside the index loop would
        // shift the list and skip records.
        for (int i = 0; i < visToDelete.Count; i++) {
            parentKit.onTrackVisibilities.Remove(visToDelete[i]);
        }
    }
    #endregion

    /// <summary>
    /// This queries the children afresh rather than returning the cached kits array, so it works
    /// before Awake.
    /// </summary>
    public Kit[] Editor_GetAllKits() {
        return GetComponentsInChildren<Kit>(true);
    }
}
