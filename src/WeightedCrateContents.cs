/*
 * A serializable pairing of a crate item with an economy equation for its weight, both exposed
 * read-only.
 */
using System;
using UnityEngine;

[Serializable]
public class WeightedCrateContents
{
    [EconomyDisplay("weight")]
    [SerializeField]
    private EconomyEquation _weight;
    [SerializeField]
    private CrateItemDataBase _item;

    public EconomyEquation weight
    {
        get
        {
            return _weight;
        }
    }

    public CrateItemDataBase item
    {
        get
        {
            return _item;
        }
    }
}
