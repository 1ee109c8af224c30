using System;
using UnityEngine;

/// <summary>
/// Hides and shows an object with a tween; each call tells progress and completes at the end.
/// </summary>
public interface IHideTween
{
	IObservable<Vector2> Hide();
	IObservable<Vector2> Hide(float duration);
	IObservable<Vector2> Appear();
	IObservable<Vector2> Appear(float duration);
	void KillTween();
}
