/*
 * Sample component implementing ITEST with an Object array marked
 * RestrictInterface(typeof(ITEST)).
 */
using UnityEngine;

public class RestrictInterfaceExample : MonoBehaviour, ITEST
{
	/// <summary>
	/// このインターフェースを継承したコンポーネントのみアタッチ可能
	/// </summary>
	[RestrictInterface(typeof(ITEST))]
	public Object[] m_LayoutElement;
}
