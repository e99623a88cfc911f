// Stand-in for UnityEngine.GUI, GUIContent, GUISkin, GUIStyle and Gizmos (immediate-mode drawing): keep their values, draw nothing.
using System;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text ?? "";
		}
	}

	public class GUIStyle
	{
		public bool wordWrap;

		// Placeholder metrics: lines of 20 px; when wrapping, 8 px per character.
		public float CalcHeight(GUIContent content, float width)
		{
			const float lineHeight = 20f;
			const float charWidth = 8f;
			string text = content != null && content.text != null ? content.text : "";
			int lines = 0;
			foreach (string line in text.Split('\n'))
			{
				int perLine = wordWrap && width > charWidth ? (int)(width / charWidth) : int.MaxValue;
				lines += Math.Max(1, (line.Length + perLine - 1) / perLine);
			}
			return lines * lineHeight;
		}
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle { wordWrap = true };
	}

	public static class GUI
	{
		private static GUISkin s_Skin;

		public static Color color = Color.white;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
					s_Skin = new GUISkin { name = "Default" };
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		public static void Label(Rect position, string text)
		{
		}
	}

	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}
	}
}
