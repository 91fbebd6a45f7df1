/*
 * Names a widget's four corners, clockwise from bottom left, as 0 to 3.
 */
using System.Linq.Expressions;

using UnityEngine;

using UI.Cards.Element;

public static class UIWidgetExtensions
{
	public enum WorldCorner
	{
		BottomLeft,
		TopLeft,
		TopRight,
		BottomRight
	}
}
