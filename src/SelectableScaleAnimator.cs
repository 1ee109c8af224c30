/*
 * Scales a target RectTransform up on select and back on deselect, killing the running scale tween
 * first through the base hooks. The deselected scale is read in Awake from this component's own
 * transform, not from _scaleTarget.
 */
using DG.Tweening;
using Sigh;
using UnityEngine;

/// <summary>
/// 選択状態に応じて大きさを変化させるクラス
/// </summary>
public class SelectableScaleAnimator : SelectableAnimatorBase
{
    [SerializeField]
    private Vector2 _selectingScale = new Vector2(1.1f, 1.1f);
    /// <summary>
    /// Not serialized; Awake overwrites it with this object's localScale.
    /// </summary>
    private Vector2 _deselectingScale = new Vector2(1f, 1f);

    [SerializeField]
    private float _duration = 0.3f;

    [SerializeField]
    private RectTransform _scaleTarget = null;

    // Twwener
    private Tween _tween;

    protected override void Awake()
    {
        base.Awake();

        // デフォルトの大きさを取得
        _deselectingScale = transform.localScale;
    }

    protected override void _CancelControlledTween()
    {
        base._CancelControlledTween();

        if (_tween != null) { _tween.Kill(); }
    }

    protected override void _OnSelect()
    {
        base._OnSelect();

        if (_scaleTarget)
        {
            // Only x and y are tweened; z keeps the target's current value. With the defaults, a
            // target at 1,1,1 goes to 1.1,1.1,1 over 0.3 seconds.
            _tween = _scaleTarget.DOScale(new Vector3(_selectingScale.x, _selectingScale.y, _scaleTarget.localScale.z), _duration)
                .Play()
                .AddTo(this);
        }

    }

    protected override void _OnDeselect()
    {
        base._OnDeselect();

        if (_scaleTarget)
        {
            _tween = _scaleTarget.DOScale(new Vector3(_deselectingScale.x, _deselectingScale.y, _scaleTarget.localScale.z), _duration)
                .Play()
                .AddTo(this);
        }
    }

}
