/*
 * Names an animation state on an object resolved through a plot point delegate. It can play that
 * state, jump to its end, or play it and wait for whole loops of a designer-set length.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	[Serializable]
	public class PlotPointAnimation
	{
		#region Variables
		[SerializeField]
		private PlotPointObjectReference _root;
		[SerializeField]
		private string _animationState;
		[SerializeField]
		private float _animationLength;
		[SerializeField]
		private bool _isLooping;

		/// <summary>
		/// Holds the first Animator resolved; later calls reuse it even when they are given a
		/// different delegate.
		/// </summary>
		private Animator _animatorCache;
		#endregion

		#region Properties
		public PlotPointObjectReference root { get { return _root; } }

		public string animationState { get { return _animationState; } }

		public float animationLength { get { return _animationLength; } }

		public bool isLooping { get { return _isLooping; } }
		#endregion

		#region Constructors
		public PlotPointAnimation() { }

		public PlotPointAnimation(PlotPointObjectReference root, string animation)
		{
			_root = root;
			_animationState = animation;
		}
		#endregion

		#region Public Methods
		public void Play(IPlotPointDelegate del)
		{
			GetAnimator(del).Play(_animationState);
		}

		public void Skip(IPlotPointDelegate del)
		{
			// Layer -1 plays the first state with this name on any layer, and normalized time 1
			// starts the state at its end.
			GetAnimator(del).Play(_animationState, -1, 1);
		}

		public IEnumerator WaitForAnimation(IPlotPointDelegate del, int waitLoops)
		{
			Play(del);

			// Waits waitLoops times _animationLength. For example, 2 loops of 1.5 seconds wait 3
			// seconds, and zero or fewer loops return right after playing.
			while (waitLoops > 0)
			{
				yield return new WaitForSeconds(_animationLength);
				--waitLoops;
			}
		}
		#endregion

		#region Private Methods
		private Animator GetAnimator(IPlotPointDelegate del)
		{
			if (_animatorCache == null)
				_animatorCache = _root.Resolve(del).GetComponent<Animator>();
			return _animatorCache;
		}
		#endregion
	}
}
