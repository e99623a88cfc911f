using System;
using UnityEngine;

// A picked-up coin or health icon flying to its counter on the HUD
public class HUDPickupFlyout : MonoBehaviour
{
	[SerializeField]
	private float Duration = 0.5f;

	private Vector3 StartPosition;
	private Vector3 Destination;
	private float Elapsed;
	private Action<GameObject> OnFinished;

	public void Animate(Vector3 destination, Action<GameObject> onFinished)
	{
		StartPosition = transform.position;
		Destination = destination;
		Elapsed = 0;
		OnFinished = onFinished;
	}

	private void Update()
	{
		if (OnFinished == null)
		{
			return;
		}

		Elapsed += Time.unscaledDeltaTime;
		float t = Mathf.Clamp01(Elapsed / Duration);
		transform.position = Vector3.Lerp(StartPosition, Destination, t);

		if (t >= 1)
		{
			Action<GameObject> finished = OnFinished;
			OnFinished = null;
			finished(gameObject);
		}
	}
}
