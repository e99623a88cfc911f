// Stand-in for UnityEngine.AnimationCurve: keys evaluated with cubic Hermite segments, clamped outside the keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		// Kept sorted by time. [SerializeField] so that Instantiate copies the keys.
		[SerializeField]
		Keyframe[] m_Keys;

		public AnimationCurve()
		{
			m_Keys = new Keyframe[0];
		}

		public AnimationCurve(params Keyframe[] keys)
		{
			this.keys = keys;
		}

		public Keyframe[] keys
		{
			get { return (Keyframe[])Keys.Clone(); }
			set
			{
				List<Keyframe> sorted = new List<Keyframe>(value ?? new Keyframe[0]);
				sorted.Sort((a, b) => a.time.CompareTo(b.time));
				m_Keys = sorted.ToArray();
			}
		}

		Keyframe[] Keys { get { return m_Keys ?? new Keyframe[0]; } }

		public float Evaluate(float time)
		{
			Keyframe[] k = Keys;
			if (k.Length == 0)
			{
				return 0f;
			}
			if (time <= k[0].time)
			{
				return k[0].value;
			}
			if (time >= k[k.Length - 1].time)
			{
				return k[k.Length - 1].value;
			}
			int i = 0;
			while (time > k[i + 1].time)
			{
				i++;
			}
			Keyframe k0 = k[i];
			Keyframe k1 = k[i + 1];
			float dt = k1.time - k0.time;
			if (dt <= 0f)
			{
				return k1.value;
			}
			if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
			{
				// A constant (stepped) tangent holds the value until the next key.
				return k0.value;
			}
			float t = (time - k0.time) / dt;
			float t2 = t * t;
			float t3 = t2 * t;
			float m0 = k0.outTangent * dt;
			float m1 = k1.inTangent * dt;
			return (2f * t3 - 3f * t2 + 1f) * k0.value + (t3 - 2f * t2 + t) * m0 + (-2f * t3 + 3f * t2) * k1.value + (t3 - t2) * m1;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
