/*
 * Renders one drop rate as two texts: a description built from localized words, and the formatted
 * chance with a percent sign. Helper methods turn the drop type, currency, rarity and progress
 * data into strings, and each one lower-cases its string and then applies en-US title casing.
 */
using System.Globalization;
using TMPro;
using UnityEngine;

public class CrateChanceRow : MonoBehaviour
{
    [SerializeField]
    TextMeshProUGUI _itemText;

    [SerializeField]
    TextMeshProUGUI _chanceText;

    /// <summary>
    /// A shared en-US text info makes title casing follow one culture whatever the device locale
    /// is.
    /// </summary>
    private static TextInfo TextInfo = new CultureInfo("en-US", false).TextInfo;

    public void DisplayChance(DropRate dropRate)
    {
        string formattedPercentage = FormattingUtilities.GetFormattedPercentage(dropRate.chance, 1, 100);
        string rewardItemName = GetRewardTypeString(dropRate.Type, dropRate.currency);
        string rarityDisplay = GetRarityString(dropRate.rarity);
        string progressDataDisplay = GetProgressDataType(dropRate.Type);
        string nameDisplay = GenerateDataName(dropRate.progressData);

        string displayString = string.Empty;

        bool isProgressDataNull = (dropRate.progressData == null);
        bool isRandomCard = dropRate.IsRandomCard();
        bool isBusinessCards = (dropRate.Type == CrateDropItemBaseType.BusinessCards);

        // Random cards read "random, rarity, type, card", with the rarity word left out for
        // business cards; a named item reads "name, type, reward word"; anything else shows only
        // the reward word. For a random character card in permanent mode, the parts are
        // itemRandom, the rarity string, itemCharacter and itemCard.
        if (isRandomCard)
        {
            if (isBusinessCards)
            {
                displayString = string.Format("{0} {1} {2}", DataManager.instance.uiLocalizationSettings.itemRandom, progressDataDisplay, rewardItemName);
            }
            else
            {
                displayString = string.Format("{0} {1} {2} {3}", DataManager.instance.uiLocalizationSettings.itemRandom, rarityDisplay, progressDataDisplay, rewardItemName);
            }
        }
        else if (!isProgressDataNull)
        {
            displayString = string.Format("{0} {1} {2}", nameDisplay, progressDataDisplay, rewardItemName);
        }
        else
        {
            displayString = rewardItemName;
        }

        _itemText.text = displayString;
        _chanceText.text = string.Format("{0} {1}", formattedPercentage, '%');
    }

    private string GenerateDataName(IProgressData progressData)
    {
        string progressDataName = string.Empty;
        if (progressData != null)
        {
            progressDataName = progressData.GetDisplayName();
        }

        // Lower-casing first matters because ToTitleCase leaves words in all capitals unchanged; a
        // null progressData gives an empty name.
        progressDataName = TextInfo.ToTitleCase(progressDataName.ToLower());
        return progressDataName;
    }

    /// <summary>
    /// All card types share the card word, Character and Costume share the unlock word, and
    /// Currency uses the configured currency name; any other type yields an empty string.
    /// </summary>
    private string GetRewardTypeString(CrateDropItemBaseType type, UserData.Currency currency)
    {
        string typeString = string.Empty;

        switch (type)
        {
            case CrateDropItemBaseType.CharacterCards:
            case CrateDropItemBaseType.CostumeCards:
            case CrateDropItemBaseType.BusinessCards:
                typeString = DataManager.instance.uiLocalizationSettings.itemCard;
                break;
            case CrateDropItemBaseType.Character:
            case CrateDropItemBaseType.Costume:
                typeString = DataManager.instance.uiLocalizationSettings.itemUnlock;
                break;
            case CrateDropItemBaseType.Currency:
                typeString = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(currency);
                break;
            default:
                break;
        }

        typeString = TextInfo.ToTitleCase(typeString.ToLower());
        return typeString;
    }

    /// <summary>
    /// Cards and unlocks of the same kind share a word, so Character and CharacterCards both show
    /// itemCharacter; other types give an empty string.
    /// </summary>
    private string GetProgressDataType(CrateDropItemBaseType type)
    {
        string typeString = string.Empty;

        switch (type)
        {
            case CrateDropItemBaseType.Character:
            case CrateDropItemBaseType.CharacterCards:
                typeString = DataManager.instance.uiLocalizationSettings.itemCharacter;
                break;
            case CrateDropItemBaseType.Costume:
            case CrateDropItemBaseType.CostumeCards:
                typeString = DataManager.instance.uiLocalizationSettings.itemCostume;
                break;
            case CrateDropItemBaseType.BusinessCards:
                typeString = DataManager.instance.uiLocalizationSettings.itemBusiness;
                break;
            default:
                break;
        }

        typeString = TextInfo.ToTitleCase(typeString.ToLower());
        return typeString;
    }

    /// <summary>
    /// Depends on the user's current content mode, not on the drop rate: permanent content shows
    /// the rarity name, time-limited events show the event string for every rarity, and any other
    /// mode gives an empty string.
    /// </summary>
    private string GetRarityString(ItemRarity rarity)
    {
        string typeString = string.Empty;

        switch (UserData.current.contentMode)
        {
            case UserData.Content.Permanent:
                typeString = DataManager.instance.uiLocalizationSettings.GetRarityString(rarity);
                break;
            case UserData.Content.TimeLimitedEvent:
                typeString = (string)DataManager.instance.eventData.localizationSettings.eventString;               
                break;
            default:
                break;
        }

        typeString = TextInfo.ToTitleCase(typeString.ToLower());

        return typeString;
    }
}
