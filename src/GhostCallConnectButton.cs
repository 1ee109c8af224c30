/*
 * Switches a connect button between mouse and controller presentation. Start reads
 * UISelectManager's mode: in mouse mode the button is enabled and interactable and the controller
 * icon hidden; otherwise the icon shows and the button is disabled. Outside mouse mode, focus
 * events from the parent GhostTextArea show or hide the icon and set interactability together.
 * Entering mouse mode restores the mouse presentation; leaving it changes nothing until the next
 * focus event.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(ButtonControllable))]
public class GhostCallConnectButton : MonoBehaviour
{
    [SerializeField]
    private Image _controllerButtonIcon = default;

    private ButtonControllable _buttonControllable = default;
    private GhostTextArea _ghostTextArea = default;

    public SighUIButton button => _buttonControllable.button;

    private void Awake()
    {
        if (!_controllerButtonIcon)
        {
            Debug.LogError("_controllerButtonIcon is not found");
        }

        _buttonControllable = GetComponent<ButtonControllable>();
        if (!_buttonControllable)
        {
            Debug.LogError("_buttonControllable is not found");
        }

        _ghostTextArea = GetComponentInParent<GhostTextArea>();
        if (!_ghostTextArea)
        {
            Debug.LogError("_ghostTextArea is not found");
        }
    }

    private void Start()
    {
        // Focus events in mouse mode are dropped so they cannot turn off the button.
        _ghostTextArea.onFocusAsObservable
            .Where(_ => !UISelectManager.isMouseMode)
            .Subscribe(_OnFocus).AddTo(this);

        UISelectManager.mouseModeAsObservable.Subscribe(_OnChangeMouseMode).AddTo(this);

        _controllerButtonIcon.enabled = !UISelectManager.isMouseMode;
        _buttonControllable.button.interactable = UISelectManager.isMouseMode;
        _buttonControllable.button.enabled = UISelectManager.isMouseMode;
    }

    private void _OnChangeMouseMode(bool mouseMode)
    {
        if (mouseMode)
        {
            _controllerButtonIcon.enabled = false;
            _buttonControllable.button.interactable = true;
            _buttonControllable.button.enabled = true;
        }
    }

    private void _OnFocus(bool flg)
    {
        _controllerButtonIcon.enabled = flg;
        // Only interactable changes here; button.enabled keeps what Start or the mouse-mode
        // handler last set.
        _buttonControllable.button.interactable = flg;
    }
}
