using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace SoltaVex.Core
{
	/// <summary>
	/// Finds out whether the game can reach its backend. A test sends a HEAD request to the
	/// backend's root address; any answer from the server, even an HTTP error, counts as
	/// connected. While polling, a test runs every POLL_INTERVAL seconds. Every finished test
	/// updates isConnected and raises OnConnectionStatusUpdate with the result.
	/// </summary>
	public class ConnectionTester : MonoBehaviour
	{
		public delegate void ConnectionStatusUpdate(bool isConnected);

		public static event ConnectionStatusUpdate OnConnectionStatusUpdate;

		public const float POLL_INTERVAL = 10f;
		public const int TEST_TIMEOUT = 5;

		private static bool _isConnected;
		private static ConnectionTester _runner;
		private static Coroutine _pollCoroutine;

		public static bool isConnected
		{
			get { return _isConnected; }
		}

		private static ConnectionTester runner
		{
			get
			{
				if (_runner == null)
				{
					GameObject go = new GameObject("ConnectionTester");
					DontDestroyOnLoad(go);
					_runner = go.AddComponent<ConnectionTester>();
				}
				return _runner;
			}
		}

		/// <summary>
		/// Starts testing at once and then every POLL_INTERVAL seconds. Calling it while polling
		/// changes nothing.
		/// </summary>
		public static void StartConnectionPolling()
		{
			if (_pollCoroutine != null)
			{
				return;
			}
			_pollCoroutine = runner.StartCoroutine(PollCoroutine());
		}

		public static void StopConnectionPolling()
		{
			if (_pollCoroutine == null)
			{
				return;
			}
			if (_runner != null)
			{
				_runner.StopCoroutine(_pollCoroutine);
			}
			_pollCoroutine = null;
		}

		/// <summary>
		/// Runs one test now; onComplete gets its result after the status event has been raised.
		/// </summary>
		public static void ForceConnectionTest(Action<bool> onComplete = null)
		{
			runner.StartCoroutine(TestCoroutine(onComplete));
		}

		private static IEnumerator PollCoroutine()
		{
			while (true)
			{
				yield return TestCoroutine(null);
				yield return new WaitForSecondsRealtime(POLL_INTERVAL);
			}
		}

		private static IEnumerator TestCoroutine(Action<bool> onComplete)
		{
			bool connected = false;
			string address = BackendServiceCallConfiguration.main.rootUri;
			if (!string.IsNullOrEmpty(address))
			{
				using (UnityWebRequest request = UnityWebRequest.Head(address))
				{
					request.timeout = TEST_TIMEOUT;
					yield return request.SendWebRequest();
					connected = !request.isNetworkError;
				}
			}

			_isConnected = connected;

			ConnectionStatusUpdate handler = OnConnectionStatusUpdate;
			if (handler != null)
			{
				handler(connected);
			}
			if (onComplete != null)
			{
				onComplete(connected);
			}
		}
	}
}
