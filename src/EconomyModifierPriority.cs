/*
 * A hidden asset used as an ordering key for modifiers; its rank is not stored but is looked up
 * from its owning economy each time it is read.
 */
using UnityEngine;

public class EconomyModifierPriority : ScriptableObject
{
    #region Inspector Variables

    [SerializeField]
    private Economy _economy;

    #endregion

    #region Constructors

    public static EconomyModifierPriority Create(Economy e)
    {
        EconomyModifierPriority instance = ScriptableObject.CreateInstance<EconomyModifierPriority>();
        instance._economy = e;
        instance.hideFlags = HideFlags.HideInHierarchy;

        return instance;
    }

    #endregion

    #region Interface

    public int rank
    {
        get
        {
            return _economy.GetPriorityRank(this);
        }
    }
    #endregion
}
