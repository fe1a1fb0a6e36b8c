/*
 * Base asset for plot point rewards; Perform and Undo do nothing unless a subclass overrides them.
 */
using UnityEngine;

public abstract class PlotPointReward : ScriptableObject
{
    public virtual void Perform() { }

    public virtual void Undo() { }
}
