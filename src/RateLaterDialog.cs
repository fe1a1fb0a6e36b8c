/*
 * Offers "later" or "never" after a rating prompt. Awake fills in the localized texts and wires
 * both buttons. Both buttons close the dialog, but only "never" clears the user's rate reminder.
 * Button labels are set only where the button has a child TextMeshProUGUI.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RateLaterDialog : DialogBase
{
   [SerializeField] private TextMeshProUGUI _titleText = default;
   [SerializeField] private TextMeshProUGUI _contentText = default;
   [SerializeField] Button _laterButton = default;
   [SerializeField] Button _neverButton = default;
   
   private void Awake()
   {
      _titleText.text = DataManager.instance.uiLocalizationSettings.rateLaterDialogTitle.GetLocalized();
      _neverButton.onClick.AddListener(OnNeverButtonClicked);
      _laterButton.onClick.AddListener(OnLaterButtonClicked);
      
      var neverButtonText = _neverButton.GetComponentInChildren<TextMeshProUGUI>();
      if(null!=neverButtonText)
      {
         neverButtonText.text= DataManager.instance.uiLocalizationSettings.rateLaterButtonNever.GetLocalized();
      }
      var laterButtonText = _laterButton.GetComponentInChildren<TextMeshProUGUI>();
      if(null!=laterButtonText)
      {
         laterButtonText.text= DataManager.instance.uiLocalizationSettings.rateLaterButtonLater.GetLocalized();
      }
      _contentText.text = DataManager.instance.uiLocalizationSettings.rateLaterContent.GetLocalized();
   }

   private void OnLaterButtonClicked()
   {
      Close();
   }

   private void OnNeverButtonClicked()
   {
      UserData.current.rateGameReminder = false;
      Close();
   }
}
