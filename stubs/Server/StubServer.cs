// Stand-in for the game's servers (resolver, API server, asset/media server): one HTTP server on
// 127.0.0.1 with plain in-memory state seeded from a data file (data.json beside it).
// It speaks plain HTTP/1.1 over a socket and also takes requests in the absolute form that a client
// sends to a proxy, since the game's downloader (WebClient) reaches it as the http_proxy.
// The asset/media server serves what the game's own format code packs at start-up from the files the
// data names: the resource index (files.bin), the bundles and archives, the master data
// (ClientMaster.bin) and the localisation texts; and the images under media/images, by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StubServer
{
	public class Server
	{
		TcpListener m_Listener;
		readonly Dictionary<string, Func<JObject, JToken>> m_Routes = new Dictionary<string, Func<JObject, JToken>>();
		/// <summary>The API server's entry points: each answers {"Code", "Message", "Data"}; data.json's
		/// "Errors" (entry point → {"Code", "Message"}) makes one answer an error instead.</summary>
		readonly Dictionary<string, Func<JObject, JToken>> m_Api = new Dictionary<string, Func<JObject, JToken>>();
		/// <summary>The asset server's replies, by the end of the path ("Android/files.bin"), packed once.</summary>
		readonly Dictionary<string, byte[]> m_Files = new Dictionary<string, byte[]>();
		readonly JObject m_State;
		readonly string m_Folder;
		public int Port { get; private set; }
		/// <summary>The requests answered so far, as "METHOD /path".</summary>
		public List<string> Requests { get; } = new List<string>();

		public Server(string dataFile)
		{
			m_State = JObject.Parse(File.ReadAllText(dataFile));
			m_Routes["api/SubmissionStatus/GetStatus"] = request => Resolve(m_State["SubmissionStatus"]);
			m_Api["api/User/Get"] = request => m_State["Player"];
			m_Api["api/ItemExchange/Get"] = request => new JObject {
				{ "UserExchangeItems", Player["ExchangeMaterials"] },
				{ "ItemExchangeRemain", Remains() },
				{ "ItemExchangeMaster", m_State["ItemExchange"] },
				{ "AvailableExchangeEventMaterials", new JArray(m_State["ItemExchange"].Select(e => new JObject { { "ExchangeEventId", e["ExchangeEventId"] },
					{ "Materials", new JArray(e["EventExchange"].SelectMany(x => x["ExchangeItems"]).Select(n => new { Category = (int)n["NeedItemEquipCategory"], Id = (int)n["NeedItemEquipId"] })
						.Distinct().Select(n => new JObject { { "EquipCategory", n.Category }, { "EquipId", n.Id } })) } })) },
			};
			m_Api["api/ItemExchange/Exchange"] = Exchange;
			m_Api["api/Gift/Get"] = request => m_State["Gifts"];
			m_Api["api/Gift/Claim"] = ClaimGifts;
			m_Api["api/Mission/BulkReward"] = ClaimMissions;
			m_Api["api/Sugoroku/Execute"] = ExecuteSugoroku;
			m_Api["api/GearSummon/Tickets"] = request => new JObject { { "Tickets", m_State["Tickets"] ?? new JArray() } };
			m_Api["api/Others/Encyclopedia"] = request => new JObject { { "Now", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") },
				{ "Avatars", new JArray(Player["Avatar"].Select(a => new JObject { { "AvatarId", a["AvatarId"] }, { "AvatarPoint", a["AvatarPoint"] } })) } };
			JToken cycle = m_State.SelectToken("Player.SugorokuCycle");
			long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
			if (cycle != null)
				foreach (string date in new[] { "FromDate", "ToDate", "NextFreeResetDate" }) cycle[date] = now + (long)cycle[date];
			m_Api["api/User/UpdateMainAvatar"] = UpdateMainAvatar;
			m_Api["api/User/UpdateDecks"] = UpdateDecks;
			foreach (var api in m_Api.ToList())
				m_Routes[api.Key] = request => {
					JToken error = m_State["Errors"] != null ? m_State["Errors"][api.Key] : null;
					if (error != null) return error;
					try { return new JObject { { "Code", 0 }, { "Message", "" }, { "Data", api.Value(request) } }; }
					catch (ApiError e) { return new JObject { { "Code", e.Code }, { "Message", e.Message } }; }
				};
			string folder = m_Folder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
			if (m_State["Resources"] != null) PackResources((JArray)m_State["Resources"], folder);
			if (m_State["MasterData"] != null)
			{
				var master = (TableBlob)ToValue(JToken.Parse(File.ReadAllText(Path.Combine(folder, (string)m_State["MasterData"]))));
				m_Files["ClientMaster.bin"] = master.Pack(ExtraResourcesLoader.CRYPTO_KEY);
			}
			if (m_State["Localization"] != null)
				foreach (string name in new[] { "English.txt", "Japanese.txt" })
					m_Files[name] = File.ReadAllBytes(Path.Combine(folder, (string)m_State["Localization"], name));
		}

		JObject Player { get { return (JObject)m_State["Player"]; } }

		IEnumerable<JObject> Exchanges() { return m_State["ItemExchange"].SelectMany(e => e["EventExchange"]).Cast<JObject>(); }

		/// <summary>The exchanges with what is left of each: RemainCount, else ExchangeNum untouched.</summary>
		JArray Remains()
		{
			return new JArray(Exchanges().Select(x => new JObject { { "ExchangeEventId", x["ExchangeEventId"] }, { "ExchangeId", x["ExchangeId"] },
				{ "ExchangeNum", x["ExchangeNum"] }, { "RemainCount", x["RemainCount"] ?? x["ExchangeNum"] } }));
		}

		/// <summary>How many of an item the player holds, as a token to change: currencies, items, materials.</summary>
		JValue Holding(int category, int id)
		{
			string currency = category == (int)DropCategory.Gold ? "Gold" : category == (int)DropCategory.Gem ? "Gems" : category == (int)DropCategory.FriendPoint ? "FriendPoints" : null;
			if (currency != null) return (JValue)Player[currency];
			string list = category == (int)DropCategory.Item ? "Items" : "ExchangeMaterials";
			string idKey = "ItemId", numKey = category == (int)DropCategory.Item ? "Num" : "ItemNum";
			JObject held = ((JArray)Player[list]).Cast<JObject>().FirstOrDefault(o => (int)o[idKey] == id && (category == (int)DropCategory.Item || (int)o["ItemCategory"] == category));
			if (held == null)
			{
				held = category == (int)DropCategory.Item ? new JObject { { idKey, id }, { numKey, 0 } } : new JObject { { "ItemCategory", category }, { idKey, id }, { numKey, 0 } };
				((JArray)Player[list]).Add(held);
			}
			return (JValue)held[numKey];
		}

		/// <summary>Runs an exchange ExchangeNum times if the stock (none counted when the exchange's ExchangeNum
		/// is 0 or less) and the player's materials allow it; the reward is given as a gift's.</summary>
		JToken Exchange(JObject request)
		{
			int times = (int)request["ExchangeNum"];
			JObject exchange = Exchanges().FirstOrDefault(x => (int)x["ExchangeEventId"] == (int)request["ExchangeEventId"] && (int)x["ExchangeId"] == (int)request["ExchangeId"]);
			if (exchange == null) throw new ApiError(1, "no such exchange");
			int remain = (int)(exchange["RemainCount"] ?? exchange["ExchangeNum"]);
			bool limited = (int)exchange["ExchangeNum"] > 0;
			if (times <= 0 || (limited && times > remain)) throw new ApiError(1, "out of stock");
			foreach (JObject need in exchange["ExchangeItems"])
				if ((int)Holding((int)need["NeedItemEquipCategory"], (int)need["NeedItemEquipId"]) < (int)need["NeedItemNum"] * times) throw new ApiError(1, "not enough materials");
			foreach (JObject need in exchange["ExchangeItems"])
			{
				JValue held = Holding((int)need["NeedItemEquipCategory"], (int)need["NeedItemEquipId"]);
				held.Value = (long)held - (int)need["NeedItemNum"] * times;
			}
			JToken reward = exchange["Reward"];
			new Rewards(this).Give((int)reward["EquipCategory"], (int)reward["EquipId"], (int)reward["Amount"] * times);
			if (limited) exchange["RemainCount"] = remain - times;
			return new JObject {
				{ "UserExchangeMaterials", Player["ExchangeMaterials"] },
				{ "ItemExchangeRemain", new JArray(Remains().Where(r => (int)r["ExchangeId"] == (int)exchange["ExchangeId"] && (int)r["ExchangeEventId"] == (int)exchange["ExchangeEventId"])) },
				{ "Reward", new JObject { { "ItemCategory", reward["EquipCategory"] }, { "ItemId", reward["EquipId"] }, { "ItemNum", (int)reward["Amount"] * times } } },
			};
		}

		JToken UpdateMainAvatar(JObject request)
		{
			int id = (int)request["AvatarId"];
			if (!Player["Avatar"].Any(a => (int)a["AvatarId"] == id)) throw new ApiError(1, "no such avatar");
			Player["MainAvatarId"] = id;
			foreach (JObject a in Player["Avatar"]) a["IsMain"] = (int)a["AvatarId"] == id;
			return null;
		}

		/// <summary>The avatar's decks are replaced by those sent; a gear id the player does not hold refuses them all.</summary>
		JToken UpdateDecks(JObject request)
		{
			int avatarId = (int)request["AvatarId"];
			var held = new HashSet<int>(Player["Gears"].Select(g => (int)g["UserGearId"]));
			var decks = (JArray)request["Decks"];
			foreach (JToken deck in decks)
				foreach (int id in new[] { (int)deck["MainUserGearId"] }.Concat(deck["SubUserGearIds"].Select(x => (int)x)))
					if (id != 0 && !held.Contains(id)) throw new ApiError(1, "no such gear " + id);
			var kept = Player["Decks"].Where(d => (int)d["AvatarId"] != avatarId).ToList();
			Player["Decks"] = new JArray(kept.Concat(decks));
			return null;
		}

		/// <summary>Moves the unclaimed gifts asked for to the claimed list and gives their contents.</summary>
		JToken ClaimGifts(JObject request)
		{
			var rewards = new Rewards(this);
			var ids = new JArray();
			JArray unclaimed = (JArray)m_State["Gifts"]["UnclaimedGifts"], claimed = (JArray)m_State["Gifts"]["ClaimedGifts"];
			foreach (int id in request["GiftIds"])
			{
				JToken gift = unclaimed.FirstOrDefault(g => (int)g["GiftId"] == id);
				if (gift == null) continue;
				gift.Remove();
				claimed.Add(gift);
				ids.Add(id);
				rewards.Give((int)gift["EquipCategory"], (int)gift["EquipId"], (int)gift["EquipNum"]);
			}
			JToken home = Player["HomeInfo"];
			if (home != null) home["NewGiftNum"] = Math.Max(0, (int)home["NewGiftNum"] - ids.Count);
			JObject answer = rewards.Answer();
			answer["ClaimedGiftIds"] = ids;
			return answer;
		}

		/// <summary>Claims the cleared, unclaimed missions asked for and gives their rewards.</summary>
		JToken ClaimMissions(JObject request)
		{
			var rewards = new Rewards(this);
			var ids = new JArray();
			foreach (int id in request["MissionIds"])
			{
				JToken mission = Player["Missions"].FirstOrDefault(m => (int)m["MissionId"] == id && (bool)m["IsClear"] && !(bool)m["IsGetReward"]);
				if (mission == null) continue;
				mission["IsGetReward"] = true;
				ids.Add(id);
				JToken reward = mission["Reward"];
				rewards.Give((int)reward["EquipCategory"], (int)reward["EquipId"], (int)reward["EquipNum"]);
			}
			JObject answer = rewards.Answer();
			answer["MissionIds"] = ids;
			return new JObject { { "MissionReward", answer } };
		}

		/// <summary>
		/// A roll on the board: free while free rolls remain, else (UseGemConfirm) paid with the cycle's
		/// GemNum; without either, no roll (IsFree false). The die comes from data.json's "SugorokuDice" in
		/// turn (else at random); the goal's reward (type 2) when the piece reaches or passes tile 0, the
		/// landing tile's (type 1) unless it lands on 0; both are given.
		/// </summary>
		JToken ExecuteSugoroku(JObject request)
		{
			JToken cycle = Player["SugorokuCycle"];
			if (cycle == null) throw new ApiError(1, "no board event");
			bool useGem = (bool)request["UseGemConfirm"], free = (int)cycle["RemainFreeNum"] > 0, paid = useGem && !free;
			int gemNum = (int)cycle["GemNum"];
			var rewards = new JArray();
			if (paid && (int)Player["Gems"] < gemNum) throw new ApiError(2, "not enough gems");
			if (paid) Player["Gems"] = (int)Player["Gems"] - gemNum;
			if (free) cycle["RemainFreeNum"] = (int)cycle["RemainFreeNum"] - 1;
			if (free || useGem)
			{
				var tiles = (JArray)cycle["Sequences"];
				int from = (int)cycle["LastSequence"], step = Die(), to = (from + step) % tiles.Count;
				if (from + step >= tiles.Count) rewards.Add(Reward(tiles[0], 2));
				if (to != 0) rewards.Add(Reward(tiles[to], 1));
				var given = new Rewards(this);
				foreach (JToken r in rewards) given.Give((int)r["EquipCategory"], (int)r["EquipId"], (int)r["EquipNum"]);
				cycle["LastSequence"] = to;
			}
			cycle["IsFree"] = (int)cycle["RemainFreeNum"] > 0;
			return new JObject { { "UseGemConfirm", useGem }, { "RemainFreeNum", cycle["RemainFreeNum"] }, { "GemNum", gemNum },
				{ "LastSequence", cycle["LastSequence"] }, { "IsFree", free }, { "Rewards", rewards } };
		}

		static JToken Reward(JToken tile, int type)
		{
			JToken reward = tile["Reward"].DeepClone();
			reward["Type"] = type;
			return reward;
		}

		readonly Random m_Random = new Random();

		int Die()
		{
			var dice = m_State["SugorokuDice"] as JArray;
			if (dice == null || dice.Count == 0) return m_Random.Next(1, 7);
			int i = (int)(m_State["SugorokuDiceIndex"] ?? 0);
			m_State["SugorokuDiceIndex"] = i + 1;
			return (int)dice[i % dice.Count];
		}

		/// <summary>
		/// Gives rewards to the player and answers what changed: the holdings touched, the new gears
		/// (new UserGearIds), the currencies' totals; an avatar not yet held is added and reported
		/// in AvatarPoints only (its points reaching the one needed), one held gains the points.
		/// </summary>
		class Rewards
		{
			readonly Server m_Server;
			readonly JArray m_Gears = new JArray(), m_AvatarPoints = new JArray();
			readonly HashSet<int> m_Items = new HashSet<int>(), m_Evolutions = new HashSet<int>(), m_Avatars = new HashSet<int>();
			readonly HashSet<Tuple<int, int>> m_Materials = new HashSet<Tuple<int, int>>();

			public Rewards(Server server) { m_Server = server; }

			JObject Player { get { return m_Server.Player; } }

			JArray List(string name) { return (JArray)(Player[name] ?? (Player[name] = new JArray())); }

			public void Give(int category, int id, int num)
			{
				if (category == (int)DropCategory.Gear)
					for (int i = 0; i < num; i++)
					{
						int userGearId = List("Gears").Select(g => (int)g["UserGearId"]).DefaultIfEmpty(0).Max() + 1;
						var gear = new JObject { { "GearId", id }, { "UserGearId", userGearId }, { "Level", 1 }, { "Exp", 0 } };
						List("Gears").Add(gear);
						m_Gears.Add(gear.DeepClone());
					}
				else if (category == (int)DropCategory.Avatar)
				{
					JToken avatar = List("Avatar").FirstOrDefault(a => (int)a["AvatarId"] == id);
					if (avatar != null) { avatar["AvatarPoint"] = (int)avatar["AvatarPoint"] + num; m_Avatars.Add(id); return; }
					List("Avatar").Add(new JObject { { "AvatarId", id }, { "Exp", 0 }, { "Level", 1 }, { "AvatarPoint", num }, { "MaxAvatarPoint", num } });
					m_AvatarPoints.Add(new JObject { { "AvatarId", id }, { "Exp", 0 }, { "Level", 1 }, { "AvatarPoint", num }, { "NeedAvatarPoint", num } });
				}
				else if (category == (int)DropCategory.Evolution)
				{
					JToken held = List("EvolutionItems").FirstOrDefault(e => (int)e["EvolutionItemId"] == id);
					if (held == null) List("EvolutionItems").Add(held = new JObject { { "EvolutionItemId", id }, { "Num", 0 } });
					held["Num"] = (int)held["Num"] + num;
					m_Evolutions.Add(id);
				}
				else
				{
					JValue held = m_Server.Holding(category, id);
					held.Value = (long)held + num;
					if (category == (int)DropCategory.Item) m_Items.Add(id);
					else if (category > (int)DropCategory.Item) m_Materials.Add(Tuple.Create(category, id));
				}
			}

			public JObject Answer()
			{
				return new JObject {
					{ "UserItems", new JArray(List("Items").Where(i => m_Items.Contains((int)i["ItemId"]))) },
					{ "UserAvatars", new JArray(List("Avatar").Where(a => m_Avatars.Contains((int)a["AvatarId"]))) },
					{ "UserMonsters", new JArray() },
					{ "UserEvolutionItems", new JArray(List("EvolutionItems").Where(e => m_Evolutions.Contains((int)e["EvolutionItemId"]))) },
					{ "CollectExchangeItem", new JArray(List("ExchangeMaterials").Where(m => m_Materials.Contains(Tuple.Create((int)m["ItemCategory"], (int)m["ItemId"])))) },
					{ "UserGears", m_Gears },
					{ "Gold", Player["Gold"] }, { "Gem", Player["Gems"] }, { "FriendPoint", Player["FriendPoints"] },
					{ "AvatarPoints", m_AvatarPoints },
				};
			}
		}

		/// <summary>An API entry point's refusal: answered as {"Code", "Message"}.</summary>
		class ApiError : Exception
		{
			public readonly int Code;
			public ApiError(int code, string message) : base(message) { Code = code; }
		}

		/// <summary>Strings in the data may name "{host}": this server's own address.</summary>
		JToken Resolve(JToken data) { return JToken.Parse(data.ToString().Replace("{host}", "127.0.0.1:" + Port)); }

		/// <summary>
		/// Each resource's content is its file, CLZF2-compressed for the CLZF2 types; without an archive it is
		/// served as GUID.bin, with one it is a slice of the archive (the contents of its entries in data order).
		/// The index is a TableBlob of the entries' rows by name.
		/// </summary>
		void PackResources(JArray resources, string folder)
		{
			var index = new TableBlob();
			var archives = new Dictionary<string, MemoryStream>();
			foreach (JObject resource in resources)
			{
				string name = (string)resource["Name"];
				var type = (ResourceFileType)Enum.Parse(typeof(ResourceFileType), (string)resource["Type"]);
				byte[] content = File.ReadAllBytes(Path.Combine(folder, (string)resource["File"]));
				if (type == ResourceFileType.CLZF2_COMPRESSED_BUNDLE || type == ResourceFileType.CLZF2_NON_COMPRESSED_BUNDLE)
					content = CLZF2.Compress(content);
				var entry = new ExtraResourcesLoader.Entry { Name = name, GUID = Utility.GetMd5Hash(name).ToLowerInvariant(), Crc = Crc32(content),
					Group = (int?)resource["Group"] ?? 1, FileSize = (uint)content.Length, ResourceFileType = type };
				string archive = (string)resource["Archive"];
				if (string.IsNullOrEmpty(archive)) m_Files["Android/" + entry.GUID + ".bin"] = content;
				else
				{
					MemoryStream pack;
					if (!archives.TryGetValue(archive, out pack)) archives[archive] = pack = new MemoryStream();
					entry.ZipArchive = archive;
					entry.ZipOffset = (uint)pack.Length;
					entry.ZipLength = (uint)content.Length;
					pack.Write(content, 0, content.Length);
				}
				index.Add(name, entry.Pack());
			}
			foreach (var archive in archives) m_Files["Android/" + archive.Key] = archive.Value.ToArray();
			m_Files["Android/files.bin"] = index.Pack(ExtraResourcesLoader.CRYPTO_KEY);
		}



		/// <summary>CRC-32 of the content (SharpZipLib's, as zip computes it).</summary>
		static uint Crc32(byte[] data)
		{
			var crc = new ICSharpCode.SharpZipLib.Checksum.Crc32();
			crc.Update(data);
			return (uint)crc.Value;
		}

		/// <summary>Master data JSON as TableBlobs: objects are tables; integers int, other numbers float,
		/// arrays int[] or float[].</summary>
		static VariantValue ToValue(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
					var table = new TableBlob();
					foreach (var pair in (JObject)token) table.Add(pair.Key, ToValue(pair.Value));
					return table;
				case JTokenType.Integer: return (int)token;
				case JTokenType.Float: return (float)token;
				case JTokenType.String: return (string)token;
				case JTokenType.Boolean: return (bool)token;
				case JTokenType.Array:
					if (token.All(t => t.Type == JTokenType.Integer)) return token.Select(t => (int)t).ToArray();
					return token.Select(t => (float)t).ToArray();
				default: return null;
			}
		}

		/// <summary>Starts listening on the port given, or on a free one for 0; returns the port.</summary>
		public int Start(int port)
		{
			m_Listener = new TcpListener(IPAddress.Loopback, port);
			m_Listener.Start();
			Port = ((IPEndPoint)m_Listener.LocalEndpoint).Port;
			new Thread(Serve) { IsBackground = true }.Start();
			return Port;
		}

		public void Stop() { m_Listener.Stop(); }

		void Serve()
		{
			while (true)
			{
				TcpClient client;
				try { client = m_Listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ =>
				{
					try { using (client) Answer(client.GetStream()); }
					catch (Exception e) { Console.Error.WriteLine("[server] " + e.Message); }
				});
			}
		}

		/// <summary>One request per connection: request line, headers, a body of Content-Length bytes.</summary>
		void Answer(NetworkStream stream)
		{
			string[] request = ReadLine(stream).Split(' ');
			if (request.Length < 3) return;
			var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			for (string line = ReadLine(stream); line != ""; line = ReadLine(stream))
			{
				int colon = line.IndexOf(':');
				if (colon > 0) headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
			}
			string value;
			if (headers.TryGetValue("Expect", out value) && value.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
				Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
			byte[] body = new byte[headers.TryGetValue("Content-Length", out value) ? int.Parse(value) : 0];
			for (int read = 0, n; read < body.Length; read += n)
				if ((n = stream.Read(body, read, body.Length - read)) == 0) return;

			string method = request[0];
			string path = PathOf(request[1]);
			string text = Encoding.UTF8.GetString(body);
			lock (Requests) Requests.Add(method + " /" + path);
			Console.Error.WriteLine("[server] " + method + " /" + path + " " + text);
			int status = 200;
			string type = "application/json";
			byte[] answer = null;
			try
			{
				Func<JObject, JToken> route = Find(m_Routes, path);
				byte[] file = method == "GET" ? Find(m_Files, path) ?? Image(path) : null;
				if (route != null)
					lock (m_State) answer = Encoding.UTF8.GetBytes(route(text == "" ? new JObject() : JObject.Parse(text)).ToString());
				else if (file != null)
				{
					answer = file;
					type = path.EndsWith(".txt") ? "text/plain; charset=utf-8" : path.EndsWith(".png") ? "image/png" : "application/octet-stream";
				}
				else { status = 404; type = "text/plain"; answer = Encoding.UTF8.GetBytes("not found"); }
			}
			catch (Exception e) { status = 500; type = "text/plain"; answer = Encoding.UTF8.GetBytes(e.Message); }
			string head = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Internal Server Error") +
				"\r\nContent-Type: " + type + "\r\nContent-Length: " + answer.Length + "\r\nConnection: close\r\n\r\n";
			Write(stream, Encoding.ASCII.GetBytes(head));
			Write(stream, answer);
		}

		/// <summary>The media server's images: "…/images/NAME" is the file media/images/NAME, read when asked.</summary>
		byte[] Image(string path)
		{
			if (!path.StartsWith("images/") && !path.Contains("/images/")) return null;
			string file = Path.Combine(m_Folder, "media", "images", Path.GetFileName(path));
			return File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		/// <summary>The path of an origin-form ("/api/x?q") or absolute-form ("http://host/api/x?q") target,
		/// without the leading '/' and the query.</summary>
		static string PathOf(string target)
		{
			int scheme = target.IndexOf("://");
			if (scheme >= 0)
			{
				int slash = target.IndexOf('/', scheme + 3);
				target = slash >= 0 ? target.Substring(slash) : "/";
			}
			int query = target.IndexOfAny(new[] { '?', '#' });
			if (query >= 0) target = target.Substring(0, query);
			return target.TrimStart('/');
		}

		/// <summary>The value whose key the path ends with (at a '/' boundary), the longest key first.</summary>
		static T Find<T>(Dictionary<string, T> table, string path) where T : class
		{
			for (string end = path; ; end = end.Substring(end.IndexOf('/') + 1))
			{
				T value;
				if (table.TryGetValue(end, out value)) return value;
				if (end.IndexOf('/') < 0) return null;
			}
		}

		static string ReadLine(Stream stream)
		{
			var line = new List<byte>();
			for (int b = stream.ReadByte(); b >= 0 && b != '\n'; b = stream.ReadByte()) line.Add((byte)b);
			return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
		}

		static void Write(Stream stream, byte[] bytes) { stream.Write(bytes, 0, bytes.Length); }

		/// <summary>Server.exe [--port N] [--data FILE]: prints "listening PORT" and serves until stopped.</summary>
		public static void Main(string[] args)
		{
			int port = 0;
			string data = Environment.GetEnvironmentVariable("STUB_SERVER_DATA");
			if (string.IsNullOrEmpty(data)) data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json");
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--port") port = int.Parse(args[i + 1]);
				if (args[i] == "--data") data = args[i + 1];
			}
			var server = new Server(data);
			Console.WriteLine("listening " + server.Start(port));
			Console.Out.Flush();
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
