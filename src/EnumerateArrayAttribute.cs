using System;
using UnityEngine;

/// <summary>
/// Marks an array field whose slots stand for the values of an enum (slot i for value i), so that the
/// inspector labels each slot with its enum name.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class EnumerateArrayAttribute : PropertyAttribute
{
	public readonly Type enumType;

	public EnumerateArrayAttribute(Type enumType)
	{
		this.enumType = enumType;
	}
}
