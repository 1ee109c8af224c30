/*
 * Runs the staff-roll sequence on each button click, wrapping the scroll in fades and disabling
 * the scroller at the end. Every fade and the scroll share one token, which is cancelled when this
 * object is destroyed.
 */
using System;
using System.Threading;

using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Async;

/// <summary>
/// スタッフロールを呼び出すためのボタンでバインドしておくもの
/// </summary>
[RequireComponent(typeof(SighUIButton))]
public class ViewStaffRollButton : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> スクロールさせるスタッフロール </summary>
	[SerializeField]
	private StaffRollScroller _staffRollScroller;

	private Button _button;
	/// <summary>
	/// One source serves every click, so destroying the object cancels all running sequences at
	/// once.
	/// </summary>
	private CancellationTokenSource _cancellation;



	// =================================================
	// 関数
	// =================================================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		_button = GetComponent<Button>();
		if (!_button)
		{
			Debug.LogError("_button is not found");
		}

		if (!_staffRollScroller)
		{
			Debug.LogError("_staffRollScroller is not found");
		}

		_cancellation = new CancellationTokenSource();
		_button.onClick.AsObservable().Subscribe(_=> 
		{
			// Forget starts the sequence without awaiting it; a second click starts another one
			// alongside it.
			_ViewStaffRoll(_cancellation.Token).Forget();
		})
		.AddTo(this);
	}

	private void OnDestroy()
	{
		_cancellation.Cancel();
		_cancellation.Dispose();
	}

	/// <summary>
	/// スタッフロールを呼び出すシーケンス
	/// </summary>
	private async UniTask _ViewStaffRoll(CancellationToken token = default)
	{
		// 暗転
		await FaderCanvas.FadeOut(1f, token);

		// 裏でスクロールさせる
		// スクロールが終了するまで待たないので、受け取っておく
		var task = _staffRollScroller.StaffRollScroll(token);

		// 復帰
		await FaderCanvas.FadeIn(1f, token);

		// スクロール終了まで待つ
		await task;

		// 暗転
		await FaderCanvas.FadeOut(1f, token);
		
		// スタッフロールの機能を停止しておく
		_staffRollScroller.enabled = false;

		// 復帰
		await FaderCanvas.FadeIn(1f, token);
	}
}
