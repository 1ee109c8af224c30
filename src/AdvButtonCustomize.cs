/*
 * Handles "Button.*" script commands. It creates named buttons from a prefab under a parent
 * transform, changes or tweens their image color, waits for a click, and destroys them. Buttons
 * live in a name-keyed map that each command reads, and creation subscribes to each instance's
 * destruction so that the map drops buttons destroyed elsewhere. When the executer signals its
 * end, every remaining button is destroyed and the map is cleared; this happens once, because that
 * subscription disposes itself. Positions come from the registry component, so it must be assigned
 * before Button.Create runs.
 */
using UnityEngine;
using System.Globalization;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UniRx.Async;
using UniRx;
using UniRx.Triggers;
using Sigh;

public class AdvButtonCustomize : MonoBehaviour, IAdvCustomize
{
    [SerializeField]
    private List<Sprite> _spriteList = new List<Sprite>();

    [SerializeField]
    private AdvExecuter _executer;

    [SerializeField]
    private AdvRegistryCustomize _registry;

    [SerializeField]
    private Transform _objectParent;

    [SerializeField]
    private AdvButtonObject _buttonPrefab;

    /// <summary>
    /// Unity does not serialize Dictionary fields, so this map starts empty each run and is filled
    /// only by the Create command.
    /// </summary>
    [SerializeField]
    private Dictionary<string, AdvButtonObject> _buttonInstanceMap = new Dictionary<string, AdvButtonObject>();




    /// <summary>
    /// Holds the executer-end subscription, so OnDestroy can dispose it if this component goes away
    /// before the executer ends.
    /// </summary>
    CompositeDisposable _disposables { get; } = new CompositeDisposable();

    /// <summary>
    /// Returns null when no sprite has that name. With duplicate names, the first in list order is
    /// used.
    /// </summary>
    private Sprite _GetSpriteFromName(string spriteName)
    {
        return _spriteList
            .Where(element => element.name == spriteName)
            .FirstOrDefault()
            ;
    }

    void Awake()
    {
        if (_registry == null)
        {
            Debug.LogError("_registry is not valid");
        }
        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }
        if (_objectParent == null)
        {
            Debug.LogError("_objectParent is not valid");
        }

        _executer.commandMap["Button.Create"] = _CreateCommand;
        _executer.commandMap["Button.WaitPush"] = _WaitButtonPushCommand;
        _executer.commandMap["Button.Destroy"] = _DestroyCommand;
        _executer.commandMap["Button.TweenColor"] = _ColorTweenCommand;
        _executer.commandMap["Button.SetColor"] = _SetColorCommand;

