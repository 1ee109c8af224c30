/*
 * Scrolls a staff-roll target upward at a set speed each frame, faster while the left mouse button
 * is held, until its y passes the area's top offset plus its own height. StaffRollScroll places
 * the target below the area and enables the component so Update runs. It then waits for the scroll
 * to end, for CancelScrollSequence to set the flag, or for the token to be cancelled, and fires
 * the end event; it does not disable itself. The component's enabled state also switches every
 * child object on and off.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

using UniRx;
using UniRx.Async;
using System.Threading;

/// <summary>
/// スタッフロールにて、スクロールを操作する用
/// </summary>
public class StaffRollScroller : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> スクロール可能な領域 </summary>
	[SerializeField]
	private RectTransform _scrollArea = default;

	/// <summary> 実際にスクロールする対象 </summary>
	[SerializeField]
	private RectTransform _scrollTarget = default;

	/// <summary> 入力時の加速度 </summary>
	[SerializeField]
	private float _accelation = 4f;

	/// <summary> 秒当たりのスクロール速度 </summary>
	[SerializeField]
	private float _scrollSpeedPerSec = default;

	/// <summary>
	/// Set by CancelScrollSequence and reset by each StaffRollScroll call before it starts waiting.
	/// </summary>
	private bool _isCancel = false;

	/// <summary> スクロール開始時のイベント </summary>
	[SerializeField]
	private UnityEvent _onStartEvent = new UnityEvent();

	/// <summary> スクロール終了時のイベント </summary>
	[SerializeField]
	private UnityEvent _onEndEvent = new UnityEvent();



	// =================================================
	// 関数
	// =================================================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		if (!_scrollArea) 
		{
			Debug.LogError("_scrollArea is not found");
		}

		if (!_scrollTarget)
		{
			Debug.LogError("_scrollTarget is not found");
		}
	}

	private void OnEnable()
	{
		// 活性化時にオブジェクトを表示する
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(true);
		}
	}

	private void OnDisable()
	{
		// 非活性時にオブジェクトを非表示にする
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// In the editor, keeps child visibility in step with the enabled checkbox, as OnEnable and
	/// OnDisable do at runtime.
	/// </summary>
	private void OnValidate()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			transform.GetChild(i).gameObject.SetActive(enabled);
		}
	}

	private void Update()
	{
		if (_IsScrollEnd()) return;

		// 現在位置を取得する
		var y = _scrollTarget.localPosition.y;

		// 加速度
		float acceleration = 1f;
		if (Input.GetMouseButton(0))
		{
			// Example: speed 100, button held with _accelation 4, 0.02 s frame: y grows by 8
			// instead of 2.
			acceleration = _accelation;
		}

		// 1フレームの移動量を加算して、スクロール更新
		y += _scrollSpeedPerSec * acceleration * Time.deltaTime;
		_scrollTarget.localPosition = new Vector2(_scrollTarget.localPosition.x, y);
	}

	/// <summary>
	/// 外部に公開している
	/// スクロールシーケンスを終了するメソッド
	/// </summary>
	public void CancelScrollSequence()
	{
		_isCancel = true;
	}

	/// <summary>
	/// プロジェクトに公開している
	/// スクロールシーケンスを行うメソッド
	/// </summary>
	public async UniTask StaffRollScroll(CancellationToken token = default)
	{
		// スクロール開始イベント
		_onStartEvent.Invoke();

		// バーの大きさ
		var barSizeY = _scrollArea.sizeDelta.y;

		// スクロールターゲット初期化
		// スクロールエリアの下に配置する
		var setPosY = -(barSizeY / 2.0f);
		// Example: an area 600 tall puts the target at y = -300.
		_scrollTarget.localPosition = new Vector2(_scrollTarget.localPosition.x, setPosY);

		// スクロール処理実行のため、フラグ有効化
		enabled = true;

		// キャンセルフラグ初期化
		_isCancel = false;

		// スクロール終了、もしくはキャンセルフラグが有効化されるまで待つ
		await UniTask.WaitUntil(() => _isCancel || _IsScrollEnd() || token.IsCancellationRequested);

		// ちょっと待つ
		await UniTask.Delay(2);

		// スクロール終了イベント
		_onEndEvent.Invoke();
	}

	/// <summary>
	/// Example: with offsetMax.y 0 and a target 2000 tall, the scroll ends once y exceeds 2000.
	/// </summary>
	private bool _IsScrollEnd()
	{
		var y = _scrollTarget.localPosition.y;
		var areaMaxY = _scrollArea.offsetMax.y + _scrollTarget.sizeDelta.y;
		return y > areaMaxY;
	}
}
