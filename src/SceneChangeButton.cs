/*
 * Switches from the current scene to the scene chosen by the serialized SceneType on the button's
 * first click. The enum value's name is the scene name given to SceneTransitioner.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniRx.Async;

/// <summary>
/// 決定ボタンにセットするスクリプト
/// </summary>
public class SceneChangeButton : MonoBehaviour
{
    [SerializeField]
    private SceneType _toScene;

    private Button _button;

    void Awake()
    {
        // ボタンコンポーネント取得
        _button = GetComponent<Button>();
        if (!_button)
        {
            Debug.LogError("Button component is not found");
        }

        // ボタン押下に反応するストリームを作成
        _button.onClick.AsObservable().First().Subscribe(_ =>
         {
             // Forget starts the async transition without awaiting it.
             SceneTransitioner.TransitionScene(gameObject.scene, _toScene.ToString()).Forget();
         });
    }

}
