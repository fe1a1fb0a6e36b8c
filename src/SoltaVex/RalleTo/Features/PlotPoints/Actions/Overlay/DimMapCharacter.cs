/*
 * For the configured character, dims around the upgrade button of its map panel. When the map
 * screen has no panel for that character, it dims around the character's main map container
 * instead. It does nothing when the asset is null or neither lookup finds anything.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Map Character")]
	public class DimMapCharacter : PlotPointAction
	{

		[SerializeField]
		[WeakReference]
		AssetReferenceCharacterData _characterDataAssetreference;

		#region PUBLIC METHODS    
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			CharacterData characterData = _characterDataAssetreference.asset;

			if (characterData != null)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();

				// The panel takes priority, and the main container is checked only when no panel
				// exists.
				var mapPanel = ScreenManager.instance.mapScreen.GetMapPanelForCharacter(characterData);
				if (mapPanel != null)
				{
					yield return dimScreenScript.createDuplicateAndSetDim(mapPanel.upgradeButton.gameObject);
				}
				else
				{
					var mapPanelMainContainer = ScreenManager.instance.mapScreen.GetMapMainCharacterContainerForCharacter(characterData);
					if (mapPanelMainContainer != null)
					{
						yield return dimScreenScript.createDuplicateAndSetDim(mapPanelMainContainer.gameObject);
					}
				}

			}
		}
		#endregion
	}
}
