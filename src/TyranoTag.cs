/*
 * Base tag that stores a serialized tag name set at construction and leaves Execute to subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

[Serializable]
public abstract class TyranoTag : ITyranoTag
{
    [SerializeField]
    string _tag = string.Empty;

    public string tag { get { return _tag; } }

    /// <summary>
    /// Subclasses push into this subject; subscribers see it through onPassAsObservable.
    /// </summary>
    protected Subject<Unit> _onPassSubject = new Subject<Unit>();

    public IObservable<Unit> onPassAsObservable { get { return _onPassSubject; } }

    public TyranoTag(string defaultTag)
    {
        _tag = defaultTag;
    }

    public abstract void Execute(List<string> argments, string name = "");
}
