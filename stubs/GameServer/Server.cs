// Stand-in for the game's online server. It answers the URLs the FenbeLio client
// (src/MelriLor/FenbeLio) posts on 127.0.0.1, each reply shaped as the client's parsers read it, and
// keeps users, their states, blobs, messages, rewards, events and scores in memory. Request
// signatures are not checked. A refusal is {"error": {"code": 1000, "message": ...}}, the client's
// Error.Unknown; each remote config payload is served as the engine stand-in's AssetBundle, a JSON
// object of asset name to text: "GameData" holds game_data, "SpecialEnemy" names the special
// enemy's template that the player registers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
	public class Server : IDisposable
	{
		const int c_unknownError = 1000;
		const int c_userEventType = 258;
		const string c_payloadPath = "/payload/";
		const string c_specialEnemyTemplate = "char_special_enemy";

		/// <summary>URLs answered without a session.</summary>
		static readonly HashSet<string> s_open = new HashSet<string>
		{
			"/handshake", "/time", "/app_config/get", "/user/login/create", "/user/login/login", "/public/user/state/get",
		};

		class Login { public string Type, Token; public bool Primary; }

		class Account
		{
			public long Id;
			public string Alias;
			public string Session;
			public List<Login> Logins = new List<Login>();
			public string PublicState;
			public string StateVersion;
			public JsonNode StateData;
			public List<JsonObject> Messages = new List<JsonObject>();
		}

		class Blob { public long Id; public long Owner; public string Type; }
		class Reward { public long Owner; public JsonObject Item; public bool Claimed; }

		readonly HttpListener m_listener = new HttpListener();
		readonly string m_address;
		/// <summary>Each remote config resource's payload, by resource name.</summary>
		readonly Dictionary<string, string> m_bundles;
		/// <summary>Messages to every user, served in each inbox.</summary>
		readonly List<JsonObject> m_appMessages = new List<JsonObject>();
		readonly Dictionary<string, Func<Account, JsonObject, JsonNode>> m_routes;
		readonly List<Account> m_accounts = new List<Account>();
		readonly List<Blob> m_blobs = new List<Blob>();
		readonly Dictionary<string, Reward> m_rewards = new Dictionary<string, Reward>();
		readonly Dictionary<long, JsonObject> m_events = new Dictionary<long, JsonObject>();
		/// <summary>Each leaderboard's best score per user.</summary>
		readonly Dictionary<string, Dictionary<long, long>> m_scores = new Dictionary<string, Dictionary<long, long>>();
		long m_lastId;

		/// <summary>
		/// Listens on 127.0.0.1:port and serves gameDataPath (default: Resources/game_data.json beside
		/// the build) as the remote config.
		/// </summary>
		public static Server Start(int port, string gameDataPath = null)
		{
			var server = new Server(port, gameDataPath ?? Path.Combine(AppContext.BaseDirectory, "Resources", "game_data.json"));
			server.m_listener.Start();
			Task.Run(server.Listen);
			return server;
		}

		public void Stop()
		{
			m_listener.Close();
		}

		public void Dispose()
		{
			Stop();
		}

		/// <summary>Puts a message in a user's inbox, as the game's operators send them.</summary>
		public void SendMessage(long userId, string subtype, JsonObject data, long eventId = 0)
		{
			lock (m_accounts) Deliver(m_accounts.Find(a => a.Id == userId), 0, subtype, data, 0, eventId);
		}

		/// <summary>Puts a message in every user's inbox until it expires.</summary>
		public void SendAppMessage(string subtype, JsonObject data, long expiryMinutes)
		{
			lock (m_accounts) m_appMessages.Add(NewMessage(0, subtype, data, expiryMinutes, 0));
		}

		/// <summary>Adds a limited-time event with its own leaderboard; rewards go by lb_min_rank..lb_max_rank.</summary>
		public long AddEvent(JsonObject data, DateTime start, DateTime end, JsonArray rewards = null)
		{
			lock (m_accounts)
			{
				long id = ++m_lastId;
				var lte = new JsonObject
				{
					["id"] = id, ["type"] = c_userEventType, ["data"] = data,
					["start_time"] = new DateTimeOffset(start).ToUnixTimeSeconds(), ["end_time"] = new DateTimeOffset(end).ToUnixTimeSeconds(),
					["leaderboards"] = new JsonArray(new JsonObject { ["id"] = id, ["name"] = Board(id) }),
					["rewards"] = rewards ?? new JsonArray(),
				};
				lte["hash"] = Hash(lte.ToJsonString());
				m_events[id] = lte;
				return id;
			}
		}

		Server(int port, string gameDataPath)
		{
			m_address = "http://127.0.0.1:" + port;
			m_listener.Prefixes.Add(m_address + "/");
			string gameData = File.ReadAllText(gameDataPath);
			m_bundles = new Dictionary<string, string>
			{
				["GameData"] = new JsonObject { ["game_data"] = gameData }.ToJsonString(),
				["SpecialEnemy"] = new JsonObject { [c_specialEnemyTemplate] = "prefab" }.ToJsonString(),
			};
			m_routes = new Dictionary<string, Func<Account, JsonObject, JsonNode>>
			{
				["/handshake"] = (a, msg) => new JsonObject { ["address"] = m_address },
				["/time"] = (a, msg) => new JsonObject { ["utc"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
				["/app_config/get"] = AppConfig,
				["/user/login/create"] = Create,
				["/user/login/login"] = (a, msg) => LogIn(Find(Str(msg["login"]?["type"]), Str(msg["login"]?["token"]))),
				["/user/login/upgrade"] = (a, msg) => AddLogin(a, msg, true),
				["/user/login/attach"] = (a, msg) => AddLogin(a, msg, false),
				["/user/login/friendslist"] = (a, msg) => new JsonObject { ["friends"] = Array(Friends(a).Select(f => Tree(f, false))) },
				["/user/alias"] = (a, msg) => new JsonObject { ["alias"] = a.Alias = Str(msg["alias"]) },
				["/device/set"] = (a, msg) => new JsonObject(),
				["/device/register/apn"] = (a, msg) => new JsonObject(),
				["/user/state/load"] = (a, msg) => new JsonObject
				{
					["state"] = a.StateVersion == null ? new JsonObject() : new JsonObject { ["version"] = a.StateVersion, ["data"] = a.StateData.DeepClone() },
				},
				["/user/state/update"] = UpdateState,
				["/user/state/resolve"] = UpdateState,
				["/public/user/state/get"] = (a, msg) => new JsonObject
				{
					["states"] = Array(m_accounts.Where(u => Ids(msg["users"]).Contains(u.Id) && u.PublicState != null).Select(u => new JsonObject { ["id"] = u.Id, ["state"] = u.PublicState })),
				},
				["/public/user/state/update"] = (a, msg) => { a.PublicState = Str(msg["state"]); return new JsonObject(); },
				["/blob/get_new"] = NewBlob,
				["/blob/get"] = (a, msg) => new JsonObject { ["blobs"] = Array(m_blobs.Where(b => b.Owner == a.Id && (msg["type"] == null || b.Type == Str(msg["type"]))).Select(BlobTree)) },
				["/blob/delete"] = DeleteBlobs,
				["/aws/login"] = (a, msg) => new JsonObject { ["aws_creds"] = new JsonObject { ["IdentityId"] = "local:" + a.Id, ["Token"] = Guid.NewGuid().ToString("N") }, ["aws_role_arn"] = "local-role" },
				["/inbox/v1.1/get"] = Inbox,
				["/inbox/v1.1/set_read/user"] = (a, msg) => { a.Messages.RemoveAll(m => Num(m["id"]) == Num(msg["id"])); return new JsonObject(); },
				["/inbox/v1.1/set_read/alliance"] = (a, msg) => new JsonObject(),
				["/inbox/v1.1/send_message/user"] = (a, msg) => Deliver(m_accounts.Find(u => u.Id == Num(msg["user_id"])), Num(msg["type"]), null, msg["content"] as JsonObject, Num(msg["expiry_mins"]), 0),
				["/reward/create"] = CreateReward,
				["/reward/award"] = ClaimReward,
				["/event/v1/ids/get"] = (a, msg) => new JsonObject { ["events"] = Array(Ids(msg["ids"]).Where(m_events.ContainsKey).Select(id => m_events[id].DeepClone())) },
				["/event/v1/hashes/valid"] = (a, msg) => new JsonObject
				{
					["changed_hashes"] = Array((msg["hashes"] as JsonObject ?? new JsonObject())
						.Where(h => !m_events.TryGetValue(long.Parse(h.Key), out var lte) || Str(lte["hash"]) != Str(h.Value))
						.Select(h => JsonValue.Create(long.Parse(h.Key)))),
				},
				["/event/v1/submit_score"] = (a, msg) => m_events.ContainsKey(Num(msg["event_id"])) ? Submit(a, Board(Num(msg["event_id"])), Num(msg["score"])) : Error("no such event"),
				["/event/v1/get_ranked_reward"] = RankedReward,
				["/leaderboards/post"] = (a, msg) => Submit(a, Str(msg["leaderboards"]?["name"]), Num(msg["leaderboards"]?["score"])),
				["/leaderboards/get"] = ReadLeaderboard,
			};
		}

		async Task Listen()
		{
			while (m_listener.IsListening)
			{
				HttpListenerContext context;
				try { context = await m_listener.GetContextAsync(); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			string reply = null;
			int status = 200;
			try
			{
				Func<Account, JsonObject, JsonNode> route;
				if (context.Request.HttpMethod == "GET" && path.StartsWith(c_payloadPath))
				{
					if (!m_bundles.TryGetValue(path.Substring(c_payloadPath.Length), out reply)) status = 404;
				}
				else if (context.Request.HttpMethod == "POST" && m_routes.TryGetValue(path, out route))
				{
					string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					var msg = JsonNode.Parse(body)?["msg"] as JsonObject ?? new JsonObject();
					lock (m_accounts)
					{
						Account account = m_accounts.Find(a => a.Session != null && a.Session == Str(msg["session_id"]));
						reply = (account == null && !s_open.Contains(path) ? Error("no such session") : route(account, msg)).ToJsonString();
					}
				}
				else
				{
					status = 404;
				}
			}
			catch (Exception e)
			{
				status = 500;
				reply = Error(e.Message).ToJsonString();
			}
			byte[] bytes = Encoding.UTF8.GetBytes(reply ?? string.Empty);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		JsonNode AppConfig(Account account, JsonObject msg)
		{
			return new JsonObject { ["resources"] = Array(m_bundles.Select(b => Resource(b.Key, Hash(b.Value)))) };
		}

		JsonObject Resource(string name, string hash)
		{
			var payload = new JsonObject
			{
				["guid"] = hash, ["id"] = 1, ["url"] = m_address + c_payloadPath + name, ["hash"] = hash,
				["alias"] = name, ["crc"] = Convert.ToUInt32(hash.Substring(0, 8), 16), ["version"] = 1,
			};
			return new JsonObject { ["resource_name"] = name, ["resource_version"] = hash, ["key_values"] = new JsonObject(), ["payload"] = payload };
		}

		/// <summary>A guid login gets its token here; other logins bring theirs.</summary>
		JsonNode Create(Account none, JsonObject msg)
		{
			string type = Str(msg["login"]?["type"]);
			if (type == null) return Error("no login type");
			var account = new Account { Id = m_accounts.Count + 1 };
			account.Alias = "Player " + account.Id;
			account.Logins.Add(new Login { Type = type, Token = Str(msg["login"]["token"]) ?? Guid.NewGuid().ToString("N"), Primary = true });
			m_accounts.Add(account);
			return new JsonObject { ["user"] = Tree(account, true) };
		}

		JsonNode LogIn(Account account, string key = "login")
		{
			if (account == null) return Error("no user with this login");
			account.Session = Guid.NewGuid().ToString("N");
			return new JsonObject { [key] = new JsonObject { ["user"] = Tree(account, true), ["session_id"] = account.Session } };
		}

		/// <summary>Upgrade makes the new login the primary one; attach adds it beside and answers under "bind".</summary>
		JsonNode AddLogin(Account account, JsonObject msg, bool primary)
		{
			string type = Str(msg["login"]?["type"]), token = Str(msg["login"]?["token"]);
			if (type == null || token == null || Find(type, token) != null) return Error("login missing or taken");
			if (primary) account.Logins.ForEach(l => l.Primary = false);
			account.Logins.Add(new Login { Type = type, Token = token, Primary = primary });
			return LogIn(account, primary ? "login" : "bind");
		}

		Account Find(string type, string token)
		{
			return m_accounts.Find(a => a.Logins.Exists(l => l.Type == type && l.Token == token));
		}

		/// <summary>Facebook is the only friends' source: Facebook users are each other's friends.</summary>
		IEnumerable<Account> Friends(Account account)
		{
			bool onFacebook(Account a) => a.Logins.Exists(l => l.Type == "facebook");
			return onFacebook(account) ? m_accounts.Where(a => a != account && onFacebook(a)) : Enumerable.Empty<Account>();
		}

		/// <summary>The user as User.Load reads it; the tokens go only to their owner.</summary>
		static JsonObject Tree(Account account, bool own)
		{
			var services = Array(account.Logins.Select(l =>
			{
				var service = new JsonObject { ["type"] = l.Type, ["id"] = l.Token };
				if (own) service["token"] = l.Token;
				if (l.Primary) service["primary"] = true;
				return service;
			}));
			return new JsonObject { ["id"] = account.Id, ["name"] = account.Alias, ["alias"] = account.Alias, ["hasapp"] = true, ["services"] = services };
		}

		/// <summary>A write on an older version than the server's is answered with the server's copy.</summary>
		JsonNode UpdateState(Account account, JsonObject msg)
		{
			var state = msg["state"] as JsonObject;
			if (state == null) return Error("no state");
			if (account.StateVersion != null && Str(state["version"]) != account.StateVersion)
				return new JsonObject { ["conflict"] = new JsonObject { ["version"] = account.StateVersion, ["data"] = account.StateData.DeepClone() } };
			account.StateVersion = Guid.NewGuid().ToString("N");
			account.StateData = state["data"]?.DeepClone() ?? new JsonObject();
			return new JsonObject { ["state"] = new JsonObject { ["version"] = account.StateVersion } };
		}

		JsonNode NewBlob(Account account, JsonObject msg)
		{
			var blob = new Blob { Id = ++m_lastId, Owner = account.Id, Type = Str(msg["type"]) };
			m_blobs.Add(blob);
			return BlobTree(blob);
		}

		JsonNode DeleteBlobs(Account account, JsonObject msg)
		{
			var ids = msg["ids"] == null ? null : Ids(msg["ids"]).ToList();
			var excluded = Ids(msg["excluded_ids"]).ToList();
			m_blobs.RemoveAll(b => b.Owner == account.Id && b.Type == Str(msg["type"]) && (ids == null || ids.Contains(b.Id)) && !excluded.Contains(b.Id));
			return new JsonObject();
		}

		static JsonObject BlobTree(Blob blob)
		{
			return new JsonObject { ["id"] = blob.Id, ["path"] = "blobs/" + blob.Owner + "/" + blob.Id };
		}

		/// <summary>Unread, unexpired messages; a message marked read is not sent again.</summary>
		JsonNode Inbox(Account account, JsonObject msg)
		{
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			account.Messages.RemoveAll(m => Num(m["expires"]) != 0 && Num(m["expires"]) < now);
			m_appMessages.RemoveAll(m => Num(m["expires"]) != 0 && Num(m["expires"]) < now);
			return new JsonObject { ["app"] = Array(m_appMessages.Select(m => m.DeepClone())), ["user"] = Array(account.Messages.Select(m => m.DeepClone())) };
		}

		JsonNode Deliver(Account to, long type, string subtype, JsonObject data, long expiryMinutes, long eventId)
		{
			if (to == null) return Error("no such user");
			to.Messages.Add(NewMessage(type, subtype, data, expiryMinutes, eventId));
			return new JsonObject();
		}

		/// <summary>Expiry is kept in milliseconds since the epoch, as DCInboxHandler reads it; 0 never expires.</summary>
		JsonObject NewMessage(long type, string subtype, JsonObject data, long expiryMinutes, long eventId)
		{
			var message = new JsonObject
			{
				["guid"] = Guid.NewGuid().ToString("N"), ["id"] = ++m_lastId, ["type"] = type, ["data"] = data?.DeepClone() ?? new JsonObject(),
				["expires"] = expiryMinutes > 0 ? DateTimeOffset.UtcNow.AddMinutes(expiryMinutes).ToUnixTimeMilliseconds() : 0, ["event_id"] = eventId,
			};
			if (subtype != null) message["subtype"] = subtype;
			return message;
		}

		JsonNode CreateReward(Account account, JsonObject msg)
		{
			var reward = msg["reward"] as JsonObject;
			if (reward == null) return Error("no reward");
			string guid = Guid.NewGuid().ToString("N");
			m_rewards[guid] = new Reward
			{
				Owner = Num(reward["user"]),
				Item = new JsonObject { ["type"] = Num(reward["item"]), ["amount"] = Num(reward["amount"]), ["data"] = reward["data"]?.DeepClone() },
			};
			return new JsonObject { ["guid"] = guid };
		}

		/// <summary>A reward is paid once, to its owner.</summary>
		JsonNode ClaimReward(Account account, JsonObject msg)
		{
			string guid = Str(msg["guid"]);
			Reward reward;
			if (guid == null || !m_rewards.TryGetValue(guid, out reward) || reward.Owner != account.Id || reward.Claimed) return Error("no such reward to claim");
			reward.Claimed = true;
			return new JsonObject { ["guid"] = guid, ["items"] = new JsonArray(reward.Item.DeepClone()) };
		}

		static string Board(long eventId)
		{
			return "event_" + eventId;
		}

		Dictionary<long, long> Scores(string board)
		{
			Dictionary<long, long> scores;
			if (!m_scores.TryGetValue(board ?? string.Empty, out scores)) m_scores[board ?? string.Empty] = scores = new Dictionary<long, long>();
			return scores;
		}

		/// <summary>Rank 1 is the best; equal scores share a rank.</summary>
		static long Rank(Dictionary<long, long> scores, long userId)
		{
			return 1 + scores.Values.Count(s => s > scores[userId]);
		}

		/// <summary>Keeps the user's best score.</summary>
		JsonNode Submit(Account account, string board, long score)
		{
			var scores = Scores(board);
			long best;
			bool highScore = !scores.TryGetValue(account.Id, out best) || score > best;
			if (highScore) scores[account.Id] = score;
			var submission = new JsonObject { ["name"] = board, ["rank"] = Rank(scores, account.Id), ["highscore"] = highScore, ["score"] = scores[account.Id] };
			return new JsonObject { ["submissions"] = new JsonArray(submission) };
		}

		JsonNode RankedReward(Account account, JsonObject msg)
		{
			JsonObject lte;
			if (!m_events.TryGetValue(Num(msg["event_id"]), out lte)) return Error("no such event");
			var scores = Scores(Board(Num(msg["event_id"])));
			if (!scores.ContainsKey(account.Id)) return Error("no score in this event");
			long rank = Rank(scores, account.Id);
			var reward = lte["rewards"].AsArray().FirstOrDefault(r => Num(r["lb_min_rank"]) <= rank && rank <= Num(r["lb_max_rank"]));
			return new JsonObject { ["score"] = scores[account.Id], ["rank"] = rank, ["reward"] = reward?.DeepClone() ?? new JsonObject() };
		}

		/// <summary>Types "ranks" (the ranks asked for), "user_and_friends", else the top max_results.</summary>
		JsonNode ReadLeaderboard(Account account, JsonObject msg)
		{
			var args = msg["leaderboards"] as JsonObject ?? new JsonObject();
			var scores = Scores(Str(args["name"]));
			var entries = scores.Keys.Select(id => m_accounts.Find(a => a.Id == id)).OrderByDescending(a => scores[a.Id]).AsEnumerable();
			string type = Str(args["type"]);
			if (type == "ranks") entries = entries.Where(a => Ids(args["ranks"]).Contains(Rank(scores, a.Id)));
			else if (type == "user_and_friends") entries = entries.Where(a => a == account || Friends(account).Contains(a));
			else if (Num(args["max_results"]) > 0) entries = entries.Take((int)Num(args["max_results"]));
			return new JsonObject { ["leaderboard"] = Array(entries.Select(a => new JsonObject { ["user_id"] = a.Id, ["score"] = scores[a.Id], ["alias"] = a.Alias, ["rank"] = Rank(scores, a.Id) })) };
		}

		static JsonObject Error(string message)
		{
			return new JsonObject { ["error"] = new JsonObject { ["code"] = c_unknownError, ["message"] = message } };
		}

		static string Hash(string text)
		{
			return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		static string Str(JsonNode node)
		{
			return node is JsonValue value && value.TryGetValue(out string text) ? text : null;
		}

		static long Num(JsonNode node)
		{
			long number;
			return node is JsonValue && long.TryParse(node.ToJsonString(), out number) ? number : 0;
		}

		static IEnumerable<long> Ids(JsonNode node)
		{
			return (node as JsonArray ?? new JsonArray()).Select(Num);
		}

		static JsonArray Array(IEnumerable<JsonNode> nodes)
		{
			return new JsonArray(nodes.ToArray());
		}
	}
}
