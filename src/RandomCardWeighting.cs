/*
 * Serializable set of six tunable floats for weighting random card picks. There is a base weight,
 * weights above and below, ramp rates above and below, and a curve degree. All are exposed
 * read-only, and no code here combines them.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomCardWeighting
{
    [SerializeField] private float _baseWeight;
    [SerializeField] private float _aboveWeight;
    [SerializeField] private float _belowWeight;
    [SerializeField] private float _aboveRampRate;
    [SerializeField] private float _belowRampRate;
    [SerializeField] private float _curveDegree;

    public float baseWeight { get { return _baseWeight; } }
    public float aboveWeight { get { return _aboveWeight; } }
    public float belowWeight { get { return _belowWeight; } }
    public float aboveRampRate { get { return _aboveRampRate; } }
    public float belowRampRate { get { return _belowRampRate; } }
    public float curveDegree { get { return _curveDegree; } }

}
