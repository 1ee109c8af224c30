/*
 * Makes a button toggle the executer's skip mode and tints a target graphic to show that state.
 * Awake caches the Button, checks the serialized references, sets the starting tint, then
 * subscribes to clicks for the life of this component.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Triggers;

[RequireComponent(typeof(Button))]
public class AdvAutoButton : MonoBehaviour
{
    [SerializeField]
    private AdvExecuter _executer = null;

    // 表示要素.
    [SerializeField]
    private Graphic _colorTarget = null;

    // color パレット.
    [SerializeField]
    private Color _enableColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    [SerializeField]
    private Color _disableColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);

    // button.
    private Button _button = null;
    public Button button { get => _button; }

    void Awake()
    {
        _button = GetComponent<Button>();

        if (_button == null)
        {
            Debug.LogError("_button is not valid");
        }

        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }

        if (_colorTarget == null)
        {
            Debug.LogError("_text is not valid");
        }

        // The enabled colour means skip is on and the disabled colour means it is off; the click
        // handler below repeats this mapping after each toggle.
        if (_colorTarget)
        {
            _colorTarget.color = _executer.isSkip
                               ? _enableColor
                               : _disableColor;
        }

        // click event.
        button
            .onClick
            .AsObservable()
            .Subscribe(_ =>
            {
                // Flips skip and then reads the new state back from the executer rather than
                // tracking it locally.
                _executer.Skip(!_executer.isSkip);

                if (_colorTarget)
                {
                    _colorTarget.color = _executer.isSkip
                                       ? _enableColor
                                       : _disableColor;
                }
            })
            .AddTo(this);
    }
}
