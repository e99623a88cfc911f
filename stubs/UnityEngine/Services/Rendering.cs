// Stand-in for UnityEngine's drawing types (Renderer, Material, Shader, Texture, Sprite, Light, ParticleSystem, RenderSettings, Canvas): they keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private Shader(string shaderName)
		{
			name = shaderName;
		}

		// Every shader name is known: the same Shader object for the same name (null for an empty name).
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			lock (s_Shaders)
			{
				Shader shader;
				if (!s_Shaders.TryGetValue(name, out shader) || shader == null)
				{
					shader = new Shader(name);
					s_Shaders[name] = shader;
				}
				return shader;
			}
		}
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
		}
	}

	public class Sprite : Object
	{
		private Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite();
		}
	}

	public class Material : Object
	{
		private Shader m_Shader;
		private Color m_Color = Color.white;
		private Vector2 m_MainTextureOffset;
		private Vector2 m_MainTextureScale = new Vector2(1f, 1f);
		private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Color = source.m_Color;
			m_MainTextureOffset = source.m_MainTextureOffset;
			m_MainTextureScale = source.m_MainTextureScale;
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public Vector2 mainTextureOffset
		{
			get { return m_MainTextureOffset; }
			set { m_MainTextureOffset = value; }
		}

		// The placeholder shaders have _Color and _MainTex, plus every property set on this material.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Vectors.ContainsKey(propertyName);
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_Vectors[propertyName] = vector;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] internal Material[] m_Materials = new Material[0];
		// The placeholder mesh's box in local space (no mesh data: empty unless set).
		[SerializeField] internal Bounds m_LocalBounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
		// The materials this renderer copied for itself (Unity's "material instances").
		[NonSerialized] private List<Material> m_Instances;

		public Bounds localBounds
		{
			get { return m_LocalBounds; }
			set { m_LocalBounds = value; }
		}

		// World axis-aligned box around localBounds.
		public Bounds bounds
		{
			get { return Collider.WorldBounds(transform, m_LocalBounds.center, m_LocalBounds.size); }
		}

		// Like Unity: the first access copies the shared material into an instance owned by this renderer.
		public Material material
		{
			get
			{
				if (m_Materials == null || m_Materials.Length == 0)
					return null;
				m_Materials[0] = Own(m_Materials[0]);
				return m_Materials[0];
			}
			set { SetSlot0(value); }
		}

		public Material[] materials
		{
			get
			{
				if (m_Materials == null)
					m_Materials = new Material[0];
				for (int i = 0; i < m_Materials.Length; i++)
					m_Materials[i] = Own(m_Materials[i]);
				return (Material[])m_Materials.Clone();
			}
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		private void SetSlot0(Material value)
		{
			if (m_Materials == null || m_Materials.Length == 0)
				m_Materials = new Material[1];
			m_Materials[0] = value;
		}

		private Material Own(Material shared)
		{
			if (shared == null)
				return null;
			if (m_Instances == null)
				m_Instances = new List<Material>();
			if (m_Instances.Contains(shared))
				return shared;
			Material instance = new Material(shared);
			instance.name = shared.name + " (Instance)";
			m_Instances.Add(instance);
			return instance;
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class Light : Behaviour
	{
		[SerializeField] internal Color m_Color = Color.white;
		[SerializeField] internal float m_Intensity = 1f;

		public Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public float intensity
		{
			get { return m_Intensity; }
			set { m_Intensity = value; }
		}
	}

	// Unity 5.x ParticleSystem API (startRotation in radians on the component). Play simulates nothing.
	public class ParticleSystem : Component
	{
		[SerializeField] internal float m_StartRotation;

		public float startRotation
		{
			get { return m_StartRotation; }
			set { m_StartRotation = value; }
		}

		public void Play(bool withChildren = true)
		{
		}
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity = 0.01f;
		public static float fogStartDistance = 0f;
		public static float fogEndDistance = 300f;
		public static Color ambientSkyColor = new Color(0.212f, 0.227f, 0.259f, 1f);
	}

	public class Canvas : Behaviour
	{
		[SerializeField] internal float m_ScaleFactor = 1f;

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}
	}
}
