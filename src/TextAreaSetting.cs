/*
 * Asset holding a list of text-area styles; each element pairs a name with the background sprite
 * and text rect that TextArea.textAreaSetting applies.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[CreateAssetMenu(menuName = "Tyrano/ScriptableObject/TextAreaSetting", fileName = "TextAreaSetting")]
public class TextAreaSettingObject : ScriptableObject
{
    [SerializeField]
    private List<TextAreaSettingElement> _textAreaList = new List<TextAreaSettingElement>();

    public List<TextAreaSettingElement> textAreaList => _textAreaList;
}

/// <summary>
/// Serializable so it can be edited inline in the asset list and in TextArea's test field.
/// </summary>
[Serializable]
public class TextAreaSettingElement
{
    [SerializeField]
    private string _name;
    [SerializeField]
    private Sprite _textAreaBackSprite;
    [SerializeField]
    private Rect _textAreaRect;

    public string name => _name;
    public Sprite textAreaBackSprite => _textAreaBackSprite;
    public Rect textAreaRect => _textAreaRect;
}
