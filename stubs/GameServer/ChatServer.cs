// Stand-in for the game's chat manager and chat server (the real ones are not available here); listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
	/// <summary>
	/// One TCP listener plays both parts the client's ChatNetworkInterface talks to: the manager,
	/// which authorizes a session and names the chat server, and the chat server itself, which
	/// keeps each client in a channel and relays messages to the clients of that channel.
	///
	/// Packets are as the client's PacketWriteStream writes them and ChatReceiver reads them: a
	/// header of length (int, the whole packet), command (short) and sequence (uint), then the
	/// fields; every number big-endian, a string as an int byte count and the UTF-8 bytes, a list
	/// of uint as a count and the items. The commands are those of Protocol.ChatCommand, 50 an
	/// error.
	/// </summary>
	public class ChatServer
	{
		public const short Authorize = 1;
		public const short EnterChannel = 2;
		public const short ChangeChannel = 3;
		public const short LeaveChannel = 4;
		public const short SendMessage = 5;
		public const short GetNextArenaRankUpdateDateTime = 6;
		public const short GetOnlineAllies = 7;
		public const short InviteUser = 8;
		public const short RejectUser = 9;
		public const short Error = 50;
		public const short KeepAlive = 51;

		/// <summary>ChatMessageType.Guild: the sender adds its guild key after the message.</summary>
		public const int GuildMessage = 20;
		/// <summary>InviteRejectType.UserNotExists.</summary>
		public const int RejectUserNotExists = 1;

		/// <summary>Error codes ChatNetworkInterface.OnError tells apart.</summary>
		public const int ERROR_SESSION_EXPIRED = 107;
		public const int ERROR_NOT_AUTHORIZED = 101;
		public const int ERROR_WRONG_CHANNEL = 102;
		public const int ERROR_NOT_IN_GUILD = 103;

		public const string TimeFormat = "yyyy-MM-dd HH:mm:ss";

		public int MaxChannelCount = 1000;
		/// <summary>Hours between arena (and hero tournament) rank updates; the next one is on the next such hour.</summary>
		public int RankUpdateHours = 24;
		/// <summary>Minutes after each rank update during which the keep-alive tells the arena rank is being updated.</summary>
		public int RankUpdatingMinutes = 1;
		/// <summary>The running events (hot times, hot-time dungeons), a JSON array.</summary>
		public string Events = string.Empty;
		/// <summary>The events open to a user, the JSON array its keep-alive answer carries (the game server adds its own).</summary>
		public Func<uint, string> EventsOf;

		private readonly Accounts accounts;
		private TcpListener listener;
		private Thread thread;
		private readonly List<Client> clients = new List<Client>();
		/// <summary>User keys the manager authorized, with the channel it gave them.</summary>
		private readonly Dictionary<uint, int> authorized = new Dictionary<uint, int>();

		public string IP { get { return "127.0.0.1"; } }
		public int Port { get; private set; }
		public Action<string> Log = line => Console.WriteLine(line);
		/// <summary>The key of the guild a user is in, 0 for none (the game server's guilds).</summary>
		public Func<uint, int> GuildKeyOf = userKey => 0;

		private class Client
		{
			public TcpClient Tcp;
			public NetworkStream Stream;
			public uint UserKey;
			public int Channel;
			public uint Sequence;
		}

		public ChatServer(Accounts accounts)
		{
			this.accounts = accounts;
			EventsOf = userKey => Events;
		}

		/// <summary>
		/// Listens on a free loopback port below 32768: the client keeps the chat manager's port in
		/// a short (Intro_Packet.OnNetworkCallback_LoginUser).
		/// </summary>
		public void Start()
		{
			listener = Wire.Listen();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			thread = new Thread(Accept) { IsBackground = true, Name = "ChatServer" };
			thread.Start();
			Log("[ChatServer] listening on " + IP + ":" + Port);
		}

		public void Stop()
		{
			listener.Stop();
			lock (clients)
			{
				foreach (Client c in clients)
					c.Tcp.Close();
				clients.Clear();
			}
		}

		private void Accept()
		{
			while (true)
			{
				TcpClient tcp;
				try
				{
					tcp = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					return;
				}
				Client client = new Client { Tcp = tcp, Stream = tcp.GetStream() };
				lock (clients)
					clients.Add(client);
				new Thread(() => Serve(client)) { IsBackground = true, Name = "ChatClient" }.Start();
			}
		}

		private void Serve(Client client)
		{
			try
			{
				byte[] header = new byte[10];
				while (Wire.ReadFully(client.Stream, header, header.Length))
				{
					Reader head = new Reader(header);
					int length = head.Int();
					short command = head.Short();
					uint sequence = head.UInt();
					if (length < header.Length)
						break;
					byte[] body = new byte[length - header.Length];
					if (!Wire.ReadFully(client.Stream, body, body.Length))
						break;
					lock (clients)
						Handle(client, command, new Reader(body));
				}
			}
			catch (Exception e)
			{
				if (!(e is IOException) && !(e is ObjectDisposedException))
					Log("[ChatServer] " + e);
			}
			lock (clients)
				clients.Remove(client);
			client.Tcp.Close();
		}

		private void Handle(Client client, short command, Reader r)
		{
			switch (command)
			{
				case Authorize:
				{
					uint accountKey = r.UInt();
					uint userKey = r.UInt();
					string sessionKey = r.String();
					int channel = r.Int();
					Account account = accounts.BySession(accountKey.ToString(), sessionKey);
					if (account == null || account.User.Key != userKey)
					{
						Send(client, Error, w => { w.Int(ERROR_SESSION_EXPIRED); w.String("session expired"); });
						break;
					}
					if (channel < 1 || channel > MaxChannelCount)
						channel = LeastUsedChannel();
					authorized[userKey] = channel;
					Log(string.Format("[ChatServer] authorized user {0} for channel {1}", userKey, channel));
					DateTime now = DateTime.Now;
					Send(client, Authorize, w =>
					{
						w.Int(channel);
						w.String(IP);
						w.Int(Port);
						w.Int(MaxChannelCount);
						w.String(now.ToString(TimeFormat));
						w.String(NextRankUpdate(now).ToString(TimeFormat));
						w.Byte(0);
						w.String(NextRankUpdate(now).ToString(TimeFormat));
					});
					break;
				}
				case EnterChannel:
				{
					uint userKey = r.UInt();
					int channel = r.Int();
					if (!authorized.ContainsKey(userKey))
					{
						Send(client, Error, w => { w.Int(ERROR_NOT_AUTHORIZED); w.String("not authorized"); });
						break;
					}
					if (channel < 1 || channel > MaxChannelCount)
						channel = authorized[userKey];
					client.UserKey = userKey;
					client.Channel = channel;
					Log(string.Format("[ChatServer] user {0} entered channel {1}", userKey, channel));
					Send(client, EnterChannel, w => w.Int(channel));
					break;
				}
				case ChangeChannel:
				{
					uint userKey = r.UInt();
					int channel = r.Int();
					if (client.UserKey != userKey || client.Channel == 0)
					{
						Send(client, Error, w => { w.Int(ERROR_NOT_AUTHORIZED); w.String("not in a channel"); });
						break;
					}
					if (channel < 1 || channel > MaxChannelCount)
					{
						Send(client, Error, w => { w.Int(ERROR_WRONG_CHANNEL); w.String("wrong channel"); });
						break;
					}
					client.Channel = channel;
					authorized[userKey] = channel;
					Send(client, ChangeChannel, w => { w.Int(channel); w.String(IP); w.Int(Port); });
					break;
				}
				case LeaveChannel:
					if (client.UserKey == r.UInt())
						client.Channel = 0;
					break;
				case SendMessage:
				{
					int type = r.Int();
					uint userKey = r.UInt();
					string nickName = r.String();
					string message = r.String();
					if (client.UserKey != userKey || client.Channel == 0)
					{
						Send(client, Error, w => { w.Int(ERROR_NOT_AUTHORIZED); w.String("not in a channel"); });
						break;
					}
					// Guild messages go to the members of the sender's guild wherever they chat;
					// the others to everyone in the sender's channel, the sender too (the client
					// shows its own message when it comes back).
					List<Client> to;
					if (type == GuildMessage)
					{
						int guildKey = r.Int();
						if (guildKey <= 0 || GuildKeyOf(userKey) != guildKey)
						{
							Send(client, Error, w => { w.Int(ERROR_NOT_IN_GUILD); w.String("not in the guild"); });
							break;
						}
						to = clients.FindAll(c => c.Channel != 0 && GuildKeyOf(c.UserKey) == guildKey);
					}
					else
					{
						to = clients.FindAll(c => c.Channel == client.Channel);
					}
					foreach (Client c in to)
						Send(c, SendMessage, w => { w.Int(type); w.UInt(userKey); w.String(nickName); w.String(message); });
					break;
				}
				case GetNextArenaRankUpdateDateTime:
					r.UInt();
					Send(client, GetNextArenaRankUpdateDateTime, w => w.String(NextRankUpdate(DateTime.Now).ToString(TimeFormat)));
					break;
				case GetOnlineAllies:
				{
					r.UInt();
					List<uint> asked = r.UIntList();
					List<uint> online = asked.FindAll(key => clients.Exists(c => c.UserKey == key && c.Channel != 0));
					Send(client, GetOnlineAllies, w => w.UIntList(online));
					break;
				}
				case InviteUser:
				{
					uint userKey = r.UInt();
					uint targetKey = r.UInt();
					string nickName = r.String();
					r.String();
					int dungeonID = r.Int();
					int battleChannelID = r.Int();
					Client target = clients.Find(c => c.UserKey == targetKey && c.Channel != 0);
					if (target == null)
						Send(client, RejectUser, w => { w.UInt(targetKey); w.String(string.Empty); w.Int(RejectUserNotExists); });
					else
						Send(target, InviteUser, w => { w.UInt(userKey); w.String(nickName); w.Int(dungeonID); w.Int(battleChannelID); });
					break;
				}
				case RejectUser:
				{
					uint userKey = r.UInt();
					uint targetKey = r.UInt();
					string nickName = r.String();
					int cause = r.Int();
					Client target = clients.Find(c => c.UserKey == targetKey && c.Channel != 0);
					if (target != null)
						Send(target, RejectUser, w => { w.UInt(userKey); w.String(nickName); w.Int(cause); });
					break;
				}
				case KeepAlive:
				{
					// The wheel of destiny's count (Accounts.WheelOfDestiny), the user's open events and
					// whether the arena rank is being updated (the client asks its arena reward once
					// that is over); no game status runs here.
					r.UInt();
					int[] wheel = accounts.WheelOfDestiny();
					string events = EventsOf(client.UserKey);
					DateTime now = DateTime.Now;
					byte updating = (byte)(now < NextRankUpdate(now).AddHours(-RankUpdateHours).AddMinutes(RankUpdatingMinutes) ? 1 : 0);
					Send(client, KeepAlive, w => { w.Int(wheel[0]); w.Int(wheel[1]); w.String(events); w.String(string.Empty); w.Byte(updating); });
					break;
				}
				default:
					Log("[ChatServer] unknown command " + command);
					break;
			}
		}

		private int LeastUsedChannel()
		{
			int best = 1;
			int bestCount = int.MaxValue;
			for (int channel = 1; channel <= Math.Min(MaxChannelCount, 10); channel++)
			{
				int count = clients.FindAll(c => c.Channel == channel).Count;
				if (count < bestCount)
				{
					best = channel;
					bestCount = count;
				}
			}
			return best;
		}

		private DateTime NextRankUpdate(DateTime now)
		{
			DateTime next = now.Date;
			while (next <= now)
				next = next.AddHours(RankUpdateHours);
			return next;
		}

		private void Send(Client client, short command, Action<Writer> fields)
		{
			Writer w = new Writer();
			fields(w);
			byte[] packet = Wire.Frame(command, w.ToArray(), client.Sequence++);
			try
			{
				client.Stream.Write(packet, 0, packet.Length);
			}
			catch (Exception e)
			{
				if (!(e is IOException) && !(e is ObjectDisposedException))
					throw;
			}
		}
	}
}
