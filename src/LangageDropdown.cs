/*
 * Fills a Dropdown with one option per LanguageType value and writes the chosen index to
 * ScenarioHierarchy.langageType. Awake first makes the serialized label list as long as the enum,
 * filling blank labels with the enum names. It then subscribes to selection changes before setting
 * the dropdown to the current language.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Dropdown))]
public class LangageDropdown : MonoBehaviour
{
    [EnumLabel(typeof(LanguageType))]
    [SerializeField] List<string> _dropdownFieldList = new List<string>(System.Enum.GetValues(typeof(LanguageType)).Length);

    private Dropdown _dropdown;
    private bool _isLangageChanged;

    private void Awake() 
    {
        _dropdown = GetComponent<Dropdown>();
        
        if(_dropdown == null)
        {
            Debug.LogError("_dropdown is not valid");
        }

        var langageTypeLength = System.Enum.GetValues(typeof(LanguageType)).Length;

        if(_dropdownFieldList.Count != langageTypeLength)
        {
            Debug.LogWarning("dropdownFieldList range is not equal LangageType range");

            if(_dropdownFieldList.Count > langageTypeLength)
            {
                // Extra labels are cut off and missing ones are added as empty strings, so the
                // list length equals the enum's value count.
                _dropdownFieldList.RemoveRange(langageTypeLength, _dropdownFieldList.Count - langageTypeLength);
            }

            while(_dropdownFieldList.Count < langageTypeLength)
            {
                _dropdownFieldList.Add(string.Empty);
            }
        }

        for(var i = 0; i < langageTypeLength; i++)
        {
            if(string.IsNullOrEmpty(_dropdownFieldList[i]))
            {
                // e.g. a blank label at index 1 becomes the name of the enum's second member.
                _dropdownFieldList[i] = System.Enum.GetNames(typeof(LanguageType))[i];
            }
        }

        _dropdown.options = 
        _dropdownFieldList
        .Select(m => new Dropdown.OptionData(m))
        .ToList();

        _dropdown
        .onValueChanged
        .AsObservable()
        .Subscribe(_onValueChanged)
        .AddTo(this);

        _dropdown.value = (int)ScenarioHierarchy.langageType;
    }

    private void _onValueChanged(int index)
    {
        // Indices beyond the enum's value count are logged and leave the language unchanged.
        if(index >= System.Enum.GetValues(typeof(LanguageType)).Length)
        {
            Debug.LogError("index<" + index + "> is out of range");
            return;
        }

        ScenarioHierarchy.langageType = (LanguageType)index;
        _isLangageChanged = true;
    }
}
