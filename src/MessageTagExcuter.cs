/*
 * Registers eight message-window script tags with a TyranoExecuter: creating and targeting text
 * areas, writing messages, line and page breaks, click waits and clearing. All the tags act on one
 * target text area held by this component. SetTextArea and AddTextArea create areas through
 * _CreateTyranoTextArea and make the new area the target, while the other tags read, clear or
 * dispose that target. Each tag signals _onPassSubject when the script may advance. Some signal at
 * once, and others only after a mouse click or after the message has finished writing.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class MessageTagExcuter : MonoBehaviour
{
    [SerializeField]
    TyranoExecuter _tyranoExecuter;
    [SerializeField]
    GameObject _textAreaParent;
    [SerializeField]
    private TextArea _textAreaPrefab;
    /// <summary>
    /// 現在操作の対象とするテキストエリア
    /// </summary>
    TextArea _targetTextArea;
    /// クリック:l
    /// 改行:r
    /// 改ページ:p
    /// 表示クリア:cm
    /// テキストエリア削除:ct
    /// メッセージエリア変更:SetTextArea
    /// メッセージエリア追加:AddTextArea
    /// メッセージ出力:message
    [SerializeField]
    private ClickWaitTag _clickWaitTag;
    [SerializeField]
    private NewLineTag _newLineTag;
    [SerializeField]
    private NewPageTag _newPageTag;
    [SerializeField]
    private ClearMessageTag _clearMessageTag;
    [SerializeField]
    private ClearTextAreaTag _clearTextAreaTag;
    [SerializeField]
    private SetMessageTag _setMessageTag;
    [SerializeField]
    private AddMessageTag _addMessageTag;
    [SerializeField]
    MessageTag _messageTag;
    /// <summary>
    /// Holds the destroy-hook subscriptions made for each created area. It is disposed in
    /// OnDestroy, so no hook outlives this component.
    /// </summary>
    CompositeDisposable _disposable { get; } = new CompositeDisposable();

    /// <summary>
    /// All tags are built in the constructor, with this component as executer, before Awake
    /// registers them.
    /// </summary>
    public MessageTagExcuter()
    {
        _clickWaitTag = new ClickWaitTag(this);
        _newLineTag = new NewLineTag(this);
        _newPageTag = new NewPageTag(this);
        _clearMessageTag = new ClearMessageTag(this);
        _clearTextAreaTag = new ClearTextAreaTag(this);
        _setMessageTag = new SetMessageTag(this);
        _addMessageTag = new AddMessageTag(this);
        _messageTag = new MessageTag(this);
    }

    void Awake()
    {
        if (_textAreaPrefab == null)
        {
            Debug.LogError("textAreaPrefab is not found");
        }

        if (_tyranoExecuter == null)
        {
            Debug.LogWarning("TyranoExecuter is not found.\ndo auto search component.");
            var targetObject = GameObject.Find("TyranoExecuter");
            if (targetObject == null)
            {
                Debug.LogError("TyranoExecuter is not found");
            }

            _tyranoExecuter = targetObject.GetComponent<TyranoExecuter>();
            if (_tyranoExecuter == null)
            {
                Debug.LogError("TyranoExecuter is not found");
            }
        }





        // Without a parent set in the Inspector, new areas are placed under this component's own
        // GameObject.
        if (_textAreaParent == null)
        {
            _textAreaParent = this.gameObject;
        }




        //クリック
        _tyranoExecuter.AddTag(_clickWaitTag);
        //改行
        _tyranoExecuter.AddTag(_newLineTag);
        //改ページ,メッセージを削除する
        _tyranoExecuter.AddTag(_newPageTag);
        //表示クリア,メッセージを削除する
        _tyranoExecuter.AddTag(_clearMessageTag);

        //テキストエリア削除
        _tyranoExecuter.AddTag(_clearTextAreaTag);
        //タグ作成
        _tyranoExecuter.AddTag(_setMessageTag);
        //タグ追加
        _tyranoExecuter.AddTag(_addMessageTag);
        //メッセージタグ
        _tyranoExecuter.AddTag(_messageTag);
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {
        _disposable.Dispose();
    }

    /// <summary>
    /// Tyranoのテキストエリアを生成すし、引数のnameで定義済みのインスタンスマップに格納する
    /// また、このテキストエリアの生存をターゲットとする
    /// </summary>
    TextArea _CreateTyranoTextArea(string name)
    {
        var textArea = Instantiate(_textAreaPrefab, _textAreaParent.transform);

        if (!String.IsNullOrEmpty(name))
        {
            // A repeated name overwrites the older map entry. When the older area is destroyed,
            // its hook leaves the name to the new area.
            _tyranoExecuter.definedInstanceMap[name] = textArea;
            textArea.OnDestroyAsObservable().Subscribe(_ =>
            {
                if (_tyranoExecuter.definedInstanceMap.TryGetValue(name, out var current) && ReferenceEquals(current, textArea))
                {
                    _tyranoExecuter.definedInstanceMap.Remove(name);
                }
            })
                .AddTo(_disposable);
        }

        // This hook runs for named and unnamed areas alike and clears the target only if it is
        // still this area. Destroying an area that has already been replaced as target therefore
        // leaves the newer target alone.
        textArea.OnDestroyAsObservable().Subscribe(_ =>
        {
            if (_targetTextArea != textArea)
            {
                return;
            }
            _targetTextArea = null;
        })
            .AddTo(_disposable);

        return textArea;
    }

    /// <summary>
    /// クリック待ち：l
    /// </summary>
    [Serializable]
    class ClickWaitTag : ExcutableTagBase<MessageTagExcuter>
    {
        public ClickWaitTag(MessageTagExcuter executer) : base(executer, "l") { }

        public override void Execute(List<string> argments, string name)
        {
            // Polls the left mouse button each frame. Where and First let through only the first
            // frame it goes down, and that single event lets the script continue.
            this.ObserveEveryValueChanged(_ => Input.GetMouseButtonDown(0))
                .Where(push => push)
                .First()
                .Subscribe(_ => _onPassSubject.OnNext(Unit.Default));
        }
    }

    /// <summary>
    /// 改行：r
    /// </summary>
    [Serializable]
    class NewLineTag : ExcutableTagBase<MessageTagExcuter>
    {
        public NewLineTag(MessageTagExcuter executer) : base(executer, "r") { }

        public override void Execute(List<string> argments, string name)
        {
            // With no target text area there is no line to break, and the tag passes.
            if (_executer._targetTextArea != null)
            {
                _executer._targetTextArea.AddNewLine();
            }
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// 改ページ：p
    /// </summary>
    [Serializable]
    class NewPageTag : ExcutableTagBase<MessageTagExcuter>
    {
        public NewPageTag(MessageTagExcuter executer) : base(executer, "p") { }

        public override void Execute(List<string> argments, string name)
        {
            // The same single-click wait as the l tag, but the target's text is cleared before the
            // script continues, so the next message starts on an empty page.
            this.ObserveEveryValueChanged(_ => Input.GetMouseButtonDown(0))
                .Where(push => push)
                .First()
                .Subscribe(_ =>
                {
                    if (_executer._targetTextArea != null)
                    {
                        _executer._targetTextArea.ClearMessage();
                    }
                    _onPassSubject.OnNext(Unit.Default);
                });
        }
    }

    /// <summary>
    /// テキストエリアをクリアする：ct
    /// </summary>
    [Serializable]
    class ClearTextAreaTag : ExcutableTagBase<MessageTagExcuter>
    {
        public ClearTextAreaTag(MessageTagExcuter executer) : base(executer, "ct") { }

        public override void Execute(List<string> argments, string name)
        {
            // Clears the target's text at once, without waiting for a click, and the area itself
            // stays.
            if (_executer._targetTextArea != null)
            {
                _executer._targetTextArea.ClearMessage();
            }
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// テキストエリアを破棄する：cm
    /// </summary>
    [Serializable]
    class ClearMessageTag : ExcutableTagBase<MessageTagExcuter>
    {
        public ClearMessageTag(MessageTagExcuter executer) : base(executer, "cm") { }

        public override void Execute(List<string> argments, string name)
        {
            // Every TextArea in the instance map is disposed. ToList copies the matching entries
            // first, so the map can change while they are disposed.
            _executer._tyranoExecuter.definedInstanceMap
                .Where(element => element.Value is TextArea)
                .ToList()
                .ForEach(element => element.Value.Dispose());

            // The target is disposed separately because an area created without a name has no map
            // entry.
            if (_executer._targetTextArea != null)
            {
                _executer._targetTextArea.Dispose();
            }
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// テキストエリアを作成し、対象とする：SetTextArea
    /// </summary>
    [Serializable]
    class SetMessageTag : ExcutableTagBase<MessageTagExcuter>
    {
        [SerializeField]
        TextAreaSettingElement _defaultTextAreaSetting;
        [SerializeField]
        Vector2 _defaultPosition;

        public SetMessageTag(MessageTagExcuter executer) : base(executer, "SetTextArea") { }

        public override void Execute(List<string> argments, string name)
        {
            //法則のチェック
            // Argment0 = textAreaName
            // Argment1 = position

            string textAreaName = string.Empty;
            string posKey = string.Empty;

            // Inspector defaults stand in for each argument that is missing or unknown, and an
            // area is created in every case. For example, ["main","bottom"] with "main" in the
            // setting list but "bottom" undeclared uses the "main" setting at _defaultPosition.
            TextAreaSettingElement textAreaSetting = _defaultTextAreaSetting;
            Vector2 pos = _defaultPosition;

            if (argments.Count < 2)
            {
                Debug.LogError($"[{tag}] 引数が足りません");
            }
            else
            {
                textAreaName = argments[0];
                posKey = argments[1];
                var setting = _executer._tyranoExecuter.textAreaSetting.textAreaList
                    .Where(element => element.name == textAreaName)
                    .FirstOrDefault();
                if (setting == null)
                {
                    Debug.LogError($"[{tag}] 引数1<{textAreaName}>のテキストエリアは見つかりませんでした");
                }
                else
                {
                    textAreaSetting = setting;
                }

                if (!_executer._tyranoExecuter.definedPositionMap.ContainsKey(posKey))
                {
                    Debug.LogError($"[{tag}] 引数2<{posKey}>の座標は宣言されていません");
                }
                else
                {
                    pos = _executer._tyranoExecuter.definedPositionMap[posKey];
                }
            }

            // The new area is created and mapped before the old target is disposed. If both share
            // a name, the old area's destroy hook finds the new entry and leaves it.
            var textArea = _executer._CreateTyranoTextArea(name);
            textArea.textAreaSetting = textAreaSetting;
            textArea.rectTransform.localPosition = pos;
            // Unity's bool conversion also treats an already destroyed target as absent, so only a
            // live area is disposed.
            if (_executer._targetTextArea)
            {
                _executer._targetTextArea.Dispose();
            }
            _executer._targetTextArea = textArea;
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// テキストエリアを作成し、対象とする：AddTextArea
    /// </summary>
    [Serializable]
    class AddMessageTag : ExcutableTagBase<MessageTagExcuter>
    {
        [SerializeField]
        TextAreaSettingElement _defaultTextAreaSetting;
        [SerializeField]
        Vector2 _defaultPosition;

        public AddMessageTag(MessageTagExcuter executer) : base(executer, "AddTextArea") { }

        public override void Execute(List<string> argments, string name)
        {
            //法則のチェック
            // Argment0 = textAreaName
            // Argment1 = Position
            string textAreaName = string.Empty;
            string posKey = string.Empty;
            TextAreaSettingElement textAreaSetting = _defaultTextAreaSetting;
            Vector2 pos = _defaultPosition;

            if (argments.Count < 2)
            {
                Debug.LogError($"[{tag}] 引数が足りません");
            }
            else
            {
                textAreaName = argments[0];
                posKey = argments[1];
                var setting = _executer._tyranoExecuter.textAreaSetting.textAreaList
                    .Where(element => element.name == textAreaName)
                    .FirstOrDefault();
                if (setting == null)
                {
                    Debug.LogError($"[{tag}] 引数1<{textAreaName}>のテキストエリアは見つかりませんでした");
                }
                else
                {
                    textAreaSetting = setting;
                }

                // As in SetTextArea, an undeclared position is logged and the default is kept.
                if (!_executer._tyranoExecuter.definedPositionMap.ContainsKey(posKey))
                {
                    Debug.LogError($"[{tag}] 引数2<{posKey}>の座標は宣言されていません");
                }
                else
                {
                    var targetPosition = _executer._tyranoExecuter.definedPositionMap[posKey];
                    pos = targetPosition;
                }
            }

            // Created through the same helper as in SetTextArea, so name mapping and destroy hooks
            // behave alike.
            var textArea = _executer._CreateTyranoTextArea(name);
            textArea.textAreaSetting = textAreaSetting;
            textArea.rectTransform.localPosition = pos;
            // Unlike SetTextArea, the current target is kept on screen beside the new area.
            _executer._targetTextArea = textArea;

            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// メッセージを出力する：message
    /// </summary>
    [Serializable]
    class MessageTag : ExcutableTagBase<MessageTagExcuter>
    {
        [SerializeField]
        float _defaultWriteTime = 0.02f;

        public MessageTag(MessageTagExcuter executer) : base(executer, "message") { }

        public override void Execute(List<string> argments, string name)
        {
            //法則のチェック
            // Argment0 = message
            // Argment1 = writeTime
            if (argments.Count < 1)
            {
                Debug.LogError($"[message] 引数が少なすぎます");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            var message = argments[0];

            // Without a target, the message is dropped with a log and the script moves on.
            if (_executer._targetTextArea == null)
            {
                Debug.LogError($"[message] <{message}> のメッセージターゲットが指定されていません");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }


            var writeTime = _defaultWriteTime;
            if (argments.Count > 1)
            {
                var writeTimeString = argments[1];
                // On a failed parse TryParse leaves writeTime at 0, so the log shows 0 and the red
                // error text is written with that time. For example, ["Hello","fast"] writes the
                // error markup instead of "Hello".
                if (!float.TryParse(writeTimeString, NumberStyles.Float, CultureInfo.InvariantCulture, out writeTime))
                {
                    Debug.LogError($"[{tag}] <{writeTimeString}>の第一引数 writeTime<{writeTime.ToString()}> は数値である必要があります");
                    message = $"<color=#ff0000> [message Error!!] </color>";
                }
            }

            // The pass signal is sent only when the area reports that writing has ended, so later
            // tags wait for the whole message.
            _executer._targetTextArea.WriteMessage(message, writeTime).onEndWriteAsObservable.Subscribe(_ =>
            {
                _onPassSubject.OnNext(Unit.Default);
            });
        }
    }
}
