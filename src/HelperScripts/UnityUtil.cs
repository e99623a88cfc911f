using UnityEngine;

public static class UnityUtil
{
	// World bounds of every Renderer and Collider in obj's hierarchy (inactive ones too).
	// False (and empty bounds at obj's position) if there are none.
	public static bool CalculateBoundingBox(GameObject obj, out Bounds bounds)
	{
		bounds = new Bounds(obj.transform.position, Vector3.zero);
		bool found = false;
		foreach (var renderer in obj.GetComponentsInChildren<Renderer>(true))
		{
			if (found)
			{
				bounds.Encapsulate(renderer.bounds);
			}
			else
			{
				bounds = renderer.bounds;
				found = true;
			}
		}
		foreach (var collider in obj.GetComponentsInChildren<Collider>(true))
		{
			if (found)
			{
				bounds.Encapsulate(collider.bounds);
			}
			else
			{
				bounds = collider.bounds;
				found = true;
			}
		}
		return found;
	}

	public static void DestroyAllChildren(GameObject parent, bool immediate)
	{
		var parentTrans = parent.transform;
		for (int i = parentTrans.childCount - 1; i >= 0; i--)
		{
			var child = parentTrans.GetChild(i).gameObject;
			if (immediate)
			{
				Object.DestroyImmediate(child);
			}
			else
			{
				Object.Destroy(child);
			}
		}
	}

	// First GameObject named name anywhere below parent (depth first), or null
	public static GameObject FindChild(Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			var child = parent.GetChild(i);
			if (child.name == name)
			{
				return child.gameObject;
			}
			var found = FindChild(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
