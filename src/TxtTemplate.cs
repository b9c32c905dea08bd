/*
 * A plain key/value string pair whose GetKey returns _Key, which makes Key the lookup key in
 * AnswerStringData; both methods are virtual so subclasses can override them.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TxtTemplate : ITemplate<string>
{
    [SerializeField]
    private string _Key;
    [SerializeField]
    private string _Value;

    public string Key 
    {
        get { return _Key; }
        set
        {
            _Key = value;
        }
    }

    public string Value
    {
        get { return _Value; }
        set
        {
            _Value = value;
        }
    }

    public virtual string GetKey()
    {
        return _Key;
    }

    public virtual void Init()
    {
    }
}
