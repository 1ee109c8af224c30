/*
 * Pairs a UI button with its image so script commands can recolour or fade the image, and both
 * color overloads end in the same awaitable DOTween tween.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;
using DG.Tweening;
using Sigh;

public class AdvButtonObject : MonoBehaviour, IAdvObject
{
    [SerializeField] private Image _image;
    [SerializeField] private Button _button;
    private float _depth;

    public Button button { get { return _button; } }
    public Image image { get { return _image; } }
    public float depth { get { return _depth; } }

    private void Awake()
    {
        if (_image == null)
        {
            Debug.LogError("_image is not found");
        }
        if (_button == null)
        {
            Debug.LogError("_button is not found");
        }
    }

    public async UniTask ColorTween(float r, float g, float b, float a, float time)
    {
        await ColorTween(new Color(r, g, b, a), time);
    }

    public async UniTask ColorTween(Color color, float time)
    {
        // Tweens from whatever color the image has now to the target with in-out sine easing, and
        // ToAsync lets the caller await the end.
        await DOTween.To(() => _image.color, (a) => _image.color = a, color, time)
            .SetEase(Ease.InOutSine)
            .ToAsync();
    }
}
