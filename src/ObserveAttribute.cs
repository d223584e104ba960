/*
 * Property attribute holding the callback names given for a field.
 */
using UnityEngine;

public class ObserveAttribute : PropertyAttribute
{
	public string[] callbackNames;

	public ObserveAttribute(params string[] callbackNames)
	{
		this.callbackNames = callbackNames;
	}
}
