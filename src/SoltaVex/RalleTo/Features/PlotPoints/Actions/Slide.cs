/*
 * Group action that runs a left animation step and then a right one, skipping whichever is
 * unassigned.
 */
using System.Collections.Generic;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class Slide : PlotPointGroupAction
	{
		#region Variables
		[SerializeField]
		private PlayAnimationState _leftAnimationAction;
		[SerializeField]
		private PlayAnimationState _rightAnimationAction;
		#endregion

		#region Public Override Methods
		public override IEnumerable<PlotPointAction> subActions
		{
			get
			{
				// When both are null the group is empty and Perform ends at once.
				if (_leftAnimationAction != null)
				{
					yield return _leftAnimationAction;
				}

				if (_rightAnimationAction != null)
				{
					yield return _rightAnimationAction;
				}
			}
		}
		#endregion

		#region PlotPointGroupAction Functions
		/// <summary>
		/// Both sub-actions are serialized fields, so nothing is created here.
		/// </summary>
		protected override void InitializeSubActions(PlotPointSequenceData owningData)
		{
		}

		protected override void OnDestroy()
		{
		}
		#endregion

		public enum SlideDirection
		{
			None,
			In,
			Out
		}
	}
}
