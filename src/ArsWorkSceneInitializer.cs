/*
 * Starts the game scene. It subscribes so that the end of all questions moves to the scenario
 * scene, then starts the work. It plays looping music faded in from zero volume. When a scene
 * transition is ordered, the fade-in stops, the music fades out over half a second, and then it is
 * disposed.
 */
using UnityEngine;
using UniRx.Async;
using UniRx;
using DG.Tweening;
using Sigh;

public class ArsWorkSceneInitializer : MonoBehaviour
{
    [SerializeField]
    ArsWorkGameControl _connectGameControl = default;

    [SerializeField]
    float _volumeFadeInTime = 2f;

    AudioPlayer _bgm = default;

    void Awake()
    {
        if (_connectGameControl == null)
        {
            Debug.LogError("connectGameControl is not found");
        }
    }

    void Start()
    {
        _connectGameControl.onEndAllQuestionAsObservable.Subscribe((_) => _OnEndGame().Forget());
        _connectGameControl.WorkStart().Forget();

        _bgm = AudioManager.PlaySound("audio_12905").SetLoop(true);
        _bgm.Play().SetVolume(0).AddTo(this);

        Tween fadeInTween = DOTween.To(() => _bgm.volume, (volume) => _bgm.SetVolume(volume), 1, _volumeFadeInTime).SetEase(Ease.InOutSine).AddTo(this);

        SceneTransitioner.onOrderTransitionAsObservable.Subscribe((_) =>
        {
            // Killing the fade-in first keeps it from raising the volume while the fade-out lowers
            // it.
            fadeInTween.Kill();
            DOTween.To(() => _bgm.volume, (volume) => _bgm.SetVolume(volume), 0, 0.5f).SetEase(Ease.InOutSine).AddTo(this)
            .OnComplete(() => _bgm.Dispose());
        }).AddTo(this);
    }
    async UniTask _OnEndGame()
    {
        await SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString());
    }
}
