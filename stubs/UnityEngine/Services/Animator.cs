// Stand-in for UnityEngine.Animator: parameters, the current state, and placeholder clips (name, length, animation events sent when played).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private readonly float m_Length;
		private readonly float m_NormalizedTime;

		internal AnimatorStateInfo(float length, float normalizedTime)
		{
			m_Length = length;
			m_NormalizedTime = normalizedTime;
		}

		public float length
		{
			get { return m_Length; }
		}

		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}
	}

	public enum AnimatorUpdateMode
	{
		Normal,
		UnscaledTime
	}

	public class Animator : Behaviour
	{
		// A placeholder clip: a state or trigger name, a length in seconds, and the animation events sent when it has played.
		// A transition clip (from set) plays instead when the state starts while from is the current state. A curve drives
		// a float parameter linearly from curveStart to curveEnd over the clip, as an animated Animator parameter does.
		[Serializable]
		public class PlaceholderClip
		{
			public string name;
			public float length;
			public string[] events;
			public string from;
			public string curve;
			public float curveStart;
			public float curveEnd;
			public string[] heldTriggers;
		}

		[SerializeField] internal List<PlaceholderClip> m_Clips = new List<PlaceholderClip>();
		[SerializeField] internal AnimatorUpdateMode m_UpdateMode;
		// The controller's default state: Unity plays it each time the Animator becomes active
		[SerializeField] internal string m_DefaultState;
		private int m_LastUpdateFrame = -2;

		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly HashSet<string> m_Triggers = new HashSet<string>();
		private float m_Speed = 1f;
		private float m_StateLength;
		private float m_StateTime;
		private string[] m_StateEvents = new string[0];
		private PlaceholderClip m_StateClip;
		private bool m_EventsSent = true;
		private string m_HeldTrigger;

		// The state playing now (null before any Play/SetTrigger).
		public string CurrentState { get; private set; }

		public void AddClip(string name, float length, params string[] events)
		{
			m_Clips.RemoveAll(c => c.name == name && string.IsNullOrEmpty(c.from));
			m_Clips.Add(new PlaceholderClip { name = name, length = length, events = events ?? new string[0] });
		}

		// The clip played when the state name starts while the state from is playing (a transition of its own)
		public void AddTransitionClip(string from, string name, float length, params string[] events)
		{
			m_Clips.RemoveAll(c => c.name == name && c.from == from);
			m_Clips.Add(new PlaceholderClip { name = name, length = length, events = events ?? new string[0], from = from });
		}

		// Makes the clip named name drive the float parameter from start to end over its length
		public void AddCurve(string name, string parameter, float start, float end)
		{
			PlaceholderClip clip = m_Clips.Find(c => c.name == name && string.IsNullOrEmpty(c.from));
			clip.curve = parameter;
			clip.curveStart = start;
			clip.curveEnd = end;
		}

		public float speed
		{
			get { return m_Speed; }
			set { m_Speed = value; }
		}

		// UnscaledTime: the clips play in real time, whatever Time.timeScale is (UI animators in slow motion)
		public AnimatorUpdateMode updateMode
		{
			get { return m_UpdateMode; }
			set { m_UpdateMode = value; }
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

		// The given triggers, set while the clip named name plays, wait until it has played (a Unity state whose transitions
		// on them leave only at its exit time); the last one set then starts.
		public void HoldTriggers(string name, params string[] triggers)
		{
			foreach (PlaceholderClip clip in m_Clips)
			{
				if (clip.name == name)
					clip.heldTriggers = triggers;
			}
		}

		public void SetTrigger(string name)
		{
			if (m_StateClip != null && m_StateClip.heldTriggers != null && !m_EventsSent && Array.IndexOf(m_StateClip.heldTriggers, name) >= 0)
			{
				m_HeldTrigger = name;
				return;
			}
			m_Triggers.Add(name);
			StartState(name, 0f);
			m_Triggers.Remove(name);
		}

		public void ResetTrigger(string name)
		{
			if (m_HeldTrigger == name)
				m_HeldTrigger = null;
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

		public void SetLayerWeight(int layerIndex, float weight)
		{
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			float normalized = m_StateLength > 0f ? m_StateTime / m_StateLength : (CurrentState == null ? 0f : 1f);
			return new AnimatorStateInfo(m_StateLength, normalized);
		}

		// Advances the animator by deltaTime (times speed), as Unity's manual Animator.Update does.
		public void Update(float deltaTime)
		{
			Advance(deltaTime * m_Speed);
		}

		internal override void EngineUpdate()
		{
			if (m_DefaultState != null && Time.frameCount != m_LastUpdateFrame + 1)
				StartState(m_DefaultState, 0f);
			m_LastUpdateFrame = Time.frameCount;
			Advance((m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime) * m_Speed);
		}

		private void StartState(string stateName, float normalizedTime)
		{
			PlaceholderClip clip = m_Clips.Find(c => c.name == stateName && !string.IsNullOrEmpty(c.from) && c.from == CurrentState) ?? FindClip(stateName);
			CurrentState = stateName;
			m_StateClip = clip;
			m_HeldTrigger = null;
			m_StateLength = clip != null ? clip.length : 1f;
			m_StateEvents = clip != null && clip.events != null ? clip.events : new string[0];
			m_StateTime = normalizedTime * m_StateLength;
			m_EventsSent = normalizedTime >= 1f;
			UpdateCurve();
		}

		private PlaceholderClip FindClip(string stateName)
		{
			if (stateName == null)
				return null;
			PlaceholderClip clip = m_Clips.Find(c => c.name == stateName && string.IsNullOrEmpty(c.from));
			int dot = stateName.LastIndexOf('.');
			if (clip == null && dot >= 0)
			{
				string shortName = stateName.Substring(dot + 1);
				clip = m_Clips.Find(c => c.name == shortName && string.IsNullOrEmpty(c.from));
			}
			return clip;
		}

		private void UpdateCurve()
		{
			if (m_StateClip == null || string.IsNullOrEmpty(m_StateClip.curve))
				return;
			float t = m_StateLength > 0f ? Mathf.Clamp01(m_StateTime / m_StateLength) : 1f;
			m_Floats[m_StateClip.curve] = m_StateClip.curveStart + (m_StateClip.curveEnd - m_StateClip.curveStart) * t;
		}

		private void Advance(float dt)
		{
			if (CurrentState == null || !gameObject.activeInHierarchy)
				return;
			m_StateTime += dt;
			UpdateCurve();
			if (m_EventsSent || m_StateTime < m_StateLength)
				return;
			m_EventsSent = true;
			string held = m_HeldTrigger;
			foreach (string ev in m_StateEvents)
				SendEvent(ev);
			if (held != null && held == m_HeldTrigger)
				SetTrigger(held);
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
