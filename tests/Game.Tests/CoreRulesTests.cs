using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GameServerStandIn;
using Xunit;

/// <summary>
/// Rules of the core classes that are in the build already: settings file, messenger table, secure
/// values, localization data.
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

	/// <summary>
	/// A table as the game server stand-in writes it from plain text (DataFile): the served
	/// table, or its fields with these records ("[record]" sections of "NAME value" lines).
	/// </summary>
	internal static BinaryReader Table(string table, string records = null)
	{
		string path = Path.Combine(GameServer.FindDataDirectory(), "tables", table + ".txt");
		string text = File.ReadAllText(path);
		if (records != null)
		{
			text = text.Substring(0, text.IndexOf("[record]")) + records;
		}
		MemoryStream stream = new MemoryStream();
		DataFile.WriteTable(new BinaryWriter(stream), path, text.Split('\n'));
		stream.Position = 0;
		return new BinaryReader(stream);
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
	}

	// Scripts are found by their enum ID string; rows the state check drops are not found.
	[Fact]
	public void DataLocalizationLookupByEnumID()
	{
		DatabaseHelper.CheckAvailableState old = DatabaseHelper.OnCheckAvailableState;
		DatabaseHelper.OnCheckAvailableState = (uint state) => state < 5;
		try
		{
			DataLocalization.Unload();
			DataLocalization.Read(Table("DataLocalization", "[record]\nID 5001\nSTATE 1\nENUM_ID LOCALIZATION_STATE\n[record]\nID 5002\nSTATE 9\nENUM_ID HIDDEN_ROW\n"));

			Assert.Equal(5001u, DataLocalization.GetByEnumID("LOCALIZATION_STATE").GetID());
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
