/*
 * Declares a scene enum and two interfaces. The first runs a scenario's TextData, dispatching
 * commands through a map from name to async handler. The second calls a named function with string
 * arguments and is disposable.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;
using UniRx;
using UniRx.Async;

public enum SceneType
{
    Title
    , Scenario
    , Tutorial
    , ThousandBallDrill
    , Game
    , Test
}

public interface IAdvExecuter
{
    /// <summary>
    /// Each entry maps a command name to an awaitable handler that receives that command's event
    /// arguments.
    /// </summary>
    Dictionary<string, Func<ICustomEventArgs, UniTask>> commandMap { get; }
    bool isQuit { get; }
    TextData currentTextData { get; }
    IObservable<Unit> onEndAsObservable { get; }
    void SkipCurrentIndex(int index);
    UniTask ExecuteScenario(TextData textData);
}

public interface IStringFunctionExecutable : IDisposable
{
    void ExecuteFunction(List<string> argments, string functionName);
}
