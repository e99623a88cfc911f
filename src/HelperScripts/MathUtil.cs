using UnityEngine;

public static class MathUtil
{
	// Closest point to p on the segment a-b, and how far along the segment it is (0 at a, 1 at b).
	// False if the segment has no length (closest is then a).
	public static bool ClosestPointOnSegment(Vector3 p, Vector3 a, Vector3 b, out Vector3 closest, out float interp)
	{
		Vector3 ab = b - a;
		float lengthSqr = Vector3.Dot(ab, ab);
		if (lengthSqr < 1e-12f)
		{
			closest = a;
			interp = 0.0f;
			return false;
		}
		interp = Mathf.Clamp01(Vector3.Dot(p - a, ab) / lengthSqr);
		closest = a + ab * interp;
		return true;
	}

	// Closest points between the line through p1, p2 and the line through p3, p4: intersectionA on the first line,
	// intersectionB on the second (equal when the lines meet). False if the lines are parallel or not lines.
	public static bool LineLineIntersection(Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4, out Vector3 intersectionA, out Vector3 intersectionB)
	{
		intersectionA = intersectionB = Vector3.zero;
		const float epsilon = 1e-6f;

		Vector3 p13 = p1 - p3;
		Vector3 p43 = p4 - p3;
		Vector3 p21 = p2 - p1;
		if (p43.sqrMagnitude < epsilon * epsilon || p21.sqrMagnitude < epsilon * epsilon)
		{
			return false;
		}

		float d1343 = Vector3.Dot(p13, p43);
		float d4321 = Vector3.Dot(p43, p21);
		float d1321 = Vector3.Dot(p13, p21);
		float d4343 = Vector3.Dot(p43, p43);
		float d2121 = Vector3.Dot(p21, p21);

		float denom = d2121 * d4343 - d4321 * d4321;
		if (Mathf.Abs(denom) < epsilon * d2121 * d4343)
		{
			return false;
		}
		float mua = (d1343 * d4321 - d1321 * d4343) / denom;
		float mub = (d1343 + d4321 * mua) / d4343;

		intersectionA = p1 + p21 * mua;
		intersectionB = p3 + p43 * mub;
		return true;
	}

	public static Vector3 ExtractTranslation(ref Matrix4x4 m)
	{
		return new Vector3(m.m03, m.m13, m.m23);
	}

	// Rotation of a TRS matrix (scale removed)
	public static Quaternion ExtractRotation(ref Matrix4x4 m)
	{
		Vector3 forward = new Vector3(m.m02, m.m12, m.m22);
		Vector3 upwards = new Vector3(m.m01, m.m11, m.m21);
		return Quaternion.LookRotation(forward, upwards);
	}

	// Heading from one position to another in the XZ plane, in degrees: 0 along +Z, 90 along +X
	public static float GetAngleInDegreesToPositionXZ(Vector3 from, Vector3 to)
	{
		return Mathf.Atan2(to.x - from.x, to.z - from.z) * Mathf.Rad2Deg;
	}
}
