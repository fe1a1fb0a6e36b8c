/*
 * Holds the sequence for as long as the screen manager reports a character reveal sequence in
 * progress; taps are not blocked.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Character Reveal")]
	public class WaitForCharacterReveal : PlotPointAction
	{
		#region Public override Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			yield return new WaitWhile(() => ScreenManager.instance.inCharacterRevealSequence);
		}
		#endregion
	}
}
