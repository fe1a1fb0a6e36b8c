/*
 * Shows the dialog for a claimed goal. Setup reads the goal's reward fields and picks one
 * presentation to fill the footer text and icons: new character, character cards, crate, asset
 * cards, currency, or plain description. The chosen branch may write characterRewardIsCards onto
 * the goal data, and for asset rewards it stores the quantity. Both reach GoalService.CompleteGoal
 * when the dialog closes, so Setup must run before the dialog is closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GoalClaimedDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;
    
    [SerializeField]
    private TextMeshProUGUI _footerText;
    
    [SerializeField]
    private Image _rewardIcon;

    [SerializeField]
    private GameObject _cardIcon;    

    [SerializeField]
    private Transform _claimButton;

    [SerializeField]
    private Image _crowbar;

    [SerializeField]
    private GameObject _lockIcon;

    [SerializeField]
    private Animator _sparkleAnimator;
    [SerializeField]
    private float _playSparkleDelay = 1f;

    /// <summary>
    /// Set only in the asset branch of Setup; every other reward keeps Double.MinValue, and the
    /// value is passed unchanged to CompleteGoal in OnClosed.
    /// </summary>
    private double _precalculatedRewardAmount = Double.MinValue;

    /// <summary>
    /// Held from Setup until OnClosed, which hands it to GoalService and then clears it.
    /// </summary>
    GoalTargetData _goalTargetData;
	
	public void Setup(GoalTargetData goalTargetData)
    {
        _goalTargetData = goalTargetData;
        
        _titleText.text = DataManager.instance.uiLocalizationSettings.goalClaimedTitle.GetLocalized();       

        // Reward amount
        double rewardAmount = 0.0;
        // This local is read only by the currency branch, which itself requires a non-null
        // rewardAmount, so the 0 default never reaches the footer.
        if (null != _goalTargetData.rewardAmount)
        {
            rewardAmount = _goalTargetData.rewardAmount.Evaluate(null, false);
        }

        // Calculate text parameters
        _lockIcon.SetActive(false);
        // Both icons start hidden; only ShowNewCharacter turns the lock on and only ShowCards
        // turns the card icon on.
        _cardIcon.SetActive(false);
        
        // Branches are tested in order (character, crate, asset, currency, description), so a goal
        // with several reward fields set shows only the first match.
        if (_goalTargetData.rewardCharacter != null)
        {
            // Did player already unlock this character
            if (!UserData.current.IsUnlocked(UpgradeableType.Character, _goalTargetData.rewardCharacter, null))
            {
                // The flag is written onto the shared goal data, the same object OnClosed later
                // passes to CompleteGoal.
                _goalTargetData.characterRewardIsCards = false;
                ShowNewCharacter(goalTargetData);
            }
            else
            {
                _goalTargetData.characterRewardIsCards = true;
                // An already unlocked character is shown as cards, with the count taken from core
                // configuration; the character itself serves as the IProgressData that supplies
                // the display name.
                var cardReward = DataManager.instance.coreConfigurationData.GetCardRewardForUnlockedCharacter(_goalTargetData.rewardCharacter);                
                ShowCards(_goalTargetData.rewardCharacter, (double)cardReward);
            }
        }
        else if (_goalTargetData.rewardCrate != null)
        {
            ShowCrate(goalTargetData);
        }
        else if (_goalTargetData.rewardAsset != null)
        {
            _precalculatedRewardAmount = _goalTargetData.rewardAsset.GetRewardItemQuantity();
            ShowCards(goalTargetData, _precalculatedRewardAmount);            
        }
		else if (_goalTargetData.rewardCurrency != UserData.Currency.None && _goalTargetData.rewardAmount != null)
        {            
            ShowCurrency(goalTargetData, rewardAmount);
        }
        
		else
        {
            // Fallback for goals with no recognised reward, or a currency reward lacking an
            // amount: only the description text, no icon.
            _footerText.text = _goalTargetData.rewardDescription.GetLocalized();
            _rewardIcon.gameObject.SetActive(false);
        }

        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1.0f);

		AllowBackButtonDuringPlotPoints (0.25f);
	}

    private void ShowNewCharacter(GoalTargetData goalTargetData)
    {
        
        _lockIcon.SetActive(true);
        _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedNewCharacter.FormatLocalized(goalTargetData.rewardCharacter.displayName);
        _crowbar.gameObject.SetActive(false);
        AddRewardIcon(_goalTargetData.rewardCharacter.defaultHeadSprite);
        // The sparkle fires after _playSparkleDelay seconds, and only for newly unlocked
        // characters.
        StartCoroutine(PlaySparkle(_playSparkleDelay));
    }

    private void ShowCrate(GoalTargetData goalTargetData)
    {
        _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCrate.FormatLocalized(_goalTargetData.rewardCrate.displayName);
        // The crate is the only presentation that shows the crowbar image; every other branch
        // hides it.
        _crowbar.gameObject.SetActive(true);
        AddRewardIcon(DataManager.instance.coreConfigurationData.GetChestIconForType(_goalTargetData.rewardCrate.chestArt, true));        
    }

    private void ShowCards(GoalTargetData goalTargetData, double rewardAmount)
    {
        ShowCards(goalTargetData.rewardAsset, rewardAmount);
    }

    private void ShowCards(IProgressData dataAsset, double rewardAmount)
    {
        // Amounts above 1 use the plural string: 3 gives the multiple form, while 1, 0 or 0.5 use
        // the single form.
        if (rewardAmount > 1)
        {
            _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCardsMultiple.FormatLocalized(rewardAmount, dataAsset.GetDisplayName());
            _crowbar.gameObject.SetActive(false);
        }
        else
        {
            _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCardsSingle.FormatLocalized(rewardAmount, dataAsset.GetDisplayName());
            _crowbar.gameObject.SetActive(false);
        }

        _cardIcon.SetActive(true);
        // Cards use the card icon object instead of the sprite image, so the reward icon is
        // hidden.
        _rewardIcon.gameObject.SetActive(false);
        _crowbar.gameObject.SetActive(false);
    }

    private void ShowCurrency(GoalTargetData goalTargetData, double rewardAmount)
    {
        switch (_goalTargetData.rewardCurrency)
        {
            case UserData.Currency.Cash:
                ShowCash(goalTargetData, rewardAmount);
                break;
            case UserData.Currency.HashCoins:
                ShowHashCoins(goalTargetData, rewardAmount);
                break;
            case UserData.Currency.Liquor:
                ShowLiquor(goalTargetData, rewardAmount);
                break;
            // A currency without a case gets an empty footer but still receives its currency
            // sprite below.
            default:
                _footerText.text = string.Empty;
                break;
        }

        AddRewardIcon(DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_goalTargetData.rewardCurrency));
        _crowbar.gameObject.SetActive(false);
    }

    private void ShowCash(GoalTargetData goalTargetData, double rewardAmount)
    {
        // Cash and Liquor always use the single string regardless of amount; only HashCoins
        // switches on rewardAmount > 1.
        string currencyString = DataManager.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.Cash);
        _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCurrencySingle.FormatLocalized(rewardAmount, currencyString);
    }

    private void ShowHashCoins(GoalTargetData goalTargetData, double rewardAmount)
    {
        string currencyString = DataManager.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.HashCoins);
        
        if (rewardAmount > 1)
        {
            _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCurrencyMultiple.FormatLocalized(rewardAmount, currencyString);
        }
        else
        {
            _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCurrencySingle.FormatLocalized(rewardAmount, currencyString);
        }
    }

    private void ShowLiquor(GoalTargetData goalTargetData, double rewardAmount)
    {
        string currencyString = DataManager.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.Liquor);
        _footerText.text = DataManager.instance.uiLocalizationSettings.goalClaimedCurrencySingle.FormatLocalized(rewardAmount, currencyString);
    }

    private IEnumerator PlaySparkle(float delay)
    {
        // With a zero or negative delay the trigger is set without waiting, during the
        // StartCoroutine call itself.
        if (delay > 0)
            yield return new WaitForSeconds(delay);

        _sparkleAnimator.SetTrigger("Sparkle");
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // CompleteGoal must run before the field is cleared because it takes the goal data; the
        // claim button's world position goes along with it.
        GoalService.instance.CompleteGoal(_goalTargetData, false, _claimButton.position, _precalculatedRewardAmount);
        _goalTargetData = null;
        base.OnClosed(dialog);
    }

    private void AddRewardIcon(Sprite icon)
    {
        _rewardIcon.sprite = icon;
    }
}
