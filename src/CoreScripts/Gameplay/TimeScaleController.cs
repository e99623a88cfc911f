using UnityEngine;

// Moves Time.timeScale toward a target at a set speed (time scale units per real second)
public class TimeScaleController : MonoBehaviour
{
	public static TimeScaleController Instance;

	[SerializeField]
	private float TimeScaleSpeed = 5.0f;

	private float TargetTimeScale = 1.0f;
	private bool Easing;

	void Awake()
	{
		Instance = this;
	}

	void Update()
	{
		if (Easing)
		{
			Time.timeScale = Mathf.MoveTowards(Time.timeScale, TargetTimeScale, TimeScaleSpeed * Time.unscaledDeltaTime);
			Easing = Time.timeScale != TargetTimeScale;
		}
	}

	public void SetTimeScaleSpeed(float speed)
	{
		TimeScaleSpeed = speed;
	}

	// Eases toward timeScale at the current speed (at once if the speed is 0)
	public void SetTimeScale(float timeScale)
	{
		TargetTimeScale = timeScale;
		Easing = true;
		if (TimeScaleSpeed <= 0.0f)
		{
			Time.timeScale = TargetTimeScale;
			Easing = false;
		}
	}

	public void ResetTimeScale()
	{
		SetTimeScale(1.0f);
	}

	public void ResetTimeScale(float speed)
	{
		SetTimeScaleSpeed(speed);
		SetTimeScale(1.0f);
	}

	public void ResetTimeScaleImmediately()
	{
		TargetTimeScale = 1.0f;
		Easing = false;
		Time.timeScale = 1.0f;
	}
}
