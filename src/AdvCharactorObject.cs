/*
 * Shows emotions by swapping the image's sprite for one picked by name from a serialized list.
 */
using System.Collections.Generic;
using UnityEngine;
using UniRx.Async;
using Sigh;

public class AdvCharactorObject : AdvCharactorObjectBase
{
    [SerializeField] private List<Sprite> _emotionList = new List<Sprite>();

    private void Awake()
    {
        if (_image == null)
        {
            Debug.LogError("_image is not found");
        }
    }

    public override void SetEmotion(string key)
    {
        // The first sprite whose name equals the key wins, and no match logs and keeps the current
        // sprite.
        var emotion = _emotionList.Find(m => m.name == key);

        if (emotion == null)
        {
            Debug.LogError($"key<{key}>is not found");
            return;
        }

        _image.sprite = emotion;
    }
}
