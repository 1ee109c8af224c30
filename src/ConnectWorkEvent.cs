/*
 * Plays a banner animation that marks the start or end of a work session. A dark backdrop fades to
 * a partial alpha while the banner fades in, the banner gets a short scale punch, and then both
 * fade out after a hold. Awake sets both banners' alpha to zero so that the first show starts from
 * invisible. ShowWorkStart and ShowWorkEnd run the same sequence on different banners and share
 * _workImageTween, so starting either one kills whichever banner tween is still running. Backdrop
 * tweens are never stored, so they keep running.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using DG;
using DG.Tweening;
using Sigh;

public class ConnectWorkEvent : MonoBehaviour
{

    [SerializeField]
    private float _workTarningEffectToShowTime = 0.5f;
    [SerializeField]
    private float _showTime = 1f;
    [SerializeField]
    private Image _workStartImage;
    [SerializeField]
    private Image _workEndImage;
    [SerializeField]
    private Image _blackBackImage;
    [SerializeField]
    private float _backAlpha = 0.3f;

    /// <summary>
    /// The banner tween of the current phase; it is awaited to sequence the phases and killed at
    /// the next show.
    /// </summary>
    private Tween _workImageTween;

    private void Awake()
    {
        if (_workStartImage == null)
        {
            Debug.LogError("work event image is not found");
        }


        if (_workEndImage == null)
        {
            Debug.LogError("work event image is not found");
        }

        if (_blackBackImage == null)
        {
            Debug.LogError("_blackBackImage is not found");
        }

        var startColor = _workStartImage.color;
        // Only alpha is zeroed; RGB is kept, so the fade tweens restore the authored colour.
        _workStartImage.color = new Color(startColor.r, startColor.g, startColor.b, 0f);

        var endColor = _workEndImage.color;
        _workEndImage.color = new Color(endColor.r, endColor.g, endColor.b, 0f);
    }

    /// <summary>
    /// The delay affects only the fade-in. With delay 1 and the defaults, the total is 1 s wait +
    /// 0.5 s in + 0.2 s punch + 1 s hold + 0.5 s out, about 3.2 s until the task completes.
    /// </summary>
    public async UniTask ShowWorkStart(float delay = 0f)
    {
        if (_workImageTween != null)
        {
            _workImageTween.Kill();
        }

        var startImageColor = _workStartImage.color;
        startImageColor.a = 0f;

        var backImageColor = _blackBackImage.color;
        backImageColor.a = 1f;

        // The backdrop tween uses the same duration and delay as the banner tween, so it stays in
        // step without being awaited.
        DOTween.ToAlpha(() => _blackBackImage.color, color => _blackBackImage.color = color, _backAlpha, _workTarningEffectToShowTime)
            .SetEase(Ease.OutSine)
            .SetDelay(delay);

        _workImageTween = DOTween.ToAlpha(() => _workStartImage.color, color => _workStartImage.color = color, 1f, _workTarningEffectToShowTime)
            .SetEase(Ease.OutSine)
            .SetDelay(delay);

        // Only the banner fade is awaited; the punch starts once the banner is fully visible.
        await _workImageTween.ToAsync();


        RectTransform rectWorkStartImage = _workStartImage.rectTransform;
        // Punch of 0.1 on each axis for 0.2 s with one vibration and full elasticity; the scale
        // ends back at its original value.
        await rectWorkStartImage.DOPunchScale(Vector3.one * 0.1f, 0.2f, 1, 1f)
        .SetEase(Ease.OutExpo)
        .ToAsync();

        // The delay of _showTime creates the hold before both fade-outs.
        DOTween.ToAlpha(() => _blackBackImage.color, color => _blackBackImage.color = color, 0f, _workTarningEffectToShowTime)
            .SetEase(Ease.OutSine)
            .SetDelay(_showTime);

        _workImageTween = DOTween.ToAlpha(() => _workStartImage.color, color => _workStartImage.color = color, 0f, _workTarningEffectToShowTime)
            .SetEase(Ease.InSine)
            .SetDelay(_showTime);

        await _workImageTween.ToAsync();
    }

    /// <summary>
    /// Same sequence as ShowWorkStart, applied to _workEndImage.
    /// </summary>
    public async UniTask ShowWorkEnd(float delay = 0f)
    {
        if (_workImageTween != null)
        {
            _workImageTween.Kill();
        }

        var endImageColor = _workEndImage.color;
        endImageColor.a = 0f;

        var backImageColor = _blackBackImage.color;
        backImageColor.a = 1f;

        DOTween.ToAlpha(() => _blackBackImage.color, color => _blackBackImage.color = color, _backAlpha, _workTarningEffectToShowTime)
            .SetEase(Ease.OutSine)
            .SetDelay(delay);

        _workImageTween = DOTween.ToAlpha(() => _workEndImage.color, color => _workEndImage.color = color, 1f, _workTarningEffectToShowTime)
            .SetEase(Ease.OutSine)
            .SetDelay(delay);

        await _workImageTween.ToAsync();

        RectTransform rectWorkStartImage = _workEndImage.rectTransform;
        await rectWorkStartImage.DOPunchScale(Vector3.one * 0.1f, 0.2f, 1, 1f)
        .SetEase(Ease.OutExpo)
        .ToAsync();

        DOTween.ToAlpha(() => _blackBackImage.color, color => _blackBackImage.color = color, 0f, _workTarningEffectToShowTime)
            .SetEase(Ease.OutSine)
            .SetDelay(_showTime);

        _workImageTween = DOTween.ToAlpha(() => _workEndImage.color, color => _workEndImage.color = color, 0f, _workTarningEffectToShowTime)
            .SetEase(Ease.InSine)
            .SetDelay(_showTime);

        await _workImageTween.ToAsync();
    }
}
