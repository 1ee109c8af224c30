/*
 * Asset with an Inspector-edited audio clip list; the property returns the list itself, not a
 * copy.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Tyrano/ScriptableObject/SoundSetting", fileName = "SoundSetting")]
public class SoundSettingObject : ScriptableObject
{
    [SerializeField]
    private List<AudioClip> _soundList = new List<AudioClip>();

    public List<AudioClip> soundList => _soundList;
}
