/*
 * Runs a line-based tag script. ExecuteScenario splits the text into lines, and
 * ConvertToExecutableList drops lines starting with ';' and cuts the rest into TagElements:
 * bracketed tags are parsed by _ParseTag, and plain text runs get _defaultTag. The parsed list is
 * kept in _scenarioList and copied into _executeQueue. _ExecuteNext takes the queue head, finds
 * its handler by tag name, waits for that handler's pass signal and then advances, so each tag
 * decides when the script goes on. The nested handlers share the executer's variable maps and
 * queue: If tags prepend elements, jump tags rebuild the queue from a bookmark, and
 * TransitionScenario restarts with another script.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using System.Text.RegularExpressions;
using UniRx.Async;

/// <summary>
/// Handlers must be in _tyranoTagMap before ExecuteScenario is called. Awake registers the built-in
/// ones, so a script should start after Awake.
/// </summary>
public class TyranoExecuter : MonoBehaviour
{
    [SerializeField]
    TextAreaSettingObject _textAreaSetting;
    [SerializeField]
    DefinePositionTag _definePositionTag;
    [SerializeField]
    DefaineBookMarkTag _defaineBookMarkTag;
    [SerializeField]
    ExecuteFunctionTag _executeFunctionTag;
    [SerializeField]
    NumberIfTag _numberIfTag;
    [SerializeField]
    StringIfTag _stringIfTag;
    [SerializeField]
    IfNumberJumpTag _ifNumberJumpTag;
    [SerializeField]
    IfStringJumpTag _ifStringJumpTag;
    [SerializeField]
    JumpTag _jumpTag;
    [SerializeField]
    WaitTag _waitTag;
    [SerializeField]
    TransitionScenarioTag _transitionScenarioTag;
    [SerializeField]
    ClearAllDefineTag _clearAllDefineTag;
    [SerializeField]
    FadeInTag _fadeInTag;
    [SerializeField]
    FadeOutTag _fadeOutTag;
    [SerializeField]
    TransitionGameTag _transitionGameTag;
    [SerializeField]
    TransitionTitleTag _transitionTitleTag;

    /// <summary>
    /// Tag name given to plain text runs and to the rest of a line after an unclosed '['. A handler
    /// must be registered under this name with AddTag; otherwise _ExecuteNext logs and skips every
    /// text element.
    /// </summary>
    [SerializeField]
    string _defaultTag = string.Empty;


    /// <summary>
    /// Handler registry keyed by each handler's tag string. AddTag fills it, _ParseTag consults it
    /// only to log unknown names, and _ExecuteNext dispatches through it.
    /// </summary>
    Dictionary<string, ITyranoTag> _tyranoTagMap = new Dictionary<string, ITyranoTag>();

    /// <summary>
    /// Named positions written by DefinePosition. ClearAllDefine removes every entry whose key is
    /// not among its arguments.
    /// </summary>
    Dictionary<string, Vector2> _definedPositionMap = new Dictionary<string, Vector2>();
    public Dictionary<string, Vector2 >definedPositionMap {
        get { return _definedPositionMap; }
    }
    /// <summary>
    /// Named objects that ExecuteFunction calls into. Within this class, entries are only read,
    /// disposed and removed (by ClearAllDefine).
    /// </summary>
    Dictionary<string, IStringFunctionExecutable> _definedInstanceMap = new Dictionary<string, IStringFunctionExecutable>();
    public Dictionary<string, IStringFunctionExecutable> definedInstanceMap {
        get { return _definedInstanceMap; }
    }
    /// <summary>
    /// Float variables read by NumberIf and IfNumberJump. Awake seeds "lastMiss"; this class writes
    /// no other entry.
    /// </summary>
    Dictionary<string, float> _definedFloatMap = new Dictionary<string, float>();
    public Dictionary<string, float> definedFloatMap {
        get { return _definedFloatMap; }
    }
    /// <summary>
    /// String variables compared by StringIf and IfStringJump. This class reads the map but never
    /// writes it.
    /// </summary>
    Dictionary<string, string> _definedStringMap = new Dictionary<string, string>();
    public Dictionary<string, string> definedStringMap {
        get { return _definedStringMap; }
    }
    /// <summary>
    /// Set by TransitionScenario after it has restarted execution on the new script. The transition
    /// tag's own pass callback sees it, clears it and emits the end signal instead of calling
    /// _ExecuteNext, which would start a second chain on a queue that ExecuteScenario already
    /// drives.
    /// </summary>
    bool _isBreakScenarioExecute;
    /// <summary>
    /// Emits when the queue runs empty, or when a transition ends the old chain.
    /// </summary>
    Subject<Unit> _onEndScenarioSubject = new Subject<Unit>();
    IObservable<Unit> onEndScenarioAsObservable {
        get { return _onEndScenarioSubject; }
    }
    /// <summary>
    /// Emits each element after its handler has passed and before the next element starts.
    /// </summary>
    Subject<TagElement> _onExecuteSubject = new Subject<TagElement>();
    IObservable<TagElement> onExecuteAsObservable {
        get { return _onExecuteSubject; }
    }

    public TextAreaSettingObject textAreaSetting {
        get { return _textAreaSetting; }
    }


    string _currentScenario = string.Empty;
    /// <summary>
    /// Complete parsed script, searched by the jump tags for bookmarks. _executeQueue holds a
    /// separate copy of the remaining steps, so taking the head or prepending branch elements never
    /// shifts the indices that jumps read from _scenarioList.
    /// </summary>
    List<TagElement> _scenarioList = new List<TagElement>();
    List<TagElement> _executeQueue = new List<TagElement>();

    /// <summary>
    /// Each handler receives this executer as a back reference, through which it reaches the
    /// private maps, the queue and the break flag.
    /// </summary>
    public TyranoExecuter()
    {
        _definePositionTag = new DefinePositionTag(this);
        _defaineBookMarkTag = new DefaineBookMarkTag(this);
        _executeFunctionTag = new ExecuteFunctionTag(this);
        _waitTag = new WaitTag(this);
        _numberIfTag = new NumberIfTag(this);
        _stringIfTag = new StringIfTag(this);
        _ifNumberJumpTag = new IfNumberJumpTag(this);
        _ifStringJumpTag = new IfStringJumpTag(this);
        _jumpTag = new JumpTag(this);
        _transitionScenarioTag = new TransitionScenarioTag(this);
        _clearAllDefineTag = new ClearAllDefineTag(this);
        _fadeInTag = new FadeInTag(this);
        _fadeOutTag = new FadeOutTag(this);
        _transitionGameTag = new TransitionGameTag(this);
        _transitionTitleTag = new TransitionTitleTag(this);
    }

    /// <summary>
    /// Uses the indexer, so a handler whose tag equals an existing key replaces the earlier handler
    /// instead of throwing. A custom handler added after Awake under a built-in name therefore
    /// overrides the built-in one.
    /// </summary>
    public void AddTag(ITyranoTag addtag)
    {
        _tyranoTagMap[addtag.tag] = addtag;
    }

    /// <summary>
    /// One executable step: the tag name, an optional name from "(…)" after the tag, and the
    /// comma-separated arguments.
    /// </summary>
    public class TagElement
    {
        private string _tag;
        private string _name;
        private List<string> _argments;
        public string tag {
            get { return _tag; }
        }
        public string name {
            get { return _name; }
        }
        public List<string> argments {
            get { return _argments; }
        }

        public TagElement(string tag, List<string> argments, string name = "")
        {
            _tag = tag;
            _name = name;
            // ToList makes a new list, so later changes to the caller's list do not alter the
            // element. Elements stay reusable when a jump runs them again.
            _argments = argments.ToList();
        }
    }

    /// <summary>
    /// Replaces any running script: the queue is cleared, the new text is parsed, and execution
    /// starts at once. The call runs synchronously through every handler that passes immediately,
    /// and returns at the first one that passes later.
    /// </summary>
    public void ExecuteScenario(string scenario)
    {
        _executeQueue.Clear();
        _currentScenario = scenario;
        // Splitting on both '\n' and '\r' turns "\r\n" into a line plus an empty line. The list
        // overload drops the empty line, so either line ending works.
        _scenarioList = ConvertToExecutableList(_currentScenario.Split('\n', '\r').ToList()).ToList();
        _executeQueue = _scenarioList.ToList();
        _ExecuteNext();
    }

    /// <summary>
    /// Scans one already-split line left to right and alternates between text runs and bracketed
    /// tags. For "Hello[wait 100]World" it yields default("Hello"), wait(["100"]) and
    /// default("World"). Trimming covers the half-width space, the full-width space and tabs at
    /// both ends.
    /// </summary>
    public List<TagElement> ConvertToExecutableList(string scenarioLine)
    {
        List<TagElement> sendTagList = new List<TagElement>();

        string trimStart = Regex.Replace(scenarioLine, @"^[ 　\t]*", "");
        string targetScenario = Regex.Replace(trimStart, @"[ 　\t]*$", "");

        if(string.IsNullOrEmpty(targetScenario))
        {
            return sendTagList;
        }

        for (int i=0; i<targetScenario.Length; i++)
        {
            if (targetScenario[i] == '[')
            {
                // The offset is relative to i, so the tag spans i through i+offset inclusive. For
                // "Hello[wait 100]World" with i=5 the offset is 9, giving "[wait 100]". Adding the
                // offset, plus the loop's i++, lands on 'W' at index 15.
                int enclosureEndIndex = targetScenario.Substring(i).IndexOf(']');
                if (enclosureEndIndex == -1)
                {
                    // With no closing bracket, everything from '[' to the end of the line, bracket
                    // included, becomes a single text element, and scanning stops.
                    sendTagList.Add(new TagElement(_defaultTag, new List<string>() { targetScenario.Substring(i) })); //括弧が閉じてない場合はデフォルトタグ追加
                    break;
                }
                string trimmedTagElement = targetScenario.Substring(i, enclosureEndIndex + 1);
                sendTagList.Add(_ParseTag(trimmedTagElement));
                i += enclosureEndIndex;
            }
            else
            {
                int enclosureIndex = targetScenario.Substring(i).IndexOf('[');
                if (enclosureIndex == -1)
                {
                    // With no further '[', the text runs to the end of the line. For "World"
                    // starting at i=15 in a 20-character line, the length is 20-15=5.
                    enclosureIndex = targetScenario.Length - i;
                }
                sendTagList.Add(new TagElement(_defaultTag, new List<string>() { targetScenario.Substring(i, enclosureIndex) }));
                // Minus one because the loop's i++ then lands exactly on the '[' that ends the
                // run, or just past the end.
                i += enclosureIndex - 1;
            }
        }
        return sendTagList;
    }
    /// <summary>
    /// Drops lines whose first non-blank character is ';' (a ';' later in a line is kept), trims
    /// the others, drops empty ones, and concatenates each line's elements in order. A line break
    /// always ends a text run, so "A\nB" gives two default elements rather than one.
    /// </summary>
    public List<TagElement> ConvertToExecutableList(List<string> scenarioLines)
    {
        List<TagElement> sendTagList = new List<TagElement>();
        IEnumerable<string> ignoreComment = from line in scenarioLines
                                            where !Regex.Match(Regex.Replace(line, @"^[ 　\t]*", ""), "^;").Success
                                            select line;

        (
            from line in ignoreComment
            select Regex.Replace(line, @"^[ 　\t]*", "") into line
            select Regex.Replace(line, @"[ 　\t]*$", "") into line
            where !string.IsNullOrEmpty(line)
            select line).ToList().ForEach(line =>
        {
            sendTagList = sendTagList.Concat(ConvertToExecutableList(line)).ToList();
        });

        return sendTagList;
    }

    /// <summary>
    /// Turns "[tag(name) a, b]" into a TagElement. For "[ExecuteFunction(player) Move, 1, 2]" the
    /// tag is "ExecuteFunction", the name is "player" and the arguments are ["Move","1","2"]. For
    /// "[wait 100]" the tag is "wait", the name is empty and the argument is "100". The tag name
    /// ends at the first '(' if there is one, else at the first space, else at the end.
    /// </summary>
    TagElement _ParseTag(string tagElement)
    {
        string trimmedTagElement = Regex.Replace(tagElement, @"^[[]", "");
        trimmedTagElement = Regex.Replace(trimmedTagElement, @"[]]$", "");

        int argmentStartIndex = trimmedTagElement.IndexOf("(");
        if (argmentStartIndex == -1)
        {
            argmentStartIndex = trimmedTagElement.IndexOf(" ");
        }
        if (argmentStartIndex == -1)
        {
            argmentStartIndex = trimmedTagElement.Length;
        }

        string tag = trimmedTagElement.Substring(0, argmentStartIndex);

        // An unknown tag only logs here and still produces an element. _ExecuteNext skips it when
        // it is reached.
        if(!_tyranoTagMap.ContainsKey(tag))
        {
            Debug.LogError("tag<" + tag + "> is undefined");
        }

        // Both strings start as the same remainder. confMark is trimmed only to detect and read a
        // leading "(name)". Without one, argmentsString keeps the raw remainder and each argument
        // is trimmed on its own below.
        string confMark = trimmedTagElement.Substring(argmentStartIndex);
        string name = string.Empty;
        string argmentsString = trimmedTagElement.Substring(argmentStartIndex);

        if (!Regex.Match(confMark, @"^[ 　\t]*$").Success && confMark.Length != 0)
        {
            confMark = Regex.Replace(confMark, @"^[ 　\t]*", "");
            confMark = Regex.Replace(confMark, @"[ 　\t]*$", "");

            if (confMark[0] == '(')
            {
                int nameDefineEndIndex = confMark.IndexOf(")");
                if (nameDefineEndIndex == -1)
                {
                    Debug.LogError("tag<" + tag + "> の変数定義が不正です<" + trimmedTagElement + ">");
                }

                // The name is the text between '(' and the first ')', trimmed. For "(player) Move,
                // 1, 2" the index of ')' is 7, the substring is "(player", and the name is
                // "player".
                string trimmedNameDefine = confMark.Substring(0, nameDefineEndIndex);
                trimmedNameDefine = Regex.Replace(trimmedNameDefine, @"^[(]", "");
                trimmedNameDefine = Regex.Replace(trimmedNameDefine, @"[)]$", "");
                trimmedNameDefine = Regex.Replace(trimmedNameDefine, @"^[ 　\t]*", "");
                name = Regex.Replace(trimmedNameDefine, @"[ 　\t]*$", "");
                // Arguments are whatever follows the first ')'. In the example above that is "
                // Move, 1, 2".
                argmentsString = confMark.Substring(nameDefineEndIndex + 1);
            }
        }


        List<string> argments = new List<string>();
        // A blank remainder gives an empty argument list. Otherwise the text is split on every ','
        // with no quoting, so an argument cannot contain a comma, and "a,,b" keeps an empty middle
        // argument in position.
        if (!Regex.Match(argmentsString, @"^[ 　\t]*$").Success && argmentsString.Length != 0)
        {
            argmentsString.Split(',').ToList().ForEach((argment) =>
            {
                argment = Regex.Replace(argment, @"^[ 　\t]*", "");
                argment = Regex.Replace(argment, @"[ 　\t]*$", "");
                argments.Add(argment);
            });
        }
        
        return new TagElement(tag, argments, name);
    }
    /// <summary>
    /// Takes one element off the queue and hands it to its handler; the handler's pass signal calls
    /// this method again. An empty queue emits the end signal. Handlers that pass inside Execute
    /// make this recursion nest on the call stack until one passes later (wait, or a fade in wait
    /// mode).
    /// </summary>
    void _ExecuteNext()
    {
        if (_executeQueue.Count == 0)
        {
            _onEndScenarioSubject.OnNext(Unit.Default);
            return;
        }
        TagElement executeTagElement = _executeQueue.First();
        _executeQueue.Remove(executeTagElement);
        if (! _tyranoTagMap.ContainsKey(executeTagElement.tag))
        {
            Debug.LogError("tag<" + executeTagElement.tag + "> は存在しません");
            // The unknown tag is skipped and the script goes on.
            _ExecuteNext();
            return;
        }
        var execute = _tyranoTagMap[executeTagElement.tag];
        // The subscription must exist before Execute runs, because most handlers emit their pass
        // synchronously inside Execute and a later subscription would miss it and stall the
        // script. First() takes a single pass, so the handler's next pass for another element does
        // not reach this callback.
        execute.onPassAsObservable.First().Subscribe((_) => 
        {
            _onExecuteSubject.OnNext(executeTagElement);
            if (_isBreakScenarioExecute)
            {
                _isBreakScenarioExecute = false;
                _onEndScenarioSubject.OnNext(Unit.Default);
            }
            else
            {
                _ExecuteNext();
            }
        });
        execute.Execute(executeTagElement.argments, executeTagElement.name);

    }

    /// <summary>
    /// "[ExecuteFunction(obj) Func, a, b]" calls Func on the object stored under "obj" in
    /// _definedInstanceMap, passing the remaining arguments. Every failure case logs and still
    /// passes, so the script continues.
    /// </summary>
    [Serializable]
    class ExecuteFunctionTag : ExcutableTagBase<TyranoExecuter>
    {
        public ExecuteFunctionTag(TyranoExecuter executer) : base(executer, "ExecuteFunction") { }

        public override void Execute(List<string> argments, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError("[" + tag + "] 関数を実行する変数名が必要です");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            if (argments.Count < 1)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            string function = argments[0];
            // The copy keeps the element's own argument list intact, so the element can run again
            // after a jump.
            List<string> opt_argments = argments.ToList();
            opt_argments.RemoveAt(0);
            if (!_executer._definedInstanceMap.ContainsKey(name))
            {
                Debug.LogError("[" + tag + "] 変数名<" + name + ">は存在しません");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }
            _executer._definedInstanceMap[name].ExecuteFunction(opt_argments, function);

            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// "[DefinePosition(p) 100, 50]" stores (100, -50) under "p": the script's y value is negated.
    /// Parsing uses the invariant culture, so "1.5" reads the same on any locale.
    /// </summary>
    [Serializable]
    class DefinePositionTag : ExcutableTagBase<TyranoExecuter>
    {
        public DefinePositionTag(TyranoExecuter executer) : base(executer, "DefinePosition") { }

        public override void Execute(List<string> argments, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }

            Vector2 returnPosition = new Vector2(0, 0);
            // With a wrong argument count the name is still defined, at (0, 0). An unparsable
            // number leaves that coordinate at 0, because TryParse sets its output to zero on
            // failure.
            if (argments.Count != 2)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            else
            {
                float x = 0;
                float y = 0;
                if (!float.TryParse(argments[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
                {
                    Debug.LogError("[" + tag + "] 引数1 x<" + argments[0] + ">は数字ではありません");
                }
                if (! float.TryParse(argments[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Debug.LogError("[" + tag + "] 引数1 y<" + argments[1] + ">は数字ではありません");
                }
                returnPosition = new Vector2(x, -y);
            }

            _executer._definedPositionMap[name] = returnPosition;

            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Does nothing at run time except pass. Its elements matter as jump targets, which the jump
    /// tags find in _scenarioList by this tag and the element's name.
    /// </summary>
    [Serializable]
    class DefaineBookMarkTag : ExcutableTagBase<TyranoExecuter>
    {
        public DefaineBookMarkTag(TyranoExecuter executer) : base(executer, "DefaineBookMark") { }

        public override void Execute(List<string> argments, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                Debug.LogError("[" + tag + "] このタグは変数名の指定が必須です");
            }
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// "[wait 100]" delays the pass by 100 milliseconds. _ExecuteNext therefore returns, and the
    /// script resumes from the delay's continuation.
    /// </summary>
    [Serializable]
    class WaitTag : ExcutableTagBase<TyranoExecuter>
    {
        public WaitTag(TyranoExecuter executer) : base(executer, "wait") { }

        public override void Execute(List<string> argments, string name)
        {
            int waitTime = 0;
            // A wrong argument count or a non-integer argument logs and leaves waitTime at 0. The
            // pass is still scheduled through the delay.
            if (argments.Count != 1)
            {
                Debug.LogError("[" + tag + "] 引数は1つです");
            }
            else if (!int.TryParse(argments[0], out waitTime))
            {
                Debug.LogError("[" + tag + "] 引数1 waitTime<" + argments[0] + ">は数字ではありません");
            }

            _Wait(waitTime, () =>
            {
                _onPassSubject.OnNext(Unit.Default);
            }).Forget();
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }

    /// <summary>
    /// Arguments are: left float variable, operator, right float variable, text for true, and
    /// optional text for false. Both operands must be names in _definedFloatMap, unlike
    /// IfNumberJump, which also accepts numbers. "=" and "==" mean the same; an unknown operator
    /// counts as false, so the else text runs.
    /// </summary>
    [Serializable]
    class NumberIfTag : ExcutableTagBase<TyranoExecuter>
    {
        public NumberIfTag(TyranoExecuter executer) : base(executer, "NumberIf") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 4)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            string leftValueName = argments[0];
            string @operator = argments[1];
            string rightValueName = argments[2];
            string executeTag = argments[3];
            string elseTag = string.Empty;
            if (argments.Count >= 5)
            {
                elseTag = argments[4];
            }

            if (!_executer._definedFloatMap.ContainsKey(leftValueName))
            {
                Debug.LogError("[" + tag + "] 引数1<" + leftValueName + ">は存在しません");
            }
            if (!_executer._definedFloatMap.ContainsKey(rightValueName))
            {
                Debug.LogError("[" + tag + "] 引数3<" + rightValueName + ">は存在しません");
            }

            float leftValue = _executer._definedFloatMap[leftValueName];
            float rightValue = _executer._definedFloatMap[rightValueName];

            bool conditionResult = false;
            switch (@operator)
            {
                case "<":
                    conditionResult = leftValue < rightValue;
                    break;
                case "<=":
                    conditionResult = leftValue <= rightValue;
                    break;
                case "=":
                    conditionResult = leftValue == rightValue;
                    break;
                case "==":
                    conditionResult = leftValue == rightValue;
                    break;
                case ">=":
                    conditionResult = leftValue >= rightValue;
                    break;
                case ">":
                    conditionResult = leftValue > rightValue;
                    break;
                default:
                    Debug.LogError("[" + tag + "] 引数2<" + @operator + ">は比較演算子ではありません");
                    break;
            }
            string judgeResult = string.Empty;
            if (conditionResult)
            {
                judgeResult = executeTag;
            }
            else
            {
                judgeResult = elseTag;
            }
            // The chosen text is parsed as one line and put at the front of the queue. It
            // therefore runs next, before the remaining script: with queue [X, Y] and text "Hi"
            // the queue becomes [default("Hi"), X, Y]. Because _ParseTag ends a tag at its first
            // ']' and splits on ',', this text contains neither, so it yields _defaultTag
            // elements.
            if (! string.IsNullOrEmpty(judgeResult))
            {
                List<TagElement> addExecuteList = _executer.ConvertToExecutableList(judgeResult);
                _executer._executeQueue.InsertRange(0, addExecuteList);
            }

            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }
    /// <summary>
    /// String counterpart of NumberIf. Both operands are names looked up in _definedStringMap, and
    /// only "=" and "==" are accepted; any other operator logs and takes the else branch.
    /// </summary>
    [Serializable]
    class StringIfTag : ExcutableTagBase<TyranoExecuter>
    {
        public StringIfTag(TyranoExecuter executer) : base(executer, "StringIf") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 4)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            string leftValueName = argments[0];
            string @operator = argments[1];
            string rightValueName = argments[2];
            string executeTag = argments[3];
            string elseTag = string.Empty;
            if (argments.Count >= 5)
            {
                elseTag = argments[4];
            }

            if (!_executer._definedStringMap.ContainsKey(leftValueName))
            {
                Debug.LogError("[" + tag + "] 引数1<" + leftValueName + ">は存在しません");
            }
            if (!_executer._definedStringMap.ContainsKey(rightValueName))
            {
                Debug.LogError("[" + tag + "] 引数3<" + rightValueName + ">は存在しません");
            }

            string leftValue = _executer._definedStringMap[leftValueName];
            string rightValue = _executer._definedStringMap[rightValueName];

            bool conditionResult = false;
            switch (@operator)
            {
                case "=":
                    conditionResult = leftValue == rightValue;
                    break;
                case "==":
                    conditionResult = leftValue == rightValue;
                    break;
                default:
                    Debug.LogError("[" + tag + "] 引数2<" + @operator + ">は比較演算子ではありません");
                    break;
            }
            string judgeResult = string.Empty;
            if (conditionResult)
            {
                judgeResult = executeTag;
            }
            else
            {
                judgeResult = elseTag;
            }
            if (!string.IsNullOrEmpty(judgeResult))
            {
                List<TagElement> addExecuteList = _executer.ConvertToExecutableList(judgeResult);
                _executer._executeQueue.InsertRange(0, addExecuteList);
            }

            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }
    /// <summary>
    /// Like NumberIf, but each operand is first tried as a number (invariant culture) and only
    /// otherwise looked up as a float variable, so a variable whose name parses as a number cannot
    /// be read. Instead of inserting text, the chosen argument names a bookmark to jump to; an
    /// empty choice, as when the false branch is omitted, just continues.
    /// </summary>
    [Serializable]
    class IfNumberJumpTag : ExcutableTagBase<TyranoExecuter>
    {
        public IfNumberJumpTag(TyranoExecuter executer) : base(executer, "IfNumberJump") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 4)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            string leftValueName = argments[0];
            string @operator = argments[1];
            string rightValueName = argments[2];
            string executeTag = argments[3];
            string elseTag = string.Empty;
            if (argments.Count >= 5)
            {
                elseTag = argments[4];
            }

            float leftValue = 0;
            float rightValue = 0;
            if (!float.TryParse(leftValueName, NumberStyles.Float, CultureInfo.InvariantCulture, out leftValue))
            {
                if (!_executer._definedFloatMap.ContainsKey(leftValueName))
                {
                    Debug.LogError("[" + tag + "] 引数1<" + leftValueName + ">は数字ではないか、変数に存在しません");
                }
                leftValue = _executer._definedFloatMap[leftValueName];
            }
            if (!float.TryParse(rightValueName, NumberStyles.Float, CultureInfo.InvariantCulture, out rightValue))
            {
                if (!_executer._definedFloatMap.ContainsKey(rightValueName))
                {
                    Debug.LogError("[" + tag + "] 引数3<" + rightValueName + ">は数字ではないか、変数に存在しません");
                }
                rightValue = _executer._definedFloatMap[rightValueName];
            }

            bool conditionResult = false;
            switch (@operator)
            {
                case "<":
                    conditionResult = leftValue < rightValue;
                    break;
                case "<=":
                    conditionResult = leftValue <= rightValue;
                    break;
                case "=":
                    conditionResult = leftValue == rightValue;
                    break;
                case "==":
                    conditionResult = leftValue == rightValue;
                    break;
                case ">=":
                    conditionResult = leftValue >= rightValue;
                    break;
                case ">":
                    conditionResult = leftValue > rightValue;
                    break;
                default:
                    Debug.LogError("[" + tag + "] 引数2<" + @operator + ">は比較演算子ではありません");
                    break;
            }
            string executeJumpPoint = string.Empty;
            if (conditionResult)
            {
                executeJumpPoint = executeTag;
            }
            else
            {
                executeJumpPoint = elseTag;
            }
            if (!string.IsNullOrEmpty(executeJumpPoint))
            {
                // Finds the first DefaineBookMark element in _scenarioList carrying that name.
                // Bookmarks in text inserted by the If tags are not in _scenarioList and are never
                // found.
                TagElement bookMark =
                    (from element in _executer._scenarioList
                     where element.tag == (_executer._defaineBookMarkTag.tag)
                     where element.name == executeJumpPoint
                     select element).FirstOrDefault();
                if (bookMark == null)
                {
                    Debug.LogError("[" + tag + "] ジャンプブックマーク<" + executeJumpPoint + ">は存在しません");
                    _onPassSubject.OnNext(Unit.Default);
                    return;
                }
                // The queue becomes everything from the bookmark to the end of the script, so
                // jumps can go backwards and form loops. This also discards anything still queued,
                // including elements prepended by an If tag. The bookmark element itself runs
                // again, and it only passes.
                List<TagElement> newExecuteQueue = new List<TagElement>();
                for(int i = _executer._scenarioList.IndexOf(bookMark); i < _executer._scenarioList.Count; i++)
                {
                    newExecuteQueue.Add(_executer._scenarioList[i]);
                }
                _executer._executeQueue = newExecuteQueue;
            }
            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }
    /// <summary>
    /// String counterpart of IfNumberJump. An operand wrapped in double quotes is a literal, so
    /// "\"abc\"" compares as abc. Any other operand is a variable name in _definedStringMap. Only
    /// "=" and "==" compare.
    /// </summary>
    [Serializable]
    class IfStringJumpTag : ExcutableTagBase<TyranoExecuter>
    {
        public IfStringJumpTag(TyranoExecuter executer) : base(executer, "IfStringJump") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 4)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            string leftValueName = argments[0];
            string @operator = argments[1];
            string rightValueName = argments[2];
            string executeTag = argments[3];
            string elseTag = string.Empty;
            if (argments.Count >= 5)
            {
                elseTag = argments[4];
            }

            string leftValue = string.Empty;
            if (leftValueName.IndexOf('\"') != 0 || leftValueName.Length == 0 || leftValueName[leftValueName.Length - 1] != '\"')
            {
                if (!_executer._definedStringMap.ContainsKey(leftValueName))
                {
                    Debug.LogError("[" + tag + "] 引数1<" + leftValueName + ">は\" \"に囲まれていないか、変数に存在しません");
                }
                leftValue = _executer._definedStringMap[leftValueName];
            }
            else
            {
                // Math.Max keeps the length non-negative for a lone '"', which starts and ends
                // with a quote: its length 1 minus 2 becomes 0, and the literal is the empty
                // string. "\"\"" likewise yields the empty string.
                leftValue = leftValueName.Substring(1, Math.Max(0, leftValueName.Length - 2));
            }
            string rightValue = string.Empty;
            if (rightValueName.IndexOf('\"') != 0 || rightValueName.Length == 0 || rightValueName[rightValueName.Length - 1] != '\"')
            {
                if (!_executer._definedStringMap.ContainsKey(rightValueName))
                {
                    Debug.LogError("[" + tag + "] 引数3<" + rightValueName + ">は\" \"に囲まれていないか、変数に存在しません");
                }
                rightValue = _executer._definedStringMap[rightValueName];
            }
            else
            {
                rightValue = rightValueName.Substring(1, Math.Max(0, rightValueName.Length - 2));
            }

            bool conditionResult = false;
            switch (@operator)
            {
                case "=":
                    conditionResult = leftValue == rightValue;
                    break;
                case "==":
                    conditionResult = leftValue == rightValue;
                    break;
                default:
                    Debug.LogError("[" + tag + "] 引数2<" + @operator + ">は比較演算子ではありません");
                    break;
            }
            string executeJumpPoint = string.Empty;
            if (conditionResult)
            {
                executeJumpPoint = executeTag;
            }
            else
            {
                executeJumpPoint = elseTag;
            }
            if (!string.IsNullOrEmpty(executeJumpPoint))
            {
                TagElement bookMark =
                    (from element in _executer._scenarioList
                     where element.tag == (_executer._defaineBookMarkTag.tag)
                     where element.name == executeJumpPoint
                     select element).FirstOrDefault();
                if (bookMark == null)
                {
                    Debug.LogError("[" + tag + "] ジャンプブックマーク<" + executeJumpPoint + ">は存在しません");
                    _onPassSubject.OnNext(Unit.Default);
                    return;
                }
                List<TagElement> newExecuteQueue = new List<TagElement>();
                for (int i = _executer._scenarioList.IndexOf(bookMark); i < _executer._scenarioList.Count; i++)
                {
                    newExecuteQueue.Add(_executer._scenarioList[i]);
                }
                _executer._executeQueue = newExecuteQueue;
            }
            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }

    /// <summary>
    /// "[Jump label]" unconditionally continues from the bookmark named label, rebuilding the queue
    /// the same way as the conditional jumps. A missing bookmark logs, and the script goes on with
    /// the next element.
    /// </summary>
    [Serializable]
    class JumpTag : ExcutableTagBase<TyranoExecuter>
    {
        public JumpTag(TyranoExecuter executer) : base(executer, "Jump") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 1)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            string jumpPoint = argments[0];
            TagElement bookMark =
                (from element in _executer._scenarioList
                 where element.tag == (_executer._defaineBookMarkTag.tag)
                 where element.name == jumpPoint
                 select element).FirstOrDefault();
            if (bookMark == null)
            {
                Debug.LogError("[" + tag + "] ジャンプブックマーク<" + jumpPoint + ">は存在しません");
                _onPassSubject.OnNext(Unit.Default);
                return;
            }
            List<TagElement> newExecuteQueue = new List<TagElement>();
            for(int i = _executer._scenarioList.IndexOf(bookMark); i < _executer._scenarioList.Count; i++)
            {
                newExecuteQueue.Add(_executer._scenarioList[i]);
            }

            _executer._executeQueue = newExecuteQueue;
            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }


    /// <summary>
    /// "[TransitionScenario name]" replaces the running script with the text stored under that name
    /// in ScenarioHierarchy.loadedScenarioHierarchy.
    /// </summary>
    [Serializable]
    class TransitionScenarioTag : ExcutableTagBase<TyranoExecuter>
    {
        public TransitionScenarioTag(TyranoExecuter executer) : base(executer, "TransitionScenario") { }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 1)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            string transitionScenarioName = argments[0];
            if (!ScenarioHierarchy.loadedScenarioHierarchy.ContainsKey(transitionScenarioName))
            {
                Debug.LogError("[" + tag + "] シナリオ<" + transitionScenarioName + ">は存在しません");
            }
            _executer.ExecuteScenario(ScenarioHierarchy.loadedScenarioHierarchy[transitionScenarioName]);
            // The flag is set only after ExecuteScenario returns. If it were set before, a first
            // tag of the new script that passes synchronously would find the flag and end the new
            // script instead of the old chain.
            _executer._isBreakScenarioExecute = true;
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Arguments list names to keep. Every other instance is disposed and then removed, and every
    /// other position is removed. For "[ClearAllDefine player]", "player" survives in both maps.
    /// The float and string variables are left untouched.
    /// </summary>
    [Serializable]
    class ClearAllDefineTag : ExcutableTagBase<TyranoExecuter>
    {
        public ClearAllDefineTag(TyranoExecuter executer) : base(executer, "ClearAllDefine") { }

        public override void Execute(List<string> argments, string name)
        {
            List<string> ignoreList = argments.ToList();
            // Disposal runs before any removal, so each dropped object is disposed while its entry
            // is still present.
            _executer._definedInstanceMap.ToList().Where( element => { return !ignoreList.Contains(element.Key); } ).ToList().
                ForEach(element =>
                {
                    element.Value.Dispose();
                });
            // ToList materialises the matching entries first. Removing keys while a dictionary is
            // being enumerated would throw.
            _executer._definedInstanceMap.Where(element => { return !ignoreList.Contains(element.Key); }).ToList().
                ForEach(element =>
                {
                    _executer._definedInstanceMap.Remove(element.Key);
                });
            _executer._definedPositionMap.Where(element => { return !ignoreList.Contains(element.Key); }).ToList().
                ForEach(element =>
                {
                    _executer._definedPositionMap.Remove(element.Key);
                });
            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _Wait(int time, Action onEnd)
        {
            await UniTask.Delay(time);
            onEnd();
        }
    }

    /// <summary>
    /// "[FadeIn 1.0, wait]" starts a fade with the given time and passes once the fade ends.
    /// Without "wait" it passes immediately; any other second argument logs and also passes
    /// immediately.
    /// </summary>
    [Serializable]
    class FadeInTag : ExcutableTagBase<TyranoExecuter>
    {
        private IDisposable _disposable;

        [SerializeField] float _defaultFadeTime = 0.5f;


        public FadeInTag(TyranoExecuter executer) : base(executer, "FadeIn") { }

        ~FadeInTag()
        {
            if (_disposable != null)
                _disposable.Dispose();
        }

        public override void Execute(List<string> argments, string name)
        {
            // The serialized default applies only when no time argument is given. An unparsable
            // time leaves fadeTime at 0, because TryParse overwrites it, not at the default.
            float fadeTime = _defaultFadeTime;
            string mode = "none";
            if (argments.Count >= 1)
            {
                string fadeTimeString = argments[0];
                if (! float.TryParse(fadeTimeString, NumberStyles.Float, CultureInfo.InvariantCulture, out fadeTime))
                {
                    Debug.LogError("[" + tag + "] 引数1<" + fadeTimeString + ">は数字ではありません");
                }
            }
            if(argments.Count >= 2)
            {
                mode = argments[1];
                if (mode != "wait")
                {
                    Debug.LogError("[" + tag + "] 引数2<" + mode + ">はFadeModeに使えません");
                }
            }
            // The fade starts in both modes; in wait mode the pass is emitted once it has ended.
            var fade = FaderCanvas.FadeIn(fadeTime);
            if (mode == "wait")
            {
                _PassAfter(fade).Forget();
                return;
            }
            fade.Forget();
            _onPassSubject.OnNext(Unit.Default);
        }

        /// <summary>
        /// Holds back the pass until the awaited fade task has completed.
        /// </summary>
        async UniTask _PassAfter(UniTask fade)
        {
            await fade;
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// Mirror of FadeIn using FaderCanvas.FadeOut. It takes the same optional time and "wait" mode,
    /// and its default time is serialized separately.
    /// </summary>
    [Serializable]
    class FadeOutTag : ExcutableTagBase<TyranoExecuter>
    {
        private IDisposable _disposable;
        [SerializeField] float _defaultFadeTime = 0.5f;

        public FadeOutTag(TyranoExecuter executer) : base(executer, "FadeOut") { }

        ~FadeOutTag()
        {
            if (_disposable != null)
                _disposable.Dispose();
        }

        public override void Execute(List<string> argments, string name)
        {
            float fadeTime = _defaultFadeTime;
            string mode = "none";
            if (argments.Count >= 1)
            {
                string fadeTimeString = argments[0];
                if (!float.TryParse(fadeTimeString, NumberStyles.Float, CultureInfo.InvariantCulture, out fadeTime))
                {
                    Debug.LogError("[" + tag + "] 引数1<" + fadeTimeString + ">は数字ではありません");
                }
            }
            if (argments.Count >= 2)
            {
                mode = argments[1];
                if (mode != "wait")
                {
                    Debug.LogError("[" + tag + "] 引数2<" + mode + ">はFadeModeに使えません");
                }
            }
            // The fade starts in both modes; in wait mode the pass is emitted once it has ended.
            var fade = FaderCanvas.FadeOut(fadeTime);
            if (mode == "wait")
            {
                _PassAfter(fade).Forget();
                return;
            }
            fade.Forget();
            _onPassSubject.OnNext(Unit.Default);
        }

        async UniTask _PassAfter(UniTask fade)
        {
            await fade;
            _onPassSubject.OnNext(Unit.Default);
        }
    }

    /// <summary>
    /// "[TransitionGame name]" stores name as ScenarioHierarchy.nextScenario and changes from this
    /// component's scene to the scene named by SceneType.Tutorial. It never emits a pass, so
    /// _ExecuteNext stops here and no end signal follows.
    /// </summary>
    [Serializable]
    class TransitionGameTag : ExcutableTagBase<TyranoExecuter>
    {
        public TransitionGameTag(TyranoExecuter executer) : base(executer, "TransitionGame") { }

        ~TransitionGameTag()
        {

        }

        public override void Execute(List<string> argments, string name)
        {
            if (argments.Count < 1)
            {
                Debug.LogError("[" + tag + "] 引数が少なすぎます");
            }
            ScenarioHierarchy.nextScenario = argments[0];
            SceneTransitioner.TransitionScene(_executer.gameObject.scene, SceneType.Tutorial.ToString());
        }
    }

    /// <summary>
    /// Ignores its arguments. It sets a fixed ScenarioHierarchy.nextScenario and changes to the
    /// scene named by SceneType.Title, and like TransitionGame it never passes.
    /// </summary>
    [Serializable]
    class TransitionTitleTag : ExcutableTagBase<TyranoExecuter>
    {
        public TransitionTitleTag(TyranoExecuter executer) : base(executer, "TransitionTitle") { }

        ~TransitionTitleTag()
        {

        }

        public override void Execute(List<string> argments, string name)
        {
            ScenarioHierarchy.nextScenario = "day0_ready";
            SceneTransitioner.TransitionScene(_executer.gameObject.scene, SceneType.Title.ToString());
        }
    }

    /// <summary>
    /// Registers each handler built in the constructor, in order. No two built-in tags share a
    /// name, so none replaces another.
    /// </summary>
    void Awake()
    {
        AddTag(_definePositionTag);
        AddTag(_defaineBookMarkTag);
        AddTag(_executeFunctionTag);
        AddTag(_waitTag);
        AddTag(_numberIfTag);
        AddTag(_stringIfTag);
        AddTag(_ifNumberJumpTag);
        AddTag(_ifStringJumpTag);
        AddTag(_jumpTag);
        AddTag(_transitionScenarioTag);
        AddTag(_clearAllDefineTag);
        AddTag(_fadeInTag);
        AddTag(_fadeOutTag);
        AddTag(_transitionGameTag);
        AddTag(_transitionTitleTag);
        // The value is copied once at Awake. A later change to ScenarioHierarchy.lastMiss is not
        // seen by scripts run on this component.
        _definedFloatMap["lastMiss"] = ScenarioHierarchy.lastMiss;
    }

    void Start()
    {
        
    }
    void Update()
    {
        
    }
}
