/*
 * Composite action whose sub-actions, supplied by subclasses, run one after another. Initialize,
 * Perform and the preview methods are sealed, so every group chains its children the same way.
 */
using System.Collections;
using System.Collections.Generic;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	public abstract class PlotPointGroupAction : PlotPointAction
	{
		#region Variables
		private PlotPointAction _endAction;
		#endregion

		#region PlotPointAction functions
		protected PlotPointGroupAction() { }

		protected sealed override void Initialize(PlotPointSequenceData owningData)
		{
			base.Initialize(owningData);
			InitializeSubActions(owningData);
		}

		/// <summary> 
		/// This function allows the PlotPointGroupAction to instantiate all of its subActions if necessary
		/// </summary> 
		protected virtual void InitializeSubActions(PlotPointSequenceData owningData) { }

		/// <summary>
		/// Steps each child's enumerator by hand and passes every yielded value up to the outer
		/// runner, so a child waiting on a yield instruction keeps the whole group waiting.
		/// </summary>
		public sealed override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			foreach (var action in subActions)
			{
				var e = action.Perform(plotPoint);
				while (e.MoveNext())
				{
					yield return e.Current;
				}
			}
		}

		/// <summary>
		/// For children A, B, C this runs A preview, A complete, B preview, B complete, C preview.
		/// C's completion is held back until CompletePreviewPerform is called.
		/// </summary>
		public sealed override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			PlotPointAction last = null;

			foreach (var action in subActions)
			{
				if (last != null)
				{
					last.CompletePreviewPerform(plotPoint);
				}

				action.PreviewPerform(plotPoint);
				last = action;
			}

			_endAction = last;
		}
		
		public sealed override void CompletePreviewPerform(IPlotPointDelegate plotPoint) 
		{
			if (_endAction != null)
			{
				_endAction.CompletePreviewPerform(plotPoint);
			}
		}

		#endregion

		#region Properties
		public abstract IEnumerable<PlotPointAction> subActions { get; }
		#endregion
	}
}
