using UnityEngine;

/// <summary>
/// Component that attaches to any object that has special 
/// draw distance requirements. Distance Culling is disabled
/// for now, so don't bother using this.
/// </summary>
public class DebugObjectDrawDistance : MonoBehaviour
{

}
