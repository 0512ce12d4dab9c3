// Stand-in for Hero Rush's game server (the real one is not here): an HTTP server on 127.0.0.1 that
// serves the static data and locale files from src/Data and answers each command of the client
// (a form POSTed to "/" with cmd_id) from the users' state kept in memory. Each command applies its
// plain effect: the price or requirement from static.json is checked and taken, the asked change is
// made, and the answer carries the keys the client reads. No canned answers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace GameServer {

	// A command handler: answers the command named by cmd_id
	[AttributeUsage(AttributeTargets.Method)]
	public class CommandAttribute : Attribute {
		public string Name;
		public bool Anonymous;
		public CommandAttribute(string name, bool anonymous = false) { Name = name; Anonymous = anonymous; }
	}

	// A refusal: the client reads its id (ServerController.HandleError)
	public class Refusal : Exception {
		public string Id;
		public Refusal(string id, string description) : base(description) { Id = id; }
	}

	public partial class Server {
		HttpListener listener;
		Thread thread;
		readonly object sync = new object();
		readonly Dictionary<string, MethodInfo> commands = new Dictionary<string, MethodInfo>();
		readonly Random random = new Random();
		public readonly string DataFolder;
		public readonly JObject Static;
		public int Port { get; private set; }

		public Server(string dataFolder) {
			DataFolder = dataFolder;
			Static = JObject.Parse(File.ReadAllText(Path.Combine(dataFolder, "static.json")));
			foreach (MethodInfo m in GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (m.GetCustomAttribute<CommandAttribute>() is CommandAttribute c)
					commands[c.Name] = m;
		}

		// The repository's src/Data, found upwards from the given folder
		public static string FindData(string from) {
			for (DirectoryInfo d = new DirectoryInfo(from); d != null; d = d.Parent) {
				string p = Path.Combine(d.FullName, "src", "Data");
				if (File.Exists(Path.Combine(p, "static.json")))
					return p;
			}
			throw new DirectoryNotFoundException("src/Data not found above " + from);
		}

		public void Start(int port) {
			Port = port;
			listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			thread = new Thread(Serve) { IsBackground = true };
			thread.Start();
		}

		public void Stop() {
			listener?.Stop();
			listener?.Close();
		}

		public static int Now { get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() + Clock; } }

		// Seconds added to the clock (a test moves time forward with it)
		public static int Clock;

		void Serve() {
			while (listener.IsListening) {
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (HttpListenerException) { return; }
				catch (ObjectDisposedException) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		void Answer(HttpListenerContext context) {
			int code = 200;
			string body;
			try {
				string path = context.Request.Url.AbsolutePath;
				if (context.Request.HttpMethod == "GET")
					body = ServeFile(path, out code);
				else {
					string text = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
					Dictionary<string, string> form = text.Split('&', StringSplitOptions.RemoveEmptyEntries)
						.Select(p => p.Split('=', 2))
						.ToDictionary(p => WebUtility.UrlDecode(p[0]), p => p.Length > 1 ? WebUtility.UrlDecode(p[1]) : string.Empty);
					lock (sync)
						body = Handle(form);
				}
			}
			catch (Exception e) {
				code = 500;
				body = e.Message;
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = code;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		string ServeFile(string path, out int code) {
			code = 200;
			string file = null;
			if (path == "/bin/static.json")
				file = Path.Combine(DataFolder, "static.json");
			else if (path.StartsWith("/bin/locale/") && !path.Contains(".."))
				file = Path.Combine(DataFolder, "locale", Path.GetFileName(path));
			if (file != null && System.IO.File.Exists(file))
				return System.IO.File.ReadAllText(file);
			code = 404;
			return "not found";
		}

		// Answers one command
		public string Handle(Dictionary<string, string> form) {
			try {
				string cmd = form.TryGetValue("cmd_id", out string c) ? c : string.Empty;
				if (!commands.TryGetValue(cmd, out MethodInfo m))
					throw new Refusal("1", "unknown command " + cmd);
				object[] args;
				if (m.GetCustomAttribute<CommandAttribute>().Anonymous)
					args = new object[] { form };
				else
					args = new object[] { Authorize(form), form };
				JObject answer;
				try { answer = (JObject)m.Invoke(this, args); }
				catch (TargetInvocationException e) { throw e.InnerException; }
				answer["timestamp"] = Now;
				return answer.ToString(Newtonsoft.Json.Formatting.None);
			}
			catch (Refusal r) {
				return new JObject { ["status"] = "error", ["id"] = r.Id, ["description"] = r.Message }.ToString(Newtonsoft.Json.Formatting.None);
			}
		}

		// Form values
		static int Int(Dictionary<string, string> form, string key) {
			return form.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : 0;
		}

		static string Text(Dictionary<string, string> form, string key) {
			return form.TryGetValue(key, out string v) ? v : string.Empty;
		}

		// A row of a static.json section by its id
		public JObject Row(string section, int id, string idKey = "id") {
			return Static[section]?.Children<JObject>().FirstOrDefault(r => (int?)r[idKey] == id);
		}

		public static void Main(string[] args) {
			int port = 8080;
			for (int i = 0; i < args.Length - 1; i++)
				if (args[i] == "--port")
					port = int.Parse(args[i + 1]);
			Server server = new Server(FindData(AppContext.BaseDirectory));
			server.Start(port);
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + port + "/");
			// A line "clock SECONDS" on a piped standard input moves the clock forward (taxes and cooldowns without
			// waiting); a terminal's is left alone, so that the server runs in the background
			for (string line; Console.IsInputRedirected && (line = Console.ReadLine()) != null; )
				if (line.StartsWith("clock ") && int.TryParse(line.Substring(6), out int seconds))
					Clock += seconds;
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
