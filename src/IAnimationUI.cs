/*
 * Declares a UI contract whose Open and Close can both be awaited.
 */
using UnityEngine;
using UniRx.Async;

public interface IAnimationUI
{
    UniTask Open();
    UniTask Close();
}
