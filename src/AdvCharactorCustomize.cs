/*
 * Drives on-screen character images for a scripted command runner. In Awake each handler is
 * registered under a "Charactor.*" key in the executer's command map, and cleanup of every
 * character is hooked to the executer's end event. Each handler reads positional string arguments,
 * finds its character by script name in a shared dictionary, and changes its Image colour,
 * visibility, emotion, transform or lifetime. Bad argument counts and unknown names are logged and
 * the command returns without effect. The move and scale tweens can optionally make the runner
 * wait for completion.
 */
using UnityEngine;
using System.Globalization;

using System.Collections.Generic;
using System;
using Sigh;
using DG.Tweening;
using UniRx.Async;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

/// <summary>
/// Implements IAdvCustomize. It owns every character it instantiates and tracks it by the name the
/// script gave it.
/// </summary>
public class AdvCharactorCustomize : MonoBehaviour, IAdvCustomize
{
    /// <summary>
    /// Source of the commandMap that the handlers are stored in and of the end event that clears
    /// all characters.
    /// </summary>
    [SerializeField] AdvExecuter _executer = null;
    /// <summary>
    /// Turns argument runs into a Vector2 for the position, move and scale commands.
    /// </summary>
    [SerializeField] AdvRegistryCustomize _registry = null;
    /// <summary>
    /// Parent for every created character, so positions set by Create and TweenMove are local to
    /// it.
    /// </summary>
    [SerializeField] Transform _objectParent = null;
    /// <summary>
    /// Prefabs that Create looks up by object name; the first entry with a matching name wins.
    /// </summary>
    [SerializeField] List<AdvCharactorObjectBase> _charactorPrefabList = new List<AdvCharactorObjectBase>();

    /// <summary>
    /// Maps script name to live instance. Create adds entries; they leave on Destroy, DestroyAll,
    /// the end event or outside destruction of the object.
    /// </summary>
    Dictionary<string, AdvCharactorObjectBase> _charactorInstanceMap = new Dictionary<string, AdvCharactorObjectBase>();

    /// <summary>
    /// Holds the end-event subscription so that OnDestroy can release it if the end event never
    /// fires.
    /// </summary>
    CompositeDisposable _disposables { get; } = new CompositeDisposable();

    void Awake()
    {
        // These checks only log; Awake carries on to the registrations below either way.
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

        // A later assignment to the same key replaces the earlier handler, because the map is
        // written by indexer.
        _executer.commandMap["Charactor.Create"] = _CreateCommand;
        _executer.commandMap["Charactor.Hide"] = _HideCommand;
        _executer.commandMap["Charactor.Show"] = _ShowCommand;
        _executer.commandMap["Charactor.Focus"] = _FocusCommand;
        _executer.commandMap["Charactor.UnfocusAll"] = _UnfocusAllCommand;
        _executer.commandMap["Charactor.TweenColor"] = _ColorTweenCommand;
        _executer.commandMap["Charactor.SetColor"] = _SetColorCommand;
        _executer.commandMap["Charactor.SetAlpha"] = _SetAlphaCommand;
        _executer.commandMap["Charactor.SetScale"] = _SetScaleCommand;
        _executer.commandMap["Charactor.Destroy"] = _DestroyCommand;
        _executer.commandMap["Charactor.SetEmotion"] = _SetEmotionCommand;
        _executer.commandMap["Charactor.Visible"] = _SetVisibleCommand;
        _executer.commandMap["Charactor.TweenMove"] = _MoveCommand;
        _executer.commandMap["Charactor.TweenScale"] = _ScaleCommand;
        _executer.commandMap["Charactor.DestroyAll"] = _DestroyAllCommand;

        // Declared before assignment so the lambda can capture it and dispose its own subscription
        // after the first end event.
        IDisposable disposable = null;

        disposable = _executer.onEndAsObservable.Subscribe(_ =>
        {
            foreach (var chara in _charactorInstanceMap)
            {
                // Unity defers Destroy, so the OnDestroy callbacks added in Create run after the
                // Clear below, find no entry and leave the map alone.
                Destroy(chara.Value.gameObject);
            }
            _charactorInstanceMap.Clear();
            // Cleanup runs once per component lifetime; later end events are not observed.
            disposable.Dispose();
        });
        _disposables.Add(disposable);
    }

