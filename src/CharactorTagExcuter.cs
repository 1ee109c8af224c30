/*
 * Adds a "CreateCharacter" script tag that places a character portrait on the UI and wraps it in a
 * SpriteViewer, which later script calls drive by function name. In Awake the component resolves
 * its TyranoExecuter, falling back to a scene object named "TyranoExecuter", and then registers
 * the tag with it. Each run of the tag instantiates the image prefab at a declared position and
 * stores the viewer under the tag's name in the executer's instance map. It also adds the viewer
 * to a list that every viewer shares. Disposal hooks keep that list and the map in step as viewers
 * are torn down.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

public class CharactorTagExcuter : MonoBehaviour
{
    [SerializeField]
    TyranoExecuter _tyranoExecuter;
    [SerializeField]
    Transform _charaImageParent;
    [SerializeField]
    SpriteSettingObject _charactorSpriteSetting;
    [SerializeField]
    UnityEngine.UI.Image _charaPrefab;
    [SerializeField]
    CreateCharacterTag _createCharacterTag;
    /// <summary>
    /// Shared by reference with every SpriteViewer this component creates. Focus walks it to dim
    /// the other portraits, and each viewer's dispose hook removes that viewer from it.
    /// </summary>
    List<SpriteViewer> _charaViewerList = new List<SpriteViewer>();
    public CharactorTagExcuter()
    {
        // The tag is built in the constructor, with this component as its executer, so it exists
        // before Awake hands it to the TyranoExecuter.
        _createCharacterTag = new CreateCharacterTag(this);
    }

    void Awake()
    {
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
        if (_charactorSpriteSetting == null)
        {
            Debug.LogWarning("charactor sprite Setting is not found.");
        }
        if (_charaPrefab == null)
        {
            Debug.LogWarning("charaPrefab is not found.");
        }
        if (_charaImageParent == null)
        {
            _charaImageParent = transform;
        }

        // Registration comes after the executer lookup above, since the tag reads the executer's
        // position and instance maps when it runs.
        _tyranoExecuter.AddTag(_createCharacterTag);
    }

    [Serializable]
    class CreateCharacterTag : ExcutableTagBase<CharactorTagExcuter>
    {
        /// <summary>
        /// Holds the dispose-hook subscriptions made by every Execute call, which live as long as
        /// this tag object.
        /// </summary>
        CompositeDisposable _disposable { get; } = new CompositeDisposable();
        public CreateCharacterTag(CharactorTagExcuter executer) : base(executer, "CreateCharacter") { }

        ~CreateCharacterTag()
        {
            _disposable.Dispose();
        }

        /// <summary>
        /// Every return path calls _onPassSubject.OnNext exactly once, so the script moves on to
        /// the next tag even after a logged error. For example, arguments ["left","smile"] with
        /// name "alice" place the prefab at the "left" position, map "alice" to the viewer and show
        /// the sprite named "smile". With only ["left"], the portrait keeps the prefab's own
        /// sprite.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            //法則のチェック
            // Argment0 = position
            // Argment1 = image
            // KeyWord:name

            //must 引数の取得
            if (argments.Count < 1)
            {
                Debug.LogError($"[{tag}]: 引数が少なすぎます");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            // The position key is required, and without a declared position no image is created at
            // all.
            var posKey = argments[0];
            if (!_executer._tyranoExecuter.definedPositionMap.ContainsKey(posKey))
            {
                Debug.LogError($"[{tag}]: position<{posKey}>は存在しません");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            var pos = _executer._tyranoExecuter.definedPositionMap[posKey];

            //UI Imageの生成
            var charaImage = Instantiate(_executer._charaPrefab, _executer._charaImageParent);
            //positionから位置を決定
            charaImage.rectTransform.localPosition = pos;


            //SpriteViewerの作成
            var viewer = new SpriteViewer(_executer._charactorSpriteSetting, _executer._charaViewerList, charaImage, name);
            // Destroying the image also disposes its viewer, so the viewer's dispose hooks run
            // whichever way the portrait goes away.
            charaImage.OnDestroyAsObservable().Subscribe(_ => viewer.Dispose());
            // Removal from the shared list is tied to disposal, so a disposed viewer is no longer
            // reached by Focus on the other viewers.
            viewer.onDisposeAsObservable.Subscribe(_ =>
            {
                _executer._charaViewerList.Remove(viewer);
            })
                .AddTo(_disposable);
            //定義済みのInstanceMapに格納する
            if (!string.IsNullOrEmpty(name))
            {
                // An existing entry with the same name is overwritten. The older viewer stays in
                // the portrait list until it is disposed, and then leaves the name to the newer one.
                _executer._tyranoExecuter.definedInstanceMap[name] = viewer;
                // Like the list hook, this runs on the viewer's first Dispose only, since later
                // calls return before raising the event.
                viewer.onDisposeAsObservable.Subscribe(_ =>
                {
                    if (_executer._tyranoExecuter.definedInstanceMap.TryGetValue(name, out var current) && current == viewer)
                    {
                        _executer._tyranoExecuter.definedInstanceMap.Remove(name);
                    }
                })
                    .AddTo(_disposable);
            }
            else
            {
                // A missing name is logged, but the portrait is still created and added to the
                // shared list, with no map entry for script calls to find.
                Debug.LogError($"[{tag}]: このタグは変数名の指定が必須です");
            }

            // The viewer is added only after its hooks are in place, so both the list and the map
            // are set before the pass signal lets later tags run.
            _executer._charaViewerList.Add(viewer);

            //must上記が終わらないと後続を実行してはいけない
            //option 引数の取得
            if (argments.Count < 2)
            {
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            //初期画像
            var spriteName = argments[1];

            // The first sprite whose name matches exactly is used. A missing one is logged and the
            // portrait keeps the prefab's sprite.
            var sprite = _executer._charactorSpriteSetting.spriteList.Where(element => element.name == spriteName).FirstOrDefault();
            if (sprite == null)
            {
                Debug.LogError($"[{tag}]: sprite<{spriteName}>は存在しません");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }
            charaImage.sprite = sprite;

            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// キャラクターをUIを制御するクラス
    /// </summary>
    public class SpriteViewer : IStringFunctionExecutable, IDisposable
    {
        /// <summary>
        /// すでに破棄されているのか
        /// </summary>
        bool _isDisposed;

        /// <summary>
        /// Raised on the first Dispose only. CreateCharacterTag subscribes here to remove the
        /// viewer from the shared list and the instance map.
        /// </summary>
        public IObservable<Unit> onDisposeAsObservable => _onDisposeSubject;
        Subject<Unit> _onDisposeSubject = new Subject<Unit>();
        string _name;
        List<SpriteViewer> _charaViewerList;
        UnityEngine.UI.Image _image;
        SpriteSettingObject _spriteSetting;

        /// <summary>
        /// The running alpha tween from Fade, kept so that the next Fade can stop it first.
        /// </summary>
        Tween _alphaTween;

        public SpriteViewer(SpriteSettingObject spriteSetting, List<SpriteViewer> charaViewerList, UnityEngine.UI.Image image, string name)
        {
            _charaViewerList = charaViewerList;
            _spriteSetting = spriteSetting;
            _image = image;
            _name = name;
        }

        /// <summary>
        /// 文字列に対応した関数を実行します
        /// 失敗したときログを出力する
        /// </summary>
        /// <param name="argments">引数リスト</param>
        /// <param name="functionName">実行する関数</param>
        public void ExecuteFunction(List<string> argments, string functionName)
        {
            // Working variables shared by the switch cases below; each case that uses them sets
            // its own values before parsing.
            string alphaStr = string.Empty;
            float alpha = 1f;
            float time = 0f;
            float r = 0f;
            float g = 0f;
            float b = 0f;
            string rStr = string.Empty;
            string gStr = string.Empty;
            string bStr = string.Empty;
            string aStr = string.Empty;
            string timeStr = string.Empty;

            // Script function names are matched against the method names through nameof, so a call
            // must spell the method exactly, for example "SetAlpha". Arguments are parsed with the
            // invariant culture, so "0.5" reads as one half whatever the system locale.
            switch (functionName)
            {
                case nameof(Hide):
                    Hide();
                    break;
                case nameof(Show):
                    Show();
                    break;
                case nameof(Focus):
                    Focus();
                    break;
                case nameof(Visible):
                    Visible();
                    break;
                case nameof(Invisible):
                    Invisible();
                    break;
                case nameof(FadeColor):
                    // FadeColor takes r, g, b, a and time in that order, and any extra arguments
                    // are ignored.
                    if (argments.Count < 5)
                    {
                        Debug.LogError($"[SpriteViewer.FadeColor] 引数の数が足りません");
                        return;
                    }

                    r = 0f;
                    g = 0f;
                    b = 0f;
                    alpha = 0f;
                    time = 0f;
                    rStr = argments[0];
                    gStr = argments[1];
                    bStr = argments[2];
                    aStr = argments[3];
                    timeStr = argments[4];

                    // TryParse leaves 0 in its output on failure, so an unparseable component is
                    // logged and the fade goes on with 0 for it. For example,
                    // ["1","1","1","abc","2"] logs argument 4 and fades to white with alpha 0 over
                    // 2 seconds.
                    if (!float.TryParse(rStr, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
                    {
                        Debug.LogError($"[SpriteViewer.FadeColor] 引数1<{rStr}>は数字ではありません");
                    }
                    if (!float.TryParse(gStr, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
                    {
                        Debug.LogError($"[SpriteViewer.FadeColor] 引数2<{gStr}>は数字ではありません");
                    }
                    if (!float.TryParse(bStr, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                    {
                        Debug.LogError($"[SpriteViewer.FadeColor] 引数3<{bStr}>は数字ではありません");
                    }
                    if (!float.TryParse(aStr, NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
                    {
                        Debug.LogError($"[SpriteViewer.FadeColor] 引数4<{aStr}>は数字ではありません");
                    }
                    if (!float.TryParse(timeStr, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                    {
                        Debug.LogError($"[SpriteViewer.FadeColor] 引数5<{timeStr}>は数字ではありません");
                    }

                    FadeColor(r, g, b, alpha, time);
                    break;
                case nameof(SetAlpha):
                    if (argments.Count < 1)
                    {
                        Debug.LogError($"[SpriteViewer.SetAlpha] 引数が少なすぎます");
                        return;
                    }

                    alphaStr = argments[0];
                    alpha = 1f;

                    if (!float.TryParse(alphaStr, NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
                    {
                        Debug.LogError($"[SpriteViewer.SetAlpha] <{alphaStr}>は数字ではありません");
                        // The fallback is set again here because the failed TryParse has just
                        // overwritten alpha with 0; a bad value therefore leaves the image fully
                        // opaque.
                        alpha = 1f;
                    }
                    SetAlpha(alpha);
                    break;
                case nameof(SetImage):
                    if (argments.Count < 1)
                    {
                        Debug.LogError($"[SpriteViewer.SetImage] 引数が少なすぎます");
                        return;
                    }
                    var spriteName = argments[0];
                    // Null entries in the sprite list are skipped before names are compared, and
                    // the first exact match wins.
                    var nextSprite = _spriteSetting.spriteList.Where(element => element != null).Where(element => element.name == spriteName).FirstOrDefault();
                    if (nextSprite == null)
                    {
                        Debug.LogError($"[SpriteViewer.SetImage] sprite<{spriteName}>は存在しません");
                    }
                    // Reached even when no sprite matched, in which case the image's sprite is set
                    // to null after the logged error.
                    SetImage(nextSprite);
                    break;
                case nameof(Fade):
                    if (argments.Count < 2)
                    {
                        Debug.LogError($"[SpriteViewer.Fade] 引数が少なすぎます");
                        return;
                    }

                    // As with FadeColor, a failed parse is logged and the fade continues with 0.
                    // For example, ["0.3","1.5"] fades alpha to 0.3 over 1.5 seconds.
                    if (!float.TryParse(argments[0], NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
                    {
                        Debug.LogError($"[SpriteViewer.Fade] 引数1のalphaは数字である必要があります");
                    }

                    if (!float.TryParse(argments[1], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
                    {
                        Debug.LogError($"[SpriteViewer.Fade] 引数2のTimeは数字である必要があります");
                    }

                    Fade(alpha, time);
                    break;
                case nameof(Dispose):
                    Dispose();
                    break;
                default:
                    Debug.LogError($"[SpriteViewer] 関数<{functionName}>はありませｎ");
                    break;
            }
        }




        /// <summary>
        /// この画像をフォーカスします
        /// 他の画像は暗くなります
        /// </summary>
        public void Focus()
        {
            // Every viewer in the shared list, this one included, is dimmed first, and only then
            // is this image brightened. In the reverse order this portrait would end up dimmed as
            // well.
            _charaViewerList.ForEach(viewer => viewer.Hide());
            _image.color = new Color(1, 1, 1, 1);
        }

        /// <summary>
        /// この画像を明るくします
        /// </summary>
        public void Show()
        {
            // Show and Hide set alpha back to 1, which undoes any earlier SetAlpha or Fade.
            _image.color = new Color(1f, 1f, 1f, 1f);
        }

        /// <summary>
        /// この画像を暗くします
        /// </summary>
        public void Hide()
        {
            // A half-bright grey tint with full alpha, multiplied into the sprite's colours,
            // darkens the portrait without hiding it.
            _image.color = new Color(0.5f, 0.5f, 0.5f, 1f);
        }

        public void Fade(float alpha, float time)
        {
            if (_alphaTween != null)
            {
                // Killing the previous tween keeps two fades from writing the colour at once. The
                // new fade starts from whatever alpha the old one had reached.
                _alphaTween.Kill();
            }
            // ToAlpha changes only the alpha of _image.color and keeps the current tint, easing in
            // and out over time seconds.
            _alphaTween = DOTween.ToAlpha(() => _image.color, color => _image.color = color, alpha, time)
                .SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// この画像のAlpha値を設定する
        /// </summary>
        public void SetAlpha(float alpha)
        {
            var color = _image.color;
            _image.color = new Color(color.r, color.g, color.b, alpha);
        }

        /// <summary>
        /// この画像をフェードします
        /// </summary>
        public void FadeColor(float r, float g, float b, float a, float time)
        {
            // Tweens all four channels, tint and alpha together, from the current colour to the
            // target over time seconds, with the same easing as Fade.
            DOTween.To(
                () => _image.color,
                color => _image.color = color,
                new Color(r, g, b, a),
                time)
                .SetEase(Ease.InOutSine);
        }

        /// <summary>
        /// この画像を表示状態に設定する
        /// </summary>
        public void Visible()
        {
            // Toggles only the Image component's rendering; the colour, sprite and list membership
            // stay as they are.
            _image.enabled = true;
        }

        /// <summary>
        /// この画像を非表示状態に設定する
        /// </summary>
        public void Invisible()
        {
            _image.enabled = false;
        }

        /// <summary>
        /// この画像に対して、Spriteを設定する
        /// </summary>
        public void SetImage(Sprite sprite)
        {
            _image.sprite = sprite;
        }

        /// <summary>
        /// この画像を破棄する
        /// </summary>
        public void Dispose()
        {
            // The flag makes repeated Dispose calls, such as one from the image's destroy hook
            // after a script Dispose, log and return instead of raising the dispose event again.
            if (_isDisposed)
            {
                Debug.Log($"SpriteViewer<{_name}> is already Dispose");
                return;
            }


            _isDisposed = true;
            // Subscribers run before the image is destroyed, so the list and map entries are gone
            // by the time the component goes.
            _onDisposeSubject.OnNext(Unit.Default);
            // Destroys the Image component rather than its GameObject, and Unity carries out the
            // destruction at the end of the frame.
            UnityEngine.Object.Destroy(_image);
        }
    }
}
