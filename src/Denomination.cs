/*
 * Serializable pair of short and long localizable forms for a denomination. Both are returned as
 * `LocalizableString`, unlocalized, for the caller to resolve.
 */
using System;
using SoltaVex.Services.Localization;
using UnityEngine;

[Serializable]
public class Denomination
{
    [SerializeField] private LocalizableString _shortForm;
    [SerializeField] private LocalizableString _longForm;

    public LocalizableString shortForm { get { return _shortForm; } }
    public LocalizableString longForm { get { return _longForm; } }
}
