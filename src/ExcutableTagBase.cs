using System;
/// <summary>
/// 実行するオブジェクトを持つタグ
/// </summary>
[Serializable]
public abstract class ExcutableTagBase<_exeT> : TyranoTag
{
    /// <summary>
    /// The object the tag acts on, fixed when the tag is constructed.
    /// </summary>
    protected _exeT _executer;

    public ExcutableTagBase(_exeT executer, string defaultTag)
        : base(defaultTag)
    {
        _executer = executer;
    }

}
