using UnityEngine;

/// <summary>
/// Helpers for gradients over normalized (0–1) rect space.
/// </summary>
public static class UIGradientUtils
{
	/// <summary>
	/// An affine 2D transform: a 2x2 matrix and an offset.
	/// </summary>
	public struct Matrix2x3
	{
		public float m00, m01, m02, m10, m11, m12;

		public static Vector2 operator *(Matrix2x3 m, Vector2 v)
		{
			return new Vector2(m.m00 * v.x + m.m01 * v.y + m.m02, m.m10 * v.x + m.m11 * v.y + m.m12);
		}
	}

	/// <summary>
	/// The corners of a quad in vertex order (top-left, top-right, bottom-right, bottom-left), normalized.
	/// </summary>
	public static readonly Vector2[] VerticePositions = { new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 0) };

	/// <summary>
	/// The gradient direction: up, turned counter-clockwise by the angle in degrees.
	/// </summary>
	public static Vector2 RotationDir(float angle)
	{
		float radian = angle * Mathf.Deg2Rad;
		return new Vector2(-Mathf.Sin(radian), Mathf.Cos(radian));
	}

	/// <summary>
	/// Maps a point of the rect to gradient space: y runs 0–1 along the direction across the rect,
	/// x runs 0–1 across it.
	/// </summary>
	public static Matrix2x3 LocalPositionMatrix(Rect rect, Vector2 dir)
	{
		var center = rect.center;
		var across = new Vector2(dir.y, -dir.x);
		float alongExtent = Mathf.Abs(dir.x) * rect.width + Mathf.Abs(dir.y) * rect.height;
		float acrossExtent = Mathf.Abs(across.x) * rect.width + Mathf.Abs(across.y) * rect.height;
		var matrix = new Matrix2x3
		{
			m00 = across.x / acrossExtent, m01 = across.y / acrossExtent,
			m10 = dir.x / alongExtent, m11 = dir.y / alongExtent,
		};
		matrix.m02 = 0.5f - (matrix.m00 * center.x + matrix.m01 * center.y);
		matrix.m12 = 0.5f - (matrix.m10 * center.x + matrix.m11 * center.y);
		return matrix;
	}
}
