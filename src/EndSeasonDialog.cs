/*
 * Confirms ending the current season. Setup shows a preview card for a referenced character, fills
 * localized texts with the title numbered from seasonIndex plus one, and plays the open-menu
 * sound. The OK handler ends the season at most once by disabling the yes button before calling
 * EndSeason, then closes. OnClosed lets listeners react before the card is cleaned up, and Escape
 * is ignored until the opening animation finishes.
 */
using SoltaVex;
using SoltaVex.Services.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EndSeasonDialog : DialogBase, IDuplicatable
{
    [SerializeField] private CharacterCardDisplay _cardItem;

    [SerializeField] [WeakReference] private AssetReferenceCharacterData _cardCharacterData;

    [SerializeField] private TextMeshProUGUI _titleText;
    [SerializeField] private TextMeshProUGUI _noButtontext;
    [SerializeField] private TextMeshProUGUI _yesButtonText;
    [SerializeField] private GameObject _yesButton;
    [SerializeField] private TextMeshProUGUI _tipText;

    [SerializeField] private Animator _animator;

    public GameObject yesButton
    {
        get { return _yesButton; }
    }

    public void Setup()
    {
        _cardItem.Setup(_cardCharacterData.asset, CardProgressDisplayMode.PROGRESS_BAR);
        _cardItem.SetAffordableNotificationState(false);
        _cardItem.SetNewNotificationState(false);

        // seasonIndex counts from zero, so index 0 is shown as season 1.
        _titleText.text = UILocalizationSettings.main.endSeasonDialogTitle.FormatLocalized(UserData.current.seasonIndex + 1);
        _noButtontext.text = UILocalizationSettings.main.endSeasonDialogNoButton.GetLocalized();
        _yesButtonText.text = UILocalizationSettings.main.endSeasonDialogYesButton.GetLocalized();
        _tipText.text = UILocalizationSettings.main.endSeasonDialogTip.GetLocalized();

        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);
        _cardItem.Cleanup();
    }

    public void HandleOKButtonPressed()
    {
        Button yesButton = _yesButton.GetComponent<Button>();
        // Disabling the button first stops a second press from ending the season twice; the dialog
        // closes either way.
        if (yesButton.interactable)
        {
            yesButton.interactable = false;
            SeasonService.instance.EndSeason();
        }

        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        if (IsReadyToDuplicate() == false)
            return;

        HandleCloseButtonPress();
    }

    public bool IsReadyToDuplicate()
    {
        // Without an animator the dialog counts as ready at once.
        return _animator != null ? _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 : true;
    }

    public GameObject CreateVisualDuplicate()
    {
        GameObject duplicate = (GameObject)Instantiate(_yesButton);
        return duplicate;
    }
}
