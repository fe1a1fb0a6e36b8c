/*
 * A plot point reward that switches an economy modifier on when performed and off when undone, and
 * does nothing at either step when no modifier is assigned; ToString gives the designer-written
 * description.
 */
using UnityEngine;
using SoltaVex.Core;

[CreateAssetMenuAttribute(menuName = "Plot Points/Bonus Plot Point Reward")]
public class BonusPlotPointReward : PlotPointReward, ISubAssetManager
{
    [SerializeField]
    private EconomyModifier _modifier;
    [SerializeField]
    private string _modifierDescription;

    public EconomyModifier modifier { get { return _modifier; } }

    public string modifierDescription { get { return _modifierDescription; } }

    public override void Perform()
    {
        // Unity's object truth test skips a missing or destroyed modifier.
        if (_modifier)
        {
            _modifier.Activate(null);
        }
    }

    public override void Undo()
    {
        if (_modifier)
        {
            _modifier.Deactivate();
        }
    }

    public override string ToString()
    {
        return _modifierDescription;
    }
}
