using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using SoltaVex.Core;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Services.Mentor;

/// <summary>
/// Values are fixed at construction; setters are private.
/// </summary>
public class NewsData
{
	public NewsData(int id, bool forceView, string imageUrl, string text, string buttonText, string buttonUrl)
	{
		this.id = id;
		this.forceView = forceView;
		this.imageUrl = imageUrl;
		this.text = text;
		this.buttonText = buttonText;
		this.buttonUrl = buttonUrl;
	}

	public int id { get; private set; }
	public bool forceView { get; private set; }
	public string imageUrl { get; private set; }
	public string text { get; private set; }
	public string buttonText { get; private set; }
	public string buttonUrl { get; private set; }
}
public class NewsService : ServiceBase
{
	public enum OpenNewsSource
	{
		forced,
		manual
	}

	public const string MENTOR_EVENT_OPEN_NEWS = "openNews";
	public const string MENTOR_EVENT_VIEW_NEWS = "viewNews";
	public const string MENTOR_EVENT_CLOSE_NEWS = "closeNews";
	public const string MENTOR_EVENT_NO_NEWS_ID = "none";
	public const string MENTOR_EVENT_CLICK_URL = "visitNewsPage";

	private const string NEWS_KEY = "news";
	private const string NEWS_ID_KEY = "newsId";
	private const string NEWS_FORCE_VIEW_KEY = "forceView";
	private const string NEWS_IMAGE_URL_KEY = "imageUrl";
	private const string NEWS_TEXT_KEY = "body";
	private const string NEWS_BUTTON_TEXT_KEY = "urlText";
	private const string NEWS_BUTTON_URL_KEY = "url";
	/// <summary>
	/// Sits below any real id, so the first parsed item always becomes the latest.
	/// </summary>
	private const int DEFAULT_LATEST_SEEN_NEWS_ID = -1;

	private static NewsService _instance;

	private List<NewsData> _news;
	private int _latestNewsId = DEFAULT_LATEST_SEEN_NEWS_ID;
	private ShowForcedNewsDialogRequest _showForcedNewsDialogRequest = new ShowForcedNewsDialogRequest();
	
	private bool _waitingOnServerResponse;
	private Action _downloadNewsComplete;
	private Action _downloadNewsError;

	public event Action onNewsUpdated;

	public static NewsService instance { get { return _instance; } }
	public List<NewsData> news { get { return _news; } }
	public bool hasNews { get { return _news != null && _news.Count > 0; } }
	/// <summary>
	/// Checks only the highest id. News counts as seen once the latest item is marked, even if
	/// older items never were.
	/// </summary>
	public bool hasUnseenNews { get { return hasNews && !UserData.current.HasSeenNews(_latestNewsId);  } }

	// initialization

	private void Awake()
	{
		// The last NewsService to wake becomes the instance.
		_instance = this;
	}

	private void OnDestroy()
	{
		if(BaseGameController.instance != null)
		{
			// Guards against the game controller being destroyed first.
			BaseGameController.instance.onApplicationPause -= HandleApplicationPause;
		}
	}

	public override void Initialize()
	{
		base.Initialize();

		BaseGameController.instance.onApplicationPause += HandleApplicationPause;
	}

	private void HandleApplicationPause(bool paused)
	{
		// process once when resuming.
		// if already resumed (initialize complete), auto process as the game resumes. 
		if(!paused && BaseGameController.instance != null && BaseGameController.instance.isInitialized)
		{
			// Dropping the cache forces the following GetNews to download fresh news instead of
			// returning the old list.
			ClearCache();
			GetNewsAndShowForced();
		}
	}

	// news service

	/// <summary>
	/// try to get the latest news and call the complete callback.
	/// if fails, call the error callback.
	/// </summary>
	/// <param name="onComplete"></param>
	/// <param name="onError"></param>
	public void GetNews(Action onComplete, Action onError)
	{
		// A null _news means not loaded or cleared. An empty list counts as loaded, so an empty
		// response is not fetched again until ClearCache.
		if (_news == null)
		{
			DownloadNews(onComplete, onError);
		}
		else if (onComplete != null)
		{
			onComplete();
		}
	}

	/// <summary>
	/// Mark the given news data as seen
	/// </summary>
	/// <param name="newsData">news data model</param>
	public void MarkNewsAsSeen(NewsData newsData)
	{
		if (newsData != null)
		{
			int newsId = newsData.id;
			UserData.current.MarkNewsAsSeen(newsId);
		}
	}

