/*
 * Builds backlog entries from script commands and shows them in a window that scales open and
 * shut. Whenever the executer runs a command whose name is in the log list, the message commands
 * since the previous log command in the current text data are joined into a string. That string is
 * added to the tracker as a new entry. Toggling enabled activates or deactivates every child, and
 * Close turns the window off once its tween ends.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class BacklogWindow : MonoBehaviour
{
    [SerializeField]
    AdvExecuter _advExecuter;

    [SerializeField]
    AdvLogTracker _logTracker;

    [SerializeField]
    private List<string> _logCommandNameList = new List<string>();
    [SerializeField]
    private List<string> _messageCommandNameList = new List<string>();


    private void Awake()
    {
        if (!_advExecuter)
        {
            Debug.LogError($"{nameof(_advExecuter)} is not valid");
        }
        if (!_logTracker)
        {
            Debug.LogError($"{nameof(_logTracker)} is not valid");
        }

        //登録した戦歴のコマンドが実行された時に，ログを登録する
        _advExecuter.onCommandExecuteAsObservable
            .Where(textLineData => _IsLogCommand(textLineData))
            .Subscribe(textLineData=>_AddLogFromLogCommand(textLineData, _advExecuter.currentTextData))
            .AddTo(this);

    }

    private void OnEnable()
    {
        // Zero scrolls to the bottom, where AddLog appends the newest entry.
        _logTracker.scrollrect.verticalNormalizedPosition = 0;
        for(int i=0;i< transform.childCount;i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
    }
    private void OnDisable()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }

    private void OnValidate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(enabled);
        }
    }

    public void Open()
    {
        enabled = true;
        transform.localScale = new Vector3(0.5f, 0, 1);

        transform.DOScaleY(1, 0.2f).SetEase(Ease.OutBack);
        transform.DOScaleX(1, 0.15f).SetEase(Ease.OutBack);
    }

    public void Close()
    {
        transform.DOScaleY(0, 0.2f).SetEase(Ease.OutBack);
        // enabled is cleared from the longer X tween, after the 0.2 second Y tween has also ended.
        transform.DOScaleX(1.5f, 0.23f).SetEase(Ease.InBack).OnComplete(()=>enabled = false);
    }

    private void _AddLogFromLogCommand(TextLineData lineData, TextData textData)
    {
        var textList = textData.textLineList.ToList();  // コピー
        // IndexOf finds the first entry equal to lineData in the copied list.
        var index = textList.IndexOf(lineData);
        if (index == -1)
        {
            Debug.LogError($"{nameof(textData)} does not contain {nameof(lineData)}");
            return;
        }

        // Example: for lines [A, L1, B, r, C, L2], with L1 and L2 as log commands and lineData L2
        // at index 5, front holds the first five lines. The last log in it is L1 at index 1, so
        // back starts at index 2 as [B, r, C] before filtering.
        var front = textList.GetRange(0, index);    // ロードコマンドまで
        var lastLog = front.Where(m => _IsLogCommand(m)).LastOrDefault();   //最後のログコマンド
        var startlineIndex = 0;
        if (lastLog != null)
        {
            //もし，ログが実行されていれば，その次のコマンドから表示する
            startlineIndex = front.IndexOf(lastLog) + 1;
        }
        var back = front.GetRange(startlineIndex, front.Count - startlineIndex);

        back = back.Where(m => _IsMessageCommand(m))
            .ToList();

        var log = _ToLogString(back);

        _logTracker.AddLog(log);
    }

    private bool _IsLogCommand(TextLineData lineData)
    {
        return _logCommandNameList.Contains(lineData.name);
    }

    private bool _IsMessageCommand(TextLineData lineData)
    {
        return _messageCommandNameList.Contains(lineData.name);
    }

    private string _ToLogString(IEnumerable<TextLineData> logLineData)
    {
        var ret = string.Empty;
        foreach (var item in logLineData)
        {
            switch (item.name)
            {
                // Line breaks appear only when "r" or "lr" is also in the message command list,
                // since every other line is filtered out before this runs; names not listed here
                // add nothing.
                case "r":
                case "lr":
                    ret += "\n";
                    break;
                case "Message":
                case "Default":
                    ret +=  item.args[0];
                    break;
                default:
                    break;
            }
        }

        return ret;
    }
}
