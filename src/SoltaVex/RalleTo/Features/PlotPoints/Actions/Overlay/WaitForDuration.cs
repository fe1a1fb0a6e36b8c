/*
 * Pauses the sequence for a fixed number of seconds while taps on the plot point are ignored and
 * the screen's tap blocker is shown.
 */
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;


namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Duration")]
	public class WaitForDuration : PlotPointAction
	{
		#region Variables
		[SerializeField]
		private float _duration;
		#endregion

		#region Public Override Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			plotPoint.ignoreTaps = true;
			ScreenManager.instance.ToggleTapBlocker(true);
			// WaitForSeconds counts scaled time, so the pause lasts longer when the time scale is
			// lowered.
			yield return new WaitForSeconds(_duration);
			ScreenManager.instance.ToggleTapBlocker(false);
			plotPoint.ignoreTaps = false;
		}
		#endregion
	}
}
