/*
 * Asset for one day: a line count defaulting to 4 and the ghost questions asked that day.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Tyrano/ScriptableObject/DaySetting", fileName = "DaySetting")]
public class DaySettingObject : ScriptableObject
{
	[SerializeField]
	private int _lineCount = 4;
    public int lineCount => _lineCount;

    [SerializeField]
    private List<GhostQuestionObject> _ghostQuestionList = new List<GhostQuestionObject>();
    public List<GhostQuestionObject> ghostQuestionList => _ghostQuestionList;
}
