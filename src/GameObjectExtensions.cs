using System.Linq;
using UnityEngine;

// Component look-ups that Unity 4 lacks: by interface, and a single child component including inactive ones.
public static class GameObjectExtensions
{
	public static T[] GetInterfacesInChildren<T>(this GameObject go, bool includeInactive = false) where T : class
	{
		return go.GetComponentsInChildren<Component>(includeInactive).OfType<T>().ToArray();
	}

	public static T GetComponentInChildren<T>(GameObject go, bool includeInactive) where T : Component
	{
		return go.GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
	}
}

public static class TransformExtensions
{
	// Puts the transform at its parent's origin, unrotated and unscaled.
	public static void MakeLocalIdentity(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
}
