/*
 * Base asset for reversible unlock effects: subclasses implement Perform and its inverse Undo. The
 * sub-asset hooks do nothing unless overridden.
 */
using SoltaVex.Core;
using UnityEngine;

public abstract class UnlockAction : ScriptableObject, ISubAssetManager
{
    public abstract void Perform();
    public abstract void Undo();

    public static UnlockAction Create(System.Type t, object owner)
    {
        UnlockAction action = ScriptableObject.CreateInstance(t) as UnlockAction;

        return action;
    }

    /////
    /// ISubAssetManager
    ///

    public virtual void AddManagedSubAssets() {}

    public virtual void RemoveManagedSubAssets() {}
}
