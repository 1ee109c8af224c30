/*
 * Registers script commands on the executer that create, recolour, destroy and branch on result
 * objects, keeping each instance in a map keyed by the name the script gives it. Show spawns the
 * prefab under the parent and awaits its ShowResult call with three rank thresholds. The colour,
 * destroy and rank-jump commands look the name up and log an error when it is absent. The rank
 * jump compares the instance's rank with a script-given rank and asks the system to jump to a
 * bookmark. On the executer's first end notification every tracked instance is destroyed and the
 * map emptied. Awake must run before the script issues any Result command, because the handlers
 * are installed there.
 */
using UnityEngine;
using System.Globalization;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UniRx.Async;
using Sigh;
using System;
using System.Collections.Generic;

public class AdvResultCustomize : MonoBehaviour
{
    #region setting.
    [SerializeField]
    private AdvExecuter _executer = null;

    [SerializeField]
    private AdvSystemCustomize _system = null;

    [SerializeField]
    private AdvRegistryCustomize _registry = null;

    // spriteObject用親オブジェクト.
    [SerializeField]
    private Transform _objectParent = null;

    // sprite用prefab.
    [SerializeField]
    private AdvResultObject _resultPrefab = null;
    #endregion


    // Sprite管理.
    private Dictionary<string, AdvResultObject> _resultInstanceMap = new Dictionary<string, AdvResultObject>();

    // disposables.
    private CompositeDisposable _disposables { get; } = new CompositeDisposable();



    #region initializer.
    // 初期化.
    void Awake()
    {
        if (_registry == null)
        {
            Debug.LogError("_registry is not valid");
        }

        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }

        if (_system == null)
        {
            Debug.LogError("_system is not valid");
        }

        if (_objectParent == null)
        {
            Debug.LogError("_objectParent is not valid");
        }

        if (_resultPrefab == null)
        {
            Debug.LogError("_resultPrefab is not valid");
        }

        // command登録.
        _executer.commandMap["Result.Show"] = _ShowResultCommand;
        // These registrations use indexer assignment, so any handler already stored under the same
        // key is replaced by this component's.
        _executer.commandMap["Result.TweenColor"] = _ColorTweenCommand;
        _executer.commandMap["Result.SetColor"] = _SetColorCommand;
        _executer.commandMap["Result.Destroy"] = _DestroyCommand;
        _executer.commandMap["Result.IfRankJump"] = _IfRankJumpCommand;

        // Declared before assignment so the lambda can capture it and dispose its own
        // subscription; the cleanup therefore runs on the first end notification only, and later
        // ends leave the map as it is.
        IDisposable disposable = null;
        disposable = _executer.onEndAsObservable.Subscribe(_ =>
        {
            foreach (var instance in _resultInstanceMap)
            {
                Destroy(instance.Value.gameObject);
            }

            _resultInstanceMap.Clear();

            disposable.Dispose();
        });

