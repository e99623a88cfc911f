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
		[SerializeField] internal int m_Width;
		[SerializeField] internal int m_Height;

		public virtual int width
		{
			get { return m_Width; }
			set { m_Width = value; }
		}

		public virtual int height
		{
			get { return m_Height; }
			set { m_Height = value; }
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			m_Width = width;
			m_Height = height;
		}
	}

	public class Sprite : Object
	{
		private Texture2D m_Texture;
		private Rect m_Rect;
		private Vector2 m_Pivot;

		private Sprite()
		{
		}

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { m_Texture = texture, m_Rect = rect, m_Pivot = pivot };
		}

		public Texture2D texture
		{
			get { return m_Texture; }
		}

		public Rect rect
		{
			get { return m_Rect; }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
		}
	}

	public class Material : Object
	{
		private Shader m_Shader;
		private Color m_Color = Color.white;
		private Texture m_MainTexture;
		private Vector2 m_MainTextureOffset;
		private Vector2 m_MainTextureScale = new Vector2(1f, 1f);
		private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();

		public Material(Shader shader)
		{
			m_Shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			m_Color = source.m_Color;
			m_MainTexture = source.m_MainTexture;
			m_MainTextureOffset = source.m_MainTextureOffset;
			m_MainTextureScale = source.m_MainTextureScale;
			m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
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

		public Texture mainTexture
		{
			get { return m_MainTexture; }
			set { m_MainTexture = value; }
		}

		public Vector2 mainTextureOffset
		{
			get { return m_MainTextureOffset; }
			set { m_MainTextureOffset = value; }
		}

		public Vector2 mainTextureScale
		{
			get { return m_MainTextureScale; }
			set { m_MainTextureScale = value; }
		}

		// The placeholder shaders have _Color and _MainTex, plus every property set on this material.
		public bool HasProperty(string propertyName)
		{
			return propertyName == "_Color" || propertyName == "_MainTex" || m_Vectors.ContainsKey(propertyName) || m_Floats.ContainsKey(propertyName);
		}

		public void SetVector(string propertyName, Vector4 vector)
		{
			m_Vectors[propertyName] = vector;
		}

		public Vector4 GetVector(string propertyName)
		{
			Vector4 v;
			return m_Vectors.TryGetValue(propertyName, out v) ? v : new Vector4(0f, 0f, 0f, 0f);
		}

		public void SetFloat(string propertyName, float value)
		{
			m_Floats[propertyName] = value;
		}

		public float GetFloat(string propertyName)
		{
			float v;
			return m_Floats.TryGetValue(propertyName, out v) ? v : 0f;
		}
	}

	public class Renderer : Component
	{
		[SerializeField] internal bool m_Enabled = true;
		[SerializeField] internal Material[] m_Materials = new Material[0];
		// The placeholder mesh's box in local space (no mesh data: empty unless set).
		[SerializeField] internal Bounds m_LocalBounds = new Bounds(new Vector3(0f, 0f, 0f), new Vector3(0f, 0f, 0f));
		// The materials this renderer copied for itself (Unity's "material instances").
		[NonSerialized] private List<Material> m_Instances;

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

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

		public Material sharedMaterial
		{
			get { return m_Materials != null && m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { SetSlot0(value); }
		}

		public Material[] sharedMaterials
		{
			get { return m_Materials == null ? new Material[0] : (Material[])m_Materials.Clone(); }
			set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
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
		[SerializeField] internal float m_Range = 10f;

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

		public float range
		{
			get { return m_Range; }
			set { m_Range = value; }
		}
	}

	// Unity 5.x ParticleSystem API (startRotation in radians on the component). Play/Stop just switch isPlaying.
	public class ParticleSystem : Component
	{
		[SerializeField] internal float m_StartRotation;
		[SerializeField] internal Color m_StartColor = Color.white;
		[SerializeField] internal float m_StartSize = 1f;
		[SerializeField] internal float m_StartLifetime = 5f;
		[SerializeField] internal float m_Duration = 5f;
		[SerializeField] internal bool m_Loop = true;
		[NonSerialized] private bool m_IsPlaying;
		[NonSerialized] private bool m_IsPaused;

		public float startRotation
		{
			get { return m_StartRotation; }
			set { m_StartRotation = value; }
		}

		public Color startColor
		{
			get { return m_StartColor; }
			set { m_StartColor = value; }
		}

		public float startSize
		{
			get { return m_StartSize; }
			set { m_StartSize = value; }
		}

		public float startLifetime
		{
			get { return m_StartLifetime; }
			set { m_StartLifetime = value; }
		}

		public float duration
		{
			get { return m_Duration; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public bool isPlaying
		{
			get { return m_IsPlaying; }
		}

		public bool isPaused
		{
			get { return m_IsPaused; }
		}

		public bool isStopped
		{
			get { return !m_IsPlaying && !m_IsPaused; }
		}

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.m_IsPlaying = true;
				ps.m_IsPaused = false;
			}
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				ps.m_IsPlaying = false;
				ps.m_IsPaused = false;
			}
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem ps in Targets(withChildren))
			{
				if (ps.m_IsPlaying)
				{
					ps.m_IsPlaying = false;
					ps.m_IsPaused = true;
				}
			}
		}

		public void Clear(bool withChildren = true)
		{
		}

		private ParticleSystem[] Targets(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new ParticleSystem[] { this };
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
		public static Color ambientLight = new Color(0.212f, 0.227f, 0.259f, 1f);
	}

	public enum RenderMode
	{
		ScreenSpaceOverlay = 0,
		ScreenSpaceCamera = 1,
		WorldSpace = 2,
	}

	public class Canvas : Behaviour
	{
		[SerializeField] internal RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField] internal Camera m_Camera;
		[SerializeField] internal float m_ScaleFactor = 1f;

		public RenderMode renderMode
		{
			get { return m_RenderMode; }
			set { m_RenderMode = value; }
		}

		public Camera worldCamera
		{
			get { return m_Camera; }
			set { m_Camera = value; }
		}

		public float scaleFactor
		{
			get { return m_ScaleFactor; }
			set { m_ScaleFactor = value; }
		}
	}
}
