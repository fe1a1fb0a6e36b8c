/*
 * Finds the configured character's main map container and, if its mapCharacter is a
 * MapRepeaterCharacter, dims around that character's collect button. A null result from any of
 * these steps ends the action without dimming.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Repeater Collect Button")]
	public class DimRepeaterCollectButton : PlotPointAction
	{
		#region PRIVATE INSPECTOR FIELDS   

		[SerializeField]
		[WeakReference]
		AssetReferenceCharacterData _characterDataAssetreference;

		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{

			CharacterData characterData = _characterDataAssetreference.asset;

			if (characterData != null)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();

				var mapPanelMainContainer = ScreenManager.instance.mapScreen.GetMapMainCharacterContainerForCharacter(characterData);
				if (mapPanelMainContainer != null)
				{

					// The as-cast gives null for other map character types, so the dim is skipped
					// rather than throwing.
					var mapRepeatCharacter = mapPanelMainContainer.mapCharacter as MapRepeaterCharacter;
					if (mapRepeatCharacter != null)
					{
						yield return dimScreenScript.createDuplicateAndSetDim(mapRepeatCharacter.collectButton.gameObject);
					}
				}
			}
			yield break;
		}
		#endregion
	}
}
