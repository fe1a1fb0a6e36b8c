/*
 * Extends the liquor crate item with a serialized displayed maximum, exposed through
 * GetDisplayedMax.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Crate Item/Liquor Timed Crate Item Data")]
public class LiquorsTimedCrateItemData : LiquorsCrateItemData
{
    [SerializeField]
    protected double _displayedMax;

    public double GetDisplayedMax()
    {
        return _displayedMax;
    }
}
