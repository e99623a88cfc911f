using UnityEngine;

// Switches the character's bone colliders on when it goes limp and off while it is animated
public class RagdollController : MonoBehaviour
{
	private Collider[] BoneColliders;

	public void EnableRagdoll()
	{
		SetBoneCollidersEnabled(true);
	}

	public void DisableRagdoll()
	{
		SetBoneCollidersEnabled(false);
	}

	private void SetBoneCollidersEnabled(bool enable)
	{
		if (BoneColliders == null)
		{
			BoneColliders = GetComponentsInChildren<Collider>(true);
		}
		for (int i = 0; i < BoneColliders.Length; i++)
		{
			BoneColliders[i].enabled = enable;
		}
	}
}
