/*
 * Downloads remote pictures as sprites, caches them by URL, and merges requests for the same URL
 * into one download. RequestPicture only queues a request. Each frame, Update drains the queue: it
 * answers cache hits, attaches callers to a running download, or starts a new coroutine while
 * fewer than _maxRequests downloads run. When a download ends, the coroutine resolves every
 * waiting request for its URL at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class PictureCacheService : ServiceBase
{
	public class PictureRequest
	{
		public string url;
		public Action<Sprite, string> successCallback;
		public Action errorCallback;

		public PictureRequest(string url, Action<Sprite, string> successCallback, Action errorCallback)
		{
			this.url = url;
			this.successCallback = successCallback;
			this.errorCallback = errorCallback;
		}
		public void Destroy()
		{
			url = null;
			successCallback = null;
			errorCallback = null;
		}
	}

    private static PictureCacheService _instance;	
	
	/// <summary>
	/// A URL mapped to null marks a download in progress; a non-null sprite is a finished cached
	/// picture.
	/// </summary>
	private Dictionary<string,Sprite> _cachedPictures = new Dictionary<string, Sprite>();

	/// <summary>
	/// Requests waiting on each URL, answered and removed together when that URL's download ends.
	/// </summary>
	private Dictionary<string,List<PictureRequest>> _pictureRequestCallbacks = new Dictionary<string, List<PictureRequest>>();

    private bool _initialized;

    private Queue<PictureRequest> _pictureRequestQueue;

    private int _currentRequests = 0;
    private int _maxRequests = 10;

    public static PictureCacheService instance
    {
        get
        {
            return _instance;
        }
    }

	void Awake()
	{
        _instance = this;
    }

    public void ClearCache()
    {
        _cachedPictures.Clear();
    }

	/// <summary>
	/// The queue is created on the first call, so Update does nothing before any picture has been
	/// requested.
	/// </summary>
	public void RequestPicture(string url, Action<Sprite, string> successCallback, Action errorCallback)
    {
        if(!_initialized)
        {
            _pictureRequestQueue = new Queue<PictureRequest>();
            _currentRequests = 0;
            _initialized = true;
        }        

        _pictureRequestQueue.Enqueue(new PictureRequest(url, successCallback, errorCallback));
    }
    
    void Update()
    {
        // Only started downloads count toward _maxRequests. Cache hits and requests joining a
        // running download are drained without limit in the same frame.
        while(_pictureRequestQueue != null && _pictureRequestQueue.Count > 0 && _currentRequests < _maxRequests)
        {
            PictureRequest pictureRequest = _pictureRequestQueue.Dequeue();
            if(IsPictureAvailable(pictureRequest))
            {
                Sprite picture = _cachedPictures[pictureRequest.url];
                pictureRequest.successCallback.Invoke(picture, pictureRequest.url);
                pictureRequest.Destroy();
            }
            else if(IsPictureAlreadyRequested(pictureRequest))
            {
                AddPictureRequestCallback(pictureRequest);
            }
            else
            {
                _currentRequests++;
                // This null placeholder is what makes later requests for the same URL count as
                // already requested.
                _cachedPictures.Add(pictureRequest.url, null);                
                AddPictureRequestCallback(pictureRequest);
                StartCoroutine(PictureWebRequestCoroutine(pictureRequest));
            }
        }
    }

    private IEnumerator PictureWebRequestCoroutine(PictureRequest pictureRequest)
	{
		UnityWebRequest www = UnityWebRequestTexture.GetTexture(pictureRequest.url);
		yield return www.SendWebRequest();
		string pictureUrl = pictureRequest.url;

        // The slot is released before the callbacks run, so Update can start another download on
        // its next pass.
        _currentRequests--;

		// Check for errors
		if(www.isNetworkError || www.isHttpError)
		{
			if(_pictureRequestCallbacks.ContainsKey(pictureUrl))
			{
				List<PictureRequest> pictureWWWCallbackList = _pictureRequestCallbacks[pictureUrl];
				for(int i = 0; i < pictureWWWCallbackList.Count; i++)
				{
					pictureWWWCallbackList[i].errorCallback.Invoke();
				}

				_pictureRequestCallbacks.Remove (pictureUrl);
			}

			// Removing the placeholder lets a later request for this URL start a new download
			// instead of being treated as in progress.
			_cachedPictures.Remove (pictureUrl);			
		}
		else
		{
			Texture2D picture = ((DownloadHandlerTexture)www.downloadHandler).texture;

			// The rect covers the whole texture, and pivot Vector2.zero puts the sprite's origin
			// at its bottom-left corner.
			Sprite avatar = Sprite.Create(picture, new Rect(0f, 0f, picture.width, picture.height), Vector2.zero);

			_cachedPictures[pictureUrl] = avatar;

			if(_pictureRequestCallbacks.ContainsKey(pictureUrl))
			{
				List<PictureRequest> pictureWWWCallbackList = _pictureRequestCallbacks[pictureUrl];
				for(int i = 0; i < pictureWWWCallbackList.Count; i++)
				{
					pictureWWWCallbackList[i].successCallback.Invoke(avatar, pictureUrl);
					pictureWWWCallbackList[i].Destroy();
				}

				_pictureRequestCallbacks.Remove (pictureUrl);
			}
		}
	}

	private bool IsPictureAlreadyRequested(PictureRequest pictureRequest)
	{
		return _cachedPictures.ContainsKey (pictureRequest.url) && _cachedPictures[pictureRequest.url] == null;
	}

	private bool IsPictureAvailable(PictureRequest pictureRequest)
	{
		return _cachedPictures.ContainsKey (pictureRequest.url) && _cachedPictures [pictureRequest.url] != null;
	}

	private void AddPictureRequestCallback(PictureRequest pictureRequest)
	{
		string pictureUrl = pictureRequest.url;

        if (_pictureRequestCallbacks.ContainsKey(pictureUrl))
		{
			_pictureRequestCallbacks[pictureUrl].Add(pictureRequest);
		}
		else
		{
			List<PictureRequest> pictureWWWCallback = new List<PictureRequest>(){pictureRequest};

			_pictureRequestCallbacks.Add(pictureUrl, pictureWWWCallback);
		}
	}
}
