/*
 * Waits for the intro sequences to finish and for the configured goal to become claimable. It then
 * finds that goal's display item and dims around its claim button.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Goal Display")]
	public class DimGoalDisplay : PlotPointAction
	{
		#region PRIVATE INSPECTOR FIELDS   

		/// <summary>
		/// This goal data gates the wait below and chooses which goal item's claim button is
		/// dimmed.
		/// </summary>
		[SerializeField]
		[WeakReference]
		AssetReferenceGoalTargetData _goalTargetDataAssetReference;

		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			// The goal display is captured before the wait. Each frame the loop rechecks the
			// sequence flags and the goal's CanClaimGoal, and it skips the claim test when no goal
			// reference or asset is set.
			var mapScreen = ScreenManager.instance.mapScreen;
			var goalDisplay = mapScreen.goalDisplay;
			//This yield is to make sure all goals are created first before we check for a swapped item to claim
			while (ScreenManager.instance.inCharacterRevealSequence || ScreenManager.instance.inBusinessSparkleSequence || ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive() || (_goalTargetDataAssetReference != null && _goalTargetDataAssetReference.asset != null && !_goalTargetDataAssetReference.asset.CanClaimGoal()))
			{
				yield return null;
			}

			var dimScreenScript = DimScreen.GetOrCreateDimScreen();

			var goalDisplayItem = goalDisplay.GetGoalDisplayFromData(_goalTargetDataAssetReference.asset);

			yield return dimScreenScript.createDuplicateAndSetDim(goalDisplayItem.claimButton.gameObject);
			yield break;
		}
		#endregion
	}
}
