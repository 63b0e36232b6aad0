// Stand-in for the game's WebSocket relay (the node server of raid and 2-player co-op rooms), written from what the
// client's sockets (QuizWebSocketBase, RaidWebSocket, Coop2PWebSocket) send and expect back. It computes nothing of
// the game's: it keeps the rooms' members and passes each packet, unchanged, to the members that its "t" names.
//  - the first packet of a connection is REGISTER (c=1): room "g", room DB number "db", member "f", login time "lt";
//    the room's other members are told of the login (d=MEMBER_LOGIN_STATUS, ls=1), and of the logout when it closes;
//  - HEARTBEAT (c=1000) is answered with "lt": the seconds since the relay last heard from that client before it
//    (-1 when the client has not registered);
//  - packets for the server itself (an empty "t"): PARTY_MEMBER_NUM is answered with the room's members ("nmn",
//    "ml"), KILL_MEMBER closes that member's connection; the others (the room's recruiting time-out) are ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace RaidRelay
{
	public class Relay
	{
		// PACKET_TYPE and PACKET_TYPE_DETAIL values of the client's PacketType.cs that the relay reads or writes
		const int TYPE_REGISTER = 1;
		const int TYPE_QUIZ_NETWORK = 91;
		const int TYPE_HEARTBEAT = 1000;
		const int DETAIL_PARTY_MEMBER_NUM = 10003;
		const int DETAIL_KILL_MEMBER = 10004;
		const int DETAIL_MEMBER_LOGIN_STATUS = 100003;
		const int DETAIL_INVALID_CONNECTION = 100006;

		class Member
		{
			public string Room;
			public long Id;
			public long LoginTime;
			public WebSocket Socket;
			public DateTime LastReceived = DateTime.UtcNow;
			public readonly SemaphoreSlim Sending = new SemaphoreSlim(1, 1);
		}

		public int Port { get; private set; }
		public string Url { get { return "ws://127.0.0.1:" + Port; } }
		public TextWriter Log = Console.Out;

		readonly Dictionary<string, List<Member>> rooms = new Dictionary<string, List<Member>>();
		readonly object gate = new object();
		HttpListener listener;
		Task loop;

		public Relay(int port = 0)
		{
			Port = port;
		}

		// The member ids of a room ("db/g"), as they have registered.
		public long[] Members(string room)
		{
			lock (gate)
			{
				List<Member> list;
				return rooms.TryGetValue(room, out list) ? list.Select(m => m.Id).ToArray() : new long[0];
			}
		}

		public Relay Start()
		{
			if (Port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				Port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
			listener.Start();
			loop = Task.Run(Serve);
			WriteLog("relay on " + Url);
			return this;
		}

		public void Stop()
		{
			if (listener == null) return;
			// a connection that its client has dropped throws as the listener closes it (its response can't be written
			// out): the relay stops all the same
			try { listener.Close(); } catch (Exception) { }
			listener = null;
			try { loop.Wait(1000); } catch (AggregateException) { }
		}

		async Task Serve()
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
				if (!context.Request.IsWebSocketRequest)
				{
					context.Response.StatusCode = 400;
					context.Response.Close();
					continue;
				}
				_ = Task.Run(() => Connection(context));
			}
		}

		async Task Connection(HttpListenerContext context)
		{
			WebSocket socket;
			try
			{
				socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
			}
			catch (Exception)
			{
				return;
			}
			Member member = new Member { Socket = socket };
			byte[] buffer = new byte[64 * 1024];
			try
			{
				while (socket.State == WebSocketState.Open)
				{
					using (MemoryStream message = new MemoryStream())
					{
						WebSocketReceiveResult result;
						do
						{
							result = await socket.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
							if (result.MessageType == WebSocketMessageType.Close)
							{
								await socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
								return;
							}
							message.Write(buffer, 0, result.Count);
						}
						while (!result.EndOfMessage);
						foreach (string packet in Encoding.UTF8.GetString(message.ToArray()).Split('|'))
						{
							if (packet.Length > 0) await Receive(member, packet);
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				await Leave(member);
			}
		}

		async Task Receive(Member member, string packet)
		{
			// a packet may name a key twice (the reconnect data's member list "g" beside the room "g"): the last one holds
			JsonElement json = JsonDocument.Parse(packet).RootElement;
			if (json.ValueKind != JsonValueKind.Object) return;
			DateTime now = DateTime.UtcNow;
			double gap = (now - member.LastReceived).TotalSeconds;
			member.LastReceived = now;
			int type = Int(json, "c");

			if (type == TYPE_REGISTER)
			{
				await Register(member, json);
				return;
			}
			if (type == TYPE_HEARTBEAT)
			{
				JsonObject reply = new JsonObject { ["c"] = TYPE_HEARTBEAT, ["lt"] = member.Room == null ? -1 : gap };
				await SendTo(member, reply.ToJsonString());
				return;
			}
			if (member.Room == null) return;

			List<long> to = (json.TryGetProperty("t", out JsonElement t) ? t.GetString() ?? "" : "").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(long.Parse).ToList();
			if (to.Count > 0)
			{
				foreach (Member target in RoomMembers(member.Room).Where(m => to.Contains(m.Id) && m != member))
				{
					await SendTo(target, packet);
				}
				return;
			}

			// for the server itself
			int detail = Int(json, "d");
			if (type == TYPE_QUIZ_NETWORK && detail == DETAIL_PARTY_MEMBER_NUM)
			{
				JsonArray list = new JsonArray();
				List<Member> members = RoomMembers(member.Room);
				foreach (Member m in members)
				{
					list.Add(new JsonObject { ["m"] = m.Id.ToString(), ["lt"] = m.LoginTime.ToString() });
				}
				JsonObject reply = new JsonObject { ["c"] = TYPE_QUIZ_NETWORK, ["d"] = DETAIL_PARTY_MEMBER_NUM, ["nmn"] = members.Count, ["ml"] = list };
				await SendTo(member, reply.ToJsonString());
			}
			else if (type == TYPE_QUIZ_NETWORK && detail == DETAIL_KILL_MEMBER)
			{
				long id = Long(json, "lomid");
				foreach (Member target in RoomMembers(member.Room).Where(m => m.Id == id && m != member))
				{
					WriteLog("kill " + id + " in room " + member.Room);
					await Close(target);
				}
			}
		}

		async Task Register(Member member, JsonElement json)
		{
			member.Room = Long(json, "db") + "/" + Long(json, "g");
			member.Id = Long(json, "f");
			member.LoginTime = Long(json, "lt");
			List<Member> others;
			List<Member> doubles;
			lock (gate)
			{
				List<Member> list;
				if (!rooms.TryGetValue(member.Room, out list))
				{
					list = new List<Member>();
					rooms.Add(member.Room, list);
				}
				doubles = list.Where(m => m.Id == member.Id).ToList();
				list.RemoveAll(m => m.Id == member.Id);
				others = list.ToList();
				list.Add(member);
			}
			WriteLog("member " + member.Id + " joins room " + member.Room + " (" + (others.Count + 1) + " in the room)");
			foreach (Member old in doubles)
			{
				// the same member connected again: the older connection is told and closed
				old.Room = null;
				await SendTo(old, new JsonObject { ["c"] = TYPE_QUIZ_NETWORK, ["d"] = DETAIL_INVALID_CONNECTION }.ToJsonString());
				await Close(old);
			}
			if (doubles.Count > 0) return;
			string login = LoginStatus(member, true);
			foreach (Member other in others)
			{
				await SendTo(other, login);
			}
		}

		async Task Leave(Member member)
		{
			string room = member.Room;
			if (room == null) return;
			member.Room = null;
			List<Member> others;
			lock (gate)
			{
				List<Member> list;
				if (!rooms.TryGetValue(room, out list) || !list.Remove(member)) return;
				if (list.Count == 0) rooms.Remove(room);
				others = list.ToList();
			}
			WriteLog("member " + member.Id + " leaves room " + room);
			string logout = LoginStatus(member, false);
			foreach (Member other in others)
			{
				await SendTo(other, logout);
			}
		}

		static string LoginStatus(Member member, bool isLogin)
		{
			JsonObject json = new JsonObject { ["c"] = TYPE_QUIZ_NETWORK, ["d"] = DETAIL_MEMBER_LOGIN_STATUS, ["f"] = member.Id.ToString(), ["ls"] = isLogin ? 1 : 0 };
			if (isLogin) json["lt"] = member.LoginTime.ToString();
			return json.ToJsonString();
		}

		List<Member> RoomMembers(string room)
		{
			lock (gate)
			{
				List<Member> list;
				return room != null && rooms.TryGetValue(room, out list) ? list.ToList() : new List<Member>();
			}
		}

		static async Task SendTo(Member member, string text)
		{
			await member.Sending.WaitAsync();
			try
			{
				if (member.Socket.State != WebSocketState.Open) return;
				byte[] bytes = Encoding.UTF8.GetBytes(text);
				await member.Socket.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None);
			}
			catch (Exception)
			{
			}
			finally
			{
				member.Sending.Release();
			}
		}

		async Task Close(Member member)
		{
			await Leave(member);
			try
			{
				await member.Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
			}
			catch (Exception)
			{
			}
		}

		static int Int(JsonElement json, string key)
		{
			return (int)Long(json, key);
		}

		// a number, or a number written as a string (the client writes ids and times as strings)
		static long Long(JsonElement json, string key)
		{
			JsonElement value;
			if (!json.TryGetProperty(key, out value)) return 0;
			if (value.ValueKind == JsonValueKind.String)
			{
				long parsed;
				return long.TryParse(value.GetString(), out parsed) ? parsed : 0;
			}
			return value.ValueKind == JsonValueKind.Number ? (long)value.GetDouble() : 0;
		}

		void WriteLog(string text)
		{
			lock (Log) { Log.WriteLine("[relay] " + text); }
		}
	}
}
