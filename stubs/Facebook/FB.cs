// Stand-in for the Facebook SDK for Unity (Facebook.Unity): a sign-in stand-in on this machine. Init succeeds,
// log-in signs in the device's local user (FB.LocalUser) with the friends a test gives it and, where the host names
// a users file (FB.usersFile, in the server's folder), every other user who logged in on a device of that server;
// Graph calls ("/me", "/me/friends", "/{id}") answer from that user. No request leaves the machine; results arrive
// on a later frame, as from the SDK.
// The device keeps the log-in in its data folder until log-out.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE
	}

	public interface IResult
	{
		string Error { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}

	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions.ToList();
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; }
		public string UserId { get; }
		public IEnumerable<string> Permissions { get; }
	}

	// A user of this stand-in: the one who signs in (FB.LocalUser) and the friends a test gives it.
	public class FacebookUser
	{
		public FacebookUser(string id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public string id { get; }
		public string name { get; }
		public List<FacebookUser> friends { get; } = new List<FacebookUser>();

		// The Graph form of this user, with the fields the game asks for (it has no picture of its own).
		internal Dictionary<string, object> ToGraph()
		{
			return new Dictionary<string, object>
			{
				{ "id", id },
				{ "name", name },
				{
					"picture", new Dictionary<string, object>
					{
						{
							"data", new Dictionary<string, object>
							{
								{ "url", string.Empty },
								{ "is_silhouette", true },
								{ "width", 0 },
								{ "height", 0 }
							}
						}
					}
				}
			};
		}
	}

	class StandInResult : IGraphResult, ILoginResult, IAppInviteResult
	{
		public StandInResult(IDictionary<string, object> resultDictionary, string error = null, bool cancelled = false)
		{
			ResultDictionary = resultDictionary;
			Error = error;
			Cancelled = cancelled;
		}

		public string Error { get; }
		public bool Cancelled { get; }
		public IDictionary<string, object> ResultDictionary { get; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;
		public static bool LimitAppEventUsage { get; set; }
		public static string GraphApiVersion => "v3.1";

		// The user who signs in on this device: named after the account running the game and the device's data folder,
		// with an app-scoped id made from the device's id. A test may replace it or add friends.
		public static FacebookUser LocalUser { get; set; } = new FacebookUser(MakeUserId(UnityEngine.SystemInfo.deviceUniqueIdentifier),
			Environment.UserName + " (" + Path.GetFileName(UnityEngine.Application.persistentDataPath) + ")");

		// The users who logged in on the devices of one server, by id: a setting of the host, none by default. They
		// are one another's friends.
		public static string usersFile { get; set; }

		// How many times the app reported itself activated.
		public static int appActivations { get; private set; }

		static string MakeUserId(string name)
		{
			ulong hash = 14695981039346656037UL;
			foreach (char c in name ?? string.Empty)
			{
				hash = (hash ^ c) * 1099511628211UL;
			}
			// 15 digits, never starting with 0, as a Facebook id (the game sends ids as JSON numbers)
			return (hash % 900000000000000UL + 100000000000000UL).ToString();
		}

		static string LogInFile => Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookLogIn.txt");

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			if (File.Exists(LogInFile))
			{
				AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), LocalUser.id, File.ReadAllLines(LogInFile));
			}
			onInitComplete?.Invoke();
		}

		public static void ActivateApp()
		{
			RequireInit();
			appActivations++;
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback = null)
		{
			RequireInit();
			List<string> granted = (permissions ?? Enumerable.Empty<string>()).Distinct().ToList();
			AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), LocalUser.id, granted);
			File.WriteAllLines(LogInFile, granted);
			JoinUsers(true);
			var result = new Dictionary<string, object>
			{
				{ "user_id", LocalUser.id },
				{ "access_token", AccessToken.CurrentAccessToken.TokenString },
				{ "granted_permissions", string.Join(",", granted) }
			};
			Deliver(() => callback?.Invoke(new StandInResult(result)));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
			File.Delete(LogInFile);
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			RequireInit();
			IGraphResult result = AnswerGraph(query, method, formData);
			Deliver(() => callback?.Invoke(result));
		}

		// As with the SDK, whose native side answers through its plugin object, a result reaches the
		// game on a later frame, never inside the call that asked for it.
		static void Deliver(Action answer)
		{
			if (_plugin == null)
			{
				var go = new UnityEngine.GameObject("UnityFacebookSDKPlugin");
				UnityEngine.Object.DontDestroyOnLoad(go);
				_plugin = go.AddComponent<Plugin>();
			}
			_plugin.pending.Enqueue(answer);
		}

		static Plugin _plugin;

		class Plugin : UnityEngine.MonoBehaviour
		{
			internal readonly Queue<Action> pending = new Queue<Action>();

			void Update()
			{
				for (int n = pending.Count; n > 0; n--)
				{
					pending.Dequeue()();
				}
			}
		}

		static void RequireInit()
		{
			if (!IsInitialized)
			{
				throw new InvalidOperationException("Facebook object is not yet loaded. Did you call FB.Init()?");
			}
		}

		static IGraphResult AnswerGraph(string query, HttpMethod method, IDictionary<string, string> formData)
		{
			if (!IsLoggedIn)
			{
				return new StandInResult(null, "An active access token must be used to query information about the current user.");
			}
			if (method != HttpMethod.GET)
			{
				return new StandInResult(null, "Unsupported " + method + " request to " + query);
			}

			string path = query ?? string.Empty;
			var parameters = new Dictionary<string, string>();
			int queryStart = path.IndexOf('?');
			if (queryStart >= 0)
			{
				foreach (string pair in path.Substring(queryStart + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] parts = pair.Split(new[] { '=' }, 2);
					parameters[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
				}
				path = path.Substring(0, queryStart);
			}
			if (formData != null)
			{
				foreach (KeyValuePair<string, string> pair in formData)
				{
					if (!parameters.ContainsKey(pair.Key))
					{
						parameters[pair.Key] = pair.Value;
					}
				}
			}

			JoinUsers(false);
			string[] segments = path.Trim('/').Split('/');
			FacebookUser user = segments[0] == "me" ? LocalUser : LocalUser.friends.FirstOrDefault(f => f.id == segments[0]);
			if (user == null)
			{
				return new StandInResult(null, "Unknown path components: " + path);
			}
			if (segments.Length == 1)
			{
				return new StandInResult(user.ToGraph());
			}
			if (segments.Length == 2 && segments[1] == "friends")
			{
				return new StandInResult(FriendsPage(user, path, parameters));
			}
			return new StandInResult(null, "Unknown path components: " + path);
		}

		// The other users of the users file become the local user's friends; on log-in the local user joins them.
		static void JoinUsers(bool logIn)
		{
			if (string.IsNullOrEmpty(usersFile))
			{
				return;
			}
			var users = File.Exists(usersFile) ? JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(usersFile)) : new Dictionary<string, string>();
			if (logIn && !users.ContainsKey(LocalUser.id))
			{
				users[LocalUser.id] = LocalUser.name;
				File.WriteAllText(usersFile, JsonMapper.ToJson(users));
			}
			foreach (KeyValuePair<string, string> user in users)
			{
				if (user.Key != LocalUser.id && LocalUser.friends.All(f => f.id != user.Key))
				{
					LocalUser.friends.Add(new FacebookUser(user.Key, user.Value));
				}
			}
		}

		// One page of the user's friends, with paging links in the Graph form when more pages exist.
		static Dictionary<string, object> FriendsPage(FacebookUser user, string path, Dictionary<string, string> parameters)
		{
			int total = user.friends.Count;
			int offset = parameters.TryGetValue("offset", out string offsetText) && int.TryParse(offsetText, out int o) ? Math.Max(0, o) : 0;
			int limit = parameters.TryGetValue("limit", out string limitText) && int.TryParse(limitText, out int l) && l > 0 ? l : total;

			var data = new List<object>();
			foreach (FacebookUser friend in user.friends.Skip(offset).Take(limit))
			{
				data.Add(friend.ToGraph());
			}

			var page = new Dictionary<string, object>
			{
				{ "data", data },
				{ "summary", new Dictionary<string, object> { { "total_count", total } } }
			};

			string root = "https://graph.facebook.com/" + GraphApiVersion + "/" + path.Trim('/');
			var paging = new Dictionary<string, object>();
			if (offset + limit < total)
			{
				paging["next"] = root + "?offset=" + (offset + limit) + "&limit=" + limit;
			}
			if (offset > 0)
			{
				paging["previous"] = root + "?offset=" + Math.Max(0, offset - limit) + "&limit=" + limit;
			}
			if (paging.Count > 0)
			{
				page["paging"] = paging;
			}
			return page;
		}

		public static class Mobile
		{
			// Renews the signed-in user's token, keeping the granted permissions.
			public static void RefreshCurrentAccessToken()
			{
				AccessToken current = AccessToken.CurrentAccessToken;
				if (current != null)
				{
					AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), current.UserId, current.Permissions);
				}
			}

			// The invite sheet is shown and closed by the user; the result says which link was shared.
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
			{
				RequireInit();
				var result = new Dictionary<string, object> { { "app_link_url", appLinkUrl?.ToString() } };
				if (previewImageUrl != null)
				{
					result["preview_image_url"] = previewImageUrl.ToString();
				}
				Deliver(() => callback?.Invoke(new StandInResult(result)));
			}
		}
	}
}
