/*
 * Plays a sound clip at the set volume when this object's button is first clicked. Awake fetches
 * and checks the button and clip, then subscribes once to the click stream.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 決定ボタンにセットするスクリプト
/// </summary>
public class ButtonSE : MonoBehaviour
{
    [SerializeField]
    private AudioClip _se;

    [SerializeField, Range(0, 1f)]
    private float _volume = 1f;

    private Button _button;

    void Awake()
    {
        // ボタンコンポーネント取得
        _button = GetComponent<Button>();
        if (!_button)
        {
            Debug.LogError("Button component is not found");
        }

        // サウンドコンポーネントチェック
        if (!_se) { Debug.LogError("_se component is not found"); }

        // ボタンSE登録
        _button.onClick.AsObservable().First().Subscribe(_ =>
        {
            // First() ends the stream after one click, so later clicks play nothing.
            AudioManager.PlaySound(_se).SetVolume(_volume).Play();
        });
    }

}
