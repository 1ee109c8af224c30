/*
 * Shows an integer count in a Text, which is looked up in the children if none is assigned.
 * Setting progressCount stores the value and rewrites the text; no range check is made.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

public class ProgressUI : MonoBehaviour
{
    [SerializeField]
    private Text _textUI;

    private int _progressCount = 0;

    public int progressCount
    {
        get => _progressCount;
        set { _InternalSetProgressCount(value); }
    }

    private void Awake()
    {
        if (_textUI == null)
        {
            _textUI = GetComponentInChildren<Text>();
        }

        if (_textUI == null)
        {
            Debug.LogError("_textUI is not valid");
        }

        // Shows the initial value, 0, before any assignment.
        _textUI.text = _progressCount.ToString();
    }

    private void _InternalSetProgressCount(int to)
    {
        _progressCount = to;
        
        _textUI.text = _progressCount.ToString();
    }
}
