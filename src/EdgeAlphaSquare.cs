/*
 * Resizes up to eight edge and corner gradient rects to fit a target rect. Edge rects copy the
 * target's sizeDelta along their length and keep their own thickness. Corner rects take their
 * width from the left or right edge and their height from the top or bottom edge. It reruns
 * whenever this GameObject's RectTransform dimensions change, and whenever RefreshView is called
 * directly.
 */
using UnityEngine;

public class EdgeAlphaSquare : MonoBehaviour
{
    [SerializeField] private RectTransform _rectTransform;
    [SerializeField] private RectTransform _leftGradient;
    [SerializeField] private RectTransform _rightGradient;
    [SerializeField] private RectTransform _topGradient;
    [SerializeField] private RectTransform _bottomGradient;
    [SerializeField] private RectTransform _leftTopGradient;
    [SerializeField] private RectTransform _leftBottomGradient;
    [SerializeField] private RectTransform _rightBottomGradient;
    [SerializeField] private RectTransform _rightTopGradient;

    private void OnRectTransformDimensionsChange()
    {
        RefreshView();
    }

    public void RefreshView()
    {
        // Without the target rect nothing is resized, while each unassigned gradient is only
        // skipped on its own.
        if (!_rectTransform)
        {
            return;
        }
        if (_leftGradient)
        {
            // Vertical edges keep their own sizeDelta width and take the target's sizeDelta
            // height.
            _leftGradient.sizeDelta = new Vector2(_leftGradient.sizeDelta.x, _rectTransform.sizeDelta.y);
        }
        if (_rightGradient)
        {
            _rightGradient.sizeDelta = new Vector2(_rightGradient.sizeDelta.x, _rectTransform.sizeDelta.y);
        }
        if (_topGradient)
        {
            _topGradient.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, _topGradient.sizeDelta.y);
        }
        if (_bottomGradient)
        {
            _bottomGradient.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, _bottomGradient.sizeDelta.y);
        }
        // A corner is resized only when both neighbouring edges are assigned; for example, a left
        // width of 20 and a top height of 30 make the top-left corner 20 by 30.
        if (_leftTopGradient && _topGradient && _leftGradient)
        {
            _leftTopGradient.sizeDelta = new Vector2(_leftGradient.sizeDelta.x, _topGradient.sizeDelta.y);
        }
        if (_leftBottomGradient && _bottomGradient && _leftGradient)
        {
            _leftBottomGradient.sizeDelta = new Vector2(_leftGradient.sizeDelta.x, _bottomGradient.sizeDelta.y);
        }
        if (_rightBottomGradient && _bottomGradient && _rightGradient)
        {
            _rightBottomGradient.sizeDelta = new Vector2(_rightGradient.sizeDelta.x, _bottomGradient.sizeDelta.y);
        }
        if (_rightTopGradient && _topGradient && _rightGradient)
        {
            _rightTopGradient.sizeDelta = new Vector2(_rightGradient.sizeDelta.x, _topGradient.sizeDelta.y);
        }
    }
}
