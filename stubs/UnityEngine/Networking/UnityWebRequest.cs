// Stand-in for Unity's UnityWebRequest: real HTTP for http(s) addresses (System.Net.HttpWebRequest on a worker
// thread), a file read for a file path or file:// URL. The result is handed over on the main thread by the
// player loop, where isDone turns true and the UnityWebRequestAsyncOperation completes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbHEAD = "HEAD";
		public const string kHttpVerbPOST = "POST";

		readonly Dictionary<string, string> _requestHeaders = new Dictionary<string, string>();
		Dictionary<string, string> _responseHeaders;
		UnityWebRequestAsyncOperation _operation;
		volatile bool _workerDone;
		volatile HttpWebRequest _http;
		long _expected = -1, _received;
		volatile bool _aborted;
		bool _done, _networkError;
		string _error;

		public UnityWebRequest() { }
		public UnityWebRequest(string url) { this.url = url; }
		public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

		public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(formData.data));
			foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value);
			return r;
		}

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }

		public long responseCode { get; private set; }
		public bool isDone => _done;
		public bool isNetworkError => _done && _networkError;
		public bool isHttpError => _done && !_networkError && responseCode >= 400;
		public string error => _done ? _error : null;

		public float downloadProgress
		{
			get
			{
				if (_done) return 1f;
				long expected = Interlocked.Read(ref _expected);
				return expected > 0 ? Mathf.Clamp01(Interlocked.Read(ref _received) / (float)expected) : 0f;
			}
		}

		public void SetRequestHeader(string name, string value) => _requestHeaders[name] = value;

		public string GetResponseHeader(string name)
		{
			if (_responseHeaders == null) return null;
			foreach (var h in _responseHeaders)
				if (string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)) return h.Value;
			return null;
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; it cannot be sent again");
			_operation = new UnityWebRequestAsyncOperation { webRequest = this };
			ThreadPool.QueueUserWorkItem(_ => Work());
			Pump.Add(() =>
			{
				if (!_workerDone) { _operation.progress = downloadProgress; return false; }
				Finish();
				return true;
			});
			return _operation;
		}

		// stops a request in flight; it ends as a network error
		public void Abort()
		{
			if (_done) return;
			_aborted = true;
			try { _http?.Abort(); } catch (Exception) { }
			if (_operation == null) return;
			Finish();
		}

		void Finish()
		{
			if (_done) return;
			if (_aborted) { _networkError = true; _error = "Request aborted"; }
			_done = true;
			if (downloadHandler != null) downloadHandler._complete = true;
			_operation.SetDone();
		}

		void Work()
		{
			try
			{
				if (IsHttp(url)) Http();
				else ReadFile(LocalPath(url));
			}
			catch (Exception e) when (!_aborted)
			{
				_networkError = true;
				_error = e.Message;
			}
			catch (Exception) { }
			_workerDone = true;
		}

		internal static bool IsHttp(string address) =>
			address != null && (address.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || address.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

		internal static string LocalPath(string address) =>
			address.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(address).LocalPath : address;

		// a directory (an asset bundle folder) reads as present, with no bytes
		void ReadFile(string path)
		{
			if (Directory.Exists(path)) return;
			if (!File.Exists(path)) { _networkError = true; _error = "Cannot connect to destination host (file not found: " + path + ")"; return; }
			byte[] bytes = File.ReadAllBytes(path);
			Interlocked.Exchange(ref _expected, bytes.Length);
			downloadHandler?.Receive(bytes, bytes.Length);
			Interlocked.Exchange(ref _received, bytes.Length);
		}

		void Http()
		{
			var req = (HttpWebRequest)WebRequest.Create(url);
			_http = req;
			req.Method = method;
			// With a timeout of zero, HttpWebRequest's own defaults stay in force: 100 seconds for
			// a response and 300 seconds per read. In Unity, zero means no timeout.
			if (timeout > 0) req.Timeout = req.ReadWriteTimeout = timeout * 1000;
			foreach (var h in _requestHeaders)
			{
				if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) req.ContentType = h.Value;
				else if (string.Equals(h.Key, "User-Agent", StringComparison.OrdinalIgnoreCase)) req.UserAgent = h.Value;
				else if (string.Equals(h.Key, "Accept", StringComparison.OrdinalIgnoreCase)) req.Accept = h.Value;
				else req.Headers[h.Key] = h.Value;
			}
			if (_aborted) return;
			byte[] body = uploadHandler?.data;
			if (body != null)
			{
				if (req.ContentType == null) req.ContentType = uploadHandler.contentType;
				req.ContentLength = body.Length;
				using (Stream s = req.GetRequestStream()) s.Write(body, 0, body.Length);
			}
			HttpWebResponse resp;
			try { resp = (HttpWebResponse)req.GetResponse(); }
			catch (WebException e) when (e.Response is HttpWebResponse r) { resp = r; }
			catch (WebException e)
			{
				if (_aborted) return;
				_networkError = true;
				_error = e.Status == WebExceptionStatus.Timeout ? "Request timeout"
					: e.Status == WebExceptionStatus.NameResolutionFailure ? "Cannot resolve destination host"
					: e.Status == WebExceptionStatus.ConnectFailure ? "Cannot connect to destination host"
					: e.Message;
				return;
			}
			using (resp)
			{
				responseCode = (long)resp.StatusCode;
				var headers = new Dictionary<string, string>();
				foreach (string key in resp.Headers.AllKeys) headers[key] = resp.Headers[key];
				_responseHeaders = headers;
				if (responseCode >= 400) _error = "HTTP/" + resp.ProtocolVersion + " " + responseCode + " " + resp.StatusDescription;
				Interlocked.Exchange(ref _expected, resp.ContentLength);
				if (method == kHttpVerbHEAD) return;
				using (Stream s = resp.GetResponseStream())
				{
					var buffer = new byte[16384];
					int n;
					while ((n = s.Read(buffer, 0, buffer.Length)) > 0)
					{
						downloadHandler?.Receive(buffer, n);
						Interlocked.Add(ref _received, n);
					}
				}
			}
		}

		public void Dispose()
		{
			if (!_done) Abort();
			downloadHandler?.Dispose();
			uploadHandler?.Dispose();
		}
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) =>
			new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(), null);
	}
}
