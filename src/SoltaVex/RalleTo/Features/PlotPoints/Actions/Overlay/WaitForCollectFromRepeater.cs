/*
 * Holds the sequence, with taps blocked, until the static repeater-collected event fires for one
 * chosen character.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Collect From Repeater")]
	public class WaitForCollectFromRepeater : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferenceCharacterData _characterDataAssetReference;
		#endregion

		#region Public Override Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			CharacterData characterData = _characterDataAssetReference.asset;
			// With no character data the coroutine ends at once and taps are never blocked.
			if (characterData != null)
			{
				bool complete = false;
				Action<CharacterData, double> listener = null;
				listener = (CharacterData data, double amount) =>
				{
					// The event is shared by all characters, so collections for other characters
					// are ignored and the listener stays subscribed.
					if (data == characterData)
					{
						complete = true;
						plotPoint.ignoreTaps = false;
						RepeaterUtilities.onRepeaterCollected -= listener;
					}
				};

				plotPoint.ignoreTaps = true;
				RepeaterUtilities.onRepeaterCollected += listener;
				while (!complete)
				{
					yield return null;
				}
			}
		}
		#endregion
	}
}
