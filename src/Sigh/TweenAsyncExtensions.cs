using System.Threading;
using DG.Tweening;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

namespace Sigh
{
	public static class TweenAsyncExtensions
	{
		/// <summary>
		/// Ends when the tween is killed, which a finished tween also is; the token kills it and
		/// then throws OperationCanceledException, so the awaiting method stops there.
		/// </summary>
		public static async UniTask ToAsync(this Tween tween, CancellationToken token = default)
		{
			if (!tween.IsActive())
			{
				return;
			}

			bool isDone = false;
			var onKill = tween.onKill;
			tween.onKill = () =>
			{
				onKill?.Invoke();
				isDone = true;
			};

			using (token.Register(() => tween.Kill()))
			{
				await UniTask.WaitUntil(() => isDone);
			}
			token.ThrowIfCancellationRequested();
		}

		/// <summary>
		/// Kills the tween when that GameObject is destroyed.
		/// </summary>
		public static T AddTo<T>(this T tween, Component component) where T : Tween
		{
			UniRx.ObservableExtensions.Subscribe(UniRx.Triggers.ObservableTriggerExtensions.OnDestroyAsObservable(component), _ => tween.Kill());
			return tween;
		}

		public static void SetAlpha(this Graphic graphic, float alpha)
		{
			var color = graphic.color;
			color.a = alpha;
			graphic.color = color;
		}
	}
}
