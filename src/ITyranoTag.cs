/*
 * A tag exposes its name, runs with string arguments, and signals passing.
 */
using System;
using UniRx;

public interface ITyranoTag
{
    string tag { get; }
    void Execute(System.Collections.Generic.List<string> argments, string name ="");
    IObservable<Unit> onPassAsObservable { get; }
}
