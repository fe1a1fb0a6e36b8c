// Stand-in for the game's backend server (the HTTP routes BackendServiceCallManager posts its signed forms to):
// a plain HTTP server on 127.0.0.1 (System.Net.HttpListener) that the host starts. It answers each route the host
// names with the smallest reply the game reads, keeps the save data it is sent (per player, in memory and, when
// given a file, on disk) and returns it on load. What the game's operator sets on the server (the running event
// and its teaser, news, credits granted to a player, the global promo, the offer wall sale) comes from the
// operator file, when one is given; without it there is none. What the server works out from what players send
// (leaderboards from their saved event progress, usernames, game-services links, the players among a
// player's Facebook friends) it works out from the saves it holds. It checks no signature and holds no purchases:
// a receipt check always answers verified=false. A route it was not told of is PATH_NOT_FOUND. The analytics
// server is not rebuilt either: a route of kind Events takes the batches the analytics logger posts and logs each
// event.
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
		Plain,          // success, nothing held for it (game settings, user identification)
		Friends,        // the players among the Facebook friends the game lists: by app id, their season and user data
		Events,         // the analytics server: each event of the posted batch goes to the log
		AssetVersion,   // the version of the online asset bundles this server offers: none
		ServerTime,     // the server's clock (UTC)
		LoadUser,       // the player's save, uid and session key
		SaveUser,       // keeps the save
		VerifyReceipt,  // never verified
		EventData,      // the operator's event ("eventUrls": eventId, startDate, expireDate)
		EventTeaser,    // the operator's teaser (msg, season, dateStart, dateEnd)
		News,           // the operator's news items ("news")
		Promo,          // the operator's global promo, for the main game ("main") and the event ("event"); none by default
		OfferWall,      // the operator's offer wall sale (msg, dateStart, dateEnd)
		Features,       // the feature switches: the non-friend leaderboard on
		Username,       // the player's name on leaderboards
		Leaderboard,    // the bucket of the operator's event: the players whose saved event progress is for it
		EventResults,   // the same once the event has ended: its final ranking
		GameService,    // the player a game-services id is linked to, or INVALID_GAME_SERVICE_ID
		LinkGameService, // links a game-services id to the player, unless it is linked to another one (LINK_EXISTS)
		MoveGameService  // links a game-services id to the player, taking it from another one
	}

	// the save data the game sends and reads back, one entry per category root ("user", "progress", "event")
	static readonly string[] Categories = { "user", "progress", "event" };
	const string DateFormat = "dd/MM/yyyy HH:mm:ss"; // BackendServiceCallManager.SERVER_DATE_FORMAT

	sealed class Player
	{
		public string key;          // platform/device id, or game service/id when it first loaded through one
		public string gameService = string.Empty; // the game-services id linked to it: name/id, a second key
		public long uid;
		public long savedAt; // Unix seconds of the last save, 0 when none
		public readonly Dictionary<string, string> data = new Dictionary<string, string>();
	}

	readonly HttpListener _listener = new HttpListener();
	readonly Dictionary<string, Route> _routes = new Dictionary<string, Route>();
	readonly Dictionary<string, Player> _players = new Dictionary<string, Player>();
	readonly string _saveFile;
	readonly JsonData _operator;
	readonly object _lock = new object();
	Thread _thread;
	long _nextUid = 1;

	public string rootUri { get; private set; }

	// each request's route and result, for the host to print (called on the server's thread)
	public Action<string> log;

	// operatorFile: what the operator sets, a JSON object whose blocks the routes answer with (none when the file is
	// missing): {"eventUrls":{..}, "eventTeaser":{..}, "news":[..], "globalPromo":{"main":{..},"event":{..}},
	// "offerWallSale":{..}, "credits":{"<uid>":{"<grant id>":{"message":..,"source":..,"creditItems":{..}}}}}.
	// A date in it (a key holding "date") is the server's format, or a number of minutes from the server's start.
	public BackendServer(int port, string saveFile = null, string operatorFile = null)
	{
		rootUri = "http://127.0.0.1:" + port + "/";
		_saveFile = saveFile;
		_listener.Prefixes.Add(rootUri);
		ReadFile();
		if (!string.IsNullOrEmpty(operatorFile) && File.Exists(operatorFile))
		{
			_operator = JsonMapper.ToObject(File.ReadAllText(operatorFile));
			SetDates(_operator, DateTime.UtcNow);
		}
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
				Dictionary<string, string> fields = ParseForm(body);
				string reply = WithCredits(Answer(route, fields), fields);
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
			case Route.EventData:
				return Reply("eventUrls", Block("eventUrls"));
			case Route.EventTeaser:
				return Reply(null, Block("eventTeaser"));
			case Route.News:
				return Reply("news", Block("news"));
			case Route.Promo:
				return Promo();
			case Route.OfferWall:
				return Reply(null, Block("offerWallSale"));
			case Route.Features:
				return Reply("features", JsonMapper.ToObject("{\"NonFriendLeaderboardEnabled\":true,\"NonFriendLeaderboardShow\":true}"));
			case Route.Username:
				lock (_lock)
				{
					Player player = FindPlayer(PlayerKey(fields, false));
					return player == null ? Error("INVALID_USER") : Reply("username", Username(player));
				}
			case Route.Leaderboard:
			case Route.EventResults:
				return Leaderboard(kind == Route.EventResults);
			case Route.Friends:
				return Friends(fields);
			case Route.GameService:
				return GameService(fields);
			case Route.LinkGameService:
			case Route.MoveGameService:
				return LinkGameService(fields, kind == Route.MoveGameService);
			default:
				return "{\"success\":1}";
		}
	}

	// a success reply holding the block under key, or its fields at the top when key is null
	static string Reply(string key, JsonData block)
	{
		var reply = new JsonData();
		reply["success"] = 1;
		if (block != null && key != null) reply[key] = block;
		else if (block != null && block.IsObject)
			foreach (string field in block.Keys) reply[field] = block[field];
		return reply.ToJson();
	}

	// the operator's global promo while it runs (between its dates); a content with none gets an empty block
	string Promo()
	{
		JsonData promo = JsonMapper.ToObject("{\"main\":{},\"event\":{}}");
		JsonData block = Block("globalPromo");
		if (block != null && block.IsObject)
			foreach (string content in block.Keys)
				if (ServerDate(block[content]["dateStart"]) <= DateTime.UtcNow && DateTime.UtcNow < ServerDate(block[content]["dateEnd"]))
					promo[content] = block[content];
		return Reply(null, promo);
	}

	JsonData Block(string key) => _operator != null && _operator.IsObject && _operator.ContainsKey(key) ? _operator[key] : null;

	// the operator's dates given as minutes from the start become dates in the server's format
	static void SetDates(JsonData data, DateTime start)
	{
		if (data == null) return;
		if (data.IsArray)
			for (int i = 0; i < data.Count; i++) SetDates(data[i], start);
		if (!data.IsObject) return;
		foreach (string key in new List<string>(data.Keys))
		{
			JsonData value = data[key];
			if (key.IndexOf("date", StringComparison.OrdinalIgnoreCase) >= 0 && (value.IsInt || value.IsLong || value.IsDouble))
				data[key] = start.AddMinutes(Number(value)).ToString(DateFormat, CultureInfo.InvariantCulture);
			else
				SetDates(value, start);
		}
	}

	static DateTime ServerDate(JsonData value) => DateTime.ParseExact((string)value, DateFormat, CultureInfo.InvariantCulture);

	static double Number(JsonData value) => double.Parse(value.ToJson(), CultureInfo.InvariantCulture);

	// a number field of saved data, 0 when it is missing
	static double Number(JsonData data, string key) => data != null && data.ContainsKey(key) ? Number(data[key]) : 0;

	// a date as the game saves it: {"~dateTicks":N}
	static JsonData Ticks(DateTime date) => JsonMapper.ToObject("{\"~dateTicks\":" + date.Ticks.ToString(CultureInfo.InvariantCulture) + "}");

	static string Username(Player player) => "Player " + player.uid.ToString(CultureInfo.InvariantCulture);

	// the operator's credits for the player a request names ride on its reply, as the game's "credits" data, until the
	// player's save lists the grant id as claimed
	string WithCredits(string reply, Dictionary<string, string> fields)
	{
		JsonData credits = Block("credits");
		if (credits == null || !reply.StartsWith("{\"success\":1")) return reply;
		var grants = new JsonData();
		grants.SetJsonType(JsonType.Object);
		lock (_lock)
		{
			Player player = FindPlayer(PlayerKey(fields, true));
			string uid = player == null ? null : player.uid.ToString(CultureInfo.InvariantCulture);
			if (uid == null || !credits.ContainsKey(uid)) return reply;
			string claimed = Saved(player, "user", "user", "userData", "claimedCreditIDs")?.ToJson() ?? "[]";
			foreach (string id in credits[uid].Keys)
				if (!claimed.Contains(Quote(id))) grants[id] = credits[uid][id];
		}
		return grants.Count == 0 ? reply : reply.Substring(0, reply.Length - 1) + ",\"credits\":" + grants.ToJson() + "}";
	}

	// a saved object: the category's save, then the keys inside it; null when it is not there
	static JsonData Saved(Player player, string category, params string[] path)
	{
		if (!player.data.TryGetValue(category, out string json)) return null;
		JsonData data = JsonMapper.ToObject(json);
		foreach (string key in path)
		{
			if (!data.IsObject || !data.ContainsKey(key)) return null;
			data = data[key];
		}
		return data;
	}

	// the operator's event with the players whose saved event summary is for it, most cash first: while it runs (the
	// player's bucket), or once it has ended (the final ranking)
	string Leaderboard(bool ended)
	{
		JsonData ev = Block("eventUrls");
		if (ev == null) return Error(ended ? "NO_LAST_LEADERBOARD" : "MISSING_DATA");
		DateTime end = ServerDate(ev["expireDate"]);
		if (ended && DateTime.UtcNow < end) return Error("EVENT_NOT_ENDED");
		var reply = new JsonData();
		reply["success"] = 1;
		reply["eventId"] = ev["eventId"];
		reply["eventStartDate"] = Ticks(ServerDate(ev["startDate"]));
		reply["eventEndDate"] = Ticks(end);
		var entries = new List<JsonData>();
		lock (_lock)
			foreach (KeyValuePair<string, Player> p in _players)
			{
				JsonData summary = p.Key == p.Value.key ? Saved(p.Value, "user", "user", "userData", "eventSummaryState") : null;
				if (summary == null || !summary.ContainsKey("eventID") || (string)summary["eventID"] != (string)ev["eventId"]) continue;
				var entry = new JsonData();
				entry["name"] = Username(p.Value);
				entry["cashPerSecond"] = Number(summary, "cashPerSecond");
				entry["lifeTimeCashEarned"] = Number(summary, "progress");
				entry["updatedAt"] = summary.ContainsKey("updatedAt") ? summary["updatedAt"] : Ticks(DateTime.MinValue);
				entry["adBonusEndTime"] = summary.ContainsKey("adBonusEndTime") ? summary["adBonusEndTime"] : Ticks(DateTime.MinValue);
				entry["adBonusValue"] = (int)Number(summary, "adBonusValue");
				entries.Add(entry);
			}
		entries.Sort((a, b) => Number(b["lifeTimeCashEarned"]).CompareTo(Number(a["lifeTimeCashEarned"])));
		reply["bucketData"] = new JsonData();
		reply["bucketData"].SetJsonType(JsonType.Array);
		foreach (JsonData entry in entries) reply["bucketData"].Add(entry);
		return reply.ToJson();
	}

	// the players whose saved Facebook app id is among the request's friends ("[id,...]"), under that id
	string Friends(Dictionary<string, string> fields)
	{
		var ids = new HashSet<string>();
		foreach (JsonData id in JsonMapper.ToObject(Field(fields, "friendList"))) ids.Add(id.ToJson().Trim('"'));
		var friends = new JsonData();
		friends.SetJsonType(JsonType.Object);
		lock (_lock)
			foreach (KeyValuePair<string, Player> p in _players)
			{
				JsonData appId = p.Key == p.Value.key ? Saved(p.Value, "user", "user", "userData", "facebookConnectState", "facebookAppId") : null;
				if (appId == null || !ids.Contains((string)appId)) continue;
				var friend = new JsonData();
				friend["season"] = (int)Number(Saved(p.Value, "progress", "progress"), "season");
				friend["userData"] = Saved(p.Value, "user", "user", "userData");
				friends[(string)appId] = friend;
			}
		return Reply("friendInfo", friends);
	}

	// the player a game-services id is linked to, with what a device shows of its save before taking it
	string GameService(Dictionary<string, string> fields)
	{
		lock (_lock)
		{
			Player device = FindPlayer(PlayerKey(fields, false));
			Player linked = FindPlayer(Field(fields, "gameServiceName") + "/" + Field(fields, "gameServiceId"));
			if (linked == null)
				return Error(device != null && device.gameService.Length > 0 ? "LINK_EXISTS" : "INVALID_GAME_SERVICE_ID");
			JsonData progress = Saved(linked, "progress", "progress");
			var reply = new JsonData();
			reply["success"] = 1;
			reply["gameServiceUID"] = linked.uid.ToString(CultureInfo.InvariantCulture);
			reply["gameServiceSeason"] = (int)Number(progress, "season");
			reply["gameServiceLastPlayed"] = new DateTime(1970, 1, 1).AddSeconds(linked.savedAt).ToString(DateFormat, CultureInfo.InvariantCulture);
			reply["gameServiceHashcoins"] = (int)Number(Saved(linked, "user", "user", "userData"), "hashCoins");
			reply["gameServiceLiquor"] = (int)Number(progress, "liquors");
			return reply.ToJson();
		}
	}

	// links the game-services id to the device's player; an id linked to another player stays so unless move
	string LinkGameService(Dictionary<string, string> fields, bool move)
	{
		string gameService = Field(fields, "gameServiceName") + "/" + Field(fields, "gameServiceId");
		lock (_lock)
		{
			Player device = FindPlayer(PlayerKey(fields, false));
			Player linked = FindPlayer(gameService);
			if (device == null || Field(fields, "gameServiceId").Length == 0) return Error("INVALID_USER");
			if (linked != null && linked != device && !move) return Error("LINK_EXISTS");
			if (linked != null && linked != device) linked.gameService = string.Empty;
			if (device.gameService.Length > 0 && device.gameService != device.key) _players.Remove(device.gameService);
			device.gameService = gameService;
			_players[gameService] = device;
			WriteFile();
		}
		return "{\"success\":1}";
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
			_players[key] = player = new Player { key = key, uid = _nextUid++ };
		return player;
	}

	Player FindPlayer(string key) => key != null && _players.TryGetValue(key, out Player player) ? player : null;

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

	// the players kept on disk: {"nextUid":N,"players":{"<key>":{"uid":N,"savedAt":N,"gameService":"<name/id>","data":{"user":"<json>",...}}}}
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
				key = key,
				gameService = p.ContainsKey("gameService") ? (string)p["gameService"] : string.Empty,
				uid = Convert.ToInt64(p["uid"].ToString(), CultureInfo.InvariantCulture),
				savedAt = Convert.ToInt64(p["savedAt"].ToString(), CultureInfo.InvariantCulture)
			};
			foreach (string category in p["data"].Keys) player.data[category] = (string)p["data"][category];
			_players[key] = player;
		}
		foreach (Player player in new List<Player>(_players.Values))
			if (player.gameService.Length > 0) _players[player.gameService] = player;
	}

	void WriteFile()
	{
		if (string.IsNullOrEmpty(_saveFile)) return;
		var sb = new StringBuilder("{\"nextUid\":").Append(_nextUid).Append(",\"players\":{");
		bool first = true;
		foreach (KeyValuePair<string, Player> entry in _players)
		{
			if (entry.Key != entry.Value.key) continue; // a game-services link
			if (!first) sb.Append(',');
			first = false;
			sb.Append(Quote(entry.Key)).Append(":{\"uid\":").Append(entry.Value.uid).Append(",\"savedAt\":").Append(entry.Value.savedAt)
				.Append(",\"gameService\":").Append(Quote(entry.Value.gameService)).Append(",\"data\":{");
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
