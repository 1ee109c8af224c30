/*
 * Base tag that keeps an executer object, given at construction with the default tag, for
 * subclasses.
 */
using System;
/// <summary>
/// 実行するオブジェクトを持つタグ
/// </summary>
[Serializable]
public abstract class ExcutableTagBase<TExecuter> : TyranoTag
{
    protected TExecuter _executer;

    public ExcutableTagBase(TExecuter executer, string defaultTag)
        : base(defaultTag)
    {
        _executer = executer;
    }

}