        IDisposable disposable = null;
        // Runs once when the executer ends. Unity delays Destroy until after the current update
        // loop, so the instances' destroy handlers do not change the map during this loop. By the
        // time those handlers fire, the map is empty and they do nothing.
        disposable = _executer.onEndAsObservable.Subscribe(_ =>
        {
            foreach (var pair in _buttonInstanceMap)
            {
                GameObject.Destroy(pair.Value.gameObject);
            }

            _buttonInstanceMap.Clear();
            disposable.Dispose();
        });
        _disposables.Add(disposable);
    }

    private void OnDestroy()
    {
        _disposables.Dispose();
    }

    private async UniTask _ColorTweenCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Expects the name, r, g, b, a and time. A channel that fails to parse falls back to 0
        // with a logged error, but a missing button ends the command.
        if (args.Count < 6)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float r, g, b, a, time;
        r = g = b = a = time = 0f;
        var buttonName = args[0];
        var rStr = args[1];
        var gStr = args[2];
        var bStr = args[3];
        var aStr = args[4];
        var timeStr = args[5];

        if (!float.TryParse(rStr, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError($"引数1<{rStr}>は数字ではありません");
        }
        if (!float.TryParse(gStr, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError($"引数2<{gStr}>は数字ではありません");
        }
        if (!float.TryParse(bStr, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError($"引数3<{bStr}>は数字ではありません");
        }
        if (!float.TryParse(aStr, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError($"引数4<{aStr}>は数字ではありません");
        }
        if (!float.TryParse(timeStr, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
        {
            Debug.LogError($"引数5<{timeStr}>は数字ではありません");
        }
        if (!_buttonInstanceMap.ContainsKey(buttonName))
        {
            Debug.LogError($"button<{buttonName}> is not exist");
            return;
        }

        // Awaiting the DOColor tween keeps the script on this command until the color change
        // completes.
        await _buttonInstanceMap[buttonName].image.DOColor(new Color(r, g, b, a), time)
            .ToAsync()
            ;
    }

    async UniTask _SetColorCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Same layout as TweenColor without the time: the name, then r, g, b and a.
        if (args.Count < 5)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float r, g, b, a;
        r = g = b = a = 0f;
        var buttonName = args[0];
        var rStr = args[1];
        var gStr = args[2];
        var bStr = args[3];
        var aStr = args[4];

        if (!float.TryParse(rStr, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError($"引数1<{rStr}>は数字ではありません");
        }
        if (!float.TryParse(gStr, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError($"引数2<{gStr}>は数字ではありません");
        }
        if (!float.TryParse(bStr, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError($"引数3<{bStr}>は数字ではありません");
        }
        if (!float.TryParse(aStr, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError($"引数4<{aStr}>は数字ではありません");
        }
        if (!_buttonInstanceMap.ContainsKey(buttonName))
        {
            Debug.LogError($"button<{buttonName}> is not exist");
            return;
        }

        _buttonInstanceMap[buttonName].image.color = new Color(r, g, b, a);
    }

    private async UniTask _CreateCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 3)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        // The arguments are the name, the sprite name, and then position values that
        // ArgsToPosition reads from index 2 onward. A missing sprite is only logged, and the
        // button is still created with a null sprite.
        var buttonName = args[0];
        var spriteName = args[1];
        var sprite = _GetSpriteFromName(spriteName);
        if (sprite == null)
        {
            Debug.LogError($"[{tag}] 引数1<{spriteName}>の画像は存在しません");
        }
        var pos = _registry.ArgsToPosition(args, 2);

        // The instance is parented to _objectParent, so pos is applied as a position local to that
        // parent.
        var instance = GameObject.Instantiate(_buttonPrefab, _objectParent);
        instance.image.sprite = sprite;
        instance.image.rectTransform.localPosition = pos;
        // A repeated name destroys the earlier instance and overwrites the entry.
        if (_buttonInstanceMap.ContainsKey(buttonName))
        {
            Destroy(_buttonInstanceMap[buttonName].gameObject);
        }
        _buttonInstanceMap[buttonName] = instance;

        // Keeps the map in step when a button is destroyed by other means. If the name has been
        // reused, the newer entry stays.
        instance.OnDestroyAsObservable()
            .Subscribe(_ =>
            {
                if (_buttonInstanceMap.TryGetValue(buttonName, out var current) && current == instance)
                {
                    _buttonInstanceMap.Remove(buttonName);
                }
            });
    }

    private async UniTask _WaitButtonPushCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var buttonName = args[0];
        if (!_buttonInstanceMap.ContainsKey(buttonName))
        {
            Debug.LogError($"button<{buttonName}> is not exist");
            return;
        }

        var button = _buttonInstanceMap[buttonName];
        bool isDone = false;
        IDisposable disposable = null;
        // The click handler disposes its own subscription after the first click, so later clicks
        // no longer reach this wait.
        disposable = button.button.onClick.AsObservable().Subscribe(
            _ =>
            {
                isDone = true;
                disposable.Dispose();
            });

        // Resumes on the first click or as soon as the executer's skip flag is set, whichever
        // comes first; the condition is checked each frame.
        await UniTask.WaitUntil(() => isDone || _executer.isSkip);
    }

    async UniTask _DestroyCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var targetName = args[0];
        if (!_buttonInstanceMap.ContainsKey(targetName))
        {
            Debug.LogWarning($"targetName<{targetName}> is not found");
            return;
        }

        // The entry is removed before Destroy, so the destroy handler set up in Create finds no
        // matching entry and leaves the map alone.
        var instance = _buttonInstanceMap[targetName];
        _buttonInstanceMap.Remove(targetName);
        Destroy(instance.gameObject);
    }
}
