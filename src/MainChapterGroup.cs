/*
 * Drives a horizontally scrolling chapter-select screen built from main, side, result and ending
 * chapter views, whose unlocked state comes from the saved progress model in SaveInspector.model.
 * Awake refreshes the views from the save and wires click and select subscriptions, and OnEnable
 * refreshes again and resets the scroll. Selecting a chapter with a controller scrolls it into
 * view, and clicking one either transitions straight to its scenario scene or first asks for
 * confirmation. ToNextScenarioAsync unlocks the next main chapter and same-day side chapters,
 * saves, and then animates them in. A confirmed jump back trims the saved open-scenario and result
 * lists to the chosen point before the scene changes.
 */
using UniRx.Async;
using DG.Tweening;
using Rewired;
using Sigh;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Telephone.ChapterHistory.Model;
using IChapterGroup = Telephone.ChapterHistory.View.IChapterGroup;
using Telephone.ChapterHistory.View;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainChapterGroup : ChapterGroup
{
    /// <summary>
    /// Scrolled only horizontally; every scroll target is an x value from GetScrollToRate written
    /// to horizontalNormalizedPosition.
    /// </summary>
    [SerializeField] private ScrollRect _scrollRect;
    
    /// <summary>
    /// Prefixed to side chapter scenario names only when transitioning, not when matching names
    /// against save keys.
    /// </summary>
    [SerializeField]
    private string _sideScenarioFolder = string.Empty;
    
    /// <summary>
    /// Order matters: ToNextScenarioAsync treats the next list entry as the next chapter, and the
    /// first entry is the final fallback for the current chapter.
    /// </summary>
    [SerializeField] 
    private List<SelectableChapterView> _chapterViewList = new List<SelectableChapterView>();
    
    /// <summary>
    /// Paired by index with save.resultList in RefreshFromSaveModel.
    /// </summary>
    [SerializeField]
    private List<ResultChapterGroupView> _resultChapterGroupViewList = new List<ResultChapterGroupView>();

    [SerializeField]
    private List<SelectableChapterView> _sideChapterList = new List<SelectableChapterView>();

    [SerializeField]
    private EndingChapterGroupView _endingChapterGroupView;

    [SerializeField]
    private YesNoDialog _backChapterConfirmationPrefab;

    [SerializeField]
    private Button _returnButton;

    public override ScrollRect scrollRect => _scrollRect;

    /// <summary>
    /// The running auto-scroll tween, killed before a new one starts so two scrolls never run at
    /// once.
    /// </summary>
    private Tween _scrollTween;

    /// <summary>
    /// Chapter button that had focus when the confirmation dialog opened, so focus can return to it
    /// on cancel.
    /// </summary>
    private SighUIButton _lastSelectButton;

    /// <summary>
    /// Holds only the click subscriptions; it is cleared on re-registration and on every scene
    /// transition, so later clicks do nothing once a transition starts.
    /// </summary>
    private CompositeDisposable _disposable { get; } = new CompositeDisposable();

    /// <summary>
    /// Refreshes before wiring clicks so the enabled flags are current. Select subscriptions go to
    /// AddTo(this) rather than _disposable, so clearing clicks on transition leaves scrolling
    /// intact.
    /// </summary>
    void Awake()
    {
        // Only logs; Awake still continues and uses this view below.
        if (!_endingChapterGroupView)
        {
            Debug.LogError("_endingChapterGroupView is not valid");
        }
        
        RefreshFromSaveModel(SaveInspector.model);
        _RegistOnClickReactions();
        // Covers chapters from all four sources, so focusing any of them (for example by
        // controller navigation) scrolls it into view.
        _chapterViewList.Concat<ISelectableChapter>(_sideChapterList).Concat(_endingChapterGroupView.chapterViewList).Concat(_resultChapterGroupViewList.SelectMany(m => m.chapterViewList)).ToList().ForEach(chapter =>
        {
            chapter.button.onSelectAsObservable
                .Subscribe(_ => _DoMoveToChapterButton(chapter))
                .AddTo(this);
        });
    }

    /// <summary>
    /// Re-reads the save each time the screen is shown, starts at the left edge (0), and
    /// reactivates the children that OnDisable hid.
    /// </summary>
    void OnEnable()
    {
        RefreshFromSaveModel(SaveInspector.model);
        if (_scrollRect)
        {
            _scrollRect.horizontalNormalizedPosition = 0;
        }

        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the children's active state matching the component's enabled flag while editing in the
    /// inspector.
    /// </summary>
    void OnValidate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(enabled);
        }
    }

    void _DoMoveToChapterButton(ISelectableChapter chapter)
    {
        if (chapter == null)
        {
            return;
        }

        // Killed even in mouse mode, so switching to the mouse stops a scroll still running from
        // controller input.
        if (_scrollTween != null)
        {
            _scrollTween.Kill();
        }
        if (UISelectManager.isMouseMode)
        {
            return;
        }
        var obj = chapter.gameObject;
        if (!obj)
        {
            return;
        }

        RectTransform rect;
        // When the chapter sits inside a chapter group, the whole group's rect is the scroll
        // target rather than the single button.
        var parentIChapterGroup = obj.GetComponentInParent<IChapterGroup>();
        if (parentIChapterGroup != null)
        {
            rect = parentIChapterGroup.gameObject.GetComponent<RectTransform>();
        }
        else
        {
            rect = obj.GetComponent<RectTransform>();
        }
        if (!rect)
        {
            return;
        }
        var rate = _scrollRect.GetScrollToRate(rect);
        // Only the x rate is used; the tween runs for 0.2 s and is tied to this component's
        // lifetime.
        _scrollTween = _scrollRect.DOHorizontalNormalizedPos(rate.x, 0.2f).AddTo(this);
    }
    
    public override async UniTask ToNextScenarioAsync(CancellationToken token = default)
    {
        var targetChapter = GetCurrentChapterView();
        // Names ending in "_wokingtalk" are skipped, so they are never chosen as the next chapter.
        var chapters = _chapterViewList.Where(m => !Regex.IsMatch(m.model.scenarioName, "_wokingtalk$")).ToList();
        
        var targetChapterView = chapters.Find(m => m.model == targetChapter.model);
        var targetChapterViewIndex = chapters.IndexOf(targetChapterView);
        // If the current chapter is not in the filtered list, nothing is unlocked or animated.
        if (targetChapterViewIndex == -1)
        {
            return;
        }
        
        var nextScenarioView = chapters.GetFromClampIndex(targetChapterViewIndex + 1);
        // Hidden so it can be revealed by the pop animation later; left alone when the lookup
        // returns the current view itself.
        if (nextScenarioView != targetChapterView)
        {
            nextScenarioView.enabled = false;
        }

        // Unlocked and saved before any await, so the progress is kept even if the token cancels
        // the animations.
        if (!SaveInspector.model.openScenarioKeyList.Contains(nextScenarioView.model.scenarioName))
        {
            SaveInspector.model.openScenarioKeyList.Add(nextScenarioView.model.scenarioName);
            SaveInspector.Save();
        }
        List<SelectableChapterView> openSideList = new List<SelectableChapterView>();
        
        // The first digit run is the day; for example "day3_work" gives 3, and every side chapter
        // whose first digit run is also 3 is unlocked. A name with no digits unlocks no side
        // chapters.
        var targetMatch = Regex.Match(targetChapterView.model.scenarioName, "[0-9]+");
        if (targetMatch.Success)
        {
            var day = int.Parse(targetMatch.Value);
            var openCandidate = _sideChapterList.Where(sideView =>
            {
                var sideMatch = Regex.Match(sideView.model.scenarioName, "[0-9]+");
                if (!sideMatch.Success) { return false; }
                return int.Parse(sideMatch.Value) == day;
            }).ToList();
            
            openSideList.AddRange(openCandidate);
        }

        if (openSideList.Count != 0)
        {
            // Only keys not already stored are added, so repeated calls create no duplicates; the
            // save is written once afterwards.
            openSideList.Select(m => m.model.scenarioName).Where(m => !SaveInspector.model.sideScenarioKeyList.Contains(m)).ToList().ForEach(m =>
            {
                SaveInspector.model.sideScenarioKeyList.Add(m);
            });
            SaveInspector.Save();
        }

        // User scrolling is blocked during the scripted sequence and restored at its end.
        _scrollRect.enabled = false;
        await UniTask.Delay(800);
        
        foreach (var sideView in openSideList)
        {
            // Each side chapter is squashed flat (scale 1.5, 0) in 0.1 s, enabled while invisible,
            // then springs back to 1 in 0.2 s, one after another.
            await sideView.transform.DOScale(new Vector3(1.5f, 0, 1f), 0.1f)
                .SetEase(Ease.InBack)
                .AddTo(this)
                .ToAsync(token);
            sideView.enabled = true;
            await sideView.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f)
                .SetEase(Ease.OutBack)
                .AddTo(this)
                .ToAsync(token);
        }
        
        await UniTask.Delay(400);
        var nextScenarioRectTransform = nextScenarioView.GetComponent<RectTransform>();
        var scrollRate = _scrollRect.GetScrollToRate(nextScenarioRectTransform);
        // Scrolls from the current position to the next chapter over 1.5 s with an in-out sine
        // ease.
        await DOTween.To(() => _scrollRect.horizontalNormalizedPosition,
                value => _scrollRect.horizontalNormalizedPosition = value,
                scrollRate.x, 1.5f)
            .SetEase(Ease.InOutSine)
            .ToAsync(token);
        
        await UniTask.Delay(300);

        await nextScenarioView.transform.DOScale(new Vector3(1.5f, 0, 1f), 0.1f)
            .SetEase(Ease.InBack)
            .ToAsync(token);
        nextScenarioView.enabled = true;
        await nextScenarioView.transform.DOScale(new Vector3(1f, 1f, 1f), 0.2f)
            .SetEase(Ease.OutBack)
            .ToAsync(token);
        _scrollRect.enabled = true;
        // Selecting fires the select subscription from Awake, which scrolls again when not in
        // mouse mode.
        nextScenarioView.button.Select();
    }

    public override async UniTask OpenAndTargetCurrentChapterAsync(string targetScenario = "", CancellationToken token = default)
    {
        // An empty or unknown name returns null here, so the current chapter is used instead.
        var targetChapter = GetChapterViewFromScenarioName(targetScenario);
        if (targetChapter == null)
        {
            targetChapter = GetCurrentChapterView();
        }
        await OpenAsync(targetChapter.gameObject, token);
    }

    public override async UniTask OpenAsync(GameObject target = null, CancellationToken token = default)
    {
        // Setting enabled on a disabled component runs OnEnable first, which resets the scroll to
        // 0 before the jump below.
        enabled = true;
        if (!target)
        {
            target = GetCurrentChapterView().gameObject;
        }
        
        if (target)
        {
            var rt = target.GetComponent<RectTransform>();
            if (rt)
            {
                var rate = _scrollRect.GetScrollToRate(rt);
                // Jumps without a tween, unlike the animated scrolls elsewhere.
                _scrollRect.horizontalNormalizedPosition = rate.x;
            }
        }
    }

    public override void RefreshFromSaveModel(TelephoneProjectSaveModel save)
    {
        // Read from SaveInspector.model, not from the save argument. The current scenario is added
        // to the open list in memory but not saved here.
        var currentScenarioName = _GetCurrentScenario();
        
        if (!save.openScenarioKeyList.Contains(currentScenarioName))
        {
            save.openScenarioKeyList.Add(currentScenarioName);   
        }

        foreach (var chapterView in _chapterViewList)
        {
            // Main chapters depend on openScenarioKeyList and side chapters on
            // sideScenarioKeyList; each view is enabled only when its scenario name is stored.
            chapterView.enabled = save.openScenarioKeyList.Any(openKey => openKey == chapterView.model.scenarioName);
        }

        foreach (var chapterView in _sideChapterList)
        {
            chapterView.enabled = save.sideScenarioKeyList.Any(openKey => openKey == chapterView.model.scenarioName);
        }

        // Pairs models and views up to the shorter count; extra views keep their previous model.
        for (var i = 0; i < save.resultList.Count && i < _resultChapterGroupViewList.Count; i++)
        {
            var resultSaveModel = save.resultList[i];
            var resultView = _resultChapterGroupViewList[i];
            resultView.model = resultSaveModel;
        }

        _endingChapterGroupView.model = save.endingRankList;
    }

    /// <summary>
    /// Searches main, then side, then result chapters, and the first match wins; ending chapters
    /// are not searched, and null means no match.
    /// </summary>
    public override ISelectableChapter GetChapterViewFromScenarioName(string scenarioName)
    {
        var baseChapter = _chapterViewList.Find(chapterView => chapterView.model.scenarioName == scenarioName);
        if (baseChapter)
        {
            return baseChapter;
        }
        
        var sideChapter = _sideChapterList.Find(chapterView => chapterView.model.scenarioName == scenarioName);
        if (sideChapter)
        {
            return sideChapter;
        }
        
        var resultGroupModel = _resultChapterGroupViewList.Find(resultGroup =>
        {
            return resultGroup.modelList.Any(chapterModel => chapterModel.scenarioName == scenarioName);
        });
        if (resultGroupModel)
        {
            // The group is found through its model list and the view is then looked up again by
            // name among its chapter views.
            return resultGroupModel.chapterViewList.ToList<ISelectableChapter>().Find(chapter => chapter.model.scenarioName == scenarioName);
        }

        return null;
    }

    public override bool ContainsScenario(string targetScenario)
    {
        return GetChapterViewFromScenarioName(targetScenario) != null;
    }

    /// <summary>
    /// Priority is the last viewed scenario, then open scenarios newest-first (the end of the
    /// list), then the first main chapter; _chapterViewList must not be empty, since First() throws
    /// otherwise.
    /// </summary>
    public override ISelectableChapter GetCurrentChapterView()
    {
        var targetChapter = GetChapterViewFromScenarioName(SaveInspector.model.lastViewScenarioName);
        if (targetChapter != null)
        {
            return targetChapter;
        }
        
        //target chapter not contains try target last seen.
        foreach (var openScenario in SaveInspector.model.openScenarioKeyList.AsEnumerable().Reverse())
        {
            targetChapter = GetChapterViewFromScenarioName(openScenario);
            if (targetChapter != null)
            {
                return targetChapter;
            }
        }

        //Finally target first chapter
        return GetChapterViewFromScenarioName(_chapterViewList.First().model.scenarioName);
    }

    /// <summary>
    /// Same priority as GetCurrentChapterView, but returns a name, and an empty open list skips
    /// straight to the first main chapter.
    /// </summary>
    string _GetCurrentScenario()
    {
        if (ContainsScenario(SaveInspector.model.lastViewScenarioName))
        {
            return SaveInspector.model.lastViewScenarioName;
        }
        
        if (SaveInspector.model.openScenarioKeyList.Count == 0)
        {
            return _chapterViewList.First().model.scenarioName;
        }

        foreach (var openScenario in SaveInspector.model.openScenarioKeyList.AsEnumerable().Reverse())
        {
            if (ContainsScenario(openScenario))
            {
                return openScenario;
            }
        }

        return _chapterViewList.First().model.scenarioName;
    }
    

    void _RegistOnClickReactions()
    {
        // Cleared first so calling this again does not stack duplicate click handlers.
        _disposable.Clear();
        foreach (var chapterView in _chapterViewList)
        {
            chapterView.button.onClick.AsObservable().Subscribe(_ =>
            {
                //sequencial check.
                var lastView = _chapterViewList.Where(m => m.enabled).LastOrDefault();
                // The day of the latest enabled main chapter is the progress frontier; with no
                // enabled chapter it stays 0, so every click goes straight through.
                var lastTodoDay = 0;
                if (lastView != null)
                {
                    lastTodoDay = _ToDayNumber(lastView.model.scenarioName);
                }
                
                // Example: frontier "day4…" and a click on "day2…" gives 2 < 4, so the
                // confirmation dialog opens; a click on any day-4 chapter transitions directly.
                if (_ToDayNumber(chapterView.model.scenarioName) >= lastTodoDay)
                {
                    _TransitionScenarioScene(chapterView.model.scenarioName);
                }
                else
                {
                    _TransitionScenarioConfirmation(chapterView.model.scenarioName).Forget();
                }
            }).AddTo(_disposable);
        }

        foreach (var chapterView in _sideChapterList)
        {
            chapterView.button.onClick.AsObservable().Subscribe(_ =>
            {
                _TransitionScenarioScene(_sideScenarioFolder + chapterView.model.scenarioName);
            }).AddTo(_disposable);
        }

        foreach (var resultGroupView in _resultChapterGroupViewList)
        {
            foreach (var chapterView in resultGroupView.chapterViewList)
            {
                chapterView.button.onClick.AsObservable()
                    .Where(_ =>
                    {
                        if (chapterView.model.scenarioName == _GetCurrentScenario())
                        {
                            return true;
                        }

                        var targetScenario = chapterView.model.scenarioName;
                        targetScenario = targetScenario.Replace("day", "").Replace("_work_end", "");
                        var currentScenario = _GetCurrentScenario().Replace("day", "").Replace("_work_end", "").Replace("_opning", "");
                        return targetScenario == currentScenario;
                    }).Subscribe(_ =>
                    {
                        // The group's miss count is handed on through a static field before either
                        // path runs.
                        ScenarioHierarchy.lastMiss = resultGroupView.model.missCount;
                        _TransitionScenarioScene(chapterView.model.scenarioName);
                    }).AddTo(_disposable);
                chapterView.button.onClick.AsObservable()
                    .Where(_ =>
                    {
                        if (chapterView.model.scenarioName == _GetCurrentScenario())
                        {
                            return false;
                        }
                        var targetScenario = chapterView.model.scenarioName;
                        targetScenario = targetScenario.Replace("day", "").Replace("_work_end", "");
                        var currentScenario = _GetCurrentScenario().Replace("day", "").Replace("_work_end", "").Replace("_opning", "");
                        return targetScenario != currentScenario;
                    }).Subscribe(_ =>
                    {
                        ScenarioHierarchy.lastMiss = resultGroupView.model.missCount;
                        _TransitionScenarioConfirmation(chapterView.model.scenarioName).Forget();
                    }).AddTo(_disposable);
            }
        }
        
        foreach (var chapterView in _endingChapterGroupView.chapterViewList)
        {
            chapterView.button.onClick.AsObservable().Subscribe(_ =>
            {
                _TransitionScenarioScene(chapterView.model.scenarioName);
            }).AddTo(_disposable);
        }
    }

    void _TransitionScenarioScene(string scenarioName)
    {
        // Clearing first disables every chapter click, so no second transition can start while the
        // scene loads.
        _disposable.Clear();
        // Static hand-off that the scenario scene reads, since this object does not outlive the
        // scene change.
        ScenarioHierarchy.nextScenario = scenarioName;
        SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString()).Forget();
    }

    async UniTask _TransitionScenarioConfirmation(string scenarioName)
    {
        _returnButton.enabled = false; 
        // Waits until every button on Rewired player 0 is released, so the press that opened the
        // dialog is not also taken as an answer.
        var firstRewiredPlayer = ReInput.players.GetPlayer(0);
        if (firstRewiredPlayer != null)
        {
            await UniTask.WaitUntil(() => !firstRewiredPlayer.GetAnyButton());
        }

        var eventSystem = FindObjectOfType<EventSystem>();
        var chapters = _chapterViewList.Concat<ISelectableChapter>(_sideChapterList).Concat(_endingChapterGroupView.chapterViewList).Concat(_resultChapterGroupViewList.SelectMany(m => m.chapterViewList));
        if (eventSystem && eventSystem.currentSelectedGameObject != null)
        {
            // If the selected object is not a chapter, FirstOrDefault returns null and no button is
            // kept to select again.
            var _lastSelectGameObject = chapters.Where(m => m.gameObject == eventSystem.currentSelectedGameObject).Select(m => m.gameObject).FirstOrDefault();
            this._lastSelectButton = _lastSelectGameObject == null ? null : _lastSelectGameObject.GetComponent<SighUIButton>();
            eventSystem.SetSelectedGameObject(null);
        }
        // The chapters sequence is lazy and is evaluated again on cancel, re-enabling the buttons
        // of chapters still enabled at that moment.
        foreach (var chapter in chapters.Where(m => m.enabled))
        {
            chapter.button.enabled = false;
        }

        // Parented five levels up, with z set to -100 so it sits in front.
        var confirmDialog = Instantiate(_backChapterConfirmationPrefab, transform.parent.parent.parent.parent.parent);
        confirmDialog.transform.localPosition = new Vector3(confirmDialog.transform.localPosition.x, confirmDialog.transform.localPosition.y, - 100f);
        confirmDialog.Open();

        // Flags set by the dialog buttons; the loop below polls them each frame until either is
        // set.
        var isDone = false;
        var isCancel = false;
        confirmDialog.agreeButton.onClick.AsObservable().Subscribe(_ =>
        {
            isDone = true;
        }).AddTo(confirmDialog);
            
        confirmDialog.cancelButton.onClick.AsObservable().Subscribe(_ =>
        {
            isCancel = true;
        }).AddTo(confirmDialog);
            
        await UniTask.WaitUntil(() => isDone || isCancel);
        confirmDialog.Close();

        // Cancel undoes the lockout: buttons back on, waits for release again, restores the
        // remembered focus and the return button.
        if (isCancel)
        {
            foreach (var chapter in chapters.Where(m => m.enabled))
            {
                chapter.button.enabled = true;
            }   
            if (firstRewiredPlayer != null)
            {
                await UniTask.WaitUntil(() => !firstRewiredPlayer.GetAnyButton());
            }

            if (this._lastSelectButton != null)
            {
                this._lastSelectButton.Select();
                this._lastSelectButton = null;
            }
            _returnButton.enabled = true;
            return;
        }
        // Drops every key after the chosen one: with [a, b, c, d] and b chosen (index 1), d and c
        // are removed, giving [a, b]. A scenario not in the list leaves it untouched.
        var currentScenarioIndex = SaveInspector.model.openScenarioKeyList.IndexOf(scenarioName);
        if (currentScenarioIndex != -1)
        {
            while (SaveInspector.model.openScenarioKeyList.Count - 1 > currentScenarioIndex)
            {
                //조건을 만족하는 리스트가 나올때까지 삭제
                SaveInspector.model.openScenarioKeyList.RemoveAt(SaveInspector.model.openScenarioKeyList.Count - 1);
            }
        }

        var regexMatch = Regex.Match(scenarioName, "[0-9]+");
        if (regexMatch.Success)
        {
            var dayString = regexMatch.Value;
            var dayNumber = 0;
            if (int.TryParse(dayString, out dayNumber))
            {
                // For a work-end chapter, open keys with a later day are removed; keys without
                // digits fail TryParse and are kept. Results keep day + 1 entries, so
                // "day2_work_end" keeps indices 0 to 2.
                if (Regex.Match(scenarioName, "work_end").Success)
                {
                    //조건을 만족하는 리스트가 나올때까지 삭제
                    var removeKeys = new List<string>();
                    foreach (var key in SaveInspector.model.openScenarioKeyList)
                    {
                        var match = Regex.Match(key, "[0-9]+");
                        var openNumber = 0;
                        if (int.TryParse(match.Value, out openNumber) && openNumber > dayNumber)
                        {
                            removeKeys.Add(key);
                        }
                    }

                    foreach (var key in removeKeys)
                    {
                        SaveInspector.model.openScenarioKeyList.Remove(key);    
                    }

                    while (SaveInspector.model.resultList.Count - 1 > dayNumber)
                    {
                        //조건을 만족하는 리스트가 나올때까지 삭제
                        SaveInspector.model.resultList.RemoveAt(SaveInspector.model.resultList.Count - 1);
                    }
                }
                else
                {
                    // Other chapters keep one result fewer: "day2_opning" keeps only indices 0 and
                    // 1.
                    dayNumber--;
                    
                    while (SaveInspector.model.resultList.Count - 1 > dayNumber)
                    {
                        //조건을 만족하는 리스트가 나올때까지 삭제
                        SaveInspector.model.resultList.RemoveAt(SaveInspector.model.resultList.Count - 1);
                    }
                }
            }
            else
            {
                Debug.LogError(scenarioName + "`s number " + dayString + "is not int");
            }
        }

        // Saved before transitioning so the chosen chapter becomes the current one when the screen
        // is next opened.
        SaveInspector.model.lastViewScenarioName = scenarioName;
        SaveInspector.Save();
        _TransitionScenarioScene(scenarioName);
    }

    /// <summary>
    /// Uses the first digit run of the name; a name without digits logs an error and counts as day
    /// 0.
    /// </summary>
    int _ToDayNumber(string scenarioName)
    {
        var regexMatch = Regex.Match(scenarioName, "[0-9]+");
        if (!regexMatch.Success)
        {
            Debug.LogError("scenario [" + scenarioName + "] is not contains day number");
            return 0;
        }

        return int.Parse(regexMatch.Value);
    }
}
