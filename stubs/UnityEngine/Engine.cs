// Stand-in for Unity's static engine services: Time (advanced by the stand-in's player loop), Mathf, Random,
// Debug (prints to standard output and raises Application.logMessageReceived from any thread), Application (the
// data folders, platform and version are settings of the host), SystemInfo, Screen, Input, Network.player,
// CrashReport and the ISerializationCallbackReceiver interface.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float timeScale { get; set; } = 1f;
		public static int frameCount { get; private set; }

		static float _realOffset;

		// wall-clock time since start, never slower than the simulated frames
		public static float realtimeSinceStartup => (float)PlayerLoop._clock.Elapsed.TotalSeconds + _realOffset;

		internal static void Advance(float dt)
		{
			frameCount++;
			unscaledDeltaTime = dt;
			deltaTime = dt * timeScale;
			unscaledTime += dt;
			time += deltaTime;
			float real = (float)PlayerLoop._clock.Elapsed.TotalSeconds;
			if (real + _realOffset < unscaledTime) _realOffset = unscaledTime - real;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;

		public static float Abs(float f) => Math.Abs(f);
		public static int Abs(int v) => Math.Abs(v);
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
		public static bool Approximately(float a, float b) =>
			Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
		public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
		public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
		public static int CeilToInt(float f) => (int)Math.Ceiling(f);
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Sign(float f) => f >= 0f ? 1f : -1f;
		public static float Cos(float f) => (float)Math.Cos(f);
	}

	public static class Random
	{
		static System.Random _rng = new System.Random();
		static int _seed = Environment.TickCount;
		static readonly object _lock = new object();

		public static int seed
		{
			get => _seed;
			set => InitState(value);
		}

		public static void InitState(int s)
		{
			lock (_lock)
			{
				_seed = s;
				_rng = new System.Random(s);
			}
		}

		static double Next()
		{
			lock (_lock) return _rng.NextDouble();
		}

		// inclusive of both ends
		public static float value => (float)Math.Min(1.0, Next() * 1.0000001);

		public static float Range(float min, float max) => min + (max - min) * value;

		// max exclusive; min when the range is empty
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			lock (_lock) return _rng.Next(min, max);
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = Next() * 2 * Math.PI, r = Math.Sqrt(Next());
				return new Vector2((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)));
			}
		}
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static readonly object _lock = new object();

		public static void Log(object message) => Write(LogType.Log, message, null);
		public static void Log(object message, Object context) => Write(LogType.Log, message, context);
		public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args), null);
		public static void LogWarning(object message) => Write(LogType.Warning, message, null);
		public static void LogWarning(object message, Object context) => Write(LogType.Warning, message, context);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args), null);
		public static void LogError(object message) => Write(LogType.Error, message, null);
		public static void LogError(object message, Object context) => Write(LogType.Error, message, context);
		public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args), null);
		public static void LogException(Exception exception) => LogException(exception, null);

		public static void LogException(Exception exception, Object context) =>
			Emit(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString());

		static void Write(LogType type, object message, Object context)
		{
			string text = message == null ? "Null" : message is Object o && Object.IsNull(o) ? "null" : message.ToString();
			string trace = type == LogType.Log || type == LogType.Warning ? "" : new StackTrace(2, true).ToString();
			Emit(type, text, trace);
		}

		static void Emit(LogType type, string condition, string stackTrace)
		{
			string line = type == LogType.Log ? condition : type + ": " + condition;
			lock (_lock)
			{
				Console.Out.WriteLine(line);
				if (type == LogType.Exception) Console.Out.WriteLine(stackTrace);
				Console.Out.Flush();
			}
			Application.RaiseLog(condition, stackTrace, type);
		}
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish,
		Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		[ThreadStatic] static bool _inHandler;

		// a log written by a handler is printed but not handed to the handlers again (no endless loop)
		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			if (_inHandler) return;
			_inHandler = true;
			try
			{
				logMessageReceived?.Invoke(condition, stackTrace, type);
			}
			finally
			{
				_inHandler = false;
			}
		}

		static string _persistentDataPath = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
		static string _streamingAssetsPath = Path.Combine(Directory.GetCurrentDirectory(), "StreamingAssets");

		// settings of the host: folders on this machine
		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			set => _persistentDataPath = Path.GetFullPath(value);
		}

		public static string streamingAssetsPath
		{
			get => _streamingAssetsPath;
			set => _streamingAssetsPath = Path.GetFullPath(value);
		}

		// the build this code was made for is the Android one (BuildConfig.PLATFORM)
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string version { get; set; } = "1.0";
		public static bool isEditor => false;
		public static bool isPlaying => !PlayerLoop.hasQuit;

		public static int targetFrameRate
		{
			get => _targetFrameRate;
			set
			{
				_targetFrameRate = value;
				if (value > 0) PlayerLoop.frameTime = 1f / value;
			}
		}
		static int _targetFrameRate = -1;

		public static void Quit() => PlayerLoop.RequestQuit();

		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		// false: this machine has no advertising id to give (Unity's answer where the platform has none)
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;

		// there is no browser here: the address is reported on standard output, and the player loop notes that the
		// game has left for it (the host sends it to the background and back)
		public static void OpenURL(string url)
		{
			Console.Out.WriteLine("[OpenURL] " + url);
			PlayerLoop.urlOpened = true;
		}
	}

	public static class SystemInfo
	{
		// each data folder is its own device: a hash of this machine's id (or its name where it has none) and the folder
		public static string deviceUniqueIdentifier
		{
			get
			{
				string id = (File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName) + Application.persistentDataPath;
				using (var sha = System.Security.Cryptography.SHA1.Create())
					return string.Concat(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(id)).Select(b => b.ToString("x2")));
			}
		}

		public static string deviceModel => Environment.MachineName;
		public static string operatingSystem => Environment.OSVersion.ToString();
	}

	public static class Screen
	{
		// settings of the host: the size of the phone screen the UI is laid out for
		public static int width { get; set; } = 1080;
		public static int height { get; set; } = 1920;
		public static float dpi { get; set; } = 420f;
	}

	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	public struct Touch
	{
		public Vector2 position { get; set; }
	}

	public static class Input
	{
		static readonly System.Collections.Generic.HashSet<KeyCode> _down = new System.Collections.Generic.HashSet<KeyCode>();
		static int _downFrame = -1;

		// the host or a test presses a key (e.g. the Android back key, Escape); it reads as down for the next frame
		public static void PressKey(KeyCode key)
		{
			if (_downFrame != Time.frameCount + 1) _down.Clear();
			_downFrame = Time.frameCount + 1;
			_down.Add(key);
		}

		public static bool GetKeyDown(KeyCode key) => _downFrame == Time.frameCount && _down.Contains(key);

		public static int touchCount => 0;

		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
	}

	public struct NetworkPlayer
	{
		public string ipAddress
		{
			get
			{
				foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				{
					if (ni.OperationalStatus != OperationalStatus.Up || ni.NetworkInterfaceType == NetworkInterfaceType.Loopback) continue;
					foreach (UnicastIPAddressInformation a in ni.GetIPProperties().UnicastAddresses)
						if (a.Address.AddressFamily == AddressFamily.InterNetwork) return a.Address.ToString();
				}
				return "127.0.0.1";
			}
		}
	}

	public static class Network
	{
		public static NetworkPlayer player => new NetworkPlayer();
	}

	// native crash reports of earlier runs: a managed host has none
	public sealed class CrashReport
	{
		public static CrashReport[] reports => new CrashReport[0];
		public string text { get; private set; }
		public void Remove() { }
	}

	public interface ISerializationCallbackReceiver
	{
		void OnBeforeSerialize();
		void OnAfterDeserialize();
	}
}
