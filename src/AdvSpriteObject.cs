/*
 * Wraps one Image for the adventure script and gives it an eased colour tween that callers can
 * await.
 */
using DG.Tweening;
using Sigh;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// アドヴェンチャーのスプライトを表示するオブジェクト
/// </summary>
public class AdvSpriteObject : MonoBehaviour, IAdvObject
{
    [SerializeField]
    private Image _image = null;

    private float _depth;

    public Image image { get { return _image; } }
    public float depth { get { return _depth; } }

    private void Awake()
    {
        if (_image == null)
        {
            Debug.LogError("_image is not found");
        }
    }

    /// <summary>
    /// 色をTweenする処理 
    /// </summary>
    public async UniTask ColorTween(float r, float g, float b, float a, float time)
    {
        Color targetColor = new Color(r, g, b, a);
        // This tween goes from the current image colour to the given RGBA over time seconds, using
        // InOutSine easing.
        await DOTween.To(() => _image.color, color => _image.color = color, targetColor, time)
            .SetEase(Ease.InOutSine)
            .ToAsync();
    }
}
