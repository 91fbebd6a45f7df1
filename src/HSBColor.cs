using UnityEngine;

/// <summary>
/// A colour as hue, saturation and brightness, each from 0 to 1. Hue 0 is red, 1/3 green, 2/3 blue.
/// </summary>
public struct HSBColor
{
	public float h;
	public float s;
	public float b;

	public static HSBColor FromColor(Color color)
	{
		HSBColor result = new HSBColor();

		float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
		float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
		float delta = max - min;

		result.b = max;
		// Black has no saturation, and greys (delta 0) no hue.
		result.s = max > 0f ? delta / max : 0f;

		if (delta > 0f)
		{
			if (max == color.r)
				result.h = (color.g - color.b) / delta;
			else if (max == color.g)
				result.h = 2f + (color.b - color.r) / delta;
			else
				result.h = 4f + (color.r - color.g) / delta;

			result.h = Mathf.Repeat(result.h / 6f, 1f);
		}

		return result;
	}
}
