/*
 * Asset storing a tween's end value of type T and its duration, 1 by default.
 */
using UnityEngine;

public class TweenSetting<T> : ScriptableObject
{
    [SerializeField]
    private T _endValue = default;
    [SerializeField]
    private float _time = 1f;

    public T endValue { get { return _endValue; } }
    public float time { get { return _time; } }
}
