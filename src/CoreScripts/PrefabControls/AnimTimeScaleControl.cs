/*
 * Exposes three instance methods that pass their argument unchanged to the matching method on
 * TimeScaleController.Instance.
 */
using UnityEngine;

public class AnimTimeScaleControl : MonoBehaviour
{
	public void SetTimeScaleSpeed( float speed )
	{
		TimeScaleController.Instance.SetTimeScaleSpeed( speed );
	}
	public void SetTimeScale( float timeScale )
	{
		TimeScaleController.Instance.SetTimeScale( timeScale );
	}
	public void ResetTimeScale( float speed )
	{
		TimeScaleController.Instance.ResetTimeScale( speed );
	}
}
