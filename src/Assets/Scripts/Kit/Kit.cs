/*
 * Represents one track piece in a level and manages its geometry, its links to neighbouring pieces
 * and its spline nodes. It lays out copies of a geometry prefab end to end, builds spline node
 * chains from the children of a "Path" object, and turns each child of "KitLocators" into a
 * KitConnection. Linked kits form a parent/child graph: RefreshTransforms walks down it and places
 * each child so its start locator meets its parent's end locator. ConnectSplinesFromParentKits
 * joins a child's start nodes to a parent's end nodes by world distance. All generated content
 * sits under three named child containers, which are only found or made while levelContainer is
 * set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

[SelectionBase]
[ExecuteInEditMode]
[System.Serializable()]
public class Kit : MonoBehaviour
{
    /// <summary>
    /// Names of the direct children that hold the generated geometry, the adopted on-track objects
    /// and the spline nodes; every lookup goes through GetOrCreateContainer with one of these.
    /// </summary>
    public const string GEOMETRY_CONTAINER_NAME = "geometry_container";
    public const string ON_TRACK_CONTAINER_NAME = "on_track_container";
    public const string SPLINE_NODE_CONTAINER_NAME = "spline_node_container";

    /// <summary>
    /// Set at the end of Initialise and cleared by Purge.
    /// </summary>
    public bool isInitialised = false;
    /// <summary>
    /// While true, GetOrCreateContainer stops creating missing containers, so teardown code that
    /// looks one up gets null instead of rebuilding it. Destroy leaves it set; Purge clears it when
    /// it finishes.
    /// </summary>
    public bool isBeingDestroyed = false;
    [NonSerialized]
	public bool isKitCulled = true;

    public bool isEndlessKit = false;

    /// <summary>
    /// Gates PerformSplineSubdivision; when false the spline nodes built by RebuildSplines are used
    /// as they are.
    /// </summary>
    public bool shouldSubdivideAtRuntime;

    /// <summary>
    /// Private and not serialized, so it starts false on every load; it stops a second subdivision
    /// unless the caller forces one.
    /// </summary>
    private bool hasBeenSubdivided;

    public GameObject geometryPrefab;
    /// <summary>
    /// Number of copies of the geometry laid back to back; the same count drives spline node copies
    /// and how far the end locators are pushed out.
    /// </summary>
    public int repetitions = 1;
    /// <summary>
    /// When set, the geometry container gets an x scale of -1, and the end locators, spline nodes
    /// and lateral spline links are flipped to match.
    /// </summary>
    public bool mirrored = false;
    /// <summary>
    /// Index into the child kit's parentConnections that picks which start locator
    /// RefreshTransformsInternal aligns to the parent's end locator; it must be in range for every
    /// linked child.
    /// </summary>
    public int startLocatorUsed = 0;

    /// <summary>
    /// Index of the child of "Path" that RebuildSplines reads; an index past the last child gives
    /// no splines.
    /// </summary>
    public int splineGroupIndex = 0;

    /// <summary>
    /// Set by AttachToScene; while it is null GetOrCreateContainer returns null for every name.
    /// </summary>
    public LevelContainer levelContainer;

    /// <summary>
    /// One entry per repetition, in placement order; FindGeometryIndex and
    /// OnTrackVisData.geometryIndex index into this list.
    /// </summary>
    public List<GeometryInstance> geometryInstances;

    /// <summary>
    /// One connection per locator whose name lacks "Start"; index 0 supplies the repetition offset
    /// and the locator used by AddChildToEnd.
    /// </summary>
    public List<KitConnection> childConnections;
    public List<KitConnection> parentConnections;

    public string debugName = string.Empty;
    public string prefabAssetPath;

    /// <summary>
    /// Runtime-only list filled by CreateOnTrackList; Reset, ClearOnTrackList and
    /// SetAllOnTracksCulled act only on what it holds.
    /// </summary>
    [NonSerialized]
    public List<OnTrackVisData> onTrackVisibilities = new List<OnTrackVisData>();

    public enum Difficulties
    {
        Intro,
        Easy,
        Medium,
        Hard,
    }

    /// <summary>
    /// A single placed copy of the geometry; boundsMin and boundsMax hold the world-space box last
    /// cached by CacheGeometryInstanceBounds.
    /// </summary>
    [Serializable]
    public class GeometryInstance
    {
        public GameObject mesh;
        public Vector3 boundsMin;
        public Vector3 boundsMax;
        public Vector3 localPosition;
        public Quaternion localRotation;
        [NonSerialized]
        public bool isCulled;
    }

    /// <summary>
    /// Links an on-track object to the geometry copy it stands on; geometryIndex is -1 when its
    /// position was inside no cached box.
    /// </summary>
    public class OnTrackVisData
    {
        public OnTrack onTrack;
        public int geometryIndex;
        public bool isCulled;
    }

    // ===================================
    // UNITY

    private void Awake()
    {
        // The node container is switched off so the sphere primitives made by RebuildSplines are
        // not shown; the null check covers a kit with no levelContainer.
        GameObject splineNodeContainer = GetOrCreateContainer(SPLINE_NODE_CONTAINER_NAME);
        if (splineNodeContainer != null)
        {
            splineNodeContainer.SetActive(false);
        }
        // ExecuteInEditMode also runs Awake in the editor, so subdivision is limited to play mode.
        if (Application.isPlaying)
        {
            PerformSplineSubdivision();
        }
    }

    public void Start()
    {
        // Bounds are world-space and depend on where the kit now sits, so they are read once here
        // for FindGeometryIndex.
        CacheGeometryInstanceBounds();
    }

    // ===================================
    // GAMEPLAY

    public void Reset()
    {
        // on tracks
        for (int i = 0; i < onTrackVisibilities.Count; i++)
        {
            onTrackVisibilities[i].onTrack.ResetToStartState();
        }
    }

    /// <summary>
    /// Tests only X and Z against each cached box, so height is ignored; edges are inclusive and
    /// the first match wins. Boxes x 0..10 and 10..20 give index 0 for x = 10; a point outside all
    /// boxes gives -1.
    /// </summary>
    public int FindGeometryIndex(Vector3 position)
    {
        for(int i = 0; i < geometryInstances.Count; ++i)
        {
            GeometryInstance geometry = geometryInstances[i];
            if (position.x <= geometry.boundsMax.x && position.x >= geometry.boundsMin.x
                && position.z <= geometry.boundsMax.z && position.z >= geometry.boundsMin.z)
            {
                return i;
            }
        }
        return -1;
    }

    public void DisableAllGeometryMeshes()
    {
        for (int i = 0; i < geometryInstances.Count; i++)
        {
            geometryInstances[i].mesh.SetActive(false); 
        }
    }

    /// <summary>
    /// Covers the whole geometry container, so every repetition is included.
    /// </summary>
    public Bounds CalculateWorldBounds()
    {
        var container = GetOrCreateContainer(GEOMETRY_CONTAINER_NAME);
        Bounds bounds;
        UnityUtil.CalculateBoundingBox(container, out bounds);
        return bounds;
    }

    public void CacheGeometryInstanceBounds()
    {
        for (int i = 0; i < geometryInstances.Count; ++i)
        {
            GeometryInstance instance = geometryInstances[i];
            Bounds bounds;
            UnityUtil.CalculateBoundingBox(instance.mesh, out bounds);
            instance.boundsMin = bounds.min;
            instance.boundsMax = bounds.max;
        }
    }

    // ===================================
    // INITIALISATION

    public GameObject GetOrCreateContainer(string name)
    {
        if (levelContainer != null)
        {
            Transform existingContainer = transform.FindChild(name);
            if (existingContainer != null)
            {
                return existingContainer.gameObject;
            }
            else if (!isBeingDestroyed)
            {
                GameObject newContainer = new GameObject(name);
                newContainer.transform.SetParent(transform, false);
                return newContainer;
            }
        }
        return null;
    }

    /// <summary>
    /// Empties a container by destroying it with all its children and then creating a fresh one;
    /// during teardown the second call creates nothing, so the container is simply removed.
    /// </summary>
    public void DestroyContainerContents(string name)
    {
        DestroyImmediate(GetOrCreateContainer(name));
        GetOrCreateContainer(name);
    }

    /// <summary>
    /// Rebuilds every connection component from scratch. Each linked child first drops this kit as
    /// its parent, and each linked parent drops it as a child, before the old component is
    /// destroyed. The parent loop only runs when childConnections is non-null.
    /// </summary>
    public void Initialise()
    {
        splineGroupIndex = 0;
        startLocatorUsed = 0;

        if (childConnections != null)
        {
            foreach (KitConnection connection in childConnections)
            {
                if (connection.connectedTo != null)
                {
                    connection.connectedTo.parent.RemoveParent(this); // disconnect child kits
                }
                DestroyImmediate(connection);
            }
            foreach (KitConnection connection in parentConnections)
            {
                if (connection.connectedTo != null)
                {
                    connection.connectedTo.parent.RemoveChild(this); // disconnect any parent kits
                }
                DestroyImmediate(connection);
            }
        }

        childConnections = new List<KitConnection>();
        parentConnections = new List<KitConnection>();

        // Each child of "KitLocators" becomes one KitConnection on this GameObject, in hierarchy
        // order; a name containing "Start" makes it a parent connection. So the first non-"Start"
        // locator in the hierarchy becomes childConnections[0].
        GameObject locatorContainer = UnityUtil.FindChild(transform, "KitLocators");
        foreach (Transform locator in locatorContainer.transform)
        {
            KitConnection connection = gameObject.AddComponent<KitConnection>();
            if (connection != null)
            {
                connection.Initialise(this, locator);

                if (locator.name.Contains("Start"))
                {
                    parentConnections.Add(connection);
                }
                else
                {
                    childConnections.Add(connection);
                }
            }
        }
        isInitialised = true;
    }

    /// <summary>
    /// The flag is set first so the container lookups inside DestroySplines and DestroyGeometry do
    /// not recreate the containers they remove.
    /// </summary>
    public void Destroy()
    {
        isBeingDestroyed = true;
        Orphan();
        DestroySplines();
        DestroyGeometry();
    }

    /// <summary>
    /// Takes the first active root object, in root order, that carries an active and enabled
    /// LevelContainer. The kit is reparented under that container's kits object with its world pose
    /// kept.
    /// </summary>
    public bool AttachToScene()
    {
        GameObject[] sceneGOs = SceneManager.GetActiveScene().GetRootGameObjects();
        foreach (GameObject go in sceneGOs)
        {
            if (!go.activeInHierarchy)
            {
                continue;
            }

            LevelContainer lvlContainer = go.GetComponent<LevelContainer>();
            if (lvlContainer != null && lvlContainer.isActiveAndEnabled)
            {
                levelContainer = lvlContainer;
                transform.SetParent(lvlContainer.kits.transform);
                return true;
            }
        }
        Debug.LogError("[Kit] no active LevelContainer in scene");
        return false;
    }

    /// <summary>
    /// Returns the kit to an uninitialised state with no generated content or connection
    /// components. With keepOnTracks false, objects listed in onTrackVisibilities are moved to the
    /// scene root first, so only unlisted children die with the on-track container.
    /// </summary>
    public void Purge(bool keepOnTracks)
    {
        isBeingDestroyed = true;

        if (!keepOnTracks)
        {
            for (int i = 0; i < onTrackVisibilities.Count; i++)
            {
                onTrackVisibilities[i].onTrack.transform.SetParent(null, true);
            }
            DestroyImmediate(GetOrCreateContainer(ON_TRACK_CONTAINER_NAME), true);

            onTrackVisibilities.Clear();
        }

        Orphan();

        DestroyImmediate(GetOrCreateContainer(GEOMETRY_CONTAINER_NAME), true);
        DestroyImmediate(GetOrCreateContainer(SPLINE_NODE_CONTAINER_NAME), true);

        // Every KitConnection on the object is removed, including any not held in the two lists.
        var connections = GetComponents<KitConnection>();
        foreach (var connection in connections)
        {
            DestroyImmediate(connection, true);
        }

        levelContainer = null;
        geometryInstances = null;
        childConnections = null;
        parentConnections = null;
        // Cleared last so containers can be created again by a later Initialise or generation.
        isBeingDestroyed = false;

        isInitialised = false;
    }

    // ===================================
    // GEOMETRY GENERATION

    public void GenerateGeometry(GameObject geometry)
    {
        DestroyGeometry();

        geometryInstances = new List<GeometryInstance>(repetitions);
        ResetEndLocatorPositions(this);

        Matrix4x4 repeatMatrix = CalculateRepetitionMatrix(this);
        Matrix4x4 currentMatrix = Matrix4x4.identity;
        for (int i = 0; i < repetitions; ++i)
        {
            GeometryInstance geometryInstance = new GeometryInstance();
            geometryInstance.mesh = Instantiate(geometry);
            geometryInstance.localPosition = MathUtil.ExtractTranslation(ref currentMatrix);
            geometryInstance.localRotation = MathUtil.ExtractRotation(ref currentMatrix);
            geometryInstances.Add(geometryInstance);

            // Parented without keeping world pose so the local values set next are taken relative
            // to the container.
            geometryInstance.mesh.transform.SetParent(GetOrCreateContainer(GEOMETRY_CONTAINER_NAME).transform, false);
            geometryInstance.mesh.transform.localPosition = geometryInstance.localPosition;
            geometryInstance.mesh.transform.localRotation = geometryInstance.localRotation;

            currentMatrix = repeatMatrix * currentMatrix;
        }

        if (mirrored)
        {
            GetOrCreateContainer(GEOMETRY_CONTAINER_NAME).transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }

        // Moves the end locators to the end of the last copy, then re-places this kit from its
        // parent and all descendants.
        UpdateEndLocatorPositions(this);
        RefreshTransformsFromParent();
    }

    public void DestroyGeometry()
    {
        DestroyContainerContents(GEOMETRY_CONTAINER_NAME);
    }

    /// <summary>
    /// Pose of the first end locator expressed in the kit's local space, that is, the step from the
    /// start of one copy to its end. Without child connections it is identity, so every copy would
    /// overlap.
    /// </summary>
    public static Matrix4x4 CalculateRepetitionMatrix(Kit kit)
    {
        if (kit.childConnections == null || kit.childConnections.Count == 0)
        {
            return Matrix4x4.identity;
        }

        Matrix4x4 toLocalMat = kit.transform.localToWorldMatrix.inverse;
        return toLocalMat * kit.childConnections[0].locator.localToWorldMatrix;
    }

    /// <summary>
    /// Called before any locator pose is read in GenerateGeometry and RebuildSplines, so the
    /// repetition matrix comes from the locators after ResetTransform rather than from poses
    /// UpdateEndLocatorPositions already shifted.
    /// </summary>
    public static void ResetEndLocatorPositions(Kit kit)
    {
        if (kit.childConnections == null || kit.childConnections.Count == 0)
        {
            return;
        }
        foreach (KitConnection connection in kit.childConnections)
        {
            connection.ResetTransform();
        }
    }

    /// <summary>
    /// Premultiplies each end locator's kit-local pose by the repetition matrix raised to
    /// repetitions - 1. With three repetitions of a 10-unit z step, a locator at z = 10 moves to z
    /// = 30; one repetition leaves it unchanged.
    /// </summary>
    public static void UpdateEndLocatorPositions(Kit kit)
    {
        if (kit.childConnections == null || kit.childConnections.Count == 0)
        {
            return;
        }

        Matrix4x4 finalMatrix = Matrix4x4.identity;
        Matrix4x4 repetitionMatrix = CalculateRepetitionMatrix(kit);
        Matrix4x4 toLocalMatrix = kit.transform.localToWorldMatrix.inverse;

        for (int i = 0; i < kit.repetitions - 1; ++i)
        {
            finalMatrix = repetitionMatrix * finalMatrix;
        }

        foreach (KitConnection connection in kit.childConnections)
        {
            Matrix4x4 localMatrix = finalMatrix * (toLocalMatrix * connection.locator.localToWorldMatrix);
            connection.locator.localPosition = MathUtil.ExtractTranslation(ref localMatrix);
            connection.locator.localRotation = MathUtil.ExtractRotation(ref localMatrix);

            // Negating x and the yaw matches the -1 x scale given to the geometry container.
            if (kit.mirrored)
            {
                Vector3 pos = connection.locator.localPosition;
                Vector3 rot = connection.locator.localEulerAngles;
                connection.locator.localPosition = new Vector3(-pos.x, pos.y, pos.z);
                connection.locator.localEulerAngles = new Vector3(rot.x, -rot.y, rot.z);
            }
        }
    }

    /// <summary>
    /// Only sets the flags; no code here switches meshes based on them.
    /// </summary>
    public void SetAllGeometryCulled(bool culled)
    {
        for(int i = 0; i < geometryInstances.Count; ++i)
        {
            geometryInstances[i].isCulled = culled;
        }
    }

    // ===================================
    // MODIFY CONNECTIONS

    public void AddChild(KitConnection newChild, string toLocator)
    {
        foreach (KitConnection connection in childConnections)
        {
            if (connection.locator.name == toLocator)
            {
                if (connection.connectedTo != null)
                {
                    if (connection.connectedTo.parent == newChild.parent)
                    {
                        return; // adding the same child connection twice to a spot
                    }
                    connection.connectedTo.parent.RemoveParent(this);
                }
                connection.connectedTo = newChild;
                newChild.connectedTo = connection;

                newChild.parent.RefreshSplineConnections();
                RefreshTransforms();
                break;
            }
        }
    }

    /// <summary>
    /// Uses childConnections[0], so at least one child connection is required.
    /// </summary>
    public void AddChildToEnd(KitConnection newChild)
    {
        AddChild(newChild, GetLastLocator().name);
    }

    /// <summary>
    /// Unlinks only the first connection to toRemove. The child's splines are cut from all parents
    /// before unlinking and rejoined afterwards, so they reattach to any parents it still has.
    /// </summary>
    public void RemoveChild(Kit toRemove)
    {
        if (toRemove == null || childConnections == null)
        {
            return;
        }

        foreach (var connection in childConnections)
        {
            if (connection.connectedTo != null && connection.connectedTo.parent == toRemove)
            {
                toRemove.DisconnectSplinesFromParentKits();
                connection.connectedTo.connectedTo = null;
                connection.connectedTo = null;
                toRemove.ConnectSplinesFromParentKits();
                break;
            }
        }
    }

    /// <summary>
    /// Cuts all of this kit's start nodes, unlinks the first connection to the given parent, then
    /// rejoins the start nodes to the parents that remain.
    /// </summary>
    public void RemoveParent(Kit parent)
    {
        DisconnectSplinesFromParentKits();

        if (parentConnections != null)
        {
            foreach (var connection in parentConnections)
            {
                if (connection.connectedTo != null && connection.connectedTo.parent == parent)
                {
                    connection.connectedTo.connectedTo = null;
                    connection.connectedTo = null;
                    break;
                }
            }
        }

        ConnectSplinesFromParentKits();
    }

    /// <summary>
    /// Unlinks every parent without rejoining splines, since none remain. With removeChildren, each
    /// linked child is removed through RemoveChild, which rejoins that child to any other parents
    /// it has.
    /// </summary>
    public void Orphan(bool removeChildren = true)
    {
        DisconnectSplinesFromParentKits();

        if (parentConnections != null)
        {
            foreach (var connection in parentConnections)
            {
                if (connection.connectedTo != null)
                {
                    connection.connectedTo.connectedTo = null;
                    connection.connectedTo = null;
                }
            }
        }

        if (removeChildren && childConnections != null)
        {
            foreach (KitConnection connection in childConnections)
            {
                if (connection.connectedTo != null)
                {
                    RemoveChild(connection.connectedTo.parent);
                }
            }
        }
    }

    /// <summary>
    /// Detaches children that also hang from another kit and leaves single-parent children linked;
    /// each detached child's splines rejoin its remaining parents.
    /// </summary>
    public void RemoveChildrenWithMultipleParents()
    {
        foreach (KitConnection connection in childConnections)
        {
            if (connection.connectedTo != null && connection.connectedTo.parent.ParentKitCount() > 1)
            {
                Kit connectedKit = connection.connectedTo.parent;
                connection.connectedTo.parent.DisconnectSplinesFromParentKits();
                connection.connectedTo.connectedTo = null;
                connection.connectedTo = null;
                connectedKit.ConnectSplinesFromParentKits();
            }
        }
    }

    public bool HasLocator(string locatorName)
    {
        return GetStartLocator(locatorName) != null || GetEndLocator(locatorName) != null;
    }

    public Transform GetStartLocator(string name)
    {
        foreach(KitConnection connection in parentConnections)
        {
            if(connection.locator.name == name)
            {
                return connection.locator.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Requires at least one parent connection.
    /// </summary>
    public Transform GetFirstStartLocator()
    {
        return parentConnections[0].locator.transform;
    }

    public Transform GetEndLocator(string name)
    {
        foreach (KitConnection connection in childConnections)
        {
            if (connection.locator.name == name)
            {
                return connection.locator.transform;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns childConnections[0], the same locator that CalculateRepetitionMatrix and
    /// AddChildToEnd use.
    /// </summary>
    public Transform GetLastLocator()
    {
        return childConnections[0].locator.transform;
    }

    /// <summary>
    /// Searches all descendants depth-first, unlike HasChildConnection, which checks direct links
    /// only.
    /// </summary>
    public bool HasChild(Kit kit)
    {
        foreach (KitConnection connection in childConnections)
        {
            if (connection.connectedTo == null)
            {
                continue;
            }
            if (connection.connectedTo.parent == kit)
            {
                return true;
            }
            if (connection.connectedTo.parent.HasChild(kit))
            {
                return true;
            }
        }
        return false;
    }

    public bool HasChildConnection(Kit kit)
    {
        return IsConnectedTo(childConnections, kit);
    }

    public bool HasParentConnection(Kit kit)
    {
        return IsConnectedTo(parentConnections, kit);
    }

    private bool IsConnectedTo(List<KitConnection> connections, Kit kit)
    {
        if (connections == null)
        {
            return false;
        }
        foreach (KitConnection connection in connections)
        {
            if (connection.connectedTo != null && connection.connectedTo.parent == kit)
            {
                return true;
            }
        }
        return false;
    }

    public int ChildKitCount()
    {
        return ConnectionCount(childConnections);
    }

    public int ParentKitCount()
    {
        return ConnectionCount(parentConnections);
    }

    /// <summary>
    /// Counts linked connections only, so unlinked locators do not add to the count.
    /// </summary>
    private int ConnectionCount(List<KitConnection> connections)
    {
        int count = 0;
        if (connections == null)
        {
            return count;
        }
        foreach (var connection in connections)
        {
            if (connection.connectedTo != null)
            {
                ++count;
            }
        }
        return count;
    }

    public KitConnection GetParentConnection(string locatorName)
    {
       return GetConnection(locatorName, parentConnections);
    }

    public KitConnection GetChildConnection(string locatorName)
    {
        return GetConnection(locatorName, childConnections);
    }

    /// <summary>
    /// Returns the first connection whose locator has this name, or null when none does.
    /// </summary>
    private KitConnection GetConnection(string locatorName, List<KitConnection> connections)
    {
        foreach (var connection in connections)
        {
            if (connection.locator.name == locatorName)
            {
                return connection;
            }
        }
        return null;
    }

    // ===================================
    // APPLY TRANSFORMS

    public void RefreshTransformsFromParent()
    {
        foreach (KitConnection connection in parentConnections)
        {
            if (connection.connectedTo != null)
            {
                connection.connectedTo.parent.RefreshTransforms();
                return;
            }
        }
        RefreshTransforms();
    }

    /// <summary>
    /// The visited set makes a kit reachable by several paths get placed once, by the first path
    /// that reaches it.
    /// </summary>
    public void RefreshTransforms()
    {
        HashSet<Kit> visited = new HashSet<Kit>();
        RefreshTransformsInternal(ref visited);
    }

    private void RefreshTransformsInternal(ref HashSet<Kit> visited)
    {
        if (visited.Contains(this))
        {
            return;
        }
        visited.Add(this);

        if (childConnections == null)
        {
            return;
        }

        foreach (KitConnection connection in childConnections)
        {
            if (connection.connectedTo == null)
            {
                continue;
            }

            Kit child = connection.connectedTo.parent;
            // The child's local pose is zeroed before its new world pose is computed from the
            // locators.
            child.ClearTransform();

            // startMatrix uses the start locator's local pose, so the child's root is placed at
            // endMatrix times its inverse, making the start locator land on the end point. A start
            // locator at local z = 2 and an end at world (5, 0, 10) facing +z put the child at (5,
            // 0, 8).
            Transform startLocator = child.parentConnections[child.startLocatorUsed].locator.transform;
            Transform endLocator = GetEndLocator(connection.locator.name);

            Matrix4x4 startMatrix = Matrix4x4.TRS(startLocator.localPosition, startLocator.localRotation, startLocator.localScale);
            // The end rotation is rebuilt as a turn about world up only, with the angle taken from
            // the end locator's forward, so any tilt of that locator is not passed on; scale is
            // dropped too.
            float yAngle = MathUtil.GetAngleInDegreesToPositionXZ(Vector3.zero, endLocator.forward);
            Matrix4x4 endMatrix = Matrix4x4.TRS(endLocator.position, Quaternion.AngleAxis(yAngle, Vector3.up), Vector3.one);

            Matrix4x4 combined = endMatrix * startMatrix.inverse;
            child.transform.position = MathUtil.ExtractTranslation(ref combined);
            child.transform.rotation = MathUtil.ExtractRotation(ref combined);

            // Recursing after the child is placed means grandchildren are aligned to the child's
            // updated end locators.
            child.RefreshTransformsInternal(ref visited);
        }
    }

    public void ClearTransform()
    {
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
    }

    // ON TRACK

    public void AddOnTrackObject(OnTrack target)
    {
        if (target.parentKit == null)
        {
            GameObject container = GetOrCreateContainer(ON_TRACK_CONTAINER_NAME);
            target.transform.SetParent(container.transform, true);
            target.parentKit = this;
        }
    }

    /// <summary>
    /// Ignores objects owned by another kit or by none.
    /// </summary>
    public void RemoveOnTrackObject(OnTrack target)
    {
        if (target.parentKit != this)
        {
            return;
        }

        target.transform.SetParent(null, true);
        target.parentKit = null;
    }

    /// <summary>
    /// Mirrors each direct child of the on-track container across the kit's local x: (2, 0, 5) with
    /// yaw 30 becomes (-2, 0, 5) with yaw -30. Calling it twice restores the original poses.
    /// </summary>
    public void FlipOnTrackObjects()
    {
        GameObject container = GetOrCreateContainer(ON_TRACK_CONTAINER_NAME);
        if (container != null)
        {
            foreach (Transform child in container.transform)
            {
                Vector3 pos = child.localPosition;
                Vector3 rot = child.localEulerAngles;
                child.localPosition = new Vector3(-pos.x, pos.y, pos.z);
                child.localEulerAngles = new Vector3(rot.x, -rot.y, rot.z);
            }
        }
    }

    /// <summary>
    /// Re-caches the bounds first because the kit may have moved since they were read. Only direct
    /// children with an OnTrack component are listed, each matched by world position to a geometry
    /// copy.
    /// </summary>
    public void CreateOnTrackList()
    {
        CacheGeometryInstanceBounds();
        onTrackVisibilities.Clear();
        Transform container = transform.FindChild(ON_TRACK_CONTAINER_NAME);
        if (container != null)
        {
            for (int i = 0; i < container.childCount; i++)
            {
                OnTrack ot = container.GetChild(i).GetComponent<OnTrack>();
                if (ot != null)
                {
                    OnTrackVisData vis = new OnTrackVisData();
                    vis.onTrack = ot;
                    vis.geometryIndex = FindGeometryIndex(ot.transform.position);
                    onTrackVisibilities.Add(vis);
                }
            }
        }
    }

    /// <summary>
    /// Uses the deferred Destroy, so the objects stay until the end of the frame while the list is
    /// emptied at once.
    /// </summary>
    public void ClearOnTrackList()
    {
        for (int i = 0; i < onTrackVisibilities.Count; i++)
        {
            OnTrack ot = onTrackVisibilities[i].onTrack;
            if (ot.gameObject != null)
            {
                Destroy(ot.gameObject);
            }
        }
        onTrackVisibilities.Clear();
    }

    public void SetAllOnTracksCulled(bool culled)
    {
        for(int i = 0; i < onTrackVisibilities.Count; ++i)
        {
            onTrackVisibilities[i].isCulled = culled;
        }
    }

    // ===================================
    // SPLINES

    public static void RebuildSplines(Kit kit)
    {
        Kit.DisconnectAllSplines(kit);

        GameObject splineNodeContainer = kit.GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME);

        DestroySplineNodes(kit);

        GameObject splineGroup = GetSplineGroup(kit);
        List<List<SplineNetworkNode>> sceneSplines = new List<List<SplineNetworkNode>>();

        if (splineGroup == null)
        {
            return;
        }

        Kit.ResetEndLocatorPositions(kit);

        // Both matrices are read before UpdateEndLocatorPositions pushes the locators out, so they
        // describe a single piece.
        Matrix4x4 toLocalMatrix = kit.transform.localToWorldMatrix.inverse;
        Matrix4x4 repetitionMatrix = CalculateRepetitionMatrix(kit);

        Kit.UpdateEndLocatorPositions(kit);

        // Each child of the group is one lane, copied once per repetition with the offset in
        // currentSplineMatrix.
        for (int s = 0; s < splineGroup.transform.childCount; ++s)
        {
            Matrix4x4 currentSplineMatrix = Matrix4x4.identity;
            GameObject splineGroupObject = splineGroup.transform.GetChild(s).gameObject;

            sceneSplines.Add(new List<SplineNetworkNode>());

            for (int r = 0; r < kit.repetitions; ++r)
            {
                // A lane of 4 nodes with 3 repetitions yields 4 + 3 + 3 = 10 nodes, since later
                // copies skip their first node.
                int n = r == 0 ? 0 : 1; // dont repeat 0th node if not the first repetition

                for (int i = n; i < splineGroupObject.transform.childCount; ++i)
                {
                    Transform nodeTransform = splineGroupObject.transform.GetChild(i);
                    Matrix4x4 localMatrix = currentSplineMatrix * (toLocalMatrix * nodeTransform.transform.localToWorldMatrix);

                    // Only position is taken from the matrix; nodes are half-size spheres with no
                    // rotation.
                    GameObject nodeGameObject = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                    nodeGameObject.transform.SetParent(splineNodeContainer.transform, false);
                    nodeGameObject.transform.localPosition = MathUtil.ExtractTranslation(ref localMatrix);
                    nodeGameObject.transform.localScale = Vector3.one * 0.5f;

                    if (kit.mirrored)
                    {
                        Vector3 pos = nodeGameObject.transform.localPosition;
                        nodeGameObject.transform.localPosition = new Vector3(-pos.x, pos.y, pos.z);
                    }

                    SplineNetworkNode node = nodeGameObject.AddComponent<SplineNetworkNode>();
                    node.kit = kit;
                    sceneSplines[s].Add(node);

                    // Nodes in a lane are chained prev/next in creation order.
                    if (sceneSplines[s].Count > 1)
                    {
                        int last = sceneSplines[s].Count - 1;
                        sceneSplines[s][last - 1].next = sceneSplines[s][last];
                        sceneSplines[s][last].prev = sceneSplines[s][last - 1];
                    }
                }

                currentSplineMatrix = repetitionMatrix * currentSplineMatrix;
            }
        }

        // Neighbouring lanes are linked side by side by index, and nodes past the shorter lane's
        // length get no lateral link. Unmirrored, side[1] points to the next lane and side[0] to
        // the previous one; mirroring swaps the slots because the x flip reverses lane order.
        for (int i = 0; i < sceneSplines.Count - 1; ++i)
        {
            List<SplineNetworkNode> firstList = sceneSplines[i];
            List<SplineNetworkNode> secondList = sceneSplines[i + 1];
            int end = Mathf.Min(firstList.Count, secondList.Count);
            for (int j = 0; j < end; ++j)
            {
                firstList[j].side[kit.mirrored ? 0 : 1] = secondList[j];
                secondList[j].side[kit.mirrored ? 1 : 0] = firstList[j];
            }
        }

        // Rejoins this kit to its parents and each linked child to this kit.
        ConnectAllSplines(kit);
    }

    /// <summary>
    /// The container is inactive after Awake, so inactive children must be included or no nodes
    /// would be found.
    /// </summary>
    private static void DestroySplineNodes(Kit kit)
    {
        GameObject splineNodeContainer = kit.GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME);
        SplineNetworkNode[] existingNodes = splineNodeContainer.GetComponentsInChildren<SplineNetworkNode>(true);
        foreach (SplineNetworkNode node in existingNodes)
        {
            DestroyImmediate(node.gameObject);
        }
    }

    /// <summary>
    /// Returns null when there is no "Path" child or splineGroupIndex is past its last child.
    /// </summary>
    private static GameObject GetSplineGroup(Kit kit)
    {
        GameObject pathContainer = UnityUtil.FindChild(kit.transform, "Path");
        if (pathContainer == null)
        {
            return null;
        }

        if (pathContainer.transform.childCount <= kit.splineGroupIndex)
        {
            return null;
        }

        return pathContainer.transform.GetChild(kit.splineGroupIndex).gameObject;
    }

    /// <summary>
    /// Draws with Gizmos, so it belongs in a gizmo drawing callback. It draws next links in grey
    /// and side[0] links in purple, lifted 0.1 above the nodes.
    /// </summary>
    public static void DebugSplines(Kit kit)
    {
        Color networkLinkSide = new Color(0.25f, 0.0f, 0.25f);
        Color networkLink = new Color(0.25f, 0.25f, 0.25f);
        Vector3 upOffset = Vector3.up * 0.1f;

        GameObject nodeContainer = kit.GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME);
        SplineNetworkNode[] existingNodes = nodeContainer.GetComponentsInChildren<SplineNetworkNode>(true);
        foreach (SplineNetworkNode node in existingNodes)
        {
            if (node.next != null)
            {
                Gizmos.color = networkLink;
                Gizmos.DrawLine(node.transform.position + upOffset, node.next.transform.position + upOffset);
            }
            if (node.side[0] != null)
            {
                Gizmos.color = networkLinkSide;
                Gizmos.DrawLine(node.transform.position + upOffset, node.side[0].transform.position + upOffset);
            }
        }
    }

    /// <summary>
    /// Walks backward and then forward from node, at most 1024 steps each way, which also ends the
    /// walk on a chain that loops.
    /// </summary>
    public static void DebugSpline(SplineNetworkNode node)
    {
        Gizmos.color = Color.white;
        const int maxCount = 1024; // arbitrary
        SplineNetworkNode current = node;
        int i = 0;
        while (current != null && current.prev != null && i < maxCount)
        {
            Gizmos.DrawLine(current.transform.position, current.prev.transform.position);
            current = current.prev;
            ++i;
        }
        current = node;
        i = 0;
        while (current != null && current.next != null && i < maxCount)
        {
            Gizmos.DrawLine(current.transform.position, current.next.transform.position);
            current = current.next;
            ++i;
        }
    }

    /// <summary>
    /// Cutting this kit's start nodes also clears the next link of the parents' end nodes; each
    /// linked child's start nodes are cut too.
    /// </summary>
    public static void DisconnectAllSplines(Kit kit)
    {
        kit.DisconnectSplinesFromParentKits();
        foreach (KitConnection connection in kit.childConnections)
        {
            if (connection.connectedTo != null)
            {
                connection.connectedTo.parent.DisconnectSplinesFromParentKits();
            }
        }
    }

    public static void ConnectAllSplines(Kit kit)
    {
        kit.ConnectSplinesFromParentKits();
        foreach (KitConnection connection in kit.childConnections)
        {
            if (connection.connectedTo != null)
            {
                connection.connectedTo.parent.ConnectSplinesFromParentKits();
            }
        }
    }

    /// <summary>
    /// For each linked parent, each start node without prev takes the first end node of that parent
    /// that has no next and is within 0.25 world units. An end at (0, 0, 0) joins a start at (0, 0,
    /// 0.2) but not one at (0, 0, 0.3). Because positions are world-space, the kits must already be
    /// placed.
    /// </summary>
    public void ConnectSplinesFromParentKits()
    {
        List<SplineNetworkNode> startNodes = CollectStartSplineNodes();

        foreach (KitConnection connection in parentConnections)
        {
            if (connection.connectedTo == null)
            {
                continue;
            }

            Kit parentKit = connection.connectedTo.parent;
            List<SplineNetworkNode> parentEndNodes = parentKit.CollectEndSplineNodes();

            for (int i = 0; i < startNodes.Count; ++i)
            {
                if (startNodes[i].prev != null)
                {
                    continue;
                }
                for (int j = 0; j < parentEndNodes.Count; ++j)
                {
                    if (parentEndNodes[j].next != null)
                    {
                        continue;
                    }
                    float dist = Vector3.Magnitude(startNodes[i].transform.position - parentEndNodes[j].transform.position);
                    if (dist <= 0.25f)
                    {
                        startNodes[i].prev = parentEndNodes[j];
                        startNodes[i].prev.next = startNodes[i];
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clears both sides of the link between each start node and its prev, including inactive
    /// nodes.
    /// </summary>
    public void DisconnectSplinesFromParentKits()
    {
        GameObject nodeContainer = GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME);
        if (nodeContainer != null)
        {
            SplineNetworkNode[] existingNodes = nodeContainer.GetComponentsInChildren<SplineNetworkNode>(true);
            foreach (SplineNetworkNode node in existingNodes)
            {
                if (node.IsStartNode() && node.prev != null)
                {
                    node.prev.next = null;
                    node.prev = null;
                }
            }
        }
    }

    public List<SplineNetworkNode> CollectEndSplineNodes()
    {
        List<SplineNetworkNode> nodes = new List<SplineNetworkNode>();
        GameObject nodeContainer = GetOrCreateContainer(Kit.SPLINE_NODE_CONTAINER_NAME);
        if (nodeContainer != null)
        {
            SplineNetworkNode[] existingNodes = nodeContainer.GetComponentsInChildren<SplineNetworkNode>(true);
            foreach (SplineNetworkNode node in existingNodes)
            {
                if (node.IsEndNode())
                {
                    nodes.Add(node);
                }
            }
        }
        return nodes;
    }

    public void RefreshSplineConnections()
    {
        DisconnectSplinesFromParentKits();
        ConnectSplinesFromParentKits();
    }

    /// <summary>
    /// Links are cut before the nodes are destroyed so parent end nodes do not keep next pointing
    /// at removed nodes.
    /// </summary>
    public void DestroySplines()
    {
        DisconnectSplinesFromParentKits();
        DestroyContainerContents(SPLINE_NODE_CONTAINER_NAME);
    }

    /// <summary>
    /// Runs only when shouldSubdivideAtRuntime is set, and only once unless forced. The flag is set
    /// before any work, so an early return still counts as done.
    /// </summary>
    public void PerformSplineSubdivision(bool forceSubdivision = false)
    {
        if (!shouldSubdivideAtRuntime || (hasBeenSubdivided && !forceSubdivision))
        {
            return;
        }
        hasBeenSubdivided = true;

        List<SplineNetworkNode> startNodes = CollectStartSplineNodes();
        List<List<Vector3>> allSubdividedSplines = new List<List<Vector3>>();

        if (startNodes.Count == 0)
        {
            return;
        }

        foreach (SplineNetworkNode startNode in startNodes)
        {
            CatmullRomSpline spline = new CatmullRomSpline();
            spline.BuildSplineForKitNode(this, startNode);
            // If any start node's spline fails, the whole pass stops before any node is created or
            // replaced, leaving the original nodes in place.
            List<Vector3> subdivided = spline.Subdivide(3);
            if (subdivided == null)
            {
                return;
            }
            allSubdividedSplines.Add(subdivided);
        }

        // generate new nodes
        List<List<SplineNetworkNode>> allSplines = new List<List<SplineNetworkNode>>();
        for (int i = 0; i < allSubdividedSplines.Count; ++i)
        {
            // allSubdividedSplines[i] matches startNodes[i] because both lists are filled in the
            // same order with nothing skipped.
            allSplines.Add(GenerateSplineNodeChain(allSubdividedSplines[i], startNodes[i]));
        }

        // generate latitude links
        for (int i = 0; i < allSplines.Count - 1; ++i)
        {
            List<SplineNetworkNode> firstList = allSplines[i];
            List<SplineNetworkNode> secondList = allSplines[i + 1];
            int end = Mathf.Min(firstList.Count, secondList.Count);
            for (int j = 0; j < end; ++j)
            {
                firstList[j].side[mirrored ? 0 : 1] = secondList[j];
                secondList[j].side[mirrored ? 1 : 0] = firstList[j];
            }
        }

        // move nodes to container
        GameObject splineContainer = GetOrCreateContainer(SPLINE_NODE_CONTAINER_NAME);
        // The old nodes are removed, then the new chains, which were made at the scene root, are
        // moved in with their world positions kept.
        UnityUtil.DestroyAllChildren(splineContainer, false);
        for (int i = 0; i < allSplines.Count; ++i)
        {
            for (int j = 0; j < allSplines[i].Count; ++j)
            {
                allSplines[i][j].transform.SetParent(splineContainer.transform, true);
            }
        }
    }

    /// <summary>
    /// Clones startNode once per position, so each clone keeps its components and kit, then clears
    /// its links and chains the clones in order. The first clone takes over startNode's prev, and
    /// the last takes over the next of the kit's last original node. positions must be non-empty
    /// whenever either outward link exists.
    /// </summary>
    public List<SplineNetworkNode> GenerateSplineNodeChain(List<Vector3> positions, SplineNetworkNode startNode)
    {
        // clone nodes and chain them together
        List<SplineNetworkNode> chain = new List<SplineNetworkNode>();
        for (int i = 0; i < positions.Count; ++i)
        {
            SplineNetworkNode node = Instantiate(startNode);
            node.transform.SetParent(null, false);
            node.transform.position = positions[i];
            node.prev = null;
            node.next = null;
            node.side[0] = node.side[1] = null;

            if (i > 0)
            {
                node.prev = chain[i - 1];
                node.prev.next = node;
            }
            chain.Add(node);
        }

        // assign start and end nodes of other kits to this
        SplineNetworkNode oldStartNode = startNode.prev;
        if (oldStartNode != null)
        {
            chain[0].prev = oldStartNode;
            chain[0].prev.next = chain[0];
        }

        // LastNode stops at the last node belonging to this kit, so its next, if set, is the first
        // node of a linked child kit.
        SplineNetworkNode oldEndNode = LastNode(startNode).next; // start node could already be connected
        if (oldEndNode != null)
        {
            SplineNetworkNode newEndNode = chain[chain.Count - 1];
            newEndNode.next = oldEndNode;
            newEndNode.next.prev = newEndNode;
        }
        return chain;
    }

    /// <summary>
    /// Follows next only while the next node belongs to this kit; the first node is returned as is
    /// when its next is null or belongs to another kit.
    /// </summary>
    public SplineNetworkNode LastNode(SplineNetworkNode firstNode)
    {
        SplineNetworkNode curr = firstNode;
        while (curr.next != null && curr.next.kit == this)
        {
            curr = curr.next;
        }
        return curr;
    }

    public List<SplineNetworkNode> CollectStartSplineNodes()
    {
        List<SplineNetworkNode> nodes = new List<SplineNetworkNode>();
        GameObject nodeContainer = GetOrCreateContainer(SPLINE_NODE_CONTAINER_NAME);
        if (nodeContainer != null)
        {
            SplineNetworkNode[] existingNodes = nodeContainer.GetComponentsInChildren<SplineNetworkNode>(true);
            foreach (SplineNetworkNode node in existingNodes)
            {
                if (node.IsStartNode())
                {
                    nodes.Add(node);
                }
            }
        }
        return nodes;
    }

    /// <summary>
    /// Checks every segment from a node to its next, including segments whose next node belongs to
    /// a linked child. It keeps the smallest squared distance among the segments MathUtil accepts
    /// and returns false when none qualified.
    /// </summary>
    public bool GetClosestSplinePosition(Vector3 worldPosition,
        out SplineNetworkNode node, out float interpValue)
    {
        float closest = float.MaxValue;
        node = null;
        interpValue = 0.0f;
        GameObject nodeContainer = GetOrCreateContainer(SPLINE_NODE_CONTAINER_NAME);

        SplineNetworkNode[] existingNodes = nodeContainer.GetComponentsInChildren<SplineNetworkNode>(true);
        foreach(SplineNetworkNode curr in existingNodes)
        {
            if(curr.next == null)
            {
                continue;
            }

            Vector3 closestPoint;
            float currentInterp;
            if (MathUtil.ClosestPointOnSegment(worldPosition, curr.transform.position, curr.next.transform.position, out closestPoint, out currentInterp))
            {
                float distSqr = Vector3.SqrMagnitude(worldPosition - closestPoint);
                if (distSqr < closest)
                {
                    closest = distSqr;
                    node = curr;
                    interpValue = currentInterp;
                }
            }
        }
        return node != null;
    }

    /// <summary>
    /// Checks at most three segments around currentNode. With prev P and next nodes N1 and N2, it
    /// checks P-C, C-N1 and N1-N2; without prev, only C-N1 and N1-N2. currentNode must be non-null.
    /// </summary>
    public bool GetClosestSplinePosition_Fast(Vector3 worldPosition, 
        SplineNetworkNode currentNode, out SplineNetworkNode node, out float interpValue)
    {
        node = null;
        interpValue = 0.0f;

        const int maxIterations = 3;
        int i = 0;
        int max = currentNode.prev == null ? maxIterations - 1 : maxIterations;

        float closest = float.MaxValue;
        for (var n = currentNode.prev == null ? currentNode : currentNode.prev; n != null && n.next != null && i < max; n = n.next, ++i)
        {
            Vector3 closestPoint;
            float currentInterp;
            if (MathUtil.ClosestPointOnSegment(worldPosition, n.transform.position, n.next.transform.position, out closestPoint, out currentInterp))
            {
                float distSqr = Vector3.SqrMagnitude(worldPosition - closestPoint);
                if (distSqr < closest)
                {
                    closest = distSqr;
                    node = n;
                    interpValue = currentInterp;
                }
            }
        }
        return node != null;
    }
}
