using System;
using System.Collections.Generic;
using UnityEngine;

// Draws debugging panels: the added actions are called from the OnGUI of one persistent host, which is
// made on the first add.
public class DebugGUI : MonoBehaviour
{
	private static DebugGUI host;

	private static readonly List<Action> onGUI = new List<Action>();

	public static void AddOnGUI(Action draw)
	{
		lock (onGUI)
		{
			onGUI.Add(draw);
		}
		if (host == null)
		{
			GameObject go = new GameObject("DebugGUI");
			DontDestroyOnLoad(go);
			host = go.AddComponent<DebugGUI>();
		}
	}

	public static void RemoveOnGUI(Action draw)
	{
		lock (onGUI)
		{
			onGUI.Remove(draw);
		}
	}

	private void OnGUI()
	{
		Action[] draws;
		lock (onGUI)
		{
			draws = onGUI.ToArray();
		}
		foreach (Action draw in draws)
		{
			draw();
		}
	}
}

public enum GUIAlignment
{
	Horizontal,
	Vertical
}

// Lays out what is drawn inside a using block in a row or a column.
public class GUIGroupAlignment : IDisposable
{
	private readonly GUIAlignment alignment;

	public GUIGroupAlignment(GUIAlignment alignment)
	{
		this.alignment = alignment;
		if (alignment == GUIAlignment.Horizontal)
		{
			GUILayout.BeginHorizontal();
		}
		else
		{
			GUILayout.BeginVertical();
		}
	}

	public void Dispose()
	{
		if (alignment == GUIAlignment.Horizontal)
		{
			GUILayout.EndHorizontal();
		}
		else
		{
			GUILayout.EndVertical();
		}
	}
}
