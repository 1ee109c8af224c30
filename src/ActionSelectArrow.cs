/*
 * Lets a gamepad stick point an arrow at one of the connected game's active text areas, and keeps
 * the area it points at focused. Each frame the stick rotates the arrow. Then the area whose
 * direction from the arrow is angularly closest to the arrow's up vector is picked. Focus is
 * pushed to every area only when that pick changes. The component is enabled only outside mouse
 * mode, and disabling it hides the arrow and unfocuses every area.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UniRx;
using Rewired;

public class ActionSelectArrow : MonoBehaviour
{

    [SerializeField]
    private Image _arrowImage;

    [SerializeField]
    private ConnectGameControl _connectGameControl;

    private RectTransform _rectTransform;
    private Player _player;
    private GhostTextArea _focusGhostTextArea = null;

    // Use this for initialization
    void Awake()
    {
        if (!_arrowImage)
        {
            Debug.LogError($"{nameof(_arrowImage)} is not valid");
        }
        _player = ReInput.players.GetPlayer(0);
        if (_player == null)
        {
            Debug.LogError($"{nameof(_player)} is not valid");
        }
        _rectTransform = GetComponent<RectTransform>();
        if (_rectTransform == null)
        {
            Debug.LogError($"{nameof(_rectTransform)} is not valid");
        }
        if(_connectGameControl == null)
        {
            Debug.LogError($"{nameof(_connectGameControl)} is not valid");
        }

        // Starts in the state matching the current mode, then follows each mouse-mode change; the
        // subscription is disposed with this object.
        enabled = !UISelectManager.isMouseMode;
        UISelectManager.mouseModeAsObservable.Subscribe((m) => enabled = !m).AddTo(this);

        //最初からUIが現れてないダミーGhostTextareaを作るためのハック
        foreach (var textArea in _connectGameControl.activeGhostTextArea)
        {
            textArea.Focus(false);
        }
    }

    private void OnEnable()
    {
        // 選択矢印を点灯
        _arrowImage.enabled = true;
        _focusGhostTextArea = null; // 強制的に更新を発生させるため選択UIをリセット
        _TextAreaFocus();
    }

    private void OnDisable()
    {
        // 選択矢印を消灯
        _arrowImage.enabled = false;

        // 選択UIを暗くする
        foreach (var textArea in _connectGameControl.activeGhostTextArea)
        {
            textArea.Focus(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

        _ArrowVectorControl();
        _TextAreaFocus();
    }

    //矢印の方向を求める
    private void _ArrowVectorControl()
    {
        if (_player == null) return;
        var inputStickX = _player.GetAxis("SelectCallingStickX");
        var inputStickY = _player.GetAxis("SelectCallingStickY");
        Vector2 inputStick = new Vector2(inputStickX, inputStickY);
        if (!_arrowImage) return;
        
        // Stick readings shorter than 0.1 are treated as no input, so the arrow keeps its last
        // direction instead of snapping back.
        if (inputStick.magnitude >= 0.1f){
            _arrowImage.rectTransform.up = inputStick;
        }
    }

    // _textAreaがアクティブになっていなければ、アクティベーションを行う
    private void _TextAreaFocus()
    {
        // An answered area unfocuses itself, so it is forgotten here and focused again when it reopens.
        if (_focusGhostTextArea && _focusGhostTextArea.disappearing) _focusGhostTextArea = null;
        var selectingTextArea = _GetSelectingTextArea();

        if (!selectingTextArea) return;
        // Focus calls are skipped while the pick is unchanged, so the areas are refocused only
        // when the selection moves.
        if (selectingTextArea == _focusGhostTextArea) return;
        _focusGhostTextArea = selectingTextArea;

        foreach(var items in _connectGameControl.activeGhostTextArea)
        {
            items.Focus(items == selectingTextArea);
        }
    }

    //現在指している方向から選択しているタスクActivateする
    private GhostTextArea _GetSelectingTextArea()
    {
        var vector = _rectTransform.up;
        var minAngle = float.PositiveInfinity;
        GhostTextArea closestTextArea = null;

        // Disappearing areas are never candidates; with none left the result is null and the
        // current focus stays as it is.
        foreach (var textArea in _connectGameControl.activeGhostTextArea
                                    .Where(m=>!m.disappearing))
        {
            var diff = (textArea.rectTransform.position - _rectTransform.position).normalized;
            var angle = Mathf.Abs(SighMath.SignedAngle(vector,diff));
            // The comparison is strict, so on a tie the earlier area in the list keeps the pick.
            if(minAngle > angle)
            {
                minAngle = angle;
                closestTextArea = textArea;
            }
        }

        return closestTextArea;
    }
}
