// Stands for the game's backend (the JuiceCubes game server, "/api/v2/..."): the Facebook login (answering the user's
// name as Facebook knows it: FacebookUsers.json of the Facebook stand-in), the player's game
// progress (activity events in; charms, levels and chapters out), friends' scores and progress, the messages the
// players send each other, device registration and the Google Play receipt check; also the two outside addresses
// that GoogleTime asks (the time from a Date header, the country as JSON), the Facebook open graph object pages and
// the Facebook profile pictures (one plain picture for every user, at PictureUrl/{id}/picture).
// A plain HttpListener on 127.0.0.1 that keeps its state in memory: what one call posts, the next GET returns;
// given a state file, it keeps the players, their progress and messages there too, for the next start (not the tokens).
// As WWWLegacy sends them, a GET or DELETE may come as a POST whose X-HTTP-Method-Override names the method.
// Every call but the login and the outside addresses carries the token that the login gave
// (Authorization: Token token="..."); an unknown one is answered 401 with X-Error-Code (4011 unless set).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class GameServer
{
	class User
	{
		public string Id, ItemId, FacebookId;
		public List<string> Charms = new List<string>();
		public SortedDictionary<int, int> Levels = new SortedDictionary<int, int>();          // levelID -> score
		public SortedDictionary<int, Chapter> Chapters = new SortedDictionary<int, Chapter>(); // gate levelID (10000+) -> chapter
		public DateTime LastPlay = DateTime.UtcNow;
	}

	class Chapter
	{
		public bool Unlocked;
		public List<string> Friends = new List<string>();
		public int Bought;
	}

	readonly object sync = new object();
	readonly Dictionary<string, User> users = new Dictionary<string, User>();        // by facebook id
	readonly Dictionary<string, string> tokens = new Dictionary<string, string>();   // token -> facebook id
	readonly Dictionary<string, List<JObject>> inbox = new Dictionary<string, List<JObject>>(); // to facebook id -> messages
	readonly HashSet<string> purchaseTokens = new HashSet<string>();
	int port, nextId = 1, nextRequest = 1, refuseCode = 4011;
	readonly string stateFile;
	HttpListener listener;

	public GameServer(int port = 0, string stateFile = null) { this.port = port; this.stateFile = stateFile; }

	/// <summary>The host name for BackendURL.SetHostName and FacebookURL.SetHostName, e.g. http://127.0.0.1:5123</summary>
	public string Url { get { return "http://127.0.0.1:" + port; } }
	public string TimeUrl { get { return Url + "/time"; } }
	public string CountryUrl { get { return Url + "/location"; } }
	public string PictureUrl { get { return Url + "/graph/"; } }
	static readonly byte[] picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAEAAAABACAIAAAAlC+aJAAAAT0lEQVR42u3PQQkAAAgEsItkJKMazQi+hcEKLNXzWgQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQELgvgzAE8uBFZPgAAAABJRU5ErkJggg==");

	public void Start()
	{
		if (stateFile != null && File.Exists(stateFile))
		{
			JObject state = JObject.Parse(File.ReadAllText(stateFile));
			foreach (var u in state["users"].ToObject<Dictionary<string, User>>()) users[u.Key] = u.Value;
			foreach (var m in state["inbox"].ToObject<Dictionary<string, List<JObject>>>()) inbox[m.Key] = m.Value;
			purchaseTokens.UnionWith(state["purchaseTokens"].ToObject<List<string>>());
			nextId = (int)state["nextId"];
			nextRequest = (int)state["nextRequest"];
		}
		if (port == 0)
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
		}
		listener = new HttpListener();
		listener.Prefixes.Add(Url + "/");
		listener.Start();
		HttpListener l = listener;
		new Thread(() =>
		{
			while (true)
			{
				HttpListenerContext ctx;
				try { ctx = l.GetContext(); } catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}) { IsBackground = true, Name = "GameServer" }.Start();
	}

	public void Stop()
	{
		if (listener == null) return;
		try { listener.Close(); } catch (Exception) { }
		listener = null;
	}

	// ---- hooks for tests ----

	/// <summary>Forgets every token given so far: the next call answers 401 with this X-Error-Code, until the game logs in again.</summary>
	public void ExpireTokens(int errorCode = 4011)
	{
		lock (sync) { tokens.Clear(); refuseCode = errorCode; }
	}

	/// <summary>A (friend's) level: unlocked with this score, played now.</summary>
	public void SetScore(string facebookId, int levelId, int score)
	{
		lock (sync)
		{
			User u = UserByFid(facebookId);
			Apply(u, "finishLevel", new[] { levelId.ToString(), score.ToString() });
			u.LastPlay = DateTime.UtcNow;
			Save();
		}
	}

	/// <summary>A message from one Facebook user to another; type is a ServerMessageType name (e.g. "SendTicket").</summary>
	public void AddMessage(string fromFacebookId, string toFacebookId, string type, int levelId)
	{
		lock (sync) { Inbox(toFacebookId).Add(Message("req" + (nextRequest++) + "_" + toFacebookId, fromFacebookId, type, levelId)); Save(); }
	}

	// ---- the calls ----

	void Handle(HttpListenerContext ctx)
	{
		int status = 200;
		object reply;
		string text, errorCode = null;
		try
		{
			HttpListenerRequest req = ctx.Request;
			string method = (req.Headers["X-HTTP-Method-Override"] ?? req.HttpMethod).ToUpperInvariant();
			string path = req.Url.AbsolutePath.TrimEnd('/');
			string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd().Trim('\0', ' ', '\r', '\n');
			JObject json = body.StartsWith("{") ? JObject.Parse(body) : new JObject();
			lock (sync)
			{
				if (path == "/time")
				{
					ctx.Response.Headers.Set("Date", DateTime.UtcNow.ToString("r"));
					reply = new { time = DateTime.UtcNow };
				}
				else if (path == "/location")
					reply = new { country_code = "US", address = new { country_code = "US" } };
				else if (path.StartsWith("/graph/") && path.EndsWith("/picture"))
					reply = picture;
				else if (path.StartsWith("/open_graph/"))
					reply = "<html><head><meta property=\"og:title\" content=\"JuiceCubes\"/></head><body></body></html>";
				else if (path == "/api/v2/login/facebook" && method == "POST")
					reply = Login(json, ref status);
				else if (!Authorized(req.Headers["Authorization"]))
				{
					status = 401;
					errorCode = refuseCode.ToString();
					reply = new { success = false, message = "invalid access token" };
				}
				else
					reply = Call(method, path, req.QueryString["fids"], json, ref status);
				text = reply as string ?? JsonConvert.SerializeObject(reply);
				if (method != "GET") Save();
			}
		}
		catch (Exception e)
		{
			status = 500;
			reply = null;
			text = JsonConvert.SerializeObject(new { success = false, message = e.Message });
		}
		try
		{
			HttpListenerResponse resp = ctx.Response;
			resp.StatusCode = status;
			if (errorCode != null) resp.Headers.Add("X-Error-Code", errorCode);
			resp.ContentType = reply is byte[] ? "image/png" : reply is string ? "text/html" : "application/json";
			byte[] bytes = reply as byte[] ?? Encoding.UTF8.GetBytes(text);
			resp.ContentLength64 = bytes.Length;
			resp.OutputStream.Write(bytes, 0, bytes.Length);
			resp.Close();
		}
		catch (Exception) { }
	}

	object Login(JObject json, ref int status)
	{
		string fid = (string)json["facebookID"], fbToken = (string)json["facebookAccessToken"];
		if (string.IsNullOrEmpty(fid) || string.IsNullOrEmpty(fbToken))
		{
			status = 400;
			return new { success = false, message = "facebookID and facebookAccessToken needed" };
		}
		User u = UserByFid(fid);
		string token = Guid.NewGuid().ToString("N");
		tokens[token] = fid;
		JToken fbUser = FB.Users["friends"].Concat(new[] { FB.Users["me"] }).FirstOrDefault(f => (string)f["id"] == fid);
		return new { userId = u.Id, userItemId = u.ItemId, accessToken = token, name = (string)fbUser?["name"], firstName = (string)fbUser?["first_name"] };
	}

	bool Authorized(string header)
	{
		// Token token="..."
		if (header == null) return false;
		int a = header.IndexOf('"'), b = header.LastIndexOf('"');
		return a >= 0 && b > a && tokens.ContainsKey(header.Substring(a + 1, b - a - 1));
	}

	object Call(string method, string path, string fids, JObject json, ref int status)
	{
		if (path == "/api/v2/stores/google-play/verify" && method == "POST")
		{
			string purchaseToken = (string)json["purchaseToken"];
			if (string.IsNullOrEmpty(purchaseToken)) { status = 400; return new { success = false, message = "purchaseToken needed" }; }
			if (!purchaseTokens.Add(purchaseToken)) { status = 422; return new { success = false, message = "duplicate purchase" }; }
			return new { success = true };
		}

		// /api/v2/users/{id}/{what...}
		string[] parts = path.Split('/');
		User u = parts.Length >= 6 && parts[3] == "users" ? users.Values.FirstOrDefault(x => x.Id == parts[4]) : null;
		if (u == null) { status = 404; return new { success = false, message = "not found: " + path }; }
		string what = string.Join("/", parts.Skip(5));
		List<User> friends = (fids ?? "").Split(',').Where(f => f != "" && f != u.FacebookId && users.ContainsKey(f)).Distinct().Select(f => users[f]).ToList();

		switch (method + " " + what)
		{
			case "POST game_progress":
				foreach (JToken e in (json["events"] as JArray) ?? new JArray())
					Apply(u, (string)e["eventType"], ((e["attr"] as JArray) ?? new JArray()).Select(t => (string)t).ToArray());
				u.LastPlay = DateTime.UtcNow;
				return new { success = true };
			case "GET game_progress":
				return Progress(u);
			case "GET message_count":
				int count = Inbox(u.FacebookId).Count;
				return new { success = true, anyMessage = count > 0, messageCount = count };
			case "GET messages":
				return new { messages = Inbox(u.FacebookId) };
			case "POST messages":
				foreach (JToken r in (json["requests"] as JArray) ?? new JArray())
					Inbox((string)r["to"]).Add(Message((string)r["fbRequestID"], u.FacebookId, r["type"], (int?)r["levelID"] ?? 0));
				HashSet<string> acks = new HashSet<string>(((json["acknowledgements"] as JArray) ?? new JArray()).Select(t => (string)t));
				Inbox(u.FacebookId).RemoveAll(m => acks.Contains((string)m["fbRequestID"]));
				return new { success = true };
			case "POST devices":
				return new { success = true };
			case "GET facebook_friends/game_score":
				// friends' scores on each level, best first; on a gate (10000+), the friends who gave the player a map piece
				var scores = friends.SelectMany(f => f.Levels.Where(l => l.Key < 10000 && l.Value > 0)
						.Select(l => new { levelID = l.Key, facebookID = f.FacebookId, score = l.Value }))
					.GroupBy(s => s.levelID)
					.Select(g => new JObject { ["levelID"] = g.Key, ["friendScores"] = JArray.FromObject(g.OrderByDescending(s => s.score).Select(s => new { s.facebookID, s.score })) })
					.Concat(u.Chapters.Where(c => c.Value.Friends.Count + c.Value.Bought > 0)
						.Select(c => new JObject { ["levelID"] = c.Key, ["friendScores"] = JArray.FromObject(
							c.Value.Friends.Concat(Enumerable.Range(1, c.Value.Bought).Select(i => "BUY" + i)).Select(f => new { facebookID = f, score = 0 })) }));
				return new { friendScoreList = scores, lastUpdate = DateTime.UtcNow };
			case "GET facebook_friends/level_progress":
				// each friend at the furthest level unlocked, with the time of the friend's last progress
				var latest = friends.Where(f => f.Levels.Keys.Any(k => k < 10000))
					.GroupBy(f => f.Levels.Keys.Where(k => k < 10000).Max())
					.Select(g => new { levelID = g.Key, currents = g.Select(f => f.FacebookId), lastPlay = g.Select(f => f.LastPlay) });
				return new { friendLatestLevelList = latest, lastUpdate = DateTime.UtcNow };
		}
		status = 404;
		return new { success = false, message = "not found: " + method + " " + path };
	}

	// one activity event (ServerUserManager.AddServerActivity); eventType by name, or by ActivityType's number
	static readonly string[] activityTypes = { "finishLevel", "unlockLevel", "unlockChapter", "unlockGate", "buyCharm", "addFriendMapPiece", "buyMapPiece" };

	void Apply(User u, string type, string[] attr)
	{
		if (int.TryParse(type, out int n) && n >= 0 && n < activityTypes.Length) type = activityTypes[n];
		int id = attr.Length > 0 && int.TryParse(attr[0], out int i) ? i : -1;
		switch (type)
		{
			case "buyCharm":
				if (attr.Length > 0 && !u.Charms.Contains(attr[0])) u.Charms.Add(attr[0]);
				return;
			case "finishLevel":
			case "unlockLevel":
				if (id < 0) return;
				if (id >= 10000) { Gate(u, id).Unlocked = true; return; }
				int score = type == "finishLevel" && attr.Length > 1 && int.TryParse(attr[1], out int s) ? s : 0;
				u.Levels[id] = Math.Max(score, u.Levels.TryGetValue(id, out int old) ? old : 0);
				return;
			case "unlockChapter":
			case "unlockGate":
				if (id >= 0) Gate(u, id).Unlocked = true;
				return;
			case "addFriendMapPiece":
				if (id >= 0 && attr.Length > 1 && !Gate(u, id).Friends.Contains(attr[1])) Gate(u, id).Friends.Add(attr[1]);
				return;
			case "buyMapPiece":
				if (id >= 0) Gate(u, id).Bought++;
				return;
		}
	}

	static Chapter Gate(User u, int id)
	{
		if (!u.Chapters.TryGetValue(id, out Chapter c)) u.Chapters[id] = c = new Chapter();
		return c;
	}

	static JObject Progress(User u)
	{
		return JObject.FromObject(new
		{
			facebookID = u.FacebookId,
			charms = u.Charms,
			levelData = u.Levels.Select(l => new { levelID = l.Key, score = l.Value }),
			chapterData = u.Chapters.Select(c => new { levelID = c.Key, status = c.Value.Unlocked ? "unlocked" : "locked", friends = c.Value.Friends, boughtMapPieces = c.Value.Bought }),
		});
	}

	void Save()
	{
		if (stateFile != null)
			File.WriteAllText(stateFile, JsonConvert.SerializeObject(new { users, inbox, purchaseTokens, nextId, nextRequest }));
	}

	User UserByFid(string fid)
	{
		if (!users.TryGetValue(fid, out User u))
		{
			int n = nextId++;
			users[fid] = u = new User { Id = n.ToString(), ItemId = (1000 + n).ToString(), FacebookId = fid };
		}
		return u;
	}

	List<JObject> Inbox(string fid)
	{
		if (!inbox.TryGetValue(fid ?? "", out List<JObject> list)) inbox[fid ?? ""] = list = new List<JObject>();
		return list;
	}

	static JObject Message(string fbRequestID, string from, JToken type, int levelId)
	{
		return new JObject { ["fbRequestID"] = fbRequestID, ["from"] = from, ["type"] = type, ["levelID"] = levelId };
	}
}
