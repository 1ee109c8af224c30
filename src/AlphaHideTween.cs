/*
 * Fades a sibling Graphic's or SpriteRenderer's alpha with DOTween to hide or show the object.
 * Awake picks the color accessors and records the starting alpha as the Appear target. Hide fades
 * to 0 and Appear fades to that target, and each first calls the same method on every chained
 * instance. Each call kills the running fade and returns a subject that completes when the fade
 * ends, firing the event and, with active control, toggling the object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using UniRx;

public class AlphaHideTween : MonoBehaviour, IHideTween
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
    [SerializeField]
    private bool _isActiveControl = false;
    [SerializeField]
    private bool _firstHide = false;
    /// <summary>
    /// These instances run in lockstep: Hide and Appear call them first with the same duration and
    /// discard their observables.
    /// </summary>
    [SerializeField]
    private List<AlphaHideTween> _chainableList = new List<AlphaHideTween>();
    #endregion

    private Func<Color> _colorGetter = null;
    private Action<Color> _colorSetter = null;
    private Tween _tween = null;
    /// <summary>
    /// Appear's target alpha; Awake fills it before any first-hide zeroing, so the object returns
    /// to its authored opacity.
    /// </summary>
    private float _appearAlpha = 1f;

    public void UpdateAppearAlpha(float setAlpha)
    {
        _appearAlpha = setAlpha;
    }

    /// <summary>
    /// Void wrapper, the shape an Inspector UnityEvent can call.
    /// </summary>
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
        _chainableList.ForEach(x => x.Hide(duration));

        IObservable<Vector2> observable = _Move(0f, duration);
        // Subscribed here so the event and deactivation happen even if the caller never
        // subscribes.
        observable.Subscribe(_ => { }, () =>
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
        _chainableList.ForEach(x => x.Appear(duration));

        // Activated before fading in, whereas Hide deactivates only after its fade ends.
        if (_isActiveControl)
        {
            gameObject.SetActive(true);
        }

        IObservable<Vector2> observable = _Move(_appearAlpha, duration);
        observable.Subscribe(_ => { }, () =>
        {
            _onAppearEvent.Invoke();
        });

        return observable;
    }

    private void Awake()
    {
        #region set getter/setter
        Graphic graphic = GetComponent<Graphic>();
        if (graphic != null)
        {
            _colorGetter = () => graphic.color;
            _colorSetter = color => graphic.color = color;
        }
        else
        {
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            if (sprite != null)
            {
                _colorGetter = () => sprite.color;
                _colorSetter = color => sprite.color = color;
            }
            else
            {
                Debug.LogError("need sprite renderer or image");
            }
        }
        #endregion

        UpdateAppearAlpha(_colorGetter().a);

        if (_firstHide)
        {
            Color color = _colorGetter();
            _colorSetter(new Color(color.r, color.g, color.b, 0));
        }
    }

    /// <param name="to">移動先</param>
    /// <param name="duration">かかる時間(s)</param>
    private IObservable<Vector2> _Move(float to, float duration)
    {
        // Kill leaves the old tween uncompleted, so an interrupted call's subject never completes
        // and its event never fires.
        KillTween();

        Subject<Vector2> alphaSubject = new Subject<Vector2>();
        Vector2 lastPosition = transform.localPosition;

        _tween = DOTween.ToAlpha(
            () => _colorGetter(),
            color => _colorSetter(color),
            to,
            duration
        )
        .SetEase(_ease)
        .OnUpdate(() =>
        {
            // Emits the localPosition change since the last update, not the alpha; a fade alone
            // emits (0, 0).
            alphaSubject.OnNext((Vector2)transform.localPosition - lastPosition);
            lastPosition = transform.localPosition;
        })
        .OnComplete(() => alphaSubject.OnCompleted());

        return alphaSubject;
    }

    public void KillTween()
    {
        if (_tween != null)
        {
            _tween.Kill();
        }
    }
}
