/*
 * Describes a purchasable promo crate as a data asset. Its crate data, dialog prefab and two crate
 * icons are held as weak asset references: they are loaded on demand and released through the
 * Unload methods. As a fallback purchasable it grants one unit and is fulfilled in a dialog.
 * ShowDialog keeps one running task in _showDialogTask. That task loads the crate data if needed,
 * waits until PromoService allows the promo, opens the crate dialog and then calls the caller's
 * completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.Core;

public abstract class PromoData : ScriptableObject, IFallbackPurchasable
{
	[SerializeField]
	[WeakReference]
	protected AssetReferenceCrateData _crateData;
	
	[SerializeField]
	[WeakReference]
	protected AssetReferencePrefab _crateDialogPrefab;

	[SerializeField]
	[WeakReference]
	protected AssetReferenceSprite _closedCrateIcon;

	[SerializeField]
	[WeakReference]
	protected AssetReferenceSprite _openCrateIcon;

    [SerializeField]
    protected string _purchaseReferenceName = string.Empty;

    [SerializeField]
    protected string _promoReferenceName = string.Empty;

    [SerializeField]
    private ItemRarity _cardRarity = ItemRarity.Rare;

	/// <summary>
	/// SeasonalPromoDialog multiplies the product's localized price by this value to show a "worth"
	/// figure. For example, 5.0 × 4.99 gives 24.95, which rounds up to 25.
	/// </summary>
	[SerializeField]
	private double _purchaseValueMultiplier = 5.0;

	[SerializeField]
	private Color _backgroundColor = new Color( 0.686f, 0.239f, 0.239f );

    // Header for Last Chance Dialog
    [Header( "Localization" )]
    [SerializeField]
    protected LocalizableString _lastChanceDialogTitle;
    [SerializeField]
    protected LocalizableString _lastChanceDialogButtonText;
    [SerializeField]
    protected LocalizableString _lastChanceDialogContent;
    [SerializeField]
    protected LocalizableString _subtitle;
    [SerializeField]
    protected bool _displaySubtitle;

    /// <summary>
    /// Holds the task started by the latest ShowDialog call, so that a new call can stop the
    /// previous coroutine before starting another.
    /// </summary>
    private TaskManager.TaskState _showDialogTask = null;

    #region Properties
    /// <summary>
    /// Returns the weakly referenced asset. ShowDialogCoroutine treats a null result as "not loaded
    /// yet" and waits on IsCrateDataLoaded.
    /// </summary>
    public CrateData crateData
    {
        get
        {
            return _crateData.asset;
        }
    }

    public string referenceName
    {
        get
        {
            return _promoReferenceName;
        }
    }

    public AssetReferenceCrateData crateDataReference
    {
        get
        {
            return _crateData;
        }
    }

    public ItemRarity cardRarity
    {
        get
        {
            return _cardRarity;
        }
    }

	public double purchaseValueMultiplier
	{
		get
		{
			return _purchaseValueMultiplier;
		}
	}

	public Color BackgroundColor
	{
		get
		{
			return _backgroundColor;
		}
	}

	/// <summary>
	/// The four string properties below use LocalizableString's explicit string conversion.
	/// SeasonalPromoDialog reads the three last-chance texts when the promo has expired and the
	/// player tries to close it.
	/// </summary>
	public string lastChanceDialogTitle
	{
		get
		{
			return ( string )_lastChanceDialogTitle;
		}
	}

	public string lastChanceDialogButtonText
	{
		get
		{
			return ( string )_lastChanceDialogButtonText;
		}
	}

	public string lastChanceDialogContent
	{
		get
		{
			return ( string )_lastChanceDialogContent;
		}
	}

    public string subtitle
    {
        get
        {
            return ( string )_subtitle;
        }
    }

    public bool displaySubititle
    {
        get
        {
            return _displaySubtitle;
        }
    }

    public Sprite closedCrateIcon
    {
        get
        {
            return _closedCrateIcon.asset;
        }
    }

    public Sprite openCrateIcon
    {
        get
        {
            return _openCrateIcon.asset;
        }
    }

    #endregion Properties

    #region IFallbackPurchasable Properties

    /// <summary>
    /// Always true: the reward for this purchasable is delivered through the crate dialog that
    /// ShowDialog opens.
    /// </summary>
    public bool purchaseIsFulfilledInDialog
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Fixed at one unit per purchase.
    /// </summary>
    public int purchaseAmount
    {
        get
        {
            return 1;
        }
    }

    public string purchaseReferenceName
    {
        get
        {
            return _purchaseReferenceName;
        }
    }

    #endregion IFallbackPurchasable Properties

    /// <summary>
    /// A coroutine that the caller must yield. The callback receives the loaded prefab.
    /// </summary>
    public IEnumerator LoadCrateDialogPrefabAsync( Action<GameObject> onPrefabLoaded )
    {
        yield return LoadAssetAsync( _crateDialogPrefab, onPrefabLoaded );
    }

    /// <summary>
    /// Unloads all asset references from both scripting and bundle object.
    /// </summary>
    public void UnloadAllAssetReferences()
    {
        // Releases every weak reference this asset holds. A later access to crateData or the icons
        // needs a new load first.
        UnloadCrateDialogReference();
        UnloadCrateSpriteReferences();
        UnloadCrateDataReference();
    }

    public void UnloadCrateDialogReference()
    {
        _crateDialogPrefab.Unload();
    }

    public void UnloadCrateSpriteReferences()
    {
        _closedCrateIcon.Unload();
        _openCrateIcon.Unload();
    }

    public void UnloadCrateDataReference()
    {
        _crateData.Unload();
    }

    /// <summary>
    /// Loads single asset reference via a coroutine.
    /// </summary>
    /// <param name="prefab"> Reference object to use in the load</param>
    private IEnumerator LoadAssetAsync<T>( AssetReference<T> prefab, Action<T> onPrefabLoaded ) where T : UnityEngine.Object
    {
        // LoadAsyncCoroutine calls back with the weak reference once loading finishes. The
        // caller's callback is optional, so a null one is skipped.
        yield return prefab.LoadAsyncCoroutine( ( SoltaVex.Services.AssetManagement.WeakReference<T> reference ) =>
        {
            if ( onPrefabLoaded != null )
            {
                onPrefabLoaded( reference.asset );
            }
        } );
    }

    #region IFallbackPurchasable API

    public void RewardPlayer( Product purchasedProduct )
    {
       
    }

    /// <summary>
    /// Invoked when a player has purchased a fallback item.
    /// This is called right after the <see cref="IFallbackPurchasable"/> is rewarded.
    /// </summary>
    public void OnPurchaseFulfilled()
    {
    }

    /// <summary>
    /// Shows the crate dialog.
    /// </summary>
    public void ShowDialog( Product purchasedProduct, Action<Product> onComplete )
    {
        // Stops any task still running from an earlier call, so that only one dialog sequence is
        // active per asset.
        if ( _showDialogTask != null )
        {
            _showDialogTask.Stop();
        }
        _showDialogTask = TaskManager.CreateTask( ShowDialogCoroutine( purchasedProduct, onComplete ) );
        _showDialogTask.Start();
    }
    #endregion IFallbackPurchasable API

    #region Private Methods

    /// <summary>
    /// Shows the crate dialog.
    /// </summary>
    private IEnumerator ShowDialogCoroutine( Product purchasedProduct, Action<Product> onComplete )
    {
        // The purchase record is looked up by store-specific ID. Its contentMode decides both the
        // wait condition and the mode of the crate dialog.
        StorePurchaseData purchaseData = StoreService.instance.GetPurchaseDataByID( purchasedProduct.definition.storeSpecificId );
        // A load starts only when the asset is neither loaded nor already loading, which avoids
        // duplicate requests. The null callback is fine because completion is polled through
        // IsCrateDataLoaded.
        if ( !IsCrateDataLoaded() && !crateDataReference.isLoading )
        {
            crateDataReference.LoadAsync( null );
        }

        // If the crate data is already present, this step continues in the same frame without
        // waiting.
        if ( crateData == null )
        {
            yield return new WaitUntil( IsCrateDataLoaded );
        }

        // Blocks until PromoService reports that this promo can be shown in the purchase's content
        // mode.
        yield return PromoService.WaitUntilCanShowPromo( this, purchaseData.contentMode );

        // Show the crate dialog.
        PromoService.instance.ShowCrateDialogAsync( this, "In-App Purchase", crateData.name, "Seasonal Pack", this.name, null, purchaseData.contentMode );
        // This runs right after the crate dialog request is issued. The request is given a null
        // callback, so onComplete does not wait for the dialog to close.
        if ( onComplete != null )
        {
            onComplete( purchasedProduct );
        }
    }

    private bool IsCrateDataLoaded()
    {
        return crateDataReference.IsAssetLoaded;
    }

    #endregion Private Methods
}
