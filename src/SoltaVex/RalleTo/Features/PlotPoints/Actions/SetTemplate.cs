/*
 * Sets the plot point's template object during preview; through the base Perform, the same call
 * also happens when the sequence runs.
 */
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	public class SetTemplate : PlotPointAction
	{
		#region Fields
		[SerializeField, PlotPointTemplateSelection]
		private GameObject _template;
		#endregion

		#region PlotPointAction functions
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			plotPoint.SetTemplate(_template);
		}
		#endregion
	}
}
