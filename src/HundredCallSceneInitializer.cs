/*
 * Sets up the hundred-call mode scene. Looping BGM fades in and fades out on transition, as in the
 * game scene. The end-of-questions event runs _OnEndGame instead of a direct scene change. That
 * method records the previous and new high scores for correct answers and progress, saves them,
 * and then opens the chapter history. It then advances to the next scenario while the
 * controller-connection lock is held.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sigh;
using Telephone.ChapterHistory.View;

public class HundredCallSceneInitializer : MonoBehaviour
{
    /// <summary>
    /// Typed as ThousandBallDrillGameControl because _OnEndGame reads its correctCount and
    /// progressCount.
    /// </summary>
    [SerializeField]
    private ThousandBallDrillGameControl _connectGameControl;

    [SerializeField]
    private ChapterHistoryView _chapterHistory;

    [SerializeField]
    private float _volumeFadeInTime = 2f;

    private AudioPlayer _bgm;


    private void Awake()
    {
        if (_connectGameControl == null)
        {
            Debug.LogError("connectGameControl is not found");
        }

        if (_chapterHistory == null)
        {
            Debug.LogError("_chapterHistory is not found");
        }
    }

    private void Start()
    {
        _connectGameControl.onEndAllQuestionAsObservable
            .Subscribe(
                _ =>
                {
                    // Fire-and-forget; the subscription does not wait for the save and history
                    // sequence.
                    _OnEndGame().Forget();
                });

        // Started without awaiting, so Start goes on to set up the BGM right away.
        _connectGameControl.WorkStart().Forget();


        _bgm = AudioManager.PlaySound("audio_12905")
            .SetLoop(true);

        _bgm.Play()
            .SetVolume(0f)
            .AddTo(this);

        var fadeInTween = DOTween.To(() => _bgm.volume, volume => _bgm.SetVolume(volume), 1f, _volumeFadeInTime)
            .SetEase(Ease.InOutSine)
            .AddTo(this);

        SceneTransitioner.onOrderTransitionAsObservable
            .Subscribe(_ =>
            {
                fadeInTween.Kill();
                // Fades to silence over 0.5 s; the player is disposed only when the fade
                // completes.
                DOTween.To(() => _bgm.volume, volume => _bgm.SetVolume(volume), 0f, 0.5f)
                    .SetEase(Ease.InOutSine)
                    .AddTo(this)
                    .OnComplete(() =>
                    {
                        _bgm.Dispose();
                    });
            });
    }

    /// <summary>
    /// Runs once the game control signals the end.
    /// </summary>
    private async UniTask _OnEndGame()
    {
        // The current bests are copied into the last* fields before they may be overwritten. With
        // a best of 40 and a run of 55, last becomes 40 and best becomes 55; with a run of 30,
        // both stay 40.
        SaveInspector.model.lastHundredCallModeHighCorrectScore = SaveInspector.model.hundredCallModeHighCorrectScore;
        SaveInspector.model.lastHundredCallModeHighProgressScore = SaveInspector.model.hundredCallModeHighProgressScore;
        // Strict comparison, so a tie leaves the stored best unchanged.
        if (SaveInspector.model.hundredCallModeHighCorrectScore < _connectGameControl.correctCount)
        {
            SaveInspector.model.hundredCallModeHighCorrectScore = _connectGameControl.correctCount;
        }

        if (SaveInspector.model.hundredCallModeHighProgressScore < _connectGameControl.progressCount)
        {
            SaveInspector.model.hundredCallModeHighProgressScore = _connectGameControl.progressCount;
        }

        // The scores are saved before the delay and the history screen.
        SaveInspector.Save();


        await UniTask.Delay(300);
        // The lock is held only while the history view advances to the next scenario, and is
        // cleared after that await returns.
        RewiredControllerConectionManager.isLock = true;
        _chapterHistory.Open();
        await _chapterHistory.ToNextHunderedCallScenarioAsync();
        RewiredControllerConectionManager.isLock = false;
    }
}
