using UnityEngine;

public static class SighMath
{
	/// <summary>
	/// The angle in degrees from one direction to another, counter-clockwise positive, in -180..180.
	/// </summary>
	public static float SignedAngle(Vector2 from, Vector2 to)
	{
		return Mathf.Atan2(from.x * to.y - from.y * to.x, from.x * to.x + from.y * to.y) * Mathf.Rad2Deg;
	}
}
