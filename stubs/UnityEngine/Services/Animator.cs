// Stand-in for UnityEngine.Animator: parameters, the current state, and placeholder clips (name, length, animation events sent when played).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly string m_Name;
		private readonly float m_Length;
		private readonly float m_NormalizedTime;
		private readonly float m_Speed;

		internal AnimatorStateInfo(string name, float length, float normalizedTime, float speed)
		{
			m_Name = name;
			m_Length = length;
			m_NormalizedTime = normalizedTime;
			m_Speed = speed;
		}

		public float length
		{
			get { return m_Length; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public float speed
		{
			get { return m_Speed; }
		}

		public bool IsName(string name)
		{
			return !string.IsNullOrEmpty(m_Name) && (name == m_Name || name == "Base Layer." + m_Name);
		}
	}

	public class Animator : Behaviour
	{
		// A placeholder clip: a state or trigger name, a length in seconds, and the animation events sent when it has played.
		[Serializable]
		public class PlaceholderClip
		{
			public string name;
			public float length;
			public string[] events;
		}

		[SerializeField] internal List<PlaceholderClip> m_Clips = new List<PlaceholderClip>();

		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
		private readonly Dictionary<string, int> m_Ints = new Dictionary<string, int>();
		private readonly HashSet<string> m_Triggers = new HashSet<string>();
		private readonly Dictionary<int, float> m_LayerWeights = new Dictionary<int, float>();
		private float m_Speed = 1f;
		private float m_StateLength;
		private float m_StateTime;
		private string[] m_StateEvents = new string[0];
		private bool m_EventsSent = true;

		// The state playing now (null before any Play/SetTrigger).
		public string CurrentState { get; private set; }

		public void AddClip(string name, float length, params string[] events)
		{
			m_Clips.RemoveAll(c => c.name == name);
			m_Clips.Add(new PlaceholderClip { name = name, length = length, events = events ?? new string[0] });
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		public bool isInitialized
		{
			get { return true; }
		}

		public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			if (float.IsNegativeInfinity(normalizedTime) && CurrentState == stateName)
				return;
			StartState(stateName, float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
		}

		public void SetTrigger(string name)
		{
			m_Triggers.Add(name);
			StartState(name, 0f);
			m_Triggers.Remove(name);
		}

		public void ResetTrigger(string name)
		{
			m_Triggers.Remove(name);
		}

		public void SetFloat(string name, float value)
		{
			m_Floats[name] = value;
		}

		public float GetFloat(string name)
		{
			float v;
			return m_Floats.TryGetValue(name, out v) ? v : 0f;
		}

		public void SetBool(string name, bool value)
		{
			m_Bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool v;
			return m_Bools.TryGetValue(name, out v) && v;
		}

		public void SetInteger(string name, int value)
		{
			m_Ints[name] = value;
		}

		public int GetInteger(string name)
		{
			int v;
			return m_Ints.TryGetValue(name, out v) ? v : 0;
		}

		public void SetLayerWeight(int layerIndex, float weight)
		{
			m_LayerWeights[layerIndex] = weight;
		}

		public float GetLayerWeight(int layerIndex)
		{
			float w;
			return m_LayerWeights.TryGetValue(layerIndex, out w) ? w : (layerIndex == 0 ? 1f : 0f);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float normalized = m_StateLength > 0f ? m_StateTime / m_StateLength : (CurrentState == null ? 0f : 1f);
			return new AnimatorStateInfo(CurrentState, m_StateLength, normalized, m_Speed);
		}

		// Advances the animator by deltaTime (times speed), as Unity's manual Animator.Update does.
		public void Update(float deltaTime)
		{
			Advance(deltaTime * m_Speed);
		}

		internal override void EngineUpdate()
		{
			Advance(Time.deltaTime * m_Speed);
		}

		private void StartState(string stateName, float normalizedTime)
		{
			PlaceholderClip clip = FindClip(stateName);
			CurrentState = stateName;
			m_StateLength = clip != null ? clip.length : 1f;
			m_StateEvents = clip != null && clip.events != null ? clip.events : new string[0];
			m_StateTime = normalizedTime * m_StateLength;
			m_EventsSent = normalizedTime >= 1f;
		}

		private PlaceholderClip FindClip(string stateName)
		{
			if (stateName == null)
				return null;
			PlaceholderClip clip = m_Clips.Find(c => c.name == stateName);
			int dot = stateName.LastIndexOf('.');
			if (clip == null && dot >= 0)
			{
				string shortName = stateName.Substring(dot + 1);
				clip = m_Clips.Find(c => c.name == shortName);
			}
			return clip;
		}

		private void Advance(float dt)
		{
			if (CurrentState == null || !gameObject.activeInHierarchy)
				return;
			m_StateTime += dt;
			if (m_EventsSent || m_StateTime < m_StateLength)
				return;
			m_EventsSent = true;
			foreach (string ev in m_StateEvents)
				SendEvent(ev);
		}

		private void SendEvent(string ev)
		{
			if (string.IsNullOrEmpty(ev))
				return;
			int colon = ev.IndexOf(':');
			if (colon < 0)
			{
				gameObject.SendMessage(ev, SendMessageOptions.DontRequireReceiver);
				return;
			}
			string method = ev.Substring(0, colon);
			string text = ev.Substring(colon + 1);
			int i;
			float f;
			object arg;
			if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
				arg = i;
			else if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				arg = f;
			else
				arg = text;
			gameObject.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
