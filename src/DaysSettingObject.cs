/*
 * Asset holding the per-day setting assets as an ordered list.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tyrano/ScriptableObject/DaysSetting", fileName = "DaysSetting")]
public class DaysSettingObject : ScriptableObject
{
	[SerializeField]
	private List<DaySettingObject> _dayList = new List<DaySettingObject>();
    public List<DaySettingObject> dayList => _dayList;
}
