/*
 * Registers two script tags with a TyranoExecuter for on-screen buttons. One instantiates a button
 * prefab with a named sprite at a named position and stores it under a variable name; the other
 * waits until any of several stored buttons is clicked. The buttons are shared through the
 * executer's definedInstanceMap, so SetButton must run for each name before WaitButtonPush refers
 * to it. The clicked button's name is written to definedStringMap under "pushedButton" for later
 * script steps to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

public class ButtonTagExcuter : MonoBehaviour
{
    [SerializeField]
    private TyranoExecuter _tyranoExecuter;
    [SerializeField]
    private SpriteSettingObject _spriteSetting;
    /// <summary>
    /// Parent transform for every button created by SetButton; positions are applied as local
    /// positions under it.
    /// </summary>
    [SerializeField]
    private Transform _buttonParent;
    [SerializeField]
    private TyranoButtonObject _buttonPrefab;
    [SerializeField]
    private SetButtonTag _setButtonTag;
    [SerializeField]
    private WaitButtonPushTag _waitButtonPushTag;

    /// <summary>
    /// Builds both tag objects bound to this component so Awake can register them.
    /// </summary>
    public ButtonTagExcuter()
    {
        _setButtonTag = new SetButtonTag(this);
        _waitButtonPushTag = new WaitButtonPushTag(this);
    }

    private void Awake()
    {

        if (_buttonParent == null)
        {
            Debug.LogError("_buttonParent is not found");
        }

        if (_spriteSetting == null)
        {
            Debug.LogError("spriteSetting is not found");
        }

        if (_buttonPrefab == null)
        {
            Debug.LogError("_buttonPrefab is not found");
        }

        if (_tyranoExecuter == null)
        {
            Debug.LogWarning("TyranoExecuter is not found.\ndo auto search component.");
            var _tyrano = GameObject.Find("TyranoExecuter");
            if (_tyrano == null)
            {
                Debug.LogError("TyranoExecuter is not found");
            }

            _tyranoExecuter = _tyrano.GetComponent<TyranoExecuter>();
            if (_tyranoExecuter == null)
            {
                Debug.LogError("TyranoExecuter is not found");
            }
        }

        _tyranoExecuter.AddTag(_setButtonTag);
        _tyranoExecuter.AddTag(_waitButtonPushTag);
    }
    [Serializable]
    private class SetButtonTag : ExcutableTagBase<ButtonTagExcuter>
    {
        public SetButtonTag(ButtonTagExcuter executer) : base(executer, "SetButton") { }

        /// <summary>
        /// Arguments are a sprite name, then the name of a position declared in the executer's
        /// definedPositionMap; the tag's variable name is the key the new button is stored under.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            if(argments.Count < 2)
            {
                Debug.LogError($"[{tag}] 引数の数が足りません");
            }
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError($"[{tag}] このタグは変数名の指定が必須です");
            }

            var spriteName = argments[0];
            var sprite = this._executer._spriteSetting.spriteList.Where(element => element.name == spriteName).FirstOrDefault();
            if (sprite == null)
            {
                Debug.LogError($"[{tag}] 引数1<{spriteName}>の画像は存在しません");
            }

            Vector2 position = default;
            var definedPositionName = argments[1];
            if (!this._executer._tyranoExecuter.definedPositionMap.ContainsKey(definedPositionName))
            {
                Debug.LogError($"[{tag}] 引数2<{definedPositionName}>の座標は宣言されていません");
            }

            position = this._executer._tyranoExecuter.definedPositionMap[definedPositionName];

            var instance = Instantiate(this._executer._buttonPrefab, this._executer._buttonParent);
            instance.image.sprite = sprite;
            // The position goes to the image's RectTransform localPosition, so it is relative to
            // _buttonParent.
            instance.image.rectTransform.localPosition = position;

            this._executer._tyranoExecuter.definedInstanceMap[name] = instance;

            // Destroying the button removes its key, so a later WaitButtonPush no longer finds it.
            instance.OnDestroyAsObservable().Subscribe((_) => {
                this._executer._tyranoExecuter.definedInstanceMap.Remove(name);
            });

            this._onPassSubject.OnNext(Unit.Default);
        }
    }

    [Serializable]
    private class WaitButtonPushTag : ExcutableTagBase<ButtonTagExcuter>
    {
        public WaitButtonPushTag(ButtonTagExcuter executer) : base(executer, "WaitButtonPush") { }

        /// <summary>
        /// Each argument names a stored button, and the first click on any of them passes the tag;
        /// with no arguments nothing is subscribed, so the tag does not pass.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            var disposable = new CompositeDisposable();

            argments.Where(element => !this._executer._tyranoExecuter.definedInstanceMap.ContainsKey(element)).ToList().ForEach((element) => {
                Debug.LogError($"[{tag}] button<{element}>は存在しません");
            });

            argments.Select(element => this._executer._tyranoExecuter.definedInstanceMap[element])
                .Where(element => !(element is TyranoButtonObject)).ToList()
                .ForEach((element) => {
                    Debug.LogError($"[{tag}] <{element}>はボタンではありません");
                });

            // For buttons "yes" and "no", clicking "no" sets pushedButton to "no" and disposes
            // both click subscriptions so further clicks do nothing. Only then does it signal the
            // pass, once.
            argments.ForEach((element) => {
                (this._executer._tyranoExecuter.definedInstanceMap[element] as TyranoButtonObject).button.onClick.AsObservable().Subscribe((_) => {
                    this._executer._tyranoExecuter.definedStringMap["pushedButton"] = element;
                    disposable.Dispose();
                    this._onPassSubject.OnNext(Unit.Default);
                }).AddTo(disposable);
            });

        }
    }
}
