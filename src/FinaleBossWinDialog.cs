/*
 * Shows the finale boss win screen that FinaleBossFightDialog opens. Setup writes the description
 * with the boss's display name, shows only the companions the player has unlocked, shows the
 * reward count of the chosen bar and restores the game music. Claiming sends the prize item to the
 * trunk once, and the dialog closes when the prize item calls back PrizeAtTrunk.
 */
using SoltaVex.Services.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FinaleBossWinDialog : DialogBase
{
    [SerializeField] private TextMeshProUGUI _description;
    [SerializeField] private Image _julianImage;
    [SerializeField, WeakReference] private AssetReferenceCharacterData _mainCharDataJulian;
    [SerializeField] private Image _bubblesImage;
    [SerializeField, WeakReference] private AssetReferenceCharacterData _mainCharDataBubbles;
    [SerializeField] private Image _rickyImage;
    [SerializeField, WeakReference] private AssetReferenceCharacterData _mainCharDataRicky;
    [SerializeField] private Image _crateImage;
    [SerializeField] private BossPrizeItem _prizeImage;
    [SerializeField] private TextMeshProUGUI _rewardCountText;
    [SerializeField] private Button _claimButton;

    /// <summary>
    /// Guards OnClaimButtonPressed so the prize is sent only once.
    /// </summary>
    private bool _claimed;

    /// <summary>
    /// rewardLevel indexes rewardBars; FinaleBossFightDialog passes the last broken bar, or 0 if no
    /// bar broke.
    /// </summary>
    public void Setup(FinaleBossData finaleBossData, int rewardLevel)
    {
        _description.text = UILocalizationSettings.main.bossFinaleWinDialogContent.FormatLocalized(finaleBossData.bossCharacterData.displayName);
  
        // Each companion image follows the unlock state of its character data, and a missing image
        // is skipped.
        bool unlocked = UserData.current.IsUnlocked(UpgradeableType.Character, _mainCharDataJulian.asset);
        if (null != _julianImage)
        {
            _julianImage.gameObject.SetActive(unlocked);
        }

        unlocked = UserData.current.IsUnlocked(UpgradeableType.Character, _mainCharDataBubbles.asset);
        if (null != _bubblesImage)
        {
            _bubblesImage.gameObject.SetActive(unlocked);
        }

        unlocked = UserData.current.IsUnlocked(UpgradeableType.Character, _mainCharDataRicky.asset);
        if (null != _rickyImage)
        {
            _rickyImage.gameObject.SetActive(unlocked);
        }

        CrateData crateData = finaleBossData.rewardBars[rewardLevel].rewardCrate;
       
        if (_rewardCountText != null)
        {
            _rewardCountText.text = crateData.numberOfRewards.ToString();
        }

        SoltaVex.Singleton<AudioController>.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset);
        SoltaVex.Singleton<AudioController>.instance.PlayStinger(DataManager.instance.audioConfigurationData.bossFightSuccess.asset);

        // Links image shaders on the crate image's object through AssetManager.
        AssetManager.Instance.LinkImageShaders(_crateImage.gameObject);
    }

    /// <summary>
    /// Disables the claim button and starts the ToTrunk animation, passing PrizeAtTrunk as the
    /// callback.
    /// </summary>
    public void OnClaimButtonPressed()
    {
        if (!_claimed)
        {
            _claimed = true;
            _claimButton.interactable = false;
            _prizeImage.Setup(PrizeAtTrunk);
            _prizeImage.GetComponent<Animator>().SetTrigger("ToTrunk");
        }
    }

    /// <summary>
    /// A back press claims the prize, just like the button.
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
        OnClaimButtonPressed();
    }

    /// <summary>
    /// Callback handed to the prize item; closing here also closes FinaleBossFightDialog through
    /// its onClosed handler.
    /// </summary>
    private void PrizeAtTrunk()
    {
        Close();
    }
}
