// Stand-in for the game's server: the HTTP transport (a plain HttpListener on 127.0.0.1).
// POST /index.php with form fields (cmd_id ...) runs a command; GET /bin/<name>.json serves Resources/<name>.json;
// any other GET (asset bundles) gets an empty placeholder. Always HTTP 200.
using System.Net;
using System.Text;

namespace GameServer
{
	public sealed class StandInServer
	{
		HttpListener listener;
		Thread thread;
		readonly string resourcesDir;
		readonly Commands commands;
		readonly object sync = new object();

		public string BaseUrl { get; private set; }

		/// <summary>The players, clans and fights the server keeps; lock Sync while reading it.</summary>
		public GameState State { get; private set; }

		public object Sync { get { return sync; } }

		/// <summary>The cmd_id of each command run, in order, with its reply's status; lock Sync while reading it.</summary>
		public readonly List<string> Received = new List<string>();

		StandInServer(int port, string resourcesDir)
		{
			this.resourcesDir = resourcesDir;
			BaseUrl = "http://127.0.0.1:" + port + "/";
			State = new GameState(resourcesDir);
			commands = new Commands(State, BaseUrl);
		}

		public static StandInServer Start(int port, string resourcesDir)
		{
			Reply.Skew = 0;
			var server = new StandInServer(port, resourcesDir);
			server.listener = new HttpListener();
			server.listener.Prefixes.Add(server.BaseUrl);
			server.listener.Start();
			server.thread = new Thread(server.Loop) { IsBackground = true, Name = "StandInServer" };
			server.thread.Start();
			Console.WriteLine("[server] listening on " + server.BaseUrl + " resources " + resourcesDir);
			return server;
		}

		public void Stop()
		{
			try { listener.Stop(); listener.Close(); } catch (Exception) { }
		}

		void Loop()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { break; }
				ThreadPool.QueueUserWorkItem(_ => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			byte[] body;
			string contentType = "application/json; charset=utf-8";
			try
			{
				var request = context.Request;
				string path = request.Url.AbsolutePath;
				if (request.HttpMethod == "POST")
				{
					string text;
					using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) text = reader.ReadToEnd();
					var fields = ParseForm(text);
					string cmd = fields.TryGetValue("cmd_id", out var c) ? c : "";
					Console.WriteLine("[server] <- " + path + " " + string.Join(" ", fields.Select(kv => kv.Key + "=" + kv.Value)));
					string reply;
					lock (sync)
					{
						reply = commands.Run(cmd, fields);
						Received.Add(cmd + (reply.Contains("\"status\":\"error\"") ? " error" : " ok"));
					}
					Console.WriteLine("[server] -> " + cmd + " " + reply);
					body = Encoding.UTF8.GetBytes(reply);
				}
				else
				{
					Console.WriteLine("[server] <- GET " + path);
					body = ServeFile(path, ref contentType);
					Console.WriteLine("[server] -> GET " + path + " " + body.Length + " bytes");
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("[server] failure " + e);
				body = Encoding.UTF8.GetBytes(Reply.Text(Reply.Error(1, "server failure: " + e.Message)));
			}
			try
			{
				context.Response.StatusCode = 200;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.OutputStream.Close();
			}
			catch (Exception) { }
		}

		byte[] ServeFile(string path, ref string contentType)
		{
			string name = Path.GetFileName(path);
			if (path.StartsWith("/bin/") && name.EndsWith(".json"))
			{
				string file = Path.Combine(resourcesDir, name);
				if (name == "singleplayer.json") lock (sync) return Encoding.UTF8.GetBytes(Singleplayer(file));
				// The bundle server named in the static data is this server, wherever it listens.
				if (name == "static.json") return Encoding.UTF8.GetBytes(File.ReadAllText(file).Replace("http://127.0.0.1:8080/", BaseUrl));
				if (File.Exists(file)) return File.ReadAllBytes(file);
				return Encoding.UTF8.GetBytes("{}");
			}
			// asset bundles and anything else: an empty placeholder
			contentType = "application/octet-stream";
			return new byte[0];
		}

		// The maps file with the maps saved from the editor (editor_save_singleplayer) put in.
		string Singleplayer(string file)
		{
			var maps = File.Exists(file) ? System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file)) as System.Text.Json.Nodes.JsonArray : null;
			maps ??= new System.Text.Json.Nodes.JsonArray();
			foreach (var kv in commands.State.EditedMaps.OrderBy(kv => kv.Key))
			{
				while (maps.Count < kv.Key) maps.Add(new System.Text.Json.Nodes.JsonObject { ["id"] = maps.Count, ["name"] = "", ["gold"] = 0, ["elixir"] = 0,
					["buildings"] = new System.Text.Json.Nodes.JsonArray(), ["rubbish"] = new System.Text.Json.Nodes.JsonArray(),
					["traps"] = new System.Text.Json.Nodes.JsonArray(), ["decorations"] = new System.Text.Json.Nodes.JsonArray() });
				var map = kv.Value.DeepClone();
				if (kv.Key < maps.Count) maps[kv.Key] = map; else maps.Add(map);
			}
			return Reply.Text(maps);
		}

		static Dictionary<string, string> ParseForm(string text)
		{
			var fields = new Dictionary<string, string>();
			foreach (var pair in text.Split('&'))
			{
				if (pair.Length == 0) continue;
				int eq = pair.IndexOf('=');
				string key = eq < 0 ? pair : pair.Substring(0, eq);
				string value = eq < 0 ? "" : pair.Substring(eq + 1);
				fields[Decode(key)] = Decode(value);
			}
			return fields;
		}

		static string Decode(string s) { return WebUtility.UrlDecode(s); }
	}
}
