/*
 * Marker property attribute without data, applied to a flags enum field.
 */
using UnityEngine;

public class EnumMaskAttribute : PropertyAttribute
{
	
}
