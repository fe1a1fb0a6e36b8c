/*
 * Group action that sets up a scene. It first applies a set template, then runs each slot setup in
 * list order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class SceneSetup : PlotPointGroupAction
	{
		#region Variables
		[SerializeField]
		private SetTemplate _setTemplate;
		[SerializeField]
		private List<SetUpSlot> _slotSetup = new List<SetUpSlot>();
		#endregion

		#region Public override Methods
		public override IEnumerable<PlotPointAction> subActions
		{
			get
			{
				return Enumerable.Repeat((PlotPointAction)_setTemplate, 1)
					.Concat(_slotSetup.Cast<PlotPointAction>());
			}
		}
		#endregion

		#region PlotPointGroupAction functions
		protected override void InitializeSubActions(PlotPointSequenceData owningData)
		{
			// Creates a fresh template action on each Initialize, replacing any previous one. The
			// overlay is hidden only when a screen manager instance exists.
			_setTemplate = PlotPointAction.Create(typeof(SetTemplate), owningData) as SetTemplate;

			if(ScreenManager.instance != null)
			{
				ScreenManager.instance.HideOverlay();
				ScreenManager.instance.keepOverlayActive = false;
			}
		}

		protected override void OnDestroy()
		{
		}
		#endregion
	}
}
