/*
 * Fills the purchase prompt that adds time to the finale boss fight and applies the purchase when
 * confirmed. Setup reads the extra seconds, the boss name and the current step's price from shared
 * configuration and user state. The buy handler calls AddTime on the finale boss state and then
 * closes the dialog.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AddTimeDialog : DialogBase
{
    [SerializeField] TextMeshProUGUI _titleText;
    [SerializeField] TextMeshProUGUI _descriptionCostText;
    [SerializeField] Button _buyButton;
    [SerializeField] TextMeshProUGUI _buyButtonText;
    [SerializeField] TextMeshProUGUI _noButtontext;

    #region Setup
    public void Setup()
    {
        _titleText.text = UILocalizationSettings.main.addTimeDialogTitle.GetLocalized();

        _descriptionCostText.text = UILocalizationSettings.main.addTimeDialogDescriptionText.FormatLocalized(DataManager.instance.bossConfigurationData.increaseBossFightSeconds,
            SeasonService.instance.currentSeasonData.finaleBossData.bossCharacterData.displayName);

        // The price comes from increaseBossFightTimeCosts at finaleBossState.addTimeCount, so each
        // purchase reads the next entry, and the count must be a valid index. The button is
        // enabled only when hashCoins covers that price: 40 coins against a cost of 50 leaves it
        // disabled.
        _buyButton.interactable = (UserData.current.hashCoins >= DataManager.instance.bossConfigurationData.increaseBossFightTimeCosts[UserData.current.finaleBossState.addTimeCount]);

        _buyButtonText.text = DataManager.instance.bossConfigurationData.increaseBossFightTimeCosts[UserData.current.finaleBossState.addTimeCount].ToString();

        _noButtontext.text = UILocalizationSettings.main.addTimeDialogNoButtonText.GetLocalized();
    }
    #endregion Setup

    #region Callbacks
    public void OnBuyButtonPressed()
    {
        UserData.current.finaleBossState.AddTime();
        Close();
    }
    #endregion Callbacks
}
