/*
 * Shows the finale boss loss screen: Setup fills in the localized title and tip, places the boss
 * prefab, and switches back to the game music loop with a stinger.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FinaleBossLoseDialog : DialogBase
{
    [SerializeField] private TextMeshProUGUI _losingDescription;
    [SerializeField] private Image _bossImage;
    [SerializeField] private TextMeshProUGUI _tip;

    public void Setup(FinaleBossData finaleBossData)
    {
        _losingDescription.text = UILocalizationSettings.main.bossFinaleLoseDialogTitle.GetLocalized();
        CostumeDisplay.AddAndScalePrefabToTransform(finaleBossData.bossCharacterData.largePrefab, _bossImage.transform);
        _tip.text = UILocalizationSettings.main.bossFinaleLoseDialogTip.GetLocalized();

        SoltaVex.Singleton<AudioController>.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset);
        // Plays the same bossFightSuccess stinger that FinaleBossWinDialog uses.
        SoltaVex.Singleton<AudioController>.instance.PlayStinger(DataManager.instance.audioConfigurationData.bossFightSuccess.asset);
    }
}
