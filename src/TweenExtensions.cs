/*
 * Lets any Graphic build a DOTween alpha tween from its current color to the given alpha.
 */
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

public static class TweenExtensions
{
    public static Tween ToAlpha(this Graphic graphic, float to, float duration)
    {
        return DOTween.ToAlpha(() => graphic.color, color => graphic.color = color, to, duration);
    }
}
