/*
 * Plays another plot point sequence from inside the current one, either as an overlay or as a full
 * sequence, and holds the running sequence until the played one reports completion.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Play Plot Point")]
	public class PlayPlotPoint : PlotPointAction
	{
		#region Fields
		[Tooltip("The Plot Point Sequence to play")]
		[SerializeField, WeakReference]
		private AssetReferencePlotPointSequenceData _plotPointAssetReference;
		[Tooltip("Is the Plot Point Sequence an overlay?")]
		[SerializeField]
		private bool _isOverlay;
		#endregion

		#region PlotPointAction functions
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			bool complete = false;
			// Both branches block taps on the running plot point. The completion callback lifts
			// the block and sets complete, which the loop below checks once per frame.
			if(_isOverlay)
			{
				plotPoint.ignoreTaps = true;
				PlotPointDialog.ShowOverlaySequence(_plotPointAssetReference.asset, null, ()=>{plotPoint.ignoreTaps = false;complete = true;}, true);
			}
			else
			{
				plotPoint.ignoreTaps = true;
				PlotPointDialog.ShowPlotPointSequence(_plotPointAssetReference.asset, null, ()=>{plotPoint.ignoreTaps = false;complete = true;}, false, false, true);
			}
			while(!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
