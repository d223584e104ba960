/*
 * Marker property attribute with no data, applied to enum fields.
 */
using UnityEngine;

public class SortedEnumPopupAttribute : PropertyAttribute { }
