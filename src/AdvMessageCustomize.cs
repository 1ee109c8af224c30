/*
 * Registers handlers for message-window script commands on an AdvExecuter, and manages named text
 * areas created from a prefab list under one parent transform. Create commands instantiate prefabs
 * into a string-keyed dictionary. Most other commands look up an area by their first argument and
 * change its transform, colour, visibility, write speed or prefab. One area at a time can be
 * current, and the text commands (message, new line, waits, clear) act only on it through its
 * writer and text component. When the executer signals its end, every area is destroyed and the
 * dictionary is emptied, once.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Async;
using Sigh;


public class AdvMessageCustomize : MonoBehaviour, IAdvCustomize
{
    /// <summary>
    /// The area that text commands act on; null means nothing is selected, and those commands then
    /// log or return. It is reset to null when this area is destroyed or faded out by id or as the
    /// current one.
    /// </summary>
    private TextAreaExecuter _currentTextAreaExecuter;
    /// <summary>
    /// Maps script ids to live instances, one per id; creating with an existing id destroys the old
    /// instance and replaces the entry.
    /// </summary>
    private Dictionary<string, TextAreaExecuter> _textAreaInstanceMap = new Dictionary<string, TextAreaExecuter>();
    [SerializeField]
    private List<TextAreaExecuter> _prefabList = new List<TextAreaExecuter>();
    /// <summary>
    /// Null when no area is current, so callers test _isCurrentSelect before using it.
    /// </summary>
    private ADVTextWriter _textWriter { get => _currentTextAreaExecuter == null ? null : _currentTextAreaExecuter.advText.textWriter; }
    private Text _currentTextUI { get => _currentTextAreaExecuter == null ? null : _currentTextAreaExecuter.advText.textUI; }
    private bool _isCurrentSelect { get => _currentTextAreaExecuter != null; }
    /// <summary>
    /// Holds the end-of-run subscription made in Awake, so destroying the component also ends it.
    /// </summary>
    private CompositeDisposable _disposables { get; } = new CompositeDisposable();

    [SerializeField]
    private Transform _objectParent;

    [SerializeField]
    private AdvExecuter _executer;

    [SerializeField]
    private AdvRegistryCustomize _registry;

    [SerializeField]
    private float _unfocusScale = 0.8f;

    /// <summary>
    /// Duration shared by the focus and unfocus scale tweens.
    /// </summary>
    [SerializeField]
    private float _scaleDuration = 0.2f;

    /// <summary>
    /// Write time given to each newly created area; ChangeTextArea copies the old area's value
    /// instead.
    /// </summary>
    [SerializeField]
    private float _defaultWriteTime = 0.03f;

    /// <summary>
    /// The checks only log, and command registration below runs whatever they find.
    /// </summary>
    void Awake()
    {
        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }
        if (_registry == null)
        {
            Debug.LogError("_registry is not valid");
        }
        if (_objectParent == null)
        {
            Debug.LogError("_objectParent is not valid");
        }

        // Each entry binds a script command name to a handler. "Message" and "Default" share one
        // handler, and assigning by index replaces any handler already stored under the same name.
        _executer.commandMap["Message"] = _MessageCommand;
        _executer.commandMap["Default"] = _MessageCommand;
        _executer.commandMap["r"] = _NewLineCommand;
        _executer.commandMap["l"] = _NextWaitCommand;
        _executer.commandMap["p"] = _NextPageWaitCommand;
        _executer.commandMap["lr"] = _NewLineAndNextCommand;
        _executer.commandMap["cm"] = _ClearMessageCommand;
        _executer.commandMap["Message.Create"] = _CreateTextAreaCommand;
        _executer.commandMap["Message.CreateAndFocus"] = _CreateAndFocusTextAreaCommand;
        _executer.commandMap["Message.UnfocusAll"] = _UnfocusAllTextAreaCommand;
        _executer.commandMap["Message.Focus"] = _FocusTextAreaCommand;
        _executer.commandMap["Message.Destroy"] = _DestroyTextAreaCommand;
        _executer.commandMap["Message.FadeDestroy"] = _FadeDestroyTextAreaCommand;
        _executer.commandMap["Message.TweenScale"] = _TweenScaleCommand;
        _executer.commandMap["Message.SetScale"] = _SetScaleCommand;
        _executer.commandMap["Message.TweenColor"] = _ColorTweenCommand;
        _executer.commandMap["Message.SetColor"] = _SetColorCommand;
        _executer.commandMap["Message.ChangeTextArea"] = _ChangeTextAreaCommand;
        _executer.commandMap["Message.SetPosition"] = _SetPositionCommand;
        _executer.commandMap["Message.Visible"] = _VisibleCommand;
        _executer.commandMap["Message.SetWriteTime"] = _SetWriteTimeCommand;
        _executer.commandMap["Message.Layer"] = _LayerCommand;
        _executer.commandMap["Message.DestroyAll"] = _DestroyAllCommand;

        // Declared before assignment so the lambda can dispose its own subscription; the cleanup
        // therefore runs on the first end signal only.
        IDisposable disposable = null;
        disposable = _executer.onEndAsObservable.Subscribe(_ =>
        {
            foreach (var item in _textAreaInstanceMap)
            {
                Destroy(item.Value.gameObject);
            }
            _textAreaInstanceMap.Clear();
            disposable.Dispose();
        });
        _disposables.Add(disposable);
    }

    void OnDestroy()
    {
        _disposables.Dispose();
    }

    /// <summary>
    /// Destroys every area and empties the dictionary, but leaves the current-area reference
    /// untouched.
    /// </summary>
    private async UniTask _DestroyAllCommand(ICustomEventArgs arg)
    {
        foreach (var item in _textAreaInstanceMap)
        {
            Destroy(item.Value.gameObject);
        }
        _textAreaInstanceMap.Clear();
    }

    /// <summary>
    /// Arguments are an id, then position values from index 1 read by the registry; the position is
    /// read before the id is checked.
    /// </summary>
    private async UniTask _SetPositionCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string id = args[0];
        var pos = _registry.ArgsToPosition(args, 1);

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }

        var textArea = _textAreaInstanceMap[id];

        textArea.transform.localPosition = pos;
    }

    /// <summary>
    /// Arguments are an id and a number that is floored to a sibling index, so "2.7" gives index 2.
    /// A failed TryParse writes 0 to its out value, so a non-number puts the area first, behind its
    /// siblings.
    /// </summary>
    private async UniTask _LayerCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string id = args[0];
        string layerString = args[1];

        float layer = 0;
        if (!float.TryParse(layerString, NumberStyles.Float, CultureInfo.InvariantCulture, out layer))
        {
            Debug.LogError($"layer<{layerString}> is not number");
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }

        var textArea = _textAreaInstanceMap[id];

        textArea.transform.SetSiblingIndex(Mathf.FloorToInt(layer));
    }

    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any case. On failure it writes false, so an
    /// unreadable value hides the area instead of leaving it as it was.
    /// </summary>
    private async UniTask _VisibleCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string id = args[0];
        string visibleString = args[1];

        bool visible = true;
        if (!bool.TryParse(visibleString, out visible))
        {
            Debug.LogError($"visible<{visibleString}> is not number");
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }

        _textAreaInstanceMap[id].visible = visible;
    }

    /// <summary>
    /// The scale is applied to x and y, with z kept at 1. The initial 1 does not survive a failed
    /// parse, because TryParse writes 0, which shrinks the area to nothing.
    /// </summary>
    private async UniTask _SetScaleCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string id = args[0];
        string scaleString = args[1];

        float scale = 1;
        if (!float.TryParse(scaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
        {
            Debug.LogError($"scale<{scaleString}> is not number");
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }

        var textArea = _textAreaInstanceMap[id];

        textArea.transform.localScale = new Vector3(scale, scale, 1);
    }

    /// <summary>
    /// Arguments are an id, a target scale, a duration and an optional ease name matched
    /// case-sensitively against DOTween's Ease names. A failed Enum.TryParse leaves the enum's
    /// default value, not Linear.
    /// </summary>
    private async UniTask _TweenScaleCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 3)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string id = args[0];
        string scaleString = args[1];

        float scale = 1;
        if (!float.TryParse(scaleString, NumberStyles.Float, CultureInfo.InvariantCulture, out scale))
        {
            Debug.LogError($"scale<{scaleString}> is not number");
        }

        string durationString = args[2];

        float duration = 0;
        if (!float.TryParse(durationString, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError($"duration<{durationString}> is not number");
        }

        Ease easeType = Ease.Linear;

        if (args.Count > 3)
        {
            string easeString = args[3];
            if (!Enum.TryParse(easeString, out easeType))
            {
                Debug.LogError($"ease<{easeString}> is not vald");
            }
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }

        var textArea = _textAreaInstanceMap[id];

        // The command waits for the tween to finish, so the script pauses for the full duration.
        await textArea.transform.DOScale(scale, duration).SetEase(easeType).AddTo(textArea).ToAsync();
    }

    /// <summary>
    /// Arguments are an id, r, g, b and a as Unity colour components (normally 0 to 1), then a
    /// duration. For example, "1 1 1 0 0.5" fades the backing to transparent white over half a
    /// second. Any component that fails to parse becomes 0.
    /// </summary>
    private async UniTask _ColorTweenCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 6)
        {
            Debug.LogError("ArgumentException");
            return;
        }
        float r = 0, g = 0, b = 0, a = 0, duration = 0;

        string id = args[0];
        string rArg = args[1];
        string gArg = args[2];
        string bArg = args[3];
        string aArg = args[4];
        string durationArg = args[5];


        if (!float.TryParse(rArg, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError($"引数1<{rArg}>は数字ではありません");
        }
        if (!float.TryParse(gArg, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError($"引数2<{gArg}>は数字ではありません");
        }
        if (!float.TryParse(bArg, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError($"引数3<{bArg}>は数字ではありません");
        }
        if (!float.TryParse(aArg, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError($"引数4<{aArg}>は数字ではありません");
        }
        if (!float.TryParse(durationArg, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError($"引数5<{durationArg}>は数字ではありません");
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }
        var textArea = _textAreaInstanceMap[id];

        await textArea.backImage.DOColor(new Color(r, g, b, a), duration).AddTo(textArea).ToAsync();
    }

    /// <summary>
    /// Unlike the colour and scale commands, a non-number here returns without changing anything.
    /// </summary>
    private async UniTask _SetWriteTimeCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }


        string id = args[0];
        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"TextArea <{id}>は存在しません");
            return;
        }

        string writeTimeArg = args[1];
        float writeTime;
        if (!float.TryParse(writeTimeArg, NumberStyles.Float, CultureInfo.InvariantCulture, out writeTime))
        {
            Debug.LogError($"writeTime<{writeTimeArg}>is not float");
            return;
        }

        _textAreaInstanceMap[id].advText.textWriter.writeTime = writeTime;
    }

    /// <summary>
    /// Same arguments as TweenColor without the duration; the colour is set at once, and components
    /// that fail to parse become 0.
    /// </summary>
    private async UniTask _SetColorCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 5)
        {
            Debug.LogError("ArgumentException");
            return;
        }
        float r = 0, g = 0, b = 0, a = 0;

        string id = args[0];
        string rArg = args[1];
        string gArg = args[2];
        string bArg = args[3];
        string aArg = args[4];


        if (!float.TryParse(rArg, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError($"引数1<{rArg}>は数字ではありません");
        }
        if (!float.TryParse(gArg, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError($"引数2<{gArg}>は数字ではありません");
        }
        if (!float.TryParse(bArg, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError($"引数3<{bArg}>は数字ではありません");
        }
        if (!float.TryParse(aArg, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError($"引数4<{aArg}>は数字ではありません");
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"textArea<{id}> is not exist");
            return;
        }
        var textArea = _textAreaInstanceMap[id];

        textArea.backImage.color = new Color(r, g, b, a);
    }


    /// <summary>
    /// The area is removed from the dictionary and unselected before the fade, so its id can be
    /// reused at once and later commands cannot find it while it fades. The fade time defaults to
    /// 0.3 s; an unreadable value becomes 0.
    /// </summary>
    private async UniTask _FadeDestroyTextAreaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string id = args[0];

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"[FadeDestroyTextArea] TextArea <{id}>は存在しません");
            return;
        }

        var textArea = _textAreaInstanceMap[id];
        float fadeTime = 0.3f;
        if (args.Count > 1)
        {
            string fadeTimeArg = args[1];
            if (!float.TryParse(fadeTimeArg, NumberStyles.Float, CultureInfo.InvariantCulture, out fadeTime))
            {
                Debug.LogError($"[FadeDestroyTextArea] 引数1 <{fadeTimeArg}>は数字ではありません");
            }
        }

        _textAreaInstanceMap.Remove(id);
        if (_currentTextAreaExecuter == textArea)
        {
            _currentTextAreaExecuter = null;
        }

        // Awaited, so the script waits for the fade before the object is destroyed.
        await textArea.DoAlpha(0, fadeTime).AddTo(textArea).ToAsync();
        Destroy(textArea.gameObject);
    }

    /// <summary>
    /// With an id, destroys that area; with no arguments, destroys the current one. Both paths then
    /// drop any dictionary entry and current reference that point to it.
    /// </summary>
    private async UniTask _DestroyTextAreaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        TextAreaExecuter textArea = null;
        if (args.Count >= 1)
        {
            string id = args[0];
            if (!_textAreaInstanceMap.ContainsKey(id))
            {
                Debug.LogError($"[DestroyTextArea] TextArea <{id}>は存在しません");
                return;
            }

            textArea = _textAreaInstanceMap[id];

        }
        else
        {
            if (!_isCurrentSelect)
            {
                Debug.Log("selected message window is none");
                return;
            }

            textArea = _currentTextAreaExecuter;
        }

        // With no id given, the key is looked up by value. An area whose id a later create took is
        // no longer in the dictionary, so there is no key to remove.
        string removeKey = _textAreaInstanceMap.Where(m => m.Value == textArea).Select(m => m.Key).FirstOrDefault();
        if (removeKey != null)
        {
            _textAreaInstanceMap.Remove(removeKey);
        }
        if (_currentTextAreaExecuter == textArea)
        {
            _currentTextAreaExecuter = null;
        }
        Destroy(textArea.gameObject);
    }

    /// <summary>
    /// All areas are greyed and shrunk first, the target included. The target then gets a white
    /// backing, is moved last among its siblings, and tweens back to scale 1. The tween is not
    /// awaited, so the command returns while it runs.
    /// </summary>
    private async UniTask _FocusTextAreaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError("[FocusTextArea] ArgumentException");
            return;
        }

        string id = args[0];

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"[FocusTextArea] TextArea <{id}>は存在しません");
            return;
        }

        _UnfocusAllTextArea();

        _currentTextAreaExecuter = _textAreaInstanceMap[id];
        _currentTextAreaExecuter.transform.SetAsLastSibling();

        _currentTextAreaExecuter.backImage.color = new Color(1, 1, 1);

        _currentTextAreaExecuter.transform.DOScale(1, _scaleDuration).AddTo(_currentTextAreaExecuter);

    }

    /// <summary>
    /// Only greys and shrinks; the current area stays selected, so text commands still write to it.
    /// </summary>
    private async UniTask _UnfocusAllTextAreaCommand(ICustomEventArgs arg)
    {
        _UnfocusAllTextArea();
    }

    /// <summary>
    /// Unfocusing runs before creation, so the new area keeps its prefab colour and scale instead
    /// of being greyed, and it becomes current without a focus tween.
    /// </summary>
    private async UniTask _CreateAndFocusTextAreaCommand(ICustomEventArgs arg)
    {
        _UnfocusAllTextArea();
        await _CreateTextAreaCommand(arg);

        // If creation failed on bad arguments or a missing prefab, nothing is focused.
        if (arg.args.Count < 3 || !_textAreaInstanceMap.ContainsKey(arg.args[0]))
        {
            return;
        }
        _currentTextAreaExecuter = _textAreaInstanceMap[arg.args[0]];
    }

    /// <summary>
    /// Arguments are an id, a prefab name and position values from index 2; the new area starts
    /// with _defaultWriteTime.
    /// </summary>
    private async UniTask _CreateTextAreaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 3)
        {
            Debug.LogError("[CreateTextArea] ArgumentException");
            return;
        }
        string id = args[0];
        string prefabName = args[1];
        var pos = _registry.ArgsToPosition(args, 2);

        var prefab = _prefabList.Find(m => m.name == prefabName);
        if (prefab == null)
        {
            Debug.LogError($"prefab<{prefabName}>is not found");
            return;
        }

        // Instantiated under the shared parent before the id is checked for reuse, so a replaced
        // area is destroyed only after its successor exists.
        var instance = UnityEngine.Object.Instantiate(prefab, _objectParent);
        instance.transform.localPosition = pos;
        instance.advText.textWriter.writeTime = _defaultWriteTime;
        // Reusing an id destroys the old instance and replaces the dictionary entry.
        if (_textAreaInstanceMap.ContainsKey(id))
        {
            Destroy(_textAreaInstanceMap[id].gameObject);
        }
        _textAreaInstanceMap[id] = instance;
    }

    /// <summary>
    /// Arguments are the text and an optional write time used for this message only. The
    /// end-of-write listener is set up before writing starts. The writer is given the area's
    /// existing text, and a frame passes before input is watched. Each time the advance input turns
    /// true, the writing is skipped ahead. The command then waits for the end event and restores
    /// the previous write time.
    /// </summary>
    private async UniTask _MessageCommand(ICustomEventArgs arg)
    {
        if (!_isCurrentSelect || arg.args.Count < 1)
        {
            Debug.Log("selected message window is none");
            return;
        }

        bool isDone = false;
        CompositeDisposable disposables = new CompositeDisposable();
        // First() means only one end-of-write event is handled, and the flag set here is what
        // WaitUntil below polls.
        _textWriter.onEndWriteAsObservable.First().Subscribe(_ =>
        {
            isDone = true;
        }).AddTo(disposables);


        float lastWriteTime = _textWriter.writeTime;

        //orverride text area characters write speed time
        if (arg.args.Count >= 2)
        {
            var writeTimeArg = arg.args[1];
            float writeTime = 0f;
            if (!float.TryParse(writeTimeArg, NumberStyles.Float, CultureInfo.InvariantCulture, out writeTime))
            {
                Debug.LogError($"setWriteTime<{writeTimeArg}>is not float");
            }
            // When parsing fails, TryParse has already written 0, and that 0 is still applied as
            // the write time.
            _textWriter.writeTime = writeTime;
        }

        _textWriter.WriteAsync(arg.args[0], _currentTextUI.text).Forget();
        await UniTask.DelayFrame(1);

        // ObserveEveryValueChanged emits the current value when subscribed, so input that is
        // already true at that moment causes an immediate skip.
        this.ObserveEveryValueChanged(_ => arg.isNextTextGetter())
        .Where(isNext => isNext)
        .Subscribe(isNext => _textWriter.Skip())
        .AddTo(disposables);

        await UniTask.WaitUntil(() => isDone);
        // Restores the write time from before the message, so an override lasts only for this
        // message.
        _textWriter.writeTime = lastWriteTime;
        disposables.Dispose();
    }

    private async UniTask _NewLineCommand(ICustomEventArgs arg)
    {
        if (!_isCurrentSelect)
        {
            Debug.Log("selected message window is none");
            return;
        }
        // Appends straight to the text component without going through the writer, so the line
        // break appears at once.
        _currentTextUI.text += "\n";
    }

    private async UniTask _NextWaitCommand(ICustomEventArgs arg)
    {
        // Polled once per frame; ends when the advance input is true or the executer is quitting.
        // It does not need a current area.
        await UniTask.WaitUntil(() => arg.isNextTextGetter() || _executer.isQuit);
    }

    /// <summary>
    /// Waits for advance input, then clears the current area's text; with no current area it
    /// returns at once without waiting.
    /// </summary>
    private async UniTask _NextPageWaitCommand(ICustomEventArgs arg)
    {
        if (!_isCurrentSelect)
        {
            Debug.Log("selected message window is none");
            return;
        }
        await _NextWaitCommand(arg);
        await _ClearMessageCommand(arg);
    }

    /// <summary>
    /// The wait has no selection check, so with no current area it still waits for input, then the
    /// new-line step logs and returns.
    /// </summary>
    private async UniTask _NewLineAndNextCommand(ICustomEventArgs arg)
    {
        await _NextWaitCommand(arg);
        await _NewLineCommand(arg);
    }

    /// <summary>
    /// Silently does nothing when no area is current.
    /// </summary>
    private async UniTask _ClearMessageCommand(ICustomEventArgs arg)
    {
        if (_currentTextUI == null)
        {
            return;
        }
        _currentTextUI.text = "";
    }

    /// <summary>
    /// Arguments are an id and a prefab name. The replacement copies position, scale, backing
    /// colour, text and write time from the old area, but not its sibling order or visibility.
    /// </summary>
    private async UniTask _ChangeTextAreaCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError("ArgumentException");
            return;
        }
        string id = args[0];
        string prefabName = args[1];

        var prefab = _prefabList.Find(m => m.name == prefabName);
        if (prefab == null)
        {
            Debug.LogError($"prefab<{prefabName}>is not found");
            return;
        }

        if (!_textAreaInstanceMap.ContainsKey(id))
        {
            Debug.LogError($"TextArea <{id}>は存在しません");
            return;
        }

        var beforeTextArea = _textAreaInstanceMap[id];

        var newInstance = UnityEngine.Object.Instantiate(prefab, _objectParent);
        newInstance.transform.localPosition = beforeTextArea.transform.localPosition;
        newInstance.transform.localScale = beforeTextArea.transform.localScale;


        newInstance.backImage.color = beforeTextArea.backImage.color;
        newInstance.advText.textUI.text = beforeTextArea.advText.textUI.text;
        newInstance.advText.textWriter.writeTime = beforeTextArea.advText.textWriter.writeTime;

        // The current reference moves to the new instance, so text commands carry on in the
        // replacement window.
        if (_currentTextAreaExecuter == beforeTextArea)
        {
            _currentTextAreaExecuter = newInstance;
        }
        Destroy(beforeTextArea.gameObject);
        _textAreaInstanceMap[id] = newInstance;
    }

    /// <summary>
    /// Greys every backing to 0.5 and tweens every area to _unfocusScale without waiting; the
    /// current-area reference is not changed.
    /// </summary>
    private void _UnfocusAllTextArea()
    {
        foreach (var item in _textAreaInstanceMap)
        {
            var textArea = item.Value;
            textArea.backImage.color = new Color(0.5f, 0.5f, 0.5f);
            textArea.transform.DOScale(_unfocusScale, _scaleDuration).AddTo(textArea);
        }
    }
}
