/*
 * Serializable pairing of an icon sprite with its text.
 */
using System;
using UnityEngine;

[System.Serializable]
public class UnlockIconData
{
    public Sprite icon;
    public string text;
}
