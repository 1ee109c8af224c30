/*
 * Handles "Background.*" script commands by changing one UI Image. It can swap the Image's sprite
 * by name from a serialized list, set its color at once, or tween the color. Awake registers the
 * three handlers in the executer's commandMap. Color arguments are parsed one at a time, and a
 * channel that fails to parse is logged and becomes 0 instead of stopping the command.
 */
using UnityEngine;
using System.Globalization;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DG.Tweening;
using UniRx.Async;
using UniRx;
using System.Linq;
using Sigh;

public class AdvBackgroundCustomize : MonoBehaviour, IAdvCustomize
{
    [SerializeField]
    private Image _backgroundImage;

    [SerializeField]
    private AdvExecuter _executer;

    /// <summary>
    /// Candidate sprites for SetImage, matched by exact object name; the first match in list order
    /// wins.
    /// </summary>
    [SerializeField]
    private List<Sprite> _spriteList = new List<Sprite>();




    void Awake()
    {
        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }

        if (_backgroundImage == null)
        {
            Debug.LogError("_backgroundImage is not valid");
        }

        _executer.commandMap["Background.SetImage"] = _SetImageCommand;
        _executer.commandMap["Background.SetColor"] = _SetColorCommand;
        _executer.commandMap["Background.TweenColor"] = _ColorTweenCommand;
    }

    async UniTask _SetImageCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Takes exactly one argument, the sprite name.
        if (args.Count != 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var spriteName = args[0];
        var sprite = _spriteList.Find(m => m.name == spriteName);
        if (sprite == null)
        {
            Debug.LogError($"spriteName<{spriteName}> is not found");
            return;
        }

        _backgroundImage.sprite = sprite;
    }

    async UniTask _SetColorCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 4)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float r = 0f;
        float g = 0f;
        float b = 0f;
        float a = 0f;

        var rStr = args[0];
        var gStr = args[1];
        var bStr = args[2];
        var aStr = args[3];
        // float.TryParse sets its out value to 0 on failure, so "1 0.5 x 1" logs one error and
        // still applies Color(1, 0.5, 0, 1). The tag in these messages is the GameObject's tag,
        // inherited from Component.
        if (!float.TryParse(rStr, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError($"[{tag}] 引数1<{rStr}>は数字ではありません");
        }
        if (!float.TryParse(gStr, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError($"[{tag}] 引数2<{gStr}>は数字ではありません");
        }
        if (!float.TryParse(bStr, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError($"[{tag}] 引数3<{bStr}>は数字ではありません");
        }
        if (!float.TryParse(aStr, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError($"[{tag}] 引数4<{aStr}>は数字ではありません");
        }

        // Values pass through unscaled, so the channels are expected in Unity's usual 0 to 1 range
        // rather than 0 to 255.
        _backgroundImage.color = new Color(r, g, b, a);
    }

    async UniTask _ColorTweenCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Needs r, g, b, a and the duration in that order; extra arguments are ignored.
        if (args.Count < 5)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float r = 0f;
        float g = 0f;
        float b = 0f;
        float a = 0f;
        float duration = 0f;
        var rStr = args[0];
        var gStr = args[1];
        var bStr = args[2];
        var aStr = args[3];
        var durationStr = args[4];
        if (!float.TryParse(rStr, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError($"[{tag}] 引数1<{rStr}>は数字ではありません");
        }
        if (!float.TryParse(gStr, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError($"[{tag}] 引数2<{gStr}>は数字ではありません");
        }
        if (!float.TryParse(bStr, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError($"[{tag}] 引数3<{bStr}>は数字ではありません");
        }
        if (!float.TryParse(aStr, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError($"[{tag}] 引数4<{aStr}>は数字ではありません");
        }
        if (!float.TryParse(durationStr, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError($"[{tag}] 引数5<{durationStr}>は数字ではありません");
        }

        // The getter and setter pair lets DOTween drive the Image color directly. Awaiting the
        // tween makes the command finish only when the InOutSine fade ends, and a duration that
        // failed to parse is 0.
        await DOTween.To(() => _backgroundImage.color, color => _backgroundImage.color = color, new Color(r, g, b, a), duration)
            .SetEase(Ease.InOutSine)
            .ToAsync();
    }
}
