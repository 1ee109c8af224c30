/*
 * Fades a highlight image in on select and out on deselect, using the base class hooks. Each hook
 * calls base first. That runs the overridden _CancelControlledTween, which kills the running fade,
 * so only one fade is active at a time.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// SelectableにHihglightをアタッチして擬似的にハイライトを実装するためのスクリプト
/// </summary>
public class SelectablHighLightAnimator : SelectableAnimatorBase
{
    [SerializeField]
    private float _duration = 0.3f;
    [SerializeField]
    private Image _selectedHighLightImage;

    // Twwener
    private Tween _highLightTween;

    // Button.onSelect()を呼ぶためのIObservableButtonHandler
    private IObservableButtonHandler _selectHandler;

    protected override void _CancelControlledTween()
    {
        base._CancelControlledTween();

        if (_highLightTween != null) { _highLightTween.Kill(); }
    }

    protected override void _OnSelect()
    {
        base._OnSelect();

        if (_selectedHighLightImage)
        {
            // Fades to full alpha over _duration. A missing image skips the fade without an error.
            _highLightTween = _selectedHighLightImage.ToAlpha(1, _duration);
        }
    }

    protected override void _OnDeselect()
    {
        base._OnDeselect();

        if (_selectedHighLightImage)
        {
            _highLightTween = _selectedHighLightImage.ToAlpha(0, _duration);
        }
    }
}
