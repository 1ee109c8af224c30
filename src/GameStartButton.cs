/*
 * Starts play from a button by choosing a scenario from the save data and opening the Scenario
 * scene on the first click. _GameStart writes the choice from _GetCurrentScenario into the static
 * ScenarioHierarchy.nextScenario before starting the transition, so the value is set before the
 * scene changes.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ゲーム起動時間する最初のボタン
/// </summary>
[RequireComponent(typeof(Button))]
public class GameStartButton : MonoBehaviour
{
    /// <summary>
    /// Used only when the save holds no opened scenario keys.
    /// </summary>
    [SerializeField]
    private string _defaultScenarioName = string.Empty;

    private Button _button;

    void Awake()
    {
        // ボタンコンポーネント取得
        _button = GetComponent<Button>();
        if (!_button)
        {
            Debug.LogError("_button is not found");
        }

        // ボタン登録
        _button.OnClickAsObservable()?
           .First() // １回だけ発行
           .Subscribe(_ =>
           {
               _GameStart();
           }).AddTo(this);
    }

    // ゲーム開始ボタン押下
    private void _GameStart()
    {
        // 遷移先のセーブデータを決定する
        ScenarioHierarchy.nextScenario = _GetCurrentScenario();

        // お話画面に遷移
        SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString()).Forget();
    }

    /// <summary>
    /// 現在のセーブデータから、どのお話から始めるか返す
    /// </summary>
    private string _GetCurrentScenario()
    {
        var model = SaveInspector.model;
        // With keys [a, b, c] the last one, c, is returned. An empty list falls back to
        // _defaultScenarioName.
        if (model.openScenarioKeyList.Count == 0)
        {
            // お話データが空だったら最初のお話に遷移する
            return _defaultScenarioName;
        }
        else
        {
            // お話データの最後を取ってくる
            return System.Linq.Enumerable.Last(model.openScenarioKeyList);
        }
    }
}
