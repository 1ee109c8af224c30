using System.Collections.Generic;
using System.Linq;


using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Sets the Text font from the current language.
/// </summary>
[RequireComponent(typeof(Text))]
public class FontLocalization : MonoBehaviour
{
    [SerializeField] Font _defaultFont;
    [SerializeField] List<Font> _fontList = new List<Font>();

    private Text _text;

    /// <summary>
    /// Sets the font per language.
    /// </summary>
    private void Start() 
    {
        _text = GetComponent<Text>();
        if(!_text) Debug.LogError("_text is not found");;

        // The fallback becomes the first list entry, replacing the serialized value, before the
        // first language is applied.
        _defaultFont = _fontList.FirstOrDefault();

        // The language value is used as an index into _fontList.
        ScenarioHierarchy.langageTypeRp
        .Subscribe(_OnChangeLangageType)
        .AddTo(this);
    }

    private void _OnChangeLangageType(LanguageType langageType)
    {
        int intLangage = (int)langageType;

        Font font = null;

        // An index outside the list or a null entry uses the fallback font.
        if(intLangage < 0 || intLangage >= _fontList.Count || _fontList[intLangage] == null)
        {
            font = _defaultFont;
        }
        else
        {
            font = _fontList[intLangage];
        }

        _text.font = font;
    }
}
