/*
 * Adds flow control and presentation commands to the scenario executer: bookmarks and jumps,
 * numeric and string conditional jumps, timed waits, screen fades, and hand-off to another
 * scenario or scene. The conditional jumps resolve their operands through the registry customizer.
 * Every jump ends in JumpToBookMark, which scans the executer's current text lines for the
 * matching Define.BookMark line and moves the executer there. On success the two transition
 * commands set the command's isBreak flag and defer their work to a one-shot subscription on the
 * executer's end notification.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using UniRx.Async;

public class AdvSystemCustomize : MonoBehaviour, IAdvCustomize
{
    #region local
    /// <summary>
    /// Parsed by name from a fade command's second argument.
    /// </summary>
    public enum WaitMode
    {
        None,
        Wait,
    }
    #endregion

    [SerializeField] AdvExecuter _executer;
    /// <summary>
    /// Resolves the number and string operands of the conditional jumps.
    /// </summary>
    [SerializeField] AdvRegistryCustomize _registry;

    private void Awake()
    {
        // check
        if(_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }
        if(_registry == null)
        {
            Debug.LogError("_registry is not valid");
        }

        // register System.Command
        _executer.commandMap["Define.BookMark"] = _DefineBookMarkCommand;
        _executer.commandMap["Wait"] = _WaitCommand;
        _executer.commandMap["Jump"] = _JumpCommand;
        _executer.commandMap["IfNumberJump"] = _IfNumberJumpCommand;
        _executer.commandMap["IfStringJump"] = _IfStringJumpCommand;
        _executer.commandMap["TransitionScenario"] = _TransitionScenarioCommand;
        _executer.commandMap["FadeIn"] = _FadeInCommand;
        _executer.commandMap["FadeOut"] = _FadeOutCommand;
        _executer.commandMap["TransitionScene"] = _TransitionSceneCommand;
    }

    /// <summary>
    /// Takes the first Define.BookMark line whose first argument equals the name, so with duplicate
    /// bookmarks the earliest wins, then passes that line's position in textLineList to
    /// SkipCurrentIndex.
    /// </summary>
    public void JumpToBookMark(string bookMarkName)
    {
        var target =
            _executer.currentTextData.textLineList
                .Where(element => element.name == "Define.BookMark")
                .Where(element => element.args[0] == bookMarkName)
                .FirstOrDefault();
        if (target == null)
        {
            Debug.LogError($"[Jump] ジャンプブックマーク<{bookMarkName}>は存在しません");
        }
        int index = _executer.currentTextData.textLineList.ToList().IndexOf(target);

        _executer.SkipCurrentIndex(index);
    }

    #region define command
    /// <summary>
    /// Does nothing at run time beyond checking its argument count; the line only marks a spot that
    /// JumpToBookMark finds by scanning.
    /// </summary>
    private async UniTask _DefineBookMarkCommand(ICustomEventArgs arg)
    {
        if (arg.args.Count != 1)
        {
            Debug.LogError("[DefineBookMark] ArgumentException");
        }
    }

    private async UniTask _WaitCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 1)
        {
            Debug.LogError("[Wait] ArgumentException");
            return;
        }

        int sec = 0;
        if (!int.TryParse(args[0], out sec))
        {
            Debug.LogError($"[Wait] 引数1 waitTime<{args[0]}>は数字ではありません");
            return;
        }

        // UniTask.Delay takes milliseconds, so Wait 500 pauses half a second; the value is parsed
        // as an integer in the current culture.
        await UniTask.Delay(sec);
    }

    private async UniTask _JumpCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError("[Jump] ArgumentException");
            return;
        }

        string bookMarkName = args[0];
        JumpToBookMark(bookMarkName);
    }

    /// <summary>
    /// The syntax is left operator right bookmark, with an optional else bookmark. With
    /// IfNumberJump hp &lt; 10 Low High and hp defined as 5, 5 &lt; 10 holds and it jumps to Low;
    /// with hp at 20 it jumps to High. Without the fifth argument, a false result just goes on to
    /// the next line.
    /// </summary>
    private async UniTask _IfNumberJumpCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 4)
        {
            Debug.LogError("[IfNumberJump] ArgumentException");
            return;
        }

        string from1 = args[0];
        string condition = args[1];
        string from2 = args[2];
        string bookMarkName = args[3];
        string noReactionBookMark = string.Empty;
        if (args.Count >= 5)
        {
            noReactionBookMark = args[4];
        }

        // Each operand may be a number literal or a Define.Number name, and an unknown name reads
        // as 0.
        float number1 = _registry.ArgToNumber(from1);
        float number2 = _registry.ArgToNumber(from2);

        bool choice = false;
        switch (condition)
        {
            case "<":
                choice = number1 < number2;
                break;
            case "<=":
                choice = number1 <= number2;
                break;
            case "=":
                choice = number1 == number2;
                break;
            case "==":
                choice = number1 == number2;
                break;
            case ">=":
                choice = number1 >= number2;
                break;
            case ">":
                choice = number1 > number2;
                break;
            // An unknown operator leaves choice false, so the else bookmark is taken if one was
            // given.
            default:
                Debug.LogError($"[IfNumberJump] 引数2<{condition}>は比較演算子ではありません");
                break;
        }

        string jumpBookMarkName = string.Empty;
        if (choice)
        {
            jumpBookMarkName = bookMarkName;
        }
        else
        {
            jumpBookMarkName = noReactionBookMark;
        }

        if (!string.IsNullOrEmpty(jumpBookMarkName))
        {
            JumpToBookMark(jumpBookMarkName);
        }
    }

    /// <summary>
    /// Same shape as IfNumberJump, but it compares strings and accepts only = and ==; the
    /// comparison is ordinal and case-sensitive.
    /// </summary>
    private async UniTask _IfStringJumpCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 4)
        {
            Debug.LogError("[IfStringJump] ArgumentException");
            return;
        }

        string from1 = args[0];
        string condition = args[1];
        string from2 = args[2];
        string bookMarkName = args[3];
        string noReactionBookMark = string.Empty;
        if (args.Count >= 5)
        {
            noReactionBookMark = args[4];
        }

        // A quoted literal keeps its quotes in the comparison, while a defined name gives its
        // stored text.
        string string1 = _registry.ArgToString(from1);
        string string2 = _registry.ArgToString(from2);

        bool choice = false;
        switch (condition)
        {
            case "=":
                choice = string1 == string2;
                break;
            case "==":
                choice = string1 == string2;
                break;
            default:
                Debug.LogError($"[IfStringJump] 引数2<{condition}>は比較演算子ではありません");
                break;
        }

        string jumpBookMarkName = string.Empty;
        if (choice)
        {
            jumpBookMarkName = bookMarkName;
        }
        else
        {
            jumpBookMarkName = noReactionBookMark;
        }

        if (!string.IsNullOrEmpty(jumpBookMarkName))
        {
            JumpToBookMark(jumpBookMarkName);
        }
    }

    /// <summary>
    /// Loads the named scenario before touching any state, so a missing scenario logs, leaves
    /// nextScenario unchanged and returns without setting isBreak.
    /// </summary>
    private async UniTask _TransitionScenarioCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 1)
        {
            Debug.LogError("[TransitionScenario] ArgumentException");
            return;
        }

        var scenarioString = args[0];
        var scenario = await ScenarioHierarchy.LoadScenarioAsync(scenarioString);
        if (scenario == null)
        {
            Debug.LogError($"scenario <{scenarioString}> is not found");
            return;
        }

        ScenarioHierarchy.nextScenario = scenarioString;

        // OnEndの後にExecuteしたいからSubscribeして実行する
        IDisposable disposable = null;
        // The handler disposes its own subscription first so that it runs only once, then starts
        // the loaded scenario on the same executer. The disposable is declared before Subscribe so
        // the lambda can capture it.
        disposable = _executer.onEndAsObservable.Subscribe(async _ =>
         {
             disposable.Dispose();
             await _executer.ExecuteScenario(scenario);
         });

        arg.isBreak = true;
    }

    /// <summary>
    /// Both arguments are optional, time defaulting to 0.2 and mode to None. FadeIn 1.5 Wait passes
    /// 1.5 to FaderCanvas.FadeIn and waits for the fade to finish.
    /// </summary>
    private async UniTask _FadeInCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        float time = 0.2f;
        WaitMode waitMode = WaitMode.None;
        if (args.Count >= 1)
        {
            var raw = args[0];
            // A failed parse sets time to 0 through TryParse's out parameter, so the 0.2 default
            // is not kept.
            if (!float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                Debug.LogError($"[FadeIn] 引数1<{raw}>は数字ではありません");
            }
        }

        if (args.Count >= 2)
        {
            var raw = args[1];
            // Enum.TryParse is case-sensitive here, so wait fails and resets the mode to None,
            // while a numeric string such as 1 parses as Wait.
            if (!Enum.TryParse<WaitMode>(raw, out waitMode))
            {
                Debug.LogError($"[FadeIn] 引数2<{raw}>はFadeModeに使えません");
            }
        }

        // In None mode the fade starts and the command goes on; Wait runs the fade and waits for it.
        if (waitMode == WaitMode.None)
        {
            FaderCanvas.FadeIn(time).Forget();
        }
        else
        if (waitMode == WaitMode.Wait)
        {
            await FaderCanvas.FadeIn(time);
        }
    }

    /// <summary>
    /// Mirrors FadeIn with the same defaults and parsing, but calls FaderCanvas.FadeOut.
    /// </summary>
    private async UniTask _FadeOutCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        float time = 0.2f;
        WaitMode waitMode = WaitMode.None;
        if (args.Count >= 1)
        {
            var raw = args[0];
            if (!float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                Debug.LogError($"[FadeOut] 引数1<{raw}>は数字ではありません");
            }
        }

        if (args.Count >= 2)
        {
            var raw = args[1];
            if (!Enum.TryParse<WaitMode>(raw, out waitMode))
            {
                Debug.LogError($"[FadeOut] 引数2<{raw}>はFadeModeに使えません");
            }
        }

        if (waitMode == WaitMode.None)
        {
            FaderCanvas.FadeOut(time).Forget();
        }
        else
        if (waitMode == WaitMode.Wait)
        {
            await FaderCanvas.FadeOut(time);
        }
    }

    /// <summary>
    /// Takes a scene name and, optionally, a scenario name, which is stored in
    /// ScenarioHierarchy.nextScenario before the scene change is queued.
    /// </summary>
    private async UniTask _TransitionSceneCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count < 1)
        {
            Debug.LogError("[TransitionScene] 引数が少なすぎます");
            return;
        }

        string nextScene = args[0];
        if (args.Count >= 2)
        {
            ScenarioHierarchy.nextScenario = args[1];
        }

        // OnEndの後に遷移したいからSubscribeして実行する
        IDisposable disposable = null;
        // A one-shot subscription like the one in the scenario transition: it removes itself, then
        // starts the scene transition without awaiting it.
        disposable = _executer.onEndAsObservable.Subscribe(_ =>
         {
             disposable.Dispose();
             SceneTransitioner.Transition(nextScene).Forget();
         });

        arg.isBreak = true;
    }
    #endregion
}
