using System;
using UnityEngine;

/// <summary>
/// Labels the entries of a serialized list with the names of an enum's members, in enum order.
/// </summary>
public class EnumLabelAttribute : PropertyAttribute
{
	public Type enumType { get; }

	public EnumLabelAttribute(Type enumType)
	{
		this.enumType = enumType;
	}
}
