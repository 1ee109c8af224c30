/*
 * Runs a timed multiple-choice ghost question on top of TextArea: OpenAsync fades the panel in,
 * then ExecuteGhostQuestion plays the talking sound, hooks each button's click to a judgement
 * against the question's answer index, writes the serif pages one after another and starts a
 * CountDown. An answer or the countdown ending clears the per-question subscriptions, marks the
 * area as disappearing and closes it, with a plain fade after a correct answer and a shader
 * dissolve otherwise. OpenAsync and each Close method cancel and replace _cancellation and dispose
 * the current writer, so a new transition cancels the token the previous one was awaiting on.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UniRx;
using UniRx.Async;
using Sigh;
using Sigh.UI;
using UnityEngine.UI;
using System;
using System.Threading;

public class GhostTextArea : TextArea
{
    public List<Button> buttonList { get { return _buttonList; } }
    public bool disappearing { get { return _disappearing; } }
    /// <summary>
    /// onJudge emits true when the clicked button sits at the question's answer index, onAnswer
    /// emits the clicked button's index in buttonList, and onClose fires at the end of CloseAsync,
    /// Close and a completed dissolve.
    /// </summary>
    public IObservable<bool> onJudgeAsObservable{ get{ return _onJudgeSubject; } }
    public IObservable<int> onAnswerAsObservable{ get{ return _onAnswerSubject; } }
    public IObservable<Unit> onTimeOverAsObservable{ get{ return _onTimeOverSubject; } }
    public IObservable<Unit> onCloseAsObservable{ get{ return _onCloseSubject; } }
    public IObservable<bool> onFocusAsObservable{ get{ return _onFocusSubject; } }

    public CountDown countDown { get { return _countDown; } }
    /// <summary>
    /// Holds the countdown image subscriptions for the object's lifetime; it is disposed in
    /// OnDestroy.
    /// </summary>
    private CompositeDisposable _disposable { get; } = new CompositeDisposable();
    /// <summary>
    /// Holds the subscriptions of the current question; it is cleared rather than disposed, so it
    /// can take the next question's subscriptions.
    /// </summary>
    private CompositeDisposable _buttonDisposable { get; } = new CompositeDisposable();
    private Subject<int> _onAnswerSubject { get; } = new Subject<int>();
	private Subject<bool> _onJudgeSubject { get; } = new Subject<bool>();
    private Subject<Unit> _onTimeOverSubject { get; } = new Subject<Unit>();
    private Subject<Unit> _onCloseSubject { get; } = new Subject<Unit>();
    private Subject<bool> _onFocusSubject { get; } = new Subject<bool>();

    /// <summary>
    /// Total writing seconds shared out over all pages by their length; TestGhostWrite also uses it
    /// as the time limit.
    /// </summary>
    [SerializeField] private float _allWriteTime = 5.0f;
    /// <summary>
    /// The countdown image is shown only while the remaining count is at or below this value.
    /// </summary>
    [SerializeField] private float _countViewRange = 3.0f;
    /// <summary>
    /// Pause in seconds before each page is written; the time limit is also extended by this much
    /// per page.
    /// </summary>
    [SerializeField] private float _newPageWait = 0.2f;

    [SerializeField] private AudioClip _correntSE;
    [SerializeField] private AudioClip _incorrentSE;
    [SerializeField] private AudioClip _talkingSE;

    [SerializeField] private Color _missDisappearColor = new Color(1.0f,1.0f,1.0f);
    [SerializeField] private Color _focusColor = new Color(1.0f,1.0f,1.0f);
    [SerializeField] private Color _idleColor = new Color(1.0f,1.0f,1.0f);
    [SerializeField] private Material _dissolveMaterial;

    private List<Button> _buttonList = new List<Button>();
    private CountDown _countDown;

    private GhostQuestionObject _ghostQuestion;
    private AudioPlayer _talkSEPlayer;

    private CancellationTokenSource _cancellation = null;
    private TextAreaWriter _currentWriter = null;

    private IDisposable _countDownDisposable = null;

    [SerializeField,TextArea(2,99)]
    private List<string> _testGhostWriteText = new List<string>();

    /// <summary>
    /// Tweened state of the dissolve material's colour and dissolve amount, kept in fields so
    /// DOTween can read and write them.
    /// </summary>
    private Color _fadeColor = new Color(1,1,1);

    private float _dissolveAmount = 0.0f;

    /// <summary>
    /// True from an answer or time-out until the next OpenAsync; while set, Focus does nothing.
    /// </summary>
    private bool _disappearing = false;

    protected override void _BaseAwake()
    {
        base._BaseAwake();

        _buttonList = GetComponentsInChildren<Button>().ToList();
        _countDown = GetComponentInChildren<CountDown>();
        
        if(_countDown == null)
        {
            Debug.LogError("countDown is not found");
        }

        // When the CountDown has no image assigned, the Image on the CountDown's own GameObject is
        // hidden instead.
        if(_countDown.image != null)
        {
            _countDown.image.enabled = false;
        }
        else
        {
            var image = _countDown.GetComponent<Image>();

            if(image == null)
            {
                Debug.LogError("image is not found");
            }
            else
            {
                image.enabled = false;
            }
        }

        if(_correntSE == null) Debug.LogError("_correntSE is not found");
        if(_incorrentSE == null) Debug.LogError("_incorrentSE is not found");
        if(_talkingSE == null) Debug.LogError("_talkingSE is not found");
        
        _disappearing = false;

        //カウント数によって、非同期で時間制限を表示するかの切り替え
        _countDown.onCountChangeAsObservable
        .Subscribe(count => {
            // With the default range of 3.0, a count of 3 shows the image and a count of 4 hides
            // it.
            _countDown.image.enabled = (count <= _countViewRange);
        })
        .AddTo(_disposable);

        //カウントが終わったらオフ
        _countDown.onEndCountDownAsObservable
        .Subscribe(count => {
            _countDown.image.enabled = false;
        })
        .AddTo(_disposable);
    }

    private void Awake()
    {
        _BaseAwake();
    } 

    private void OnDestroy()
    {
        _disposable.Dispose();
    }

    /// <summary>
    /// Reports the focus change to onFocus and tints the background with the focus or idle colour.
    /// </summary>
    public void Focus(bool flg)
    {
        if(_disappearing)
        {
            return;
        }

        _onFocusSubject.OnNext(flg);

        if(_backgroundImage == null) return;

        _backgroundImage.color = flg ? _focusColor : _idleColor;
    }

    /// <summary>
    /// Shows the first count buttons and hides the rest; e.g. count 2 with four buttons shows
    /// buttons 0 and 1 and hides 2 and 3, and a count above the button total shows them all.
    /// </summary>
    public void SetUseButtonCount(int count)
    {
        //使用する回数
        for(int i = 0; i < count && i < buttonList.Count; i++)
        {
            var tmpButton = buttonList[i];

            // The double negation uses Unity's object-to-bool conversion, so destroyed or
            // unassigned buttons are skipped.
            if(!!tmpButton)
            {
                tmpButton.gameObject.SetActive(true);
            }
        }

        //使用しない分
        for(int i = count; i < buttonList.Count; i++)
        {
            var tmpButton = buttonList[i];

            if(!!tmpButton)
            {
                tmpButton.gameObject.SetActive(false);
            }
        }
    }

    public async UniTask AppearExecuteGhostQuestion(GhostQuestionObject question,float overTime,float appearTime = 0.5f)
    {
        //テキスト初期化
        _text.text = "";

        //現れる演出
        await OpenAsync();

        // In mouse mode the panel starts unfocused, leaving the idle colour on the background.
        if(UISelectManager.isMouseMode)
        Focus(false);

        //問題としての振る舞い
        ExecuteGhostQuestion(question,overTime);
    }

    public void Disappear(float disappearTime = 0.5f)
    {
        // Fades the background alpha to zero over disappearTime and copies the fading colour onto
        // every button image, then destroys the whole GameObject when the tween completes.
        var imageList = new List<Image>();

        _buttonList
        .Select(button => button.GetComponent<Image>())
        .Where(image => image != null)
        .ToList()
        .ForEach(image => {
            imageList.Add(image);
        });

        //徐々に表示を消していく
        DOTween.ToAlpha(
            () => _backgroundImage.color,
            color => {
                _backgroundImage.color = color;
                var groundColor = _text.color;

                // The text keeps its own RGB; only its alpha follows the background.
                groundColor.a = color.a;
                _text.color = groundColor;

                imageList.ForEach(image => {
                    image.color = color;
                });
            },
            0.0f,
            disappearTime
        )
        .SetEase(Ease.InOutSine)
        .OnComplete(() => Destroy(this.gameObject));
    }

    //幽霊問題の実行
    public CountDown ExecuteGhostQuestion(GhostQuestionObject question,float overTime)
    {
         // A player left from an earlier question is disposed before a new talking sound starts.
         if(_talkSEPlayer != null)
        {
            _talkSEPlayer.Dispose();
        }

        _talkSEPlayer = AudioManager.PlaySound(_talkingSE).Play();

        _ghostQuestion = question;

        //選択肢を選んだらの判定を作成
        _buttonList.ForEach(button => {
            // Each click stops the talking sound, plays the correct or incorrect sound, emits the
            // judgement and the button index, then closes the panel.
            button.onClick
            .AsObservable()
            .Subscribe(_ => {

                _talkSEPlayer.Stop();
                _talkSEPlayer.Dispose();

                // The answer value is cast to an index into buttonList; e.g. a value of 2 makes
                // the third button the correct one.
                var isJudge = _buttonList[(int)question.correntAnswer] == button;

                AudioClip playSE = null;

                if(isJudge)
                {
                    playSE = _correntSE;
                }
                else
                {
                    playSE = _incorrentSE;
                }

                AudioManager.PlaySound(playSE,this.gameObject).Play();
                _onJudgeSubject.OnNext(isJudge);
                _onAnswerSubject.OnNext(buttonList.IndexOf(button));

                // Removes every button's click handler and the time-over handler, so later clicks
                // on this question do nothing.
                _buttonDisposable.Clear();

                // Dropping the countdown subscription stops the time-out path from also closing
                // the panel after an answer.
                if(_countDownDisposable != null)
                {
                    _countDownDisposable.Dispose();
                    _countDownDisposable = null;
                }
                
                // Focus must run before _disappearing is set, because Focus returns early once it
                // is true.
                Focus(false);

                _disappearing = true;

                if(isJudge)
                CloseAsync().Forget();
                else
                CloseAsyncWithDissolve().Forget();
            })
            .AddTo(_buttonDisposable);
        });

        // Dropped with the buttons' subscriptions when this question is answered or timed out.
        _onTimeOverSubject
        .Subscribe(_ => {
            // On time-out no button was clicked, so the talking sound is disposed here instead.
            _talkSEPlayer.Dispose();
        })
        .AddTo(_buttonDisposable);

        return WriteTimeLimitText(question.serif, overTime);
    }

    public async UniTask OpenAsync()
    {
        _disappearing = false;

        if(_cancellation != null)
        {
            _cancellation.Cancel();
            // Removing the material drops any dissolve shader left by an interrupted
            // CloseAsyncWithDissolve.
            _backgroundImage.material = null;
            _cancellation.Dispose();
        }

        _cancellation = new CancellationTokenSource();

        if(_currentWriter != null)
        {
            _currentWriter.Dispose();
        }
        
        // Buttons stay disabled during the 0.5 s fade to full alpha and are enabled only after the
        // awaited tween finishes.
        _buttonList.ForEach(m => m.enabled = false);
        
        await DOTween.ToAlpha
        (
            () => backgroundImage.color,
            color => {
                backgroundImage.color = color;
                _text.SetAlpha(color.a);

                // Button images take the background's whole colour, not just its alpha.
                _buttonList.ForEach(m => m.image.color = color);

                _countDown.image.SetAlpha(color.a);
            },
            1.0f,
            0.5f
        )
        .ToAsync(_cancellation.Token);
        
        _buttonList.ForEach(m => m.enabled = true);
    }

    public async UniTask CloseAsync()
    {
        if(_cancellation != null)
        {
            _cancellation.Cancel();
            _backgroundImage.material = null;
            _cancellation.Dispose();
        }

        _cancellation = new CancellationTokenSource();

        if(_currentWriter != null)
        {
            _currentWriter.Dispose();
        }
        
        // Fades the panel out over 0.5 s, then clears the text, cancels the countdown and emits
        // onClose.
        _buttonList.ForEach(m => m.enabled = false);
        
        await DOTween.ToAlpha
        (
            () => backgroundImage.color,
            color => {
                backgroundImage.color = color;
                _text.SetAlpha(color.a);

                _buttonList.ForEach(m => m.image.color = color);

                _countDown.image.SetAlpha(color.a);
            },
            0.0f,
            0.5f
        )
        .ToAsync(_cancellation.Token);

        //演出終了時の処理

        _text.text = string.Empty;
        _countDown.Cancel();
        _onCloseSubject.OnNext(Unit.Default);
    }

    public void Close()
    {
        if(_cancellation != null)
        {
            _cancellation.Cancel();
            _backgroundImage.material = null;
            _cancellation.Dispose();
        }

        _cancellation = new CancellationTokenSource();

        if(_currentWriter != null)
        {
            _currentWriter.Dispose();
        }
        
        _buttonList.ForEach(m => m.enabled = false);
        // Same teardown as CloseAsync, but every alpha is set to zero at once instead of tweened.
        _countDown.image.enabled = false;
        backgroundImage.SetAlpha(0.0f);
        _text.SetAlpha(0.0f);
        _buttonList.ForEach(m => m.image.SetAlpha(0.0f));
        
        _countDown.Cancel();

        //演出終了時の処理
        _text.text = string.Empty;
        _onCloseSubject.OnNext(Unit.Default);
    }

    //時間制限付きテキスト表示
    private CountDown WriteTimeLimitText(List<string> textList,float overTime)
    {
        //このリストが空なのは、問題として成立しないからエラー
        if(textList.Count == 0)
        {
            // An empty list is only logged; no page is written, but the countdown still starts
            // with overTime alone.
            Debug.LogError("textListが空です");
        }

        //準文字数の計算
        int allLength = 0;
        // The total character count is the divisor _NextWrite uses to share _allWriteTime between
        // pages.
        textList.ForEach(text => {
            allLength += text.Length;
        });

        if(_currentWriter != null)
        {
            _currentWriter.Dispose();
        }
        
        _NextWrite(textList,allLength);

        // The limit also covers the per-page pauses; e.g. overTime 10, three pages and a 0.2 s
        // pause give 10.6.
        _countDown.CountStart(overTime + textList.Count * _newPageWait);

        // First() takes only the first end of the countdown. onTimeOver is emitted before the
        // clear, so the handler that disposes the talking sound still runs.
        _countDownDisposable =
        _countDown.onEndCountDownAsObservable
        .First()
        .Subscribe(_ => {
            // As with an answer, Focus calls during the close do nothing.
            _disappearing = true;
            CloseAsyncWithDissolve().Forget();
            _onTimeOverSubject.OnNext(Unit.Default);
            _buttonDisposable.Clear();

            if(_countDownDisposable != null)
            {
                _countDownDisposable.Dispose();
                _countDownDisposable = null;
            }
            
        });
        
        return _countDown;
    }

    public void TestGhostWrite()
    {
        // Runs the time-limited writer on the inspector text, using _allWriteTime as the limit.
        WriteTimeLimitText(_testGhostWriteText,_allWriteTime);
    }

    /// <summary>
    /// After the page pause, writes the first page and, when that writer ends, calls itself again
    /// with the remaining pages; an empty list ends the chain.
    /// </summary>
    private void _NextWrite(List<string> textList,int allLength)
    {
        _WaitNewPage(() => {
            if(textList.Count == 0)
            {
                return;
            }

            _text.text = string.Empty;

            // Working on a copy leaves the caller's list, such as the question's serif, unchanged.
            List<string> useTextList = textList.ToList();
            var useText = useTextList.First();

            useTextList.Remove(useText);

            _currentWriter = WriteMessage(useText,1.0f);
            
            // Each page gets time in proportion to its length; e.g. 5 s over pages of 30 and 20
            // characters gives 3 s and 2 s.
            _currentWriter.allWriteTime
            = _allWriteTime *
            (useText.Length / (float)allLength);

            // The writer is disposed together with this GameObject.
            _currentWriter
            .AddTo(this);

            _currentWriter
            .onEndWriteAsObservable
            .Subscribe(_ => {
              _NextWrite(useTextList,allLength);
            });
        }).Forget();
    }

    private async UniTask _WaitNewPage(Action _onEnd)
    {

        // Seconds are converted to milliseconds; the default 0.2 gives 200 ms.
        await UniTask.Delay((int)(_newPageWait * 1000));

        _onEnd.Invoke();
    }

    public async UniTask CloseAsyncWithDissolve(float duration = 2.0f)
    {
        if(_cancellation != null)
        {
            _cancellation.Cancel();
            _backgroundImage.material = null;
            _cancellation.Dispose();
        }

        _cancellation = new CancellationTokenSource();

        if(_currentWriter != null)
        {
            _currentWriter.Dispose();
        }
        
        _buttonList.ForEach(m => m.enabled = false);

        // First fades the text, the button images and the countdown image to zero over 0.2 s,
        // taking the countdown image's colour as the source.
        await DOTween.ToAlpha
        (
            () => _countDown.image.color,
            color => {
                _text.SetAlpha(color.a);

                _buttonList.ForEach(m => m.image.color = color);

                _countDown.image.SetAlpha(color.a);
            },
            0.0f,
            0.2f
        ).AddTo(this)
        .ToAsync(_cancellation.Token);

        //演出終了時の処理
        _text.text = string.Empty;
        _countDown.Cancel();
        
        //シェーダを間違えている場合は消す
        if(!_dissolveMaterial)
        {
            // Without a dissolve material the background is just hidden and the method returns
            // before onClose is emitted.
            Debug.LogWarning("_dissolveMaterial was null");
            _backgroundImage.enabled = false;
            return;
        }

        // A fresh material is built from the shader, so the assigned material asset itself is
        // never modified.
        _backgroundImage.material = new Material(_dissolveMaterial.shader);

        _fadeColor = new Color(1,1,1,1);
        _dissolveAmount = 0.0f;
        _backgroundImage.material.SetColor("_BaseColor",_fadeColor);
        _backgroundImage.material.SetFloat("_DissolveAmount",_dissolveAmount);

        // The colour tween is not awaited and runs over half the duration; the awaited dissolve
        // goes from 0 to 1 over the full duration after a 0.1 s delay, so with the default 2.0 it
        // ends at 2.1 s.
        DOTween.To(() => _fadeColor,
        m => {
            _fadeColor = m;
            _backgroundImage.material.SetColor("_BaseColor",_fadeColor);
        }, 
        _missDisappearColor,
        duration * 0.5f)
        .SetEase(Ease.OutSine)
        .AddTo(_backgroundImage);

        await DOTween.To(() => _dissolveAmount,
        m => {

            _dissolveAmount = m;

            _backgroundImage.material.SetFloat("_DissolveAmount",_dissolveAmount);
        }, 
        1.0f,
        duration)
        .SetEase(Ease.OutQuint)
        .SetDelay(0.1f)
        .AddTo(_backgroundImage)
        .ToAsync(_cancellation.Token);

        // The background is left transparent with no material, so the next OpenAsync fades it in
        // from zero.
        _backgroundImage.color = new Color(1,1,1,0);
        _backgroundImage.material = null;
        _onCloseSubject.OnNext(Unit.Default);
    }
}
