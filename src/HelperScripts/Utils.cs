using UnityEngine;

public static class Utils
{
	// Makes child a child of parent with no local offset, rotation or scale
	public static void ParentAndResetTransform(Transform child, Transform parent)
	{
		child.SetParent(parent, false);
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		child.localScale = Vector3.one;
	}

	// Returns angle (degrees) plus or minus whole turns, so that it lies within 180 degrees of target
	public static float WrapAngleTowards(float angle, float target)
	{
		return target + Mathf.DeltaAngle(target, angle);
	}

	public static Vector3 WrapAnglesTowards(Vector3 angles, Vector3 target)
	{
		return new Vector3(WrapAngleTowards(angles.x, target.x),
						   WrapAngleTowards(angles.y, target.y),
						   WrapAngleTowards(angles.z, target.z));
	}
}
