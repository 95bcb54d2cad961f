// Stand-in for the game's servers (resolver, API server, asset/media server): one HTTP server on
// 127.0.0.1 with plain in-memory state seeded from a data file (data.json beside it).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace StubServer
{
	public class Server
	{
		readonly HttpListener m_Listener = new HttpListener();
		readonly Dictionary<string, Func<JObject, JToken>> m_Routes = new Dictionary<string, Func<JObject, JToken>>();
		readonly JObject m_State;
		public int Port { get; private set; }
		/// <summary>The requests answered so far, as "METHOD /path".</summary>
		public List<string> Requests { get; } = new List<string>();

		public Server(string dataFile)
		{
			m_State = JObject.Parse(File.ReadAllText(dataFile));
			m_Routes["api/SubmissionStatus/GetStatus"] = request => Resolve(m_State["SubmissionStatus"]);
		}

		/// <summary>Strings in the data may name "{host}": this server's own address.</summary>
		JToken Resolve(JToken data) { return JToken.Parse(data.ToString().Replace("{host}", "127.0.0.1:" + Port)); }

		/// <summary>Starts listening on the port given, or on a free one for 0; returns the port.</summary>
		public int Start(int port)
		{
			if (port == 0)
			{
				var probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
			}
			Port = port;
			m_Listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_Listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
			return port;
		}

		public void Stop() { m_Listener.Close(); }

		void Serve()
		{
			while (m_Listener.IsListening)
			{
				HttpListenerContext context;
				try { context = m_Listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.TrimStart('/');
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			lock (Requests) Requests.Add(context.Request.HttpMethod + " /" + path);
			Console.Error.WriteLine("[server] " + context.Request.HttpMethod + " /" + path + " " + body);
			int status = 200;
			string answer;
			Func<JObject, JToken> route;
			try
			{
				if (!m_Routes.TryGetValue(path, out route)) { status = 404; answer = "not found"; }
				else lock (m_State) answer = route(string.IsNullOrEmpty(body) ? new JObject() : JObject.Parse(body)).ToString();
			}
			catch (Exception e) { status = 500; answer = e.Message; }
			byte[] bytes = Encoding.UTF8.GetBytes(answer);
			context.Response.StatusCode = status;
			context.Response.ContentType = "application/json";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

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
