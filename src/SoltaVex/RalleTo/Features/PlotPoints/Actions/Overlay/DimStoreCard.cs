/*
 * Waits until the store screen is current, then fetches a store card by type: a trunk card by
 * crate data, or a liquor, hash-coin or time-skip card by index. It scrolls the store to that card
 * and yields on the scroll. If a card is set and the store is still showing, it dims around the
 * card.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using System.Collections;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Store Card")]
	public class DimStoreCard : PlotPointAction
	{
		#region PRIVATE MEMBER VARIABLES

		[Header("StoreCardType")]
		[SerializeField]
		StoreCardType _storeCardType;

		[SerializeField]
		[WeakReference]
		AssetReferenceCrateData _crateDataAssetReference;

		/// <summary>
		/// This index is passed to the liquor, hash-coin and time-skip getters. Trunk cards ignore
		/// it.
		/// </summary>
		[Header("Index")]
		[SerializeField]
		int _index;

		/// <summary>
		/// This field is not serialized and not reset at the start of Perform, so it keeps the last
		/// card found on this instance until it is overwritten.
		/// </summary>
		GameObject _card;

		#endregion

		#region PUBLIC METHODS    

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			while (ScreenManager.instance.currentScreenID != ScreenID.Store)
			{
				yield return null;
			}

			switch (_storeCardType)
			{
				case StoreCardType.Trunks:
					// Trunks need crate data. With none set, no card is looked up or scrolled to.
					if (_crateDataAssetReference.asset != null)
					{
						StoreCard trunkCard = ScreenManager.instance.storeScreen.GetTrunkCard(_crateDataAssetReference.asset);
						_card = trunkCard.gameObject;
						yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
					}
					break;
				case StoreCardType.Liquor:
					StoreCard liquorCard = ScreenManager.instance.storeScreen.GetLiquorCard(_index);
					_card = liquorCard.gameObject;
					yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
					break;
				case StoreCardType.HashCoins:
					StoreCard virtualCard = ScreenManager.instance.storeScreen.GetHashCoinsCard(_index);
					_card = virtualCard.gameObject;
					yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
					break;
				case StoreCardType.TimeSkip:
					StoreCard timeCard = ScreenManager.instance.storeScreen.GetTimeSkipCard(_index);
					_card = timeCard.gameObject;
					yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
					break;
			}
			// The screen is checked again because the scroll yields, and the current screen can
			// change during that time.
			if (_card != null && ScreenManager.instance.currentScreenID == ScreenID.Store)
			{
				var dimScreenScript = DimScreen.GetOrCreateDimScreen();
				yield return dimScreenScript.createDuplicateAndSetDim(_card.gameObject);
			}
		}

		#endregion
	}
}
