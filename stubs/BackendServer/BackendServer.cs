// Stand-in for the game's backend server (the HTTP routes BackendServiceCallManager posts its signed forms to):
// a plain HTTP server on 127.0.0.1 (System.Net.HttpListener) that the host starts. It answers each route the host
// names with the smallest reply the game accepts, keeps the save data it is sent (per player, in memory and, when
// given a file, on disk) and returns it on load. It checks no signature, holds no game content, no leaderboards
// and no purchases: a receipt check always answers verified=false. A route it was not told of is PATH_NOT_FOUND.
// The analytics server is not rebuilt either: a route of kind Events takes the batches the analytics logger posts
// and logs each event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using LitJson;

public sealed class BackendServer : IDisposable
{
	// what a route does
	public enum Route
	{
		Plain,          // success, nothing held for it (news, event data, promos, feature settings, ...)
		Events,         // the analytics server: each event of the posted batch goes to the log
		AssetVersion,   // the version of the online asset bundles this server offers: none
		ServerTime,     // the server's clock (UTC)
		LoadUser,       // the player's save, uid and session key
		SaveUser,       // keeps the save
		VerifyReceipt,  // never verified
		NoLeaderboard,  // no leaderboard is held
		NoPromo         // the global promo reply: no promo running, neither for the main game nor for the event
	}

	// the save data the game sends and reads back, one entry per category root ("user", "progress", "event")
	static readonly string[] Categories = { "user", "progress", "event" };
	const string DateFormat = "dd/MM/yyyy HH:mm:ss"; // BackendServiceCallManager.SERVER_DATE_FORMAT

	sealed class Player
	{
		public long uid;
		public long savedAt; // Unix seconds of the last save, 0 when none
		public readonly Dictionary<string, string> data = new Dictionary<string, string>();
	}

	readonly HttpListener _listener = new HttpListener();
	readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>();
	readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
	readonly string _saveFile;
	readonly object _lock = new object();
	Thread _thread;
	long _nextUid = 1;

	public string rootUri { get; private set; }

	// each request's route and result, for the host to print (called on the server's thread)
	public Action<string> log;

	public BackendServer(int port, string saveFile = null)
	{
		rootUri = "http://127.0.0.1:" + port + "/";
		_saveFile = saveFile;
		_listener.Prefixes.Add(rootUri);
		ReadFile();
	}

	public void AddRoute(string name, Route kind)
	{
		if (string.IsNullOrEmpty(name)) return;
		lock (_lock) _routes[name.Trim('/')] = kind;
	}

	public void Start()
	{
		_listener.Start();
		_thread = new Thread(Serve) { IsBackground = true, Name = "BackendServer" };
		_thread.Start();
	}

	public void Dispose()
	{
		if (!_listener.IsListening) return;
		_listener.Stop();
		_listener.Close();
	}

