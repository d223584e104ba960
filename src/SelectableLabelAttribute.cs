/*
 * Property attribute storing one text string given at construction.
 */
using UnityEngine;

public class SelectableLabelAttribute : PropertyAttribute
{
	public string text;

	public SelectableLabelAttribute(string text)
	{
		this.text = text;
	}
}
