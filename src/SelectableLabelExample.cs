/*
 * Sample string field marked with a SelectableLabel text.
 */
using UnityEngine;

public class SelectableLabelExample : MonoBehaviour
{
	[SelectableLabel("Test selection")]
	public string test;
}
