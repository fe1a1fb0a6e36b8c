/*
 * Shows the cards and liquor a business's next upgrade needs and acts on presses of its button.
 * Setup stores the business and callback and fills the requirement texts. Refresh re-reads the
 * costs and sets the sprite, interactability, red shortfall fonts and canRenovate from
 * UserData.CanAffordUpgrade. HandleUpgradeButtonPressed calls the callback only when canRenovate
 * is true, which only Refresh sets. Otherwise, from a configured season onward, it opens
 * BuyUpgradeBusinessDialog so the shortfall can be bought.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using C = System.Math;
using Debug = SoltaVex.Core.Debug;

public class RenovateButton : MonoBehaviour
{
    [SerializeField] Sprite _greenButton;
    [SerializeField] Sprite _greyButton;

    [SerializeField] Material _regularFont;
    [SerializeField] Material _redFont;

    [SerializeField] TextMeshProUGUI _liquorText;

    [SerializeField] TextMeshProUGUI _cardsOwnedText;
    [SerializeField] TextMeshProUGUI _cardsRequiredText;

    [SerializeField] Image _cardsImage;
    [SerializeField] Image _liquorImage;

    [SerializeField] TextMeshProUGUI _renovateText;

    [SerializeField] Button _renovateButton;

    Action<Business> _upgradePurchaseCallback;

    Business _business;
    /// <summary>
    /// Set only by Refresh; until Refresh has run after Setup it stays false, so a press cannot
    /// reach the callback.
    /// </summary>
    bool canRenovate;

    public Button renovateButton
    {
        get { return _renovateButton; }
    }

    public void Setup( Business businessItem, Action<Business> upgradePurchaseCallback )
    {
        _business = businessItem;
        _upgradePurchaseCallback = upgradePurchaseCallback;

        var currentPayoutMultiplier = _business.payoutMultiplier;
        var nextPayoutMultiplier = _business.GetPayoutMultiplier ( _business.GetUpgradeLevel () + 1 );
        var currentTimerMultiplier = _business.timerReductionMultiplier;
        var nextTimerMultiplier = _business.GetTimerReductionMultiplier ( _business.GetUpgradeLevel () + 1 );

        int cardCount = UserData.current.cards.GetCardAmount ( _business.businessData.GetLegacyCardType () );

        UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();

        // When there are no upgrade costs, the texts keep whatever they showed before.
        if ( upgradeCosts != null ) {
            int cardsRequired = upgradeCosts.cards;
            double cashRequired = upgradeCosts.cash;
            double liquorRequired = upgradeCosts.liquor;

            _cardsOwnedText.text = string.Format ( "{0}", cardCount );
            _cardsRequiredText.text = string.Format ( "/{0}", cardsRequired );

            _liquorText.text = FormattingUtilities.GetFormattedNumber( liquorRequired, true, true, 2, false );
            _liquorImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency ( UserData.Currency.Liquor );
        }
    }

    public void Refresh()
    {
        // Does nothing before Setup has given it a business.
        if (_business == null) {
            return;
        }

        var upgradeCosts = _business.GetUpgradeCosts();
        
        // No upgrade costs: the button is greyed, made non-interactive and canRenovate is cleared,
        // and all requirement texts and icons are hidden.
        if ( upgradeCosts == null ) {
            _renovateButton.GetComponent<Image> ().sprite = _greyButton;
            _renovateButton.interactable = false;
            canRenovate = false;

            _liquorText.gameObject.SetActive( false );

            _cardsOwnedText.gameObject.SetActive( false );
            _cardsRequiredText.gameObject.SetActive( false );

            _cardsImage.gameObject.SetActive( false );
            _liquorImage.gameObject.SetActive( false );

            _renovateText.gameObject.SetActive( false );
        } else {

            int cardsRequired = upgradeCosts.cards;
            double cashRequired = upgradeCosts.cash;
            double liquorRequired = upgradeCosts.liquor;

            int cardCount = UserData.current.cards.GetCardAmount ( _business.businessData.GetLegacyCardType () );

            _cardsOwnedText.text = string.Format ( "{0}", cardCount );
            _cardsRequiredText.text = string.Format ( "/{0}", cardsRequired );

            _liquorText.text = FormattingUtilities.GetFormattedNumber ( liquorRequired, true, true, 2, false );

            var canAfford = UserData.current.CanAffordUpgrade ( _business );

            // Even when the upgrade is not affordable, the button stays interactable so a press
            // can still open the purchase dialog; only canRenovate is false.
            if ( !canAfford ) {
                _renovateButton.GetComponent<Image> ().sprite = _greenButton;
                _renovateButton.interactable = true;
                canRenovate = false;

                // A count turns red only when the cost is above zero and the owned amount is below
                // it, e.g. needing 10 cards with 4 owned colors the owned count red, while a cost
                // of 0 never does.
                if ( upgradeCosts.cards > 0 && _business.GetNumberOfOwnedCards() < upgradeCosts.cards ) {
                    _cardsOwnedText.fontMaterial = _redFont;
                    _cardsRequiredText.fontMaterial = _regularFont;
                } else {
                    _cardsOwnedText.fontMaterial = _regularFont;
                    _cardsRequiredText.fontMaterial = _regularFont;
                }

                if ( upgradeCosts.liquor > 0 && UserData.current.liquors < upgradeCosts.liquor) {
                    _liquorText.fontMaterial = _redFont;
                } else {
                    _liquorText.fontMaterial = _regularFont;
                }

                // Before the season set by upsellDialogSeasonActivate the button looks grey, from
                // that season on it looks green, and it stays interactable in both cases.
                if ( UserData.current.seasonIndex < DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate ) {
                    _renovateButton.GetComponent<Image> ().sprite = _greyButton;
                } else {
                    _renovateButton.GetComponent<Image> ().sprite = _greenButton;
                }
            } else {
                _renovateButton.GetComponent<Image>().sprite = _greenButton;
                _renovateButton.interactable = true;
                canRenovate = true;

                _cardsOwnedText.fontMaterial = _regularFont;
                _cardsRequiredText.fontMaterial = _regularFont;
                _liquorText.fontMaterial = _regularFont;
            }
        }
    }

    public void HandleUpgradeButtonPressed()
    {
        var upgradeCosts = _business.GetUpgradeCosts();

        // An affordable upgrade goes to the callback. An unaffordable one with costs opens the
        // purchase dialog, but only from the upsell season onward. Any other press does nothing.
        if ( _upgradePurchaseCallback != null && canRenovate ) {
            _upgradePurchaseCallback( _business );

        } else if ( !canRenovate && upgradeCosts != null && UserData.current.seasonIndex >= DataManager.instance.coreConfigurationData.upsellDialogSeasonActivate ) {
            ScreenManager.instance.ShowDialogAsync<BuyUpgradeBusinessDialog>( "BuyUpgradeBusinessDialog", instantClose: true, showImmediate: false,
                                                                              dialog => dialog.Setup( _business, ScreenManager.instance.businessUpgradeScreen.HandleUpgradePurchased ) );
        }
    }
}
