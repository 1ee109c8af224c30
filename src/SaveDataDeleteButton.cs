/*
 * Clears the save data through SaveInspector.Clear on the button's first click. First() makes it
 * fire once, and AddTo ties the subscription to this object's lifetime.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// セーブデータ抹消ボタンにつける用のスクリプト
/// </summary>
[RequireComponent(typeof(Button))]
public class SaveDataDeleteButton : MonoBehaviour
{
    private Button _button;

    void Awake()
    {
        // ボタンコンポーネント取得
        _button = GetComponent<Button>();
        if (!_button)
        {
            Debug.LogError("_button is not found");
        }

        // 登録
        _button.OnClickAsObservable()
            .First()  // １回だけ発行
            .Subscribe(_ => _SaveDataDelete()).AddTo(this);
    }

    /// <summary>
    /// セーブデータ削除
    /// </summary>
    private void _SaveDataDelete()
    {
        SaveInspector.Clear();
    }

}
