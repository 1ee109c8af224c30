using DG.Tweening;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ボタン押下でTweenを再生するスクリプト
/// </summary>
[RequireComponent(typeof(SighUIButton))]
public class ButtonTweenReaction : MonoBehaviour
{
    [SerializeField]
    private Ease _easing = Ease.OutQuint;

    [SerializeField]
    private Vector3 _tweenScale = new Vector3(0.1f, 0.1f, 0.1f);

    [SerializeField]
    private float _duration = 0.5f;

    /// <summary>
    /// The vibrato and elasticity values are passed straight to DOPunchScale.
    /// </summary>
    [SerializeField]
    private int _vibrato = 10;

    [SerializeField]
    private float _elasticity = 1.0f;

    private Button _button;

    private Tweener _tweener;

    void Awake()
    {
        // ボタンコンポーネント取得
        _button = GetComponent<Button>();
        if (!_button)
        {
            Debug.LogError("button is not found");
        }

        // ボタン押下に反応するストリームを作成
        _button.onClick.AsObservable().Subscribe(_ =>
        {
            _OnClickButton();
        });
    }

    /// <summary>
    /// Killing here keeps a running tween from touching the transform after the object is
    /// destroyed.
    /// </summary>
    private void OnDestroy()
    {
        // DOTweenに登録していたアニメーションを停止
        if (_tweener != null) { _tweener.Kill(); }
    }

    // ボタン押下時
    private void _OnClickButton()
    {
        // The previous punch is completed first, back at its resting scale, so rapid clicks
        // restart the bounce from there instead of stacking two punches on the transform.
        if (_tweener != null) { _tweener.Kill(true); }
        _tweener = transform.DOPunchScale(_tweenScale, _duration, _vibrato, _elasticity)
            .SetEase(_easing);
    }
}