    void OnDestroy()
    {
        // Releases the end-event subscription when this component goes away.
        _disposables.Dispose();
    }

    /// <summary>
    /// Same teardown as the end event, but the subscription stays active, so scripts can call it
    /// any number of times.
    /// </summary>
    async UniTask _DestroyAllCommand(ICustomEventArgs arg)
    {
        foreach (var chara in _charactorInstanceMap)
        {
            Destroy(chara.Value.gameObject);
        }
        _charactorInstanceMap.Clear();
    }

    async UniTask _ScaleCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:X座標指定形式
        // 2:指定X
        // 3,4:左から　FloatMoveならX座標の指定できない系
        // 2,3:左から　AbsoluteMoveならX座標の指定できない系

        var args = arg.args;

        // Three is the floor for name, position format and value. Formats that need more arguments
        // are checked after ArgsToPosition reports how many it used.
        if (args.Count < 3)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        var chara = _charactorInstanceMap[chara_name];
        int x_length;
        // Position arguments start at index 1. The duration sits at x_length + 1 and the optional
        // wait mode at x_length + 2; for example, x_length = 4 puts duration at args[5].
        Vector2 vec = _registry.ArgsToPosition(args, 1, out x_length);

        if (args.Count <= x_length + 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string duration = args[x_length + 1];
        float t = 0;
        // On a parse failure TryParse leaves t at 0, and the tween still runs as an instant
        // change.
        if (!float.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out t))
        {
            Debug.LogError("duration<" + duration + "> is not bool");
        }

        // Scales toward vec over t seconds, starting from the current localScale.
        var tween = chara.transform.DOScale(vec, t);

