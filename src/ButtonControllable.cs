/*
 * Lets a mapped controller action press a UI button, and shows the button's input icons only
 * outside mouse mode. Releasing the action named in the inspector invokes the button's onClick,
 * but only while the button is active in the hierarchy, interactable and enabled.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

//コントローラで操作可能なボタン処理
[RequireComponent(typeof(SighUIButton))]
public class ButtonControllable : MonoBehaviour {

    [SerializeField]
    private string _controllActionName = string.Empty;

    [SerializeField]
    private Transform _buttonIconParent = null;

    private SighUIButton _button;
    public SighUIButton button
    {
        get { return _button; }
    }

    private EventSystem _eventSystem;
    private PointerEventData _pointerEventData;

    // Use this for initialization
    void Awake()
    {
        _button = GetComponent<SighUIButton>();
        if(!_button)
        {
            Debug.LogError($"{nameof(_button)} is not valid");
        }
        _eventSystem = FindObjectOfType<EventSystem>();
        if (!_eventSystem)
        {
            Debug.LogError($"{nameof(_eventSystem)} is not valid");
        }
        _pointerEventData = new PointerEventData(_eventSystem);

        RewiredControllerConectionManager.firstPlayerInputActionAsObservable
            .Where(_=>_button.gameObject.activeInHierarchy && _button.interactable && _button.enabled)
            .Where(input => input.actionName == _controllActionName)
            .Where(input => input.GetButtonUp())
            .Subscribe(input => _button.onClick.Invoke())
            .AddTo(this);


        _button.onClick.AsObservable().Subscribe(_=>Debug.Log("Success!")).AddTo(this);

        UISelectManager.mouseModeAsObservable
            .Where(_ => _buttonIconParent != null)
            .Subscribe(m=> _buttonIconParent.gameObject.SetActive(!m))
            .AddTo(this);

        // The icon parent is optional; when it is null, neither this nor the mouse-mode
        // subscription touches it.
        if(_buttonIconParent != null)
        {
            _buttonIconParent.gameObject.SetActive(!UISelectManager.isMouseMode);
        }
    }
}
