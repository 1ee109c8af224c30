/*
 * Registers two script tags with a TyranoExecuter. One starts a looping BGM and the other plays a
 * one-shot SE, each chosen by name from a SoundSettingObject list. The constructor builds both tag
 * objects bound to this component, and Awake hands them to the executer through AddTag, finding it
 * by the GameObject name "TyranoExecuter" when none is assigned. When a tag call carries a
 * variable name, the returned audio source is stored in the executer's definedInstanceMap and
 * removed again when it is destroyed. Those destroy subscriptions are gathered in _disposable,
 * which OnDestroy disposes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;

public class AudioTagExcuter : MonoBehaviour
{
    [SerializeField]
    private TyranoExecuter _tyranoExecuter;

    [SerializeField]
    private SoundSettingObject _bgmSetting;
    public SoundSettingObject bgmSetting => _bgmSetting;

    [SerializeField]
    private SoundSettingObject _seSetting;
    public SoundSettingObject seSetting => _seSetting;

    [SerializeField]
    private BGMPlayTag _bgmPlayTag;
    [SerializeField]
    private SEPlayTag _sePlayTag;

    /// <summary>
    /// Collects the OnDestroy subscriptions that remove named audio sources from
    /// definedInstanceMap, so disposing it in OnDestroy stops them from firing after this component
    /// is gone.
    /// </summary>
    private CompositeDisposable _disposable { get; } = new CompositeDisposable();

    /// <summary>
    /// Creating the tag objects here means they exist, each holding this component as its executer,
    /// before Awake registers them.
    /// </summary>
    public AudioTagExcuter()
    {
        _bgmPlayTag = new BGMPlayTag(this);
        _sePlayTag = new SEPlayTag(this);
    }

    private void Awake()
    {
        if (_tyranoExecuter == null)
        {
            Debug.LogWarning("TyranoExecuter is not found.\ndo auto search component.");
            // Fallback lookup by scene object name, used only when the inspector field is left
            // empty.
            var _tyrano = GameObject.Find("TyranoExecuter");
            if (_tyrano == null)
            {
                Debug.LogError("TyranoExecuter is not found");
            }

            _tyranoExecuter = _tyrano.GetComponent<TyranoExecuter>();
            if (_tyranoExecuter == null)
            {
                Debug.LogError("TyranoExecuter is not found");
            }
        }

        _tyranoExecuter.AddTag(_bgmPlayTag);
        _tyranoExecuter.AddTag(_sePlayTag);

    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        this._disposable.Dispose();
    }

    [Serializable]
    private class BGMPlayTag : ExcutableTagBase<AudioTagExcuter>
    {
        public BGMPlayTag(AudioTagExcuter executer) : base(executer, "BGMPlay") { }

        /// <summary>
        /// Takes the BGM name as the first argument; every path, including both error paths,
        /// signals _onPassSubject once, so the script does not stall here.
        /// </summary>
        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 1)
            {
                Debug.LogError($"[{tag}]: 引数が少なすぎます");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }


            var _bgmName = argments[0];

            // If the list holds duplicate names, only the first match is used.
            var _targetBGM = this._executer._bgmSetting.soundList.Where(setting => setting.name == _bgmName).FirstOrDefault();
            if (_targetBGM == null)
            {
                Debug.LogError($"[{tag}]: bgm<{_bgmName}>は見つかりませんでした");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            // Playback loops, and the tag passes right away rather than waiting for the music to
            // end.
            var audioSource = AudioManager.PlaySound(_targetBGM, null).SetLoop(true).Play();

            if (!string.IsNullOrEmpty(name))
            {
                this._executer._tyranoExecuter.definedInstanceMap[name] = audioSource;
                // Removing the entry on destroy keeps definedInstanceMap from holding a destroyed
                // audio source under this name.
                audioSource.OnDestroyAsObservable().Subscribe((_) => {
                    this._executer._tyranoExecuter.definedInstanceMap.Remove(name);
                }).AddTo(this._executer._disposable);

            }
            this._onPassSubject.OnNext(Unit.Default);
        }
    }
    [Serializable]
    private class SEPlayTag : ExcutableTagBase<AudioTagExcuter>
    {
        public SEPlayTag(AudioTagExcuter executer) : base(executer, "SEPlay") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 1)
            {
                Debug.LogError($"[{tag}]: 引数が少なすぎます");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            var _option = PlayOption.none;
            if (argments.Count >= 2)
            {
                var _optionString = argments[1];
                // On failure Enum.TryParse sets _option to the enum default, none, so an unknown
                // option such as "Wait" (matching is case-sensitive) logs an error and the SE
                // still plays without waiting.
                if(!Enum.TryParse(_optionString, out _option))
                {
                    Debug.LogError($"[{tag}]: option<{_optionString}> は存在しません");
                }
            }

            var _seName = argments[0];
            var _targetBGM = this._executer._seSetting.soundList.Where(setting => setting.name == _seName).FirstOrDefault();
            if(_targetBGM == null)
            {
                Debug.LogError($"[{tag}]: bgm<{_seName}>は見つかりませんでした");
                this._onPassSubject.OnNext(Unit.Default);
                return;
            }

            var _audioSource = AudioManager.PlaySound(_targetBGM, null).SetLoop(false).PlayOneShot();
            if (!string.IsNullOrEmpty(name))
            {
                this._executer._tyranoExecuter.definedInstanceMap[name] = _audioSource;
                _audioSource.OnDestroyAsObservable().Subscribe((_) => {
                    this._executer._tyranoExecuter.definedInstanceMap.Remove(name);
                }).AddTo(this._executer._disposable);

            }

            // none passes immediately; wait defers the pass until onEndAsObservable fires, so the
            // script resumes only once the one-shot sound has finished.
            switch (_option)
            {
                case PlayOption.none:
                    this._onPassSubject.OnNext(Unit.Default);
                    break;
                case PlayOption.wait:
                    _audioSource.onEndAsObservable.Subscribe((_) =>
                    {
                        this._onPassSubject.OnNext(Unit.Default);
                    });
                    break;
            }
        }
    }

    private enum PlayOption
    {
        none,
        wait
    }
}
