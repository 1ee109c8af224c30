/*
 * Wraps one backlog entry's Text component so its shown string can be read and set through text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AdvLogElement : MonoBehaviour
{
    [SerializeField]
    private Text _textUI;

    public string text
    {
        get { return _textUI.text; }
        set { _textUI.text = value; }
    }

    private void Awake()
    {
        if (!_textUI)
        {
            Debug.LogError("_text is not valid");
        }
    }
}
