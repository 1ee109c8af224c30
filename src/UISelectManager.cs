/*
 * Tracks whether UI input is coming from the mouse or from the first player's Rewired input, and
 * keeps a reference to an EventSystem across scene changes. Update switches into mouse mode on a
 * click or scroll. A controller press or nonzero axis switches back and, if nothing is selected,
 * selects a usable SighUIButton. Scene handlers keep the EventSystem reference off any scene being
 * unloaded. The static accessors read the single kept instance, so Awake must have run first.
 */
using System;
using System.Linq;
using Rewired;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UISelectManager : MonoBehaviour
{
    public static bool isMouseMode => _instance._isMouseMode;
    
    public static bool isAutoFocus = true;

    public static IObservable<bool> mouseModeAsObservable => _instance._mouseModeSubject;

    private static UISelectManager _instance = null;
    
    private EventSystem _currentEventSystem;
    
    private bool _isMouseMode = false;
    private Subject<bool> _mouseModeSubject { get; } = new Subject<bool>();
    
    private void Awake()
    {
        // Only the first instance is kept and carried across scenes; a later copy destroys its own
        // GameObject and returns before replacing _instance.
        if(_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Start()
    {
        // The filter passes only a button press on its first frame or an axis away from zero, so
        // idle input events neither leave mouse mode nor trigger auto focus.
        RewiredControllerConectionManager
            .firstPlayerInputActionAsObservable
            .Where(inputEvent => inputEvent.GetButtonDown() || inputEvent.GetAxis() != 0)
            .Subscribe(_OnInputEvent)
            .AddTo(this);
        
        _currentEventSystem = _FindCurrentEventSystem();
        SceneManager.sceneUnloaded += _OnSceneUnloaded;
        SceneManager.sceneLoaded += _OnSceneLoaded;
    }

    private void Update()
    {
        // Mouse polling stops once in mouse mode; only _OnInputEvent switches it back off.
        if(isMouseMode)
        {
            return;
        }
        
        if(_IsAnyMouseInput())
        {
            _SwitchMouseMode(true);
        }
    }

    private void OnDestroy()
    {
        SceneManager.sceneUnloaded -= _OnSceneUnloaded;
        SceneManager.sceneLoaded -= _OnSceneLoaded;
    }

    private bool _IsAnyMouseInput()
    {
        //左クリック
        if(Input.GetMouseButtonDown(0))
        {
            return true;
        }
        
        //右クリック
        if(Input.GetMouseButtonDown(1))
        {
            return true;
        }
        
        //ホイール
        if(Input.mouseScrollDelta != Vector2.zero)
        {
            return true;
        }
        
        return false;
    }

    private void _SwitchMouseMode(bool mode)
    {
        Debug.Log($"MouseMode:{mode}");
        
        _isMouseMode = mode;
        _mouseModeSubject.OnNext(_isMouseMode);
    }
    
    private void _OnInputEvent(InputActionEventData eventData)
    {
        if(isMouseMode)
        {
            _SwitchMouseMode(false);
        }
        
        if(!isAutoFocus)
        {
            return;
        }
        
        if(!_currentEventSystem)
        {
            return;
        }

        // An existing selection is left alone; auto focus only fills an empty one.
        if(_currentEventSystem.currentSelectedGameObject)
        {
            return;
        }

        // Takes the first match in FindObjectsOfType order, skipping hidden, non-interactable and
        // navigation-disabled buttons.
        var targetButton = FindObjectsOfType<SighUIButton>()
            .Where(button => button.isActiveAndEnabled && button.interactable && button.navigation.mode != Navigation.Mode.None)
            .FirstOrDefault();

        if(!targetButton)
        {
            return;
        }
        
        targetButton.Select();
    }

    private EventSystem _FindCurrentEventSystem()
    {
        return FindObjectsOfType<EventSystem>().FirstOrDefault();
    }

    private void _OnSceneUnloaded(Scene scene)
    {
        if(!_currentEventSystem)
        {
            return;
        }

        // Acts only when the unloaded scene owns the held EventSystem, replacing it with one from
        // another scene or null if none remains.
        if(_currentEventSystem.gameObject.scene != scene)
        {
            return;
        }

        _currentEventSystem = FindObjectsOfType<EventSystem>()
            .Where(eventSystem => eventSystem.gameObject.scene != scene)
            .FirstOrDefault();
    }

    private void _OnSceneLoaded(Scene scene, LoadSceneMode loadSceneMode)
    {
        // A held EventSystem is kept; a newly loaded scene's one is adopted only when none is
        // held.
        if(_currentEventSystem)
        {
            return;
        }
        
        _currentEventSystem = _FindCurrentEventSystem();
    }
}
