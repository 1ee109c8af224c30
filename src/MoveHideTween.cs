/*
 * Slides the object's localPosition with DOTween between a recorded appear position and that
 * position offset by _hideVector. Initialization runs lazily from Awake, Hide or Appear, so a call
 * made before Awake still captures the starting position, and it can start hidden. Each Hide or
 * Appear records the action in a reactive property and kills the running tween. It then returns a
 * subject of per-update position deltas that completes when the slide ends, when the matching
 * event fires and active control may deactivate the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UniRx;

public class MoveHideTween : MonoBehaviour, IHideTween
{
    #region SerializeField
    [SerializeField]
    private Ease _ease = Ease.InOutSine;
    [SerializeField]
    private float _defaultDuration = 0.5f;
    [SerializeField]
    private UnityEvent _onHideEvent = new UnityEvent();
    [SerializeField]
    private UnityEvent _onAppearEvent = new UnityEvent();
    /// <summary>
    /// Offset from the appear position to the hidden one; e.g. appear (100, 0) with (0, -300) hides
    /// at (100, -300).
    /// </summary>
    [SerializeField]
    private Vector2 _hideVector = Vector2.zero;
    [SerializeField]
    private bool _isActiveControl = false;
    [SerializeField]
    private bool _firstHide = false;
    #endregion

    private Vector2 _appearPosition = Vector2.zero;
    private Tween _tween = null;
    private bool _initialized = false;
    private ReactiveProperty<HideTweenType> _lastActionTypeRP = new ReactiveProperty<HideTweenType>(HideTweenType.Hide);

    public HideTweenType lastActionType {
        get { return _lastActionTypeRP.Value; }
    }
    /// <summary>
    /// Each access wraps the property in a new read-only view; subscribers get the current value
    /// and later changes.
    /// </summary>
    public ReadOnlyReactiveProperty<HideTweenType> lastActionTypeRP {
        get { return _lastActionTypeRP.ToReadOnlyReactiveProperty(); }
    }

    public void UpdateAppearPosition(Vector2 setPos)
    {
        _appearPosition = setPos;
    }

    public void __Hide()
    {
        Hide(_defaultDuration);
    }

    public IObservable<Vector2> Hide()
    {
        return Hide(_defaultDuration);
    }

    public IObservable<Vector2> Hide(float duration)
    {
        if (!_initialized)
        {
            _Initialize();
        }

        // Set before the tween starts, so observers see the new state even if the slide is later
        // interrupted.
        _lastActionTypeRP.Value = HideTweenType.Hide;

        IObservable<Vector2> observable = _Move(_appearPosition + _hideVector, duration);
        observable.Subscribe( _ => { }, () =>
        {
            _onHideEvent.Invoke();

            if (_isActiveControl)
            {
                gameObject.SetActive(false);
            }
        });

        return observable;
    }

    public void __Appear()
    {
        Appear(_defaultDuration);
    }

    public IObservable<Vector2> Appear()
    {
        return Appear(_defaultDuration);
    }

    public IObservable<Vector2> Appear(float duration)
    {
        if (!_initialized)
        {
            _Initialize();
        }

        _lastActionTypeRP.Value = HideTweenType.Appear;

        if (_isActiveControl)
        {
            gameObject.SetActive(true);
        }

        IObservable<Vector2> observable = _Move(_appearPosition, duration);
        observable.Subscribe(_ => { }, () =>
        {
            _onAppearEvent.Invoke();
        });

        return observable;
    }

    private void Awake()
    {
        if (!_initialized)
        {
            _Initialize();
        }
    }

    private void _Initialize()
    {
        _initialized = true;

        UpdateAppearPosition(transform.localPosition);

        if (_firstHide)
        {
            transform.localPosition = _appearPosition + _hideVector;
            _lastActionTypeRP.Value = HideTweenType.Hide;
            // With active control the object starts inactive; otherwise it is set active at the
            // hidden position.
            gameObject.SetActive(!_isActiveControl);
        }
    }

    /// <param name="to">移動先</param>
    /// <param name="duration">かかる時間(s)</param>
    private IObservable<Vector2> _Move(Vector2 to, float duration)
    {
        // Kill leaves the old tween uncompleted, so an interrupted call's subject never completes
        // and its event never fires.
        KillTween();

        Subject<Vector2> moveSubject = new Subject<Vector2>();
        Vector2 lastPosition = transform.localPosition;

        _tween = transform.DOLocalMove(to, duration)
        .SetEase(_ease)
        .OnUpdate(() =>
        {
            // The delta is taken against the previous update, so the emitted values sum to the
            // total distance moved.
            moveSubject.OnNext((Vector2)transform.localPosition - lastPosition);
            lastPosition = transform.localPosition;
        })
        .OnComplete(() => moveSubject.OnCompleted());

        return moveSubject;
    }

    public void KillTween()
    {
        if (_tween != null)
        {
            _tween.Kill();
        }
    }
}
