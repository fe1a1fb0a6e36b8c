using UnityEngine;
using UnityEngine.UI;
using TMPro;

//==============================================================================
/// Screen used for displaying a new card after opening a crate
//==============================================================================
public class CurrencyGroup : MonoBehaviour, ICrateItemDisplay
{
    [SerializeField] private TextMeshProUGUI _cardHeader;
    [SerializeField] private TextMeshProUGUI _cardFooter;
    [SerializeField] private TextMeshProUGUI _cardBonus;
    [SerializeField] private Image _cardBacking;
    [SerializeField] private Image _cardIcon;
    [SerializeField] private Animator _sparkles;

    private CrateDialog _crateDialog;

    /// <summary>
    /// Setups the currency item display using the generated rewards from CrateItemDataBase.
    /// </summary>
    public void Setup(CrateDialog crateDialog, CrateItemDataBase item)
    {
        Setup(crateDialog, item.GetCrateContentType(), item.GetRarity(), item.generatedQuantity);
    }
    
    /// <summary>
    /// Setups the currency item display using raw data to override the card.
    /// </summary>
    public void Setup(CrateDialog crateDialog, CrateContentType contentType, ItemRarity rarity, double amount)
    {
        // Any content type other than Cash, HashCoins or Liquors stays None and gets the None
        // backing, name and sprite.
        UserData.Currency currency = UserData.Currency.None;

        // Assigned before the liquor check, which reads currentCrateData from this dialog, so
        // crateDialog must not be null for liquor content.
        _crateDialog = crateDialog;

        string bonusText = string.Empty;

        string finalAmount = string.Empty;

        if(contentType == CrateContentType.Cash)
        {
            currency = UserData.Currency.Cash;
        }
        else if(contentType == CrateContentType.HashCoins)
        {
            currency = UserData.Currency.HashCoins;
        }
        else if(contentType == CrateContentType.Liquors)
        {
            currency = UserData.Currency.Liquor;

            // The liquor bonus text is only added for the crate type this check accepts.
            if(CrateData.IsLaheysLiquorCrate(_crateDialog.currentCrateData))
            {
                bonusText = string.Format(" +{0}", DataManager.instance.facebookFriendsConfigurationData.liquorBonus);
            }
        }

        // HashCoins and Liquors may be fractional, so only they keep up to 2 decimal places; other
        // currencies show whole numbers.
        bool useWholeNumber = !(contentType == CrateContentType.HashCoins || contentType == CrateContentType.Liquors);
        finalAmount = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(amount, true, true, useWholeNumber ? 0 : 2, true));

        _cardBacking.sprite = DataManager.instance.coreConfigurationData.GetCardBackingForCurrency(currency);
        _cardHeader.text = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(currency);
        _cardIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(currency);
        // The bonus is drawn fully transparent so the footer is as wide as the bonus text and the
        // amount keeps the same position.
        _cardFooter.text = finalAmount + "<#00000000>" + bonusText + "</color>"; // (set invisible) show hidden bonus text to keep amount at original position
        if (_cardBonus != null)
        {
            // The mirror of the footer: the amount is invisible and only the bonus shows, lined up
            // beside where the footer amount appears.
            _cardBonus.text = "<#00000000>" + finalAmount + "</color>" + bonusText;
        }
        _sparkles.SetTrigger("Sparkle");
    }

    //--------------------------------------------------------------------------
    /// called at the end of the animation, currently used for triggering sfx
    //--------------------------------------------------------------------------
    public virtual void HandleAnimationComplete()
    {
        if (null != _crateDialog)
        {
            _crateDialog.HandleAnimationComplete();
        }
    }
}
