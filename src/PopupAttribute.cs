/*
 * Property attribute holding a list of option values of any type.
 */
using UnityEngine;

public class PopupAttribute : PropertyAttribute
{
	public object[] list;

	public PopupAttribute(params object[] list)
	{
		this.list = list;
	}
}
