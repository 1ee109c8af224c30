/*
 * Declares a two-value enum, Hide (0) then Appear (1).
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;
using UniRx;
using UniRx.Async;

public enum HideTweenType
{
    Hide
    , Appear
}
