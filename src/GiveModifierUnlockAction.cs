/*
 * An unlock action that activates one economy modifier on Perform and deactivates it on Undo; if
 * no modifier is assigned, both calls do nothing.
 */
using UnityEngine;

public class GiveModifierUnlockAction : UnlockAction
{
    [SerializeField] private EconomyModifier _modifier;

    public EconomyModifier modifier => _modifier;

    public override void Perform()
    {
        if(_modifier != null)
        {
            _modifier.Activate(null);
        }
	}

    public override void Undo()
    {
        if(_modifier != null)
        {
            _modifier.Deactivate();
        }
	}

    public override string ToString()
    {
        return $"Give Modifier: {(_modifier == null ? "(none)" : _modifier.ToString())}";
    }
}
