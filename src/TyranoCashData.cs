/*
 * Holds private lists of images, BGM and sound-effect clips, and scenario strings, each starting
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class TyranoCashData
{
    private List<UnityEngine.UI.Image> _imageList = new List<UnityEngine.UI.Image>();
    private List<AudioClip> _bgmList = new List<AudioClip>();
    private List<AudioClip> _seList = new List<AudioClip>();
    private List<string> _scenarioList = new List<string>();
}
