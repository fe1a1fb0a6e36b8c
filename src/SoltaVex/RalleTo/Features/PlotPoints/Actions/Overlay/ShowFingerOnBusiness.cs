/*
 * Points the floating finger at the business's map panel item and scrolls the map screen to it.
 * When no business is set or no item is found, the finger is parented to the HUD effects container
 * instead.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;
using SoltaVex.Services.AssetManagement;


namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Floating Finger/Business On MapScreen Or World Position")]
	public class ShowFingerOnBusiness : FloatingFingerPlotPointAction
	{
		#region PRIVATE INSPECTOR FIELDS   

		[SerializeField]
		[WeakReference]
		AssetReferenceBusinessData _targetBusinessDataAssetReference;

		/// <summary>
		/// This field is not reset per run, so a lookup that fails now still uses the item found on
		/// an earlier run.
		/// </summary>
		Transform _parentContainer;
		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			if (_targetBusinessDataAssetReference.asset != null)
			{
				MapPanelItem item = ScreenManager.instance.mapScreen.GetMapPanelItem(_targetBusinessDataAssetReference.asset);

				if (null != item)
				{
					// The scroll's return value isn't yielded, so the finger is set up in the same
					// frame the scroll is requested.
					ScreenManager.instance.mapScreen.ScrollToFrame(item.gameObject);
					_parentContainer = item.transform;
				}
			}

			var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
			floatingFinger.Setup(_parentContainer == null ? HudManager.instance.effectsContainer : _parentContainer, new Vector2(_x, _y), _fingerState, _flip);
			yield break;
		}

		#endregion
	}
}
