using UnityEngine;

//So we can generically hot apply the edits we make to our misc pfx prefabs (weapons bag)
//without removing the custom properties added to child contents.
public class AttachChildPrefab : MonoBehaviour
{
    [SerializeField]
    GameObject ChildPrefab;
    [SerializeField]
    Transform WhereToAttach;

    /// <summary>
    /// Runs in Awake, so the child exists before this object's Start runs.
    /// </summary>
    void Awake()
    {
        GameObject child = Instantiate(ChildPrefab);
        Utils.ParentAndResetTransform(child.transform, WhereToAttach);
    }
}
