/*
 * Shows exactly one of the template's two boom mic children, right or left, then yields a single
 * frame.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class ShowBoomMic : PlotPointAction
	{
		#region Variables
		[SerializeField]
		private bool _useRightSide;
		#endregion

		#region Public Override Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			plotPoint.LookupTemplateRoot().transform.Find("BoomMicRight").gameObject.SetActive(_useRightSide);
			plotPoint.LookupTemplateRoot().transform.Find("BoomMicLeft").gameObject.SetActive(!_useRightSide);
			yield return null;
		}

		/// <summary>
		/// This empty override means previews leave the mics as they are.
		/// </summary>
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			// do nothing
		}
		#endregion
	}
}
