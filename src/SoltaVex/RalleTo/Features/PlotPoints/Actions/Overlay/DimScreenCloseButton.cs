/*
 * Waits until the screen chosen in the inspector reports canInteract, then dims around that
 * screen's close button. The wait and the dim both use the same three-way choice of business
 * upgrade, store or character screen.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Screen Close Button")]
	public class DimScreenCloseButton : PlotPointAction
	{
		#region PRIVATE MEMBER VARIABLES

		/// <summary>
		/// Decides both whose canInteract is polled and whose closeButton is dimmed.
		/// </summary>
		[SerializeField]
		ActionableCloseButtonScreens _screenID;

		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			// An enum value outside the three cases leaves this false, so the loop keeps yielding.
			bool canInteract = false;
			while (!canInteract)
			{
				switch (_screenID)
				{
					case ActionableCloseButtonScreens.BusinessUpgradeScreen:
						canInteract = ScreenManager.instance.businessUpgradeScreen.canInteract;
						break;
					case ActionableCloseButtonScreens.StoreScreen:
						canInteract = ScreenManager.instance.storeScreen.canInteract;
						break;
					case ActionableCloseButtonScreens.CharacterScreen:
						canInteract = ScreenManager.instance.characterScreen.canInteract;
						break;
				}
				// This yield runs after the check as well, so dimming begins one frame after
				// canInteract turns true.
				yield return null;
			}

			var dimScreenScript = DimScreen.GetOrCreateDimScreen();

			switch (_screenID)
			{
				case ActionableCloseButtonScreens.BusinessUpgradeScreen:
					yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.businessUpgradeScreen.closeButton.gameObject);
					yield break;
				case ActionableCloseButtonScreens.StoreScreen:
					yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.storeScreen.closeButton.gameObject);
					yield break;
				case ActionableCloseButtonScreens.CharacterScreen:
					yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.characterScreen.closeButton.gameObject);
					yield break;
			}
		}

		#endregion
	}
}
