using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

public class InfrastructureTests
{
	static string NewFolder()
	{
		string dir = Path.Combine(Path.GetTempPath(), "infra-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	static void Write(string root, string relative, string text)
	{
		string file = Path.Combine(root, relative);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, text);
	}

	static void Run(IEnumerator routine, Func<bool> until)
	{
		TaskManager.CreateTask(routine).Start();
		Assert.True(RunInRealTime(until));
	}

	// frames paced as on a device (file and web requests finish on worker threads), so waits and timeouts count
	// real time and not fast test frames
	static bool RunInRealTime(Func<bool> until) => PlayerLoop.RunUntil(() =>
	{
		System.Threading.Thread.Sleep((int)(PlayerLoop.frameTime * 1000));
		return until();
	}, 300);

	// J03: the build config names the asset manager data, whose checklist names one local source; its manifest
	// lists "data"; the bundle is loaded as the Preloader does and an asset is found by name as DataManager does.
	[Fact]
	public void InfrastructureAssetManagerLoadsBundleFromLocalSourceAndFindsAssetByName()
	{
		string root = NewFolder();
		string resources = Path.Combine(root, "Resources");
		string streaming = Path.Combine(root, "StreamingAssets");
		string oldResources = Resources.root, oldStreaming = Application.streamingAssetsPath;
		Write(resources, "InfraBuildConfig.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.BuildConfig\", \"_assetManagerDataPath\": \"Infra/AssetManagerData\" }");
		Write(resources, "Infra/AssetManagerData.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.AssetManagerData\", \"checklist\": { \"_pairs\": [ "
			+ "{ \"key\": { \"$type\": \"SoltaVex.Services.AssetManagement.FolderBundleGenerator\" }, \"value\": \"Infra/Sources/Local\" } ] } }");
		Write(resources, "Infra/Sources/Local.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.LocalAssetSource\" }");
		string bundles = Path.Combine(streaming, "AssetBundles", BuildConfig.PLATFORM, "Local");
		Write(bundles, "Local/AssetBundleManifest.json", "{ \"$type\": \"UnityEngine.AssetBundleManifest\", \"_bundles\": [\"data\"] }");
		Write(bundles, "data/Localization/LocalizationMetaData.asset.json", "{ \"$type\": \"SoltaVex.Services.Localization.LocalizationMetaData\", \"_libraries\": [\"english.asset\"] }");
		try
		{
			Resources.root = resources;
			Application.streamingAssetsPath = streaming;
			BuildConfig.SetConfigName("InfraBuildConfig");

			bool initialized = false;
			Exception error = null;
			Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e), () => initialized || error != null);
			Assert.Null(error);
			Assert.True(AssetManager.Instance.isReady);
			Assert.True(AssetManager.Instance.IsBundleDownloaded("data"));
			Assert.False(AssetManager.Instance.IsBundleLoaded("data"));

			bool loaded = false;
			AssetManager.Instance.LoadBundle("Data", () => loaded = true, e => error = e);
			Assert.True(RunInRealTime(() => loaded || error != null));
			Assert.Null(error);
			Assert.True(AssetManager.Instance.IsBundleLoaded("data"));

			var reference = new AssetReferenceScriptableObject();
			reference.Set("_path", LocalizationMetaData.FILENAME);
			SoltaVex.Services.AssetManagement.WeakReference<ScriptableObject> done = null;
			reference.LoadAsync(r => done = r);
			Assert.True(RunInRealTime(() => done != null));
			var meta = Assert.IsType<LocalizationMetaData>(reference.asset);
			Assert.Equal(new List<string> { "english.asset" }, meta.libraries);

			// a name no loaded bundle holds goes to the error callback
			Exception missing = null;
			AssetManager.Instance.GetAssetAsync<LocalizationMetaData>("nothing.asset", _ => { }, e => missing = e);
			Assert.True(RunInRealTime(() => missing != null));
			Assert.IsType<KeyNotFoundException>(missing);
		}
		finally
		{
			AssetManager.Instance.UnloadBundleAssets("data");
			BuildConfig.SetConfigName(null);
			Resources.root = oldResources;
			Application.streamingAssetsPath = oldStreaming;
		}
	}

	// J03 error paths the Preloader turns into its retry dialog: no AssetManagerData at the configured path, a
	// source whose manifest is missing, and a manifest bundle whose folder is missing each reach onError.
	[Fact]
	public void InfrastructureAssetManagerReportsMissingDataManifestAndBundle()
	{
		string root = NewFolder();
		string resources = Path.Combine(root, "Resources");
		string streaming = Path.Combine(root, "StreamingAssets");
		string oldResources = Resources.root, oldStreaming = Application.streamingAssetsPath;
		Write(resources, "InfraBrokenBuildConfig.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.BuildConfig\", \"_assetManagerDataPath\": \"InfraErrors/Missing\" }");
		Write(resources, "InfraShippedBuildConfig.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.BuildConfig\", \"_assetManagerDataPath\": \"InfraErrors/AssetManagerData\" }");
		Write(resources, "InfraErrors/AssetManagerData.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.AssetManagerData\", \"checklist\": { \"_pairs\": [ "
			+ "{ \"key\": { \"$type\": \"SoltaVex.Services.AssetManagement.FolderBundleGenerator\" }, \"value\": \"InfraErrors/Sources/Shipped\" } ] } }");
		Write(resources, "InfraErrors/Sources/Shipped.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.LocalAssetSource\" }");
		string bundles = Path.Combine(streaming, "AssetBundles", BuildConfig.PLATFORM, "Shipped");
		try
		{
			Resources.root = resources;
			Application.streamingAssetsPath = streaming;
			bool initialized = false;
			Exception error = null;

			BuildConfig.SetConfigName("InfraBrokenBuildConfig");
			Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e), () => initialized || error != null);
			Assert.IsType<NullReferenceException>(error);

			error = null;
			BuildConfig.SetConfigName("InfraShippedBuildConfig");
			Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e), () => initialized || error != null);
			Assert.IsType<System.Resources.MissingManifestResourceException>(error);
			Assert.False(AssetManager.Instance.isReady);

			Write(bundles, "Shipped/AssetBundleManifest.json", "{ \"$type\": \"UnityEngine.AssetBundleManifest\", \"_bundles\": [\"prefabs\"] }");
			error = null;
			Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e), () => initialized || error != null);
			Assert.Null(error);
			bool loaded = false;
			AssetManager.Instance.LoadBundle("prefabs", () => loaded = true, e => error = e);
			Assert.True(RunInRealTime(() => loaded || error != null));
			Assert.IsType<IOException>(error);
			Assert.False(AssetManager.Instance.IsBundleLoaded("prefabs"));
		}
		finally
		{
			BuildConfig.SetConfigName(null);
			Resources.root = oldResources;
			Application.streamingAssetsPath = oldStreaming;
		}
	}

	// a bundle as the asset server sends it: its files packed as one JSON object
	static string Packed(string file, string text) => LitJson.JsonMapper.ToJson(new Dictionary<string, string> { { file, text } });

	// J03 online: the asset server's manifest is fetched, the bundles it lists are measured and downloaded into the
	// cache as the Preloader does (CreateDownloadHandler, GetBytesToDownload, DoDownloads), then loaded and read;
	// on a later start without connection the kept manifest and the cached bundles serve without the server.
	[Fact]
	public void InfrastructureAssetManagerDownloadsBundlesAndStartsOfflineFromCache()
	{
		string root = NewFolder();
		string resources = Path.Combine(root, "Resources");
		string oldResources = Resources.root, oldPersistent = Application.persistentDataPath;
		object wasConnected = typeof(ConnectionTester).Get("_isConnected");
		string meta = "{ \"$type\": \"SoltaVex.Services.Localization.LocalizationMetaData\", \"_libraries\": [\"english.asset\"] }";
		string manifest = "{ \"$type\": \"UnityEngine.AssetBundleManifest\", \"_bundles\": [\"data\"], \"_hashes\": [\"00112233445566778899aabbccddeeff\"] }";
		string folder = "/AssetBundles/" + BuildConfig.PLATFORM + "/1.2.0/InfraRemote/";
		var server = new LocalHttpServer(new Dictionary<string, string>
		{
			{ folder + "InfraRemote", Packed("AssetBundleManifest.json", manifest) },
			{ folder + "data", Packed("Localization/LocalizationMetaData.asset.json", meta) },
		});
		Write(resources, "InfraOnlineBuildConfig.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.BuildConfig\", \"_assetManagerDataPath\": \"InfraOnline/AssetManagerData\" }");
		Write(resources, "InfraOnline/AssetManagerData.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.AssetManagerData\", \"checklist\": { \"_pairs\": [ "
			+ "{ \"key\": { \"$type\": \"SoltaVex.Services.AssetManagement.FolderBundleGenerator\" }, \"value\": \"InfraOnline/InfraRemote\" } ] } }");
		Write(resources, "InfraOnline/InfraRemote.json", "{ \"$type\": \"SoltaVex.Services.AssetManagement.OnlineAssetSource\", \"prodAssetsEndpoint\": \"" + server.root + "\" }");
		object oldConfig = UseBackendRoot(server.root);
		try
		{
			Resources.root = resources;
			Application.persistentDataPath = Path.Combine(root, "Persistent");
			BuildConfig.SetConfigName("InfraOnlineBuildConfig");
			Assert.Equal(true, TestConnection());

			bool initialized = false;
			Exception error = null;
			Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e, "1.2.0"), () => initialized || error != null);
			Assert.Null(error);
			Assert.Equal(new[] { "data" }, AssetManager.Instance.GetBundlesReqiringDownload());

			AssetManagerDownloads downloads = AssetManager.Instance.CreateDownloadHandler(AssetManager.Instance.GetBundlesReqiringDownload());
			long size = -1;
			downloads.GetBytesToDownload(bytes => size = bytes, e => error = e);
			Assert.True(RunInRealTime(() => size >= 0 || error != null));
			Assert.Null(error);
			Assert.Equal(System.Text.Encoding.UTF8.GetByteCount(Packed("Localization/LocalizationMetaData.asset.json", meta)), size);

			bool downloaded = false;
			long progress = 0;
			downloads.DoDownloads(() => downloaded = true, e => error = e, bytes => progress = bytes, null);
			Assert.True(RunInRealTime(() => downloaded || error != null));
			Assert.Null(error);
			Assert.Equal(size, progress);
			Assert.True(AssetManager.Instance.IsBundleDownloaded("data"));
			Assert.Empty(AssetManager.Instance.GetBundlesReqiringDownload());

			bool loaded = false;
			AssetManager.Instance.LoadBundle("data", () => loaded = true, e => error = e);
			Assert.True(RunInRealTime(() => loaded || error != null));
			Assert.Null(error);
			Assert.Equal(1, server.Gets(folder + "data"));
			LocalizationMetaData found = null;
			AssetManager.Instance.GetAssetAsync<LocalizationMetaData>(LocalizationMetaData.FILENAME, m => found = m, e => error = e);
			Assert.True(RunInRealTime(() => found != null || error != null));
			Assert.Equal(new List<string> { "english.asset" }, found.libraries);
			AssetManager.Instance.UnloadAllBundles();

			// the next start finds no server
			server.Dispose();
			UseBackendRoot(server.root);
			Assert.Equal(false, TestConnection());
			initialized = false;
			Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e, string.Empty), () => initialized || error != null);
			Assert.Null(error);
			Assert.True(AssetManager.Instance.IsBundleDownloaded("data"));
			loaded = false;
			AssetManager.Instance.LoadBundle("data", () => loaded = true, e => error = e);
			Assert.True(RunInRealTime(() => loaded || error != null));
			Assert.Null(error);
			Assert.True(AssetManager.Instance.HasAsset(LocalizationMetaData.FILENAME));

			// a newer version whose manifest can't be fetched while connected forces the update: the kept manifest is not used
			using (var backend = new LocalHttpServer(new Dictionary<string, string>()))
			{
				UseBackendRoot(backend.root);
				Assert.Equal(true, TestConnection());
				initialized = false;
				Run(AssetManager.Instance.Initialize(() => initialized = true, e => error = e, "1.3.0"), () => initialized || error != null);
				Assert.IsType<AssetSourceException>(error);
			}
		}
		finally
		{
			AssetManager.Instance.UnloadBundleAssets("data");
			server.Dispose();
			typeof(BackendServiceCallConfiguration).Set("_main", oldConfig);
			typeof(ConnectionTester).Set("_isConnected", wasConnected);
			BuildConfig.SetConfigName(null);
			Resources.root = oldResources;
			Application.persistentDataPath = oldPersistent;
		}
	}

	// a small HTTP server on 127.0.0.1 answering GET and HEAD from fixed paths (404 for others), as the asset
	// server and the backend root do
	sealed class LocalHttpServer : IDisposable
	{
		readonly System.Net.Sockets.TcpListener _listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		readonly Dictionary<string, string> _files;
		readonly Dictionary<string, int> _gets = new Dictionary<string, int>();
		public readonly string root;

		public LocalHttpServer(Dictionary<string, string> files)
		{
			_files = files;
			_listener.Start();
			root = "http://127.0.0.1:" + ((System.Net.IPEndPoint)_listener.LocalEndpoint).Port + "/";
			new System.Threading.Thread(Serve) { IsBackground = true }.Start();
		}

		public int Gets(string path)
		{
			lock (_gets) return _gets.TryGetValue(path, out int n) ? n : 0;
		}

		void Serve()
		{
			try
			{
				while (true)
				{
					using (var client = _listener.AcceptTcpClient())
					using (var stream = client.GetStream())
					{
						var reader = new StreamReader(stream, System.Text.Encoding.ASCII);
						string[] request = (reader.ReadLine() ?? "").Split(' ');
						while (!string.IsNullOrEmpty(reader.ReadLine())) { }
						string path = request.Length > 1 ? request[1] : "";
						bool found = _files.TryGetValue(path, out string body);
						if (request[0] == "GET") lock (_gets) _gets[path] = Gets(path) + 1;
						byte[] content = System.Text.Encoding.UTF8.GetBytes(found ? body : "not found");
						string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n";
						byte[] headBytes = System.Text.Encoding.ASCII.GetBytes(head);
						stream.Write(headBytes, 0, headBytes.Length);
						if (request[0] != "HEAD") stream.Write(content, 0, content.Length);
					}
				}
			}
			catch (Exception) { }
		}

		public void Dispose() => _listener.Stop();
	}

	static IEnumerator Frames(int n, List<string> log, string name)
	{
		for (int i = 0; i < n; i++)
		{
			log.Add(name + i);
			yield return null;
		}
		log.Add(name + " done");
	}

	static IEnumerator Outer(List<string> log)
	{
		log.Add("outer start");
		yield return TaskManager.CreateTask(Frames(3, log, "inner")).Start();
		log.Add("outer after inner");
	}

	// J01/J03: a task yielded from a coroutine is waited on to its end (how AssetManager and DataManager chain
	// their loads); stopping a group (AssetManager.KillInitializationTask) stops its tasks and no other.
	[Fact]
	public void InfrastructureTasksAreAwaitedFromCoroutinesAndStoppedByGroup()
	{
		var log = new List<string>();
		TaskManager.CreateTask(Outer(log)).Start();
		PlayerLoop.Run(5);
		Assert.Equal(new[] { "outer start", "inner0", "inner1", "inner2", "inner done", "outer after inner" }, log);

		var grouped = new List<string>();
		var other = new List<string>();
		bool? stoppedByHand = null;
		TaskManager.TaskState groupTask = TaskManager.CreateTask(Frames(100, grouped, "g"), "AssetManager_Init");
		groupTask.Finished += manual => stoppedByHand = manual;
		groupTask.Start();
		TaskManager.CreateTask(Frames(100, other, "o"), "AssetManager_Load").Start();
		PlayerLoop.Run(2);
		AssetManager.Instance.KillInitializationTask();
		PlayerLoop.Run(3);
		Assert.Equal(true, stoppedByHand);
		Assert.False(groupTask.Running);
		Assert.Equal(3, grouped.Count);
		Assert.Equal(6, other.Count);
		AssetManager.Instance.KillLoadTasks();
		PlayerLoop.Tick();
	}

	static IEnumerator Throws(List<string> log)
	{
		log.Add("bad0");
		yield return null;
		throw new InvalidOperationException("task failure");
	}

	// An exception in one task ends that task only: the others keep running to their end.
	[Fact]
	public void InfrastructureTaskExceptionDoesNotStopOtherTasks()
	{
		var log = new List<string>();
		TaskManager.CreateTask(Throws(log)).Start();
		TaskManager.CreateTask(Frames(3, log, "good")).Start();
		PlayerLoop.Run(5);
		Assert.Contains("good done", log);
		Assert.Single(log, e => e.StartsWith("bad"));
	}

	// the controller the services hang their pause listeners on; its Awake takes this thread as the main thread
	static GameObject NewGameController()
	{
		var go = new GameObject("InfraGameController");
		go.AddComponent<BaseGameController>();
		return go;
	}

	// leaves the main thread and the controller instance as they were before
	static void DestroyGameController(GameObject controller, object mainThreadId, BaseGameController previous)
	{
		UnityEngine.Object.DestroyImmediate(controller);
		typeof(ThreadUtility).Set("_mainThreadId", mainThreadId);
		typeof(BaseGameController).Set("_instance", previous);
	}

	// J01: DataManager yields ServiceManager.Initialize from a task; every service on the object is initialized,
	// the listed ones (TimerService) first, so a later service can already use the timers.
	[Fact]
	public void InfrastructureServiceManagerInitializesListedServicesFirst()
	{
		object mainThreadId = typeof(ThreadUtility).Get("_mainThreadId");
		BaseGameController previous = BaseGameController.instance;
		GameObject controllerObject = NewGameController();
		var services = new GameObject("InfraServices");
		try
		{
			MultiBuyService multiBuy = null;
			TimerService timers = null;
			ServiceManager manager = null;
			PlayerLoop.BuildScene(() =>
			{
				multiBuy = services.AddComponent<MultiBuyService>();
				timers = services.AddComponent<TimerService>();
				timers.mode = TimerService.TimerServiceMode.SimulatedTime;
				manager = services.AddComponent<ServiceManager>();
				manager.Set("_services", new List<ServiceBase> { timers });
			});
			bool timersReadyFirst = false;
			multiBuy.OnMultiBuyStateChanged += () => timersReadyFirst = timers.simulationStartingTime != DateTime.MinValue;

			bool afterServices = false;
			Run(InitializeServices(() => afterServices = true), () => afterServices);
			Assert.True(ServiceManager.instance.isInitialized);
			Assert.True(multiBuy.isInitialized);
			Assert.True(timersReadyFirst);
			Assert.Equal("x1", multiBuy.MultiBuyText);
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(services);
			DestroyGameController(controllerObject, mainThreadId, previous);
		}
	}

	static IEnumerator InitializeServices(Action then)
	{
		yield return ServiceManager.instance.Initialize();
		then();
	}

	// J08: a trigger fires when its time comes, in real time through the player loop (a repeating one again one
	// period later), and in simulated time as the simulator runs it: time leaps to the next trigger while the
	// simulation runs, and stands while it is stopped, from the callback that stops it on.
	[Fact]
	public void InfrastructureTimerTriggersFireWhenDue()
	{
		object mainThreadId = typeof(ThreadUtility).Get("_mainThreadId");
		BaseGameController previous = BaseGameController.instance;
		GameObject controllerObject = NewGameController();
		var services = new GameObject("InfraTimers");
		try
		{
			TimerService timers = services.AddComponent<TimerService>();
			timers.Initialize();
			PlayerLoop.Tick();
			int once = 0, repeated = 0;
			DateTime start = timers.now;
			timers.CreateTrigger(start, start.AddMilliseconds(500), () => once++);
			timers.CreateTrigger(start, start.AddMilliseconds(500), () => repeated++, true);
			PlayerLoop.Tick();
			Assert.Equal(0, once);
			System.Threading.Thread.Sleep(550);
			PlayerLoop.Tick();
			Assert.Equal(1, once);
			Assert.Equal(1, repeated);
			System.Threading.Thread.Sleep(550);
			PlayerLoop.Tick();
			Assert.Equal(1, once);
			Assert.Equal(2, repeated);
			UnityEngine.Object.DestroyImmediate(timers);

			TimerService simulated = services.AddComponent<TimerService>();
			simulated.mode = TimerService.TimerServiceMode.SimulatedTime;
			simulated.Initialize();
			DateTime t0 = simulated.now;
			var fired = new List<TimeSpan>();
			simulated.CreateTrigger(t0, t0.AddHours(5), () => fired.Add(simulated.simulationTime));
			// like the simulator's idle schedule: a callback schedules the next trigger from the time it fires at
			simulated.CreateTrigger(t0, t0.AddHours(1), () =>
			{
				fired.Add(simulated.simulationTime);
				simulated.CreateTrigger(simulated.now, simulated.now.AddHours(2), () => fired.Add(simulated.simulationTime));
			});
			PlayerLoop.Tick();
			Assert.Empty(fired);
			simulated.StartSimulation();
			PlayerLoop.Tick();
			Assert.Equal(new[] { TimeSpan.FromHours(1), TimeSpan.FromHours(3), TimeSpan.FromHours(5) }, fired);
			simulated.StopSimulation();
			simulated.CreateTrigger(simulated.now, simulated.now.AddSeconds(1), () => fired.Add(simulated.simulationTime));
			PlayerLoop.Tick();
			Assert.Equal(3, fired.Count);

			// a callback that stops the simulation (the simulator's game completed) holds the triggers due with it
			simulated.CreateTrigger(simulated.now, simulated.now.AddHours(1), simulated.StopSimulation);
			simulated.CreateTrigger(simulated.now, simulated.now.AddHours(1), () => fired.Add(simulated.simulationTime));
			simulated.StartSimulation();
			PlayerLoop.Tick();
			Assert.Equal(4, fired.Count);
		}
		finally
		{
			UnityEngine.Object.DestroyImmediate(services);
			DestroyGameController(controllerObject, mainThreadId, previous);
		}
	}

	// the backend root address the connection test and the service calls use (Data/Settings/BackendSettings)
	static object UseBackendRoot(string root)
	{
		Type type = typeof(BackendServiceCallConfiguration);
		object old = type.Get("_main");
		var config = ScriptableObject.CreateInstance<BackendServiceCallConfiguration>();
		object uri = Activator.CreateInstance(type.GetNestedType("EnvironmentUri", System.Reflection.BindingFlags.NonPublic));
		uri.Set("_rootUri_PROD", root);
		config.Set("_mobileUri", uri);
		type.Set("_main", config);
		return old;
	}

	static bool? TestConnection()
	{
		bool? result = null;
		ConnectionTester.ForceConnectionTest(connected => result = connected);
		Assert.True(RunInRealTime(() => result != null));
		Assert.Equal(result, ConnectionTester.isConnected);
		return result;
	}

	// J01/J03/J06: a request that cannot reach its server is tried again up to maxRetries times and then ends in a
	// network error (as OnlineAssetSource reports it), and the connection test reports no connection (the
	// Preloader's wait ends on it); a server's answer, even an HTTP error, is not repeated and counts as connected.
	[Fact]
	public void InfrastructureWebRequestRetriesOnlyWhenServerIsUnreachable()
	{
		var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		closed.Start();
		int closedPort = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();

		var unreachable = new RALROVOWebRequest(new RALROVOWebRequestParams("http://127.0.0.1:" + closedPort + "/size", "HEAD", 2, 0f, 5f));
		int completions = 0;
		unreachable.Send(_ => completions++);
		Assert.True(RunInRealTime(() => completions > 0));
		Assert.Equal(1, completions);
		Assert.Equal(3, unreachable.attempts);
		Assert.True(unreachable.isError);
		Assert.False(unreachable.didTimeOut);
		object oldConfig = UseBackendRoot("http://127.0.0.1:" + closedPort + "/");

		var server = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		server.Start();
		int port = ((System.Net.IPEndPoint)server.LocalEndpoint).Port;
		var serving = new System.Threading.Thread(() =>
		{
			try
			{
				while (true)
				{
					using (var client = server.AcceptTcpClient())
					using (var stream = client.GetStream())
					{
						var buffer = new byte[4096];
						stream.Read(buffer, 0, buffer.Length);
						byte[] answer = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 500 Internal Server Error\r\nContent-Length: 4\r\nConnection: close\r\n\r\nfail");
						stream.Write(answer, 0, answer.Length);
					}
				}
			}
			catch (Exception) { }
		}) { IsBackground = true };
		serving.Start();
		try
		{
			var answered = new RALROVOWebRequest(new RALROVOWebRequestParams("http://127.0.0.1:" + port + "/route", "POST", 2, 0f, 5f), new WWWForm());
			bool done = false;
			answered.Send(_ => done = true);
			Assert.True(RunInRealTime(() => done));
			Assert.Equal(1, answered.attempts);
			Assert.Equal(500, answered.responseCode);
			Assert.True(answered.isError);
			Assert.NotNull(answered.error);

			Assert.Equal(false, TestConnection());
			UseBackendRoot("http://127.0.0.1:" + port + "/");
			Assert.Equal(true, TestConnection());
		}
		finally
		{
			typeof(BackendServiceCallConfiguration).Set("_main", oldConfig);
			server.Stop();
		}
	}
}
