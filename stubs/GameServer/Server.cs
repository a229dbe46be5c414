// Stand-in for the game's server: answers each action that the client's WebRequestHelper sends, on 127.0.0.1.
//
// Wire format: one HTTP POST an action to http://127.0.0.1:PORT/<Action>, body a JSON object
//   {"action":"RoleBuy","ID":123,"sid":"...","Diamond":50,"args":{"roleId":2,"price":30}}
// (ID, sid and Diamond are the account as the client has it). The answer is a JSON object:
//   {"result":"Succeed", ...fields the client reads} or {"result":"Failed","error":CODE, ...}.
// Error codes: 100 not enough diamonds, 103 signed in today already, 104 reward already taken
// (WebError.RewardGot), 105 order not paid (every order, unless a test marks it paid with Pay).
// Diamonds are worked out from the request: where an
// action costs diamonds the answer carries the account's new total "Diamond" (the client's count
// less the price), except for BuyEnergy and Draw, whose callers take the diamonds off themselves.
// Kept in memory, only what an answer depends on: the day of each account's sign-in (Register),
// the mission rewards and first-clear stage rewards taken, and the names/scores the ranks list.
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
	public class Server
	{
		public const int NotEnoughDiamond = 100;
		public const int SignedInToday = 103;
		public const int RewardGot = 104;
		public const int NotPaid = 105;

		/// <summary>Opening everything of a draw (cnt 3) costs this many diamonds (StateFinal, GSMissionSuccess).</summary>
		const int DrawAllCost = 10;
		/// <summary>Rows in the ranks list (StateHomePage.SHOW_NUM).</summary>
		const int RankRows = 20;

		HttpListener listener;
		Task loop;
		readonly object sync = new object();

		// account id -> day of the last daily sign-in
		readonly Dictionary<int, DateTime> signInDays = new Dictionary<int, DateTime>();
		// (account, mission) -> time the reward was taken (unix seconds)
		readonly Dictionary<(int, int), long> missionRewards = new Dictionary<(int, int), long>();
		// (account, stage) first-clear rewards taken
		readonly HashSet<(int, int)> stageRewards = new HashSet<(int, int)>();
		// account id -> (name, score) for the ranks
		readonly Dictionary<int, (string Name, int Score)> players = new Dictionary<int, (string, int)>();
		int orders;
		// order id -> diamonds paid for and not yet handed out (filled only by Pay, a test's call)
		readonly Dictionary<string, int> paidOrders = new Dictionary<string, int>();

		/// <summary>The port listened on (after Start).</summary>
		public int Port { get; private set; }

		/// <summary>The server's clock (local time); a test may set it.</summary>
		public Func<DateTime> Now = () => DateTime.Now;

		/// <summary>Lines logged for each request (Console.Error by default; null for none).</summary>
		public TextWriter Log = Console.Error;

		/// <summary>Listens on http://127.0.0.1:port/ (port 0: a free port, see Port).</summary>
		public void Start(int port)
		{
			if (listener != null)
				throw new InvalidOperationException("already started");
			if (port == 0)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			loop = Task.Run(Loop);
		}

		public void Stop()
		{
			if (listener == null)
				return;
			HttpListener l = listener;
			listener = null;
			try { l.Stop(); l.Close(); } catch (ObjectDisposedException) { }
			try { loop.Wait(2000); } catch (AggregateException) { }
			loop = null;
		}

		async Task Loop()
		{
			HttpListener l = listener;
			while (l.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await l.GetContextAsync();
				}
				catch (Exception)
				{
					break; // stopped
				}
				try
				{
					Handle(ctx);
				}
				catch (Exception e)
				{
					Log?.WriteLine("GameServer: " + e.Message);
					try { ctx.Response.Abort(); } catch (Exception) { }
				}
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			string body;
			using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
				body = reader.ReadToEnd();

			int status = 200;
			JsonObject answer;
			JsonObject request = null;
			try
			{
				request = JsonNode.Parse(body) as JsonObject;
			}
			catch (JsonException)
			{
			}
			string action = request?["action"]?.GetValue<string>() ?? ctx.Request.Url.AbsolutePath.Trim('/');
			if (request == null)
			{
				status = 400;
				answer = new JsonObject { ["result"] = "Failed", ["error"] = "bad request" };
			}
			else
			{
				lock (sync)
					answer = Answer(action, request);
				if (answer == null)
				{
					status = 404;
					answer = new JsonObject { ["result"] = "Failed", ["error"] = "unknown action " + action };
				}
			}
			string text = answer.ToJsonString();
			Log?.WriteLine("GameServer: " + action + " " + body + " -> " + status + " " + text);

			byte[] bytes = Encoding.UTF8.GetBytes(text);
			ctx.Response.StatusCode = status;
			ctx.Response.ContentType = "application/json; charset=utf-8";
			ctx.Response.ContentLength64 = bytes.Length;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.OutputStream.Close();
		}

		/// <summary>The answer to one action (null: no such action).</summary>
		JsonObject Answer(string action, JsonObject request)
		{
			int id = Int(request, "ID");
			int diamond = Int(request, "Diamond");
			JsonObject args = request["args"] as JsonObject ?? new JsonObject();

			switch (action)
			{
				case "SignIn":
					return SignIn(args["userInfo"] as JsonObject ?? new JsonObject());
				case "Register":
					return Register(id);
				case "GetRanks":
					return GetRanks(id, Int(args, "score"));

				// the client takes nothing off for these: the answer carries the new total
				case "RoleBuy":
				case "WeaponBuy":
				case "RoleUpgrade":
				case "BuyGold":
				case "Relive":
					return Pay(diamond, Int(args, "price"), true);
				case "RoleUpgradeToMax":
				case "WeaponUpgrade":
				case "WeaponUpgradeToMax":
					return Pay(diamond, Int(args, "cost"), true);

				// the callers take the diamonds off themselves (UIChargeItem, StateFinal, GSMissionSuccess)
				case "BuyEnergy":
					return Pay(diamond, Int(args, "price"), false);
				case "Draw":
					return Pay(diamond, Int(args, "cnt") == 3 ? DrawAllCost : 0, false);

				case "GetMissionReward":
					return GetMissionReward(id, Int(args, "missionId"));
				case "StageReward":
					return StageReward(id, Int(args, "stageId"));
				case "RequestOrder":
					return RequestOrder();
				case "ConfirmOrder":
					return ConfirmOrder(Str(args, "orderId"), diamond);
			}
			return null;
		}

		JsonObject SignIn(JsonObject user)
		{
			string account = Str(user, "Account");
			int id = Int(user, "ID");
			if (id <= 0)
				id = AccountId(account);
			string name = Str(user, "NickName");
			players[id] = (string.IsNullOrEmpty(name) ? account : name, Int(user, "Score"));
			return Succeed(new JsonObject
			{
				["ID"] = id,
				["sid"] = Guid.NewGuid().ToString("N"),
			});
		}

		JsonObject Register(int id)
		{
			DateTime today = Now().Date;
			DateTime day;
			if (signInDays.TryGetValue(id, out day) && day == today)
				return Failed(SignedInToday);
			signInDays[id] = today;
			return Succeed();
		}

		JsonObject GetRanks(int id, int score)
		{
			if (players.TryGetValue(id, out var me))
				players[id] = (me.Name, Math.Max(me.Score, score));
			else
				players[id] = ("", score);

			List<KeyValuePair<int, (string Name, int Score)>> sorted =
				players.OrderByDescending(p => p.Value.Score).ThenBy(p => p.Key).ToList();
			JsonObject list = new JsonObject();
			for (int i = 0; i < sorted.Count; i++)
			{
				if (i >= RankRows && sorted[i].Key != id)
					continue;
				int rank = i + 1;
				list[rank.ToString()] = new JsonObject
				{
					["ID"] = sorted[i].Key,
					["Rank"] = rank,
					["NickName"] = sorted[i].Value.Name,
					["Score"] = sorted[i].Value.Score,
				};
			}
			return Succeed(new JsonObject { ["list"] = list });
		}

		JsonObject Pay(int have, int price, bool total)
		{
			if (price < 0)
				price = 0;
			if (have < price)
				return Failed(NotEnoughDiamond);
			return total ? Succeed(new JsonObject { ["Diamond"] = have - price }) : Succeed();
		}

		JsonObject GetMissionReward(int id, int missionId)
		{
			long taken;
			if (missionRewards.TryGetValue((id, missionId), out taken) && IsToday(taken))
				return Failed(RewardGot, new JsonObject { ["LastTime"] = taken });
			long now = UnixNow();
			missionRewards[(id, missionId)] = now;
			return Succeed(new JsonObject { ["LastTime"] = now });
		}

		JsonObject StageReward(int id, int stageId)
		{
			if (!stageRewards.Add((id, stageId)))
				return Failed(RewardGot);
			return Succeed();
		}

		JsonObject RequestOrder()
		{
			DateTime now = Now();
			orders++;
			return Succeed(new JsonObject
			{
				["orderid"] = now.ToString("yyyyMMddHHmmss") + orders.ToString("D4"),
				["tradetime"] = now.ToString("yyyyMMddHHmmss"),
			});
		}

		/// <summary>
		/// Billing: no payment reaches this stand-in, so an order is unpaid unless a test has called Pay
		/// for it. A paid order is handed out once: the answer carries the new total "Diamond" (the
		/// client's count plus the diamonds bought), later confirmations of it answer unpaid.
		/// </summary>
		JsonObject ConfirmOrder(string orderId, int have)
		{
			int bought;
			if (orderId == null || !paidOrders.TryGetValue(orderId, out bought))
				return Failed(NotPaid, new JsonObject { ["orderId"] = orderId });
			paidOrders.Remove(orderId);
			return Succeed(new JsonObject { ["orderId"] = orderId, ["Diamond"] = have + bought });
		}

		/// <summary>
		/// For a test only (no request or command line reaches it): the billing side reports that the
		/// order was paid for the given number of diamonds.
		/// </summary>
		public void Pay(string orderId, int diamonds)
		{
			lock (sync)
				paidOrders[orderId] = diamonds;
		}

		long UnixNow()
		{
			return new DateTimeOffset(Now()).ToUnixTimeSeconds();
		}

		bool IsToday(long unix)
		{
			return DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime.Date == Now().Date;
		}

		/// <summary>A stable positive id for an account name that has none yet.</summary>
		static int AccountId(string account)
		{
			uint h = 2166136261;
			foreach (byte b in Encoding.UTF8.GetBytes(account ?? ""))
				h = (h ^ b) * 16777619;
			return (int)(h % 2000000000) + 1;
		}

		static JsonObject Succeed(JsonObject fields = null)
		{
			JsonObject o = new JsonObject { ["result"] = "Succeed" };
			Merge(o, fields);
			return o;
		}

		static JsonObject Failed(int error, JsonObject fields = null)
		{
			JsonObject o = new JsonObject { ["result"] = "Failed", ["error"] = error };
			Merge(o, fields);
			return o;
		}

		static void Merge(JsonObject o, JsonObject fields)
		{
			if (fields == null)
				return;
			foreach (string key in fields.Select(kv => kv.Key).ToList())
			{
				JsonNode value = fields[key];
				fields.Remove(key);
				o[key] = value;
			}
		}

		static int Int(JsonObject o, string key)
		{
			JsonNode n = o?[key];
			if (n is JsonValue v)
			{
				if (v.TryGetValue(out int i))
					return i;
				if (v.TryGetValue(out long l))
					return (int)l;
				if (v.TryGetValue(out double d))
					return (int)d;
				if (v.TryGetValue(out string s) && int.TryParse(s, out i))
					return i;
			}
			return 0;
		}

		static string Str(JsonObject o, string key)
		{
			JsonNode n = o?[key];
			if (n is JsonValue v && v.TryGetValue(out string s))
				return s;
			return n?.ToJsonString() ?? "";
		}
	}
}
