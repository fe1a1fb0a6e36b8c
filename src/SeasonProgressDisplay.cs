/*
 * Shows season progress as one checkbox per goal needed to complete the season, together with the
 * season title and the boss-fight controls that unlock once enough goals are done. UpdateHud
 * rebuilds the checkboxes only when the needed goal count differs from the cached count, and
 * otherwise just updates which boxes are ticked. HandleNewSeason resets that cache, so the next
 * UpdateHud rebuilds the checkboxes. HandleEndSeasonPressed opens the end-season dialog and blocks
 * the button until that dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

public class SeasonProgressDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _seasonText;
    [SerializeField] private GameObject _permanentProgressRoot;
    [SerializeField] private GameObject _moreSeasonsComingRoot;

    [SerializeField] private GameObject _checkBoxPrefab;
    [SerializeField] private Transform _checkBoxContainer;

    [SerializeField] private GameObject _cannotFightBossGroup;
    [SerializeField] private GameObject _canBossFightGroup;
    [SerializeField] private Button _bossFightButton;
    public Button bossFightButton { get { return _bossFightButton; } }

    /// <summary>
    /// Number of checkboxes last built. It is compared against goalsUntilComplete to decide between
    /// ticking existing boxes and rebuilding them.
    /// </summary>
    private int _cachedTotalSeasonGoals;
    private Toggle[] _checkboxes;
    private bool _confirmingBossFight;

    public void HandleNewSeason()
    {
        _cachedTotalSeasonGoals = 0;
    }

    /// <summary>
    /// Example: with 5 goals needed and the user on goal 3, boxes 0 to 2 are ticked and 3 to 4 are
    /// not. The boss group and button are enabled once the goal index reaches 5.
    /// </summary>
    public void UpdateHud()
    {
        int goalsUntilComplete = SeasonService.instance.currentSeasonData.goalsUntilComplete;
        int totalGoals = SeasonService.instance.currentSeasonData.totalGoalsInSeason;
        int currentGoal = UserData.current.goal;

        if (_cachedTotalSeasonGoals == goalsUntilComplete)
        {
            for (int i = 0; i < goalsUntilComplete; i++)
            {
                _checkboxes[i].isOn = i < currentGoal;
            }
        }
        else
        {
            // Each child is detached before Destroy because Unity destroys objects only at the end
            // of the frame. Without the detach, childCount would never drop and the while loop
            // would not end.
            _checkboxes = new Toggle[goalsUntilComplete];
            
            while(_checkBoxContainer.childCount > 0)
            {
                Transform child = _checkBoxContainer.GetChild(0);
                child.SetParent(null);
                Destroy(child.gameObject);
            }
            for (int i = 0; i < goalsUntilComplete; ++i)
            {
                Toggle checkbox = Instantiate(_checkBoxPrefab).GetComponent<Toggle>();
                _checkboxes[i] = checkbox;
                if (i < currentGoal)
                {
                    checkbox.isOn = true;
                }

                // Passing false keeps the prefab's local layout values instead of preserving its
                // world position under the new parent.
                checkbox.transform.SetParent(_checkBoxContainer, false);
            }
            _cachedTotalSeasonGoals = goalsUntilComplete;
        }

        _cannotFightBossGroup.SetActive (UserData.current.goal < SeasonService.instance.currentSeasonData.goalsUntilComplete);
        _canBossFightGroup.SetActive( UserData.current.goal >= SeasonService.instance.currentSeasonData.goalsUntilComplete);
        _bossFightButton.interactable = UserData.current.goal >= SeasonService.instance.currentSeasonData.goalsUntilComplete;

        string seasonHeader = UILocalizationSettings.main.goalDisplaySeasonTitle.FormatLocalized(UserData.current.seasonIndex + 1);

        if (currentGoal >= SeasonService.instance.currentSeasonData.goalsUntilComplete)
        {
            _seasonText.text = string.Format("{0} Complete!", seasonHeader);
        }
        else
        {
            _seasonText.text = seasonHeader;
        }

        // The "more seasons coming" marker appears when the current season defines no easy, medium
        // or hard goals.
        bool isMoreSeasonsComing = SeasonService.instance.currentSeasonData.easyGoals.Count == 0
                                   && SeasonService.instance.currentSeasonData.mediumGoals.Count == 0
                                   && SeasonService.instance.currentSeasonData.hardGoals.Count == 0;

        _moreSeasonsComingRoot.gameObject.SetActive(isMoreSeasonsComing);
    }
    
    /// <summary>
    /// _confirmingBossFight stops a second dialog from opening. The button and flag are restored
    /// only when the dialog closes.
    /// </summary>
    public void HandleEndSeasonPressed()
    {
        _bossFightButton.interactable = false;

        if(!_confirmingBossFight)
        {
            _confirmingBossFight = true;

            ScreenManager.instance.ShowDialogAsync<EndSeasonDialog>("EndSeasonDialog", true, false,
                delegate (EndSeasonDialog dialog)
                {
                    dialog.Setup();
                    dialog.onClosed += delegate (DialogBase closedDialog)
                    {
                        _bossFightButton.interactable = true;
                        _confirmingBossFight = false;
                    };
                });
        }
    }
    
}
