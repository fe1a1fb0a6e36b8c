/*
 * A rate-the-game dialog. The rate button starts greyed out through its material and turns to full
 * colour once a star is picked. Pressing it with a rating clears the reminder, reports the rating,
 * opens the store page and closes. It also provides a visual duplicate of the rate button once the
 * open animation has finished.
 */
using SoltaVex.Services.Mentor;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RateGameDialog : DialogBase, IDuplicatable
{
   [SerializeField] private TextMeshProUGUI _rateGameTitle = default;
   [SerializeField] private RateGameStars _rateGameStarsContainer = default;
   [SerializeField] private TextMeshProUGUI _tapToRateText = default;
   [SerializeField] private Button _rateButton = default;
   [SerializeField] private TextMeshProUGUI _rateButtonText = default;

   public Button rateButton
   {
      get { return _rateButton; }
   }

   public void Setup()
   {
      // Grayscale 1 shows the button as disabled; OnRateStarPressed sets it back to 0.
      _rateButton.GetComponent<Image>().material.SetFloat("_GrayscaleAmount", 1f);
      _rateGameTitle.text = DataManager.instance.uiLocalizationSettings.rateGameDialogTitle.GetLocalized();
      if (null != _rateGameStarsContainer)
      {
         _rateGameStarsContainer.Setup(this);
      }
      _tapToRateText.text = DataManager.instance.uiLocalizationSettings.rateGameTapToRate.GetLocalized();
      _rateButtonText.text = DataManager.instance.uiLocalizationSettings.rateGameButton.GetLocalized();
      Refresh();
   }

   private void Refresh()
   {
   }

   public void OnRateButtonPressed()
   {
      int currentRating = _rateGameStarsContainer.currentRating;
      // The rating is -1 until a star is pressed, because RateGameStars.Setup resets it, so
      // pressing the button before that does nothing.
      if (currentRating < 0)
      {
         return;
      }

      UserData.current.rateGameReminder = false;
      Mentor.Instance.SendEvent(new TPBActionEvent("RateGame", currentRating.ToString()));
      
      Application.OpenURL("https://play.google.com/store/apps/details?id=APP_PACKAGE_ID");
      Close();
   }

   public void OnRateStarPressed()
   {
      _rateButton.GetComponent<Image>().material.SetFloat("_GrayscaleAmount", 0f);
   }

   /// <summary>
   /// True once the current state on animator layer 0 has played through at least once, which is
   /// normalizedTime 1 or more.
   /// </summary>
   public bool IsReadyToDuplicate()
   {
      return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
   }

   /// <summary>
   /// Closing through this button sends a "close" event but leaves the rate reminder set.
   /// </summary>
   public void OnCloseButtonPressed()
   {
      Mentor.Instance.SendEvent(new TPBActionEvent("RateGame", "close"));
      Close();
   }

   public GameObject CreateVisualDuplicate()
   {
      GameObject go = GameObject.Instantiate(rateButton.gameObject);
      return go;
   }

   protected override void HandleBackButtonPressed()
   {
      // The back button is ignored while the dialog's animation is still playing.
      if (!IsReadyToDuplicate())
      {
         return;
      }
      
      HandleCloseButtonPress();
   }
}