	void Serve()
	{
		while (_listener.IsListening)
		{
			HttpListenerContext context;
			try { context = _listener.GetContext(); }
			catch (Exception) { return; }
			try
			{
				// the game's connection test: any answer means the server is reachable
				if (context.Request.HttpMethod == "HEAD")
				{
					context.Response.StatusCode = 200;
					continue;
				}
				string route = context.Request.Url.AbsolutePath.Trim('/');
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
				string reply = Answer(route, ParseForm(body));
				log?.Invoke(route + " -> " + (reply.Length > 160 ? reply.Substring(0, 160) + "..." : reply));
				byte[] bytes = Encoding.UTF8.GetBytes(reply);
				context.Response.StatusCode = 200;
				context.Response.ContentType = "application/json";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			catch (Exception e)
			{
				if (!_listener.IsListening) return;
				log?.Invoke("backend error: " + e.Message);
				try { context.Response.StatusCode = 500; } catch (Exception) { }
			}
			finally
			{
				try { context.Response.Close(); } catch (Exception) { }
			}
		}
	}

	// application/x-www-form-urlencoded body to fields; the game escapes some values once more before the form
	// escapes them (EncodeForPHP), so a value that still holds escapes is read again
	static Dictionary<string, string> ParseForm(string body)
	{
		var fields = new Dictionary<string, string>();
		foreach (string pair in body.Split('&'))
		{
			if (pair.Length == 0) continue;
			int eq = pair.IndexOf('=');
			string key = Unescape(eq < 0 ? pair : pair.Substring(0, eq));
			string value = eq < 0 ? string.Empty : Unescape(pair.Substring(eq + 1));
			fields[key] = value;
		}
		return fields;
	}

	static string Unescape(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

	static string Field(Dictionary<string, string> fields, string key) =>
		fields.TryGetValue(key, out string value) ? value : string.Empty;

	string Answer(string route, Dictionary<string, string> fields)
	{
		Route kind;
		lock (_lock)
			if (!_routes.TryGetValue(route, out kind)) return Error("PATH_NOT_FOUND");
		switch (kind)
		{
			case Route.Events:
				foreach (JsonData e in JsonMapper.ToObject(Field(fields, "events"))) log?.Invoke("[Mentor] " + e.ToJson());
				return "{\"authentication\":true,\"success\":true}";
			case Route.AssetVersion:
				return "{\"success\":1,\"assetVersion\":\"\"}";
			case Route.ServerTime:
				return "{\"success\":1,\"serverTime\":" + Quote(ServerTime()) + "}";
			case Route.LoadUser:
				return LoadUser(fields);
			case Route.SaveUser:
				return SaveUser(fields);
			case Route.VerifyReceipt:
				return "{\"success\":1,\"verified\":false}";
			case Route.NoLeaderboard:
				return Error("NO_LAST_LEADERBOARD");
			case Route.NoPromo:
				return "{\"success\":1,\"main\":{},\"event\":{}}";
			default:
				return "{\"success\":1}";
		}
	}

	static string ServerTime() => DateTime.UtcNow.ToString(DateFormat);

	static string Error(string type) => "{\"success\":0,\"error\":" + Quote(type) + ",\"serverTime\":" + Quote(ServerTime()) + "}";

	// the player a request names: its game services id when it loads through one, else platform and device id
	static string PlayerKey(Dictionary<string, string> fields, bool load)
	{
		string gameServiceId = Field(fields, "gameServiceId");
		if (load && gameServiceId.Length > 0) return Field(fields, "gameServiceName") + "/" + gameServiceId;
		string id = Field(fields, "platformId");
		return id.Length == 0 ? null : Field(fields, "platform") + "/" + id;
	}

	Player GetPlayer(string key)
	{
		if (!_players.TryGetValue(key, out Player player))
			_players[key] = player = new Player { uid = _nextUid++ };
		return player;
	}

	string LoadUser(Dictionary<string, string> fields)
	{
		string key = PlayerKey(fields, true);
		if (key == null) return Error("MISSING_PARAMETERS");
		bool byGameService = Field(fields, "gameServiceId").Length > 0;
		var reply = new StringBuilder("{\"success\":1");
		lock (_lock)
		{
			bool known = _players.ContainsKey(key);
			Player player = GetPlayer(key);
			if (!known) WriteFile();
			// the newer save wins: the device says when it last saved (Unix seconds, empty when never)
			long.TryParse(Field(fields, "lastUpdatedTimeStampFromDevice"), NumberStyles.Integer, CultureInfo.InvariantCulture, out long deviceSavedAt);
			bool remote = player.data.Count > 0 && player.savedAt > deviceSavedAt;
			reply.Append(",\"loadedFrom\":").Append(Quote(byGameService ? "GAME_SERVICE" : "DEVICE"));
			reply.Append(",\"dataSource\":").Append(Quote(remote ? "REMOTE" : "LOCAL"));
			reply.Append(",\"sessionKey\":").Append(Quote(Guid.NewGuid().ToString("N")));
			foreach (string category in Categories)
			{
				player.data.TryGetValue(category, out string saved);
				if (category == "user")
				{
					// the uid goes beside the saved user: {"uid":N,"user":{...}}
					string uid = "\"uid\":" + player.uid.ToString(CultureInfo.InvariantCulture);
					string rest = saved == null ? "}" : saved.Trim().Substring(1).TrimStart();
					reply.Append(",\"user\":{").Append(uid).Append(rest.StartsWith("}") ? "" : ",").Append(rest);
				}
				else if (saved != null)
					reply.Append(",").Append(Quote(category)).Append(":").Append(saved);
			}
		}
		return reply.Append("}").ToString();
	}

	string SaveUser(Dictionary<string, string> fields)
	{
		string key = PlayerKey(fields, false);
		if (key == null) return Error("MISSING_PARAMETERS");
		lock (_lock)
		{
			Player player = GetPlayer(key);
			foreach (string category in Categories)
			{
				if (!fields.TryGetValue(category, out string value)) continue;
				// sent as {"<category>": <data>}, escaped once more than the form needs
				string json = value.TrimStart().StartsWith("{") ? value : Unescape(value);
				try
				{
					if (!JsonMapper.ToObject(json).IsObject) return Error("SAVE_ERROR");
				}
				catch (Exception e)
				{
					log?.Invoke("save of '" + category + "' is not JSON: " + e.Message);
					return Error("SAVE_ERROR");
				}
				player.data[category] = json;
			}
			player.savedAt = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
			WriteFile();
		}
		return "{\"success\":1}";
	}

	static string Quote(string s)
	{
		var sb = new StringBuilder("\"");
		foreach (char c in s)
		{
			if (c == '"' || c == '\\') sb.Append('\\').Append(c);
			else if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
			else sb.Append(c);
		}
		return sb.Append('"').ToString();
	}

	// the players kept on disk: {"nextUid":N,"players":{"<key>":{"uid":N,"savedAt":N,"data":{"user":"<json>",...}}}}
	void ReadFile()
	{
		if (string.IsNullOrEmpty(_saveFile) || !File.Exists(_saveFile)) return;
		JsonData root = JsonMapper.ToObject(File.ReadAllText(_saveFile));
		_nextUid = Convert.ToInt64(root["nextUid"].ToString(), CultureInfo.InvariantCulture);
		JsonData players = root["players"];
		foreach (string key in players.Keys)
		{
			JsonData p = players[key];
			var player = new Player
			{
				uid = Convert.ToInt64(p["uid"].ToString(), CultureInfo.InvariantCulture),
				savedAt = Convert.ToInt64(p["savedAt"].ToString(), CultureInfo.InvariantCulture)
			};
			foreach (string category in p["data"].Keys) player.data[category] = (string)p["data"][category];
			_players[key] = player;
		}
	}

	void WriteFile()
	{
		if (string.IsNullOrEmpty(_saveFile)) return;
		var sb = new StringBuilder("{\"nextUid\":").Append(_nextUid).Append(",\"players\":{");
		bool first = true;
		foreach (KeyValuePair<string, Player> entry in _players)
		{
			if (!first) sb.Append(',');
			first = false;
			sb.Append(Quote(entry.Key)).Append(":{\"uid\":").Append(entry.Value.uid).Append(",\"savedAt\":").Append(entry.Value.savedAt).Append(",\"data\":{");
			bool firstData = true;
			foreach (KeyValuePair<string, string> data in entry.Value.data)
			{
				if (!firstData) sb.Append(',');
				firstData = false;
				sb.Append(Quote(data.Key)).Append(':').Append(Quote(data.Value));
			}
			sb.Append("}}");
		}
		sb.Append("}}");
		string dir = Path.GetDirectoryName(Path.GetFullPath(_saveFile));
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		string temp = _saveFile + ".tmp";
		File.WriteAllText(temp, sb.ToString());
		if (File.Exists(_saveFile)) File.Delete(_saveFile);
		File.Move(temp, _saveFile);
	}
}
