using UnityEngine;

/// <summary>
/// Polygon geometry.
/// </summary>
public static class MyPolygon
{
	/// <summary>The area of the triangle a, b, c (half the cross product's size).</summary>
	public static float GetTriangleArea(Vector2 a, Vector2 b, Vector2 c)
	{
		return System.Math.Abs((b.x - a.x) * (c.y - a.y) - (c.x - a.x) * (b.y - a.y)) / 2f;
	}
}
