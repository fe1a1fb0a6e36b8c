/*
 * Serializable holder for one integer customer threshold, with a public parameterless constructor
 * and a read-only getter.
 */
using System;
using UnityEngine;

[Serializable]
public class CustomerThresholds
{
    [SerializeField] private int _threshold;

    public CustomerThresholds()
    {
    }

    public int threshold { get { return _threshold; } }
}
