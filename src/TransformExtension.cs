/*
 * Each helper reads the transform's current world position or local scale, builds a new Vector3
 * with only the named parts replaced, and assigns it back. A Vector3 is a struct returned by a
 * property, so its x or y can't be assigned on their own.
 */
using UnityEngine;

/// <summary>
/// Sets one part of a transform's position or scale and keeps the rest.
/// </summary>
public static class TransformExtension
{
	public static void positionX (this Transform t, float x)
	{
		t.position = new Vector3 (x, t.position.y, t.position.z);
	}

	public static void positionY (this Transform t, float y)
	{
		t.position = new Vector3 (t.position.x, y, t.position.z);
	}

	public static void positionXY (this Transform t, float x, float y)
	{
		t.position = new Vector3 (x, y, t.position.z);
	}

	public static void localPositionX (this Transform t, float x)
	{
		t.localPosition = new Vector3 (x, t.localPosition.y, t.localPosition.z);
	}

	public static void setScaleY (this Transform t, float y)
	{
		t.localScale = new Vector3 (t.localScale.x, y, t.localScale.z);
	}

	public static void setScaleXYZ (this Transform t, float v)
	{
		t.localScale = new Vector3 (v, v, v);
	}
}
