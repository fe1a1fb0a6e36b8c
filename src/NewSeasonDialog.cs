/*
 * Shows the title and description of a newly started season over a black overlay. A title stinger
 * plays unless the intro sequence is running. The go button appears after one second, and until
 * then the back button is ignored. On close, the overlay stays up only when the current season has
 * an intro plot point sequence to follow.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class NewSeasonDialog : DialogBase
{
    public void Show(SeasonData seasonData)
    {
      this._goButton.SetActive(false);
      this._newSeasonTitleText.text = seasonData.displayName;
      this._newSeasonContentText.text = seasonData.description;
      if (!(BaseGameController.instance as GameController).introSequenceActive)
          SoltaVex.Singleton<AudioController>.instance.PlayStinger(DataManager.instance.audioConfigurationData.seasonTitleStinger.asset, 1f, 0.0f, 0.0f, 2f);
      this.StartCoroutine(this.ShowGoButton());
      this.AllowBackButtonDuringPlotPoints(1f);
      ScreenManager.instance.ShowOverlay(Color.black, 1f);
      ScreenManager.instance.keepOverlayActive = true;
    }

    protected override void OnClosed(DialogBase dialog)
    {
      ScreenManager.instance.ShowOverlay(Color.black, 1f);
      ScreenManager.instance.keepOverlayActive = true;
      // Releasing the overlay here lets it clear when no intro plot point sequence follows;
      // otherwise it stays black for the sequence.
      if ((UnityEngine.Object) SeasonService.instance.currentSeasonData.introPlotPointSequenceData == (UnityEngine.Object) null)
        ScreenManager.instance.keepOverlayActive = false;
      base.OnClosed(dialog);
    }

    private IEnumerator ShowGoButton()
    {
      yield return (object) new WaitForSeconds(1f);
      this._goButton.SetActive(true);
    }

    protected override void HandleBackButtonPressed()
    {
      // Back presses are ignored until `ShowGoButton` reveals the go button, one second after
      // `Show`.
      if (!this._goButton.activeSelf)
        return;
      base.HandleBackButtonPressed();
    }
    [SerializeField]
    private TextMeshProUGUI _newSeasonTitleText;
    [SerializeField]
    private TextMeshProUGUI _newSeasonContentText;
    [SerializeField]
    private GameObject _goButton;
}
