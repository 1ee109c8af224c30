/*
 * Drives a Unity Dropdown that selects a ChapterGroupType. The options are rebuilt from the enum's
 * values and rebuilt again whenever the language property emits. User picks go out through
 * chapterGroupTypeAsObservable. The option at index i stands for the i-th enum value, so the
 * English and Chinese name lists must follow the enum's declaration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sigh;
using UniRx;
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Dropdown))]
public class ChapterGroupDropdown : MonoBehaviour
{
    private Dropdown _dropdown;
    private Subject<ChapterGroupType> _chapterGroupTypeSubject = new Subject<ChapterGroupType>();
    public IObservable<ChapterGroupType> chapterGroupTypeAsObservable => _chapterGroupTypeSubject;
    private List<ChapterGroupType> _chapterGroupTypes = new List<ChapterGroupType>();
    [SerializeField] private List<string> _enNames = new List<string>();
    [SerializeField] private List<string> _chNames = new List<string>();
    /// <summary>
    /// Is true only while SetChapterGroupType writes the value, so the value-changed handler in
    /// Awake ignores that change and nothing is emitted.
    /// </summary>
    private bool _isManualSetting;

    public void SetChapterGroupType(ChapterGroupType setChapterGroupType)
    {
        _isManualSetting = true;
        int index = _chapterGroupTypes.IndexOf(setChapterGroupType);
        // A type that is not in the list leaves the current selection unchanged.
        if (index != -1)
        {
            _dropdown.value = index;
        }

        _isManualSetting = false;
    }

    private void OnEnable()
    {
        _dropdown.enabled = true;
        _dropdown.interactable = true;
    }

    private void OnDisable()
    {
        _dropdown.enabled = false;
        _dropdown.interactable = false;
    }

    private void Awake()
    {
        _dropdown = GetComponent<Dropdown>();
        if (_dropdown == null)
        {
            Debug.LogError($"_dropdown is not valid");
        }

        // The dropdown must be fetched before this call, because _SetDropDownItems writes its
        // options. AddTo ties both subscriptions to this object's lifetime.
        _SetDropDownItems();
        ScenarioHierarchy.langageTypeRp
            .Subscribe(_ => { _SetDropDownItems(); })
            .AddTo(this);
        _dropdown.onValueChanged
            .AsObservable()
            .Where(_=> _isManualSetting == false)
            .Subscribe((m) => { _chapterGroupTypeSubject.OnNext(_chapterGroupTypes.GetFromClampIndex(m)); })
            .AddTo(this);
    }

    private void _SetDropDownItems()
    {
        _chapterGroupTypes.Clear();
        foreach (ChapterGroupType val in System.Enum.GetValues(typeof(ChapterGroupType)))
        {
            _chapterGroupTypes.Add(val);
        }

        List<string> displayNames = _enNames.ToList();
        if (ScenarioHierarchy.langageType == LanguageType.SimplifiedChinese)
        {
            displayNames = _chNames.ToList();
        }
        
        // 100回ランが未開放なら最後の項目を表示しない
        if (SaveInspector.model.isHundredCallRunOpen == false)
        {
            // Only the display name is dropped here. _chapterGroupTypes still holds every enum
            // value, so each remaining index still maps to the same type.
            displayNames.RemoveAt(displayNames.Count - 1);
        }
        
    _dropdown.options = displayNames.Select(m => new Dropdown.OptionData(m)).ToList();
    }
}
