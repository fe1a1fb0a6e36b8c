/*
 * Drives one row of the friends leaderboard dialog. Setup stores the owning dialog and row kind,
 * wires the click handler, fills the row from the friend's data, and asks the picture cache for
 * the profile image, whose callbacks swap the loading spinner for the picture. UpdateDisplays
 * picks background, text colour, height and button state from the row kind, then shows a season or
 * event cash depending on the parent dialog's type. ShowLoadingDisplay puts the row in a loading
 * state that a later UpdateDisplays partly undoes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex.Services.AssetManagement;

public class FacebookFriendsPanel : MonoBehaviour
{
    /// <summary>
    /// Row kind: all three User kinds use the user background, white text and the local user's
    /// event cash, while FriendList uses the friend background, black text and the friend's own
    /// cash. Header and footer also take the pinned height.
    /// </summary>
    public enum Type
    {
        UserHeader,
        UserFooter,
        UserList,
        FriendList
    }

    // ----------------------------------------------------------------------------------------
    //  REFERENCES
    // ----------------------------------------------------------------------------------------

    [SerializeField, WeakReference]
    private AssetReferenceSprite _userPanelBG;
    /// <summary>
    /// Sprites read through .asset in UpdateDisplays: friend rows use this one, every other kind
    /// uses the user background.
    /// </summary>
    [SerializeField, WeakReference]
    private AssetReferenceSprite _friendPanelBG;

    [SerializeField]
    private RectTransform _rectTransform;
    [SerializeField]
    private Image _panelBG;
    [SerializeField]
    private Button _panelButton;
    [SerializeField]
    private Animator _panelButtonAnimator;
    [SerializeField]
    private Image _profilePicture;

    [SerializeField]
    private GameObject _rankContainer;
    [SerializeField]
    private RectTransform _rankContainerTransform;
    [SerializeField]
    private TextMeshProUGUI _rankText;
    [SerializeField]
    private RectTransform _rankTextTransform;

    [SerializeField]
    private TextMeshProUGUI _nameText;
    [SerializeField]
    private RectTransform _nameRectTransform;

    [SerializeField]
    private GameObject _resultsContainer;
    [SerializeField]
    private TextMeshProUGUI _seasonText;
    [SerializeField]
    private TextMeshProUGUI _cashText;

    [SerializeField]
    private Animator _loadingAnimator;

    // ----------------------------------------------------------------------------------------
    //  PROPERTIES
    // ----------------------------------------------------------------------------------------

    [SerializeField]
    private float _heightWhenPinned = 180.0f;
    /// <summary>
    /// Pinned header and footer rows get _heightWhenPinned (180 by default), the other kinds this
    /// value (167); only the height of sizeDelta changes.
    /// </summary>
    [SerializeField]
    private float _heightInList = 167.0f;

    [SerializeField]
    private float _namePosYForSeasons = 4.0f;
    /// <summary>
    /// Season rows and the loading state place the name at y 4; event rows, which show the rank
    /// container, place it at -33.
    /// </summary>
    [SerializeField]
    private float _namePosYForEvents = -33.0f;

    private FacebookConnectState.Friend _friendData = null;
    public FacebookConnectState.Friend friendData
    {
        get { return _friendData; }
        set { _friendData = value; }
    }

    private FacebookFriendsDialog _parent = null;
    private Camera _mainCameraRef = null;

    private Type _panelType;
    public Type panelType
    {
        get { return _panelType; }
    }

    // ----------------------------------------------------------------------------------------
    //  CORE
    // ----------------------------------------------------------------------------------------

    public void Setup(FacebookFriendsDialog parent, FacebookConnectState.Friend friendData, Camera mainCameraRef, Type panelType)
    {
        // _parent must be set before UpdateDisplays, which reads _parent.type, and friendData must
        // be non-null with a facebookProfile, or the calls below throw.
        _parent = parent;
        _mainCameraRef = mainCameraRef;
        _panelType = panelType;
        _panelButton.onClick.AddListener(HandlePanelClicked);
        this.friendData = friendData;
        UpdateDisplays();

        // With a null or empty URL no request is made and the picture keeps its current state;
        // otherwise the picture is hidden and the spinner shown until a callback arrives.
        if (!string.IsNullOrEmpty(_friendData.facebookProfile.pictureUrl))
        {
            _profilePicture.enabled = false;
            _loadingAnimator.gameObject.SetActive(true);
            PictureCacheService.instance.RequestPicture(_friendData.facebookProfile.pictureUrl, HandleRequestPictureSuccess, HandleRequestPictureError);
        }
    }

    void OnDestroy()
    {
        // Removes the listener added in Setup so the button stops calling into a destroyed panel.
        _panelButton.onClick.RemoveListener(HandlePanelClicked);
    }

    public string GetSeasonLocalization(int seasonIndex)
    {
        // Seasons are stored zero-based and shown one-based: seasonIndex 0 is formatted with 1.
        string season = DataManager.instance.facebookFriendsConfigurationData.friendsListSeasonFormat.FormatLocalized(seasonIndex + 1);
        return season;
    }

    // ----------------------------------------------------------------------------------------
    //  EVENTS
    // ----------------------------------------------------------------------------------------

    private void HandlePanelClicked()
    {
        // Passes this panel to the dialog so it knows which row was pressed.
        _parent.HandlePanelClicked(this);
    }

    private void HandleRequestPictureSuccess(Sprite picture)
    {
        // Unity's overloaded null check also skips components already destroyed when the callback
        // runs.
        if (_profilePicture != null)
        {
            _profilePicture.sprite = picture;
            _profilePicture.enabled = true;
        }

        if (_loadingAnimator != null)
        {
            _loadingAnimator.gameObject.SetActive(false);
        }
    }

    private void HandleRequestPictureError()
    {
        // On failure only the spinner is hidden; the picture stays disabled, leaving the slot
        // empty.
        if (_loadingAnimator != null)
        {
            _loadingAnimator.gameObject.SetActive(false);
        }
    }

    // ----------------------------------------------------------------------------------------
    //  FUNCTIONALITY
    // ----------------------------------------------------------------------------------------

    public void SetRank(int rank)
    {
        // Badge width is the text's preferred width plus 1.8 times the text's x offset. Example: a
        // preferred width of 50 for "#7" with an offset of 10 gives 50 + 18 = 68; the height is
        // unchanged.
        _rankText.text = "#" + rank;
        Vector2 rankTextValues = _rankText.GetPreferredValues(_rankText.text);
        rankTextValues.x += (_rankTextTransform.anchoredPosition.x * 1.8f);
        _rankContainerTransform.sizeDelta = new Vector2(rankTextValues.x, _rankContainerTransform.sizeDelta.y);
    }

    private void SetEventCashColor()
    {
        // With no event data, or no cash alternative currency in it, this logs a warning and
        // leaves the cash colour unchanged.
        if (DataManager.instance.eventData == null)
        {
            Debug.LogWarning("Could not retrieve cash color for leaderboard type '" + _parent.type + "' as there was no eventData in DataManager.");
            return;
        }

        EventData.AltCurrencyData eventAltCurrency = DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Cash);
        if (eventAltCurrency == null)
        {
            Debug.LogWarning("Could not retrieve cash color for leaderboard type '" + _parent.type + "' as no altCurrency was found in eventData.");
            return;
        }

        _cashText.color = eventAltCurrency.hudTextColor;
    }

    public void ShowLoadingDisplay()
    {
        _panelButton.enabled = false;
        _profilePicture.enabled = false;

        _loadingAnimator.gameObject.SetActive(true);

        _rankContainer.SetActive(false);
        _nameRectTransform.anchoredPosition = new Vector2(_nameRectTransform.anchoredPosition.x, _namePosYForSeasons);
        _nameText.text = DataManager.instance.facebookFriendsConfigurationData.friendsPanelLoading.GetLocalized();
        _resultsContainer.SetActive(false);
    }

    public void UpdateDisplays()
    {
        _nameText.text = _friendData.facebookProfile.name;

        // Only UserFooter rows get an enabled button and animator; every other kind is not
        // clickable.
        bool isBanner = (_panelType == Type.UserFooter);
        _panelButton.enabled = isBanner;
        _panelButtonAnimator.enabled = isBanner;

        if (_panelType == Type.FriendList)
        {
            _panelBG.sprite = _friendPanelBG.asset;
            _nameText.color = Color.black;
        }
        else
        {
            _panelBG.sprite = _userPanelBG.asset;
            _nameText.color = Color.white;
        }

        if (_panelType == Type.UserHeader || _panelType == Type.UserFooter)
        {
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, _heightWhenPinned);
        }
        else
        {
            _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, _heightInList);
        }

        // Turns the results back on after ShowLoadingDisplay hid them.
        _resultsContainer.SetActive(true);

        // Content depends on the parent dialog's type, not the row kind; any type other than
        // Season, Event or EventResults throws NotImplementedException.
        switch (_parent.type)
        {
            case FacebookFriendsDialog.Type.Season:
                _rankContainer.SetActive(false);
                _nameRectTransform.anchoredPosition = new Vector2(_nameRectTransform.anchoredPosition.x, _namePosYForSeasons);
                _seasonText.text = GetSeasonLocalization(_friendData.userData.seasonIndex);
                _cashText.gameObject.SetActive(false);
            break;
            case FacebookFriendsDialog.Type.Event:
                _rankContainer.SetActive(true);
                _nameRectTransform.anchoredPosition = new Vector2(_nameRectTransform.anchoredPosition.x, _namePosYForEvents);
                _seasonText.gameObject.SetActive(false);
                _cashText.text = FormattingUtilities.GetFormattedNumber(GetCurrentEventCash(), true, true, 2, true);
                SetEventCashColor();
            break;
            case FacebookFriendsDialog.Type.EventResults:
                _rankContainer.SetActive(true);
                _nameRectTransform.anchoredPosition = new Vector2(_nameRectTransform.anchoredPosition.x, _namePosYForEvents);
                _seasonText.gameObject.SetActive(false);
                // User rows (header, footer and UserList) pass true as forceUserCurrent; friend
                // rows pass false.
                bool forceUserCurrent = (_panelType != Type.FriendList);
                double currentCash = _friendData.userData.GetFinalEventCash(forceUserCurrent);
                _cashText.text = FormattingUtilities.GetFormattedNumber(currentCash, true, true, 2, true);
                SetEventCashColor();
            break;

            default: throw new System.NotImplementedException();
        }
    }

    public double GetCurrentEventCash()
    {
        // Friend rows read the friend's current event cash; every other kind ignores _friendData
        // and returns the local user's lifetime cash earned from its event progress.
        if (_panelType == Type.FriendList)
        {
            return _friendData.userData.GetCurrentEventCash();
        }
        else
        {
            return UserData.current.eventUserDataProgress.lifeTimeCashEarned;
        }
    }
}
