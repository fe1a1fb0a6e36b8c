/*
 * Base for every plot point step stored as a ScriptableObject. Create builds an instance and
 * records its owning sequence, and Perform drives the step at run time.
 */
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
	public abstract class PlotPointAction : ScriptableObject
	{
		#region Fields
		[SerializeField, HideInInspector]
		private PlotPointSequenceData _owningData;
		#endregion

		#region Properties
		public PlotPointSequenceData owningData { get { return _owningData; } }
		#endregion

		#region Unity methods
		protected PlotPointAction() { }

		protected virtual void Initialize(PlotPointSequenceData owningData)
		{
			_owningData = owningData;
		}

		/// <summary>
		/// The type must derive from PlotPointAction. Initialize runs before the instance is
		/// returned, which lets group actions build their sub-actions.
		/// </summary>
		public static PlotPointAction Create(System.Type type, PlotPointSequenceData owningData)
		{
			PlotPointAction instance = CreateInstance(type) as PlotPointAction;
			instance.Initialize(owningData);
			return instance;
		}

		protected virtual void OnDestroy() { }

		protected virtual void OnEnable() { }
		#endregion

		#region Virtual methods
		/// <summary>
		/// The default run applies the preview and completes it in the same step without yielding,
		/// so actions that only override PreviewPerform finish instantly.
		/// </summary>
		public virtual IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			PreviewPerform(plotPoint);
			CompletePreviewPerform(plotPoint);
			yield break;
		}

		public virtual void PreviewPerform(IPlotPointDelegate plotPoint) {}

		public virtual void CompletePreviewPerform(IPlotPointDelegate plotPoint) {}
		#endregion
	}
}