        if (args.Count > x_length + 2)
        {
            // WaitかNoWait
            string name = args[x_length + 2];
            AdvSystemCustomize.WaitMode mode;
            // If parsing fails, mode holds the enum's default value and the comparison below still
            // runs.
            if (!System.Enum.TryParse(name, out mode))
            {
                Debug.LogError("[FadeOut] 引数2<" + name + ">はFadeModeに使えません");
            }

            // With Wait the command completes only when the tween ends. Otherwise, or when the
            // mode argument is absent, it returns at once while the tween plays on.
            if (mode == AdvSystemCustomize.WaitMode.Wait)
            {
                await tween.ToAsync();
            }
        }
    }

    /// <summary>
    /// Same argument layout and wait handling as TweenScale, but it animates localPosition relative
    /// to _objectParent.
    /// </summary>
    async UniTask _MoveCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:X座標指定形式
        // 2:指定X
        // 3,4:左から　FloatMoveならX座標の指定できない系
        // 2,3:左から　AbsoluteMoveならX座標の指定できない系

        var args = arg.args;

        if (args.Count < 3)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        var chara = _charactorInstanceMap[chara_name];

        int x_length;
        Vector2 vec = _registry.ArgsToPosition(args, 1, out x_length);

        if (args.Count <= x_length + 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string duration = args[x_length + 1];
        float t = 0;
        if (!float.TryParse(duration, NumberStyles.Float, CultureInfo.InvariantCulture, out t))
        {
            Debug.LogError("duration<" + duration + "> is not bool");
        }

        // DOLocalMove targets the local position, matching the localPosition that Create assigns.
        var tween = chara.transform.DOLocalMove(vec, t);

        if (args.Count > x_length + 2)
        {
            // WaitかNoWait
            string name = args[x_length + 2];
            AdvSystemCustomize.WaitMode mode;
            if (!System.Enum.TryParse(name, out mode))
            {
                Debug.LogError("[FadeOut] 引数2<" + name + ">はFadeModeに使えません");
            }

            if (mode == AdvSystemCustomize.WaitMode.Wait)
            {
                await tween.ToAsync();
            }
        }
    }

    async UniTask _CreateCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:Prefab名
        // 2:X座標指定形式
        // 3:指定X
        // 4:XType
        // 5,6:左から　FloatMoveならX座標の指定できない系
        // 3,4:左から　AbsoluteMoveならX座標の指定できない系

        var args = arg.args;

        // The count check covers name, prefab and the position format; further position arguments
        // are read by ArgsToPosition.
        if (args.Count < 3)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];
        var prefabName = args[1];
        // Compares against the prefab component's object name, so a script must use the asset's
        // name exactly.
        var prefab = _charactorPrefabList.Find(m => m.name == prefabName);
        if (prefab == null)
        {
            Debug.LogError("prefab<" + prefabName + ">は存在しません");
            return;
        }

        // Position arguments begin at index 2 here, because index 1 holds the prefab name.
        Vector2 vec = _registry.ArgsToPosition(args, 2);

        // The new instance is parented and positioned before any older holder of the same name is
        // destroyed.
        var chara = Instantiate(prefab, _objectParent);
        chara.transform.localPosition = vec;

        // Reusing an existing name destroys the old character and replaces the map entry with the
        // new instance.
        if (_charactorInstanceMap.ContainsKey(chara_name))
        {
            Destroy(_charactorInstanceMap[chara_name].gameObject);
        }

        _charactorInstanceMap[chara_name] = chara;

        // Keeps the map in step when a character's object is destroyed by anything other than
        // these commands. A newer character under the same name keeps its entry.
        chara.OnDestroyAsObservable().Subscribe(_ =>
        {
            if (_charactorInstanceMap.TryGetValue(chara_name, out var current) && current == chara)
            {
                _charactorInstanceMap.Remove(chara_name);
            }
        });
    }

    async UniTask _HideCommand(ICustomEventArgs arg)
    {
        // 0:名前

        var args = arg.args;

        if (args.Count < 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Greys the character to half brightness with alpha 1, which overwrites any alpha set by
        // SetAlpha.
        _charactorInstanceMap[chara_name].image.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
    }

    async UniTask _ShowCommand(ICustomEventArgs arg)
    {
        // 0:名前

        var args = arg.args;

        if (args.Count < 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Restores full white with alpha 1, undoing Hide, Focus dimming or SetColor.
        _charactorInstanceMap[chara_name].image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    async UniTask _FocusCommand(ICustomEventArgs arg)
    {
        // 0:名前

        var args = arg.args;

        if (args.Count < 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Dimming everyone first keeps the chosen character from being greyed after it is lit.
        _UnfocusAllCharactor();

        var chara = _charactorInstanceMap[chara_name];

        // Moving it to the last sibling makes a UI element draw on top of the others under the
        // same parent.
        chara.transform.SetAsLastSibling();
        chara.image.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    }

    async UniTask _UnfocusAllCommand(ICustomEventArgs arg)
    {
        _UnfocusAllCharactor();
    }

    async UniTask _ColorTweenCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:R
        // 2:G
        // 3:B
        // 4:A
        // 5:t

        var args = arg.args;
        // Needs name, four colour channels and a duration in seconds, for example "Alice 1 0.5 0.5
        // 1 0.3".
        if (args.Count < 6)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float times = 0;
        float r = 0;
        float g = 0;
        float b = 0;
        float a = 0;

        var chara_name = args[0];
        var arg_r = args[1];
        var arg_g = args[2];
        var arg_b = args[3];
        var arg_a = args[4];
        var arg_t = args[5];

        // Each failed parse logs and leaves its value at 0, so a bad channel tweens to 0.
        if (!float.TryParse(arg_r, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError("引数1<" + arg_r + ">は数字ではありません");
        }

        if (!float.TryParse(arg_g, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError("引数2<" + arg_g + ">は数字ではありません");
        }

        if (!float.TryParse(arg_b, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError("引数3<" + arg_b + ">は数字ではありません");
        }

        if (!float.TryParse(arg_a, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError("引数4<" + arg_a + ">は数字ではありません");
        }

        if (!float.TryParse(arg_t, NumberStyles.Float, CultureInfo.InvariantCulture, out times))
        {
            Debug.LogError("引数5<" + arg_t + ">は数字ではありません");
        }

        // The name is checked only after parsing, so parse errors are logged even for an unknown
        // character.
        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Awaiting the character's ColorTween means the command finishes when that tween does.
        await this._charactorInstanceMap[chara_name].ColorTween(r, g, b, a, times);
    }

    async UniTask _SetColorCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:R
        // 2:G
        // 3:B
        // 4:A

        var args = arg.args;
        if (args.Count < 5)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float r = 0;
        float g = 0;
        float b = 0;
        float a = 0;

        var chara_name = args[0];

        var arg_r = args[1];
        var arg_g = args[2];
        var arg_b = args[3];
        var arg_a = args[4];

        if (!float.TryParse(arg_r, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError("引数1<" + arg_r + ">は数字ではありません");
        }

        if (!float.TryParse(arg_g, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError("引数2<" + arg_g + ">は数字ではありません");
        }

        if (!float.TryParse(arg_b, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError("引数3<" + arg_b + ">は数字ではありません");
        }

        if (!float.TryParse(arg_a, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError("引数4<" + arg_a + ">は数字ではありません");
        }

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Applied immediately with no tween; "Alice 1 0.5 0.5 1" gives full red with half green
        // and blue.
        _charactorInstanceMap[chara_name].image.color = new Color(r, g, b, a);

    }

    async UniTask _SetAlphaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;

        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        float a = 0;

        var chara_name = args[0];

        var arg_a = args[1];

        // A failed parse leaves a at 0, so the character becomes fully transparent.
        if (!float.TryParse(arg_a, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError("引数2<" + arg_a + ">は数字ではありません");
        }

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        var chara = _charactorInstanceMap[chara_name];

        var col = chara.image.color;

        // Keeps RGB and swaps only alpha; after Hide, alpha 0.3 gives (0.5, 0.5, 0.5, 0.3).
        chara.image.color = new Color(col.r, col.g, col.b, a);
    }

    async UniTask _SetScaleCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:X座標指定形式
        // 2:指定X
        // 3:XType
        // 4,5:左から　FloatMoveならX座標の指定できない系
        // 2,3:左から　AbsoluteMoveならX座標の指定できない系

        // 4:Y座標指定形式
        // 5:指定Y
        // 6:YType
        // 7,8:左から　FloatMoveならX座標の指定できない系
        // 5,6:左から　AbsoluteMoveならX座標の指定できない系

        var args = arg.args;

        // Only the name and a position format are checked here; ArgsToPosition reads however many
        // scale arguments the format needs.
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        var chara = _charactorInstanceMap[chara_name];

        int x_length;
        Vector2 vec = _registry.ArgsToPosition(args, 1, out x_length);

        Debug.Log(vec);

        // Applied at once; TweenScale animates the same property.
        chara.transform.localScale = vec;
    }

    async UniTask _SetVisibleCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:visible

        var args = arg.args;

        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];
        var arg_visible = args[1];

        bool visible = true;

        // bool.TryParse matches "true" and "false" without regard to case. Any other text logs an
        // error and sets visible to false.
        if (!bool.TryParse(arg_visible, out visible))
        {
            Debug.LogError("visible<" + arg_visible + "> is not bool");
        }

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Only the Image stops rendering; the character stays in the map and still answers every
        // other command.
        _charactorInstanceMap[chara_name].image.enabled = visible;
    }

    async UniTask _DestroyCommand(ICustomEventArgs arg)
    {
        // 0:名前

        var args = arg.args;

        if (args.Count < 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string chara_name = args[0];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // Destroy is deferred, so the entry is removed now and the character's own OnDestroy
        // callback later finds nothing to remove.
        Destroy(_charactorInstanceMap[chara_name].gameObject);

        _charactorInstanceMap.Remove(chara_name);
    }

    async UniTask _SetEmotionCommand(ICustomEventArgs arg)
    {
        // 0:名前
        // 1:テクスチャ名

        var args = arg.args;

        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var chara_name = args[0];
        var arg_texture_name = args[1];

        if (!_charactorInstanceMap.ContainsKey(chara_name))
        {
            Debug.LogError("chara<" + chara_name + "> is not exist");
            return;
        }

        // The texture name goes unchecked to the character, which decides how an unknown name is
        // handled.
        _charactorInstanceMap[chara_name].SetEmotion(arg_texture_name);
    }

    void _UnfocusAllCharactor()
    {
        foreach (var i in _charactorInstanceMap)
        {
            // Every tracked character becomes half-grey with alpha 1; Focus relies on this before
            // it lights its target.
            i.Value.image.color = new Color(0.5f, 0.5f, 0.5f, 1.0f);
        }
    }
}
