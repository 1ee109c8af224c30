using UnityEngine;
using UnityEngine.UI;

namespace Sigh
{
	public static class ScrollRectExtensions
	{
		/// <summary>
		/// The normalized scroll position that brings the target's pivot point (the target's own
		/// pivot unless one is given) to the same point of the viewport, each axis clamped to 0–1.
		/// </summary>
		public static Vector2 GetScrollToRate(this ScrollRect scrollRect, RectTransform target, Vector2? pivot = null)
		{
			var usePivot = pivot ?? target.pivot;
			var content = scrollRect.content;
			var viewport = scrollRect.viewport != null ? scrollRect.viewport : (RectTransform)scrollRect.transform;
			var contentRect = content.rect;
			var viewRect = viewport.rect;
			var targetRect = target.rect;

			var point = (Vector2)target.position + new Vector2(targetRect.xMin + targetRect.width * usePivot.x, targetRect.yMin + targetRect.height * usePivot.y);
			var fromContentMin = point - ((Vector2)content.position + contentRect.position);
			var scrollable = contentRect.size - viewRect.size;

			return new Vector2(
				scrollable.x <= 0 ? 0 : Mathf.Clamp01((fromContentMin.x - viewRect.width * usePivot.x) / scrollable.x),
				scrollable.y <= 0 ? 0 : Mathf.Clamp01((fromContentMin.y - viewRect.height * usePivot.y) / scrollable.y));
		}
	}
}
