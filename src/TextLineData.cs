/*
 * Holds one parsed script line, a command name plus its arguments, both exposed read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class TextLineData
{
    [SerializeField] string _name = string.Empty;
    List<string> _args = new List<string>();
    #region Access
    public string name
    {
        get
        {
            return _name;
        }
    }
    public IReadOnlyList<string> args
    {
        get
        {
            return _args;
        }
    }
    #endregion

    public TextLineData()
    {
    }

    /// <summary>
    /// Copies args into a new list, so later changes to the source never reach this line; null
    /// leaves the list empty.
    /// </summary>
    public TextLineData(string setMessage, IEnumerable<string> args = null)
    {
        _name = setMessage;
        if (args != null)
        {
            _args = args.ToList();
        }
    }
}
