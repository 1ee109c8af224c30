using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 百回読みモードボタンにつける用のスクリプト
/// </summary>
[RequireComponent(typeof(Button))]
public class HundredCallModeButton : MonoBehaviour
{
    [SerializeField]
    private string _introScenario = string.Empty;

    [SerializeField]
    private bool _forceVisible = false;

    [SerializeField]
    private Text _buttonText = null;

    [SerializeField]
    private Color _releasedColor = default;

    private Button _button;

    // ボタンが押せるかどうか
    private bool _isButtonEnable = false;

    // The text's own size, which the first-time styling enlarges.
    private int _baseFontSize;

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
               _HundredCallModeStart();
           }).AddTo(this);

        _baseFontSize = _buttonText.fontSize;

        // With forced visibility the unlock check is skipped, so _isButtonEnable stays false and
        // Start and OnEnable draw the dimmed text.
        if (_forceVisible)
        {
           _button.gameObject.SetActive(true);
            return;
        }

        // 百回読みモードが解放されている場合は押せるようにする
        _isButtonEnable = SaveInspector.model.isHundredCallRunOpen;
        // Both interactable and enabled are set from the unlock flag, so a locked button neither
        // reacts nor takes selection.
        _button.interactable = _isButtonEnable;
        _button.enabled = _isButtonEnable;
    }

    private void Start()
    {
        // 押せない場合、非活性にする
        if (_isButtonEnable)
        {

            if (SaveInspector.model.firstHundredCallMode)
            {
                // 触れたら解放する表示
                _buttonText.color = _releasedColor;
                // This scales the text's own size by 1.2, so a second call keeps it; for example 30
                // becomes 36.
                _buttonText.fontSize = (int)(_baseFontSize * 1.2f);
            }
        }
        else
        {
            // 触れたら解放する表示
            _buttonText.color = new Color(1, 1, 1, 0.2f);
        }
    }

    /// <summary>
    /// OnEnable runs before Start on the first activation, so the first-time styling is applied
    /// twice, to the same size.
    /// </summary>
    private void OnEnable()
    {
        if (_isButtonEnable)
        {
            if (SaveInspector.model.firstHundredCallMode)
            {
                // 触れたら解放する表示
                _buttonText.color = _releasedColor;
                _buttonText.fontSize = (int)(_baseFontSize * 1.2f);
            }
        }
        else
        {
            // 触れたら解放する表示
            _buttonText.color = new Color(1, 1, 1, 0.2f);
        }
    }

    /// <summary>
    /// 百回読みモード開始
    /// </summary>
    private void _HundredCallModeStart()
    {
        // チュートリアル中だったら、導入画面に飛ばす
        if (SaveInspector.model.firstHundredCallMode)
        {
            // 遷移先のセーブデータを決定する
            ScenarioHierarchy.nextScenario = _introScenario;
            // 最初のタッチまで到達したので、次は百回読みモードを遊べるようセーブしておく
            SaveInspector.model.firstHundredCallMode = false;
            // The flag is cleared and saved before the scene changes, so the intro scenario shows
            // only once even if the transition is cut short.
            SaveInspector.Save();

            // お話画面に遷移
            SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString()).Forget();
        }
        else
        {
            // 百回読みモードシーンに遷移する
            SceneTransitioner.TransitionScene(gameObject.scene, SceneType.ThousandBallDrill.ToString()).Forget();
        }
    }

}
