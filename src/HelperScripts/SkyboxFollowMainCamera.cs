using UnityEngine;

/// <summary>
/// Translate Skybox to main game camera while maintaining the same scaling at all times. 
/// \note Assumes there is no rotation on camera.
/// </summary>
public class SkyboxFollowMainCamera : MonoBehaviour
{
	[SerializeField]
	Transform Background;
	[SerializeField]
	Transform Terrain;
	Vector3 Position;
	
	// Update is called once per frame
	void LateUpdate()
	{
		Position = Player.Instance.NextSplinePos;
		Background.position = Position;
		// The background takes the full spline position; the terrain keeps its own X and Z and
		// follows only in height.
		Position.x = Terrain.position.x;
		Position.z = Terrain.position.z;
		Terrain.position = Position;
	}
}
