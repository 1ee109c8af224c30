/*
 * Keeps the named positions, numbers and strings that scenario scripts define, and resolves
 * command arguments against them. Awake registers four Define commands on the executer's command
 * map, and these fill or clear three dictionaries. Other customizers then call ArgsToPosition,
 * ArgToNumber and ArgToString to turn an argument into a value, taking it literally when it parses
 * and otherwise looking it up by name. Failed lookups log an error and yield a zero or empty value
 * instead of throwing.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

using UniRx.Async;

public class AdvRegistryCustomize : MonoBehaviour, IAdvCustomize
{
    [SerializeField] private AdvExecuter _executer;

    private void Awake()
    {
        if (_executer == null)
        {
            Debug.LogError("_executer is not valid");
        }

        // Each key is the command name a script line uses, and assigning through the indexer
        // replaces any handler already stored under that name.
        _executer.commandMap["Define.Position"] = _DefinePositionCommand;
        _executer.commandMap["Define.Number"] = _DefineNumberCommand;
        _executer.commandMap["Define.String"] = _DefineStringCommand;
        _executer.commandMap["Define.ClearAll"] = _ClearAllDefineCommand;
    }

    /// <summary>
    /// A numeric first argument takes two slots, x then y, and anything else is one defined
    /// position name. With args [1.5, 2] and headIndex 0 this returns (1.5, 2), and with [left] it
    /// returns whatever was stored as left. A missing or bad part gives (0, 0).
    /// </summary>
    public Vector2 ArgsToPosition(IReadOnlyList<string> args, int headIndex)
    {
        var x = args[headIndex];

        Vector2 position = default;
        float xNumber = 0;
        float yNumber = 0;
        if (float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out xNumber))
        {
            if (args.Count <= headIndex + 1)
            {
                Debug.LogError("vector2.y argment is not found");
                return new Vector2(0, 0);
            }

            var y = args[headIndex + 1];
            if (!float.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out yNumber))
            {
                Debug.LogError($"vector2.y argment<{y}> is not number");
                return new Vector2(0, 0);
            }

            position = new Vector2(xNumber, yNumber);
        }
        else
        {
            var name = x;
            if (!_definedPositionMap.ContainsKey(name))
            {
                Debug.LogError($"position name <{x}>is not exist");
                return new Vector2(0, 0);
            }

            position = _definedPositionMap[name];
        }

        return position;
    }

    /// <summary>
    /// Same parsing, but endIndex reports the last slot consumed: 1 for the two-number example
    /// above, headIndex for a name, and headIndex on every failure, so a caller can read its next
    /// argument at endIndex + 1.
    /// </summary>
    public Vector2 ArgsToPosition(IReadOnlyList<string> args, int headIndex, out int endIndex)
    {
        var x = args[headIndex];

        Vector2 position = default;
        float xNumber = 0;
        float yNumber = 0;
        if (float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out xNumber))
        {
            if (args.Count <= headIndex + 1)
            {
                endIndex = headIndex;
                Debug.LogError("vector2.y argment is not found");
                return new Vector2(0, 0);
            }

            var y = args[headIndex + 1];
            if (!float.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out yNumber))
            {
                endIndex = headIndex;
                Debug.LogError($"vector2.y argment<{y}> is not number");
                return new Vector2(0, 0);
            }

            endIndex = headIndex + 1;
            position = new Vector2(xNumber, yNumber);
        }
        else
        {
            endIndex = headIndex;
            var name = x;
            if (!_definedPositionMap.ContainsKey(name))
            {
                Debug.LogError($"position name <{x}>is not exist");
                return new Vector2(0, 0);
            }

            position = _definedPositionMap[name];
        }

        return position;
    }

    /// <summary>
    /// The literal parse comes first, so a definition whose name itself parses as a number is never
    /// reached. Under the invariant culture 3.5 gives 3.5 in any locale, and an unknown name logs
    /// and gives 0.
    /// </summary>
    public float ArgToNumber(string from)
    {
        float number = 0;
        if (!float.TryParse(from, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            if (!_defineNumberMap.ContainsKey(from))
            {
                Debug.LogError($"from<{from}> is not contains in number define");
                return 0;
            }

            return _defineNumberMap[from];
        }

        return number;
    }

    /// <summary>
    /// Only text that both starts and ends with a double quote is taken literally, and it is
    /// returned with its quotes kept. Any other text is treated as a defined string name, and
    /// unknown names log and give an empty string.
    /// </summary>
    public string ArgToString(string from)
    {
        if (from.IndexOf('"') != 0 ||
            from.Length == 0 ||
            from[from.Length - 1] != '"')
        {
            if (!_defineStringMap.ContainsKey(from))
            {
                Debug.LogError($@"from<{from}>は"" ""に囲まれていないか、変数に存在しません");
                return string.Empty;
            }

            return _defineStringMap[from];
        }

        return from;
    }

    #region command
    /// <summary>
    /// Three separate namespaces, so one name can hold a position, a number and a string at once.
    /// </summary>
    private Dictionary<string, Vector2> _definedPositionMap = new Dictionary<string, Vector2>();
    private Dictionary<string, float> _defineNumberMap = new Dictionary<string, float>();
    private Dictionary<string, string> _defineStringMap = new Dictionary<string, string>();

    private async UniTask _DefinePositionCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 3)
        {
            Debug.LogError($" ArgumentException");
            return;
        }

        string argVariableAssignment = args[0];
        Vector2 value = default;
        float xNumber = 0;
        float yNumber = 0;
        if (!float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out xNumber))
        {
            Debug.LogError($" 引数1 x<{args[1]}>は数字ではありません");
        }
        if (!float.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out yNumber))
        {
            Debug.LogError($" 引数2 y<{args[2]}>は数字ではありません");
        }

        // The y from the script is stored negated, so Define.Position p 10 20 stores (10, -20). A
        // component that failed to parse has already been set to 0 by TryParse.
        value = new Vector2(xNumber, -yNumber);
        _definedPositionMap[argVariableAssignment] = value;
    }

    private async UniTask _DefineNumberCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 2)
        {
            Debug.LogError($"ArgumentException");
            return;
        }

        string argVariableAssignment = args[0];
        string target = args[1];
        float number = 0;
        if(!float.TryParse(target, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
        {
            Debug.LogError($" 引数1<{target}>は数字ではありません");
            return;
        }

        // Reached only when the value parsed, so a bad number leaves any earlier definition under
        // that name untouched.
        _defineNumberMap[argVariableAssignment] = number;
    }

    private async UniTask _DefineStringCommand(ICustomEventArgs arg)
    {
        var args = arg.args;
        if (args.Count != 2)
        {
            Debug.LogError($"ArgumentException");
            return;
        }

        string argVariableAssignment = args[0];
        string target = args[1];
        // Stored exactly as written, and ArgToString hands back a defined value without any quote
        // check.
        _defineStringMap[argVariableAssignment] = target;
    }

    private async UniTask _ClearAllDefineCommand(ICustomEventArgs arg)
    {
        var ignoreList = arg.args;
        // The arguments are names to keep: ClearAll hp removes every entry not named hp from each
        // map, and no arguments clears everything. ToList copies the matches before removal,
        // because removing from a Dictionary while enumerating it throws.
        _definedPositionMap.Where(element => !ignoreList.Contains(element.Key)).ToList().ForEach(element =>
        {
            _definedPositionMap.Remove(element.Key);
        });
        _defineNumberMap.Where(element => !ignoreList.Contains(element.Key)).ToList().ForEach(element =>
        {
            _defineNumberMap.Remove(element.Key);
        });
        _defineStringMap.Where(element => !ignoreList.Contains(element.Key)).ToList().ForEach(element =>
        {
            _defineStringMap.Remove(element.Key);
        });
    }
    #endregion
}
