// A plain stand-in for the game's server and for the Facebook graph calls the game makes (not their
// code). A small HTTP/1.1 server on 127.0.0.1 that keeps its world in memory: Facebook accounts and
// friendships, the weekly tournaments and their scores, lives and life requests between friends, and
// the purchase receipts it has verified. A test or the example sets the world up through the methods
// below, points the game's outside hosts here (WWW.hostOverride, WebRequest.DefaultWebProxy), and
// reads back what the game posted. Every answer is made from that state, in the JSON shapes the
// game's handlers parse; errors are JSON objects with "error" (bad call, unknown token) or
// "user_error" (a limit the player met), and a page it does not have is a bare 404. It also
// answers the connectivity check (any request sent in proxy form to www.google.com) and the
// tournament reset feed (remaining.php).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

public sealed class GameServer : IDisposable
{
	public sealed class Account
	{
		public string Id, Name, Email, Gender, Token, PushToken;
		/// <summary>When the account registered with the game; null while it has not.</summary>
		public DateTime? Joined;
		public readonly HashSet<string> Friends = new HashSet<string>();
	}

	public sealed class ScoreEntry { public string Uuid, User, Tournament; public int Score; public bool Bragged; }
	public sealed class LifeEntry { public string Uuid, From, To; public DateTime SentAt; public bool Received; }
	public sealed class RequestEntry { public string Uuid, From, To; public DateTime SentAt; public bool Answered; }
	public sealed class PurchaseEntry { public string Product, PurchaseToken; public bool Accepted; }
	public sealed class Tournament { public string Id; public DateTime Ends; }

	/// <summary>The game's API lives under "/<game>/api/" on its host.</summary>
	const string Api = "/api/";

	readonly object gate = new object();
	readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
	readonly CancellationTokenSource stopping = new CancellationTokenSource();
	readonly List<TcpClient> clients = new List<TcpClient>();
	readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
	readonly List<Tournament> tournaments = new List<Tournament>();
	readonly List<ScoreEntry> scores = new List<ScoreEntry>();
	readonly List<LifeEntry> lives = new List<LifeEntry>();
	readonly List<RequestEntry> requests = new List<RequestEntry>();
	readonly List<PurchaseEntry> purchases = new List<PurchaseEntry>();
	readonly List<string> log = new List<string>();
	readonly List<string> hung = new List<string>();
	int nextId = 1;

	/// <summary>The tutorial level config/level/ answers: six rows of nine BubbleType digits.</summary>
	public string Level = "123451234 234512345 345123451 451234512 512345123 000000000";
	/// <summary>How long after a life or a request to a friend before the next one may go.</summary>
	static readonly TimeSpan LifeLockOut = TimeSpan.FromHours(24);

	GameServer() { }

	/// <summary>Starts on a free port of 127.0.0.1, with a first tournament ending next Monday (UTC).</summary>
	public static GameServer Start()
	{
		GameServer server = new GameServer();
		DateTime today = DateTime.UtcNow.Date;
		server.SetTournament("tournament-1", today.AddDays(7 - ((int)today.DayOfWeek + 6) % 7));
		server.listener.Start();
		Task.Run(server.AcceptLoop);
		return server;
	}

