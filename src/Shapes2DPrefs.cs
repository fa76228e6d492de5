/*
 * Asset that stores one pixels-per-unit value, 100 by default.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class Shapes2DPrefs : ScriptableObject
{
	public float pixelsPerUnit = 100f;
}
