using UnityEngine;

/// <summary>
/// Set the target frame rate.
/// </summary>
public class SetTargetFramerate : MonoBehaviour
{
	[SerializeField]
	int TargetFrameRate = 60;

	void Awake()
	{
		// Applied once; Unity ignores this value while vSync is enabled in quality settings.
		Application.targetFrameRate = TargetFrameRate;
	}
}
