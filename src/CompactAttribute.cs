/*
 * Marker property attribute carrying no data, for a custom inspector drawer.
 */
using UnityEngine;

public class CompactAttribute : PropertyAttribute {}