	/// <summary>
	/// clear any cached news data.
	/// </summary>
	public void ClearCache()
	{
		if(_news != null)
		{
			_news.Clear();
			_news = null;
		}

		// Resetting this lets the next parse compute the latest id from the new list alone.
		_latestNewsId = DEFAULT_LATEST_SEEN_NEWS_ID;
	}

	// news setup

	private void DownloadNews(Action onComplete, Action onError)
	{
		// queue up subsequent calls
		if (!_waitingOnServerResponse)
		{
			// Only one request is in flight at a time; later callers are merged into the pending
			// callbacks below.
			_waitingOnServerResponse = true;

			// Only update the callback actions for the first call
			if (onComplete != null) { _downloadNewsComplete += onComplete; }
			if (onError != null) { _downloadNewsError += onError; }

			// Make the backend call...
			BackendServiceCallManager.instance.GetNews(delegate (JsonData data) {
				// Cleared before any callback runs, so a callback can start a new download.
				_waitingOnServerResponse = false;

				// Try to get data and call the callback
				try
				{
					// parse news data form gamestate
					_news = ParseNews(data);

					// call for the first response, which already incremented the Actions
					if (_downloadNewsComplete != null) { _downloadNewsComplete(); }
					// call subscribers
					if (onNewsUpdated != null) { onNewsUpdated(); }
				}
				catch (Exception ex)
				{
					// On a parse failure the error callbacks run and onNewsUpdated is not raised.
					// _news keeps its prior value because the assignment never happens.
					Debug.LogErrorFormat("There was an error parsing News\n{0}", ex);

					// call for the first response, which already incremented the Actions
					if (_downloadNewsError != null) { _downloadNewsError(); }
				}

				// Reset the delegates
				_downloadNewsComplete = null;
				// Both lists are cleared after either outcome, so each waiting callback runs at
				// most once.
				_downloadNewsError = null;

			}, delegate (BackendError error) {
				_waitingOnServerResponse = false;

				Debug.LogWarningFormat("Error loading News.\n{0}", error);

				// call for the first response, which already incremented the Actions
				if (_downloadNewsError != null) { _downloadNewsError(); }

				// Reset the delegates
				_downloadNewsComplete = null;
				_downloadNewsError = null;
			});
		}
		else
		{
			// Remove any actions from the delegates to prevent duplicate callbacks
			if (onComplete != null) { _downloadNewsComplete -= onComplete; _downloadNewsComplete += onComplete; }
			// Removing before adding keeps a delegate that is already queued from being invoked
			// twice.
			if (onError != null) { _downloadNewsError -= onError; _downloadNewsError += onError; }
		}
	}
	/// <summary>
	/// A missing "news" key, a non-array value or an empty array yields an empty list. Any entry
	/// with a missing or mistyped field throws and aborts the whole list.
	/// </summary>
	private List<NewsData> ParseNews(JsonData data)
	{
		List<NewsData> news = new List<NewsData>();

		// get news data
		if (data.Keys.Contains(NEWS_KEY))
		{
			JsonData newsArray = data[NEWS_KEY];
			if (newsArray.IsArray && newsArray.Count > 0)
			{
				// setup news data
				for (int i = 0; i < newsArray.Count; i++)
				{
					// id
					JsonData value = newsArray[i][NEWS_ID_KEY];
					int id;
					// Ids may arrive as JSON numbers or numeric strings; any other string makes
					// int.Parse throw.
					if (value.IsNatural)
					{
						id = (int)value.GetNatural();
					}
					else
					{
						id = int.Parse(value.GetString());
					}

					// forceView
					bool forceView = newsArray[i][NEWS_FORCE_VIEW_KEY].GetBoolean();

					// image url
					string imageUrl = newsArray[i][NEWS_IMAGE_URL_KEY].GetString();

					// text
					string text = newsArray[i][NEWS_TEXT_KEY].GetString();

					// button text
					string buttonText = newsArray[i][NEWS_BUTTON_TEXT_KEY].GetString();

					// button url
					string buttonUrl = newsArray[i][NEWS_BUTTON_URL_KEY].GetString();

					NewsData newsData = new NewsData(id, forceView, imageUrl, text, buttonText, buttonUrl);
					news.Add(newsData);

					// Keeps a running maximum, so ids 3, 7 and 5 leave 7.
					_latestNewsId = Mathf.Max(_latestNewsId, newsData.id);
				}
			}
		}

		return news;
	}

