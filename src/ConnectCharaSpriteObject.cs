/*
 * Asset holding a list of sprites edited in the inspector, exposed through spriteList, which has
 * no setter.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tyrano/ScriptableObject/ConnectCharaSprite", fileName = "ConnectCharaSprite")]

public class ConnectCharaSpriteObject : ScriptableObject
{
    [SerializeField]
    List<Sprite> _spriteList = new List<Sprite>();
    public List<Sprite> spriteList { get => _spriteList; }
}
