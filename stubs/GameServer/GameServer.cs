// Stand-in for the game's HTTP server. It speaks the client's protocol (AbstractNetworkAction): it reads the
// form field `data` that the client encrypts, answers each API path with the JSON file of that path from a data
// folder, encrypts and compresses the answer as the client's decryptWWW expects for the client's version, sends
// the checksum headers the client checks, and logs each request. It computes nothing of the game's: the answers
// are the files (or a test's overrides), with their result codes as they hold them; it keeps only who is in a co-op
// or raid room (who made it, who entered it), whose info lists those members.
//
// Data folder layout (for a request to /a/b?x=1):
//   version.txt    the server's version, put into each answer that names none (the client checks it)
//   a/b@x=1.json   the answer to that path and query, and to that query with more fields after it (?x=1&y=2) that
//                  have no file of their own
//   a/b@x=1&y=2.json   the answer to that path and query when the request's data holds y=2 (the data's fields count as
//                  the query's, after it: a/b@y=2.json when there is no query)
//   a/b.json       the answer to that path
//   a/b            a file named as the path itself is sent unchanged (images, the plain splash answer)
//   accounts/T/a/b.json, accounts/T/a/b@x=1.json
//                  the answer to the device whose guest token (form field `t`) is T, where it is not the others'
//                  (a second player on the same server: its own user)
//   accounts/newdevice/a/b.json
//                  the answer to a device that sends no guest token (an empty `t`, or none): one that has not
//                  registered yet, until an answer hands it a token
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class GameServer
	{
		// One logged request: the path with its query, the form fields and the decrypted `data` field.
		public class Request
		{
			public string Path;
			public string Query;
			public Dictionary<string, string> Form = new Dictionary<string, string>();
			public string Data;
			public int Status;
		}

		// The accounts/ folder of the device that has no guest token yet.
		public const string NewDevice = "newdevice";

		public static string DefaultDataFolder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "data"); }
		}

		public string DataFolder { get; private set; }
		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

		// The client version used for a request that sends no `ver` field (until one has been seen).
		public string ClientVersion = "1.0.0";
		// The server's version (the data folder's version.txt), put into each answer that names none.
		public string ServerVersion;
		public TextWriter Log = Console.Out;
		// Where the answers send the client for its raid and co-op rooms, as the real server names its node server: the
		// WebSocket relay stand-in on this machine. The data writes "{relay.host}" and "{relay.port}" for it.
		public string RelayHost = "127.0.0.1";
		public int RelayPort = 8081;

		private readonly List<Request> requests = new List<Request>();
		private readonly Dictionary<string, string> answers = new Dictionary<string, string>();
		private readonly Dictionary<string, byte[]> rawAnswers = new Dictionary<string, byte[]>();
		private readonly List<string> keys = new List<string>();
		private string currentKey = Protocol.DEFAULT_KEY;
		// each device's key (by its guest token), as the real server keeps each user's: the one that its requests were
		// last encrypted with, or the one last handed to it; an answer to a request that sends no data is encrypted so
		private readonly Dictionary<string, string> deviceKeys = new Dictionary<string, string>();
		// the members that have entered each co-op room ("room/member")
		private readonly HashSet<string> coopRoomMembers = new HashSet<string>();
		// the raid room that each member has made or entered last ("db/room", by member)
		private readonly Dictionary<string, string> raidMemberRooms = new Dictionary<string, string>();
		private readonly object gate = new object();
		private HttpListener listener;
		private Task loop;

		public GameServer(string dataFolder = null, int port = 0)
		{
			DataFolder = dataFolder ?? DefaultDataFolder;
			Port = port;
			keys.Add(Protocol.DEFAULT_KEY);
			string versionFile = Path.Combine(DataFolder, "version.txt");
			if (File.Exists(versionFile)) ServerVersion = File.ReadAllText(versionFile).Trim();
			// Keys that the answers hand out (nHash) are the keys the client encrypts with afterwards.
			if (Directory.Exists(DataFolder))
			{
				foreach (string file in Directory.GetFiles(DataFolder, "*.json", SearchOption.AllDirectories))
				{
					AddKeyOf(File.ReadAllText(file));
				}
			}
		}

		public IReadOnlyList<Request> Requests
		{
			get { lock (gate) { return requests.ToArray(); } }
		}

		// Answers the path (with "?query" for that query only) with this JSON instead of the data folder's file.
		public void SetAnswer(string path, string json)
		{
			lock (gate) { answers[path] = json; rawAnswers.Remove(path); AddKeyOf(json); }
		}

		// Answers the path with these bytes as they are, unencrypted.
		public void SetRawAnswer(string path, byte[] body)
		{
			lock (gate) { rawAnswers[path] = body; answers.Remove(path); }
		}

		public GameServer Start()
		{
			if (Port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add(BaseUrl + "/");
			listener.Start();
			loop = Task.Run(Serve);
			WriteLog("game server on " + BaseUrl + ", data " + DataFolder);
			return this;
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Close();
			listener = null;
			try { loop.Wait(1000); } catch (AggregateException) { }
		}

		private async Task Serve()
		{
			while (listener != null && listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		private void Handle(HttpListenerContext context)
		{
			Request request = new Request();
			request.Path = context.Request.Url.AbsolutePath;
			request.Query = context.Request.Url.Query.TrimStart('?');
			try
			{
				byte[] body;
				using (MemoryStream ms = new MemoryStream())
				{
					context.Request.InputStream.CopyTo(ms);
					body = ms.ToArray();
				}
				request.Form = Form.Parse(context.Request.ContentType, body);
				Answer(context.Response, request);
			}
			catch (Exception e)
			{
				request.Status = 500;
				context.Response.StatusCode = 500;
				WriteLog("  error: " + e.Message);
			}
			finally
			{
				context.Response.Close();
			}
		}

		private void Answer(HttpListenerResponse response, Request request)
		{
			string version;
			string key;
			string account;
			request.Form.TryGetValue("t", out account);
			if (string.IsNullOrEmpty(account)) account = NewDevice;
			lock (gate)
			{
				if (request.Form.TryGetValue("ver", out version)) ClientVersion = version;
				version = ClientVersion;
				if (account == null || !deviceKeys.TryGetValue(account, out key)) key = currentKey;
				string data;
				if (request.Form.TryGetValue("data", out data))
				{
					foreach (string k in new[] { currentKey }.Concat(keys))
					{
						request.Data = Protocol.DecryptRequest(k, data);
						if (request.Data != null) { key = k; if (account != null) deviceKeys[account] = k; break; }
					}
				}
				requests.Add(request);
			}
			string full = request.Query.Length > 0 ? request.Path + "?" + request.Query : request.Path;
			WriteLog(full + (request.Data != null ? " " + request.Data : ""));

			byte[] raw = FindRaw(full, request.Path);
			if (raw != null)
			{
				Send(response, request, raw, null);
				return;
			}
			string json = FindJson(full, request.Path, request.Query, account, request.Data);
			if (json == null)
			{
				request.Status = 404;
				response.StatusCode = 404;
				WriteLog("  no answer for " + full);
				return;
			}

			json = json.Replace("{relay.host}", RelayHost).Replace("{relay.port}", RelayPort.ToString());
			JsonNode node = JsonNode.Parse(json);
			KeepCoopRoomMembers(request.Path, request.Data, node as JsonObject);
			KeepRaidRoomMembers(request.Path, request.Data, node as JsonObject);
			if (node is JsonObject obj && !obj.ContainsKey("Version") && ServerVersion != null)
			{
				obj["Version"] = ServerVersion;
			}
			string text = node.ToJsonString(new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			byte[] encoded = Protocol.EncodeAnswer(Protocol.VersionNumber(version), key, text);
			Send(response, request, encoded, Protocol.ChecksumHeaders(encoded));
			lock (gate) { if (AddKeyOf(text, true) && account != null) deviceKeys[account] = currentKey; }
		}

		// A 2-player co-op room, as the server keeps it: a member is in it once its entry (/twomancellbattle/enterroom) has
		// been answered; the room's info (roominfo) lists its maker (the answer's first member) and the members that have
		// entered, of the members that the answer names.
		private void KeepCoopRoomMembers(string path, string data, JsonObject answer)
		{
			if (answer == null) return;
			if (path == "/twomancellbattle/enterroom" && answer["result"]?.ToString() == "1")
			{
				lock (gate) coopRoomMembers.Add(answer["ri"] + "/" + answer["mi"]);
			}
			if (path == "/twomancellbattle/roominfo" && answer["rml"] is JsonArray members && data != null)
			{
				string room = JsonNode.Parse(data)["ri"]?.ToString();
				lock (gate)
				{
					for (int i = members.Count - 1; i > 0; i--)
					{
						if (!coopRoomMembers.Contains(room + "/" + members[i]["mi"])) members.RemoveAt(i);
					}
				}
			}
		}

		// A raid room, as the server keeps it: a member is in the room that it has made (/coopraidv2battle/createroom) or
		// entered (/coopraidv2battle/enterroom) last, once the server has answered it, and has left the one before; the
		// room's info (roominfo) lists those in it, of the members that the answer names.
		private void KeepRaidRoomMembers(string path, string data, JsonObject answer)
		{
			if (answer == null) return;
			if ((path == "/coopraidv2battle/createroom" || path == "/coopraidv2battle/enterroom") && answer["result"]?.ToString() == "1")
			{
				lock (gate) raidMemberRooms[answer["mi"].ToString()] = answer["edn"] + "/" + answer["ri"];
			}
			if (path == "/coopraidv2battle/roominfo" && answer["rml"] is JsonArray members && data != null)
			{
				JsonNode asked = JsonNode.Parse(data);
				string room = asked["edn"] + "/" + asked["ri"];
				lock (gate)
				{
					for (int i = members.Count - 1; i >= 0; i--)
					{
						string entered;
						if (!raidMemberRooms.TryGetValue(members[i]["mi"].ToString(), out entered) || entered != room) members.RemoveAt(i);
					}
				}
			}
		}

		private void Send(HttpListenerResponse response, Request request, byte[] body, Dictionary<string, string> headers)
		{
			request.Status = 200;
			response.StatusCode = 200;
			if (headers != null)
			{
				foreach (var h in headers) response.Headers[h.Key] = h.Value;
			}
			response.ContentLength64 = body.Length;
			response.OutputStream.Write(body, 0, body.Length);
		}

		private byte[] FindRaw(string full, string path)
		{
			lock (gate)
			{
				byte[] body;
				if (rawAnswers.TryGetValue(full, out body) || rawAnswers.TryGetValue(path, out body)) return body;
			}
			string file = DataFile(path);
			return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		private string FindJson(string full, string path, string query, string account, string data)
		{
			lock (gate)
			{
				string json;
				if (answers.TryGetValue(full, out json) || answers.TryGetValue(path, out json)) return json;
			}
			string own = account != null ? FindFile("accounts/" + account + path, query, data) : null;
			return own ?? FindFile(path, query, data);
		}

		private string FindFile(string path, string query, string data)
		{
			string file = DataFile(path);
			if (file == null) return null;
			JsonObject fields = null;
			// a request that names a field twice (the point store's purchase sends nowPt twice) is keyed on none
			try { fields = data != null ? JsonNode.Parse(data) as JsonObject : null; _ = fields?.Count; } catch (Exception e) when (e is JsonException || e is ArgumentException) { fields = null; }
			foreach (var field in fields ?? new JsonObject())
			{
				string keyed = file + "@" + (query.Length > 0 ? query + "&" : "") + field.Key + "=" + field.Value + ".json";
				if (field.Value is JsonValue && File.Exists(keyed)) return File.ReadAllText(keyed);
			}
			for (string q = query; q.Length > 0; q = q.Substring(0, Math.Max(q.LastIndexOf('&'), 0)))
			{
				if (File.Exists(file + "@" + q + ".json")) return File.ReadAllText(file + "@" + q + ".json");
			}
			return File.Exists(file + ".json") ? File.ReadAllText(file + ".json") : null;
		}

		private string DataFile(string path)
		{
			string root = Path.GetFullPath(DataFolder);
			string file = Path.GetFullPath(Path.Combine(root, path.Trim('/')));
			return file.StartsWith(root + Path.DirectorySeparatorChar) ? file : null;
		}

		// A key that an answer hands out as nHash; with `use`, the client encrypts with it from now on.
		private bool AddKeyOf(string json, bool use = false)
		{
			JsonObject obj;
			try { obj = JsonNode.Parse(json) as JsonObject; } catch (JsonException) { return false; }
			if (obj == null || !obj.ContainsKey("nHash") || !(obj["nHash"] is JsonValue)) return false;
			string key = obj["nHash"].GetValue<string>();
			if (!keys.Contains(key)) keys.Add(key);
			if (use) currentKey = key;
			return true;
		}

		private void WriteLog(string line)
		{
			lock (gate) { if (Log != null) Log.WriteLine("[GameServer] " + line); }
		}
	}
}
