/*
 * An unlock action that only exposes a plot point sequence and a reward for other code to read;
 * its own Perform and Undo do nothing.
 */
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;

public class PlotPointUnlockAction : UnlockAction
{
    [SerializeField] private PlotPointSequenceData _plotPointData;
    [SerializeField] private PlotPointReward _reward;

    public PlotPointSequenceData plotPointData => _plotPointData;
    public PlotPointReward reward => _reward;

    public override void Perform()
    {
    }

    public override void Undo()
    {
	}
}
