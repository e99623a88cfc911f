// Stand-in for UnityEngine.Camera: keeps its settings, draws nothing; screen/world conversions use a real perspective projection from its transform.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] internal float m_FieldOfView = 60f;
		[SerializeField] internal float m_NearClipPlane = 0.3f;
		[SerializeField] internal Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
		[SerializeField] internal int m_CullingMask = -1;

		// The first enabled camera tagged "MainCamera" on an active object, like Unity.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.AllLive())
				{
					if (!go.activeInHierarchy || go.tag != "MainCamera")
						continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		public float fieldOfView
		{
			get { return m_FieldOfView; }
			set { m_FieldOfView = value; }
		}

		public Color backgroundColor
		{
			get { return m_BackgroundColor; }
			set { m_BackgroundColor = value; }
		}

		public int cullingMask
		{
			get { return m_CullingMask; }
			set { m_CullingMask = value; }
		}

		public float aspect
		{
			get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
		}

		private float TanHalfFov
		{
			get { return (float)Math.Tan(m_FieldOfView * Math.PI / 360.0); }
		}

		// A ray from the near plane through the screen point (pixels, origin bottom-left).
		public Ray ScreenPointToRay(Vector3 position)
		{
			float nx = Screen.width == 0 ? 0f : 2f * position.x / Screen.width - 1f;
			float ny = Screen.height == 0 ? 0f : 2f * position.y / Screen.height - 1f;
			float tan = TanHalfFov;
			Vector3 local = new Vector3(nx * tan * aspect, ny * tan, 1f);
			Vector3 world = transform.rotation * local;
			return new Ray(transform.position + world * m_NearClipPlane, Vector3.Normalize(world));
		}

		// Viewport (0..1 across the screen, origin bottom-left); z is the distance in front of the camera.
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float z = local.z;
			if (Math.Abs(z) < 1e-6f)
				z = z < 0f ? -1e-6f : 1e-6f;
			float tan = TanHalfFov;
			float nx = local.x / (z * tan * aspect);
			float ny = local.y / (z * tan);
			return new Vector3((nx + 1f) * 0.5f, (ny + 1f) * 0.5f, local.z);
		}
	}
}
