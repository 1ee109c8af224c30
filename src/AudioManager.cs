/*
 * Keeps one persistent manager that builds AudioPlayer components on demand from a serialized clip
 * list. The static PlaySound overloads resolve a clip by name and attach a new AudioPlayer to the
 * given object, or to the manager's own object. Each player stays in a tracking list until it is
 * destroyed. Every static call reads the instance set in Awake, so Awake must have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using System.Linq;
using Sigh.AssetBundle;

public class AudioManager : MonoBehaviour
{
    private List<AudioPlayer> _playerList = new List<AudioPlayer>();

	[SerializeField]
	private List<AudioClip> _clipList = new List<AudioClip>();

	private static AudioManager _instance = null;

	private void Awake()
	{
		// A second manager destroys its whole GameObject and leaves the first one as the instance.
		if (_instance)
		{
			Debug.Log("instance is already instantiate");
			Destroy(gameObject);
			return;
		}

		_instance = this;
		DontDestroyOnLoad(this);
	}

	public static AudioPlayer PlaySound(string clipName, GameObject playerObj = null)
	{
		// Matches on the clip asset's name, and with duplicate names the first in list order wins;
		// a miss logs and passes a null clip on to the clip overload.
		AudioClip audioClip = _instance._clipList.Where((clip) => clip.name == clipName).FirstOrDefault();
		if (audioClip == null)
		{
			Debug.LogError("audioclip<" + clipName + "> is not found");
		}

		return PlaySound(audioClip, playerObj);
	}

	public static AudioPlayer PlaySound(AudioClip clip, GameObject playerObj = null)
	{
		if (playerObj == null)
		{
			playerObj = _instance.gameObject;
		}

		AudioPlayer player = playerObj.AddComponent<AudioPlayer>();
		player.clip = clip;

		// The tracking list drops the player when the component is destroyed, whether through its
		// own Dispose or through its GameObject going away.
		player
		.OnDestroyAsObservable()
		.AsObservable()
		.Subscribe(_ => 
		{
			_instance._playerList.Remove(player);
		});

		_instance._playerList.Add(player);

		return player;
	}

	public static AudioPlayer PlaySoundFromAssetBundle(string reference, GameObject playerObj = null)
	{
		return PlaySoundFromAssetBundle(new AssetBundleReference(reference), playerObj);
	}

	public static AudioPlayer PlaySoundFromAssetBundle(AssetBundleReference reference, GameObject playerObj = null)
	{
		if (playerObj == null)
		{
			playerObj = _instance.gameObject;
		}

		Debug.LogWarning("PlaySoundFromAssetBundle is not implement");
		return null;
	}
}
