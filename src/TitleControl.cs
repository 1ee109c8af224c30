/*
 * Plays looping title music on Start and selects the first button if one is set. When a scene
 * transition is ordered or the object is destroyed, whichever comes first, the music fades to zero
 * over 0.5 s and is then disposed.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TitleControl : MonoBehaviour
{
    [SerializeField]
    UnityEngine.UI.Button _firstSelectButton = null;

    private AudioPlayer _bgm;
    private Tween _bgmTween;

    void Awake()
    {
    }

    void Start()
    {
        _bgm = AudioManager.PlaySound("audio_12905")
            .SetLoop(true);
        SceneTransitioner.onOrderTransitionAsObservable.Subscribe(_ =>
        {
            // A non-null _bgmTween means the fade has already started, so the second trigger is
            // ignored.
            if (_bgmTween != null)
            {
                return;
            }
            _BgmFadeDestroy();
        }).AddTo(this);
        _bgm.Play();
        // 初期選択の制御
        if (_firstSelectButton)
        {
            _firstSelectButton.Select();
        }
    }

    private void OnDestroy()
    {
        if (_bgmTween != null)
        {
            return;
        }
        _BgmFadeDestroy();
    }

    void Update()
    {

    }

    /// <summary>
    /// BGMを消しながら削除する処理 
    /// </summary>
    void _BgmFadeDestroy()
    {
        // Volume is tweened through SetVolume, and the player is disposed only after the fade
        // completes.
        _bgmTween = DOTween.To(() => _bgm.volume, volume => _bgm.SetVolume(volume), 0, 0.5f)
            .SetEase(Ease.InOutSine)
            .OnComplete(() => {
                _bgm.Dispose();        
            });
    }
}
