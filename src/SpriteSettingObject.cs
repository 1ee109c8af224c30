/*
 * Asset with an Inspector-edited sprite list; the property returns the list itself, not a copy.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Tyrano/ScriptableObject/SpriteSetting", fileName = "SpriteSetting")]
public class SpriteSettingObject : ScriptableObject
{
    [SerializeField]
    private List<Sprite> _spriteList = new List<Sprite>();

    public List<Sprite> spriteList => _spriteList;
}
