/*
 * Lifts chosen UI objects above a dimming overlay and later puts them back. For each original,
 * duplicateAndCreateReference leaves an empty placeholder in the original's layout slot and raises
 * any Canvas onto the Effects layer. The createDuplicate coroutines then move the original under
 * the overlay over two frames and record it in _references, keyed by the original. removeDim
 * reverses every entry, destroys the placeholders and the overlay, and clears the shared
 * PlotPointDialog.dimScreen slot that GetOrCreateDimScreen and IsActive read. The GetOriginal
 * helpers search the registered entries, often through a placeholder's ancestors, to find the
 * lifted object that belongs to a given screen, dialog or data item.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;

public class DimScreen : MonoBehaviour
{
	// this will hold your new gameobject (which could be the same as the original object) and the orignal sort order
	public class Reference
	{
		/// <summary>
		/// Holds the empty placeholder built in duplicateAndCreateReference, not a copy of the
		/// original.
		/// </summary>
		GameObject _gameObject;
		/// <summary>
		/// Sorting order and layer that the original's Canvas had before being raised; both stay 0
		/// when the original has no Canvas, and removeDim writes them back.
		/// </summary>
		int _sortOrder;
		int _sortLayerId;
		/// <summary>
		/// Listeners found on the original and its children before lifting; removeDim calls
		/// OnAfterDuplicate on each of them.
		/// </summary>
		IDuplicationListener[] _duplicationListeners;
		public Reference (GameObject go, IDuplicationListener[] duplicationListeners, int sortOrder = 0, int sortLayerId = 0)
		{
			_sortOrder = sortOrder;
			_sortLayerId = sortLayerId;
			_duplicationListeners = duplicationListeners;
			_gameObject = go;
		}

		public GameObject gameObject {
			get {
				return _gameObject;
			}
		}

		public int sortOrder {
			get {
				return _sortOrder;
			}
		}

		public int sortLayerId {
			get {
				return _sortLayerId;
			}
		}

		public IDuplicationListener[] duplicationListeners {
			get {
				return _duplicationListeners;
			}
		}
	}

	//references is keyed by the original gameobjects, the dupliate and original sort order are stored in a refernce mthe value
	Dictionary<GameObject, Reference> _references;

	/// <summary>
	/// ScrollLinks of originals that were inactive when lifted; Update forces each of them to
	/// refresh every frame while the overlay exists.
	/// </summary>
	List<ScrollLink> _forceUpdateScrolls = new List<ScrollLink>();

	/// <summary>
	/// Builds the overlay from the configured prefab only when none is stored. It parents the
	/// overlay to the HUD effects container as the first child, so it draws beneath that
	/// container's other children, and then returns its DimScreen component.
	/// </summary>
	public static DimScreen GetOrCreateDimScreen ()
	{
		if ( PlotPointDialog.dimScreen == null ) {

			var _dimScreenPrefab = DataManager.instance.coreConfigurationData.dimScreenAssetReference.asset;
			PlotPointDialog.dimScreen = Object.Instantiate ( _dimScreenPrefab, new Vector2 ( 0f, 0f ), Quaternion.identity ) as GameObject;
			PlotPointDialog.dimScreen.transform.SetParent ( HudManager.instance.effectsContainer, false );
			PlotPointDialog.dimScreen.transform.SetAsFirstSibling ();
		}

		return PlotPointDialog.dimScreen.GetComponent<DimScreen> ();
	}

	/// <summary>
	/// Relies solely on the shared static slot, which removeDim clears.
	/// </summary>
	public static bool IsActive()
	{
		return PlotPointDialog.dimScreen != null;
	}

	/// <summary>
	/// Each enable starts with an empty map, so entries from a previous enable are dropped without
	/// their originals being restored.
	/// </summary>
	public void OnEnable()
	{
		_references = new Dictionary<GameObject, Reference> ();
	}

	void Update()
	{
		foreach ( var cur in _forceUpdateScrolls )
			cur.ForceUpdate ();
	}

	void OnDestroy()
	{
		_forceUpdateScrolls.Clear ();
		_forceUpdateScrolls = null;
	}

	/// <summary>
	/// Dictionary.Add throws ArgumentException if the same original is registered twice while the
	/// overlay is alive.
	/// </summary>
	public void saveReferences ( GameObject original, Reference reference )
	{
		_references.Add ( original, reference );
	}

	/// <summary>
	/// Null when the original was never lifted or its lift coroutine has not yet reached
	/// registration.
	/// </summary>
	public GameObject GetDuplicate ( GameObject original )
	{
		if ( _references.ContainsKey ( original ) )
			return _references [ original ].gameObject;

		return null;
	}

	/// <summary>
	/// Prepares one original for lifting without moving it yet: it notifies listeners, raises the
	/// original's Canvas and builds the placeholder that keeps its spot.
	/// </summary>
	Reference duplicateAndCreateReference ( GameObject original )
	{
		IDuplicationListener[] iDuplicationListeners = original.GetComponentsInChildren<IDuplicationListener> ();
		// Listeners are notified in reverse order here and in forward order in removeDim.
		for ( int i = iDuplicationListeners.Length - 1; i >= 0; i-- )
			iDuplicationListeners [ i ].OnBeforeDuplicate ();

		GameObject duplicate = null;
		int originalSiblingIndex = original.transform.GetSiblingIndex ();
		Vector3 originalScale = original.transform.localScale;

		Canvas originalCanvas = original.GetComponent<Canvas> ();
		int originalCanvasOrder = 0;
		int originalCanvasLayerId = 0;
		// Sorting order 1 on the Effects layer moves the original's own canvas into that layer;
		// the previous values are returned in the Reference so removeDim can restore them.
		if ( originalCanvas != null ) {
			originalCanvasLayerId = originalCanvas.sortingLayerID;
			originalCanvasOrder = originalCanvas.sortingOrder;
			originalCanvas.sortingOrder = 1;
			originalCanvas.sortingLayerID = SortingLayer.NameToID ( "Effects" );
		}

		// an empty placeholder keeps the original's slot in its layout while the original sits above the dim
		duplicate = new GameObject ();
		duplicate.AddComponent<RectTransform> ();
		duplicate.GetComponent<RectTransform> ().pivot = original.GetComponent<RectTransform> ().pivot;
		// Parenting with worldPositionStays false, then copying world position, sibling index and
		// scale, puts the placeholder exactly where the original sits among its siblings.
		duplicate.transform.SetParent ( original.transform.parent, false );
		duplicate.transform.position = original.transform.position;
		duplicate.transform.SetSiblingIndex ( originalSiblingIndex );
		duplicate.transform.localScale = originalScale;

		// Copying the LayoutElement makes a layout group reserve the same size for the
		// placeholder, so neighbours do not shift when the original leaves.
		LayoutElement layoutElement = original.GetComponent<LayoutElement> ();
		if ( layoutElement != null )
			SoltaVex.Core.ComponentExtensions.CopyTo ( layoutElement, duplicate, true );

		return new Reference ( duplicate, iDuplicationListeners, originalCanvasOrder, originalCanvasLayerId );
	}

	/// <summary>
	/// Single-object lift. The placeholder is built immediately. The original moves under the
	/// overlay only after one frame, and it is snapped again after a second frame, once a layout
	/// group has positioned the placeholder.
	/// </summary>
	IEnumerator createDuplicate ( GameObject original )
	{
		Reference reference = duplicateAndCreateReference ( original );
		GameObject duplicate = reference.gameObject;

		//this wait marks the transform position,
		yield return null;
		// worldPositionStays false followed by an explicit world position places the original
		// exactly over its placeholder inside the overlay.
		original.transform.SetParent ( gameObject.transform, false );
		original.transform.position = duplicate.transform.position;

		//this wait marks the vertical layout group position so we can position ourselves accordingly
		yield return null;

		original.transform.position = duplicate.transform.position;

		ScrollLink scrollLink = original.GetComponent<ScrollLink> ();
		if ( scrollLink != null ) {
			scrollLink.SetLinkedObject ( duplicate );

			// An inactive original's ScrollLink is driven by this component's Update instead.
			if ( !original.activeSelf )
				_forceUpdateScrolls.Add ( scrollLink );
		}

		//save the original reference and reference instance 
		saveReferences ( original, reference );
	}

	/// <summary>
	/// Batch lift: every placeholder is built first, and a single end-of-frame wait serves all
	/// originals, which are paired with their placeholders by list index. Unlike the single
	/// version, each placeholder also takes its original's scale after the second frame. Entries
	/// are registered only at the very end, so lookups made before then find nothing.
	/// </summary>
	public IEnumerator createDuplicates( List<GameObject> originals )
	{
		List<Reference> duplicates = new List<Reference> ();
		for ( int i = 0; i < originals.Count; i++ ) { 
			GameObject original = originals[i];
			Reference reference = duplicateAndCreateReference ( original );
			duplicates.Add ( reference );
		}

		// Gives the placeholders a frame to be laid out before any original leaves its parent.
		yield return new WaitForEndOfFrame ();

		for( int i = 0; i < originals.Count; i++ ) 
		{
			GameObject original = originals [ i ];
			GameObject duplicate = duplicates [ i ].gameObject;
			original.transform.SetParent ( gameObject.transform, false );
			original.transform.position = duplicate.transform.position;
		}

		//this wait marks the vertical layout group position so we can position ourselves accordingly
		yield return null;

		for ( int i = 0; i < originals.Count; i++ ) { 
			GameObject original = originals [ i ];
			GameObject duplicate = duplicates [ i ].gameObject;
			original.transform.position = duplicate.transform.position;
			duplicate.transform.localScale = original.transform.localScale;

			ScrollLink scrollLink = original.GetComponent<ScrollLink> ();
			if ( scrollLink != null ) {
				scrollLink.SetLinkedObject ( duplicate );

				if ( !original.activeSelf )
					_forceUpdateScrolls.Add ( scrollLink );
			}
			//save the original reference and reference instance 
			saveReferences ( original, duplicates [ i ] );
		}
	}

	/// <summary>
	/// The lift runs on this component, so destroying the overlay stops an unfinished lift; the
	/// returned Coroutine lets a caller yield until the originals are registered.
	/// </summary>
	public Coroutine createDuplicateAndSetDim ( GameObject original )
	{
		return StartCoroutine ( createDuplicate ( original ) );
	}

	public Coroutine createDuplicatesAndSetDim( List<GameObject> originals )
	{
		return StartCoroutine ( createDuplicates ( originals ) );
	}

	/// <summary>
	/// Restores every registered original and then destroys the overlay itself. Each original is
	/// reinserted under its placeholder's parent at the placeholder's sibling index, keeping its
	/// world position, before the placeholder is destroyed, so the original takes back the slot the
	/// placeholder held.
	/// </summary>
	public void removeDim()
	{
		foreach ( var kV in _references ) {

			Reference reference = kV.Value;

			GameObject originalGo = kV.Key;
			Transform originalTransform = kV.Key.transform;
			GameObject duplicateGo = reference.gameObject;

			//set the parent to its duplicate parent. 
			if ( duplicateGo != null ) {
				int siblingIndex = duplicateGo.transform.GetSiblingIndex ();
				originalTransform.SetParent ( duplicateGo.transform.parent );
				originalTransform.SetSiblingIndex ( siblingIndex );
			}

			Canvas canvas = originalGo.GetComponent<Canvas> ();
			if ( canvas != null ) { 
				//replace the canvas sort order with the original
				canvas.sortingOrder = reference.sortOrder;
				canvas.sortingLayerID = reference.sortLayerId;
			}

			if ( null != originalTransform.GetComponent<ScrollLink> () )
				originalTransform.GetComponent<ScrollLink> ().SetLinkedObject ( null );

			IDuplicationListener[] duplicationListeners = _references [ originalGo ].duplicationListeners;
			for ( int i = 0; i < duplicationListeners.Length; i++ )
				duplicationListeners [ i ].OnAfterDuplicate ();

			// this is hard coded, but whatever.  
			ScreenManager.instance.mapScreen.RemovePlotPointButton ( originalGo );

			if(duplicateGo != null)
				Destroy ( duplicateGo );
		}

		Destroy ( this.gameObject );
        // Clearing the shared slot lets the next GetOrCreateDimScreen build a fresh overlay and
        // makes IsActive report false.
        PlotPointDialog.dimScreen = null;
	}

	/*
	 * Helper functions for getting original game objects from prefab references
	 */
	public ICardDisplay GetOriginalCardDisplay ( CharacterData characterData )
	{
		// Returns the first lifted original whose character card or unlocked costume card shows
		// the given character; a character card on the same object is checked first. Null when
		// nothing matches.
		ICardDisplay card = null;
		foreach ( var kV in _references ) {
			CharacterCardDisplay characterCard = kV.Key.GetComponent<CharacterCardDisplay> ();
			UnlockedCostumeCardDisplay unlockedCard = kV.Key.GetComponent<UnlockedCostumeCardDisplay> ();

			if ( characterCard != null && characterCard.characterData == characterData ) {
				return card = characterCard;
			} else if ( unlockedCard != null && unlockedCard.characterData == characterData ) {
				return card = unlockedCard;
			}
		}
		return card;
	}

	/// <summary>
	/// First lifted original whose business upgrade panel item belongs to the given business, or
	/// null.
	/// </summary>
	public BusinessUpgradePanelItem GetOriginalBusinessPanelItem( BusinessData businessData )
	{
		foreach(var kV in _references )
		{
			BusinessUpgradePanelItem businessPanelItem = kV.Key.GetComponent<BusinessUpgradePanelItem>();

			if(businessPanelItem != null && businessPanelItem.business.businessData == businessData)
			{
				return businessPanelItem;
			}
		}

		return null;
	}

	/// <summary>
	/// Matches the bottom HUD screen button for the given screen. The bar lookups below likewise
	/// return the first lifted original that carries the named bar component.
	/// </summary>
	public GameObject GetOriginalBottomHudButtonPrefab(ScreenID screenID)
	{
		foreach(var kV in _references)
		{
			ScreenButton _screenButton = kV.Key.GetComponent<ScreenButton>();

			if(_screenButton != null && _screenButton.screen == screenID)
			{
				return _screenButton.gameObject;
			}
		}

		return null;
	}

	public GameObject GetOriginalCashBarPrefab()
	{
		foreach(var kV in _references)
		{
			CashBar _cashBar = kV.Key.GetComponent<CashBar>();

			if(_cashBar != null)
			{
				return _cashBar.gameObject;
			}
		}

		return null;
	}

	public GameObject GetOriginalLiquorsBarPrefab()
	{
		foreach(var kV in _references)
		{
			LiquorsBar _liqoutBar = kV.Key.GetComponent<LiquorsBar>();

			if(_liqoutBar != null)
				return _liqoutBar.gameObject;
		}

		return null;
	}

	public GameObject GetOriginalHashCoinBarPrefab()
	{
		foreach(var kV in _references)
		{
			HashCoinBar _hashCoinBar = kV.Key.GetComponent<HashCoinBar>();
			if(_hashCoinBar != null)
				return _hashCoinBar.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Works through placeholders: they stay in the original's former hierarchy, so
	/// GetComponentInParent on a placeholder finds the screen the original was lifted from, and
	/// that screen's close button is returned. Screen IDs other than the three handled return null.
	/// </summary>
	public GameObject GetOriginalScreenCloseButtonPrefab (ScreenID screenID)
	{
		foreach ( var kV in _references ) {
			switch ( screenID ) {
			case ScreenID.BusinessUpgrade:
				BusinessUpgradeScreen cachedBusinessUpdate = kV.Value.gameObject.GetComponentInParent<BusinessUpgradeScreen> ();
				if ( cachedBusinessUpdate != null )
					return cachedBusinessUpdate.closeButton.gameObject;
				break;
			case ScreenID.Store:
				StoreScreen cachedStore = kV.Value.gameObject.GetComponentInParent<StoreScreen> ();
				if ( cachedStore != null )
					return cachedStore.closeButton.gameObject;
				break;
			case ScreenID.Character:
				CharacterScreen cachedCharacter = kV.Value.gameObject.GetComponentInParent<CharacterScreen> ();
				if ( cachedCharacter != null )
					return cachedCharacter.closeButton.gameObject;
				break;
			}
		}
		return null;
	}

	public GameObject GetOriginalEventButtonPrefab ()
	{
		foreach ( var kV in _references ) {
			// Searches the original itself and its current ancestors, which now include the
			// overlay, rather than the placeholder's ancestors.
			EventButton cachedEventButton = kV.Key.gameObject.GetComponentInParent<EventButton> ();
			if ( cachedEventButton != null )
				return cachedEventButton.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalMultiplierButtonPrefab ()
	{
		foreach ( var kV in _references ) {
			MultiBuyButton cachedDynamicButton = kV.Key.gameObject.GetComponentInParent<MultiBuyButton> ();
			if ( cachedDynamicButton != null )
				return cachedDynamicButton.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalPromoButtonPrefab ()
	{
		foreach ( var kV in _references ) {
			GameObject promoGameObject = kV.Key.gameObject;
			PromoAttract cachedPromos = kV.Key.gameObject.GetComponent<PromoAttract> ();
			if ( cachedPromos != null )
				return cachedPromos.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Finds, through its placeholder, the map panel item that hosted a lifted original, and
	/// returns that panel's buy button when the business matches. The automate, collect and upgrade
	/// lookups below differ only in the button returned.
	/// </summary>
	public GameObject GetOriginalMapPanelBuyButtonPrefab ( BusinessData businessData )
	{
		foreach ( var kV in _references ) {
			MapPanelItem cachedMapButton = kV.Value.gameObject.GetComponentInParent<MapPanelItem> ();
			if ( cachedMapButton != null && cachedMapButton.businessData == businessData )
				return cachedMapButton.buyButton.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalGoalTargetButtonPrefab ( GoalTargetData goalTargetData )
	{
		foreach ( var kV in _references ) {
			GoalDisplayItem cachedGoalButton = kV.Value.gameObject.GetComponentInParent<GoalDisplayItem> ();
			if ( cachedGoalButton != null && cachedGoalButton.goalTargetData == goalTargetData )
				return cachedGoalButton.claimButton.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalEventTrackerPrefab ()
	{
		foreach ( var kV in _references ) {
			GameObject testGameObject = kV.Key.gameObject;
			RewardTrackerDisplay cachedRewardsTracker = kV.Key.gameObject.GetComponent<RewardTrackerDisplay> ();
			if ( cachedRewardsTracker != null )
				return cachedRewardsTracker.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalMapPanelAutomateButtonPrefab ( BusinessData businessData )
	{
		foreach ( var kV in _references ) {
			MapPanelItem cachedAutomateButton = kV.Value.gameObject.GetComponentInParent<MapPanelItem> ();
			if ( cachedAutomateButton != null && cachedAutomateButton.businessData == businessData )
				return cachedAutomateButton.autoCollectBuyButton.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalMapPanelCollectBubble ( BusinessData businessData )
	{
		foreach ( var kV in _references ) {
			MapPanelItem cachedCollectBubble = kV.Value.gameObject.GetComponentInParent<MapPanelItem> ();
			if ( cachedCollectBubble != null && cachedCollectBubble.businessData == businessData )
				return cachedCollectBubble.collectButton.gameObject;
		}
		return null;
	}

	public GameObject GetOriginalMapPanelUpgradeButtonPrefab ( BusinessData businessData )
	{
		foreach ( var kV in _references ) {
			MapPanelItem cachedUpgradeButton = kV.Value.gameObject.GetComponentInParent<MapPanelItem> ();
			if ( cachedUpgradeButton != null && cachedUpgradeButton.businessData == businessData )
				return cachedUpgradeButton.upgradeButton.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Returns the lifted original itself, not a button of the dialog, when its placeholder sits
	/// under an upgrade-character dialog for the given character. Exceptions during the search are
	/// logged and yield null, as in the dialog lookups that follow.
	/// </summary>
	public GameObject GetOriginalUpgradeCharacterCardButton ( Character character )
	{
		try {
			foreach ( var kV in _references ) {
				UpgradeCharacterCardDialog showDialogCharacter = kV.Value.gameObject.GetComponentInParent<UpgradeCharacterCardDialog> ();
				if ( showDialogCharacter != null && showDialogCharacter.character == character )
					return kV.Key;
			}
		} catch ( System.Exception e ) {
			Debug.LogException ( e );
		}
		return null;
	}

	public GameObject GetOriginalUpgradeBusinessButton ( BusinessData businessData )
	{
		try {
			foreach ( var kV in _references ) {
				UpgradeBusinessDialog showDialogBusiness = kV.Value.gameObject.GetComponentInParent<UpgradeBusinessDialog> ();
				if ( showDialogBusiness != null && showDialogBusiness.business.businessData == businessData )
					return kV.Key;
			}
		} catch ( System.Exception e ) {
			Debug.LogException ( e );
		}
		return null;
	}

	public GameObject GetOriginalEndSeasonDialogButton ()
	{
		try {
			foreach ( var kV in _references ) {
				EndSeasonDialog showDialog = kV.Value.gameObject.GetComponentInParent<EndSeasonDialog> ();
				if ( showDialog != null )
					return kV.Key;
			}
		} catch ( System.Exception e ) {
			Debug.LogException ( e );
		}
		return null;
	}

	public GameObject GetOriginalDialogConfirmButton ( ActionableConfirmDialogs confirmDialog, object data )
	{
		try {
			foreach ( var kV in _references ) {
				// Placeholders without a parent are skipped; a dialog matches when its CompareData
				// accepts the given data.
				if ( kV.Value.gameObject.transform.parent != null ) {
					IConfirmPurchaseDialog showDialog = kV.Value.gameObject.GetComponentInParent<IConfirmPurchaseDialog> ();
					if ( showDialog != null ) {
						if ( showDialog.CompareData ( data ) ) {
							return kV.Key;
						}
					}
				}
			}
		} catch ( System.Exception e ) {
			Debug.LogException ( e );
		}
		return null;
	}

	public GameObject GetOriginalEventDialogButton ( ActionableEventDialogs eventDialog )
	{
		try {
			foreach ( var kV in _references ) {
				IEventDialog showDialog = kV.Value.gameObject.GetComponentInParent<IEventDialog> ();
				// Only LeaveEventTracker can match, and only when the placeholder also has an
				// EventLeaveDialog above it; any other value returns null.
				if ( showDialog != null && eventDialog == ActionableEventDialogs.LeaveEventTracker && kV.Value.gameObject.GetComponentInParent<EventLeaveDialog> () != null )
					return kV.Key;
			}
		} catch ( System.Exception e ) {
			Debug.LogException ( e );
		}
		return null;
	}

	/// <summary>
	/// Unlike GetOriginalScreenCloseButtonPrefab, this returns the lifted original found under the
	/// chosen screen rather than that screen's close button. Only one of the three cached lookups
	/// is filled on each pass, so the checks below test just the selected screen type.
	/// </summary>
	public GameObject GetOriginalScreenCloseButton ( ActionableCloseButtonScreens baseScreen )
	{
		try {
			foreach ( var kV in _references ) {
				BusinessUpgradeScreen cachedBusinessUpdate = null;
				StoreScreen cachedStore = null;
				CharacterScreen cachedCharacter = null;
				switch ( baseScreen ) {
				case ActionableCloseButtonScreens.BusinessUpgradeScreen:
					cachedBusinessUpdate = kV.Value.gameObject.GetComponentInParent<BusinessUpgradeScreen> ();
					break;
				case ActionableCloseButtonScreens.StoreScreen:
					cachedStore = kV.Value.gameObject.GetComponentInParent<StoreScreen> ();
					break;
				case ActionableCloseButtonScreens.CharacterScreen:
					cachedCharacter = kV.Value.gameObject.GetComponentInParent<CharacterScreen> ();
					break;
				}
				if ( cachedBusinessUpdate != null )
					return kV.Key;
				if ( cachedStore != null )
					return kV.Key;
				if ( cachedCharacter != null )
					return kV.Key;
			}
		} catch ( System.Exception e ) {
			Debug.LogException ( e );
		}
		return null;
	}

	/// <summary>
	/// Trunk cards match by crate data. For liquor, hash coin and time skip cards, the first lifted
	/// original carrying that card component is returned, whatever the crate data.
	/// </summary>
	public GameObject GetOriginalStoreCard ( StoreCardType storeCardType, CrateData crateData, int _index )
	{
		foreach ( var kV in _references ) {
			switch ( storeCardType ) {
			case StoreCardType.Trunks:
				IStoreTrunkCardDisplay cachedTrunk = kV.Key.GetComponent<IStoreTrunkCardDisplay> ();
				if ( cachedTrunk != null ) {
					if ( cachedTrunk.CompareCrateData ( crateData ) ) {
						return kV.Key;
					}
				}
				break;
			case StoreCardType.Liquor:
				StoreLiquorCardDisplay cachedLiquor = kV.Key.GetComponent<StoreLiquorCardDisplay> ();
				if ( cachedLiquor != null ) {
					return kV.Key;
				}
				break;
			case StoreCardType.HashCoins:
				StoreHashCoinDisplay cachedHashCoins = kV.Key.GetComponent<StoreHashCoinDisplay> ();
				if ( cachedHashCoins != null ) {
					return kV.Key;
				}
				break;
			case StoreCardType.TimeSkip:
				TimeSkipDisplay cachedTimeSkips = kV.Key.GetComponent<TimeSkipDisplay> ();
				if ( cachedTimeSkips != null ) {
					return kV.Key;
				}
				break;
			}
		}
		return null;
	}
}
