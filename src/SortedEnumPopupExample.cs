using UnityEngine;

public class SortedEnumPopupExample : MonoBehaviour
{
	/// <summary>
	/// Declared out of alphabetical order, so a sorted popup visibly differs.
	/// </summary>
	public enum TestEnum
	{
		z,
		f,
		t,
		x
	}
	[SortedEnumPopup]
	public TestEnum testEnum;

	// Use this for initialization
	void Start()
	{
	
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

}
