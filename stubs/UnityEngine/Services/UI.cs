// Stand-in for UnityEngine.UI (Graphic, Image, Text, Selectable, Button, Slider): keeps values, draws nothing; Button.Press and Slider.Set act as a finger would.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public abstract class Graphic : MonoBehaviour
	{
		[SerializeField] internal Color m_Color = Color.white;
		[SerializeField] internal Material m_Material;

		public virtual Color color
		{
			get { return m_Color; }
			set { m_Color = value; }
		}

		public virtual Material material
		{
			get { return m_Material; }
			set { m_Material = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Filled }

		[SerializeField] internal Sprite m_Sprite;
		[SerializeField] internal Type m_Type = Type.Simple;
		[SerializeField] internal float m_FillAmount = 1f;

		// Filled: a bar that shows fillAmount (the player's screen command prints it)
		public Type type
		{
			get { return m_Type; }
			set { m_Type = value; }
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Math.Clamp(value, 0f, 1f); }
		}
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] internal string m_Text = "";

		public virtual string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class Selectable : MonoBehaviour
	{
		[SerializeField] internal bool m_Interactable = true;

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] internal ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		// A finger tap on the button: clicks only if active in hierarchy, enabled and interactable. Returns whether it clicked.
		public bool Press()
		{
			if (!isActiveAndEnabled || !IsInteractable())
				return false;
			if (m_OnClick != null)
				m_OnClick.Invoke();
			return true;
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		[SerializeField] internal float m_MinValue = 0f;
		[SerializeField] internal float m_MaxValue = 1f;
		[SerializeField] internal float m_Value = 0f;
		[SerializeField] internal SliderEvent m_OnValueChanged = new SliderEvent();

		public SliderEvent onValueChanged
		{
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		// Like Unity: clamps; invokes onValueChanged only when the value changes.
		public virtual float value
		{
			get { return m_Value; }
			set
			{
				float v = ClampValue(value);
				if (m_Value == v)
					return;
				m_Value = v;
				if (m_OnValueChanged != null)
					m_OnValueChanged.Invoke(v);
			}
		}

		public void SetValueWithoutNotify(float input)
		{
			m_Value = ClampValue(input);
		}

		// A finger moving the slider to v: clamps, sets and always invokes onValueChanged.
		public void Set(float v)
		{
			m_Value = ClampValue(v);
			if (m_OnValueChanged != null)
				m_OnValueChanged.Invoke(value);
		}

		private float ClampValue(float input)
		{
			return Math.Clamp(input, Math.Min(m_MinValue, m_MaxValue), Math.Max(m_MinValue, m_MaxValue));
		}
	}
}
