/*
 * Holds one sprite per controller input, in a ScriptableObject asset: A, B, X, Y, L, ZL, R, ZR,
 * the four directions, both sticks and both stick presses. Each is a private serialized field
 * assigned in the Inspector.
 */
using System;
using UnityEngine;

/// <summary>
/// ボタンを表す画像たち
/// </summary>
[Serializable]
public class ControllerButtonData : ScriptableObject 
{
    [SerializeField]
    private Sprite _aSprite;

    [SerializeField]
    private Sprite _bSprite;

    [SerializeField]
    private Sprite _xSprite;

    [SerializeField]
    private Sprite _ySprite;

    [SerializeField]
    private Sprite _lSprite;

    [SerializeField]
    private Sprite _zlSprite;

    [SerializeField]
    private Sprite _rSprite;

    [SerializeField]
    private Sprite _zrSprite;

    [SerializeField]
    private Sprite _upSprite;

    [SerializeField]
    private Sprite _downSprite;

    [SerializeField]
    private Sprite _leftSprite;

    [SerializeField]
    private Sprite _rightSprite;

    /// <summary>
    /// Stick sprites and stick-button sprites are separate fields, so moving a stick and pressing
    /// it can show different images.
    /// </summary>
    [SerializeField]
    private Sprite _lStickSprite;

    [SerializeField]
    private Sprite _rStickSprite;

    [SerializeField]
    private Sprite _lStickButtonSprite;

    [SerializeField]
    private Sprite _rStickButtonSprite;

}
