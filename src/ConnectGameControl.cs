/*
 * Runs a timed connect-the-lines game. Start picks the day's questions, closes every GhostTextArea
 * child and collects them as slots, then shuffles the questions. Once WorkStart finishes,
 * GameUpdate waits a random interval each time and calls NextQuestionView. NextQuestionView asks
 * _CreateGhostTextArea for a slot and hands it the next question. Per-slot subscriptions count
 * misses in ScenarioHierarchy.lastMiss, animate the character on answers and free the slot when it
 * closes. After the last question appears, a close that leaves no slot active plays the end event
 * and fires onEndAllQuestionAsObservable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;
using UniRx.Async;
using DG.Tweening;
using Rewired;
using Sigh;

public class ConnectGameControl : MonoBehaviour
{
    // textarea配置時の親
    [SerializeField]
    protected Transform _textAreaPositionsParent;

    // キャラクター画像
    [SerializeField]
    protected Image _charaImage;

    // ワークの始まり終わりのイベント設定
    [SerializeField]
    protected ConnectWorkEvent _connectWorkEvent;

    // 各曜日のゴーストテキストエリアの設定
    [SerializeField]
    protected List<DaysSettingObject> _daysSettings;

    // 吹き出しの設定
    [SerializeField]
    protected TextAreaSettingObject _textAreaSetting;

    // つなげるゲームのキャラクター表示
    [SerializeField]
    protected ConnectCharaSpriteObject _connectCharaSpriteSetting;

    // ゴーストテキストエリアのプレハブ
    [SerializeField]
    protected GhostTextArea _ghostTextAreaPrefab;

    // キャラクターのアニメーション時間
    [SerializeField]
    protected float _charaMotionTime = 0.5f;

    // キャラクターの変更時間
    [SerializeField]
    protected float _charaMotionDelay = 0.3f;

    // キャラクターの最小の透明度
    [SerializeField]
    protected float _charaMotionMinAlpha = 0.2f;

    // ゲーム終了時に表示が終わるまでの時間
    [SerializeField]
    protected float _workEndDelay = 1f;

    /// <summary>
    /// 吹き出しの背景設定用クラス
    /// </summary>
    public class TextAreaSetable
    {
        /// <summary>
        /// The placeholder's sprite is the key that picks the matching entry in
        /// _areaSetting.textAreaList.
        /// </summary>
        private Sprite _sprite;
        private GameObject _parent;
        private TextAreaSettingObject _areaSetting;
        private GhostTextArea _ghostTextArea;

        public Sprite sprite => _sprite;
        public GameObject parent => _parent;
        public GhostTextArea ghostTextArea
        {
            get
            {
                return _ghostTextArea;
            }
            set
            {
                if (_ghostTextArea == value)
                {
                    return;
                }
                if (_ghostTextArea != null)
                {
                    Debug.LogError("ghost textarea is duplicate");
                }
                // The Where check stops the destruction of an area that was later replaced from
                // clearing the newer one.
                value.OnDestroyAsObservable().Where(_ => _ghostTextArea == value).Subscribe(_ => _ghostTextArea = null);

                _ghostTextArea = value;
                // If no entry's back sprite matches, the error is logged and the area still
                // receives a null setting.
                var setting = _areaSetting.textAreaList.Where(element => element.textAreaBackSprite == _sprite).FirstOrDefault();
                if (setting == null)
                {
                    Debug.LogError("ghost textarea is not found");
                }
                // The area is moved under the placeholder's GameObject and sits at its local
                // origin.
                _ghostTextArea.transform.SetParent(_parent.transform);
                _ghostTextArea.transform.localPosition = new Vector2(0, 0);
                _ghostTextArea.textAreaSetting = setting;
            }
        }

        /// <summary>
        /// Only the sprite and GameObject of the Image are kept. The Image component itself is
        /// destroyed, not its GameObject, so the GameObject stays as the parent.
        /// </summary>
        public TextAreaSetable(TextAreaSettingObject areaSetting, Image image)
        {
            _sprite = image.sprite;
            _parent = image.gameObject;
            _areaSetting = areaSetting;
            Destroy(image);
        }
    }

    protected WorkDifficulty _workDifficulty = new WorkDifficulty();
    /// <summary>
    /// Every GhostTextArea child in child order; its indices define which slots are neighbours in
    /// _CreateGhostTextArea.
    /// </summary>
    protected List<GhostTextArea> _ghostTextAreaList = new List<GhostTextArea>();
    /// <summary>
    /// The subset of _ghostTextAreaList currently showing a question; entries are added on creation
    /// and removed on close.
    /// </summary>
    protected List<GhostTextArea> _activeGhostTextArea = new List<GhostTextArea>();
    // 現在表示中のテキストエリア
    public IReadOnlyList<GhostTextArea> activeGhostTextArea => _activeGhostTextArea;
    /// <summary>
    /// The shuffled question queue; _nextQuestionIndex walks it from front to back.
    /// </summary>
    protected List<GhostQuestionObject> _ghostQuestionObject = new List<GhostQuestionObject>();
    protected Subject<Unit> _onEndAllQuestionSubject = new Subject<Unit>();
    public IObservable<Unit> onEndAllQuestionAsObservable => _onEndAllQuestionSubject;

    public async UniTask WorkStart()
    {
        // _isActive stays false until the start presentation ends, so no question appears before
        // then.
        await _connectWorkEvent.ShowWorkStart(0f);
        _isActive = true;
    }

    protected virtual void Awake()
    {
        if (_textAreaPositionsParent == null)
        {
            Debug.LogError("textarea position parent is not found");
        }
        if (_daysSettings == null)
        {
            Debug.LogError("DaysSettingObject is not found");
        }
        if (_connectWorkEvent == null)
        {
            Debug.LogError("connectWorkEvent is not found");
        }
        if (_textAreaSetting == null)
        {
            Debug.LogError("textAreaSetting is not found");
        }
        if (_charaImage == null)
        {
            Debug.LogError("charaImage is not found");
        }
        if (_connectCharaSpriteSetting == null)
        {
            Debug.LogError("connectCharaSpriteSetting is not found");
        }
        // Replaces the default instance, so later reads use the scenario's difficulty.
        _workDifficulty = ScenarioHierarchy.nextWorkDifficulty;
    }

    protected Tween _charaMotionTween;

    protected virtual void Start()
    {
        // Day settings are indexed by the language type value; an index past the list falls back
        // to 0.
        var dayIndex = (int)ScenarioHierarchy.langageType;
        if (dayIndex >= _daysSettings.Count)
        {
            Debug.LogError("dayData<" + ScenarioHierarchy.langageType + "> is not found");
            dayIndex = 0;
        }
        var dayData = _daysSettings[dayIndex];
        var workDayIndex = _workDifficulty.dayIndex;
        if (workDayIndex >= dayData.dayList.Count || (workDayIndex < 0))
        {
            Debug.LogError("day<" + workDayIndex + "> is out of range");
        }
        var workQuestion = dayData.dayList[workDayIndex];

        for (int i = 0; i < _textAreaPositionsParent.childCount; i++)
        {
            var textArea = _textAreaPositionsParent.GetChild(i).GetComponent<GhostTextArea>();
            if (textArea == null)
            {
                continue;
            }

            // 初期は非表示なので、予め閉じておいてから設定しておく
            textArea.Close();
            textArea.SetUseButtonCount(workQuestion.lineCount);
            _ghostTextAreaList.Add(textArea);
        }

        // ToList makes a copy, so the shuffle below does not reorder the configured question list.
        _ghostQuestionObject = workQuestion.ghostQuestionList.ToList();
        for (int i = 0; i < _ghostQuestionObject.Count; i++)
        {
            // Each position is swapped with a random position anywhere in the list; Range's upper
            // bound is exclusive, so 0..Count-1.
            var nextIndex = UnityEngine.Random.Range(0, _ghostQuestionObject.Count);
            var current = _ghostQuestionObject[i];
            var next = _ghostQuestionObject[nextIndex];

            // 入れ替える
            _ghostQuestionObject[i] = next;
            _ghostQuestionObject[nextIndex] = current;
        }
        // The first question waits one random interval like every later one.
        _nextViewTime = _workDifficulty.viewWaitRange.randomValue;


        // 今回から使うので、間違い回数はリセット
        ScenarioHierarchy.lastMiss = 0;

    }

    protected virtual void Update()
    {
        GameUpdate();
    }

    protected float _timer;
    protected float _nextViewTime;
    protected virtual void GameUpdate()
    {
        if (_isActive == false)
        {
            return;
        }
        // The queue is exhausted, so no further question is shown.
        if (_nextQuestionIndex >= _ghostQuestionObject.Count)
        {
            return;
        }

        // While the cap on open slots is reached, the timer does not advance; the remaining wait
        // resumes once a slot closes.
        if (_activeGhostTextArea.Count >= _workDifficulty.maxCallCount)
        {
            return;
        }

        _timer += Time.deltaTime;
        // Example: if viewWaitRange yields 2.0, the next question is shown on the first frame
        // where the accumulated deltaTime reaches 2.0.
        if (_nextViewTime > _timer)
        {
            return;
        }

        _timer = 0;
        _nextViewTime = _workDifficulty.viewWaitRange.randomValue;
        NextQuestionView();
    }

    protected bool _isActive;
    protected int _nextQuestionIndex;

    public virtual void NextQuestionView()
    {
        // GameUpdate already filters with >=; this check guards direct external calls.
        if (_nextQuestionIndex == _ghostQuestionObject.Count)
        {
            return;
        }

        // When no slot qualifies, the question index is not consumed and the same question is
        // tried on the next timer expiry.
        var textArea = _CreateGhostTextArea();
        if (textArea == null)
        {
            return;
        }

        var q = _ghostQuestionObject[_nextQuestionIndex];
        _nextQuestionIndex++;
        // The appearance runs in the background; the overTime limit and 0.5f are handed to the
        // area, and the task result is discarded.
        textArea.AppearExecuteGhostQuestion(q, _workDifficulty.overTime, 0.5f).Forget();

        // 最後の問題が出題されたら、一定時間OKであるかチェックし終了
        if (_nextQuestionIndex == _ghostQuestionObject.Count)
        {
            // 一旦全て閉じたかチェックするため、表示中のもの全てで判定
            foreach (var area in _activeGhostTextArea)
            {
                // Each open slot, including the one just opened, watches its own close. The first
                // close after which no slot is listed as active ends the game.
                area.onCloseAsObservable
                    .Where(_ => _ghostTextAreaList.Any(m => _activeGhostTextArea.Contains(m)) == false)
                    .First()
                    .Subscribe(async _ =>
                    {
                        _isActive = false;
                        await _connectWorkEvent.ShowWorkEnd(_workEndDelay);
                        _onEndAllQuestionSubject.OnNext(Unit.Default);
                    }).AddTo(this);
            }
        }
    }

    // テキストエリアを生成
    protected virtual GhostTextArea _CreateGhostTextArea()
    {
        // Both queries are lazy and reflect _activeGhostTextArea at the time they are enumerated.
        var inactiveList = _ghostTextAreaList.Where(m => _activeGhostTextArea.Contains(m) == false);
        var activeList = _ghostTextAreaList.Where(m => _activeGhostTextArea.Contains(m));
        GhostTextArea currentGhostTextArea = null;
        // With nothing open, any slot may be chosen.
        if (!activeList.Any())
        {
            // 今回は最初なので、テキストエリアを表示
            currentGhostTextArea = inactiveList.RandomElement();
        }
        else
        {
            // この時点で、アクティブ中のテキストエリアは存在するので、判別
            var inactiveIndexList = inactiveList.Select(m => _ghostTextAreaList.IndexOf(m)).ToList();
            // A free slot qualifies if the slot just before or just after it is open. Example:
            // with 5 slots and only slot 2 open, the free slots are [0,1,3,4] and the candidates
            // are 1 and 3.
            var possibilityIndexList = inactiveIndexList.Where(m => ((m - 1) >= 0) && (!inactiveIndexList.Contains(m - 1)) || ((m + 1) < _ghostTextAreaList.Count) && (!inactiveIndexList.Contains(m + 1))).ToList();

            // この時点でアクティブ中のテキストエリアしかない場合は、生成しない
            if (!possibilityIndexList.Any())
            {
                currentGhostTextArea = null;
            }
            else
            {
                // 可能性があるテキストエリアからランダムで抽出
                currentGhostTextArea = _ghostTextAreaList[possibilityIndexList.RandomElement()];
            }
        }
        if (currentGhostTextArea == null)
        {
            return null;
        }

        // 選択中
        _activeGhostTextArea.Add(currentGhostTextArea);

        // Collects this appearance's subscriptions so that closing disposes them and reusing the
        // slot does not stack handlers.
        var currentGhostTextAreaDisposable = new CompositeDisposable();
        currentGhostTextArea.onAnswerAsObservable.Subscribe((index) =>
            {
                // Killing the running chain keeps a fast second answer from overlapping its fades.
                if (_charaMotionTween != null) { _charaMotionTween.Kill(); }
                // The chain fades to _charaMotionMinAlpha and shows spriteList[index + 1], so
                // answer 0 shows sprite 1. It then fades in, waits _charaMotionDelay, fades out,
                // returns to spriteList[0] and fades in. With the defaults this takes 4×0.5+0.3 =
                // 2.3 s.
                _charaMotionTween = DOTween.ToAlpha(
                    () => _charaImage.color,
                    color => _charaImage.color = color,
                    _charaMotionMinAlpha,
                    _charaMotionTime).SetEase(Ease.InOutSine).OnComplete(() =>
                    {
                        _charaImage.sprite = _connectCharaSpriteSetting.spriteList[index + 1];
                        _charaMotionTween = DOTween.ToAlpha(
                        () => _charaImage.color,
                        color => _charaImage.color = color,
                        1,
                        _charaMotionTime).SetEase(Ease.InOutSine).OnComplete(() =>
                        {
                            _charaMotionTween = DOTween.ToAlpha(
                            () => _charaImage.color,
                            color => _charaImage.color = color,
                            _charaMotionMinAlpha,
                            _charaMotionTime).SetEase(Ease.InOutSine).SetDelay(_charaMotionDelay).OnComplete(() =>
                            {
                                _charaImage.sprite = _connectCharaSpriteSetting.spriteList[0];
                                _charaMotionTween = DOTween.ToAlpha(
                                () => _charaImage.color,
                                color => _charaImage.color = color,
                                1,
                                _charaMotionTime).SetEase(Ease.InOutSine);
                            });
                        });
                    });
            }).AddTo(currentGhostTextAreaDisposable);
        currentGhostTextArea.onJudgeAsObservable.Subscribe((correct) =>
        {
            if (!correct)
            {
                // Wrong answers and time-outs both add to the shared miss count that Start reset.
                ScenarioHierarchy.lastMiss++;
            }

        }).AddTo(currentGhostTextAreaDisposable);
        currentGhostTextArea.onTimeOverAsObservable.Subscribe(_ =>
        {
            ScenarioHierarchy.lastMiss++;
        }).AddTo(currentGhostTextAreaDisposable);

        currentGhostTextArea.onCloseAsObservable.Subscribe(_ =>
        {
            // Disposal happens first, so this close handler and the answer handlers do not fire
            // again for a later use of the slot.
            currentGhostTextAreaDisposable.Dispose();
            // Removing the slot lets GameUpdate's cap and the neighbour rule consider it free
            // again.
            _activeGhostTextArea.Remove(currentGhostTextArea);
        }).AddTo(currentGhostTextAreaDisposable);
        return currentGhostTextArea;
    }

    protected async UniTask _lastOnlyCallbackWaitTask(float time, Action callback)
    {
        // Seconds are truncated to whole milliseconds, so 0.0015 becomes 1 ms; the callback runs
        // after the delay.
        await UniTask.Delay((int)(time * 1000));
        callback();
    }

}
