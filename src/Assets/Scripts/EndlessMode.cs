/*
 * Builds an endless track at runtime from a fixed pool of pre-built kits. The kits are linked into
 * a tree that hangs off the trigger kit and is extended and pruned as the player moves. Awake
 * creates two deactivated pool instances per configured kit. It also creates a separate follower
 * kit for each connection that names a fixed prefab, one per pool copy. The first Update picks a
 * root and fills open exits down to a limited depth. Once the player is two kits below the root,
 * the kits behind are released, the root moves forward and the tree is refilled. A count of placed
 * on-track patterns sets the difficulty, which picks pattern lists and player speed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EndlessMode : MonoBehaviour
{
    /// <summary>
    /// Inspector setup for one kind of kit. Awake turns each entry into exactly two free pool
    /// instances, so at most two copies of an entry can be in the track at once.
    /// </summary>
    [Serializable]
    public class EndlessKitData
    {
        public GameObject prefab;
        public bool isCorner;
        /// <summary>
        /// Copied to Kit.repetitions through Mathf.Max, so zero or a negative value still gives one
        /// repetition.
        /// </summary>
        public int repeatCount = 1;
        /// <summary>
        /// Relative weight for the weighted pick in FindInstanceToSpawn, not a probability: with
        /// weights 1 and 3 the first is chosen one time in four.
        /// </summary>
        public float chanceToSpawn = 1.0f;

        /// <summary>
        /// Name of the parent connection locator that CreateKit selects as the kit's entry point; a
        /// name with no match leaves Kit.startLocatorUsed unchanged.
        /// </summary>
        public string startLocator = "KitStart_02";
        /// <summary>
        /// One entry per exit. The instance's children list holds one slot for each, in the same
        /// order, and more than one entry makes the kit a fork.
        /// </summary>
        public List<EndlessKitDataConnection> childConnections;

        /// <summary>
        /// Pattern lists by difficulty phase. GeneratePatterns picks one random entry from the list
        /// for the current phase, and an empty or missing list places nothing.
        /// </summary>
        public List<GameObject> onTrackPatternsIntro;
        public List<GameObject> onTrackPatternsEasy;
        public List<GameObject> onTrackPatternsMedium;
        public List<GameObject> onTrackPatternsHard;
    }

    /// <summary>
    /// One exit of a kit. When fixedKitPrefab is set, Awake builds a follower kit that is attached
    /// to this exit instead of a random pick.
    /// </summary>
    [Serializable]
    public class EndlessKitDataConnection
    {
        /// <summary>
        /// Child connection locator on the parent kit that ConnectKits joins to the next kit's
        /// start locator.
        /// </summary>
        public string endLocator;
        public GameObject fixedKitPrefab;
        public string startLocatorNameForFixedKit;
        /// <summary>
        /// Becomes the single exit of the follower kit, after which the track continues with a free
        /// choice.
        /// </summary>
        public string endLocatorNameForFixedKit;
        public int repetitionCountForFixedKit = 1;
        /// <summary>
        /// Filled in Awake. fixedKitInstance goes with the pool copy whose isMirrored is false and
        /// fixedKitInstanceMirrored with the copy whose isMirrored is true, so each copy has its
        /// own follower.
        /// </summary>
        [HideInInspector]
        public EndlessKitInstance fixedKitInstance;
        [HideInInspector]
        public EndlessKitInstance fixedKitInstanceMirrored;
        /// <summary>
        /// Used for the follower's patterns in place of its own lists, which Awake leaves null.
        /// </summary>
        public List<GameObject> onTrackPatternsIntroForFixedKit;
        public List<GameObject> onTrackPatternsEasyForFixedKit;
        public List<GameObject> onTrackPatternsMediumForFixedKit;
        public List<GameObject> onTrackPatternsHardForFixedKit;
    }

    /// <summary>
    /// Runtime node of the track tree, wrapping one pooled Kit. The same objects are reused: they
    /// join the tree when chosen and are unlinked when despawned.
    /// </summary>
    public class EndlessKitInstance
    {
        public EndlessKitData data;
        public Kit kit;
        /// <summary>
        /// Parallel to data.childConnections. A null slot is an unfilled exit, which makes the node
        /// an end node for CollectEndNodes.
        /// </summary>
        public List<EndlessKitInstance> children = new List<EndlessKitInstance>();
        /// <summary>
        /// Set when the node is attached and cleared when its parent is released, so the new root
        /// ends up without a parent.
        /// </summary>
        public EndlessKitInstance parent;
        /// <summary>
        /// Chooses between fixedKitInstance and fixedKitInstanceMirrored. It is set only on free
        /// pool instances, so fixed followers keep false.
        /// </summary>
        public bool isMirrored;
    }

    /// <summary>
    /// Existing kit the endless track is attached to on the first Update; while the player is still
    /// on it nothing is spawned or released.
    /// </summary>
    public Kit triggerKit;
    /// <summary>
    /// Counts patterns actually placed by GeneratePatterns, not kits, and is compared against the
    /// cumulative phase lengths below.
    /// </summary>
    private int patternsSpawnedSoFar;    
    public bool doNotMirrorKits;
    
    public string triggerKitLocator;
    /// <summary>
    /// Index into endlessKitData of the entry used during the intro phase and excluded afterwards.
    /// </summary>
    public int introKitsElementNo;

    /// <summary>
    /// Phase lengths in placed patterns. With 1, 10 and 10, a count of 0 is Intro, 1 to 10 is Easy,
    /// 11 to 20 is Medium and 21 or more is Hard.
    /// </summary>
    public int introPatternsToSpawn = 1;
    public int easyPatternsToSpawn = 10;
    public int mediumPatternsToSpawn = 10;

    public List<EndlessKitData> endlessKitData;

    /// <summary>
    /// Pool parents created in Awake; free kits go under the first and fixed followers under the
    /// second.
    /// </summary>
    private GameObject endlessKitContainerFree;
    private GameObject endlessKitContainerFixed;
    /// <summary>
    /// Free kits are the candidates for random picks; fixed followers are attached through a
    /// connection's fixedKitInstance fields.
    /// </summary>
    private List<EndlessKitInstance> freeChoiceKits = new List<EndlessKitInstance>();
    private List<EndlessKitInstance> fixedChoiceKits = new List<EndlessKitInstance>();

    /// <summary>
    /// Top of the live tree. Every search starts here, and Update moves it to the player's parent
    /// kit as the player advances.
    /// </summary>
    private EndlessKitInstance rootEndlessModeKit;

    private bool hasTriggered;
    
    void Awake()
    {
        endlessKitContainerFree = new GameObject("endless_mode_kit_pool_free");
        endlessKitContainerFixed = new GameObject("endless_mode_kit_pool_fixed");

        endlessKitContainerFree.transform.SetParent(transform, false);
        endlessKitContainerFixed.transform.SetParent(transform, false);

        foreach (EndlessKitData endlessKit in endlessKitData)
        {
            // Two pool instances per entry; only the first can get a mirrored Kit, and only when
            // doNotMirrorKits is false.
            for (int i = 0; i < 2; ++i)
            {
                EndlessKitInstance instance = CreateKitInstance(endlessKit, endlessKitContainerFree, !doNotMirrorKits && i == 0);
                instance.isMirrored = i == 1;
                freeChoiceKits.Add(instance);

                // Each connection with a fixed prefab gets its own follower for this copy, so such
                // a connection adds two kits to the fixed pool.
                for (int j = 0; j < endlessKit.childConnections.Count; ++j)
                {
                    if (endlessKit.childConnections[j].fixedKitPrefab != null)
                    {
                        // The follower gets synthetic data with one exit and no fixed prefab, so
                        // it never chains to another follower and whatever comes after it is a
                        // free choice.
                        EndlessKitData fixedKitData = new EndlessKitData();
                        fixedKitData.prefab = endlessKit.childConnections[j].fixedKitPrefab;
                        fixedKitData.repeatCount = endlessKit.childConnections[j].repetitionCountForFixedKit;
                        fixedKitData.childConnections = new List<EndlessKitDataConnection>();
                        fixedKitData.childConnections.Add(new EndlessKitDataConnection());
                        fixedKitData.childConnections[0].fixedKitPrefab = null;
                        fixedKitData.childConnections[0].endLocator = endlessKit.childConnections[j].endLocatorNameForFixedKit;

                        // Followers are always created unmirrored, whatever doNotMirrorKits says.
                        EndlessKitInstance fixedKitInstance = CreateKitInstance(fixedKitData, endlessKitContainerFixed, false);
                        fixedChoiceKits.Add(fixedKitInstance);

                        // Replaces the default startLocator that CreateKit applied with the name
                        // given on the connection.
                        InitialiseStartLocatorForKit(fixedKitInstance.kit, endlessKit.childConnections[j].startLocatorNameForFixedKit);

                        if (i == 0)
                        {
                            endlessKit.childConnections[j].fixedKitInstance = fixedKitInstance;
                        }
                        else
                        {
                            endlessKit.childConnections[j].fixedKitInstanceMirrored = fixedKitInstance;
                        }
                    }
                }
            }
        }

        // Prefixes each pool object with its pool and index and drops the "(Clone)" suffix, so a
        // prefab named Ramp at index 3 becomes "free_3_Ramp".
        for (int i = 0; i < endlessKitContainerFree.transform.childCount; ++i)
        {
            Transform child = endlessKitContainerFree.transform.GetChild(i);
            child.gameObject.name = "free_" + i + "_" + child.gameObject.name;
            child.gameObject.name = child.gameObject.name.Replace("(Clone)", string.Empty);
        }

        for (int i = 0; i < endlessKitContainerFixed.transform.childCount; ++i)
        {
            Transform child = endlessKitContainerFixed.transform.GetChild(i);
            child.gameObject.name = "fixed_" + i + "_" + child.gameObject.name;
            child.gameObject.name = child.gameObject.name.Replace("(Clone)", string.Empty);
        }
    }

    void Update()
    {
        // Player.Instance and the follower's current node must be non-null here.
        Kit playerKit = Player.Instance.FollowSplineScript.CurrentNode.kit;

        if (hasTriggered && playerKit != triggerKit)
        {
            // Work starts only once the player is at depth 2 or deeper below the root, which keeps
            // one kit behind the player.
            if (ShouldSpawnNewKits())
            {
                EndlessKitInstance playerKitInstance = FindPlayerKitInstance(playerKit);
                if (playerKitInstance == null)
                {
                    Debug.LogError("[endless_mode] error despawning root kit (couldnt find current player kit)");
                    return;
                }

                // Speed and kit difficulty are taken from the count before this frame's new
                // patterns are placed.
                UpdatePlayerSpeedMultiplier();
                LevelManager.Instance.UpdateKitDifficuly(GetCurrentDifficulty());
                
                // Must run before the root moves. CollectDespawnNodes walks from the old root and
                // stops at the player's kit and its parent, so it releases the old root and any
                // branch not taken.
                DespawnInvalidNodes(playerKitInstance);

                // The player's parent becomes the root, leaving the player at depth 1.
                rootEndlessModeKit = playerKitInstance.parent;

                SpawnKitsForEndNodes();
            }
        }
        else if (!hasTriggered)
        {
            // First frame only: builds the whole initial tree, then links its root to triggerKit.
            hasTriggered = true;
            patternsSpawnedSoFar = 0;

            rootEndlessModeKit = SpawnKit(null);
            SpawnKitsForEndNodes();

            // The root is linked after its subtree is built; ConnectKits then refreshes the root's
            // transforms and splines from the trigger kit.
            ConnectKits(triggerKit, triggerKitLocator, rootEndlessModeKit.kit, rootEndlessModeKit.data.startLocator);
        }
    }

    /// <summary>
    /// Hard and any value not listed fall to the Hard speed.
    /// </summary>
    private void UpdatePlayerSpeedMultiplier()
    {
        switch (GetCurrentDifficulty())
        {
            case Kit.Difficulties.Intro:
                Player.Instance.SetSpeedBehaviour(Player.Speeds.Intro, Player.SpeedChangeTypes.SmoothChange);
                break;
            case Kit.Difficulties.Easy:
                Player.Instance.SetSpeedBehaviour(Player.Speeds.Easy, Player.SpeedChangeTypes.SmoothChange);
                break;
            case Kit.Difficulties.Medium:
                Player.Instance.SetSpeedBehaviour(Player.Speeds.Medium, Player.SpeedChangeTypes.SmoothChange);
                break;
            default:
                Player.Instance.SetSpeedBehaviour(Player.Speeds.Hard, Player.SpeedChangeTypes.SmoothChange);
                break;
        }
    }

    /// <summary>
    /// Uses the same thresholds GeneratePatterns uses to pick a list, so speed, kit difficulty and
    /// patterns stay in one phase.
    /// </summary>
    public Kit.Difficulties GetCurrentDifficulty()
    {
        if (patternsSpawnedSoFar < introPatternsToSpawn)
        {
            return Kit.Difficulties.Intro;
        }
        else if (patternsSpawnedSoFar < introPatternsToSpawn + easyPatternsToSpawn)
        {
            return Kit.Difficulties.Easy;
        }
        else if (patternsSpawnedSoFar < introPatternsToSpawn + easyPatternsToSpawn + mediumPatternsToSpawn)
        {
            return Kit.Difficulties.Medium;
        }

        return Kit.Difficulties.Hard;
    }

    /// <summary>
    /// Picks a free pool instance for the exit of willAttachTo, which is null for the root, and
    /// fills it from its own pattern lists. Returns null when no instance qualifies.
    /// </summary>
    EndlessKitInstance SpawnKit(EndlessKitInstance willAttachTo)
    {
        EndlessKitInstance result = FindInstanceToSpawn(willAttachTo);
        if (result != null)
        {
            GeneratePatterns(result, result.data.onTrackPatternsIntro, result.data.onTrackPatternsEasy, result.data.onTrackPatternsMedium, result.data.onTrackPatternsHard);
        }
        else
        {
            Debug.Log("[endless_mode] couldnt spawn kit for " + willAttachTo.kit.name);
        }
        return result;
    }

    /// <summary>
    /// Replaces the kit's on-track content with one random pattern from the list for the current
    /// phase. Callers pass the kit's own lists or, for a follower, the connection's lists.
    /// </summary>
    void GeneratePatterns(EndlessKitInstance result, List<GameObject> introPatterns, List<GameObject> easyPatterns, List<GameObject> mediumPatterns, List<GameObject> hardPatterns)
    {
        GameObject onTrackContainer = result.kit.GetOrCreateContainer(Kit.ON_TRACK_CONTAINER_NAME);
        // Old content is cleared even when no new pattern is placed.
        UnityUtil.DestroyAllChildren(onTrackContainer, true);

        List<GameObject> allPatterns;

        if (patternsSpawnedSoFar < introPatternsToSpawn)
        {
            allPatterns = introPatterns;
        }
        else if (patternsSpawnedSoFar < introPatternsToSpawn + easyPatternsToSpawn)
        {
            allPatterns = easyPatterns;
        }
        else if (patternsSpawnedSoFar < introPatternsToSpawn + easyPatternsToSpawn + mediumPatternsToSpawn)
        {
            allPatterns = mediumPatterns;
        }
        else
        {
            allPatterns = hardPatterns;
        }

        result.kit.debugName = result.kit.name.Replace("(Clone)", string.Empty);

        // A null or empty list, or a null entry, leaves the kit bare and the counter unchanged, so
        // such kits do not advance difficulty.
        if (allPatterns != null && allPatterns.Count > 0)
        {
            int randomIndex = UnityEngine.Random.Range(0, allPatterns.Count);
            if (allPatterns[randomIndex] != null)
            {
                result.kit.debugName += " / " + allPatterns[randomIndex].name;

                GameObject pattern = Instantiate(allPatterns[randomIndex]);

                // Children are gathered first because reparenting removes them from the pattern,
                // which would shift indices and childCount in a direct loop.
                var allParents = new List<Transform>();
                for (int i = 0; i < pattern.transform.childCount; ++i)
                {
                    allParents.Add(pattern.transform.GetChild(i));
                }

                foreach (Transform t in allParents)
                {
                    Vector3 lp = t.localPosition;
                    Quaternion lr = t.localRotation;

                    // Local placement is kept, now relative to the container, and each OnTrack is
                    // told which kit owns it.
                    t.SetParent(onTrackContainer.transform, false);

                    t.localPosition = lp;
                    t.localRotation = lr;

                    OnTrack ot = t.GetComponent<OnTrack>();
                    if (ot != null)
                    {
                        ot.parentKit = result.kit;
                    }
                }

                // Only the empty pattern root is left at this point.
                DestroyImmediate(pattern);

                if (result.kit.mirrored)
                {
                    result.kit.FlipOnTrackObjects();
                }

                result.kit.CreateOnTrackList();

                // Counting here, after a pattern is placed, is what moves difficulty from one
                // phase to the next.
                patternsSpawnedSoFar++;
                LevelContainer.Instance.EndlessModeInstantiatedOnTracks(result.kit);
            }
        }
    }

    /// <summary>
    /// Grows the tree in passes, each recollecting end nodes because newly attached kits have empty
    /// exits of their own.
    /// </summary>
    void SpawnKitsForEndNodes()
    {
        // HACK: Hard limit for preventing infinite loop
        for (int i = 0; i < 8; ++i)
        {
            // CollectEndNodes ignores nodes below depth 4, so the tree stops at depth 5 and an
            // empty set ends the loop early. An exit that fails to spawn stays null and keeps its
            // node an end node, so the eight passes bound the retries.
            HashSet<EndlessKitInstance> endPoints = CollectEndNodes();
            if (endPoints.Count == 0)
            {
                return;
            }

            foreach (EndlessKitInstance endPoint in endPoints)
            {
                for (int j = 0; j < endPoint.data.childConnections.Count; ++j)
                {
                    string childStartLocator = string.Empty;

                    // A follower takes precedence over a random pick. The copy is chosen by the
                    // end node's isMirrored, and the follower's start locator comes from the
                    // connection.
                    if (!endPoint.isMirrored && endPoint.data.childConnections[j].fixedKitInstance != null)
                    {
                        endPoint.children[j] = endPoint.data.childConnections[j].fixedKitInstance;
                        childStartLocator = endPoint.data.childConnections[j].startLocatorNameForFixedKit;
                        GeneratePatterns(endPoint.children[j], endPoint.data.childConnections[j].onTrackPatternsIntroForFixedKit, endPoint.data.childConnections[j].onTrackPatternsEasyForFixedKit, endPoint.data.childConnections[j].onTrackPatternsMediumForFixedKit, endPoint.data.childConnections[j].onTrackPatternsHardForFixedKit);
                    }
                    else if (endPoint.isMirrored && endPoint.data.childConnections[j].fixedKitInstanceMirrored != null)
                    {
                        endPoint.children[j] = endPoint.data.childConnections[j].fixedKitInstanceMirrored;
                        childStartLocator = endPoint.data.childConnections[j].startLocatorNameForFixedKit;
                        GeneratePatterns(endPoint.children[j], endPoint.data.childConnections[j].onTrackPatternsIntroForFixedKit, endPoint.data.childConnections[j].onTrackPatternsEasyForFixedKit, endPoint.data.childConnections[j].onTrackPatternsMediumForFixedKit, endPoint.data.childConnections[j].onTrackPatternsHardForFixedKit);
                    }
                    else
                    {
                        // Free pick; a null result leaves the slot open and only logs.
                        endPoint.children[j] = SpawnKit(endPoint);
                        if (endPoint.children[j] != null)
                        {
                            childStartLocator = endPoint.children[j].data.startLocator;
                        }
                    }

                    if (endPoint.children[j] != null)
                    {
                        // The parent link lets Update later move the root to this node's parent.
                        endPoint.children[j].parent = endPoint;
                        ConnectKits(endPoint.kit, endPoint.data.childConnections[j].endLocator, endPoint.children[j].kit, childStartLocator);
                    }
                }
                
            }
        }
    }

    /// <summary>
    /// Releases each node CollectDespawnNodes finds: its child slots and their parent links are
    /// cleared, LevelContainer is told, and the kit is orphaned, deactivated and emptied of its
    /// on-track list. The instance stays in its pool list throughout.
    /// </summary>
    void DespawnInvalidNodes(EndlessKitInstance playerKitInstance)
    {
        List<EndlessKitInstance> result = CollectDespawnNodes(playerKitInstance);

        foreach (EndlessKitInstance endPoint in result)
        {
            for (int i = 0; i < endPoint.children.Count; ++i)
            {
                if (endPoint.children[i] != null)
                {
                    // When a released node's child is the player's parent, this also clears that
                    // link, leaving the new root parentless.
                    endPoint.children[i].parent = null;
                    endPoint.children[i] = null;                    
                }
            }

            LevelContainer.Instance.EndlessModeRemovedKit(endPoint.kit);
            endPoint.kit.Orphan(true);
            endPoint.kit.gameObject.SetActive(false);
            endPoint.kit.ClearOnTrackList();
        }
    }

    /// <summary>
    /// Links both sides of the connection, then has the child rebuild its transforms, spline joins
    /// and cached bounds from the parent.
    /// </summary>
    void ConnectKits(Kit parentKit, string parentEndLocator, Kit childKit, string childStartLocator)
    {
        KitConnection endConnection = parentKit.GetChildConnection(parentEndLocator);
        KitConnection startConnection = childKit.GetParentConnection(childStartLocator);

        endConnection.connectedTo = startConnection;
        startConnection.connectedTo = endConnection;

        childKit.RefreshTransformsFromParent();
        childKit.ConnectSplinesFromParentKits();
        childKit.CacheGeometryInstanceBounds();
    }

    private void OnDrawGizmos()
    {
        if (Player.Instance != null)
        {
            Kit.DebugSplines(Player.Instance.FollowSplineScript.CurrentNode.kit);
        }
    }

    /// <summary>
    /// children gets one null slot per connection, which marks a fresh node's exits as unfilled;
    /// data.childConnections must not be null.
    /// </summary>
    EndlessKitInstance CreateKitInstance(EndlessKitData data, GameObject kitContainer, bool mirrored)
    {
        EndlessKitInstance endlessKitInstance = new EndlessKitInstance();
        endlessKitInstance.data = data;
        endlessKitInstance.kit = CreateKit(kitContainer, data.prefab, data.startLocator, data.repeatCount, mirrored);

        for (int i = 0; i < data.childConnections.Count; ++i)
        {
            endlessKitInstance.children.Add(null);
        }

        return endlessKitInstance;
    }

    /// <summary>
    /// Prepares a kit while it is inactive: flags, at least one repetition, geometry, splines and
    /// subdivision. It then hides the spline node container and selects the start locator. The
    /// LevelContainer comes from this same GameObject.
    /// </summary>
    Kit CreateKit(GameObject kitContainer, GameObject kitPrefab, string startLocator, int repeat, bool mirrored)
    {
        Kit kit = GameObject.Instantiate(kitPrefab).GetComponent<Kit>();

        kit.gameObject.SetActive(false);

        kit.transform.SetParent(kitContainer.transform, false);

        kit.levelContainer = GetComponent<LevelContainer>();

        kit.isEndlessKit = true;
        kit.mirrored = mirrored;
        kit.repetitions = Mathf.Max(1, repeat);

        kit.Initialise();

        kit.GenerateGeometry(kit.geometryPrefab);

        Kit.RebuildSplines(kit);

        kit.PerformSplineSubdivision(true);
        kit.GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME).SetActive(false);

        InitialiseStartLocatorForKit(kit, startLocator);

        return kit;
    }

    /// <summary>
    /// Gathers every node within depth 4 of the root that has at least one empty exit.
    /// </summary>
    HashSet<EndlessKitInstance> CollectEndNodes()
    {
        HashSet<EndlessKitInstance> result = new HashSet<EndlessKitInstance>();
        HashSet<EndlessKitInstance> visited = new HashSet<EndlessKitInstance>();
        CollectEndNodes(rootEndlessModeKit, result, visited, 0);

        return result;
    }

    void CollectEndNodes(EndlessKitInstance kit, HashSet<EndlessKitInstance> endPoints, HashSet<EndlessKitInstance> visited, int depth)
    {
        // The root is depth 0, so nodes at depths 0 to 4 are examined.
        if (depth > 4)
        {
            return;
        }

        if (kit == null)
        {
            return;
        }

        // Guards against cycles in the child links; a repeated node is skipped.
        if (visited.Contains(kit))
        {
            Debug.Log("[endless_mode] possible infinite loop in end node collection");
            return;
        }

        if (kit.children != null)
        {
            visited.Add(kit);

            int nullKitCount = 0;
            foreach (EndlessKitInstance child in kit.children)
            {
                if (child != null)
                {
                    CollectEndNodes(child, endPoints, visited, depth + 1);
                }
                else
                {
                    nullKitCount++;
                }
            }

            // A node is an end node if any slot is null, even when its other exits are filled.
            if (nullKitCount > 0)
            {
                endPoints.Add(kit);
            }
        }
    }

    /// <summary>
    /// Lists the nodes to release: everything reachable from the root except the player's kit, the
    /// player's parent and what lies below either.
    /// </summary>
    List<EndlessKitInstance> CollectDespawnNodes(EndlessKitInstance playerKitInstance)
    {        
        List<EndlessKitInstance> result = new List<EndlessKitInstance>();        
        CollectDespawnNodes(rootEndlessModeKit, playerKitInstance, result);

        return result;
    }

    /// <summary>
    /// The Contains check keeps a node reached by two paths from being listed twice.
    /// </summary>
    void CollectDespawnNodes(EndlessKitInstance kit, EndlessKitInstance playerKitInstance, List<EndlessKitInstance> result)
    {
        if (kit == playerKitInstance || result.Contains(kit))
        {
            return;
        }

        // Stopping at the parent keeps the kit behind the player and, through it, the player's
        // branch.
        if (kit == playerKitInstance.parent)
        {
            return;
        }

        result.Add(kit);
        foreach (EndlessKitInstance child in kit.children)
        {
            if (child != null)
            {
                CollectDespawnNodes(child, playerKitInstance, result);
            }
        }
    }

    /// <summary>
    /// Logs the tree from the root with one tab per level. A node reached again is printed with a
    /// row of plus signs and not expanded.
    /// </summary>
    void DebugHierarchy()
    {
        HashSet<EndlessKitInstance> visited = new HashSet<EndlessKitInstance>();
        DebugHierarchy(rootEndlessModeKit, string.Empty, visited);
    }

    void DebugHierarchy(EndlessKitInstance instance, string indent, HashSet<EndlessKitInstance> visited)
    {
        if (instance == null)
        {
            return;
        }

        if (visited.Contains(instance))
        {
            Debug.Log(indent + instance.kit.name + " ++++++++++++++ ");
            return;
        }

        Debug.Log(indent + instance.kit.name);
        visited.Add(instance);

        if (instance.children != null)
        {
            foreach (EndlessKitInstance child in instance.children)
            {
                DebugHierarchy(child, indent + "\t", visited);
            }
        }
    }

    /// <summary>
    /// True when any node reachable from the root has more than one exit; a null root gives false.
    /// </summary>
    bool HasSpawnedForkedKitInstance(EndlessKitInstance instance)
    {
        return HasSpawnedForkedKitInstance(instance, new HashSet<EndlessKitInstance>());
    }

    bool HasSpawnedForkedKitInstance(EndlessKitInstance currentInstance, HashSet<EndlessKitInstance> visited)
    {
        if (currentInstance != null)
        {
            if (visited.Contains(currentInstance))
            {
                Debug.Log("[endless_mode] already visited this instance, possible infinite loop");
                return false;
            }
            visited.Add(currentInstance);

            // Uses the data's connection count, so a fork counts as soon as it is in the tree,
            // filled or not.
            if (currentInstance.data.childConnections.Count > 1)
            {
                return true;
            }

            foreach (EndlessKitInstance child in currentInstance.children)
            {
                if (HasSpawnedForkedKitInstance(child, visited))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Chooses the free pool instance to attach to willAttachTo. During the intro phase only the
    /// intro entry's copies qualify and the first usable one wins. After that phase, those copies
    /// are excluded and the rest are filtered and picked by weight.
    /// </summary>
    EndlessKitInstance FindInstanceToSpawn(EndlessKitInstance willAttachTo)
    {
        // At most one fork may be live: once any reachable node has several exits, no further fork
        // qualifies.
        bool canChooseFork = !HasSpawnedForkedKitInstance(rootEndlessModeKit);
        bool willAttachToCorner = willAttachTo == null ? false : willAttachTo.data.isCorner;

        float chanceTotal = 0.0f;
        List<EndlessKitInstance> validInstances = new List<EndlessKitInstance>();


        if (patternsSpawnedSoFar < introPatternsToSpawn)
        {
            foreach (EndlessKitInstance freeChoice in freeChoiceKits)
            {
                if (freeChoice.data == endlessKitData[introKitsElementNo])
                {
                    // Skips a copy that is already linked or is the node being extended, so the
                    // other copy of the intro entry can be used.
                    if (IsActiveInHierarchy(freeChoice) || freeChoice == willAttachTo)
                    {
                        continue;
                    }
                    validInstances.Add(freeChoice);
                    // Only one instance is added here, so the weight is assigned rather than
                    // summed.
                    chanceTotal = freeChoice.data.chanceToSpawn;
                    break;
                }
            }
        }
        else
        {
            foreach (EndlessKitInstance freeChoice in freeChoiceKits)
            {
                if (freeChoice.data == endlessKitData[introKitsElementNo])
                {
                    continue;
                }

                if (IsActiveInHierarchy(freeChoice))
                {
                    continue;
                }

                if (!canChooseFork && freeChoice.data.childConnections.Count > 1)
                {
                    continue;
                }

                // Two corners may not join directly.
                if (freeChoice.data.isCorner && willAttachToCorner)
                {
                    continue;
                }

                // Rejects a kit whose own follower copy is still linked in the track.
                bool activeChildFound = false;
                foreach (EndlessKitDataConnection childConnectionData in freeChoice.data.childConnections)
                {
                    if (!freeChoice.isMirrored && childConnectionData.fixedKitInstance != null && IsActiveInHierarchy(childConnectionData.fixedKitInstance))
                    {
                        activeChildFound = true;
                        break;
                    }
                    else if (freeChoice.isMirrored && childConnectionData.fixedKitInstanceMirrored != null && IsActiveInHierarchy(childConnectionData.fixedKitInstanceMirrored))
                    {
                        activeChildFound = true;
                        break;
                    }
                }
                if (activeChildFound)
                {
                    continue;
                }
                                                
                validInstances.Add(freeChoice);
                chanceTotal += freeChoice.data.chanceToSpawn;
            }
        }

        if (validInstances.Count == 0)
        {
            Debug.LogError("[endless_mode] could not find valid kit to spawn");
            return null;
        }
        else if (validInstances.Count == 1)
        {
            return validInstances[0];
        }
        else
        {
            // Roulette pick over cumulative weights. With weights 1, 2 and 1 the total is 4; a
            // random of 2.5 fails 2.5 <= 1, then passes 2.5 <= 3 and returns the second instance.
            float random = UnityEngine.Random.value * chanceTotal;
            chanceTotal = 0.0f;
            for (int i = 0; i < validInstances.Count; ++i)
            {
                if (random <= chanceTotal + validInstances[i].data.chanceToSpawn)
                {
                    return validInstances[i];
                }
                else
                {
                    chanceTotal += validInstances[i].data.chanceToSpawn;
                }
            }

            // Fallback when no comparison succeeds.
            return validInstances[validInstances.Count - 1];
        }
    }

    /// <summary>
    /// Depth-first search from the root for the node wrapping the player's kit; returns null when
    /// that kit is not in the tree.
    /// </summary>
    EndlessKitInstance FindPlayerKitInstance(Kit playerKit)
    {
        HashSet<EndlessKitInstance> visited = new HashSet<EndlessKitInstance>();
        return FindPlayerKitInstance(rootEndlessModeKit, playerKit, visited);
    }

    EndlessKitInstance FindPlayerKitInstance(EndlessKitInstance kitInstance, Kit playerKit, HashSet<EndlessKitInstance> visited)
    {
        if (visited.Contains(kitInstance))
        {
            return null;
        }

        visited.Add(kitInstance);

        if (kitInstance.kit == playerKit)
        {
            return kitInstance;
        }

        foreach (EndlessKitInstance child in kitInstance.children)
        {
            if (child == null)
            {
                continue;
            }

            EndlessKitInstance result = FindPlayerKitInstance(child, playerKit, visited);
            if (result != null)
            {
                return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets Kit.startLocatorUsed to the index of the parent connection whose locator has this name.
    /// With duplicates the last match wins, and no match leaves the index unchanged.
    /// </summary>
    void InitialiseStartLocatorForKit(Kit kit, string startLocatorName)
    {
        for (int i = 0; i < kit.parentConnections.Count; ++i)
        {
            if (kit.parentConnections[i].locator.name == startLocatorName)
            {
                kit.startLocatorUsed = i;
            }
        }
    }

    /// <summary>
    /// An instance counts as in use while any of its kit's connections is linked; this is how the
    /// pools tell which copies are free.
    /// </summary>
    bool IsActiveInHierarchy(EndlessKitInstance instance)
    {
        foreach (KitConnection child in instance.kit.childConnections)
        {
            if (child.connectedTo != null)
            {
                return true;
            }
        }

        foreach (KitConnection parent in instance.kit.parentConnections)
        {
            if (parent.connectedTo != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// A depth of -1 (not in the tree), 0 or 1 gives false.
    /// </summary>
    bool ShouldSpawnNewKits()
    {
        Kit playerKit = Player.Instance.FollowSplineScript.CurrentNode.kit;
        int playerDepth = CurrentPlayerDepth(rootEndlessModeKit, playerKit, 0);

        return playerDepth >= 2;
    }

    /// <summary>
    /// Depth-first from the given depth; returns the first match's depth or -1. Unlike the other
    /// walks it keeps no visited set.
    /// </summary>
    int CurrentPlayerDepth(EndlessKitInstance instance, Kit playerKit, int depth)
    {
        if (instance.kit == playerKit)
        {
            return depth;
        }

        foreach (EndlessKitInstance child in instance.children)
        {
            if (child != null)
            {
                int childDepth = CurrentPlayerDepth(child, playerKit, depth + 1);
                if (childDepth != -1)
                {
                    return childDepth;
                }
            }
        }

        return -1;
    }
}
