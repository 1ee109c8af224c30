/*
 * Runs the chapter-select strip for the hundred-call mode, with chapter buttons split into a main
 * list and a second list. Each button is enabled only when the saved high progress and correct
 * scores reach that chapter's thresholds. Selecting a button scrolls the horizontal ScrollRect to
 * centre it, and clicking one stores the folder-prefixed scenario name and loads the scenario
 * scene. ToNextScenarioAsync plays an unlock sequence: chapters reached since the stored last high
 * scores are hidden, the view tweens toward the furthest reachable chapter, and each new chapter
 * pops open as the scroll passes it. Child objects are shown and hidden along with the component's
 * enabled state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Async;
using Sigh;
using Telephone.ChapterHistory.View;

public class HundredCalChapterGroup : ChapterGroup
{
    /// <summary>
    /// Prefix joined to a main-list chapter's scenario name on click; the result becomes
    /// ScenarioHierarchy.nextScenario.
    /// </summary>
    [SerializeField]
    private string _mainScenarioFolder = string.Empty;

    /// <summary>
    /// Same prefix role as above, for the second chapter list.
    /// </summary>
    [SerializeField]
    private string _carpeScenarioFolder = string.Empty;

    [SerializeField]
    private ScrollRect _scrollRect;
    public override ScrollRect scrollRect => _scrollRect;

    [SerializeField]
    private List<HundredCallSelectableChapterView> _mainChapterViewList = new List<HundredCallSelectableChapterView>();

    [SerializeField]
    private List<HundredCallSelectableChapterView> _carpeChapterViewList = new List<HundredCallSelectableChapterView>();

    /// <summary>
    /// Main chapters come first, then the others. Name lookups return the first match, and
    /// LastOrDefault in ToNextScenarioAsync treats later entries as further along.
    /// </summary>
    private IEnumerable<HundredCallSelectableChapterView> _allChapterViewList => _mainChapterViewList.Concat(_carpeChapterViewList);

    /// <summary>
    /// Holds only the click subscriptions, so clearing it stops scene transitions while leaving the
    /// select subscriptions alive, since those are tied to this object's lifetime.
    /// </summary>
    private CompositeDisposable _disposable { get; } = new CompositeDisposable();

    /// <summary>
    /// Selection scroll tween; it is killed before a new one starts so that two tweens never drive
    /// the position at once.
    /// </summary>
    private Tween _scrollTween;

    private SighUIButton _lastSelectButton;

    private void Awake()
    {
        RefreshFromSaveModel(SaveInspector.model);

        _RegistOnClickReactions();

        // Select subscriptions use AddTo(this) rather than _disposable, so they survive
        // _disposable.Clear() in _TransitionScenarioScene.
        _mainChapterViewList.Concat(_carpeChapterViewList)
            .ToList()
            .ForEach(chapter =>
            {
                chapter.button
                    .onSelectAsObservable
                    .Subscribe(_ => {
                        _DoMoveToChapterButton(chapter);
                    })
                    .AddTo(this);
            });
    }

    private void OnEnable()
    {
        RefreshFromSaveModel(SaveInspector.model);
        // Each time the strip is shown it starts from the left edge.
        if(_scrollRect)
            _scrollRect.horizontalNormalizedPosition = 0;

        // Children follow the component's enabled state; OnDisable hides them again.
        for(int i = 0; i < this.transform.childCount; ++i)
        {
            this.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
    private void OnDisable()
    {
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            this.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    private void OnValidate()
    {
        // Mirrors the inspector's enabled checkbox onto the children while editing.
        for (int i = 0; i < this.transform.childCount; ++i)
        {
            this.transform.GetChild(i).gameObject.SetActive(enabled);
        }
    }

    public override bool ContainsScenario(string targetScenario)
    {
        // Matching is by exact scenario name, so a folder-prefixed name does not match.
        return GetChapterViewFromScenarioName(targetScenario) != null;
    }

    public override ISelectableChapter GetChapterViewFromScenarioName(string scenarioName)
    {
        return _allChapterViewList
          .Where(chapterView => chapterView.model.scenarioName == scenarioName)
          .FirstOrDefault();
    }

    public override async UniTask OpenAndTargetCurrentChapterAsync(string targetScenario = "", CancellationToken token = default)
    {
        // An empty or unknown name falls back to the current chapter.
        var buttonView = GetChapterViewFromScenarioName(targetScenario);
        if (buttonView == null)
        {
            buttonView = GetCurrentChapterView();
        }
        await OpenAsync(buttonView.gameObject, token);
    }

    public override async UniTask OpenAsync(GameObject target = null, CancellationToken token = default)
    {
        // Setting enabled to true runs OnEnable, which refreshes the unlock states, resets the
        // scroll to 0 and activates the children before the jump below.
        enabled = true;
        if (!target)
        {
            target = GetCurrentChapterView().gameObject;
        }

        if (target)
        {
            var rectTransform = target.GetComponent<RectTransform>();
            if (rectTransform)
            {
                // A pivot of (0.5, 0.5) centres the target; only the horizontal rate is applied,
                // and it jumps without animation.
                var toScrollRate = _scrollRect.GetScrollToRate(rectTransform, new Vector2(0.5f, 0.5f));
                _scrollRect.horizontalNormalizedPosition = toScrollRate.x;
            }
        }
    }

    public override void RefreshFromSaveModel(TelephoneProjectSaveModel save)
    {
        foreach (var chapterView in _allChapterViewList)
        {
            // Both thresholds must be met. For example, a chapter needing progress 30 and correct
            // 10, against saved values of 40 and 8, passes on progress but fails because 10 > 8,
            // so it stays disabled.
            chapterView.enabled =
                chapterView.needProgressScore <= save.hundredCallModeHighProgressScore &&
                !(chapterView.needCorrectScore > save.hundredCallModeHighCorrectScore);
        }
    }

    public override async UniTask ToNextScenarioAsync(CancellationToken token = default)
    {
        // The first main chapter is the starting chapter and is exempt from being hidden below.
        var startScenarioName = _mainChapterViewList.First().model.scenarioName;
        var firstChapter = GetChapterViewFromScenarioName(startScenarioName);
        if (firstChapter == null)
        {
            return;
        }
        var enabledChapterView = _allChapterViewList
          .Where(m => m.model == firstChapter.model)
          .FirstOrDefault();
        // Comparing the current highs with the stored last highs separates chapters that were
        // already open from those reached since.
        var highCorrectScore = SaveInspector.model.hundredCallModeHighCorrectScore;
        var highProgressScore = SaveInspector.model.hundredCallModeHighProgressScore;
        var lastHighCorrectScore = SaveInspector.model.lastHundredCallModeHighCorrectScore;
        var lastHighProgressScore = SaveInspector.model.lastHundredCallModeHighProgressScore;
        // The furthest qualifying chapter in list order is the scroll destination.
        var nextScenarioView = _allChapterViewList
          .Where(chapter =>
            chapter.needCorrectScore <= highCorrectScore && chapter.needProgressScore <= highProgressScore)
          .LastOrDefault();
        if (nextScenarioView == null)
        {
            return;
        }
        var lastOpenView = _allChapterViewList
          .Where(chapter =>
            chapter.needCorrectScore <= lastHighCorrectScore && chapter.needProgressScore <= lastHighProgressScore)
          .LastOrDefault();

        // The destination is hidden unless it is the starting chapter or was already open under
        // the last scores.
        if (nextScenarioView != enabledChapterView && lastOpenView != nextScenarioView)
            nextScenarioView.enabled = false;

        // Newly reached chapters. With last scores (progress 20, correct 5) and current scores
        // (50, 12), a chapter needing (40, 10) fails the last test and passes the current one, so
        // it is listed; one needing (10, 3) was already open and is excluded.
        IReadOnlyList<HundredCallSelectableChapterView> openScenarioList = _allChapterViewList
          .Where(chapter =>
            (chapter.needCorrectScore > lastHighCorrectScore || chapter.needProgressScore > lastHighProgressScore) &&
            (chapter.needCorrectScore <= highCorrectScore && chapter.needProgressScore <= highProgressScore))
          .ToList();
        foreach (var rt in openScenarioList)
            rt.enabled = false;
        // Disabling the ScrollRect blocks user dragging during the animation.
        _scrollRect.enabled = false;

        await UniTask.Delay(800);
        var rectTransform = nextScenarioView.rectTransform;
        var toRate = _scrollRect.GetScrollToRate(rectTransform, new Vector2(0.5f, 0.5f));

        // The 1.5 s eased scroll is awaited indirectly: the loop below polls it once per frame.
        var tweenAwaiter = DOTween.To(() => _scrollRect.horizontalNormalizedPosition, value => _scrollRect.horizontalNormalizedPosition = value, toRate.x, 1.5f)
                                .SetEase(Ease.InOutSine)
                                .ToAsync(token);
        var animationViews = openScenarioList.ToList();
        var removeViews = new List<HundredCallSelectableChapterView>();
        while (!tweenAwaiter.IsCompleted) // 当视角在中途经过时，自动开门
        {
            removeViews.Clear();
            foreach (var chapterView in animationViews)
            {
                if (chapterView.enabled)
                    break;
                var viewTransform = chapterView.rectTransform;
                if (viewTransform == null)
                    break;
                var targetScrollOvershootPosition = _scrollRect.GetScrollToRate(viewTransform, new Vector2(0.5f, 0.5f));
                // A view opens once the scroll position reaches its own centring rate. When the
                // destination rate is near zero the scroll barely moves, so the position check is
                // bypassed.
                if (_scrollRect.horizontalNormalizedPosition >= targetScrollOvershootPosition.x || toRate.x <= 0.01f)
                {
                    removeViews.Add(chapterView);
                    _OpenScenarioAnimation(chapterView).Forget();
                }
            }
            // Removal happens after the iteration, because removing from a list while enumerating
            // it throws.
            foreach (var removeView in removeViews)
                animationViews.Remove(removeView);
            await UniTask.DelayFrame(1);
        }
        // Views not reached before the tween finished are enabled without the pop animation.
        foreach (var chapterView in animationViews)
        {
            chapterView.enabled = true;
        }

        await UniTask.Delay(300);
        _scrollRect.enabled = true;
        // Selecting the destination fires the select subscription, which centres it through
        // _DoMoveToChapterButton.
        nextScenarioView.button.Select();
    }

    private async UniTask _OpenScenarioAnimation(HundredCallSelectableChapterView openScenarioView, CancellationToken token = default)
    {
        // Collapses the view to zero height, swaps to its enabled look while flat, then springs
        // back to full scale; both tweens are bound to this object.
        await openScenarioView.transform
            .DOScale(new Vector3(1.5f, 0, 1f), 0.1f).SetEase(Ease.InBack)
            .AddTo(this)
            .ToAsync(token);

        openScenarioView.enabled = true;

        await openScenarioView.transform
            .DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Ease.OutBack)
            .AddTo(this)
            .ToAsync(token);
    }

    public override ISelectableChapter GetCurrentChapterView()
    {
        // Priority: the last viewed scenario, then the most recent opened scenario (the list is
        // scanned from its end), then the first main chapter.
        var buttonView = GetChapterViewFromScenarioName(SaveInspector.model.lastViewScenarioName);
        if (buttonView != null)
            return buttonView;
        foreach (var lastScenario in SaveInspector.model.openScenarioKeyList.AsEnumerable().Reverse())
        {
            buttonView = GetChapterViewFromScenarioName(lastScenario);
            if (buttonView != null)
                return buttonView;
        }
        return GetChapterViewFromScenarioName(_mainChapterViewList.First().model.scenarioName);
    }

    //当选中某个对象时，视口移动，使之处于画面中央
    private void _DoMoveToChapterButton(ISelectableChapter chapter)
    {
        if (chapter == null)
            return;
        // The kill comes before the mouse-mode check, so a running tween stops even when no new
        // one is started.
        if (_scrollTween != null)
            _scrollTween.Kill();
        if (UISelectManager.isMouseMode)
            return;

        var rawButtonObj = chapter.gameObject;
        if (!rawButtonObj)
            return;
        RectTransform rectTransform;
        // If an IChapterGroup sits on the button or one of its ancestors, that object's
        // RectTransform is centred instead of the button's.
        var buttonView = rawButtonObj.GetComponentInParent<IChapterGroup>();
        if (buttonView != null)
        {
            rectTransform = buttonView.gameObject.GetComponent<RectTransform>();
        }
        else
        {
            rectTransform = rawButtonObj.GetComponent<RectTransform>();
        }
        if (!rectTransform)
            return;

        var toScrollRate = _scrollRect.GetScrollToRate(rectTransform, new Vector2(0.5f, 0.5f));
        this._scrollTween = _scrollRect.DOHorizontalNormalizedPos(toScrollRate.x, 0.2f).AddTo(this);
    }

    private string _GetCurrentScenario()
    {
        // Same priority as GetCurrentChapterView, but returns the name; an empty opened list goes
        // straight to the first main chapter.
        if (ContainsScenario(SaveInspector.model.lastViewScenarioName))
            return SaveInspector.model.lastViewScenarioName;
        if (SaveInspector.model.openScenarioKeyList.Count == 0)
            return _mainChapterViewList.First().model.scenarioName;
        else
            foreach (var scenarioName in SaveInspector.model.openScenarioKeyList.AsEnumerable().Reverse())
            {
                if (ContainsScenario(scenarioName))
                    return scenarioName;
            }
        return _mainChapterViewList.First().model.scenarioName;
    }
    private void _RegistOnClickReactions()
    {
        // Clearing first keeps repeated registration from stacking duplicate click handlers.
        _disposable.Clear();
        foreach (var chapterView in _mainChapterViewList)
        {
            chapterView
                .button
                .onClick
                .AsObservable()
                .Subscribe(_ => _TransitionScenarioScene(_mainScenarioFolder + chapterView.model.scenarioName))
                .AddTo(_disposable);
        }
        foreach (var chapterView in _carpeChapterViewList)
        {
            chapterView
                .button
                .onClick
                .AsObservable()
                .Subscribe(_ => _TransitionScenarioScene(_carpeScenarioFolder + chapterView.model.scenarioName))
                .AddTo(_disposable);
        }
    }
    private void _TransitionScenarioScene(string scenarioName)
    {
        // Dropping the click subscriptions first means further clicks during the scene change
        // start no second transition.
        _disposable.Clear();
        ScenarioHierarchy.nextScenario = scenarioName;
        SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString()).Forget();
    }
}
