/*
 * Declares an object exposing a depth value, plus the argument bundle handed to async command
 * handlers, including a settable break flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public interface IAdvObject
{
    float depth { get; }
}

public interface ICustomEventArgs
{
    IReadOnlyList<string> args { get; }
    bool isBreak { get; set; }
    IAdvExecuter executer { get; }
    System.Func<bool> isNextTextGetter { get; }
}
