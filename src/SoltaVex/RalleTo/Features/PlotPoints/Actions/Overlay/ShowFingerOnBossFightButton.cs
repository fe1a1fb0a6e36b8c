/*
 * Gets or creates the floating finger and sets it up on the goal display's boss fight button
 * transform. The inherited x and y become a Vector3 with z equal to zero.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Floating Finger/Boss Fight Button")]
	public class ShowFingerOnBossFightButton : FloatingFingerPlotPointAction
	{
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			var transform = ScreenManager.instance.mapScreen.goalDisplay.bossFightButton.transform;
			var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();

			floatingFinger.Setup(transform, new UnityEngine.Vector3(_x, _y), _fingerState, _flip);
			yield break;
		}
	}
}
