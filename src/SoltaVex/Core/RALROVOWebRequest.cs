using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace SoltaVex.Core
{
	/// <summary>
	/// A web request that repeats itself. An attempt that fails to reach the server, or that takes
	/// longer than the timeout, is tried again after the retry delay, up to maxRetries more times.
	/// An answer from the server, even an HTTP error, ends the sending. The results are those of the
	/// last attempt.
	/// </summary>
	public class RALROVOWebRequest : IDisposable
	{
		private RALROVOWebRequestParams _params;
		private WWWForm _form;
		private UnityWebRequest _request;
		private bool _didTimeOut;
		private int _attempts;

		public RALROVOWebRequest(RALROVOWebRequestParams requestParams, WWWForm form = null)
		{
			_params = requestParams;
			_form = form;
		}

		/// <summary>
		/// Null when the last attempt got an answer without an error.
		/// </summary>
		public string error
		{
			get
			{
				if (_didTimeOut)
				{
					return "Request timeout";
				}
				return _request != null ? _request.error : null;
			}
		}

		public bool isError
		{
			get { return _request == null || _request.isNetworkError || _request.isHttpError; }
		}

		public bool didTimeOut
		{
			get { return _didTimeOut; }
		}

		public bool isDone
		{
			get { return _request != null && (_request.isDone || _didTimeOut); }
		}

		public long responseCode
		{
			get { return _request != null ? _request.responseCode : 0; }
		}

		/// <summary>
		/// Number of attempts made so far.
		/// </summary>
		public int attempts
		{
			get { return _attempts; }
		}

		public DownloadHandler downloadHandler
		{
			get { return _request != null ? _request.downloadHandler : null; }
		}

		public string GetResponseHeader(string name)
		{
			return _request != null ? _request.GetResponseHeader(name) : null;
		}

		/// <summary>
		/// Sends the request; the returned coroutine ends when the last attempt has ended, after
		/// onComplete has run. createDownloadHandler makes the download handler for each attempt.
		/// </summary>
		public Coroutine Send(Action<RALROVOWebRequest> onComplete = null, Func<DownloadHandler> createDownloadHandler = null)
		{
			return TaskManager.CreateTask(SendCoroutine(onComplete, createDownloadHandler)).Start();
		}

		private IEnumerator SendCoroutine(Action<RALROVOWebRequest> onComplete, Func<DownloadHandler> createDownloadHandler)
		{
			while (true)
			{
				if (_request != null)
				{
					_request.Dispose();
				}
				_didTimeOut = false;
				_attempts++;

				_request = CreateRequest(createDownloadHandler);
				_request.SendWebRequest();

				float start = Time.realtimeSinceStartup;
				while (!_request.isDone)
				{
					if (_params.timeout > 0f && Time.realtimeSinceStartup - start > _params.timeout)
					{
						_didTimeOut = true;
						_request.Abort();
						break;
					}
					yield return null;
				}

				bool failedToConnect = _didTimeOut || _request.isNetworkError;
				if (!failedToConnect || _attempts > _params.maxRetries)
				{
					break;
				}

				if (_params.retryDelay > 0f)
				{
					yield return new WaitForSecondsRealtime(_params.retryDelay);
				}
			}

			if (onComplete != null)
			{
				onComplete(this);
			}
		}

		private UnityWebRequest CreateRequest(Func<DownloadHandler> createDownloadHandler)
		{
			UnityWebRequest request;
			if (_form != null)
			{
				request = UnityWebRequest.Post(_params.url, _form);
				request.method = _params.verb;
			}
			else
			{
				request = new UnityWebRequest(_params.url, _params.verb);
			}

			if (createDownloadHandler != null)
			{
				request.downloadHandler = createDownloadHandler();
			}
			else if (request.downloadHandler == null)
			{
				request.downloadHandler = new DownloadHandlerBuffer();
			}

			if (_params.timeout > 0f)
			{
				request.timeout = Mathf.CeilToInt(_params.timeout);
			}
			return request;
		}

		public void Dispose()
		{
			if (_request != null)
			{
				_request.Dispose();
			}
		}
	}
}
