/*
 * Drives a chapter history panel built from several chapter groups, each tagged with a
 * ChapterGroupType, of which only the current one is enabled. Awake and OnEnable refresh every
 * group from the saved model. The current type changes through the dropdown, through the two
 * advance methods, or by opening on a target scenario, and each change enables the matching groups
 * and pushes the type back to the dropdown. Opening plays a scale-in tween and then selects the
 * current chapter's button; closing scales out and disables the component when the tween ends.
 * Enabling or disabling the component shows or hides every direct child.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;
using UniRx;
using UniRx.Async;
using System.Threading;
using Sigh;

namespace Telephone.ChapterHistory.View
{
    public class ChapterHistoryView : MonoBehaviour
    {
        /// <summary>
        /// Inspector-assigned groups; list order matters, because the first group is the fallback
        /// wherever no better match is found.
        /// </summary>
        [SerializeField]
        List<ChapterGroup> _chapterGroupList = new List<ChapterGroup>();

        [SerializeField]
        ChapterGroupDropdown _chapterGroupDropdown = null;

        [SerializeField]
        Button _returnButton = null;

        /// <summary>
        /// Tied to this object's lifetime in Awake.
        /// </summary>
        CompositeDisposable _disposable { get; } = new CompositeDisposable();

        /// <summary>
        /// Picks the first group whose type matches the current type; First throws if none does, so
        /// every type that can become current needs a group here.
        /// </summary>
        ChapterGroup _currentChapterGroup => _chapterGroupList.Where(m => m.chapterGroupType == _currentChapterGroupType).First();

        Tween _scrollTween;

        /// <summary>
        /// Resolved through the current group on each read, so it follows group changes.
        /// </summary>
        public ScrollRect scrollRect => _currentChapterGroup.scrollRect;

        SighUIButton _lastSelectButton;

        /// <summary>
        /// Written only by _SetCurrentChapterGroup.
        /// </summary>
        ChapterGroupType _currentChapterGroupType;

        /// <summary>
        /// Invoked only from Open, not from OpenAsync or OpenAndTargetCurrentChapterAsync.
        /// </summary>
        [SerializeField]
        UnityEvent _onOpenEvent = new UnityEvent();

        [SerializeField]
        UnityEvent _onCloseEvent = new UnityEvent();

        private void Awake()
        {
            // Both checks only log; with an empty list, First below throws, and a null dropdown
            // fails inside _SetCurrentChapterGroup.
            if (_chapterGroupList.Count == 0)
            {
                Debug.LogError($"_chapterGroupList is empty");
            }

            if (_chapterGroupDropdown == null)
            {
                Debug.LogError($"_chapterGroupDropdown is empty");
            }

            // Every group is refreshed from the saved model before the initial group is chosen.
            RefreshFromSaveModel(SaveInspector.model);

            // The first group already enabled becomes current, otherwise the first in the list;
            // _SetCurrentChapterGroup then disables all the others.
            var enabledGroup = _chapterGroupList.Find(m => m.enabled);
            enabledGroup = enabledGroup != null ? enabledGroup : _chapterGroupList.First();
            _SetCurrentChapterGroup(enabledGroup.chapterGroupType);

            // Dropdown choices switch the current group; the subscription is disposed when this
            // object is destroyed.
            _chapterGroupDropdown.chapterGroupTypeAsObservable
                .Subscribe(_OnSelectDropdownChapterGroup)
                .AddTo(this);

            _disposable.AddTo(this);
        }

        private void OnEnable()
        {
            // Re-reads the save data on every enable, then reactivates all direct children that
            // OnDisable turned off.
            RefreshFromSaveModel(SaveInspector.model);
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        private void OnDisable()
        {
            // Deactivates every direct child, which hides the panel while this component's
            // GameObject stays active.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        private void OnValidate()
        {
            // In the editor, ticking or unticking the component's checkbox shows or hides all
            // direct children to match.
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(enabled);
            }
        }

        void _OnSelectDropdownChapterGroup(ChapterGroupType chapterGroupType)
        {
            _SetCurrentChapterGroup(chapterGroupType);
        }

        /// <summary>
        /// Starts the main-group advance without awaiting it.
        /// </summary>
        public void Test()
        {
            ToNextScenarioAsync().Forget();
        }

        /// <summary>
        /// Turns the dropdown off so groups cannot be switched mid-advance, forces the Main group,
        /// then awaits its advance. If that await throws or is cancelled, the dropdown remains off.
        /// </summary>
        public async UniTask ToNextScenarioAsync(CancellationToken token = default)
        {
            _chapterGroupDropdown.enabled = false;
            _SetCurrentChapterGroup(ChapterGroupType.Main);
            await _currentChapterGroup.ToNextScenarioAsync(token);
            _chapterGroupDropdown.enabled = true;
        }

        /// <summary>
        /// Same sequence as ToNextScenarioAsync, but for the HundredCall group.
        /// </summary>
        public async UniTask ToNextHunderedCallScenarioAsync(CancellationToken token = default)
        {
            _chapterGroupDropdown.enabled = false;
            _SetCurrentChapterGroup(ChapterGroupType.HundredCall);
            await _currentChapterGroup.ToNextScenarioAsync(token);
            _chapterGroupDropdown.enabled = true;
        }

        /// <summary>
        /// Enables every group whose type equals currentType and disables the rest, so two groups
        /// sharing a type would both be on. It then updates the dropdown display.
        /// </summary>
        void _SetCurrentChapterGroup(ChapterGroupType currentType)
        {
            _currentChapterGroupType = currentType;
            foreach (var chapterGroup in _chapterGroupList)
            {
                chapterGroup.enabled = chapterGroup.chapterGroupType == currentType;
            }
            _chapterGroupDropdown.SetChapterGroupType(_currentChapterGroupType);
        }

        /// <summary>
        /// Returns the first group, in list order, that contains the scenario, or null when none
        /// does.
        /// </summary>
        ChapterGroup _GetScenarioContainChapterGroup(string scenarioName)
        {
            foreach (var chapterGroup in _chapterGroupList)
            {
                if (chapterGroup.ContainsScenario(scenarioName))
                {
                    return chapterGroup;
                }
            }
            return null;
        }

        /// <summary>
        /// Keeps only the part after the last backslash. For example, "ch1\s02" becomes "s02", and
        /// a name without a backslash is unchanged; a null argument throws at Split. The chosen
        /// group is the one containing that name, then the one containing the last viewed scenario,
        /// then the first group.
        /// </summary>
        public async UniTask OpenAndTargetCurrentChapterAsync(string targetScenario = "", CancellationToken token = default)
        {
            targetScenario = targetScenario.Split('\\').Last();
            var group = _GetScenarioContainChapterGroup(targetScenario);
            if (group == null)
            {
                group = _GetScenarioContainChapterGroup(SaveInspector.model.lastViewScenarioName);
                if (group == null)
                {
                    group = _chapterGroupList.First();
                }
            }
            // If the component was disabled, this runs OnEnable, which refreshes from save data
            // and activates the children before the group targets its chapter.
            enabled = true;
            _SetCurrentChapterGroup(group.chapterGroupType);
            await group.OpenAndTargetCurrentChapterAsync(targetScenario, token);
            // The open animation is not awaited, so this returns once the group has targeted its
            // chapter; _onOpenEvent is not raised on this path.
            OpenAsync().Forget();
        }

        public async UniTask OpenAsync(CancellationToken token = default)
        {
            enabled = true;
            _currentChapterGroup.Open();
            // Starts at half width and zero height. Height grows to 1 over 0.2 s without being
            // awaited, while the 0.15 s width tween is awaited, so the method resumes before the
            // height has finished.
            transform.localScale = new Vector3(0.5f, 0, 1);
            transform
                .DOScaleY(1, 0.2f)
                .SetEase(Ease.OutBack)
                .AddTo(this)
                .ToAsync(token)
                .Forget();

            await transform
                .DOScaleX(1, 0.15f)
                .SetEase(Ease.OutBack)
                .AddTo(this)
                .ToAsync(token);

            // Once the width tween ends, UI focus moves to the current chapter's button, so
            // navigation starts from it.
            _currentChapterGroup.GetCurrentChapterView().button.Select();
        }

        public void Open()
        {
            // Raises the inspector callbacks first, then starts the animation without awaiting it.
            _onOpenEvent.Invoke();
            OpenAsync().Forget();
        }

        public void Close()
        {
            // Height shrinks to 0 over 0.2 s while width stretches to 1.5 over 0.23 s. Only the
            // longer width tween disables the component when it completes, which then hides the
            // children through OnDisable.
            transform
                .DOScaleY(0, 0.2f)
                .SetEase(Ease.OutBack)
                .AddTo(this);

            transform
                .DOScaleX(1.5f, 0.23f)
                .SetEase(Ease.InBack)
                .OnComplete(() => this.enabled = false)
                .AddTo(this);

            // The group and the close callbacks are notified at once, without waiting for the
            // tweens.
            _currentChapterGroup.Close();
            _onCloseEvent.Invoke();
        }

        public void RefreshFromSaveModel(TelephoneProjectSaveModel save)
        {
            // Passes the same save model to every group, in list order.
            _chapterGroupList.ForEach(m => m.RefreshFromSaveModel(save));
        }
    }
}
