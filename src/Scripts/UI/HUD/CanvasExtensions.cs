using UnityEngine;

public static class CanvasExtensions
{
	// Position on a screen-size canvas (from its centre, in canvas units) of a point in the world,
	// seen by camera (Camera.main if null)
	public static Vector2 WorldToCanvas(this Canvas canvas, Vector3 worldPos, Camera camera)
	{
		if (camera == null)
		{
			camera = Camera.main;
		}

		Vector3 viewportPos = camera.WorldToViewportPoint(worldPos);
		return new Vector2((viewportPos.x - 0.5f) * Screen.width / canvas.scaleFactor, (viewportPos.y - 0.5f) * Screen.height / canvas.scaleFactor);
	}
}
