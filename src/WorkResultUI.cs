/*
 * Shows a work result. Awake hides the paper and stamp by zeroing their alpha and writes the last
 * miss count. ShowResult then picks a stamp sprite from the miss count, fades in the paper, and
 * when that finishes pops the stamp in from 1.5 scale down to 1. The returned observable emits
 * once, when the stamp's shrink tween completes.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;
using UniRx;

/// <summary>
/// 仕事の結果を表示する用のUI
/// </summary>
public class WorkResultUI : MonoBehaviour
{
	// =================================================
	// メンバー変数
	// =================================================
	/// <summary> 結果が表示される用紙 </summary>
	[SerializeField]
	private Image _resultPaperImage = default;
	
	/// <summary> ランク判定のスタンプ </summary>
	[SerializeField]
	private Image _stumpImage = default;

	/// <summary> ミスの回数を表示する用のテキスト </summary>
	[SerializeField]
	private Text _missCountText = default;

	/// <summary> 用紙が表示される時間 </summary>
	[SerializeField]
	private float _paperAlphaTime = 1f;

	/// <summary> スタンプの演出にかける時間 </summary>
	[SerializeField]
	private float _stumpAlphaTime = 0.3f;

	/// <summary>
	/// Stamp used when misses are at or below rankA; the B and C sprites follow the thresholds in
	/// ShowResult.
	/// </summary>
	[SerializeField]
	private Sprite _rankAStump = default;

	[SerializeField]
	private Sprite _rankBStump = default;

	[SerializeField]
	private Sprite _rankCStump = default;



	// =================================================
	// 関数
	// =================================================
	/// <summary>
	/// 初期化
	/// </summary>
	private void Awake()
	{
		if (_resultPaperImage == null)
		{
			Debug.LogError("_resultPaperImage is not found");
		}

		if (_stumpImage == null)
		{
			Debug.LogError("_stumpImage is not found");
		}

		if (_missCountText == null)
		{
			Debug.LogError("_missCountText is not found");
		}

		if (_rankAStump == null)
		{
			Debug.LogError("_rankAStump is not found");
		}

		if (_rankBStump == null)
		{
			Debug.LogError("_rankBStump is not found");
		}

		if (_rankCStump == null)
		{
			Debug.LogError("_rankCStump is not found");
		}

		// 演出用オブジェクトを非表示状態で初期化する
		_resultPaperImage.color = new Color(1f, 1f, 1f, 0f);
		// Alpha 0 with a white tint is the start point that the ToAlpha tweens in ShowResult fade
		// up to 1.
		_stumpImage.color = new Color(1f, 1f, 1f, 0f);

		// 最終的なミスの描画
		_missCountText.text = ScenarioHierarchy.lastMiss.ToString();
	}

	/// <summary>
	/// リザルトを表示する
	/// </summary>
	public System.IObservable<Unit> ShowResult(int rankA, int rankB)
	{
		Subject<Unit> onEndSubject = new Subject<Unit>();

		// ミスの回数によってランクを変更する
		if (ScenarioHierarchy.lastMiss <= rankA)
		{
			// Example: with rankA 2 and rankB 5, 2 misses give A, 3 give B and 6 give C; with
			// rankB at or below rankA, the B stamp never appears.
			_stumpImage.sprite = _rankAStump;
		}
		else if (ScenarioHierarchy.lastMiss <= rankB)
		{
			_stumpImage.sprite = _rankBStump;
		}
		else
		{
			_stumpImage.sprite = _rankCStump;
		}

		// 用紙フェード開始
		// フェード終了時にコールバックを呼び出して、
		// スタンプのライフサイクルを開始する
		DOTween.ToAlpha(() => _resultPaperImage.color, color => _resultPaperImage.color = color, 1f, _paperAlphaTime).SetEase(Ease.InOutSine)
			.OnComplete(() =>
			{
				// スタンプ演出開始
				// ドーン、と表示する用
				DOTween.ToAlpha(() => _stumpImage.color, color => _stumpImage.color = color, 1f, _stumpAlphaTime).SetEase(Ease.InOutSine);
				_stumpImage.rectTransform.localScale = new Vector2(1.5f,1.5f);

				// スタンプ演出を行い、
				// スケールを落として、次の演出の準備をする
				DOTween.ToAlpha(() => _stumpImage.color, color => _stumpImage.color = color, 1f, _stumpAlphaTime).SetEase(Ease.InSine);
				// The scale tween lasts _stumpAlphaTime, so the notification arrives about
				// _paperAlphaTime + _stumpAlphaTime after the call.
				_stumpImage.rectTransform.DOScale(new Vector3(1f, 1f, 1f), _stumpAlphaTime).SetEase(Ease.OutSine).OnComplete(() =>
				{
					onEndSubject.OnNext(Unit.Default);
				});
			});

		// A Subject keeps no past values, so subscribe before the tweens finish or the single
		// notification is missed.
		return onEndSubject;
	}
}
