using UnityEngine;

// HUD icon that follows something in the world, and goes back to its pool when that thing is gone
public class HUDIndicatorIcon : MonoBehaviour
{
	public Animator Anim;

	private Transform TransformToFollow;
	private RecycleStack Pool;
	private Canvas ParentCanvas;

	public void Setup(Transform transformToFollow, RecycleStack pool)
	{
		TransformToFollow = transformToFollow;
		Pool = pool;
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void Update()
	{
		if (TransformToFollow == null || !TransformToFollow.gameObject.activeInHierarchy)
		{
			Pool.Recycle(gameObject);
			return;
		}

		if (ParentCanvas == null)
		{
			ParentCanvas = GetComponentInParent<Canvas>();
		}
		transform.localPosition = (Vector3)ParentCanvas.WorldToCanvas(TransformToFollow.position, null);
	}
}
