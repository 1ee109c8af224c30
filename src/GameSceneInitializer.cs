/*
 * Sets up the game scene on Start. It subscribes so that finishing all questions moves to the
 * scenario scene, starts the work, and plays looping BGM that fades from silence to full volume.
 * When any scene transition is ordered, the fade-in is stopped and the volume fades to zero over
 * 0.5 s, after which the player is disposed.
 */
using UniRx;
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Sigh;

public class GameSceneInitializer : MonoBehaviour
{
    [SerializeField]
    private ConnectGameControl _connectGameControl;

    [SerializeField]
    private float _volumeFadeInTime = 2f;

    private AudioPlayer _bgm;

    private void Awake()
    {
        if (_connectGameControl == null)
        {
            Debug.LogError("connectGameControl is not found");
        }
    }

    private void Start()
    {

        _connectGameControl.onEndAllQuestionAsObservable
            .Subscribe(
                _ =>
                {
                    // The target scene name is the enum member's name produced by ToString.
                    SceneTransitioner.TransitionScene(gameObject.scene, SceneType.Scenario.ToString());
                });

        // Called after the end subscription is made, so the end event cannot be missed.
        _connectGameControl.WorkStart();

        _bgm = AudioManager.PlaySound("audio_12905")
            .SetLoop(true);



        // Playback starts at volume 0 so the tween below ramps up from silence.
        _bgm.Play()
            .SetVolume(0f)
            .AddTo(this);

        var fadeInTween = DOTween.To(() => _bgm.volume, volume => _bgm.SetVolume(volume), 1f, _volumeFadeInTime)
            .SetEase(Ease.InOutSine)
            .AddTo(this);

        SceneTransitioner.onOrderTransitionAsObservable
            .Subscribe(_ =>
            {
                // The fade-in is killed first so two tweens do not write the volume at the same
                // time.
                fadeInTween.Kill();
                DOTween.To(() => _bgm.volume, volume => _bgm.SetVolume(volume), 0f, 0.5f)
                    .SetEase(Ease.InOutSine)
                    .AddTo(this)
                    .OnComplete(() =>
                    {
                        _bgm.Dispose();
                    });
            })
            .AddTo(this);
    }

    private void Update()
    {

    }
}