        // Also kept in the composite so OnDestroy releases the subscription if no end notification
        // ever arrives.
        _disposables.Add(disposable);
    }

    void OnDestroy()
    {
        _disposables.Dispose();
    }
    #endregion


    #region command.
    private async UniTask _ShowResultCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Expects the result name followed by three rank thresholds; extra arguments are ignored.
        if (args.Count < 4) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string resultName = args[0];
        
        List<int> rankConditions = new List<int>();

        List<string> numArgs = new List<string>();
        numArgs.Add(args[1]);
        numArgs.Add(args[2]);
        numArgs.Add(args[3]);

        // A threshold that fails to parse is logged and stored as 0, so the list always holds
        // three entries in argument order: for example "80","x","40" gives 80, 0, 40.
        numArgs.ForEach(condition =>
        {
            int number = 0;
            if (!int.TryParse(condition, out number))
            {
                Debug.LogWarning("condition<" + condition + "> is already not number");
            }

            rankConditions.Add(number);
        });

        
        
        // 既に存在したら今あるものを削除する.
        if (_resultInstanceMap.ContainsKey(resultName))
        {
            Debug.LogWarning("result<" + resultName + "> is already exist");

            // The old instance is destroyed and dropped before the new one is created, so a
            // repeated Show with the same name replaces it rather than duplicating it.
            Destroy(_resultInstanceMap[resultName].gameObject);
            _resultInstanceMap.Remove(resultName);
        }

        var result = Instantiate(_resultPrefab, _objectParent);
        _resultInstanceMap[resultName] = result;


        // The command completes only when the result object's ShowResult finishes.
        await result.ShowResult(rankConditions);
    }
    
    private async UniTask _ColorTweenCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Arguments are name, red, green, blue, alpha and duration; numbers are parsed with the
        // invariant culture, so "0.5" works on any device locale while "0,5" fails.
        if (args.Count < 6) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }
        
        // 引数取得:init.
        float r = 0.0f;
        float g = 0.0f;
        float b = 0.0f;
        float a = 0.0f;
        float duration = 1.0f;
        
        // 引数取得:get.
        string resultName = args[0];
        string strRed = args[1];
        string strGreen = args[2];
        string strBlue = args[3];
        string strAlpha = args[4];
        string strDuration = args[5];
        
        // Each failed parse is logged but does not stop the command; TryParse leaves that value at
        // 0 and the tween still runs.
        if (!float.TryParse(strRed, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            Debug.LogError("引数1<" + strRed + ">は数字ではありません");
        }
        
        if (!float.TryParse(strGreen, NumberStyles.Float, CultureInfo.InvariantCulture, out g))
        {
            Debug.LogError("引数2<" + strGreen + ">は数字ではありません");
        }
        
        if (!float.TryParse(strBlue, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
        {
            Debug.LogError("引数3<" + strBlue + ">は数字ではありません");
        }
        
        if (!float.TryParse(strAlpha, NumberStyles.Float, CultureInfo.InvariantCulture, out a))
        {
            Debug.LogError("引数4<" + strAlpha + ">は数字ではありません");
        }
        
        if (!float.TryParse(strDuration, NumberStyles.Float, CultureInfo.InvariantCulture, out duration))
        {
            Debug.LogError("引数5<" + strDuration + ">は数字ではありません");
        }

        // 存在してなかったらerror.
        if (!_resultInstanceMap.ContainsKey(resultName))
        {
            // The name check comes after parsing, so bad numbers are reported even when the name
            // is also unknown.
            Debug.LogError("result<" + resultName + "> is not exist");
            return;
        }

        // Awaited so the command ends together with the colour tween.
        await _resultInstanceMap[resultName].ColorTween(r, g, b, a, duration);
    }
    
    private async UniTask _SetColorCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Takes the name and four colour parts with no duration, and applies the colour at once.
        if (args.Count < 5) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }
        
        // 引数取得:init.
        float red = 0.0f;
        float green = 0.0f;
        float blue = 0.0f;
        float alpha = 0.0f;
        
        // 引数取得:get.
        string resultName = args[0];
        string strRed = args[1];
        string strGreen = args[2];
        string strBlue = args[3];
        string strAlpha = args[4];    
        
        if (!float.TryParse(strRed, NumberStyles.Float, CultureInfo.InvariantCulture, out red))
        {
            Debug.LogError("引数1<" + strRed + ">は数字ではありません");
        }
        
        if (!float.TryParse(strGreen, NumberStyles.Float, CultureInfo.InvariantCulture, out green))
        {
            Debug.LogError("引数2<" + strGreen + ">は数字ではありません");
        }
        
        if (!float.TryParse(strBlue, NumberStyles.Float, CultureInfo.InvariantCulture, out blue))
        {
            Debug.LogError("引数3<" + strBlue + ">は数字ではありません");
        }
        
        if (!float.TryParse(strAlpha, NumberStyles.Float, CultureInfo.InvariantCulture, out alpha))
        {
            Debug.LogError("引数4<" + strAlpha + ">は数字ではありません");
        }
        
        // 存在してなかったらerror.
        if (!_resultInstanceMap.ContainsKey(resultName))
        {
            Debug.LogError("result<" + resultName + "> is not exist");
            return;
        }
        
        var resultObject = _resultInstanceMap[resultName];
        
        // Back and stump images receive the same colour, so both layers change together; the
        // method has no await and finishes before returning.
        resultObject.backImage.color = new Color(red, green, blue, alpha);
        resultObject.stumpImage.color = new Color(red, green, blue, alpha);
    }

    private async UniTask _DestroyCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Only the name is needed; extra arguments are ignored.
        if (args.Count < 1) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string resultName = args[0];

        // 存在してなかったらerror.
        if (!_resultInstanceMap.ContainsKey(resultName))
        {
            Debug.LogError("result<" + resultName + "> is not exist");
            return;
        }

        // The map entry is removed right away even though Unity destroys the object at the end of
        // the frame, so a Show with the same name later in this frame creates a fresh entry.
        Destroy(_resultInstanceMap[resultName].gameObject);
        _resultInstanceMap.Remove(resultName);
    }
    
    private async UniTask _IfRankJumpCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        // Arguments are result name, rank, the bookmark for a match, and an optional bookmark for
        // a mismatch.
        if (args.Count < 3) // 引数が足りない.
        {
            Debug.LogError("ArgumentException");
            return;
        }

        string resultName = args[0];

        // 存在してなかったらerror.
        if (!_resultInstanceMap.ContainsKey(resultName))
        {
            Debug.LogError("result<" + resultName + "> is not exist");
            return;
        }

        var result = _resultInstanceMap[resultName];

        string rankStr = args[1];
        RankType rank;
        // Enum.TryParse matches RankType member names case-sensitively here; a rank that does not
        // parse ends the command without jumping.
        if (!Enum.TryParse(rankStr, out rank))
        {
            Debug.LogError("rank<" + rankStr + " is not RankType>");
            return;
        }

        string bookMarkName = args[2];
        string falseBookMarkName = string.Empty;
        // The mismatch target is optional; without it a failed match leaves the destination empty.
        if (args.Count > 3)
        {
            falseBookMarkName = args[3];
        }


        // 勝利条件が達成しているかどうか.
        bool available = (result.rank == rank);

        // 飛び先.
        string destination = string.Empty;
        // For example, with arguments R1, A, win, lose: an instance of rank A jumps to win, any
        // other rank jumps to lose, and with lose omitted a mismatch jumps nowhere.
        if (available) { destination = bookMarkName; }
        else { destination = falseBookMarkName; }


        // 飛び先が設定されていなかったら何もしない.
        if (string.IsNullOrEmpty(destination))
        {
            // An empty target in either branch ends the command without calling the system.
            return;
        }
        

        // ブックマークに飛ぶ.
        _system.JumpToBookMark(destination);
    }
    #endregion
}
