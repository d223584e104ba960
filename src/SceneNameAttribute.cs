/*
 * Property attribute holding a selected index and an enableOnly flag, defaulting to true.
 */
using UnityEngine;

public class SceneNameAttribute : PropertyAttribute
{
	public int selectedValue;
	public bool enableOnly = true;

	public SceneNameAttribute(bool enableOnly = true)
	{
		this.enableOnly = enableOnly;
	}
}
