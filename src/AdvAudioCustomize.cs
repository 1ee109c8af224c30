/*
 * Turns "Sound.*" script commands from an AdvExecuter into audio playback, and keeps each started
 * AudioPlayer under a name so that later commands can change its volume, stop it or dispose it.
 * Awake registers one handler per command key in the executer's commandMap. Every handler reads
 * its string arguments and checks how many there are; on bad input it logs and returns instead of
 * throwing. BGMPlay and SEPlay go through _CreateSoundPlay, which resolves the clip, starts it,
 * registers the player and records it as the most recent one. SetVolume and TweenVolume fall back
 * to that most recent player when no name is given, while the other commands need a registered
 * name.
 */
using UnityEngine;
using System.Globalization;
using System;
using System.Linq;
using System.Collections.Generic;
using DG.Tweening;
using UniRx.Async;
using UniRx;
using DG.Tweening.Core;
using UnityEngine.UI;
using Sigh.AssetBundle;
using Sigh;

public class AdvAudioCustomize : MonoBehaviour, IAdvCustomize
{
    [SerializeField]
    private AdvExecuter _executer;

    [SerializeField]
    private List<AudioClip> _audioClipList = new List<AudioClip>();

    /// <summary>
    /// Maps a player name to its live AudioPlayer. Entries are added in _CreateSoundPlay and
    /// removed by the dispose-watch subscription made there.
    /// </summary>
    private Dictionary<string, AudioPlayer> _audioPlayerDictionary = new Dictionary<string, AudioPlayer>();


    public IReadOnlyDictionary<string, AudioPlayer> audioPlayerDictionary => _audioPlayerDictionary;
    /// <summary>
    /// Holds the dispose-watch subscriptions from _CreateSoundPlay. Each one removes itself from
    /// this set once its player reports disposal.
    /// </summary>
    CompositeDisposable _disposable { get; } = new CompositeDisposable();
    /// <summary>
    /// Default target for SetVolume and TweenVolume when no player name is passed. Every BGMPlay
    /// and SEPlay overwrites it.
    /// </summary>
    private AudioPlayer _lastCreateAudioPlayer;




    /// <summary>
    /// Values for the optional second argument of SEPlay. Wait makes the command await the end of
    /// the sound, and None returns at once.
    /// </summary>
    enum _PlayMode
    {
        None,
        Wait,
    }

    void Awake()
    {
        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }

