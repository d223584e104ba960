/*
 * Marker property attribute with no fields, for a custom inspector drawer.
 */
using UnityEngine;

public class DisableAttribute : PropertyAttribute
{

}
