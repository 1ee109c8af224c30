using UnityEngine;

namespace Sigh.UI
{
	public static class RectTransformExtensions
	{
		/// <summary>
		/// The rect's top-left corner in its own local space (from the pivot).
		/// </summary>
		public static Vector2 ToLeftUp(this RectTransform rectTransform)
		{
			var rect = rectTransform.rect;
			return new Vector2(rect.xMin, rect.yMax);
		}

		/// <summary>
		/// The same vector with Y negated, for rects measured downward from a top edge.
		/// </summary>
		public static Vector2 InverseY(this Vector2 vector)
		{
			return new Vector2(vector.x, -vector.y);
		}
	}
}
