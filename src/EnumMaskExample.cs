/*
 * Sample flags enum with single-bit values 1, 2, 4, 8, used by one EnumMask field.
 */
using UnityEngine;

public class EnumMaskExample : MonoBehaviour
{

	[System.Flags]public enum Flags
	{
		foo = 1 << 0,
		bar = 1 << 1,
		baz = 1 << 2,
		qux = 1 << 3
	}
	
	[EnumMask] public Flags m_Flags;

}
