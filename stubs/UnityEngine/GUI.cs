// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI. Nothing is drawn: each frame keeps
// the labels and buttons that OnGUI drew, and a button that the host pressed by its label answers true
// in the next frame's OnGUI. Written from the callers in src/; see README.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle
	{
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
	}

	public sealed class GUILayoutOption
	{
	}

	public static class GUI
	{
		static List<string> drawing = new List<string>();
		static readonly HashSet<string> pressed = new HashSet<string>();

		// What the last frame's OnGUI drew, in order: "label: text" or "button: text".
		public static IList<string> LastFrame { get; private set; } = new List<string>();

		public static bool enabled { get; set; } = true;
		public static Color color { get; set; } = Color.white;

		// Host side: press the button with this text during the next frame's OnGUI.
		public static void PressButton(string text)
		{
			pressed.Add(text);
		}

		internal static void BeginFrame()
		{
			drawing = new List<string>();
		}

		internal static void EndFrame()
		{
			LastFrame = drawing;
			pressed.Clear();
		}

		internal static void AddLabel(string text)
		{
			drawing.Add("label: " + text);
		}

		internal static bool AddButton(string text)
		{
			drawing.Add("button: " + text);
			return enabled && pressed.Remove(text);
		}

		public static void Label(Rect position, string text)
		{
			AddLabel(text);
		}

		public static bool Button(Rect position, string text)
		{
			return AddButton(text);
		}
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
		{
			GUI.AddLabel(text);
		}

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options)
		{
			GUI.AddLabel(text);
		}

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			return GUI.AddButton(text);
		}

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}
}
