using System.Collections.Generic;
using UnityEngine;

// Pool of copies of a prefab: recycled copies are kept deactivated and handed out again before new ones are made
public class RecycleStack
{
	private Stack<GameObject> Kept = new Stack<GameObject>();

	public GameObject RetrieveOrCreate(GameObject prefab, bool setActive)
	{
		GameObject obj = null;
		while (obj == null && Kept.Count > 0)
		{
			obj = Kept.Pop(); // skips copies destroyed with their parent
		}
		if (obj == null)
		{
			obj = Object.Instantiate<GameObject>(prefab);
		}
		obj.SetActive(setActive);
		return obj;
	}

	public void Recycle(GameObject obj)
	{
		obj.SetActive(false);
		if (!Kept.Contains(obj))
		{
			Kept.Push(obj);
		}
	}

	public void Empty()
	{
		while (Kept.Count > 0)
		{
			var obj = Kept.Pop();
			if (obj != null)
			{
				Object.Destroy(obj);
			}
		}
	}
}
