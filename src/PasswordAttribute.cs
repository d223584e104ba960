/*
 * Property attribute holding password field settings: minimum and maximum length, mask character
 * and whether to mask; unset fields keep length 0 to int.MaxValue, mask '*' and masking on.
 */
using UnityEngine;

public class PasswordAttribute : PropertyAttribute
{
	public int minLength;
	public char mask = '*';
	public bool useMask = true;
	public int maxLength = int.MaxValue;

	public PasswordAttribute()
	{
	}

	public PasswordAttribute(int minLength, int maxLength)
	{
		this.minLength = minLength;
		this.maxLength = maxLength;
	}

	public PasswordAttribute(int minLength, bool useMask)
	{
		this.useMask = useMask;
		this.minLength = minLength;
	}

	public PasswordAttribute(int minLength, int maxLength, bool useMask)
	{
		this.useMask = useMask;
		this.minLength = minLength;
		this.maxLength = maxLength;
	}
}
