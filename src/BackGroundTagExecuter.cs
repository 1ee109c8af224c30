/*
 * Registers four script tags with a TyranoExecuter that drive the background display: swapping the
 * background sprite, showing the work result UI, fading a separate blind image, and tweening the
 * background color. The constructor creates the tag objects bound to this component. Awake logs
 * each missing serialized reference, falls back to finding the executer by the GameObject name
 * "TyranoExecuter", registers the tags and makes the blind fully transparent. Each tag reads its
 * arguments as strings and signals _onPassSubject when done: at once for the sprite swap, and only
 * after the result display emits or the DOTween tween completes for the other three.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using DG.Tweening;

public class BackGroundTagExecuter : MonoBehaviour
{
    [SerializeField]
    private TyranoExecuter _tyranoExecuter;

    /// <summary>
    /// 画像設定
    /// </summary>
    [SerializeField]
    private SpriteSettingObject _spriteSetting;

    /// <summary>
    /// 背景画像
    /// </summary>
    [SerializeField]
    private Image _backGroundImage;

    /// <summary>
    /// 成績表
    /// </summary>
    [SerializeField]
    private WorkResultUI _workResultUI;
    /// <summary>
    /// Its alpha starts at 0, set in Awake, and only the BackGroundBlind tag changes it afterwards.
    /// </summary>
    [SerializeField]
    private Image _blindImage;

    [SerializeField]
    private ShowResultTag _showResultTag;

    [SerializeField]
    private SetBackGroundImageTag _setBackGroundImageTag;

    [SerializeField]
    private BackGroundBlindTag _backGroundBlindTag;

    [SerializeField]
    private BackGroundColorTag _backGroundColorTag;

    /// <summary>
    /// Builds the four tag objects bound to this component so Awake can register them.
    /// </summary>
    public BackGroundTagExecuter()
    {
        _setBackGroundImageTag = new SetBackGroundImageTag(this);
        _showResultTag = new ShowResultTag(this);
        _backGroundBlindTag = new BackGroundBlindTag(this);
        _backGroundColorTag = new BackGroundColorTag(this);
    }

    private void Awake()
    {
        if(_spriteSetting == null)
        {
            Debug.LogError("spriteSetting is not found");
        }

        if(_backGroundImage == null)
        {
            Debug.LogError("backGroundImage is not found");
        }

        if(_workResultUI == null)
        {
            Debug.LogError("_workResultUI is not found");
        }

        if(_blindImage == null)
        {
            Debug.LogError("_blindImage is not found");
        }

        if (_tyranoExecuter == null)
        {
            Debug.LogWarning("TyranoExecuter is not found.\ndo auto search component.");
            // Fallback lookup by scene object name when the inspector field is empty.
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

        this._tyranoExecuter.AddTag(this._setBackGroundImageTag);
        this._tyranoExecuter.AddTag(this._showResultTag);
        this._tyranoExecuter.AddTag(this._backGroundBlindTag);
        this._tyranoExecuter.AddTag(this._backGroundColorTag);

        // White with zero alpha, so the blind starts invisible. DOFade only changes alpha, so
        // later fades keep the RGB white.
        this._blindImage.color = new Color(1, 1, 1, 0);
    }

    private void Update()
    {
        
    }

    [Serializable]
    private class SetBackGroundImageTag : ExcutableTagBase<BackGroundTagExecuter>
    {
        public SetBackGroundImageTag(BackGroundTagExecuter executer) : base(executer, "SetBackGroundImage") { }

        /// <summary>
        /// Argument 0 names a sprite in spriteList; if several share that name, the first one is
        /// used.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 1)
            {
                Debug.LogError($"[{tag}] 引数が少なすぎます");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            var imageName = argments[0];
            var _image = this._executer._spriteSetting.spriteList.Where(sprite => sprite.name == imageName).FirstOrDefault();

            // A missing sprite is only logged, so the null result is still assigned below and the
            // background image is left with no sprite.
            if(_image == null)
            {
                Debug.LogError($"[{tag}] sprite<{imageName}>は存在しません");
            }

            // A sprite swap needs no waiting, so the tag passes right after the assignment.
            this._executer._backGroundImage.sprite = _image;
            this._onPassSubject.OnNext(Unit.Default);

        }

    }
    [Serializable]
    private class ShowResultTag : ExcutableTagBase<BackGroundTagExecuter>
    {
        public ShowResultTag(BackGroundTagExecuter executer) : base(executer, "ShowResult") { }

        /// <summary>
        /// Arguments 0 and 1 are parsed as integers and passed to WorkResultUI.ShowResult; a value
        /// that fails to parse is logged and left at 0, so "3" "x" calls ShowResult(3, 0).
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 2)
            {
                Debug.LogError($"[{tag}] 引数の数が足りません");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            var _itemCount = 0;
            var _valueCount = 0;
            var _itemCountString = argments[0];
            var _valueCountString = argments[1];
            if(!(int.TryParse(_itemCountString, out _itemCount)))
            {
                Debug.LogError($"[{tag}] 引数1<{_itemCountString}>は数字ではありません");
            }
            if (!(int.TryParse(_valueCountString, out _valueCount)))
            {
                Debug.LogError($"[{tag}] 引数2<{_valueCountString}>は数字ではありません");
            }

            // First() takes only the first value ShowResult emits, so the tag passes once, when
            // the result display first reports back.
            this._executer._workResultUI.ShowResult(_itemCount, _valueCount).First().Subscribe((_) => {
                this._onPassSubject.OnNext(Unit.Default);
            });
        }
    }

    [Serializable]
    private class BackGroundBlindTag : ExcutableTagBase<BackGroundTagExecuter>
    {
        public BackGroundBlindTag(BackGroundTagExecuter executer) : base(executer, "BackGroundBlind") { }

        /// <summary>
        /// Fades the blind image's alpha to argument 0 over argument 1 seconds; for example "0.5"
        /// "1.5" fades to half opacity in 1.5 seconds and only then passes, so the script waits for
        /// the fade.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 2)
            {
                Debug.LogError($"[{tag}] 引数の数が足りません");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            // Both start at 0, which is also what a failed parse leaves behind.
            var _alpha = 0f;
            var _time = 0f;
            var _alphaString = argments[0];
            var _timeString = argments[1];
            // Parsing uses the invariant culture, so the decimal separator is always a dot whatever
            // the system locale; a failed parse leaves the value at 0.
            if (!(float.TryParse(_alphaString, NumberStyles.Float, CultureInfo.InvariantCulture, out _alpha)))
            {
                Debug.LogError($"[{tag}] 引数1<{_alphaString}>は数字ではありません");
            }
            if (!(float.TryParse(_timeString, NumberStyles.Float, CultureInfo.InvariantCulture, out _time)))
            {
                Debug.LogError($"[{tag}] 引数2<{_timeString}>は数字ではありません");
            }

            this._executer._blindImage.DOFade(_alpha, _time)
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    this._onPassSubject.OnNext(Unit.Default);
                });
        }
    }
    [Serializable]
    private class BackGroundColorTag : ExcutableTagBase<BackGroundTagExecuter>
    {
        public BackGroundColorTag(BackGroundTagExecuter executer) : base(executer, "BackGroundColor") { }
        /// <summary>
        /// Needs five arguments: red, green, blue, alpha and duration in seconds, each parsed with
        /// the invariant culture; any that fails to parse is logged and stays 0.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            if(argments.Count < 5)
            {
                Debug.LogError($"[{tag}] 引数の数が足りません");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            var r = 0f;
            var g = 0f;
            var b = 0f;
            var a = 0f;
            var duration = 0f;
            var arg1 = argments[0];
            var arg2 = argments[1];
            var arg3 = argments[2];
            var arg4 = argments[3];
            var arg5 = argments[4];
            if(!(float.TryParse(arg1, NumberStyles.Float, CultureInfo.InvariantCulture, out r)))
            {
                Debug.LogError($"[{tag}] 引数1<{arg1}>は数字ではありません");
            }
            if(!(float.TryParse(arg2, NumberStyles.Float, CultureInfo.InvariantCulture, out g)))
            {
                Debug.LogError($"[{tag}] 引数2<{arg2}>は数字ではありません");
            }
            if(!(float.TryParse(arg3, NumberStyles.Float, CultureInfo.InvariantCulture, out b)))
            {
                Debug.LogError($"[{tag}] 引数3<{arg3}>は数字ではありません");
            }
            if(!(float.TryParse(arg4, NumberStyles.Float, CultureInfo.InvariantCulture, out a)))
            {
                Debug.LogError($"[{tag}] 引数4<{arg4}>は数字ではありません");
            }
            if(!(float.TryParse(arg5, NumberStyles.Float, CultureInfo.InvariantCulture, out duration)))
            {
                Debug.LogError($"[{tag}] 引数5<{arg5}>は数字ではありません");
            }
            // Tweens the background image's whole color; for example "1" "0" "0" "1" "2" turns it
            // opaque red over 2 seconds, and the script resumes when the tween completes.
            this._executer._backGroundImage.DOColor(new Color(r, g, b, a), duration)
                .SetEase(Ease.InOutSine)
                .OnComplete(() =>
                {
                    this._onPassSubject.OnNext(Unit.Default);
                });
        }
    }

}
