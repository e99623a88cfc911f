/*
 * At play start, instantiates an art prefab as a child of this object and copies the prefab's own
 * local position, rotation and scale onto the copy. Awake creates the child, then calls PostAwake.
 * Subclasses pick the prefab through GetChildArtPrefab and react to the new child in
 * ChildPrefabCreated.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ObjectWithPrefab : MonoBehaviour {
    [Header("Prefab")]
    public bool EmbeddedOnTrack;
    public GameObject OnTrackPrefab;
    public GameObject[] OnTrackRandomPrefabs;
    protected GameObject ChildPrefab;
    private void Awake() {
        // ExecuteInEditMode makes Awake run in the editor as well, so this guard stops edit mode
        // from spawning children or running PostAwake.
        if (!Application.isPlaying) {
            return;
        }
        CreateChildPrefab(transform);
        PostAwake();
    }
    protected virtual void PostAwake() {
    }
    public void CreateChildPrefab(Transform parentTrans) {
        GameObject artPrefab = GetChildArtPrefab();
        if (artPrefab == null) {
			return;
        }
		this.ChildPrefab = GameObject.Instantiate(artPrefab);
		this.ChildPrefab.transform.parent = parentTrans;

		// copy transform data
		Transform onTrackTransform = artPrefab.transform;
        this.ChildPrefab.transform.localPosition = onTrackTransform.localPosition;
        this.ChildPrefab.transform.localEulerAngles = onTrackTransform.localEulerAngles;
        this.ChildPrefab.transform.localScale = onTrackTransform.localScale;
		ChildPrefabCreated();
    }
    protected virtual GameObject GetChildArtPrefab() {
        // A non-empty random list takes priority over OnTrackPrefab. The int overload of
        // Random.Range excludes its upper bound, so with 3 entries the index is 0, 1 or 2.
        if (OnTrackRandomPrefabs.Length > 0) {
            return OnTrackRandomPrefabs[UnityEngine.Random.Range(0,
                OnTrackRandomPrefabs.Length)];
        }

        return OnTrackPrefab;
    }
    protected virtual void ChildPrefabCreated() {
    }
    public void DestroyChildPrefab() {
        if (ChildPrefab != null) {
            Destroy(ChildPrefab);
            ChildPrefab = null;
        }
    }
}
