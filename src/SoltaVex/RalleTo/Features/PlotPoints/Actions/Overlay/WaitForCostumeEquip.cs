/*
 * Holds the sequence, with taps blocked, until a chosen character has a chosen costume equipped.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Wait For/Costume Equip")]
	public class WaitForCostumeEquip : PlotPointAction
	{
		#region Variables
		[SerializeField, WeakReference]
		private AssetReferenceCharacterData _characterDataAssetReference;
		[SerializeField, WeakReference]
		private AssetReferenceCostumeData _costumeDataAssetReference;
		#endregion

		#region Public Methods
		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			bool complete = false;
			CharacterData charData = _characterDataAssetReference.asset;
			Action listener = null;
			listener = () =>
			{
				// The equip event carries no costume, so the character's current costume is
				// compared on each call. Equipping any other costume keeps the wait going.
				if (charData.currentCostumeData == _costumeDataAssetReference.asset)
				{
					plotPoint.ignoreTaps = false;
					complete = true;
					charData.onCostumeEquip -= listener;
				}
			};
			// The listener is attached to this character's own data instance.
			charData.onCostumeEquip += listener;

			plotPoint.ignoreTaps = true;
			while (!complete)
			{
				yield return null;
			}
		}
		#endregion
	}
}
