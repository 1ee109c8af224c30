/*
 * Runs a persistent fader whose static FadeIn and FadeOut methods tween the alpha of one image
 * with DOTween: FadeIn takes it to 0 and then disables it, and FadeOut enables it and takes it to
 * 1. The tween lives in one shared field, so a new fade kills the running one before it starts.
 * Awake sets up that shared instance. Every static member reads it, so a FaderCanvas must have
 * woken before any fade is called.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx.Async;
using UnityEngine.UI;
using DG.Tweening;
using Sigh;
using System;

public class FaderCanvas : MonoBehaviour {
    [SerializeField]
    private Image _faderimage = null;
    [SerializeField]
    private Image _loadingLogo = null;
    [SerializeField]
    private float _defaultFadeTime = 0.5f;
    private Tweener _alphaTween = null;
    public static Image loadingLogo => _instance._loadingLogo;

    private static FaderCanvas _instance = null;

    /// <summary>
    /// Uses _defaultFadeTime, which is 0.5 seconds unless set in the inspector.
    /// </summary>
    public static async UniTask FadeIn(CancellationToken token = default) {
        await FadeIn(_instance._defaultFadeTime, token);
    }

    public static async UniTask FadeIn(float time, CancellationToken token = default) {
        // DOTween's Kill() does not fire OnComplete by default. If a FadeIn is cut short, its
        // disable step is skipped and the image stays enabled.
        if (_instance._alphaTween != null) {
            _instance._alphaTween.Kill();
        }

        _instance._alphaTween = DOTween.
            ToAlpha(
                ()=> {
                    return _instance._faderimage.color;
                },
                color => {
                    _instance._faderimage.color = color;
                },
                0, time
            ).SetEase(Ease.InOutSine).
            OnComplete(()=> {
                // Disabling the image only after the tween finishes keeps it drawn for the whole
                // fade.
                _instance._faderimage.enabled = false;
            });

        await _instance._alphaTween.ToAsync(token);
    }

    public static async UniTask FadeOut(CancellationToken token = default) {
        await FadeOut(_instance._defaultFadeTime, token);
    }

    public static async UniTask FadeOut(float time, CancellationToken token = default) {
        if (_instance._alphaTween != null) {
            _instance._alphaTween.Kill();
        }
        // The image is enabled before tweening so the fade to opaque is visible from its first
        // frame.
        _instance._faderimage.enabled = true;
        _instance._alphaTween = DOTween.
        ToAlpha(
            ()=> {
                return _instance._faderimage.color;
            },
            color => {
                _instance._faderimage.color = color;
            },
            1.0f, time
        ).SetEase(Ease.InOutSine);

        await _instance._alphaTween.ToAsync(token);
    }

    private void Awake() {
        // A later duplicate destroys its own object and leaves the first instance in place.
        if (_instance) {
            Debug.Log("instance is already instantiate");
            Destroy(this.gameObject);
            return;
        }

        if (!_faderimage) {
            Debug.LogError("fader image is not found");
        }
        if (!_loadingLogo) {
            Debug.LogError("_loadingLogo is not found");
        }
        // Starts hidden, so the first FadeOut fades up from transparent.
        _faderimage.enabled = false;
        _faderimage.SetAlpha(0);

        _instance = this;

        DontDestroyOnLoad(this);
    }
}
