// Stand-in for NGUI (UIGrid, UITable): Reposition lays the active children out, the grid in fixed cells,
// the table by each child's widget bounds in name order. Written from the callers in src/; see README.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	// Cells per line before the next line starts; 0 keeps one line.
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	// Set to lay the children out on the next frame.
	public bool repositionNow;

	public void AddChild(Transform child)
	{
		child.parent = transform;
		Reposition();
	}

	// Cells run right then down (Horizontal) or down then right (Vertical) from the grid's origin.
	public void Reposition()
	{
		repositionNow = false;
		int index = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			int along = maxPerLine > 0 ? index % maxPerLine : index;
			int across = maxPerLine > 0 ? index / maxPerLine : 0;
			Vector3 position = child.localPosition;
			if (arrangement == Arrangement.Horizontal)
			{
				position.x = along * cellWidth;
				position.y = -across * cellHeight;
			}
			else
			{
				position.x = across * cellWidth;
				position.y = -along * cellHeight;
			}
			child.localPosition = position;
			index++;
		}
	}

	void Update()
	{
		if (repositionNow)
			Reposition();
	}
}

public class UITable : MonoBehaviour
{
	public delegate void OnReposition();

	// Children per row before the next row starts; 0 keeps one row.
	public int columns = 0;
	// Space on each side of every child.
	public Vector2 padding = Vector2.zero;

	public OnReposition onReposition;

	// Children sit side by side from the table's origin, left edges and top edges aligned, each taking
	// its width plus padding on both sides; rows go down by the tallest child of the row.
	public void Reposition()
	{
		List<Transform> children = new List<Transform>();
		foreach (Transform child in transform)
			if (child.gameObject.activeSelf)
				children.Add(child);
		children = children.OrderBy(c => c.name, System.StringComparer.Ordinal).ToList();

		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int column = 0;
		foreach (Transform child in children)
		{
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(child);
			Vector3 scale = child.localScale;
			float w = bounds.size.x * scale.x;
			float h = bounds.size.y * scale.y;
			child.localPosition = new Vector3(
				x + padding.x + w * 0.5f - bounds.center.x * scale.x,
				y - padding.y - h * 0.5f - bounds.center.y * scale.y,
				child.localPosition.z);
			x += w + padding.x * 2f;
			rowHeight = Mathf.Max(rowHeight, h + padding.y * 2f);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}

		if (onReposition != null)
			onReposition();
	}
}
