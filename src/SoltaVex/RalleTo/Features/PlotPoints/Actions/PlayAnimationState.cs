/*
 * Plays a configured animation state and holds the sequence for a set number of animation lengths.
 */
using UnityEngine;
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[PlotPointListedAction]
	public class PlayAnimationState : PlotPointAction
	{
		#region Fields
		[SerializeField]
		private int _waitLoops;
		[SerializeField, ContextAnimation]
		private PlotPointAnimation _animation;
		#endregion

		#region Properties
		public int waitLoops { get { return _waitLoops; } }
		#endregion

		#region PlotPointAction functions
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			// The enumerator is returned unstarted, so the state begins playing on the runner's
			// first step. Zero loops means there is no wait after playing.
			return _animation.WaitForAnimation(plotPoint, _waitLoops);
		}

		/// <summary>
		/// This empty override means previews leave the animation unplayed.
		/// </summary>
		public override void PreviewPerform(IPlotPointDelegate plotPoint)
		{
			
		}
		#endregion
	}
}
