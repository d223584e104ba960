/*
 * Sample string fields using each of the four Password constructors.
 */
using UnityEngine;

public class PasswordExample : MonoBehaviour
{
	[Password]
	public string pass;

	[Password(3, 6)]
	public string pass2;

	[Password(3, false)]
	public string pass3;

	[Password(5, 6, false)]
	public string pass4;
}
