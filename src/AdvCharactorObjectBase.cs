/*
 * Shared base for character objects: it holds the image that color tweens act on and leaves how an
 * emotion key is shown to each subclass.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;
using DG.Tweening;
using Sigh;

public abstract class AdvCharactorObjectBase : MonoBehaviour, IAdvObject
{
    [SerializeField] protected Image _image;
    protected float _depth;

    public Image image => _image;
    public float depth => _depth;

    private void Awake()
    {
        if (_image == null)
        {
            Debug.LogError("_image is not found");
        }
    }

    public async UniTask ColorTween(float r, float g, float b, float a, float time)
    {
        // Fades from the current image color to the given RGBA over time with in-out sine easing.
        await DOTween.To(() => _image.color, (color) => _image.color = color, new Color(r, g, b, a), time)
            .SetEase(Ease.InOutSine)
            .ToAsync();
    }

    public abstract void SetEmotion(string key);
}
