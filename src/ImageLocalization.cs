using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// Sets the Image sprite from the current language.
/// </summary>
[RequireComponent(typeof(Image))]
public class ImageLocalization : MonoBehaviour
{
    [SerializeField] Sprite _defaultSprite;
    [SerializeField] List<Sprite> _spriteList = new List<Sprite>();

    private Image _image;

    /// <summary>
    /// Sets the image per language.
    /// </summary>
    private void Start() 
    {
        _image = GetComponent<Image>();
        if(!_image) Debug.LogError("_image is not found");;

        // The fallback becomes the first list entry, replacing the serialized value, before the
        // first language is applied.
        _defaultSprite = _spriteList.FirstOrDefault();

        // The language value is used as an index into _spriteList.
        ScenarioHierarchy.langageTypeRp
        .Subscribe(_OnChangeLangageType)
        .AddTo(this);
    }

    private void _OnChangeLangageType(LanguageType langageType)
    {
        int intLangage = (int)langageType;

        Sprite sprite = null;

        // An index outside the list or a null entry uses the fallback sprite.
        if(intLangage < 0 || intLangage >= _spriteList.Count || _spriteList[intLangage] == null)
        {
            sprite = _defaultSprite;
        }
        else
        {
            sprite = _spriteList[intLangage];
        }

        _image.sprite = sprite;
    }
}
