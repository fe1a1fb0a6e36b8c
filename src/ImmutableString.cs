using System;
using UnityEngine;

/// <summary>
/// A string set in an asset that the game only reads. It reads as a plain string.
/// </summary>
[Serializable]
public class ImmutableString
{
    [SerializeField]
    private string _value = string.Empty;

    public ImmutableString()
    {
    }

    public ImmutableString(string value)
    {
        _value = value;
    }

    public string value
    {
        get { return _value; }
    }

    public static implicit operator string(ImmutableString immutableString)
    {
        return immutableString == null ? null : immutableString._value;
    }

    public override string ToString()
    {
        return _value;
    }
}
