/*
 * Shows one life icon whose sprite follows the component's enabled flag: the enabled sprite while
 * enabled, the disabled sprite while disabled. Awake and OnValidate set the sprite for the current
 * state, and OnEnable and OnDisable switch it when the flag changes.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class LifeIconItem : MonoBehaviour
{
    [SerializeField]
    private Sprite _enableSprite;

    [SerializeField]
    private Sprite _disableSprite;

    private Image _image;

    private void Awake()
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

        if (_image == null)
        {
            Debug.LogError("_image is not valid");
        }

        // Awake also runs on a disabled component, so the flag is checked here rather than
        // assuming enabled.
        _image.sprite = enabled == true ? _enableSprite : _disableSprite;
    }

    private void OnEnable()
    {
        _image.sprite = _enableSprite;
    }

    private void OnDisable()
    {
        _image.sprite = _disableSprite;
    }

    // エディタ上での変更に対応
    private void OnValidate()
    {
        if (_image == null)
        {
            _image = GetComponent<Image>();
        }

        // In the editor, a missing Image is skipped quietly instead of logged.
        if (_image == null)
        {
            return;
        }

        _image.sprite = enabled == true ? _enableSprite : _disableSprite;
    }
}
