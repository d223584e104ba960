/*
 * Property attribute storing the type passed to its constructor, which stays settable afterwards.
 */
using System;
using UnityEngine;

public class RestrictInterfaceAttribute : PropertyAttribute
{
	public RestrictInterfaceAttribute(System.Type restrictType)
	{
		this.RestrictType = restrictType;
	}

	public System.Type RestrictType { get; set; }
}
