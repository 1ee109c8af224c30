/*
 * Animates a character through its Animator: a countdown runs each frame, and on reaching zero it
 * fires the blink trigger and restarts from a random interval, while emotion keys are fired as
 * Animator triggers too.
 */
using UnityEngine;
using UniRx.Async;
using Sigh;

[RequireComponent(typeof(Animator))]
public class AdvBlinkableCharactorObject : AdvCharactorObjectBase
{
    [SerializeField] private MinMaxFloat _blinkInterval = new MinMaxFloat(5, 5);
    [SerializeField] private string _blinkKey = "Blink";
    [SerializeField] private Animator _animator;
    private float _timeCounter;

    private void Awake()
    {
        if (_image == null)
        {
            Debug.LogError("_image is not found");
        }
        if (_animator == null)
        {
            Debug.LogError("animator is not found");
        }
    }

    private void Update()
    {
        // count
        _timeCounter -= Time.deltaTime;
        // The counter starts at zero, so the very first Update already blinks.
        if (_timeCounter > 0)
        {
            return;
        }

        // interval random
        _timeCounter = _blinkInterval.randomValue;

        // play
        _animator.SetTrigger(_blinkKey);
    }

    public override void SetEmotion(string key)
    {
        _animator.SetTrigger(key);
    }
}
