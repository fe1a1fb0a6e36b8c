/*
 * If PlotPointDialog.dimScreen is set, calls removeDim on its DimScreen component. The dim screen
 * object and the static field are left in place.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Remove Dim")]
	public class RemoveDim : PlotPointAction
	{
		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			if (PlotPointDialog.dimScreen != null)
			{
				var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
				dimScreenScript.removeDim();
			}
			yield break;
		}
		#endregion
	}
}
