/*
 * Confirms an upgrade by showing the business icon, the current and next level, and the cash
 * payout and timer multipliers before and after. The screen's HandleUpgradePressed opens it with
 * HandleUpgradePurchased as the callback. HandleUpgradePressed plays the purchase sound, passes
 * the business to that callback and closes the dialog. OnClosed clears both references, and the
 * back button waits for the open animation.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeBusinessDialog : DialogBase, IDuplicatable
{
    [SerializeField] Button _upgradeButton;
    [SerializeField] TextMeshProUGUI _yesButtonText;
    [SerializeField] TextMeshProUGUI _noButtonText;
    
    [SerializeField] GameObject _cashRightSide;
    [SerializeField] TextMeshProUGUI _cashCurrentMultiplier;
    [SerializeField] TextMeshProUGUI _cashNextMultiplier;
    [SerializeField] Image _cashIcon;
    
    [SerializeField] GameObject _timeRightSide;
    [SerializeField] TextMeshProUGUI _timeCurrentMultiplier;
    [SerializeField] TextMeshProUGUI _timeNextMultiplier;
    
    [SerializeField] TextMeshProUGUI _currentLevel;
    [SerializeField] TextMeshProUGUI _nextLevel;
    [SerializeField] Image _smallBusinessIcon;

    Action<Business> _onUpgradePurchased;

    Business _business;
    Animator _animator;

    public Button upgradeButton
    {
        get { return _upgradeButton; }
    }

    public Business business
    {
        get { return _business; }
    }

    public void Setup( Business business, Action<Business> onUpgradePurchased )
    {
        _onUpgradePurchased = onUpgradePurchased;
        _business = business;
        // The animator is cached here for IsReadyToDuplicate; before Setup it is null, so the
        // dialog counts as ready.
        _animator = GetComponent<Animator>();

        _smallBusinessIcon.sprite = _business.businessData.smallIconSprite;
        _currentLevel.text = String.Format( "Lvl {0}", _business.GetUpgradeLevel() );
        _nextLevel.text = String.Format( "Lvl {0}", _business.GetUpgradeLevel()+1 );

        double currentPayoutMultiplier = business.GetBusinessPayoutMultiplier( _business.GetUpgradeLevel() );
        string currentCashMultiplierFormatted = FormattingUtilities.GetFormattedMultiplier( currentPayoutMultiplier );
        _cashCurrentMultiplier.text = String.Format( "x{0}", currentCashMultiplierFormatted );

        double nextPayoutMultiplier = business.GetBusinessPayoutMultiplier( business.GetUpgradeLevel() + 1 );
        string nextCashMultiplierFormatted = FormattingUtilities.GetFormattedMultiplier( nextPayoutMultiplier );

        double currentTimerMultiplier = business.GetBusinessTimerReductionMultiplier( _business.GetUpgradeLevel() );
        // Rounded to one decimal for display, e.g. 0.66 shows as "x0.7".
        _timeCurrentMultiplier.text = String.Format( "x{0}", Math.Round( currentTimerMultiplier, 1 ) );

        double nextTimerMultiplier = business.GetBusinessTimerReductionMultiplier( business.GetUpgradeLevel() + 1 );

        // The next timer and cash values are shown only when the upgrade changes them.
        if ( currentTimerMultiplier != nextTimerMultiplier ) {
            _timeRightSide.SetActive( true );
            _timeNextMultiplier.text = String.Format( "x{0}", Math.Round( nextTimerMultiplier, 1 ) );
        }

        // The cash icon uses the alternate currency sprite.
        _cashIcon.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(UserData.Currency.Cash);

        if ( currentPayoutMultiplier != nextPayoutMultiplier ) {
            _cashRightSide.SetActive( true );
            _cashNextMultiplier.text = String.Format( "x{0}", nextCashMultiplierFormatted );
        }

        _yesButtonText.text = DataManager.instance.uiLocalizationSettings.doIt.GetLocalized();
        _noButtonText.text = DataManager.instance.uiLocalizationSettings.fuckOff.GetLocalized();
    }

    protected override void OnClosed( DialogBase dialog )
    {
        _onUpgradePurchased = null;
        _business = null;

        base.OnClosed( dialog );
    }

    public void HandleUpgradePressed()
    {
        // Play purchase sfx
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot ( DataManager.instance.audioConfigurationData.purchase.asset );

        // With no callback, pressing only plays the sound and closes the dialog.
        if ( _onUpgradePurchased != null ) {
            _onUpgradePurchased.Invoke ( _business );
        }

        this.Close();
    }

    public bool IsReadyToDuplicate()
    {
        // True with no animator, or once layer 0's current state has played through
        // (normalizedTime is 1 or more).
        return _animator != null ? _animator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime >= 1 : true;
    }

    public GameObject CreateVisualDuplicate()
    {
        var go = GameObject.Instantiate( upgradeButton.gameObject );
        return go;
    }

    protected override void HandleBackButtonPressed()
    {
        // Back presses are ignored until the open animation has finished.
        if( !IsReadyToDuplicate () ) {
            return;
        }

        HandleCloseButtonPress ();
    }
}
