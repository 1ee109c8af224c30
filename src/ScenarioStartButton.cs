/*
 * Starts a chosen scenario from the scenario list. On the first click, _GameStart writes the
 * serialized scenario name into ScenarioHierarchy.nextScenario and only then starts the transition
 * to the Scenario scene.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// シナリオ画面一覧から最初に遷移するシナリオを入力する
/// </summary>
[RequireComponent(typeof(Button))]
public class ScenarioStartButton : MonoBehaviour
{
    /// <summary>
    /// Set per button in the Inspector. It is passed on as is, empty or not.
    /// </summary>
    [SerializeField]
    private string _startScenarioName = string.Empty;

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
        _button.OnClickAsObservable()?
           .First()  // １回だけ発行
           .Subscribe(_ =>
           {
               _GameStart();
           }).AddTo(this);
    }

    // ゲーム開始ボタン押下
    private void _GameStart()
    {
        // 遷移先のシナリオ名を決定する
        ScenarioHierarchy.nextScenario = _startScenarioName;

        // お話画面に遷移
        SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString()).Forget();
    }
}
