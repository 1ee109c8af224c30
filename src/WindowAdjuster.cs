/*
 * Keeps a windowed player at the inspector aspect ratio by shrinking whichever side is too long
 * whenever the screen size changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UniRx;

public class WindowAdjuster : MonoBehaviour
{
    private static WindowAdjuster _instance;

    [SerializeField]
    Vector2 _aspectRate;
    private int _lastWidth, _lastHeight;

    private void Awake()
    {
        // A later instance only logs a warning; it is neither registered nor kept across scene
        // loads.
        if(_instance != null)
        {
            Debug.LogWarning($"{nameof(WindowAdjuster)} instance is already instantiate");
            return;
        }

        _instance = this;
        DontDestroyOnLoad(this);
    }

    private void FixedUpdate()
    {
        // Nothing to adjust until either side changes.
        if (_lastWidth == Screen.width && _lastHeight == Screen.height)
        {
            return;
        }

        // アスペクト比に合わせたサイズを求める
        var aspectWidth = Screen.height / _aspectRate.y * _aspectRate.x;
        var aspectHeight = Screen.width / _aspectRate.x * _aspectRate.y;

        // ウィンドウサイズを調整し、常にアスペクト比を適用する
        if (aspectHeight < Screen.height)
        {
            Screen.SetResolution(Screen.width, (int)aspectHeight, false);
            return;
        }
        if (aspectWidth < Screen.width)
        {
            Screen.SetResolution((int)aspectWidth, Screen.height, false);
            return;
        }

        // ウィンドウサイズ情報を更新
        _lastWidth = Screen.width;
        _lastHeight = Screen.height;
    }
}
