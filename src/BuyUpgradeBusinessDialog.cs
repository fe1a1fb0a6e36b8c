/*
 * Offers to finish a business upgrade by paying hashcoins for whatever cards and liquor are
 * missing. Setup shows the current and next level with their cash payout and timer multipliers,
 * works out the card and liquor shortfall, and prices that shortfall in hashcoins.
 * OnPurchaseButtonPressed either spends the hashcoins, grants the missing cards and liquor, and
 * invokes the upgrade callback, or opens the hashcoin upsell when coins fall short. In every case
 * it then closes the dialog. The back button works only once the open animation has played
 * through.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using C = System.Math;

public class BuyUpgradeBusinessDialog : DialogBase, IDuplicatable
{
    [SerializeField] Button _purchaseButton;
    [SerializeField] TextMeshProUGUI _priceText;
    [SerializeField] TextMeshProUGUI _noButtonText;
    
    [SerializeField] GameObject _cashRightSide;
    [SerializeField] Image _cashImage;
    [SerializeField] TextMeshProUGUI _cashCurrentMultiplier;
    [SerializeField] TextMeshProUGUI _cashNextMultiplier;
    
    [SerializeField] GameObject _timeRightSide;
    [SerializeField] TextMeshProUGUI _timeCurrentMultiplier;
    [SerializeField] TextMeshProUGUI _timeNextMultiplier;
    
    [SerializeField] TextMeshProUGUI _currentLevel;
    [SerializeField] TextMeshProUGUI _nextLevel;
    [SerializeField] Image _smallBusinessIcon;

    [SerializeField] TextMeshProUGUI _missingText;
    [SerializeField] GameObject _cardsContainer;
    [SerializeField] TextMeshProUGUI _cardsRequiredText;
    [SerializeField] GameObject _liquorContainer;
    [SerializeField] TextMeshProUGUI _liquorRequiredText;
    [SerializeField] Image _liquorImage;
    [SerializeField] GameObject _requirementsLayout;

    Action<Business> _onUpgradePurchased;

    Business _business;
    Animator _animator;
    /// <summary>
    /// Computed by Setup and spent by OnPurchaseButtonPressed, together with the two shortfalls
    /// below.
    /// </summary>
    double _hashcoinPrice;
    int _requiredCards;
    double _requiredLiquor;

    public Button purchaseButton
    {
        get { return _purchaseButton; }
    }

    public Business business
    {
        get { return _business; }
    }

    public void Setup( Business business, Action<Business> onUpgradePurchased )
    {
        // Play open menu sfx
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot ( DataManager.instance.audioConfigurationData.openMenu.asset );

        _onUpgradePurchased = onUpgradePurchased;
        _business = business;
        _animator = GetComponent<Animator>();

        _smallBusinessIcon.sprite = _business.businessData.smallIconSprite;
        // The labels show the current level and the level being bought, e.g. "Lvl 2" and "Lvl 3".
        _currentLevel.text = String.Format( "Lvl {0}", _business.GetUpgradeLevel() );
        _nextLevel.text = String.Format( "Lvl {0}", _business.GetUpgradeLevel()+1 );

        double currentPayoutMultiplier = business.GetBusinessPayoutMultiplier( _business.GetUpgradeLevel() );
        string currentCashMultiplierFormatted = FormattingUtilities.GetFormattedMultiplier( currentPayoutMultiplier );
        _cashCurrentMultiplier.text = String.Format( "x{0}", currentCashMultiplierFormatted );

        double nextPayoutMultiplier = business.GetBusinessPayoutMultiplier( business.GetUpgradeLevel() + 1 );
        string nextCashMultiplierFormatted = FormattingUtilities.GetFormattedMultiplier( nextPayoutMultiplier );

        double currentTimerMultiplier = business.GetBusinessTimerReductionMultiplier( _business.GetUpgradeLevel() );
        // Rounded to one decimal before display, e.g. 0.66 shows as "x0.7".
        _timeCurrentMultiplier.text = String.Format( "x{0}", C.Round( currentTimerMultiplier, 1 ) );

        double nextTimerMultiplier = business.GetBusinessTimerReductionMultiplier( business.GetUpgradeLevel() + 1 );

        _cashImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency( UserData.Currency.Cash );

        // The next-value side is turned on only when the upgrade changes the multiplier, and the
        // same holds for the cash side below.
        if ( currentTimerMultiplier != nextTimerMultiplier ) {
            _timeRightSide.SetActive( true );
            _timeNextMultiplier.text = String.Format( "x{0}", C.Round( nextTimerMultiplier, 1 ) );
        }

        if ( currentPayoutMultiplier != nextPayoutMultiplier ) {
            _cashRightSide.SetActive( true );
            _cashNextMultiplier.text = String.Format( "x{0}", nextCashMultiplierFormatted );
        }

        _noButtonText.text = DataManager.instance.uiLocalizationSettings.renovationPurchaseNoWay.GetLocalized();

        _missingText.text = DataManager.instance.uiLocalizationSettings.renovationPurchaseMissing.GetLocalized();

        var cardCount = UserData.current.cards.GetCardAmount( _business.businessData.GetLegacyCardType() );
        var liquorCount = UserData.current.liquors;
        var upgradeCosts = _business.GetUpgradeCosts();

        // The shortfall is the cost minus what is owned, clamped at zero: a cost of 10 with 7
        // owned needs 3, while 12 owned gives -2, which becomes 0 and hides the container.
        _requiredCards = upgradeCosts.cards - cardCount;
        if (_requiredCards <= 0) {
            _requiredCards = 0;
            _cardsContainer.gameObject.SetActive(false);
        }
        
        _requiredLiquor = upgradeCosts.liquor - liquorCount;
        if (_requiredLiquor <= 0) {
            _requiredLiquor = 0;
            _liquorContainer.gameObject.SetActive(false);
        }

        // A container is shown again only for a real shortfall; liquor uses "{0:0}", so 12.6
        // displays as "13".
        if ( _requiredCards > 0 ) {
            _cardsContainer.gameObject.SetActive( true );
            _cardsRequiredText.text = String.Format( "{0}", _requiredCards );
        }

        if ( _requiredLiquor > 0 ) {
            _liquorContainer.gameObject.SetActive( true );
            _liquorRequiredText.text = String.Format( "{0:0}", _requiredLiquor );
            _liquorImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency ( UserData.Currency.Liquor );
        }

        // Forces an immediate layout rebuild, so container sizes match the toggled containers and
        // new texts in this same frame rather than a frame later.
        LayoutRebuilder.ForceRebuildLayoutImmediate ( _liquorContainer.transform as RectTransform );
        LayoutRebuilder.ForceRebuildLayoutImmediate ( _cardsContainer.transform as RectTransform );
        LayoutRebuilder.ForceRebuildLayoutImmediate ( _requirementsLayout.transform as RectTransform );

        // The price is the configured hashcoin cost of the missing cards plus the cost of the
        // missing liquor; zero shortfalls pass 0 to each lookup.
        var cardPurchaseCost = DataManager.instance.coreConfigurationData.GetMissingBusinessCardHashcoinCost( _requiredCards );
        var liquorPurchaseCost = DataManager.instance.coreConfigurationData.GetMissingLiquorHashcoinCost( _requiredLiquor );
        _hashcoinPrice = cardPurchaseCost + liquorPurchaseCost;

        _priceText.text = string.Format( "{0:0}", _hashcoinPrice );
    }

    protected override void OnClosed( DialogBase dialog )
    {
        // Drops the callback and business, so a closed dialog keeps no references and cannot act
        // on a stale business.
        _onUpgradePurchased = null;
        _business = null;

        base.OnClosed( dialog );
    }

    public bool IsReadyToDuplicate()
    {
        // True when there is no animator, or when layer 0's current state has played through at
        // least once (normalizedTime is 1 or more).
        return _animator != null ? _animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1 : true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // Copies the purchase button's object; the copy is returned to the caller.
        var go = GameObject.Instantiate( purchaseButton.gameObject );
        return go;
    }

    public void OnPurchaseButtonPressed()
    {
        // Play purchase sfx
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot ( DataManager.instance.audioConfigurationData.purchase.asset );

        // Both sides are truncated to int before comparing, so 99.7 coins against a 99.9 price
        // counts as 99 >= 99. Coins are removed first, then exactly the missing cards and liquor
        // are added so the stored amounts cover the cost, and only then is the callback invoked.
        // Level + 1 is reported as the level being bought. When the callback is null and coins
        // suffice, neither branch runs and the dialog just closes.
        if ( _onUpgradePurchased != null && (int)UserData.current.hashCoins >= (int) _hashcoinPrice ) {
            UserData.current.RemoveCurrency ( UserData.Currency.HashCoins, _hashcoinPrice, true, "Renovate Business", itemType: "business", itemName: _business.dataName, itemAmount: _business.GetUpgradeLevel() + 1 );
            UserData.current.cards.AddCards( _business.GetDataAsset(), _requiredCards, true, "Renovate Business", source: "business", name: _business.dataName, level: _business.GetUpgradeLevel() + 1, gameMode: UserData.current.contentMode );
            UserData.current.AddCurrency ( UserData.Currency.Liquor, _requiredLiquor, true, "Renovate Business", itemType: "business", itemName: _business.dataName, itemAmount: _business.GetUpgradeLevel() + 1, contentMode: UserData.current.contentMode );
            
            _onUpgradePurchased.Invoke ( _business );
        } else if ( (int) UserData.current.hashCoins < (int) _hashcoinPrice) {
            ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog> ( "HashcoinUpsellDialog", true, false, dialog => dialog.Setup () );
        }
        
        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        // Back presses are ignored while the open animation is still playing.
        if( !IsReadyToDuplicate () ) {
            return;
        }

        HandleCloseButtonPress ();
    }
}
