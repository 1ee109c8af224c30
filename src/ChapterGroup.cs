/*
 * Base component for one chapter group. It declares the scrolling, scenario lookup, navigation and
 * save-refresh operations that each concrete group must implement. Open and Close fire the events
 * assigned in the inspector before any group-specific work.
 */
using System;
using System.Threading;
using Telephone.ChapterHistory.View;
using UnityEngine;
using UnityEngine.UI;
using Random = System.Random;
using UniRx.Async;
using UnityEngine.Events;
public abstract class ChapterGroup : MonoBehaviour
{
    [SerializeField] private ChapterGroupType _chapterGroupType;
    
    public ChapterGroupType chapterGroupType  => _chapterGroupType;
    [SerializeField] private UnityEvent _onOpenEvent = new UnityEvent();
    [SerializeField] private UnityEvent _onCloseEvent = new UnityEvent();
    /// <summary>
    /// Fires the open event first. It then starts OpenAsync with no target and no token through
    /// Forget, so the call returns without waiting for the opening to finish.
    /// </summary>
    public void Open()
    {
        _onOpenEvent.Invoke();
        OpenAsync().Forget();
    }

    /// <summary>
    /// Only fires the close event. Unlike Open, it starts no asynchronous work.
    /// </summary>
    public void Close()
    {
        _onCloseEvent.Invoke();
    }
    public abstract ScrollRect scrollRect { get; }
    public abstract UniTask ToNextScenarioAsync(CancellationToken token = default);
    public abstract bool ContainsScenario(string targetScenario);
    public abstract ISelectableChapter GetChapterViewFromScenarioName(string scenarioName);
    public abstract UniTask OpenAsync(GameObject target = null, CancellationToken token = default);
    public abstract UniTask OpenAndTargetCurrentChapterAsync(string targetScenario = "", CancellationToken token = default);
    public abstract ISelectableChapter GetCurrentChapterView();
    public abstract void RefreshFromSaveModel(TelephoneProjectSaveModel save);
}
