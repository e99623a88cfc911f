// Stand-in for UnityEngine.Physics, Collider, BoxCollider, SphereCollider and RaycastHit: rays tested against the world bounds (AABB) of enabled colliders.
using System;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;

		public Collider collider
		{
			get { return m_Collider; }
		}

		public Transform transform
		{
			get { return m_Collider != null ? m_Collider.transform : null; }
		}

		public Vector3 point
		{
			get { return m_Point; }
			set { m_Point = value; }
		}
	}

	public class Collider : Component
	{
		[SerializeField] internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		internal virtual Vector3 LocalCenter
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		internal virtual Vector3 LocalSize
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		// The world axis-aligned box around the local box (center, size) transformed by localToWorldMatrix.
		public Bounds bounds
		{
			get { return WorldBounds(transform, LocalCenter, LocalSize); }
		}

		internal static Bounds WorldBounds(Transform transform, Vector3 center, Vector3 size)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 e = size * 0.5f;
			Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
			Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = new Vector3(
					center.x + ((i & 1) == 0 ? -e.x : e.x),
					center.y + ((i & 2) == 0 ? -e.y : e.y),
					center.z + ((i & 4) == 0 ? -e.z : e.z));
				Vector3 w = m.MultiplyPoint3x4(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center = new Vector3(0f, 0f, 0f);
		[SerializeField] internal Vector3 m_Size = new Vector3(1f, 1f, 1f);

		public Vector3 center
		{
			get { return m_Center; }
			set { m_Center = value; }
		}

		public Vector3 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Vector3 LocalCenter
		{
			get { return m_Center; }
		}

		internal override Vector3 LocalSize
		{
			get { return m_Size; }
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] internal Vector3 m_Center = new Vector3(0f, 0f, 0f);
		[SerializeField] internal float m_Radius = 0.5f;

		internal override Vector3 LocalCenter
		{
			get { return m_Center; }
		}

		internal override Vector3 LocalSize
		{
			get { return new Vector3(m_Radius * 2f, m_Radius * 2f, m_Radius * 2f); }
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(origin, direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray.origin, ray.direction, maxDistance, layerMask, out hitInfo);
		}

		// The nearest hit among enabled colliders on active objects whose layer is in the mask.
		// Like Unity, a collider that contains the origin is not hit.
		private static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float len = (float)Math.Sqrt(direction.x * direction.x + direction.y * direction.y + direction.z * direction.z);
			if (len < 1e-12f)
				return false;
			Vector3 dir = direction * (1f / len);
			bool found = false;
			float best = maxDistance;
			foreach (GameObject go in GameObject.AllLive())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
					continue;
				foreach (Collider col in go.GetComponents<Collider>())
				{
					if (col == null || !col.enabled)
						continue;
					Bounds b = col.bounds;
					float t;
					if (RayBox(origin, dir, b.min, b.max, out t) && t <= best)
					{
						best = t;
						found = true;
						hitInfo.m_Collider = col;
						hitInfo.m_Point = origin + dir * t;
					}
				}
			}
			return found;
		}

		private static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t)
		{
			t = 0f;
			float tMin = float.NegativeInfinity;
			float tMax = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float lo = i == 0 ? min.x : i == 1 ? min.y : min.z;
				float hi = i == 0 ? max.x : i == 1 ? max.y : max.z;
				if (Math.Abs(di) < 1e-12f)
				{
					if (oi < lo || oi > hi)
						return false;
					continue;
				}
				float t1 = (lo - oi) / di;
				float t2 = (hi - oi) / di;
				if (t1 > t2)
				{
					float tmp = t1;
					t1 = t2;
					t2 = tmp;
				}
				if (t1 > tMin)
				{
					tMin = t1;
					axis = i;
				}
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax)
					return false;
			}
			if (axis < 0 || tMin < 0f)
				return false;
			t = tMin;
			return true;
		}
	}
}
