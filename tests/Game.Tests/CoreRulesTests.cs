using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

/// <summary>
/// Rules of the core classes that are in the build already: settings file, messenger table, secure
/// values, localization data, drop rates.
/// </summary>
public class CoreRulesTests
{
	internal static string RepoFile(string relative)
	{
		string dir = AppContext.BaseDirectory;
		while (dir != null && !File.Exists(Path.Combine(dir, "Game.sln")))
		{
			dir = Path.GetDirectoryName(dir);
		}
		return Path.Combine(dir, relative);
	}

	static void WriteString(BinaryWriter w, string s)
	{
		if (s == null)
		{
			w.Write((uint)0);
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(s);
		w.Write((uint)(bytes.Length + 1));
		w.Write(bytes);
		w.Write((byte)0);
	}

	// Settings: the shipped file parses into the fields the start path reads.
	[Fact]
	public void ShippedBuildSettingsParse()
	{
		BuildSettings settings = BuildSettings.Parse(File.ReadAllText(RepoFile("src/Resources/BuildSettings.txt")));

		Assert.Equal(BuildSettings.StoreType.GooglePlay, settings.storeType);
		Assert.Equal(BuildSettings.LanguageType.ko, settings.languageType);
		Assert.Equal(BuildSettings.GameDataDownloadType.Server, settings.gameDataFrom);
		Assert.False(settings.useAssetBundle);
		Assert.StartsWith("http://127.0.0.1", settings.serverUrl);
		Assert.Equal("googleplay", settings.storeType.ToString().ToLower());
	}

	[Fact]
	public void BuildSettingsBadValueNamesItsLine()
	{
		FormatException e = Assert.Throws<FormatException>(() => BuildSettings.Parse("storeType = Apple\nserverType = Live\n"));
		Assert.Contains("line 2", e.Message);
	}

	// Messenger's table rules: the default mode needs a listener, and removing the last one
	// forgets the name again.
	[Fact]
	public void MessengerDefaultModeNeedsListener()
	{
		int calls = 0;
		Callback handler = () => { ++calls; };

		Assert.ThrowsAny<Exception>(() => Messenger.Broadcast("CoreTests.Ping"));
		Messenger.Broadcast("CoreTests.Ping", MessengerMode.DONT_REQUIRE_LISTENER);

		Messenger.AddListener("CoreTests.Ping", handler);
		Messenger.Broadcast("CoreTests.Ping");
		Assert.Equal(1, calls);

		Messenger.RemoveListener("CoreTests.Ping", handler);
		Assert.ThrowsAny<Exception>(() => Messenger.Broadcast("CoreTests.Ping"));
		Assert.ThrowsAny<Exception>(() => Messenger.RemoveListener("CoreTests.Ping", handler));
	}

	[Fact]
	public void MessengerSignatureMismatchThrows()
	{
		Callback<int> handler = (int v) => { };
		Messenger<int>.AddListener("CoreTests.Typed", handler);
		try
		{
			Assert.ThrowsAny<Exception>(() => Messenger<string>.Broadcast("CoreTests.Typed", "x", MessengerMode.DONT_REQUIRE_LISTENER));
		}
		finally
		{
			Messenger<int>.RemoveListener("CoreTests.Typed", handler);
		}
	}

	// The secure value moves to a new slot on every Set; Get must find the latest one.
	[Fact]
	public void SecureVarKeepsLatestValueAcrossSlots()
	{
		RaltaRio.CSecureVar<int> value = new RaltaRio.CSecureVar<int>(0);
		for (int i = 1; i <= 9; ++i)
		{
			value.Set(i * 111);
		}
		Assert.Equal(999, value.Get());

		RaltaRio.CSecureVar<float> rate = new RaltaRio.CSecureVar<float>(1.5f);
		Assert.Equal(1.5f, rate.Get());
	}

	// Scripts are found by their enum ID string; rows the state check drops are not found.
	[Fact]
	public void DataLocalizationLookupByEnumID()
	{
		MemoryStream ms = new MemoryStream();
		BinaryWriter w = new BinaryWriter(ms);
		w.Write((uint)2);
		uint[] ids = { 5001, 5002 };
		uint[] states = { 1, 9 };
		string[] names = { "LOCALIZATION_STATE", "HIDDEN_ROW" };
		for (int r = 0; r < 2; ++r)
		{
			w.Write(ids[r]);
			w.Write(states[r]);
			WriteString(w, names[r]);
			WriteString(w, "ON");
			WriteString(w, "ON");
			for (int c = 0; c < 10; ++c)
			{
				WriteString(w, c == 8 ? "ON" : null);
			}
		}
		ms.Position = 0;

		DatabaseHelper.CheckAvailableState old = DatabaseHelper.OnCheckAvailableState;
		DatabaseHelper.OnCheckAvailableState = (uint state) => state < 5;
		try
		{
			DataLocalization.Unload();
			DataLocalization.Read(new BinaryReader(ms));

			DataLocalization row = DataLocalization.GetByEnumID("LOCALIZATION_STATE");
			Assert.Equal(5001u, row.GetID());
			Assert.Equal("ON", row.GetENG());
			Assert.Equal("ON", row.GetJPN());
			Assert.Null(row.GetTWN());
			Assert.Equal("LOCALIZATION_STATE", DataLocalization.GetEnumIDByID(5001));
			Assert.Null(DataLocalization.GetByEnumID("HIDDEN_ROW"));
			Assert.Equal("5002", DataLocalization.GetEnumIDByID(5002));
		}
		finally
		{
			DatabaseHelper.OnCheckAvailableState = old;
			DataLocalization.Unload();
		}
	}

	// Drop weights are scaled to 100 with the rounding rest on the largest.
	[Fact]
	public void RateRevisionSumsToHundred()
	{
		int[] rates = { 1, 1, 1 };
		MathHelper.RevisionFloatRateArray(rates);
		Assert.Equal(new[] { 34, 33, 33 }, rates);

		int[] none = { 0, 0 };
		MathHelper.RevisionFloatRateArray(none);
		Assert.Equal(0, MathHelper.GetRandomIndexFloatRateArray(none));
	}

	static List<SocketAsyncEventArgs> PumpUntil(SynchronizedSocketClient client, List<SocketAsyncEventArgs> seen, int count)
	{
		for (int i = 0; i < 500 && seen.Count < count; ++i)
		{
			client.Update();
			Thread.Sleep(10);
		}
		return seen;
	}

	// Socket completions reach the chat and battle servers only from Update, in order; the other
	// side closing shows as a receive error, not as an empty read.
	[Fact]
	public void SocketCompletionsComeThroughUpdate()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		try
		{
			SynchronizedSocketClient client = new SynchronizedSocketClient();
			List<SocketAsyncEventArgs> seen = new List<SocketAsyncEventArgs>();
			client.OnSynchronizedComplete += (SocketAsyncEventArgs e) => { seen.Add(e); };

			Assert.True(client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
			Socket server = listener.AcceptSocket();
			Thread.Sleep(50);
			Assert.Empty(seen);

			PumpUntil(client, seen, 1);
			Assert.Equal(SocketAsyncOperation.Connect, seen[0].LastOperation);
			Assert.True(client.IsConnected());

			client.RecvPending(new byte[64]);
			server.Send(Encoding.ASCII.GetBytes("hi"));
			PumpUntil(client, seen, 2);
			Assert.Equal(SocketAsyncOperation.Receive, seen[1].LastOperation);
			Assert.Equal("hi", Encoding.ASCII.GetString(seen[1].Buffer, 0, seen[1].BytesTransferred));

			server.Close();
			client.RecvPending(new byte[64]);
			PumpUntil(client, seen, 3);
			Assert.NotEqual(SocketError.Success, seen[2].SocketError);

			Assert.True(client.Shutdown() || !client.IsConnected());
			Assert.False(client.Shutdown());
		}
		finally
		{
			listener.Stop();
		}
	}
}
