/*
 * A timed promo dialog. It lists the crate's reward cards, counts down the promo's remaining time,
 * shows the price alongside a multiplied "value" price, and starts the store purchase. Buttons are
 * disabled while a purchase is pending and re-enabled by OnPurchaseFailed. Closing an expired
 * promo first asks for confirmation in a last-chance dialog, and confirming dismisses the promo. A
 * successful purchase hands off to the crate dialog through the base class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

using TMPro;

public class SeasonalPromoDialog : PromoDialog
{
	[SerializeField]
	private GameObject _confirmationOverlay;

	[SerializeField]
	private TextMeshProUGUI _purchaseValueText;

	[SerializeField]
	private TextMeshProUGUI _cancelButtonText;

	[SerializeField]
	private TextMeshProUGUI _buyButtonText;

	[SerializeField]
	protected Image _background;

	[SerializeField]
	protected Image _title;

	[SerializeField]
	private Button _buyButton;

	[SerializeField]
	private Button _cancelButton;

	[SerializeField]
	private TextMeshProUGUI _subtitleText;

    [SerializeField]
    private TemplateGroup _templates;

    private TimedPromoData _promoData;
    private Promo _promo;

    private Coroutine _timerCoroutine;

    private IProgressData _prograssData;
    private List<CrateItemDataBase> _crateRewards;

    /// <summary>
    /// Builds the price label. For example, price string "$4.99", value 4.99 and multiplier 5.0
    /// give 24.95, rounded up to 25, which is formatted as currency and inserted with "$4.99" into
    /// the localized value format. An empty price string yields the "not available" text. A
    /// formatting error falls back to the plain price string.
    /// </summary>
    public static string GetPurchaseValueText( string localizedPriceString, decimal localizedPriceValue, double priceValueMultiplier, string isoCurrencyCode )
	{
		bool validPurchaseData = !string.IsNullOrEmpty( localizedPriceString );
		string localizedPriceBaseValue = string.Empty;
		string val = null;
		if( validPurchaseData )
		{
			localizedPriceBaseValue = localizedPriceString;
			// The multiplier is converted to decimal so that the product and the Math.Ceiling
			// rounding stay in decimal arithmetic.
			decimal val2 = Convert.ToDecimal( priceValueMultiplier ) * localizedPriceValue;
			decimal value = Math.Ceiling( val2 );

			// A failure from an unknown currency code is logged, not thrown. val then stays null
			// and the next branch shows only the base price.
			try
			{
				val = FormattingUtilities.GetFormattedCurrencyString( value, isoCurrencyCode );
			}
			catch( Exception ex )
			{
				Debug.LogErrorFormat( "[SeasonalPromoDialog] Could not format currency with currency code {0}. Exception: {1}", isoCurrencyCode, ex.ToString() );
			}
		}

		string result = string.Empty;
		if( !validPurchaseData )
		{
			result = ( string )UILocalizationSettings.main.seasonPromoPriceNotAvailable;
		}
		else if( val == null )
		{
			result = localizedPriceBaseValue;
		}
		else
		{
			string localizedPromoValueFormat = DataManager.instance.uiLocalizationSettings.promoValueFormat.GetLocalized();
			result = string.Format( localizedPromoValueFormat, val, localizedPriceBaseValue );
		}

		return result;
	}

    #region Public Methods

    /// <summary>
    /// Fills the dialog from the promo. It creates one card per reward item with a click handler,
    /// starts the countdown, then sets the colours, button texts, price and title.
    /// </summary>
    public override void Setup( Promo promo )
    {
		_confirmationOverlay.SetActive( false );
        _promoData = promo.promoData as TimedPromoData;
        _promo = promo;
        List<CrateItemDataBase> crateContents = _promoData.crateData.GetCrateContents( true );
        _crateRewards = _promoData.crateData.GetRewardItems( crateContents );

        List<GameObject> instances = new List<GameObject>();
        foreach ( var crateItem in _crateRewards )
        {
            var amount = crateItem.GetRewardItemQuantity();
            CardStack cardStack = DataManager.instance.coreConfigurationData.crateCardStackFactory.GenerateCard<CardStack>( crateItem );
            cardStack.onClick += OnCardClick;
            instances.Add( cardStack.gameObject );
        }

        _templates.DisplayTemplate( instances.ToArray() );

		// The coroutine handle is kept so that OnClosed can stop it.
		_timerCoroutine = StartCoroutine( UpdateTimerCoroutine() );

		_background.color = _promoData.BackgroundColor;

		_cancelButtonText.text = DataManager.instance.uiLocalizationSettings.promoDontBuyButton.GetLocalized();
		_buyButtonText.text = DataManager.instance.uiLocalizationSettings.promoBuyButton.GetLocalized();

		SetupPurchaseValueText();
		RenderTitle();
	}

	/// <summary>
	/// Global promos pick a seasonal or event title sprite based on whether the current content
	/// mode is Permanent. Other promos always use the seasonal promo title sprite.
	/// </summary>
	private void RenderTitle()
	{
		if( _promo is GlobalPromo )
		{
			if( UserData.current.contentMode == UserData.Content.Permanent )
			{
				_title.sprite = DataManager.instance.coreConfigurationData.seasonalGlobalPromoTitleSprite.asset;
			}
			else
			{
				_title.sprite = DataManager.instance.coreConfigurationData.eventGlobalPromoTitleSprite.asset;
			}
		}
		else
		{
			_title.sprite = DataManager.instance.coreConfigurationData.seasonalPromoTitleSprite.asset;
		}
	}

	/// <summary>
	/// Both buttons are locked until the store reports a result. OnPurchaseFailed unlocks them, and
	/// HandleBackButtonPressed also checks the cancel button.
	/// </summary>
	public void OnBuyButtonPressed()
	{
		_cancelButton.interactable = false;
		_buyButton.interactable = false;

		// Catalog era, all code that purchases something is responsible for maintaining a reference name to it
		string promoDataName = _promoData.purchaseReferenceName;
		StoreService.instance.PurchaseProductByName( promoDataName, GetPurchaseArgs() );
	}

	/// <summary>
	/// The back button is ignored while a purchase is in progress, that is, while the cancel button
	/// is disabled.
	/// </summary>
	protected override void HandleBackButtonPressed()
	{
		if( _cancelButton.interactable )
		{
			base.HandleBackButtonPressed();
		}
	}

	/// <summary>
	/// An expired promo shows the overlay and a last-chance dialog instead of closing. The player's
	/// answer goes to OnCloseDenied or OnCloseConfirmed.
	/// </summary>
	public override void HandleCloseButtonPress()
	{
		if( _promo.IsPromoExpired() )
		{
			_confirmationOverlay.SetActive( true );
			ScreenManager.instance.ShowDialogAsync<BasicDialog>( "BasicDialog", true, false,
				( BasicDialog dialog )=>{
					string title = _promoData.lastChanceDialogTitle;
					string content = _promoData.lastChanceDialogContent;
					string confirmButton = _promoData.lastChanceDialogButtonText;
					dialog.Initialize( title, content, confirmButton, OnCloseDenied, OnCloseConfirmed, false, true );
				}, -1 );
		}
		else
		{
			base.HandleCloseButtonPress();
		}
    }

    /// <summary>
    /// Stops the countdown before the base close logic runs. Any error is logged so that closing
    /// still completes.
    /// </summary>
    protected override void OnClosed( DialogBase dialog )
    {
        try
        {
            if( _timerCoroutine != null )
            {
                StopCoroutine( _timerCoroutine );
            }
        }
        catch( Exception e )
        {
            Debug.LogWarningFormat( "There was an error attempting to close SeasonalPromoDialog. Continue executing. \n {0}", e );
        }

        base.OnClosed( dialog );
    }

    /// <summary>
    /// Opens an info dialog for character cards, preferring the costume override when one is set,
    /// or for shard cards. Other card types do nothing.
    /// </summary>
    private void OnCardClick( CardDisplayBase cardDisplay )
    {
        CharacterCardDisplay characterCardDispay = cardDisplay as CharacterCardDisplay;
        ShardCardDisplay shardCardDisplay = cardDisplay as ShardCardDisplay;

        if ( characterCardDispay != null )
        {
            ScreenManager.instance.ShowDialogAsync<CharacterInfoDialog>( "CharacterInfoDialog", true, false, ( CharacterInfoDialog dialog) =>
            {
                CostumeData costumeData = characterCardDispay.costumeOverride;
                if( costumeData != null )
                {
                    dialog.Setup( costumeData );
                }
                else
                {
                    dialog.Setup( characterCardDispay.characterData );
                }
            }, 0 );
        }
        else if ( shardCardDisplay != null )
        {
            ScreenManager.instance.ShowDialogAsync<ShardInfoDialog>( "ShardInfoDialog", true, false, ( ShardInfoDialog dialog ) =>
            {
                dialog.Setup( shardCardDisplay.shardData );
            }, 0 );
        }
    }

    #region PromoDialog Implementation

    /// <summary>
    /// Uses the content mode recorded with the purchase, not the current one, when opening the
    /// crate dialog of rewards gathered in Setup.
    /// </summary>
    protected override void OnPurchaseComplete( Product product )
    {
        StorePurchaseData purchaseData = StoreService.instance.GetPurchaseDataByID( product.definition.storeSpecificId );
        ShowCrateDialog( _promoData, _crateRewards, "In-App Purchase", _promoData.crateData.name, "Seasonal Pack", _promoData.name, purchaseData.contentMode );
	}

	/// <summary>
	/// Buy becomes available again only after a user cancellation. Cancel is always re-enabled, so
	/// the dialog can be left after any failure.
	/// </summary>
	protected override void OnPurchaseFailed( Product product, PurchaseError purchaseError )
	{
		if( purchaseError.type == PurchaseError.Type.UserCancelled )
		{
			_buyButton.interactable = true;
		}

		_cancelButton.interactable = true;
	}

    #endregion IPromoDialog Implementation

    #endregion Public Methods

    #region Private Methods
    
    private void SetupCardCountText()
    {
        double cardRewardCount = _promoData.crateData.GetMaximumCardRewardCount();
	}

	private void SetupPurchaseValueText()
	{
		string localizedPriceString = string.Empty;
		decimal localizedPriceValue = new decimal( 0 );
		double valueMultiplier = 0;
		string isoCurrencyCode = string.Empty;

		// If the product is not found, every argument stays empty or zero and GetPurchaseValueText
		// returns the "price not available" text.
		Product product = StoreService.instance.GetProductByName( _promoData.purchaseReferenceName );
		if( product != null )
		{
			localizedPriceString = product.metadata.localizedPriceString;
			localizedPriceValue = product.metadata.localizedPrice;
			valueMultiplier = _promoData.purchaseValueMultiplier;
			isoCurrencyCode = product.metadata.isoCurrencyCode;
		}

		_purchaseValueText.text = GetPurchaseValueText( localizedPriceString, localizedPriceValue, valueMultiplier, isoCurrencyCode );
	}

	/// <summary>
	/// Confirmation overlay close button pushed - do not close
	/// </summary>
	private void OnCloseDenied()
	{
		_confirmationOverlay.SetActive( false );
	}

	/// <summary>
	/// Confirmation overlay confirm button pushed - close this dialog and dismiss the promo
	/// </summary>
	private void OnCloseConfirmed()
	{
		_confirmationOverlay.SetActive( false );
        PromoService.instance.DismissPromo( _promoData );
		base.HandleCloseButtonPress();
	}

    /// <summary>
    /// One unit, tagged with the permanent season number as a string, with this dialog's success
    /// and failure handlers.
    /// </summary>
    private PurchaseArgs GetPurchaseArgs()
    {
        string seasonNumber = UserData.current.permanentSeasonNumber.ToString();
		return new PurchaseArgs( 1, seasonNumber, OnPurchaseComplete, OnPurchaseFailed );
    }

    /// <summary>
    /// Once a second, it shows the promo subtitle if there is one, otherwise the formatted time
    /// left. After expiry it shows the last-chance text once and ends.
    /// </summary>
    private IEnumerator UpdateTimerCoroutine()
    {
        while( true )
        {
            if( !_promo.IsPromoExpired() )
            {
                TimeSpan timeSpan = _promo.GetTimeRemaining();
                var timerText = FormattingUtilities.GetFormattedFriendlyTime( timeSpan );
                var subtitle = _promo.GetSubtitle();
                if ( !string.IsNullOrEmpty( subtitle ) )
                {
                    _subtitleText.text = subtitle;
                }
                else
                {
                    _subtitleText.text = timerText;
                }
                
                yield return new WaitForSeconds( 1 );
            }
            else
            {
                _subtitleText.text = DataManager.instance.uiLocalizationSettings.promoLastChance.GetLocalized();
                yield break;
            }
        }
    }

	#endregion Private Methods
}
