/*
 * Manages Facebook login, profile lookup and friend-list loading as a scene service reached
 * through a static instance set in Awake. Login goes through RequestLogIn, which prompts
 * first-time players and grants a one-time currency reward before finishing through ForceLogIn's
 * callback chain. Profile and friend requests each run in a coroutine guarded by a field, so a
 * second call while one runs does nothing and its callbacks never fire. The friends coroutine
 * first waits for the profile request, then pages through /me/friends using
 * FacebookFriendPaginator and RequestFriendsPage. Profile and friend results stay cached until
 * ClearCachedData or LogOut resets them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Facebook.Unity;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.Localization;
using SoltaVex.Core;
using Debug = SoltaVex.Core.Debug;

public class FacebookConnectService : ServiceBase {
    public const string PERMISSION_PUBLIC_PROFILE = "public_profile";
    public const string PERMISSION_EMAIL = "email";
    public const string PERMISSION_USER_FRIENDS = "user_friends";
    public const string PERMISSION_PUBLISH_ACTIONS = "publish_actions";

    /// <summary>
    /// Sent as the "limit" field of every friends Graph request, so a friend list longer than this
    /// arrives over several pages.
    /// </summary>
    public const int FRIENDS_USER_DATA_REQUEST_LIMIT = 200;

    /// <summary>
    /// Selects which stored paging URL GetUrl returns; LoadFacebookFriends only ever moves in the
    /// Next direction.
    /// </summary>
    public enum PageDirection { Next = 0, Prev = 1 }

    /// <summary>
    /// Static and shared across instances; it is set just before a login request and cleared in the
    /// login result callback. It stops a second login from starting and lets the profile coroutine
    /// wait for a login already in flight.
    /// </summary>
    private static bool _isLoggingIn = false;
    /// <summary>
    /// Holds whichever instance last ran Awake; it is null until then.
    /// </summary>
    private static FacebookConnectService _instance;

    public static FacebookConnectService instance { get { return _instance; } }

    /// <summary>
    /// Raised at the end of every successful ForceLogIn flow, after the caller's own onComplete; it
    /// is not raised when RequestLogIn finds the player already logged in.
    /// </summary>
    [HideInInspector]
    public Action onLoggedIn;

    /// <summary>
    /// Raised by LogOut after the cached profile and friends have been cleared.
    /// </summary>
    [HideInInspector]
    public Action onLoggedOut;

    //Logged in user's data
    private FacebookProfileData _userProfileData;
    /// <summary>
    /// Null until the /me request succeeds, and reset to null by ClearCachedData; both coroutines
    /// poll it to detect that the profile step is done.
    /// </summary>
    public FacebookProfileData userProfileData  { get { return _userProfileData; } }

    /// <summary>
    /// Null means not loaded; once loaded, later friend requests return this cached list without
    /// querying Facebook again.
    /// </summary>
    private List<FacebookProfileData> _friendsProfileData;

    #region Service Implementation 

    /// <summary>
    /// Non-null while a profile request runs; it serves as a re-entry guard and lets the friends
    /// coroutine wait its turn.
    /// </summary>
    private Coroutine _requestFacebookProfileCoroutine;
    private Coroutine _requestFacebookFriendsCoroutine;

    /// <summary>
    /// Removing the handler before adding it keeps it registered only once, however many times
    /// Setup is called.
    /// </summary>
    public void Setup() {
        // Subscribe to BaseGameController's OnApplicationPause callback
        BaseGameController.instance.onApplicationPause -= OnApplicationPause;
        BaseGameController.instance.onApplicationPause += OnApplicationPause;
    }

    private void Awake() {
        _instance = this;
    }

    private void OnApplicationPause (bool pause) {
        //Refreshes Facebook token when coming back into game if already logged in
        if (!pause && FB.IsInitialized && FB.IsLoggedIn) {
            FB.Mobile.RefreshCurrentAccessToken();
        }
    }

    #endregion

    #region Facebook Friends API.

    #region Game Actions

    /// <summary>
    /// Starts the friends coroutine unless one is already running; in that case the call does
    /// nothing and neither callback is invoked.
    /// </summary>
    public void RequestFacebookFriends(
        Action<List<FacebookProfileData>> onComplete,
        Action<FacebookConnectServiceError> onError) {

        if (_requestFacebookFriendsCoroutine == null) {
            _requestFacebookFriendsCoroutine = StartCoroutine(
                RequestFacebookFriendsCoroutine(
                    onComplete,
                    onError));
        }
    }

    /// <summary>
    /// Waits for any running profile request, starts a new one, and waits until a profile is cached
    /// or an error is recorded. Only then does it load friends, and only if none are cached. It
    /// finally reports exactly one outcome: onError with the first recorded error, or onComplete
    /// with the cached list.
    /// </summary>
    private IEnumerator RequestFacebookFriendsCoroutine(
        Action<List<FacebookProfileData>> onComplete,
        Action<FacebookConnectServiceError> onError) {
        //Wait a frame to make sure user profile is cleared
        yield return 0;

        // Shared with the lambdas below, which record a failure from the profile step or the
        // friends step.
        FacebookConnectServiceError serviceError = null;
        bool hasError = false;

        yield return new WaitUntil(() => {
            return _requestFacebookProfileCoroutine == null;
        });

        // The success callback is empty because completion is detected by polling _userProfileData
        // in the next wait.
        RequestUsersFacebookProfile(
            profile => { },
            loginError => {
                hasError = true;
                serviceError = loginError;
            });

        //Wait for User profile Data request process to Complete
        yield return new WaitUntil(() => {
            return _userProfileData != null || hasError;
        });

        //Load friends after user profile data is complete and if it's null
        if (_friendsProfileData == null &&
            !hasError) {

            // Nested coroutine; this one resumes only after the last page has loaded or a paging
            // or permission error was reported.
            yield return LoadFacebookFriends(
                error => {
                    serviceError = error;
                    hasError = true;
                });
        }

        if (hasError) {
            Debug.LogError("[FacebookConnectService] Error loading facebook friends.");

            onError(serviceError);
        }
        else {
            onComplete(_friendsProfileData);
        }

        // Clearing the guard last lets the next RequestFacebookFriends call start a fresh run.
        _requestFacebookFriendsCoroutine = null;
    }

    /// <summary>
    /// Without user_friends permission it reports MissingUserFriendsPermission and leaves the cache
    /// null. Otherwise it builds a new list and fetches pages until the paginator has no next URL
    /// or a page fails.
    /// </summary>
    private IEnumerator LoadFacebookFriends(
        Action<FacebookConnectServiceError> onError) {

        if (FacebookConnectUtils.HasPermission(PERMISSION_USER_FRIENDS)) {
            // A fresh list collects the merged pages; a paging error sets it back to null, so a
            // later request starts again from the first page.
            _friendsProfileData = new List<FacebookProfileData>();

            var paginator = new FacebookFriendPaginator();
            var hasError = false;
            paginator.OnPageLoadedError += () => {
                hasError = true;
                _friendsProfileData = null;

                var error = new FacebookConnectServiceError(
                    "Error loading page of facebook friends.",
                    FacebookConnectServiceError.FacebookConnectError.PagingError);

                onError(error);
            };

            // For example, with three pages the first request goes to /me/friends, the next two
            // follow the returned next URLs, and the loop ends once the third page comes back
            // without a next URL.
            do {
                // The first call is accepted because a newly constructed paginator holds a start
                // page (no URLs, no list).
                paginator.MoveNext();

                // MoveNext only starts an asynchronous Graph call; waiting for IsPaginating to
                // turn false ensures Current holds the newly loaded page.
                yield return new WaitUntil(() => {
                    return !paginator.IsPaginating;
                });

                if (hasError) {
                    break;
                }

                paginator.Current.ForEach(
                    newProfileData => {
                        // Entries are matched by appId, so a friend repeated across pages is added
                        // only once; the linear search makes merging quadratic in the friend
                        // count.
                        var existingData = _friendsProfileData.Find(
                            profileData => { return profileData.appId == newProfileData.appId; });

                        if (existingData == null) {
                            _friendsProfileData.Add(newProfileData);
                        }
                    });
            } while (paginator.HasNext() && !hasError);
        }
        else if (onError != null) {
            var error = new FacebookConnectServiceError(
                "Missing friends permissions",
                FacebookConnectServiceError.FacebookConnectError.MissingUserFriendsPermission);

            onError(error);
        }
    }

    #endregion

    #region Facebook Friend Request Structures

    /// <summary>
    /// One page of friends plus its paging URLs. The default value, with both URLs null and no
    /// list, marks the start state before anything has loaded.
    /// </summary>
    private struct FacebookFriendsPage {
        public string nextUrl;
        public string prevUrl;
        public List<FacebookProfileData> friends;

        public FacebookFriendsPage(string nextUrl, string prevUrl, List<FacebookProfileData> friends) {
            this.nextUrl = nextUrl;
            this.prevUrl = prevUrl;
            this.friends = friends;
        }

        public bool HasNext { get { return !string.IsNullOrEmpty(nextUrl); } }
        public bool HasPrev { get { return !string.IsNullOrEmpty(prevUrl); } }
        public bool IsStartPage {
            get {
                bool isIt = true;

                isIt &= string.IsNullOrEmpty(nextUrl);
                isIt &= string.IsNullOrEmpty(prevUrl);
                // A loaded page always has a list, so a single-page result with no paging links is
                // not mistaken for the start page, and MoveNext will not request it again.
                isIt &= friends == null;

                return isIt;
            }
        }

        /// <summary>
        /// Any direction other than Next yields the previous URL.
        /// </summary>
        public string GetUrl(PageDirection pageDirection) {
            if (pageDirection == PageDirection.Next) {
                return nextUrl;
            }

            return prevUrl;
        }

        public override string ToString() {
            if (friends == null) {
                return
                    string.Format(
                        "FacebookFriendsPage  nextUrl[{0}] prevUrl[{1}] friends[none]",
                        nextUrl,
                        prevUrl);
            }

            return
                string.Format(
                    "FacebookFriendsPage  nextUrl[{0}] prevUrl[{1}] friends[{2}]",
                    nextUrl,
                    prevUrl,
                    friends.Count);
        }
    }

    /// <summary>
    /// Moves through friend pages one request at a time; MoveNext and MovePrev refuse to start a
    /// request while another is outstanding. The stored page is replaced only on success, so after
    /// an error Current still returns the last page that loaded.
    /// </summary>
    public class FacebookFriendPaginator {
        public event Action OnPageLoaded;
        public event Action OnPageLoadedError;

        private FacebookFriendsPage _page;
        private RequestFriendsPage  _currentPageRequest;

        public FacebookFriendPaginator() {

        }

        public bool IsPaginating { get { return _currentPageRequest != null; }}
        public List<FacebookProfileData> Current { get { return _page.friends; } }

        /// <summary>
        /// Returns to the start state, so the next MoveNext requests /me/friends again.
        /// </summary>
        public void Reset() {
            _page = new FacebookFriendsPage();
        }

        public bool MovePrev() {
            bool canMovePrev = !IsPaginating;

            canMovePrev &= _page.HasPrev;

            if (canMovePrev) {
                _currentPageRequest = new RequestFriendsPage(
                    PageDirection.Prev,
                    _page,
                    OnNewPageLoaded,
                    OnError);

                _currentPageRequest.Execute();
            }

            return canMovePrev;
        }

        /// <summary>
        /// Returns false when a request is pending, or when the current page is neither the start
        /// page nor has a next URL; from the start state it fetches the first page.
        /// </summary>
        public bool MoveNext() {
            bool canMoveNext = !IsPaginating;

            canMoveNext &= _page.HasNext || _page.IsStartPage;

            if (canMoveNext) {
                _currentPageRequest = new RequestFriendsPage(
                    PageDirection.Next, 
                    _page, 
                    OnNewPageLoaded, 
                    OnError);

                _currentPageRequest.Execute();
            }

            return canMoveNext;
        }

        public bool HasNext() {
            return _page.HasNext;
        }

        public bool HasPrev() {
            return _page.HasPrev;
        }

        /// <summary>
        /// The request is cleared before the event is raised, so handlers already see IsPaginating
        /// as false and can move again at once.
        /// </summary>
        private void OnNewPageLoaded(FacebookFriendsPage page) {
            _page = page;
            _currentPageRequest = null;

            if (OnPageLoaded != null) {
                OnPageLoaded();
            }
        }

        private void OnError() {
            _currentPageRequest = null;

            if (OnPageLoadedError != null) {
                OnPageLoadedError();
            }
        }
    }

    /// <summary>
    /// Performs one Graph call for one page and reports either the parsed page or a bare error
    /// through its callbacks. It keeps its own copy of the starting page, because the struct is
    /// passed by value.
    /// </summary>
    private class RequestFriendsPage {

        //Process Objects
        private Action<FacebookFriendsPage> _onComplete;
        private Action _onError;

        private FacebookFriendsPage _currentPage;
        private PageDirection       _pageDirection;

        public RequestFriendsPage(
            PageDirection pageDirection,
            FacebookFriendsPage currentPage,
            Action<FacebookFriendsPage> onComplete,
            Action onError
            ) {

            _onComplete = onComplete;
            _onError = onError;
            _currentPage = currentPage;
            _pageDirection = pageDirection;
        }

        public void Execute() {
            // A start-state page always triggers /me/friends whatever the direction; otherwise the
            // stored URL for the requested direction is followed.
            if (_currentPage.IsStartPage) {
                RequestStartFacebookFriends();
            }
            else {
                RequestFacebookFriends();
            }
        }

        private void RequestStartFacebookFriends() {
            string query = "/me/friends";

            MakeQuery(query);
        }

        /// <summary>
        /// Paging links are full URLs; removing the API root leaves the path and query string,
        /// which are passed to FB.API as the endpoint.
        /// </summary>
        private void RequestFacebookFriends() {
            string url = _currentPage.GetUrl(_pageDirection);
            string endpoint = url.Replace(FacebookConnectUtils.API_ROOT, string.Empty);

            MakeQuery(endpoint);
        }

        /// <summary>
        /// Each page asks for id, name and picture details with the configured page-size limit; the
        /// user's own /me query requests the same field list.
        /// </summary>
        private void MakeQuery(string query) {
            
            var formData = new Dictionary<string, string>();
            formData.Add("fields", "id,name,picture{url,is_silhouette,width,height}");
            formData.Add("limit", FRIENDS_USER_DATA_REQUEST_LIMIT.ToString());
            FB.API(query, HttpMethod.GET, OnFriendsRecieved, formData);
        }

        private void OnFriendsRecieved(IGraphResult result) {
            // Any Graph error becomes a bare error callback, which the paginator and
            // LoadFacebookFriends turn into a PagingError.
            if (FacebookConnectUtils.GraphResultHasErrors(result)) {
                _onError();

                return;
            }

            ProcessFriendsFacebookProfiles(result);
        }

        /// <summary>
        /// Builds a page from the "data" array and the optional "paging" links. A missing link
        /// stays an empty string, so HasNext or HasPrev is false, and a last page without a next
        /// link ends the loading loop.
        /// </summary>
        private void ProcessFriendsFacebookProfiles(IGraphResult result) {
            var newProfiles = new List<FacebookProfileData>();
            string nextUrl = string.Empty;
            string prevUrl = string.Empty;

            //Process Facebook User Data and place into List
            var friendsProfileData = result.ResultDictionary["data"] as IList<object>;

            for (int i=0 ; i< friendsProfileData.Count; i++) {
                var arrayObject = friendsProfileData[i] as IDictionary<string, object>;
                var profileData = FacebookConnectUtils.GetProfileData(arrayObject);

                newProfiles.Add(profileData);
            }

            if (result.ResultDictionary.ContainsKey("paging")) {
                var paginFields = FacebookConnectUtils.GetInnerDictionary(
                    "paging",
                    result.ResultDictionary);

                if (paginFields.ContainsKey("next")) {
                    nextUrl = paginFields["next"].ToString();
                }

                if (paginFields.ContainsKey("prev")) {
                    prevUrl = paginFields["prev"].ToString();
                }
            }

            FacebookFriendsPage page = new FacebookFriendsPage(nextUrl, prevUrl, newProfiles);

            _onComplete(page);
        }
    }

    #endregion

    #endregion

    #region Facebook Login API.
    /// <summary>
    /// Branches on SDK state. If the player is already logged in, it grants the one-time reward
    /// when still owed and otherwise completes. If not logged in and no login is running, returning
    /// players log in directly, while first-timers first see FacebookPromptDialog. When a login is
    /// already in progress, the call returns without invoking either callback.
    /// </summary>
    public void RequestLogIn(
        Action onComplete = null,
        Action<FacebookConnectServiceError> onError = null
        ) {
            
        if (FB.IsInitialized) {

            //Already Logged In
            if (FB.IsLoggedIn) {
                //Player connected Facebook. Provide initial "purchase" for connecting
                if (!UserData.current.facebookConnectState.creditReceived) {
                    // The reward dialog's close ends this path, so onComplete runs only after the
                    // player dismisses it.
                    RewardPlayerConnectedToFacebook(onComplete);

                    return;
                }

                //Complete Process
                if (onComplete != null) {
                    onComplete();

                    return;
                }
            }
            //Normal Log In Process
            else if (!_isLoggingIn) {

                //Sent Login Request. Do Not Prompt Player after the first time.
                if (UserData.current.facebookConnectState.creditReceived) {
                    _isLoggingIn = true;

                    ForceLogIn(onComplete, onError);
                }
                else {
                    //First time connecting to Facebook
                    ScreenManager.instance.ShowDialogAsync<FacebookPromptDialog>(
                        "FacebookPromptDialog",
                        true, false,
                        dialog => {
                        
                            // Closing the prompt reports LoginCanceled. Confirming unsubscribes
                            // this handler first, so a later close of the dialog does not also
                            // report a cancellation.
                            Action<DialogBase> cancel = dialogBase => {
                                if (onError != null) {
                                    var error = new FacebookConnectServiceError(
                                        "Login Canceled",
                                        FacebookConnectServiceError.FacebookConnectError.LoginCanceled);

                                    onError(error);
                                }
                            };

                            dialog.Setup(
                                () => {
                                    dialog.onClosed -= cancel;

                                    _isLoggingIn = true;
                                
                                    ForceLogIn(onComplete, onError);
                                });

                            dialog.onClosed += cancel;
                        }, -1);
                }
            }
        }
        else {
            Debug.LogError("[FacebookConnectService] Error on RequestLogIn. FB not initialized.");

            if (onError != null) {
                var error = new FacebookConnectServiceError(
                    "[FacebookConnectService] Error on RequestLogIn. FB not initialized.",
                    FacebookConnectServiceError.FacebookConnectError.FacebookNotInitialized);

                onError(error);
            }
        }
    }

    /// <summary>
    /// Calls the SDK login with public_profile, email and user_friends read permissions without the
    /// state checks that RequestLogIn makes. It reports the outcome as cancelled, errored, rewarded
    /// or connected.
    /// </summary>
    public void ForceLogIn(
        Action onComplete = null,
        Action<FacebookConnectServiceError> onError = null
        ) {

        /**
         * After login flow is done, a one time reward will be given to the player,
         * "onLoginFlowComplete will fire after the player is given their reward, 
         * or immedaitely after the facebook login
        */
        Action onLoginFlowComplete = () => {
            //End of Flow for Login
            if (onComplete != null) {
                onComplete();
            }
            
            //End of Flow for every log in
            if (onLoggedIn != null) {
                onLoggedIn();    
            }
        };

        var permissions = new List<string>(){ PERMISSION_PUBLIC_PROFILE, PERMISSION_EMAIL, PERMISSION_USER_FRIENDS};

        FB.LogInWithReadPermissions(
            permissions,
            result => {
                // Cleared before any branch, so a cancel or error also allows a new login attempt
                // and releases the profile coroutine's wait on _isLoggingIn.
                _isLoggingIn = false;

                //Cancelled
                if (result.Cancelled) {
                    if (onError != null) {
                        var error = new FacebookConnectServiceError(
                            "Facebook login was cancelled.",
                            FacebookConnectServiceError.FacebookConnectError.LoginCanceled);

                        onError(error);
                    }

                    return;
                }
            
                //Errored
                if (!string.IsNullOrEmpty(result.Error)) {
                    if (onError != null) {
                        var error = new FacebookConnectServiceError(
                            result.Error,
                            FacebookConnectServiceError.FacebookConnectError.FailedLogin);

                        onError(error);
                    }

                    return;
                }

                //Player wasn't given credit for connecting to FB
                if (!UserData.current.facebookConnectState.creditReceived) {
                    // Passing onLoginFlowComplete delays both onComplete and onLoggedIn until the
                    // reward dialog has been closed.
                    RewardPlayerConnectedToFacebook(onLoginFlowComplete);

                    return;
                }

                //Connected
                if (onLoginFlowComplete != null) {
                    onLoginFlowComplete();
                }
            });
    }

    /// <summary>
    /// Grants the configured connect amount of HashCoins, sets the credit flag and shows a success
    /// dialog; onComplete runs when that dialog closes. The message format receives the reward
    /// quantity as {0} and the currency display name as {1}.
    /// </summary>
    private void RewardPlayerConnectedToFacebook(Action onComplete) {
        FacebookConnectCreditData currencyData = new FacebookConnectCreditData(
            DataManager
                .instance
                .facebookFriendsConfigurationData
                .connectCreditAmount);

        var message = string.Format(
            DataManager
                .instance
                .facebookFriendsConfigurationData
                .creditReceivedDialogMessageFormat,
            currencyData.rewardQuantity,
            currencyData.displayName);

        //Send Mentor Event Platform tracking
        Mentor.Instance.SendEvent(new TPBContentModeEvent("facebookConnect"));

        //For some reason this needs to be updated *before* adding currency in order for it to be tracked
        UserData.current.facebookConnectState.creditReceived = true;
        UserData.current.AddCurrency(
            currencyData.rewardCurrency,
            currencyData.rewardQuantity,
            true,
            "Incent",
            "facebook connect",
            "Incent",
            string.Empty,
            currencyData.displayName,
            string.Empty,
            0,
            0,
            UserData.Content.None);

        //Show Facebook connected successfully dialog
        ScreenManager.instance.ShowDialogAsync<PurchaseSuccessfulDialog>(
            "PurchaseSuccessfulDialog",
            true, false,
            dialog => { 

            dialog.Setup(currencyData, message, () => {}, false);

            dialog.onClosed += closedDialog => {
                //End of flow for one time credit reward
                if (onComplete != null) {
                    onComplete();
                }
            };

        }, -1);
    }

    #endregion

    #region Facebook Profile API.
    /// <summary>
    /// Also clears the cached profile and friends, so the next requests query Facebook again.
    /// </summary>
    public void LogOut() {
        FB.LogOut();
        ClearCachedData();

        if (onLoggedOut != null) {
            onLoggedOut();
        }
    }

    /// <summary>
    /// Ignored while a profile request is already running; the caller's callbacks are then never
    /// invoked.
    /// </summary>
    public void RequestUsersFacebookProfile(
        Action<FacebookProfileData> onComplete,
        Action<FacebookConnectServiceError> onError
        ) {
        
        if (_requestFacebookProfileCoroutine == null) {
            _requestFacebookProfileCoroutine = StartCoroutine(
                RequestFacebookProfileCoroutine(onComplete, onError));
        }
    }

    /// <summary>
    /// If no profile is cached, it waits out any login, runs RequestLogIn and, on success with
    /// public_profile permission, queries /me. In every case it then polls until either a profile
    /// or an error exists and reports that one outcome. A cached profile completes it on the first
    /// poll.
    /// </summary>
    private IEnumerator RequestFacebookProfileCoroutine(
        Action<FacebookProfileData> onComplete,
        Action<FacebookConnectServiceError> onError) {

        FacebookConnectServiceError error = null;

        if (_userProfileData == null) {
            yield return new WaitUntil(() => {
                return !_isLoggingIn;
            });

            RequestLogIn(() => {

                //Make query if public_profile permission is active
                if (FacebookConnectUtils.HasPermission(PERMISSION_PUBLIC_PROFILE)) {

                    //We request the "id" under fields for privacy reasons.
                    //Looking at: https://developers.facebook.com/docs/graph-api/reference/user/devicefriends#fields
                    //It says for Public Profile: "Default value: id,name"
                    //However it doesn't return a valid facebook id to us.
                    //Fix is to add "id" explicitly to the list of requested 
                    //fields. TLDR; We don't care about the "real" id that Facebook gives us
                    //We use "appId" -> facebook App ID
                    string query = "/me";
                    Dictionary<string, string> formData = new Dictionary<string, string>();
                    formData.Add("fields", "id,name,picture{url,is_silhouette,width,height}");

                    FB.API(query, HttpMethod.GET, result => {
                        if (FacebookConnectUtils.GraphResultHasErrors(result)) {
                            error = new FacebookConnectServiceError(
                                "Failed when requesting user facebook profile.",
                                FacebookConnectServiceError.FacebookConnectError.FailedToRetrieveProfile);
                        }
                        else {
                            // Caching the profile here is what ends the wait below; its app ID is
                            // also stored in the user's connect state.
                            _userProfileData = FacebookConnectUtils.GetProfileData(result.ResultDictionary);
                            UserData.current.facebookConnectState.facebookAppId = _userProfileData.appId;
                        }
                    }, formData);
                } else {
                    error = new FacebookConnectServiceError(
                        "Missing Public Profile Permission",
                        FacebookConnectServiceError.FacebookConnectError.MissingPublicProfilePermission);
                }
            },
            loginError => {
                //Set Error object for login error
                error = loginError;
            });
        }

        //Wait for Request Call to Finish
        yield return new WaitUntil(() => {
            return _userProfileData != null || error != null;
        });
        
        //Either Throw Error Or Complete
        if (error != null) {
            onError(error);
        }
        else {
            onComplete(_userProfileData);
        }

        // Clearing the guard last allows the next RequestUsersFacebookProfile call to start a new
        // run.
        _requestFacebookProfileCoroutine = null;
    }

    #endregion

    #region Virality Actions

    /// <summary>
    /// Builds the invite from configuration; the preview image is optional and passed as null when
    /// its URL setting is empty.
    /// </summary>
    public void AppInvite() {

        var imageUrl = !string.IsNullOrEmpty(DataManager.instance.facebookFriendsConfigurationData.facebookInviteImageURL) 
                        ? new Uri(DataManager.instance.facebookFriendsConfigurationData.facebookInviteImageURL) : null;

        var url = new Uri(DataManager.instance.facebookFriendsConfigurationData.facebookInviteURL);

        FB.Mobile.AppInvite(url, imageUrl, HandleAppInviteResult);
    }

    private void HandleAppInviteResult(IAppInviteResult result) {
        if(result != null) { }
    }

    #endregion

    #region Data Storage.
    /// <summary>
    /// After this, the next profile request goes through login and /me again, and the next friends
    /// request reloads every page.
    /// </summary>
    public void ClearCachedData() {
        _userProfileData = null;

        if (_friendsProfileData != null) {
            _friendsProfileData.Clear();
            _friendsProfileData = null;
        }
    }
    #endregion

    /// <summary>
    /// Describes the connect reward as a free store card: nothing is paid (currency None, price 0),
    /// and the reward is the given amount of HashCoins. The HashCoins name and sprite are read from
    /// DataManager on each access.
    /// </summary>
    private class FacebookConnectCreditData : IStoreCurrencyCardData {
        private double _amount;

        public FacebookConnectCreditData(double amount) {
            _amount = amount;
        }

        public LocalizableString displayName {
            get {
                return DataManager.instance.uiLocalizationSettings.currencyHashCoins;
            }
        }

        public UserData.Currency purchaseCurrency {
            get {
                return UserData.Currency.None;
            }
        }

        public UserData.Currency rewardCurrency {
            get {
                return UserData.Currency.HashCoins;
            }
        }

        public double purchasePrice {
            get {
                return 0;
            }
        }

        public double rewardQuantity {
            get {
                return _amount;
            }
        }

        public Sprite displaySprite {
            get {
                return DataManager
                    .instance
                    .coreConfigurationData
                    .GetCurrencySpriteFromCurrency(UserData.Currency.HashCoins); 
            }
        }

        public string storeProductName {
            get {
                return string.Empty;
            }
        }

        public string dataName {
            get {
                return string.Empty;
            }
        }
    }
}