	// ui

	public void GetNewsAndShowForced(Action onComplete = null)
	{
		// On error the caller's onComplete still runs, but no forced news is attempted.
		GetNews(
			onComplete: () =>
			{
				TryShowForcedNews(onComplete);
			},
			onError: onComplete
		);
	}
	private void TryShowForcedNews(Action onComplete)
	{
		_showForcedNewsDialogRequest.StartRequest(onComplete);
	}

	/// <summary>
	/// Shows the news dialog.
	/// </summary>
	public void ShowNewsDialog(OpenNewsSource openNewsSource, Action onClose = null, NewsData openToNewsData = null)
	{
		// The open event is sent before the dialog loads; the enum name "forced" or "manual" is
		// the value reported.
		Mentor.Instance.SendEvent(new TPBActionEvent(MENTOR_EVENT_OPEN_NEWS, openNewsSource.ToString()));

		ScreenManager.instance.ShowDialogAsync<NewsDialog>("NewsDialog", true, false, (NewsDialog dialog) =>
		{
			if(onClose != null)
			{
				// The forced-news request passes CompleteRequest here, so it finishes only when
				// this dialog closes.
				dialog.onClosed += delegate (DialogBase closedDialog)
				{
					onClose();
				};
			}

			dialog.Setup(openToNewsData);
		});
	}

	// show forced news dialog request
	// this one is a little special because it needs to wait for 
	// other dialogs to be closed before becoming active
	// if an other dialog shows before this one, cancel
	private class ShowForcedNewsDialogRequest
	{
		[NonSerialized]
		private Coroutine _coroutine;

		private Action _onComplete;

		private NewsData _newsData;

		private bool _canMakeRequest
		{
			get
			{
				// only make request when there is not an active request & season requirement is met
				bool canMakeRequest = false;
				// A request stays active until CompleteRequest clears _coroutine.
				bool hasActiveRequest = _coroutine != null;
				if (!hasActiveRequest)
				{
					int season = UserData.current.permanentSeasonNumber;
					// Forced news is shown only from the configured minimum season onward.
					bool meetsSeasonRequirement = season >= DataManager.instance.coreConfigurationData.newsForceViewMinimumSeason;
					canMakeRequest = meetsSeasonRequirement && NewsService.instance.hasUnseenNews;
				}
				return canMakeRequest;
			}
		}
		/// <summary>
		/// Every path reaches CompleteRequest: at once when no request can be made or no forced
		/// item is unseen, otherwise after the dialog closes.
		/// </summary>
		public void StartRequest(Action onComplete)
		{
			// a second request completes at once and leaves the active one and its callback alone
			if (_coroutine != null)
			{
				if (onComplete != null)
				{
					onComplete();
				}
				return;
			}
			// save callback
			_onComplete = onComplete;
			if (_canMakeRequest)
			{
				// parse a news service's news data to find forced news
				NewsData newsToShow = null;
				// Only the first unseen forced item in server order is shown per request.
				foreach (NewsData data in NewsService.instance.news)
				{
					if (data.forceView && !UserData.current.HasSeenNews(data.id))
					{
						newsToShow = data;
						break;
					}
				}

				if (newsToShow != null)
				{
					_newsData = newsToShow;
					_coroutine = TaskManager.CreateTask(DelayedShowNewsDialog()).Start();
				}
				else
				{
					// no forced, therefore compelte immediately
					CompleteRequest();
				}
			}
			else
			{
				// complete without requesting
				CompleteRequest();
			}

		}
		IEnumerator DelayedShowNewsDialog()
		{
			// wait until the dialog state is safe
			yield return new WaitUntil(ScreenManager.instance.IsSafeToShowDialog);
			// Checked again after waiting, because the item may have been marked seen meanwhile,
			// for example through a manual open.
			bool isNewsStillUnseen = (_newsData != null && !UserData.current.HasSeenNews(_newsData.id));
			if (isNewsStillUnseen)
			{
				NewsService.instance.ShowNewsDialog(OpenNewsSource.forced, CompleteRequest, _newsData);
			}
			else
			{
				CompleteRequest();
			}
		}
		/// <summary>
		/// Resets all state, so _canMakeRequest allows the next request.
		/// </summary>
		private void CompleteRequest()
		{
			if(_onComplete != null)
			{
				_onComplete();
			}
			_onComplete = null;

			_newsData = null;

			_coroutine = null;
		}
	}
}
