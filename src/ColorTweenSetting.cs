/*
 * Color version of TweenSetting, creatable from the TweenSetting/Color asset menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ColorTweenSetting", menuName = "TweenSetting/Color")]
public class ColorTweenSetting : TweenSetting<Color>
{
}
