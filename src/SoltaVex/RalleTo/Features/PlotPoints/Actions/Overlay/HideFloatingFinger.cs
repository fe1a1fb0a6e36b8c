/*
 * Destroys the finger object held in the static PlotPointDialog.floatingFinger and clears that
 * field. When no finger is set, it does nothing.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Floating Finger/Hide Floating Finger")]
	public class HideFloatingFinger : PlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			if (PlotPointDialog.floatingFinger != null)
			{
				Object.Destroy(PlotPointDialog.floatingFinger);
				PlotPointDialog.floatingFinger = null;
			}
			yield break;
		}
	}
}
