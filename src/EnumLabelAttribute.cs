/*
 * Property attribute for fields or enums storing one display label string.
 */
using UnityEngine;
using System;

[AttributeUsage (AttributeTargets.Field|AttributeTargets.Enum)]
public class EnumLabelAttribute : PropertyAttribute
{
	public string label;

	public EnumLabelAttribute( string label )
	{
		this.label = label;
	}
}
