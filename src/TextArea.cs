/*
 * Shows message text over a background image and types it out character by character. Assigning a
 * TextAreaSettingElement to textAreaSetting swaps the background sprite and repositions the text,
 * and null restores the sprite and position captured in Awake. WriteMessage hands the Text to a
 * nested TextAreaWriter, which appends to the text already present at one visible character per
 * writeTime seconds. The writer skips rich-text tags without delay and appends still-open end tags
 * each frame so markup stays balanced.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Sigh.UI;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

public class TextArea : MonoBehaviour, IStringFunctionExecutable, IDisposable
{
    #region SerializeField
    [SerializeField]
    protected Image _backgroundImage = null;
    [SerializeField]
    protected Text _text = null;
    [SerializeField]
    private TextAreaSettingElement _testApplySetting = new TextAreaSettingElement();
    [SerializeField, TextArea(2, 99)]
    private string _testWriteText = string.Empty;
    #endregion

    private Vector2 _defaultTextPosition = Vector2.zero;
    private Sprite _defaultBackground = null;
    /// <summary>
    /// デフォルトのtext(基本的にstring.Empty)
    /// </summary>
    private string _defaultText = string.Empty;
    private TextAreaSettingElement _textAreaSetting = null;
    private TextAreaWriter _writer = null;

    /// <summary>
    /// Strips &lt;...&gt; tags for counting visible characters: "a&lt;b&gt;c&lt;/b&gt;" gives "ac".
    /// A '&lt;' right after '/' is kept as text, as is a '&lt;' with no later '&gt;'.
    /// </summary>
    public static string ToTagLess(string origin)
    {
        string newString = string.Empty;
        for (int i = 0; i < origin.Length; i++)
        {
            char c = origin[i];

            if (c == '<')
            {
                if (i != 0 && origin[i-1] == '/')
                {
                    newString += c.ToString();
                    continue;
                }

                int closeIndex = origin.Substring(i).IndexOf('>');
                // '<'で終わってるとき
                if (closeIndex == -1)
                {
                    newString += c.ToString();
                    continue;
                }
                // Jumps to the tag's '>'; the loop increment then steps past it.
                i = i + closeIndex;
                continue;
            }
            newString += c.ToString();
        }

        return newString;
    }

    public TextAreaSettingElement textAreaSetting
    {
        get { return _textAreaSetting; }
        set
        {
            _textAreaSetting = value;
            if (_textAreaSetting == null)
            {
                _backgroundImage.sprite = _defaultBackground;
                _text.transform.localPosition = _defaultTextPosition;
                return;
            }

            _backgroundImage.sprite = _textAreaSetting.textAreaBackSprite;

            // Adds the rect's position and half its size, each passed through InverseY, to the
            // background's ToLeftUp point, so the text sits at the rect's centre relative to that
            // point.
            Vector2 textPos =
                (Vector2)_backgroundImage.rectTransform.ToLeftUp() +
                _textAreaSetting.textAreaRect.position.InverseY() +
                (_textAreaSetting.textAreaRect.size * 0.5f).InverseY();

            _text.rectTransform.localPosition = textPos;
        }
    }

    public RectTransform rectTransform => _backgroundImage.rectTransform;
    public Image backgroundImage => _backgroundImage;

    public void ExecuteFunction(List<string> argments, string functionName)
    {
    }

    /// <summary>
    /// Both test hooks use the serialized test values; TestWrite types at 0.5 s per visible
    /// character.
    /// </summary>
    public void ApplySetting()
    {
        textAreaSetting = _testApplySetting;
    }

    public void TestWrite()
    {
        WriteMessage(_testWriteText, 0.5f);
    }

    public TextAreaWriter WriteMessage(string message, float writeTime)
    {
        // A new writer replaces the field; an earlier writer still typing into the same Text is
        // stopped first.
        if (_writer != null)
        {
            _writer.Dispose();
        }
        _writer = new TextAreaWriter(_text, message);
        // Set after construction so the total time is derived from the tag-less length: 0.5 for
        // "a<b>c</b>" gives 1 s.
        _writer.writeTime = writeTime;
        // Clears the field when this writer finishes; a writer replaced earlier has been disposed
        // and stops before reaching its end.
        _writer.onEndWriteAsObservable.Subscribe(_ => _writer = null);
        _writer.Write();
        return _writer;
    }

    public void AddNewLine()
    {
        // Edits Text directly; while a writer runs, its next frame rebuilds the text from what it
        // captured at Write and discards this change.
        _text.text += '\n';
    }

    public void ClearMessage()
    {
        _text.text = string.Empty;
    }

    protected virtual void _BaseAwake()
    {
        if (!_backgroundImage)
        {
            _backgroundImage = GetComponent<Image>();
        }
        if (!_text)
        {
            _text = GetComponentInChildren<Text>();
        }

        if (_backgroundImage == null)
        {
            Debug.LogError("Image is not found");
        }
        if (_text == null)
        {
            Debug.LogError("Text is not found");
        }

        // Captured before any setting is applied, since the setter overwrites the sprite and
        // position.
        _defaultTextPosition = _text.transform.localPosition;
        _defaultText = _text.text;
        _defaultBackground = _backgroundImage.sprite;
    }

    void Awake()
    {
        _BaseAwake();
    }

    public void Dispose()
    {
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Types one message into a Text over time; timing counts only tag-less characters, while
    /// progress indexes the raw text including tags.
    /// </summary>
    public class TextAreaWriter : IDisposable
    {
        private string _writeText = string.Empty;
        private string _tagLessWriteText = string.Empty;
        private float _writeTime = 0f;
        private float _allWriteTime = 0f;
        /// <summary>
        /// 書き込まれるとき実際に移動し、変更されるtext
        /// </summary>
        private UnityEngine.UI.Text _targetUI = null;
        /// <summary>
        /// すでに追加されてるテキスト部分
        /// </summary>
        private string _startText = string.Empty;
        /// <summary>
        /// 終了タグのリスト 先頭要素がなくなると終了タグが一つ追加される(挿入)
        /// </summary>
        private List<string> _endTagList = new List<string>();
        /// <summary>
        /// trueで現在書き込み中
        /// </summary>
        private bool _writing = false;

        public float writeTime {
            get { return _writeTime; }
            set {
                _writeTime = value;
                _allWriteTime = _writeTime * _tagLessWriteText.Length;
            }
        }
        public float allWriteTime {
            get { return _allWriteTime; }
            set {
                _allWriteTime = value;
                // Zero length or zero total yields writeTime 0, which writes everything on the
                // first frame; otherwise e.g. 3 s over 6 characters gives 0.5 s each.
                if (_tagLessWriteText.Length == 0 || _allWriteTime == 0)
                {
                    _writeTime = 0f;
                    return;
                }
                _writeTime = _allWriteTime / _tagLessWriteText.Length;
            }
        }
        public IObservable<char> onWriteCharAsObservable {
            get { return _onWriteCharSubject; }
        }
        public IObservable<string> onEndWriteAsObservable {
            get { return _onEndWriteSubject; }
        }
        private Subject<char> _onWriteCharSubject = new Subject<char>();
        private Subject<string> _onEndWriteSubject = new Subject<string>();

        public TextAreaWriter(Text targetUI, string writeText)
        {
            _targetUI = targetUI;
            _writeText = writeText;
            _tagLessWriteText = TextArea.ToTagLess(_writeText);
        }

        private IDisposable _writeDisposable = null;
        private float _timer = 0f;
        /// <summary>
        /// Index into the raw _writeText, tags included, of the next character to write.
        /// </summary>
        private int _writeProgress = 0;
        public TextAreaWriter Write()
        {
            if (_writing)
            {
                Debug.LogError("already writing");
                return this;
            }
            // Captured once so each frame rebuilds the text as this prefix plus the written part,
            // appending rather than replacing.
            _startText = _targetUI.text;

            _writing = true;
            _timer = 0f;
            _endTagList.Clear();
            // Ticks each frame of the Text's object and computes how many characters the elapsed
            // time allows.
            _writeDisposable = _targetUI.UpdateAsObservable().Subscribe( _ => {
                _timer += Time.deltaTime;
                // Waits until the next character is due: with writeTime 0.1 and progress 3,
                // nothing happens until the timer reaches 0.4.
                if ((_writeProgress + 1) * _writeTime > _timer)
                {
                    return;
                }

                int progress = 0;
                // if writeTime == 0
                if (_writeTime == 0f)
                {
                    progress = _writeText.Length;
                }
                else
                {
                    // Characters due since the last write, floored: timer 0.45, progress 3 and
                    // writeTime 0.1 give 1.
                    progress = (int)((_timer - _writeProgress * _writeTime) / _writeTime);
                }

                if (_writeProgress + progress >= _writeText.Length)
                {
                    progress = _writeText.Length - _writeProgress;
                }

                string subString = string.Empty;
                for (int i = 0; i < progress; i++)
                {
                    int j = _writeProgress + i;
                    if (j >= _writeText.Length) { break; }
                    char c = _writeText[j];

                    if (c == '<')
                    {
                        if (j != 0 && _writeText[j - 1] == '/')
                        {
                            subString += c.ToString();
                            _onWriteCharSubject.OnNext(c);
                            continue;
                        }

                        // if 終了タグ
                        else if (j + 1 < _writeText.Length && _writeText[j + 1] == '/')
                        {
                            int closeIndex = _writeText.Substring(j).IndexOf(">");
                            // An end tag with no '>' or with a space inside is written as a
                            // literal '<'.
                            if (
                                (closeIndex == -1) ||
                                (_writeText.Substring(j + 1, closeIndex).IndexOf(' ') != -1)
                            )
                            {
                                subString += c.ToString();
                                _onWriteCharSubject.OnNext(c);
                                continue;
                            }
                            string endTag = _writeText.Substring(j, closeIndex + 1);
                            // The tag is no longer open, so it stops being appended after the
                            // written text.
                            _endTagList.Remove(endTag);
                            // 終了タグ分カーソルを進める
                            progress += endTag.Length - 1;
                            // The loop index and progress both move past the whole tag, e.g. 3
                            // more for "</b>" besides this '<', so the visible-character count per
                            // frame is unchanged; the timer below advances by 4 writeTimes to
                            // match the skipped positions.
                            i += endTag.Length - 1;
                            // 書き込み時間をセット
                            _timer += _writeTime * endTag.Length;
                            continue;
                        }

                        else if (j + 1 < _writeText.Length)
                        {
                            // 副作用のあるタグを探す
                            int closeIndex = _writeText.Substring(j).IndexOf('>');
                            // 'タグ'で閉じられているいたらtag内を解析
                            if (closeIndex != -1)
                            {
                                // The tag name runs from after '<' to '=' or '>': "<color=red>"
                                // gives color, "<b>" gives b.
                                string tag = _writeText.Substring(j, closeIndex + 1);
                                // [tag str]の'='を探す
                                int tagNameEnd = tag.IndexOf('=');
                                // 引数がないときは'>'を探す
                                if (tagNameEnd == -1)
                                {
                                    tagNameEnd = tag.IndexOf('>');
                                }
                                // タグ名
                                string tagName = tag.Substring(1, tagNameEnd - 1);

                                // タグ名の終了タグが存在するとき
                                if (_writeText.Substring(j).IndexOf("</"+tagName+">") != -1)
                                {
                                    // 終了タグが引数を持つ可能性があるのと、インライン処理では使わないので
                                    // タグ名の終了タグの位置を探さない
                                    progress += closeIndex;
                                    // A tag with a matching end tag later is skipped like an end
                                    // tag, and its end tag goes first in the list so nested tags
                                    // close innermost first.
                                    i += closeIndex;
                                    _timer += _writeTime * (closeIndex + 1);
                                    j = _writeProgress + i;
                                    _endTagList.Insert(0,"</"+tagName+">");
                                }
                            }
                        }
                        // Also reached after skipping a tag; otherwise the '<' is dropped and the
                        // tag's remaining characters are written as visible text.
                        continue;
                    }
                    subString += c.ToString();
                    _onWriteCharSubject.OnNext(c);
                }
                _writeProgress += progress;
                if (_writeProgress > _writeText.Length)
                {
                    _writeProgress = _writeText.Length;
                }
                // Rebuilds from the start text and appends pending end tags: while writing
                // "<b>abc</b>", after "<b>a" it shows "<b>a</b>".
                _targetUI.text = _startText + _writeText.Substring(0, _writeProgress);
                _endTagList.ForEach(endTag =>
                {
                    _targetUI.text += endTag;
                });
                
                if (_writeProgress >= _writeText.Length)
                {
                    // Stops the per-frame subscription and emits the full raw text once; the
                    // subject is never completed.
                    _writeDisposable.Dispose();
                    _onEndWriteSubject.OnNext(_writeText);
                }
            });
            return this;
        }

        public void Dispose()
        {
            // Stops typing where it is; no end event is emitted.
            _writeDisposable.Dispose();
        }
    }
}
