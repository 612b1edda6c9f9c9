// Stands in for the game's server: login service, game service and download host, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace GameServer
{
	public class GameServerHost : IDisposable
	{
		// The code the Muse sign-in stand-in hands out (stubs/Muse/MuseSignIn.cs, MuseSignIn.LoginCode).
		// Declared again here because the server does not reference the Muse project.
		public const string LoginCode = "stand-in-login-code";

		// ErrorCode values this server puts in its error body (status 500).
		public const int ErrorBadSession = 2001;
		public const int ErrorBadRequest = 2003;
		public const int ErrorNoMethod = 2004;

		public string BaseUrl;
		public string LoginUrl;
		public string GameServiceUrl;
		public string DownloadUrl;
		public string DataFolder;

		public PlayerState Player
		{
			get { return handlers.Player; }
		}

		// The login codes CBToGetNewLC handed out and no login has used yet.
		public List<string> LoginCodes
		{
			get { return handlers.LoginCodes; }
		}

		// What the server announces to every player.
		public NewsState News
		{
			get { return handlers.News; }
		}

		// Held while a game-service call runs; a host reading Player while calls are in flight takes it too.
		public object Gate
		{
			get { return gate; }
		}

		private HttpListener listener;
		private readonly GameServiceHandlers handlers;
		private readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
		private readonly object gate = new object();

		private GameServerHost(string dataFolder)
		{
			DataFolder = Path.GetFullPath(dataFolder);
			handlers = new GameServiceHandlers(new GameData(DataFolder));
			foreach (MethodInfo m in typeof(GameServiceHandlers).GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				ParameterInfo[] p = m.GetParameters();
				if (p.Length == 1 && p[0].ParameterType == typeof(Req))
				{
					methods[m.Name] = m;
				}
			}
		}

		public static GameServerHost Start(string dataFolder)
		{
			GameServerHost host = new GameServerHost(dataFolder);
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			host.BaseUrl = "http://127.0.0.1:" + port;
			host.LoginUrl = host.BaseUrl + "/LoginService.asmx";
			host.GameServiceUrl = host.BaseUrl + "/GameService.asmx";
			host.DownloadUrl = host.BaseUrl + "/dl/";
			host.listener = new HttpListener();
			host.listener.Prefixes.Add(host.BaseUrl + "/");
			host.listener.Start();
			Task.Run(host.Loop);
			return host;
		}

		public void Dispose()
		{
			if (listener == null)
			{
				return;
			}
			try
			{
				listener.Stop();
				listener.Close();
			}
			catch (Exception)
			{
			}
			listener = null;
		}

		private async Task Loop()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = await l.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Serve(ctx));
			}
		}

		private void Serve(HttpListenerContext ctx)
		{
			try
			{
				string path = ctx.Request.Url.AbsolutePath;
				if (ctx.Request.HttpMethod == "GET" && path.StartsWith("/dl/", StringComparison.Ordinal))
				{
					ServeFile(ctx, Uri.UnescapeDataString(path.Substring(4)));
					return;
				}
				if (ctx.Request.HttpMethod != "POST")
				{
					Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
					return;
				}
				string body;
				using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				Req req = Req.Parse(body);
				if (path.EndsWith("/LoginService.asmx/Login", StringComparison.OrdinalIgnoreCase))
				{
					SendD(ctx, Login(req));
					return;
				}
				int at = path.IndexOf("/GameService.asmx/", StringComparison.OrdinalIgnoreCase);
				if (at < 0)
				{
					Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
					return;
				}
				SendD(ctx, Call(path.Substring(at + "/GameService.asmx/".Length), req));
			}
			catch (ServerError e)
			{
				SendError(ctx, e.Code, e.Message);
			}
			catch (Exception e)
			{
				SendError(ctx, ErrorBadRequest, e.Message);
			}
		}

		private string Login(Req req)
		{
			// A refused code is answered, as the game's WebServices.Login expects, by a reply without ';'.
			string sessionKey;
			lock (gate)
			{
				if (req.S("LCCode") != LoginCode && !handlers.UseLoginCode(req.S("LCCode")))
				{
					return "Login refused";
				}
				sessionKey = handlers.NewSession();
				return sessionKey + ";" + GameServiceUrl + ";" + handlers.Otp(sessionKey) + ";" + DownloadUrl + ";0";
			}
		}

		private string Call(string methodName, Req req)
		{
			lock (gate)
			{
				// A new OTP is asked for with the session key alone (the old OTP may be the one refused).
				if (req.Has("sessionKey") && !handlers.IsSession(req.S("sessionKey"), methodName == "CBToGetNewOTP" ? null : req.S("OTP")))
				{
					throw new ServerError(ErrorBadSession, "Session key or OTP is not valid");
				}
				MethodInfo m;
				if (!methods.TryGetValue(methodName, out m))
				{
					throw new ServerError(ErrorNoMethod, "No such method: " + methodName);
				}
				object reply;
				try
				{
					reply = m.Invoke(handlers, new object[] { req });
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
				return reply as string ?? JsonSerializer.Serialize(reply, GameServiceHandlers.JsonOptions);
			}
		}

		private void ServeFile(HttpListenerContext ctx, string relative)
		{
			string full = Resolve(relative);
			if (full != null && File.Exists(full))
			{
				Send(ctx, 200, "application/octet-stream", File.ReadAllBytes(full));
				return;
			}
			if (full != null && Directory.Exists(full) && full.EndsWith(".unity3d", StringComparison.OrdinalIgnoreCase))
			{
				Send(ctx, 200, "application/zip", Zip(full));
				return;
			}
			Send(ctx, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
		}

		// Finds relative under the data folder, taking each path part as written or else in any letter case.
		private string Resolve(string relative)
		{
			string current = DataFolder;
			foreach (string part in relative.Split('/', StringSplitOptions.RemoveEmptyEntries))
			{
				if (part == "." || part == "..")
				{
					return null;
				}
				string next = Path.Combine(current, part);
				if (!File.Exists(next) && !Directory.Exists(next))
				{
					next = null;
					if (Directory.Exists(current))
					{
						foreach (string entry in Directory.EnumerateFileSystemEntries(current))
						{
							if (string.Equals(Path.GetFileName(entry), part, StringComparison.OrdinalIgnoreCase))
							{
								next = entry;
								break;
							}
						}
					}
					if (next == null)
					{
						return null;
					}
				}
				current = next;
			}
			return current;
		}

		private static byte[] Zip(string folder)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
				{
					foreach (string file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
					{
						string name = Path.GetRelativePath(folder, file).Replace('\\', '/');
						ZipArchiveEntry entry = zip.CreateEntry(name);
						using (Stream s = entry.Open())
						{
							byte[] bytes = File.ReadAllBytes(file);
							s.Write(bytes, 0, bytes.Length);
						}
					}
				}
				return ms.ToArray();
			}
		}

		private static void SendD(HttpListenerContext ctx, string d)
		{
			Dictionary<string, object> wrap = new Dictionary<string, object>();
			wrap["d"] = d;
			Send(ctx, 200, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(wrap, GameServiceHandlers.JsonOptions)));
		}

		// The error body an ASP.NET web service gives: "Message" holds a JSON string with Message and ErrorCode (a string).
		private static void SendError(HttpListenerContext ctx, int code, string message)
		{
			Dictionary<string, object> inner = new Dictionary<string, object>();
			inner["Message"] = message;
			inner["ErrorCode"] = code.ToString();
			Dictionary<string, object> outer = new Dictionary<string, object>();
			outer["Message"] = JsonSerializer.Serialize(inner, GameServiceHandlers.JsonOptions);
			Send(ctx, 500, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(outer, GameServiceHandlers.JsonOptions)));
		}

		private static void Send(HttpListenerContext ctx, int status, string type, byte[] bytes)
		{
			try
			{
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = type;
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.OutputStream.Close();
			}
			catch (Exception)
			{
			}
		}
	}
}
