/*
 * A game-control variant with lives and rising difficulty. Start picks day data by language, pools
 * GhostTextArea children, shuffles every question and keeps at most 100. Each created text area
 * adds one progress and raises difficulty; its wrong or timed-out answers remove a life unless god
 * mode is on, and correct answers are counted. At zero lives, open areas dissolve, the end banner
 * plays and the end event fires, which also stores the correct count in
 * ScenarioHierarchy.lastCorrect. _isGameEnd stops Update, question display, area creation and
 * counter changes once set.
 */
using System.Linq;
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using Sigh;


public class ThousandBallDrillGameControl : ConnectGameControl
{
    [SerializeField]
    private WorkDifficulty _minWorkDifficulty = new WorkDifficulty();

    [SerializeField]
    private WorkDifficulty _maxWorkDifficulty = new WorkDifficulty();

    /// <summary>
    /// Scales the denominator of the difficulty rate; 0.5 reaches full difficulty at half of the
    /// question count.
    /// </summary>
    [SerializeField]
    private float _maxDifficultyRate = 1f;

    [SerializeField]
    private LifeUIControl _lifeUI;

    [SerializeField]
    private ProgressUI _progressUI;

    [SerializeField]
    private bool _godMode;

    /// <summary>
    /// Serialized but reset to 0 in Awake, so inspector values do not carry into play.
    /// </summary>
    [SerializeField]
    private int _progressCount;

    /// <summary>
    /// 現在のプログレス
    /// </summary>
    public int progressCount
    {
        get => _progressCount;
    }

    [SerializeField]
    private int _lifeCount = 3;

    [SerializeField]
    private int _correctCount;

    public int correctCount
    {
        get => _correctCount;
    }

    private bool _isGameEnd = false;

    protected override void Awake()
    {
        base.Awake();

        if (_lifeUI == null)
        {
            Debug.LogError("_lifeUI is not valid");
        }

        if (_progressUI == null)
        {
            Debug.LogError("_progressUI is not valid");
        }

        // Subscribed in Awake, so lastCorrect is set whenever the end event fires, including from
        // _GameOver.
        onEndAllQuestionAsObservable.Subscribe(_ =>
            {
                ScenarioHierarchy.lastCorrect = _correctCount;
            })
            .AddTo(this);

        // The counters are reset whatever the inspector holds; the life count starts at 3.
        _lifeCount = 3;
        _progressCount = 0;
        _correctCount = 0;
    }

    /// <summary>
    /// Replaces the base setup without calling base.Start.
    /// </summary>
    protected override void Start()
    {
        // 言語でディレクトリを動的に変えるならここで
        int dayDataIndex = (int)ScenarioHierarchy.langageType;
        // An enum index past the end of the settings list falls back to the first entry.
        if (dayDataIndex >= _daysSettings.Count)
        {
            Debug.LogError("dayData<" + ScenarioHierarchy.langageType.ToString() + "> is not found");
            dayDataIndex = 0;
        }
        DaysSettingObject dayData = _daysSettings[dayDataIndex];

        for (int i = 0; i < _textAreaPositionsParent.childCount; i++)
        {
            GhostTextArea ghostTextArea = _textAreaPositionsParent.GetChild(i).GetComponent<GhostTextArea>();
            if (ghostTextArea == null)
            {
                continue;
            }

            ghostTextArea.Close();
            // Each pooled area is allowed to use all of its buttons.
            ghostTextArea.SetUseButtonCount(ghostTextArea.buttonList.Count);

            _ghostTextAreaList.Add(ghostTextArea);
        }

        _ghostQuestionObject = dayData.dayList
            .SelectMany(daySetting => daySetting.ghostQuestionList)
            .ToList();

        _ghostQuestionObject = _ghostQuestionObject
            .Shuffle();

        Debug.Log(string.Format("question count: {0}", _ghostQuestionObject.Count));
        // Mathf.Clamp(100, 0, count) acts as min(100, count): 250 questions keep the first 100
        // after shuffling, and 60 keep all 60.
        _ghostQuestionObject = _ghostQuestionObject.GetRange(0, Mathf.Clamp(100, 0, _ghostQuestionObject.Count));
        // The first wait is drawn from the current difficulty range; later waits use ranges
        // updated by _UpdateWorkDifficulty.
        _nextViewTime = _workDifficulty.viewWaitRange.randomValue;


        ScenarioHierarchy.lastMiss = 0;
    }

