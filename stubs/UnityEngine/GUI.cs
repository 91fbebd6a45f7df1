// Stand-in for the Unity engine (UnityEngine): the immediate-mode GUI. Nothing is drawn: each frame keeps
// the labels and buttons that OnGUI drew, and a button that the host pressed by its label answers true
// in the next frame's OnGUI. Written from the callers in src/; see README.
using System.Collections.Generic;

namespace UnityEngine
{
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
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options)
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
	}
}
