/*
 * Wraps an AudioSource that it creates on its own GameObject, offering chainable play, stop, loop
 * and volume calls plus string-named commands. Awake polls the source time every frame. A forward
 * step adds to the play time and is reported as progress. A backward step is treated as a wrap and
 * raised as an end event for one-shot play, or as a loop event otherwise. PlayOneShot and
 * FadeOutDispose both finish through Dispose, which kills the volume tween and destroys the source
 * and this component.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UniRx.Async;
using DG.Tweening;
using System.Linq;

public class AudioPlayer : MonoBehaviour, IStringFunctionExecutable, IDisposable
{
	// 音源
	public AudioClip clip
	{
		get
		{
			return _source.clip;
		}
		set
		{
			_source.clip = value;
		}
	}

	public bool isOneShot
	{
		get
		{
			return _isOneShot;
		}
	}

	private Subject<Unit> _onLoopSubject = new Subject<Unit>();

	private Subject<Unit> _onEndSubject = new Subject<Unit>();

	private Subject<Unit> _onDisposeSubject = new Subject<Unit>();

	private Subject<float> _onPlayingSubject = new Subject<float>();

	public IObservable<Unit> onLoopAsObservable
	{
		get
		{
			return _onLoopSubject;
		}
	}

	public IObservable<Unit> onEndAsObservable
	{
		get
		{
			return _onEndSubject;
		}
	}

	public IObservable<Unit> onDisposeAsObservable
	{
		get
		{
			return _onDisposeSubject;
		}
	}

	public IObservable<float> onPlayingAsObservable
	{
		get
		{
			return _onPlayingSubject;
		}
	}

	public float volume
	{
		get
		{
			return _source.volume;
		}
	}

	public bool isPlaying
	{
		get
		{
			return _source.isPlaying;
		}
	}

	private AudioSource _source = null;

	private bool _isOneShot = false;

	private IDisposable _dispose = null;

	private float _lastTime = 0;

	private float _playTime = 0;

	private Tween _volumeTween = null;

	private bool _isDisposed = false;

	/// <summary>
	/// Dispatches a command by name. Numbers are parsed with the invariant culture, so "0.5" reads
	/// the same in any locale. An unparsable value falls back to 1, while a too-short argument list
	/// logs and does nothing.
	/// </summary>
	public void ExecuteFunction(List<string> argments, string functionName)
	{
		switch (functionName)
		{
			case "Play":
				Play();
				break;	
			case "Stop":
				Stop();
				break;
			case "Dispose":
				Dispose();
				break;
			case "SetVolume":
			{
				float volume = 1;
				if (argments.Count < 1)
				{
					Debug.LogError("[AudioPlayer.SetVolume] 引数が少なすぎます");
					break;
				}
				if (!float.TryParse(argments[0], NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
				{
					Debug.LogError("[AudioPlayer] 引数1のVolumeは数字である必要があります");
					volume = 1;
				}
				SetVolume(volume);
			}
			break;
			case "Fade":
			{
				float volume = 1;
				float time = 1;
				// Fade takes the target volume and then the duration; for example, ["0", "2"]
				// tweens to silence over two seconds.
				if (argments.Count < 2)
				{
					Debug.LogError("[AudioPlayer.Fade] 引数が少なすぎます");
					break;
				}
				if (!float.TryParse(argments[0], NumberStyles.Float, CultureInfo.InvariantCulture, out volume))
				{
					Debug.LogError("[AudioPlayer] 引数1のVolumeは数字である必要があります");
					volume = 1;
				}
				if (!float.TryParse(argments[1], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
				{
					Debug.LogError("[AudioPlayer] 引数2のTimeは数字である必要があります");
					time = 1;
				}
				VolumeTween(volume, time);
			}
			break;
			case "FadeOutDispose":
			{
				float time = 1;
				if (argments.Count < 1)
				{
					Debug.LogError("[AudioPlayer.FadeOutDispose] 引数が少なすぎます");
					break;
				}
				if (!float.TryParse(argments[0], NumberStyles.Float, CultureInfo.InvariantCulture, out time))
				{
					Debug.LogError("[AudioPlayer] 引数1のTimeは数字である必要があります");
					time = 1;
				}
				FadeOutDispose(time);
			}
			break;
			default:
				Debug.LogError("[AudioPlayer] 関数<" + functionName + ">");
				break;
		}
	}

	private void Awake()
	{
		_source = gameObject.AddComponent<AudioSource>();
		_source.loop = false;
		_lastTime = _source.time;

		_dispose =
		_source
		.ObserveEveryValueChanged(source => source.time)
		.Subscribe(
			time => 
			{
				// Skips values equal to the last recorded time, so nothing is reported without
				// movement.
				if (time == _lastTime)
				{
					return;
				}

				// 経過時間
				_onPlayingSubject.OnNext(time);

				// ループしているかを確認
				if (time < _lastTime)
				{
					if (_isOneShot)
					{
						// OneShotが終了
						_onEndSubject.OnNext(Unit.Default);
					}
					else
					{
						// ループ
						_onLoopSubject.OnNext(Unit.Default);
					}
					// Time across a wrap is the rest of the clip plus the new position: for a 10 s
					// clip, last 9.5 and now 0.3 give 0.5 + 0.3 = 0.8 s.
					_playTime += clip.length - _lastTime + time;
				}
				else
				{
					_playTime += time - _lastTime;
				}

				_lastTime = time;
			}
		);
	}

	private void OnDestroy()
	{
		// Raises the dispose event only if Dispose has not already done so, so subscribers see it
		// once however the component goes away.
		if (!_isDisposed)
		{
			_onDisposeSubject.OnNext(Unit.Default);
		}

		_isDisposed = true;
	}

	/// <summary> 再生処理  </summary>
	public AudioPlayer Play(ulong delay = 0)
	{
		if (_isDisposed)
		{
			return this;
		}

		_source.Play(delay);

		return this;
	}

	/// <summary> 停止処理  </summary>
	public AudioPlayer Stop(ulong delay = 0)
	{
		if (_isDisposed)
		{
			return this;
		}

		_source.Stop();

		return this;
	}

	public void Dispose()
	{
		if (_isDisposed)
		{
			return;
		}

		// Set before the event, so handlers that call back into this player hit the disposed
		// guards.
		_isDisposed = true;

		_onDisposeSubject.OnNext(Unit.Default);

		// A running volume tween would go on writing to the destroyed source.
		if (_volumeTween != null)
		{
			_volumeTween.Kill();
		}

		// Only the source and this component are destroyed and the GameObject remains, so a player
		// on a shared object removes just itself.
		Destroy(_source);
		Destroy(this);
	}

	public async UniTask EndAsAsync()
	{
		// Returns at once for a one-shot whose source time has already dropped below the last
		// recorded time, before the frame poll reports that wrap.
		if (_isOneShot && _source.time < _lastTime)
		{
			return;
		}

		bool isDone = false;

		var endDisposable = _onEndSubject
		.Subscribe(
			_ => 
			{
				isDone = true;
			}
		);

		// A player started with Play has no end event: it has ended once its source stops playing.
		await UniTask.WaitUntil(() => {
			return isDone || !_source.isPlaying;
		}, PlayerLoopTiming.Update);
		// Releasing the end subscription after the wait keeps repeated awaits from piling up
		// handlers.
		endDisposable.Dispose();
	}

	/// <summary> OneShot再生 </summary>
	public AudioPlayer PlayOneShot(ulong delay = 0)
	{
		if (_isDisposed)
		{
			return this;
		}

		// Marks the player so the next wrap in the time poll is reported as an end rather than a
		// loop.
		_isOneShot = true;

		_onEndSubject
		.Subscribe(
			_ => 
			{
				Dispose();
			}
		);

		_source.Play(delay);

		return this;
	}

	/// <summary> ループの有無 </summary>
	public AudioPlayer SetLoop(bool repeat)
	{
		if (_isDisposed)
		{
			return this;
		}

		_source.loop = repeat;

		return this;
	}

	/// <summary> ボリューム変更 </summary>
	public AudioPlayer SetVolume(float volume)
	{
		if (_isDisposed)
		{
			return this;
		}

		_source.volume = volume;

		return this;
	}

	/// <summary> ボリューム変更 </summary>
	public Tween VolumeTween(float toVolume, float time)
	{
		// Killing the running tween first keeps two tweens from writing the volume at once. The
		// stored tween is the one Dispose and FadeOutDispose kill.
		if (_volumeTween != null)
		{
			_volumeTween.Kill();
		}

		_volumeTween =
		DOTween
		.To(() => _source.volume, volume => _source.volume = volume, toVolume, time)
		.SetEase(Ease.InOutSine);

		return _volumeTween;
	}

	/// <summary> フェードアウトして終了 </summary>
	public AudioPlayer FadeOutDispose(float time)
	{
		if (_isDisposed)
		{
			return this;
		}

		if (_volumeTween != null)
		{
			_volumeTween.Kill();
		}

		// Fades from the current volume to zero over the given time, and disposing on completion
		// ends the player.
		_volumeTween =
		DOTween
		.To(() => _source.volume, volume => _source.volume = volume, 0, time)
		.SetEase(Ease.InOutSine)
		.OnComplete(() => 
		{
			Dispose();
		});

		return this;
	}
}