    protected override void Update()
    {
        if (_isGameEnd == true)
        {
            return;
        }

        base.Update();
    }


    public override void NextQuestionView()
    {
        if (_isGameEnd == true)
        {
            return;
        }
        base.NextQuestionView();
    }

    protected override GhostTextArea _CreateGhostTextArea()
    {
        if (_isGameEnd == true)
        {
            return null;
        }

        GhostTextArea ghostTextArea = base._CreateGhostTextArea();

        // Unity object-to-bool conversion; a null or destroyed area skips the setup.
        if (ghostTextArea == true)
        {
            // Progress counts areas created, not areas answered.
            _AddProgressCount();

            //Disposeの中にAddToすると勝手に登録解除してくれる便利なやつを使う(解除してくれないやつもある)
            CompositeDisposable tempDisposable = new CompositeDisposable();

            // Each area gets its own CompositeDisposable, which the close subscription below
            // disposes so handlers do not stack up on reused areas.
            ghostTextArea.onJudgeAsObservable
                .Subscribe(correct =>
                {
                    if (correct)
                    {
                        _correctCount++;
                    }
                    else if (_godMode == false)
                    {
                        _AddLifeCount(-1);
                    }

                }).AddTo(tempDisposable);


            ghostTextArea.onTimeOverAsObservable
                .Subscribe(_ =>
                {
                    if (_godMode == false)
                    {
                        _AddLifeCount(-1);
                    }
                }).AddTo(tempDisposable);


            // 奥に行くときに破棄しておく
            ghostTextArea.onCloseAsObservable
                .Subscribe(_ => tempDisposable.Dispose())
                .AddTo(tempDisposable);

            // Runs after the progress increment, so the new count sets the difficulty.
            _UpdateWorkDifficulty();
        }

        return ghostTextArea;
    }

    private async UniTask _GameOver()
    {
        if (_isGameEnd == true)
        {
            return;
        }

        _isGameEnd = true;

        // Each dissolve lasts 2 s and is not awaited; the end banner runs at the same time.
        _activeGhostTextArea.ForEach(m => m.CloseAsyncWithDissolve(2f).Forget());

        _isActive = false;
        await _connectWorkEvent.ShowWorkEnd(_workEndDelay);


        // Fires only after the end banner has finished.
        _onEndAllQuestionSubject.OnNext(Unit.Default);
    }

    private void _AddLifeCount(int count)
    {
        if (_isGameEnd == true)
        {
            return;
        }

        _lifeCount += count;
        _UpdateLifeUI();

        // Uses <= so a life count below zero still ends the game.
        if (_lifeCount <= 0)
        {
            // Not awaited. _GameOver sets _isGameEnd before its first await, so further life and
            // progress changes stop at once.
            _GameOver();
        }
    }

    private void _UpdateLifeUI()
    {
        if (!_lifeUI)
        {
            return;
        }

        _lifeUI.currentLife = _lifeCount;
    }

    private void _AddProgressCount()
    {
        if (_isGameEnd == true)
        {
            return;
        }

        _progressCount++;
        _UpdateProgressUI();
    }

    private void _UpdateProgressUI()
    {
        if (!_progressUI)
        {
            return;
        }

        _progressUI.progressCount = _progressCount;
    }

    private void _UpdateWorkDifficulty()
    {
        // Float division, because the denominator is a float. With progress 30, 100 questions and
        // a rate setting of 1, rate is 0.3.
        float rate = _progressCount / (_ghostQuestionObject.Count * _maxDifficultyRate);
        rate = Mathf.Clamp(rate, 0f, 1f);

        // The cast truncates: with a min of 2 and a max of 6 at rate 0.3, Lerp gives 3.2, stored
        // as 3.
        _workDifficulty.maxCallCount = (int)Mathf.Lerp(_minWorkDifficulty.maxCallCount, _maxWorkDifficulty.maxCallCount, rate);
        _workDifficulty.overTime = (int)Mathf.Lerp(_minWorkDifficulty.overTime, _maxWorkDifficulty.overTime, rate);

        // Both bounds of the wait range are interpolated separately, then written back below.
        float min = Mathf.Lerp(_minWorkDifficulty.viewWaitRange.min, _maxWorkDifficulty.viewWaitRange.min, rate);
        float max = Mathf.Lerp(_minWorkDifficulty.viewWaitRange.max, _maxWorkDifficulty.viewWaitRange.max, rate);

        _workDifficulty.viewWaitRange.max = max;
        _workDifficulty.viewWaitRange.min = min;
    }
}
