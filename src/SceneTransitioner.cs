/*
 * Loads scenes by name through Addressables from the Assets/Game/Scenes folder, hiding each load
 * behind a screen fade. isTransitioning guards against overlapping requests, so a second request
 * made while it is set is logged and dropped. During a transition, subscribers are told the target
 * name first. Then the screen fades out, the scene loads under a loading logo, the names and flag
 * update, and the fade-in is awaited. __Initialize loads the first scene the same way but without
 * the fade-out or logo.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UniRx.Async;
using UnityEngine.Events;
using DG.Tweening;

/// <summary>
/// シーン間のロード管理を行うモジュール
/// </summary>
public static class SceneTransitioner
{
    private static Subject<string> _onOrderTransitionSubject = new Subject<string>();

    /// <summary>
    /// 遷移が命令された時に一度通知されるシーケンスを取得
    /// </summary>
    public static IObservable<string> onOrderTransitionAsObservable
    {
        get { return _onOrderTransitionSubject; }
    }

    /// <summary>
    /// 遷移中かどうかを取得します
    /// </summary>
    public static bool isTransitioning { get; private set; } = false;

    /// <summary>
    /// 最後に遷移要求されたシーン名を取得します
    /// </summary>
    public static string lastOrderSceneName { get; private set; } = string.Empty;

    /// <summary>
    /// 現在読み込まれているシーン名を取得します
    /// </summary>
    public static string nowSceneName { get; private set; } = string.Empty;

    /// <summary>
    /// 初期化処理を行います。
    /// この関数はゲームのエントリーポイントで一度だけ行ってください。
    /// </summary>
    /// <param name="firstSceneName"></param>
    /// <returns></returns>
    public static async UniTask __Initialize(string firstSceneName)
    {
        // 指定された初期シーンをロードする
        lastOrderSceneName = firstSceneName;
        isTransitioning = true;

        await Addressables.LoadSceneAsync($"Assets/Game/Scenes/{firstSceneName}.unity");

        nowSceneName = lastOrderSceneName;
        isTransitioning = false;


        // Forget starts the fade-in without awaiting it, so __Initialize completes as soon as the
        // scene has loaded.
        FaderCanvas.FadeIn().Forget();
    }

    /// <summary>
    /// 指定された名前のシーンに遷移します
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public static async UniTask TransitionScene(string sceneName)
    {
        await TransitionScene(SceneManager.GetActiveScene(), sceneName);
    }

    /// <summary>
    /// 指定された名前のシーンに遷移します
    /// </summary>
    /// <param name="scene"></param>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public static async UniTask TransitionScene(this Scene scene, string sceneName)
    {
        // 既に遷移命令が行われている場合はエラー
        if (isTransitioning)
        {
            Debug.LogWarning($"SceneTransioner ordered<{sceneName}>,\n but it was already ordered<{lastOrderSceneName}>");
            return;
        }
        isTransitioning = true;

        // 遷移命令通知
        _onOrderTransitionSubject.OnNext(sceneName);
        lastOrderSceneName = sceneName;

        // 画面を隠すまで待つ
        await FaderCanvas.FadeOut();

        // 次のシーンをロードする
        FaderCanvas.loadingLogo.enabled = true;
        await Addressables.LoadSceneAsync($"Assets/Game/Scenes/{sceneName}.unity");

        // 遷移状態を終了
        nowSceneName = lastOrderSceneName;
        // The flag clears before the fade-in, so a new transition can be requested while the
        // screen is still fading in.
        isTransitioning = false;
        FaderCanvas.loadingLogo.enabled = false;

        // 見えるまで待つ
        await FaderCanvas.FadeIn();
    }

    /// <summary>
    /// 指定された名前のシーンに遷移します
    /// </summary>
    /// <param name="sceneName"></param>
    /// <returns></returns>
    public static async UniTask Transition(string sceneName)
    {
        await TransitionScene(SceneManager.GetActiveScene(), sceneName);
    }

    /// <summary>
    /// 指定された名前のシーンが読み込まれているかどうかを取得します
    /// </summary>
    /// <param name="sceneName"></param>
    public static bool ContainsScene(string sceneName)
    {
        // Checks every loaded scene, not only the active one, comparing names exactly.
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            if (SceneManager.GetSceneAt(i).name == sceneName)
            {
                return true;
            }
        }
        return false;
    }
}
