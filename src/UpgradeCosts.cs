/*
 * Serializable upgrade cost with a whole number of cards and decimal liquor and cash amounts, all
 * read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class UpgradeCosts
{
    [SerializeField] private int _cards;
    [SerializeField] private double _liquor;
    [SerializeField] private double _cash;

    public int cards { get { return _cards; } }
    public double liquor { get { return _liquor; } }
    public double cash { get { return _cash; } }
}
