/*
 * Shows the inspector's prefix followed by the application version in the attached Text, set once
 * in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class VersionText : MonoBehaviour
{

    [SerializeField] string _head = string.Empty;
    private Text _textUI;

    private void Awake()
    {
        _textUI = GetComponent<Text>();
        if (!_textUI)
        {
            Debug.LogError($"{nameof(_textUI)} is not found");
        }
        _textUI.text = _head + Application.version;
    }
    
}