        // Each key is the command name a script uses. Assigning by index replaces any handler
        // already stored under that key.
        _executer.commandMap["Sound.BGMPlay"] = _BGMPlayCommand;
        _executer.commandMap["Sound.SEPlay"] = _SEPlayCommand;
        _executer.commandMap["Sound.SetVolume"] = _SetVolumeCommand;
        _executer.commandMap["Sound.TweenVolume"] = _VolumeTweenCommand;
        _executer.commandMap["Sound.Stop"] = _StopCommand;
        _executer.commandMap["Sound.FadeDestroy"] = _FadeOutDisposeCommand;
        _executer.commandMap["Sound.Destroy"] = _DisposeCommand;
    }

    async UniTask _BGMPlayCommand(ICustomEventArgs arg)
    {
        var args = arg.args;

        if (args.Count < 1)
        {
            Debug.LogError($"[BGMPlay] ArgumentException");
            return;
        }

        var targetName = args[0];
        var playerName = string.Empty;
        if (args.Count >= 2)
        {
            playerName = args[1];
        }

        // The arguments are a sound reference and then an optional player name. For example,
        // "Sound.BGMPlay bgm/title main" keeps the player as "main"; with no name, the player is
        // kept under its clip name.
        var audioPlayer = await _CreateSoundPlay(targetName, playerName);
        // Background music loops, and AddTo(this) ties the returned disposable to this component's
        // lifetime.
        audioPlayer.SetLoop(true)
            .Play(0ul)
            .AddTo(this);
    }

    async UniTask _SEPlayCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError("ArgumentException");
            return;
        }

        var targetName = args[0];
        var playMode = _PlayMode.None;
        var playerName = String.Empty;
        if (args.Count >= 2)
        {
            var mode = args[1];
            // Enum.TryParse is case-sensitive here and leaves playMode at its default, None, when
            // parsing fails, so "wait" or an unknown mode plays without waiting.
            if (!Enum.TryParse(mode, out playMode))
            {
                Debug.LogError($"option<{mode}> is not valid");
            }
        }
        // playerName stays empty, so a sound effect is always registered under its clip name and
        // replaces any earlier player kept under that name.
        var audioPlayer = await _CreateSoundPlay(targetName, playerName);
        audioPlayer.SetLoop(false)
            .PlayOneShot(0ul)
            .AddTo(this);

        if(playMode == _PlayMode.Wait)
        {
            await audioPlayer.EndAsAsync();
        }
    }

    async UniTask _SetVolumeCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError($"[SetVolume] ArgumentException");
            return;
        }

        float value = 1f;
        string valueString;
        var audioPlayer = _lastCreateAudioPlayer;
        // With one argument, it is the volume for the last created player. With two, they are the
        // name and then the volume, so "bgm 0.5" sets player "bgm" to 0.5.
        if (args.Count < 2)
        {
            valueString = args[0];
        }
        else
        {
            valueString = args[1];

            var targetName = args[0];
            if (!_audioPlayerDictionary.ContainsKey(targetName))
            {
                Debug.LogWarning($"targetName<{targetName}> is not found");
                return;
            }

            audioPlayer = _audioPlayerDictionary[targetName];
        }

        // Invariant culture makes "0.5" parse the same way on every device locale.
        if (!float.TryParse(valueString, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
        {
            Debug.LogError($"[SetVolume] args0<{args[0]}> is not number");
            return;
        }
        audioPlayer.SetVolume(value);
    }

    async UniTask _VolumeTweenCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 2)
        {
            Debug.LogError($"[VolumeTween] ArgumentException");
            return;
        }

        string toValueStr, durationStr;
        float toValue = 1f;
        float duration = 0f;
        var audioPlayer = _lastCreateAudioPlayer;

        // With two arguments, they are the target value and the duration for the last created
        // player. With three, the player name comes first, so "bgm 0 1.5" tweens player "bgm"
        // toward 0 with 1.5 as the duration.
        if (args.Count < 3)
        {
            toValueStr = args[0];
            durationStr = args[1];
        }
        else
        {
            toValueStr = args[1];
            durationStr = args[2];

            var targetName = args[0];
            if (!_audioPlayerDictionary.ContainsKey(targetName))
            {
                Debug.LogWarning($"targetName<{targetName}> is not found");
                return;
            }
            audioPlayer = _audioPlayerDictionary[targetName];
        }

        if (!float.TryParse(toValueStr, NumberStyles.Float, CultureInfo.InvariantCulture, out toValue))
        {
            Debug.LogError($"[VolumeTween] args0<{args[0]}> is not number");
            return;
        }
        if (!float.TryParse(durationStr, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError($"[VolumeTween] args1<{args[1]}> is not number");
            return;
        }

        audioPlayer.VolumeTween(toValue, duration);
    }

    async UniTask _StopCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Needs exactly one argument, the player name; any other count logs and does nothing.
        if (args.Count != 1)
        {
            Debug.LogError($"[BGMPlay] ArgumentException");
            return;
        }

        var targetName = args[0];
        if (!_audioPlayerDictionary.ContainsKey(targetName))
        {
            Debug.LogWarning($"targetName<{targetName}> is not found");
            return;
        }

        _audioPlayerDictionary[targetName].Stop(0ul);
    }

    async UniTask _DisposeCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 1)
        {
            Debug.LogError($"[BGMPlay] ArgumentException");
            return;
        }

        var targetName = args[0];
        if (!_audioPlayerDictionary.ContainsKey(targetName))
        {
            Debug.LogWarning($"targetName<{targetName}> is not found");
            return;
        }

        // No entry is removed here. Removal is left to the onDisposeAsObservable subscription made
        // in _CreateSoundPlay.
        _audioPlayerDictionary[targetName].Dispose();
    }

    async UniTask _FadeOutDisposeCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError($"[FadeOutDispose] ArgumentException");
            return;
        }
        var targetName = args[0];
        if (!_audioPlayerDictionary.ContainsKey(targetName))
        {
            Debug.LogWarning($"targetName<{targetName}> is not found");
            return;
        }

        // Default fade length. The && short-circuits, so a missing second argument keeps 0.2,
        // while a present but unparsable one logs and returns.
        float duration = 0.2f;
        if (args.Count >= 2 && !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError($"[FadeOutDispose] args0<{args[0]}> is not number");
            return;
        }

        _audioPlayerDictionary[targetName].FadeOutDispose(duration);
    }

    async UniTask<AudioPlayer> _CreateSoundPlay(string soundReference, string playerName = "")
    {
        var clipName = string.Empty;
        AudioClip audioClip = null;
        // A reference containing "/" is read as an asset bundle reference. The clip is first
        // looked up by asset name in _audioClipList; if it is not there, it is loaded through
        // AssetBundleManager and appended, so later requests reuse it. A reference without "/" is
        // only looked up by name in that list.
        if (soundReference.Contains("/"))
        {
            var reference = new AssetBundleReference(soundReference);
            clipName = reference.assetName;

            audioClip = _audioClipList.Find(clip => clip.name == clipName);
            if (audioClip == null)
            {
                audioClip = await AssetBundleManager.QueryAssetAsync<AudioClip>(reference.path, reference.assetName);

                _audioClipList.Add(audioClip);
            }
        }
        else
        {
            clipName = soundReference;
            audioClip = _audioClipList.Find(clip => clip.name == clipName);
        }

        var audioPlayer = AudioManager.PlaySound(audioClip);

        // Without an explicit name, the player is keyed by clipName, which is the asset name or
        // the plain reference.
        if (string.IsNullOrEmpty(playerName))
        {
            playerName = clipName;
        }

        // A name already in use makes the older player be disposed before the new one takes its
        // key.
        if (_audioPlayerDictionary.ContainsKey(playerName))
        {
            Debug.LogWarning($"AudioPlayer<{playerName}> is already exist.");
            _audioPlayerDictionary[playerName].Dispose();
        }
        _audioPlayerDictionary[playerName] = audioPlayer;

        IDisposable disposable = null;
        // The Where filter removes the entry only while it still holds this player, so disposing
        // an older player replaced under the same name cannot unregister the newer one. The
        // handler then disposes its own subscription and drops it from _disposable.
        disposable = audioPlayer.onDisposeAsObservable
            .Where(_ => _audioPlayerDictionary[playerName] == audioPlayer)
            .Subscribe(_ =>
            {
                _audioPlayerDictionary.Remove(playerName);
                disposable.Dispose();
                _disposable.Remove(disposable);
            });
        _disposable.Add(disposable);

        _lastCreateAudioPlayer = audioPlayer;

        return audioPlayer;
    }
}
