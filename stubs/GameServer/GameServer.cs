// Stand-in for the game's HTTP server (the real one is not available here); listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
	/// <summary>
	/// Serves what the client's start path asks for: the config XML (Intro_Network.cs), the API
	/// form posts (NetworkManager.cs) and the patch files (RenvanixDownloadManager.cs).
	/// </summary>
	public class GameServer
	{
		/// <summary>The packet key the client XORs with (NetworkManager.keyString).</summary>
		public static string PacketKey = "YOUR_PACKET_KEY";

		private HttpListener listener;
		private Thread thread;

		public int Port { get; private set; }
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
		/// <summary>The address the game's settings point at first: the config XML.</summary>
		public string ConfigUrl { get { return BaseUrl + "/config.xml"; } }
		public string ApiUrl { get { return BaseUrl + "/api"; } }
		public string PatchGameDataUrl { get { return BaseUrl + "/patch/data"; } }
		public string DataDirectory { get; private set; }

		/// <summary>The chat and battle managers the environment reply names; empty while none runs.</summary>
		public string ChatManagerServerIP = string.Empty;
		public int ChatManagerServerPort;
		public string BattleManagerServerIP = string.Empty;
		public int BattleManagerServerPort;

		/// <summary>The accounts and users, kept in memory while the server runs.</summary>
		public Accounts Accounts { get; private set; }
		public Api Api { get; private set; }
		public DataFile DataFile { get; private set; }

		/// <summary>The config's maintenance flag (0 open, 1 under inspection) and its period.</summary>
		public int Maintenance = 0;
		public string MaintenanceTime = "00:00~00:00";

		/// <summary>Every API name served, in order, and every file asked for, for the log and the tests.</summary>
		public List<string> Calls = new List<string>();
		public List<string> Files = new List<string>();
		public int EncryptedCalls;
		public Action<string> Log = line => Console.WriteLine(line);

		/// <summary>Starts a server on the given loopback port, or on a free one when port is 0.</summary>
		public static GameServer Start(int port = 0, string dataDirectory = null)
		{
			GameServer server = new GameServer();
			server.DataDirectory = dataDirectory ?? FindDataDirectory();
			server.Accounts = new Accounts();
			// The port first: the data file names the server's address.
			server.Listen(port);
			server.DataFile = DataFile.Build(server.DataDirectory, server.BaseUrl);
			server.Api = new Api(server);
			return server;
		}

		public static string FindDataDirectory()
		{
			return Path.Combine(AppContext.BaseDirectory, "GameServerData");
		}

		private void Listen(int port)
		{
			for (int attempt = 0; ; ++attempt)
			{
				Port = port != 0 ? port : FreePort();
				listener = new HttpListener();
				listener.Prefixes.Add(BaseUrl + "/");
				try
				{
					listener.Start();
					break;
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (port != 0 || attempt >= 5)
						throw;
				}
			}
			thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
			thread.Start();
			Log("[GameServer] listening on " + BaseUrl);
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Stop()
		{
			Api.StopSocial();
			Api.StopPvp();
			try
			{
				listener.Stop();
				listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
		}

		private void Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = listener.GetContext();
				}
				catch (Exception)
				{
					return;
				}
				try
				{
					Handle(context);
				}
				catch (Exception e)
				{
					Log("[GameServer] " + e);
					try
					{
						context.Response.StatusCode = 500;
						context.Response.Close();
					}
					catch (Exception)
					{
						// The server was stopped, or the client left, while the request was served.
					}
				}
			}
		}

		private void Handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath;
			byte[] body;
			int status = 200;

			if (context.Request.HttpMethod == "POST" && path == "/api")
			{
				byte[] request;
				using (MemoryStream ms = new MemoryStream())
				{
					context.Request.InputStream.CopyTo(ms);
					request = ms.ToArray();
				}
				body = Api.Handle(request);
			}
			else if (path == "/config.xml")
			{
				body = Encoding.UTF8.GetBytes(File.ReadAllText(Path.Combine(DataDirectory, "config.xml"))
					.Replace("$API_URL$", ApiUrl).Replace("$MAINTENANCE$", Maintenance.ToString()).Replace("$TIME$", MaintenanceTime));
			}
			else if (path.StartsWith("/patch/data/"))
			{
				lock (Files)
					Files.Add(path);
				body = PatchFile(path.Substring("/patch/data/".Length));
				if (body == null)
					status = 404;
			}
			else if (path.StartsWith("/patch/dungeon/"))
			{
				// A dungeon map's file (DataDungeon IMPORT_FILE_NAME), or its .txt sibling holding the
				// file's MD5 in hex.
				lock (Files)
					Files.Add(path);
				string name = path.Substring("/patch/".Length);
				body = PatchFile(Path.ChangeExtension(name, "bytes"));
				if (body != null && name.EndsWith(".txt"))
					body = Encoding.ASCII.GetBytes(Convert.ToHexString(MD5.HashData(body)).ToLowerInvariant());
				if (body == null)
					status = 404;
			}
			else
			{
				body = null;
				status = 404;
			}

			Log(string.Format("[GameServer] {0} {1} -> {2}", context.Request.HttpMethod, path, status));
			context.Response.StatusCode = status;
			if (body != null)
			{
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
			}
			context.Response.Close();
		}

		/// <summary>
		/// The game data file data_v{version}.bytes and its .txt sibling holding the file's MD5 in
		/// hex; other paths (Localization/Kor.txt, ...) are looked up in the data directory's patch
		/// folder.
		/// </summary>
		private byte[] PatchFile(string name)
		{
			string dataName = "data_v" + DataFile.Version;
			if (name == dataName + ".bytes")
				return DataFile.Bytes;
			if (name == dataName + ".txt")
				return Encoding.ASCII.GetBytes(Convert.ToHexString(MD5.HashData(DataFile.Bytes)).ToLowerInvariant());

			string root = Path.GetFullPath(Path.Combine(DataDirectory, "patch"));
			string file = Path.GetFullPath(Path.Combine(root, name));
			return file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}
	}
}
