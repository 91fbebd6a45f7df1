using UnityEngine;

/// <summary>
/// A colour shared by widgets, kept as an asset and listed by name in the AppStyleGroup.
/// </summary>
public class UXWidgetStyle : ScriptableObject
{
	public Color color = Color.white;

	// Channels are kept within 0 to 1; the configuration gives red, green and blue in 0 to 255.
	public void OnValidate()
	{
		color.r = Mathf.Clamp01(color.r);
		color.g = Mathf.Clamp01(color.g);
		color.b = Mathf.Clamp01(color.b);
		color.a = Mathf.Clamp01(color.a);
	}
}
