/*
 * Changes a LayoutElement's minimum size with selection. On select it grows to
 * _selectingIndentSize, which is 20 by 0 by default, and on deselect it returns to
 * _deselectingIndentSize. Each change first kills the running size tween through the base hooks.
 */
using DG.Tweening;
using Sigh;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 選択状態に応じてインデントを変化させるクラス
/// </summary>
public class SelectableIndentAnimator : SelectableAnimatorBase
{
    [SerializeField]
    private Vector2 _selectingIndentSize = new Vector2(20f, 0f);

    [SerializeField]
    private float _duration = 0.3f;

    [SerializeField]
    private LayoutElement _selectedIndentElement;

    /// <summary>
    /// Zero by default, so deselecting shrinks the element's minimum size back to nothing.
    /// </summary>
    [SerializeField]
    private Vector2 _deselectingIndentSize = Vector2.zero;

    // Twwener
    private Tween _indentSizeTween;

    protected override void _CancelControlledTween()
    {
        base._CancelControlledTween();

        if (_indentSizeTween != null) { _indentSizeTween.Kill(); }
    }

    protected override void _OnSelect()
    {
        base._OnSelect();

        if (_selectedIndentElement)
        {
            // A missing layout element skips the tween. The tween replaces the one killed just
            // before in the base call.
            _indentSizeTween = _selectedIndentElement.DOMinSize(_selectingIndentSize, _duration)
                .Play()
                .AddTo(this);
        }

    }

    protected override void _OnDeselect()
    {
        base._OnDeselect();

        if (_selectedIndentElement)
        {
            _indentSizeTween = _selectedIndentElement.DOMinSize(_deselectingIndentSize, _duration)
                .Play()
                .AddTo(this);
        }
    }

}
