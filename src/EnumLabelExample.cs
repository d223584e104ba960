/*
 * Sample enum whose members and field each carry an EnumLabel label.
 */
using UnityEngine;

public class EnumLabelExample : MonoBehaviour
{
	public enum Example
	{
		[EnumLabel("Lotan")]
		HIGH,
		[EnumLabel("Natol")]
		LOW,
	}

	[EnumLabel("例")]
	public	Example	test;
}