	public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port; } }

	public void Stop()
	{
		if (stopping.IsCancellationRequested) { return; }
		stopping.Cancel();
		listener.Stop();
		lock (clients) { foreach (TcpClient client in clients) { client.Close(); } }
	}

	public void Dispose() { Stop(); }

	#region Setting up the world
	/// <summary>A Facebook account; joined means it has already registered with the game.</summary>
	public void AddFacebookUser(string id, string name, string email, string gender, string accessToken, bool joined = false)
	{
		Account account = new Account { Id = id, Name = name, Email = email, Gender = gender, Token = accessToken, Joined = joined ? DateTime.UtcNow : (DateTime?)null };
		lock (gate) { accounts[id] = account; }
	}

	public void AddFriendship(string a, string b) { lock (gate) { accounts[a].Friends.Add(b); accounts[b].Friends.Add(a); } }


	/// <summary>Starts a tournament; the one before it ends and keeps its scores.</summary>
	public void SetTournament(string id, DateTime ends) { lock (gate) { tournaments.Add(new Tournament { Id = id, Ends = ends.ToUniversalTime() }); } }

	/// <summary>A game another player finished in the current tournament.</summary>
	public string AddScore(string userId, int score) { lock (gate) { return NewScore(Joined(userId), score).Uuid; } }

	/// <summary>A friend sends the player a life, as their game would.</summary>
	public string SendLife(string fromId, string toId) { lock (gate) { return NewLife(Joined(fromId), toId).Uuid; } }

	/// <summary>A friend asks the player for a life, as their game would.</summary>
	public string RequestLife(string fromId, string toId) { lock (gate) { return NewRequest(Joined(fromId), toId).Uuid; } }

	/// <summary>Requests whose path contains the text get no answer until the server stops.</summary>
	public void Hang(string pathPart) { lock (gate) { hung.Add(pathPart); } }
	#endregion

	#region What was sent
	public Account GetAccount(string id) { lock (gate) { return accounts.TryGetValue(id, out Account a) ? a : null; } }
	public ScoreEntry[] Scores { get { lock (gate) { return scores.ToArray(); } } }
	public LifeEntry[] Lives { get { lock (gate) { return lives.ToArray(); } } }
	public RequestEntry[] Requests { get { lock (gate) { return requests.ToArray(); } } }
	public PurchaseEntry[] Purchases { get { lock (gate) { return purchases.ToArray(); } } }
	/// <summary>Every request as "METHOD host/path?query".</summary>
	public string[] Log { get { lock (gate) { return log.ToArray(); } } }
	#endregion

	#region HTTP
	sealed class Fail : Exception
	{
		public readonly int Status;
		public readonly JsonNode Body;
		public Fail(int status, string key, string message) : base(message)
		{
			Status = status;
			Body = new JsonObject { [key] = message };
		}

		/// <summary>A bare answer with no body, as for a page this server does not have.</summary>
		public Fail(int status) : base("Not Found")
		{
			Status = status;
		}
	}

	async Task AcceptLoop()
	{
		while (!stopping.IsCancellationRequested)
		{
			TcpClient client;
			try { client = await listener.AcceptTcpClientAsync(); }
			catch (Exception) { return; }
			client.NoDelay = true;
			lock (clients) { clients.Add(client); }
			new Thread(() => Serve(client)) { IsBackground = true }.Start();
		}
	}

	void Serve(TcpClient client)
	{
		try
		{
			using (client)
			{
				NetworkStream stream = client.GetStream();
				BufferedStream input = new BufferedStream(stream);
				string requestLine;
				while ((requestLine = ReadLine(input)) != null && requestLine.Length > 0)
				{
					Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					for (string line = ReadLine(input); !string.IsNullOrEmpty(line); line = ReadLine(input))
					{
						int colon = line.IndexOf(':');
						if (colon > 0) { headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim(); }
					}
					byte[] body = new byte[headers.TryGetValue("Content-Length", out string length) ? int.Parse(length) : 0];
					for (int read = 0, n; read < body.Length; read += n)
					{
						if ((n = input.Read(body, read, body.Length - read)) <= 0) { return; }
					}
					string[] parts = requestLine.Split(' ');
					string host = headers.TryGetValue(UnityEngine.WWW.OriginalHostHeader, out string original) ? original : headers.TryGetValue("Host", out string h) ? h : string.Empty;
					string target = parts.Length > 1 ? parts[1] : "/";
					if (Uri.TryCreate(target, UriKind.Absolute, out Uri absolute) && absolute.Scheme.StartsWith("http"))
					{
						host = absolute.Authority;
						target = absolute.PathAndQuery;
					}
					lock (gate) { log.Add(parts[0] + " " + host + target); }
					if (IsHung(target))
					{
						stopping.Token.WaitHandle.WaitOne();
						return;
					}
					byte[] answer = Answer(parts[0], host, target, Encoding.UTF8.GetString(body), out int status, out string type);
					string head = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Error") + "\r\nContent-Type: " + type + "\r\nContent-Length: " + answer.Length + "\r\n\r\n";
					byte[] response = Encoding.ASCII.GetBytes(head).Concat(answer).ToArray();
					stream.Write(response, 0, response.Length);
					if (headers.TryGetValue("Connection", out string connection) && connection.Equals("close", StringComparison.OrdinalIgnoreCase)) { return; }
				}
			}
		}
		catch (Exception) { }
		finally { lock (clients) { clients.Remove(client); } }
	}

	static string ReadLine(Stream input)
	{
		StringBuilder line = new StringBuilder();
		for (int b = input.ReadByte(); b != '\n'; b = input.ReadByte())
		{
			if (b < 0) { return line.Length > 0 ? line.ToString() : null; }
			if (b != '\r') { line.Append((char)b); }
		}
		return line.ToString();
	}

	bool IsHung(string target)
	{
		lock (gate) { return hung.Exists(part => target.Contains(part)); }
	}

	byte[] Answer(string method, string host, string target, string body, out int status, out string type)
	{
		int q = target.IndexOf('?');
		string path = q < 0 ? target : target.Substring(0, q);
		Dictionary<string, string> query = Fields(q < 0 ? string.Empty : target.Substring(q + 1));
		status = 200;
		type = "application/json";
		JsonNode json;
		try
		{
			lock (gate)
			{
				if (host.StartsWith("www.google.com"))
				{
					type = "text/html";
					return Encoding.UTF8.GetBytes("<html><body>ok</body></html>");
				}
				if (path == "/facebook_weekly_tourny/remaining.php")
				{
					type = "text/plain";
					Tournament current = Current;
					return Encoding.UTF8.GetBytes(current.Id + "|" + (int)Math.Max(0, (current.Ends - DateTime.UtcNow).TotalSeconds));
				}
				int api = path.IndexOf(Api);
				if (api > 0 && path.IndexOf('/', 1) == api)
				{
					json = Call(method, path.Substring(api + Api.Length).Trim('/'), query, Fields(body));
				}
				else
				{
					string[] graph = path.Trim('/').Split('/');
					if (graph.Length == 2 && graph[1] == "picture" && accounts.ContainsKey(graph[0]))
					{
						type = "image/png";
						// The real Graph API answers /{id}/picture by default with a redirect to
						// the image; this stub sends the PNG bytes in the reply itself.
						return Picture;
					}
					json = Graph(graph, query);
				}
			}
		}
		catch (Fail fail)
		{
			status = fail.Status;
			if (fail.Body == null) { return new byte[0]; }
			json = fail.Body;
		}
		catch (Exception e)
		{
			status = 500;
			json = new JsonObject { ["error"] = e.Message };
		}
		return Encoding.UTF8.GetBytes(json == null ? "null" : json.ToJsonString());
	}

	static Dictionary<string, string> Fields(string text)
	{
		Dictionary<string, string> fields = new Dictionary<string, string>();
		foreach (string pair in text.Split('&'))
		{
			if (pair.Length == 0) { continue; }
			int eq = pair.IndexOf('=');
			fields[WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq))] = eq < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(eq + 1));
		}
		return fields;
	}
	#endregion

	#region Facebook graph
	JsonNode Graph(string[] path, Dictionary<string, string> query)
	{
		Account me = null;
		if (query.TryGetValue("access_token", out string token)) { me = ByToken(token); }
		// The access token is read only from the query string here, while the real Graph API also
		// takes it from an Authorization header.
		if (path.Length == 1 && path[0] == "me" || path.Length == 3 && path[1] == "likes")
		{
			if (me == null || path[0] != "me" && path[0] != me.Id)
			{
				// The real Graph API puts an object with message, type and code under "error";
				// this stub puts only the message string there.
				throw new Fail(400, "error", "Invalid OAuth access token.");
			}
			if (path[0] == "me")
			{
				// An account that declined the email permission has no email in the reply.
				JsonObject profile = new JsonObject { ["id"] = me.Id, ["name"] = me.Name, ["gender"] = me.Gender };
				if (me.Email != null) { profile["email"] = me.Email; }
				return profile;
			}
			// No page can be liked here, so the likes list is always empty.
			return new JsonObject { ["data"] = new JsonArray() };
		}
		throw new Fail(404);
	}

	/// <summary>A 50x50 grey PNG (stored uncompressed, so over the 500 bytes the game asks of a picture).</summary>
	static readonly byte[] Picture = MakePicture(50);

	static byte[] MakePicture(int size)
	{
		byte[] pixels = new byte[size * (1 + size * 3)];
		for (int i = 0; i < pixels.Length; i++) { pixels[i] = i % (1 + size * 3) == 0 ? (byte)0 : (byte)160; }
		MemoryStream data = new MemoryStream();
		using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.NoCompression, true)) { zlib.Write(pixels, 0, pixels.Length); }
		MemoryStream png = new MemoryStream();
		png.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10 }, 0, 8);
		Chunk(png, "IHDR", new byte[] { 0, 0, 0, (byte)size, 0, 0, 0, (byte)size, 8, 2, 0, 0, 0 });
		Chunk(png, "IDAT", data.ToArray());
		Chunk(png, "IEND", new byte[0]);
		return png.ToArray();
	}

	static void Chunk(Stream png, string name, byte[] data)
	{
		byte[] typed = Encoding.ASCII.GetBytes(name).Concat(data).ToArray();
		uint crc = 0xFFFFFFFF;
		foreach (byte b in typed)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
		}
		crc = ~crc;
		png.Write(new byte[] { (byte)(data.Length >> 24), (byte)(data.Length >> 16), (byte)(data.Length >> 8), (byte)data.Length }, 0, 4);
		png.Write(typed, 0, typed.Length);
		png.Write(new byte[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
	}
	#endregion

	#region Game server API
	JsonNode Call(string method, string route, Dictionary<string, string> query, Dictionary<string, string> form)
	{
		Tournament current = Current;
		switch (method + " " + route)
		{
			case "GET config/level":
				return new JsonObject { ["level"] = Level };
			case "GET config/manifest":
				return new JsonObject
				{
					["probabilities"] = new JsonArray(new JsonObject { ["group"] = "default", ["probability"] = 1 }),
					["groups"] = new JsonObject { ["default"] = new JsonObject { ["version"] = 1, ["level"] = Level } }
				};
			case "GET tournament":
				return new JsonObject { ["tournaments"] = new JsonArray(new JsonObject { ["tournamentUUID"] = current.Id, ["ends"] = Date(current.Ends) }) };
			case "POST purchase":
				return Purchase(form);
			case "POST user":
				return Register(Body(form, "json"));
			case "GET user":
				Account found = query.TryGetValue("id", out string id) ? accounts.GetValueOrDefault(id) : null;
				if (found == null || found.Joined == null) { throw new Fail(404, "user_error", "Unknown user"); }
				return new JsonObject { ["users"] = new JsonArray(UserJson(found)) };
		}

		Account me = Caller(query);
		List<Account> friends = me.Friends.Select(f => accounts[f]).Where(f => f.Joined != null).ToList();
		switch (method + " " + route)
		{
			case "GET user/friends":
				int limit = Limit(query, 1000);
				return new JsonObject { ["friends"] = new JsonArray(new[] { me }.Concat(friends).Where(a => a.Joined != null).Take(limit).Select(UserJson).ToArray()) };
			case "POST user/token":
				me.PushToken = Text(Body(form, "json"), "token");
				return new JsonObject { ["token"] = me.PushToken };
			case "GET user/recommended":
				string filter = query.GetValueOrDefault("filter");
				if (filter != "life" && filter != "request") { throw new Fail(400, "error", "Unknown filter"); }
				return new JsonObject { ["friends"] = new JsonArray(friends.Where(f => filter == "life" ? CanSend(me, f.Id) : CanAsk(me, f.Id)).Select(UserJson).ToArray()) };
			case "GET score":
				if (!query.TryGetValue("tournament", out string tournament))
				{
					return new JsonObject { ["scores"] = Ranked(current.Id, me, friends, 1000) };
				}
				if (!tournaments.Exists(t => t.Id == tournament)) { throw new Fail(404, "user_error", "Unknown tournament"); }
				return new JsonObject { ["scores"] = Ranked(tournament, me, friends, Limit(query, 3)) };
			case "POST score":
				JsonNode posted = Body(form, "json");
				if (!(posted["score"] is JsonValue value) || !value.TryGetValue(out int points) || points < 0) { throw new Fail(400, "error", "Bad score"); }
				ScoreEntry entry = NewScore(me, points);
				return new JsonObject { ["uuid"] = entry.Uuid, ["score"] = entry.Score, ["tournament"] = entry.Tournament };
			case "POST score/brag":
				string uuid = Text(Body(form, "json"), "score");
				ScoreEntry bragged = scores.Find(s => s.Uuid == uuid && s.User == me.Id);
				if (bragged == null) { throw new Fail(404, "user_error", "Unknown score"); }
				bragged.Bragged = true;
				return new JsonObject { ["score"] = uuid, ["bragged"] = true };
			case "GET life/available":
				return JsonValue.Create(friends.Exists(f => CanSend(me, f.Id)));
			case "GET request/available":
				return new JsonArray(friends.Where(f => !CanAsk(me, f.Id)).Select(f => (JsonNode)f.Id).ToArray());
			case "GET life":
				return new JsonObject { ["lives"] = new JsonArray(lives.Where(x => x.To == me.Id && !x.Received).Select(x => (JsonNode)new JsonObject { ["lifeUUID"] = x.Uuid, ["sendingUser"] = x.From, ["sentAt"] = Date(x.SentAt) }).ToArray()) };
			case "GET request":
				return new JsonObject { ["request"] = new JsonArray(requests.Where(x => x.To == me.Id && !x.Answered).Select(x => (JsonNode)new JsonObject { ["requestUUID"] = x.Uuid, ["user"] = x.From, ["sentAt"] = Date(x.SentAt) }).ToArray()) };
			case "POST life":
				if (form.ContainsKey("feedback"))
				{
					return new JsonObject { ["received"] = Receive(me, Body(form, "feedback") as JsonArray) };
				}
				return SendLife(me, friends, Body(form, "json"));
			case "POST life/multi":
				return Multi(me, Body(form, "json"));
			case "POST request":
				return Ask(me, friends, Body(form, "json"));
		}
		throw new Fail(404, "error", "Unknown API call: " + method + " " + route);
	}

	Account ByToken(string token) { return accounts.Values.FirstOrDefault(a => a.Token == token); }

	/// <summary>The latest tournament: the one running now.</summary>
	Tournament Current { get { return tournaments[tournaments.Count - 1]; } }

	static int Limit(Dictionary<string, string> query, int otherwise)
	{
		return query.TryGetValue("limit", out string text) && int.TryParse(text, out int limit) ? limit : otherwise;
	}

	Account Caller(Dictionary<string, string> query)
	{
		string token = query.GetValueOrDefault("facebookToken");
		Account me = string.IsNullOrEmpty(token) ? null : ByToken(token);
		if (me == null) { throw new Fail(401, "error", "Unknown facebookToken"); }
		return me;
	}

	static JsonNode Body(Dictionary<string, string> form, string field)
	{
		try
		{
			JsonNode body = form.TryGetValue(field, out string text) ? JsonNode.Parse(text) : null;
			if (body != null) { return body; }
		}
		catch (JsonException) { }
		throw new Fail(400, "error", "Bad request body");
	}

	static string Text(JsonNode body, string key)
	{
		JsonNode value = body is JsonObject ? body[key] : null;
		if (value is JsonValue && value.GetValueKind() == JsonValueKind.String && value.GetValue<string>().Length > 0) { return value.GetValue<string>(); }
		throw new Fail(400, "error", "Missing " + key);
	}

	static string Date(DateTime utc) { return utc.ToString("yyyy-MM-ddTHH:mm:ssZ"); }

	string NewId(string kind) { return kind + "-" + (nextId++); }

	Account Joined(string id)
	{
		Account account = accounts[id];
		account.Joined = account.Joined ?? DateTime.UtcNow;
		return account;
	}

	JsonNode UserJson(Account a)
	{
		return new JsonObject { ["userID"] = a.Id, ["name"] = a.Name, ["email"] = a.Email, ["added"] = Date(a.Joined.Value), ["played"] = scores.Exists(s => s.User == a.Id) };
	}

	JsonNode Register(JsonNode body)
	{
		Account account = accounts.GetValueOrDefault(Text(body, "facebookID"));
		if (account == null || account.Token != Text(body, "facebookToken")) { throw new Fail(401, "error", "Facebook token does not match the user"); }
		return UserJson(Joined(account.Id));
	}

	ScoreEntry NewScore(Account user, int score)
	{
		ScoreEntry entry = new ScoreEntry { Uuid = NewId("score"), User = user.Id, Tournament = Current.Id, Score = score };
		scores.Add(entry);
		return entry;
	}

	/// <summary>The best score of the player and each friend in the tournament, highest first.</summary>
	JsonArray Ranked(string tournament, Account me, List<Account> friends, int limit)
	{
		HashSet<string> circle = new HashSet<string>(friends.Select(f => f.Id)) { me.Id };
		var best = scores.Where(s => s.Tournament == tournament && circle.Contains(s.User)).GroupBy(s => s.User)
			.Select(g => new { user = g.Key, score = g.Max(s => s.Score) }).OrderByDescending(b => b.score).Take(limit).ToList();
		return new JsonArray(best.Select((b, i) => (JsonNode)new JsonObject { ["user"] = b.user, ["score"] = b.score, ["rank"] = i + 1 }).ToArray());
	}

	bool CanSend(Account me, string friend)
	{
		return !lives.Exists(x => x.From == me.Id && x.To == friend && DateTime.UtcNow - x.SentAt < LifeLockOut);
	}

	bool CanAsk(Account me, string friend)
	{
		return !requests.Exists(x => x.From == me.Id && x.To == friend && DateTime.UtcNow - x.SentAt < LifeLockOut);
	}

	LifeEntry NewLife(Account from, string to)
	{
		LifeEntry life = new LifeEntry { Uuid = NewId("life"), From = from.Id, To = to, SentAt = DateTime.UtcNow };
		lives.Add(life);
		return life;
	}

	RequestEntry NewRequest(Account from, string to)
	{
		RequestEntry request = new RequestEntry { Uuid = NewId("request"), From = from.Id, To = to, SentAt = DateTime.UtcNow };
		requests.Add(request);
		return request;
	}

	JsonNode SendLife(Account me, List<Account> friends, JsonNode body)
	{
		string to = Text(body, "receivingUser");
		bool overrideLimit = body["overrideLimit"] is JsonValue o && o.GetValueKind() == JsonValueKind.True;
		if (!friends.Exists(f => f.Id == to)) { throw new Fail(403, "user_error", "Not a friend who plays"); }
		if (!overrideLimit && !CanSend(me, to)) { throw new Fail(403, "user_error", "A life was already sent to this friend"); }
		NewLife(me, to);
		return new JsonArray(new JsonObject { ["receivingUser"] = to, ["lockOut"] = (int)LifeLockOut.TotalSeconds });
	}

	/// <summary>Marks the player's lives received; the count of those that were waiting.</summary>
	int Receive(Account me, JsonArray ids)
	{
		if (ids == null) { throw new Fail(400, "error", "Bad request body"); }
		int count = 0;
		foreach (JsonNode id in ids)
		{
			LifeEntry life = lives.Find(x => x.Uuid == id?.ToString() && x.To == me.Id && !x.Received);
			if (life != null) { life.Received = true; count++; }
		}
		return count;
	}

	/// <summary>{"receive": [life ids], "send": [{requestID, receivingUser: [ids]}]}: lives taken in,
	/// and lives sent back to the friends who asked.</summary>
	JsonNode Multi(Account me, JsonNode body)
	{
		JsonObject answer = new JsonObject();
		if (body["receive"] is JsonArray receive)
		{
			answer["received"] = receive.Count > 0 && Receive(me, receive) == receive.Count;
		}
		if (body["send"] is JsonArray send)
		{
			JsonArray sent = new JsonArray();
			foreach (JsonNode item in send)
			{
				string requestId = item?["requestID"]?.ToString();
				foreach (JsonNode user in item?["receivingUser"] as JsonArray ?? new JsonArray())
				{
					RequestEntry request = requests.Find(x => x.Uuid == requestId && x.From == user?.ToString() && x.To == me.Id && !x.Answered);
					if (request == null)
					{
						sent.Add(new JsonObject { ["receivingUser"] = user?.ToString(), ["error"] = "No open request from this user" });
						continue;
					}
					request.Answered = true;
					NewLife(me, request.From);
					sent.Add(request.From);
				}
			}
			answer["sent"] = sent;
		}
		if (answer.Count == 0) { throw new Fail(400, "error", "Nothing to send or receive"); }
		return answer;
	}

	JsonNode Ask(Account me, List<Account> friends, JsonNode body)
	{
		JsonArray asked = new JsonArray();
		foreach (JsonNode user in body["receivingUsers"] as JsonArray ?? new JsonArray())
		{
			string to = user?.ToString();
			if (friends.Exists(f => f.Id == to) && CanAsk(me, to))
			{
				asked.Add(new JsonObject { ["requestUUID"] = NewRequest(me, to).Uuid, ["user"] = to });
			}
		}
		if (asked.Count == 0) { throw new Fail(403, "user_error", "None of these friends can be asked now"); }
		return new JsonObject { ["requests"] = asked };
	}

	/// <summary>true for a well formed Google receipt not seen before, false otherwise.</summary>
	JsonNode Purchase(Dictionary<string, string> form)
	{
		PurchaseEntry entry = new PurchaseEntry();
		try
		{
			JsonNode body = Body(form, "json");
			entry.Product = Text(body, "product");
			entry.PurchaseToken = Text(body["receipt"], "purchaseToken");
			entry.Accepted = Text(body, "platform") == "google" && !purchases.Exists(p => p.Accepted && p.PurchaseToken == entry.PurchaseToken);
		}
		catch (Fail) { }
		purchases.Add(entry);
		return JsonValue.Create(entry.Accepted);
	}
	#endregion
}
