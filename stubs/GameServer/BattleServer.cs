// Stand-in for the game's battle manager and battle server (the real ones are not available here); listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace GameServerStandIn
{
	/// <summary>
	/// The two ends the client's BattleNetworkInterface talks to. On the manager port a client
	/// opens or joins a raid channel (rooms of up to three users), invites, leaves or is put out,
	/// and the master starts the battle: the manager then names the battle port to every member.
	/// On the battle port the members say which channel they are in, the battle plays once all
	/// have asked to play, their P2P packets go unchanged to the other members, and the first
	/// party to beat the boss wins for all (all parties beaten is the defeat).
	///
	/// Packets are as the client's PacketWriteStream writes them and Protocol.BattleReceiver reads
	/// them: a header of length (int, the whole packet), command (short, Protocol.Packet) and
	/// sequence (uint), then the fields, every number big-endian, a string as an int byte count
	/// and the UTF-8 bytes.
	/// </summary>
	public class BattleServer
	{
		// Protocol.Packet.
		public const short EnterChannel = 2;
		public const short SendMessage = 5;
		public const short InviteUser = 8;
		public const short JoinUser = 12;
		public const short OutUser = 13;
		public const short StartBattle = 14;
		public const short StopBattle = 15;
		public const short PlayBattle = 16;
		public const short PlayBattleP2PPacket = 17;
		public const short ExitBattle = 18;
		public const short FinishBattle = 19;
		public const short ReJoinBattle = 20;
		public const short SelectReward = 21;
		public const short Error = 50;
		public const short KeepAlive = 51;

		// Protocol.ErrorCode.
		public const int ERROR_BATTLESERVER_CHANNEL_NOT_EXISTS = 201;
		public const int ERROR_BATTLESERVER_CHANNEL_USER_FULL = 203;
		public const int ERROR_BATTLESERVER_WRONG_BATTLE_TYPE = 209;
		public const int ERROR_BATTLESERVER_CHANNEL_STATE_USER_CANNOT_ADD = 210;
		public const int ERROR_BATTLESERVER_USER_AUTHORIZE = 212;
		public const int ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_CHANNEL = 251;
		public const int ERROR_BATTLESERVER_CHANNEL_STATE_WRONG = 252;
		public const int ERROR_BATTLESERVER_ONLY_MASTER = 253;

		/// <summary>EBattleServerType.Raid, EChannelOutType, EBattleResultType, ChatMessageType.Raid.</summary>
		public const byte RaidBattle = 1;
		public const int OutNormal = 0;
		public const int OutBan = 1;
		public const int ResultWin = 1;
		public const int ResultLose = 2;
		public const int RaidMessage = 10;

		/// <summary>Users in a raid channel.</summary>
		public int MaxChannelUsers = 3;
		/// <summary>How long a party short of users waits for others searching the same raid before it starts as it is.</summary>
		public float SearchSeconds = 3f;

		public enum ChannelState { Ready, Searching, Started, Finished }

		public class Member
		{
			public uint UserKey;
			public string NickName;
			public int GameDBServerID;
			public uint[] CharacterKeys = new uint[5];
			public Connection Manager;
			public Connection Battle;
			public bool Played;
			public bool Lost;
		}

		public class Channel
		{
			public int ID;
			public int DungeonID;
			public ChannelState State;
			/// <summary>In the order they entered: the first is the master.</summary>
			public List<Member> Members = new List<Member>();
			public List<string> Invited = new List<string>();
			public DateTime SearchStart;
		}

		public class Connection
		{
			public TcpClient Tcp;
			public NetworkStream Stream;
			public bool IsBattlePort;
			public uint UserKey;
			public Channel Channel;
			public uint Sequence;
		}

		private readonly Accounts accounts;
		private TcpListener manager;
		private TcpListener battle;
		private Timer searchTimer;
		private readonly List<Connection> connections = new List<Connection>();
		private readonly Dictionary<int, Channel> channels = new Dictionary<int, Channel>();
		private int nextChannelID = 1;

		public string IP { get { return "127.0.0.1"; } }
		public int ManagerPort { get; private set; }
		public int BattlePort { get; private set; }
		public Action<string> Log = line => Console.WriteLine(line);

		public BattleServer(Accounts accounts)
		{
			this.accounts = accounts;
		}

		/// <summary>
		/// Listens on two free loopback ports below 32768: the client keeps the battle manager's
		/// port in a short (Intro_Packet.OnNetworkCallback_LoginUser).
		/// </summary>
		public void Start()
		{
			manager = Wire.Listen();
			ManagerPort = ((IPEndPoint)manager.LocalEndpoint).Port;
			battle = Wire.Listen();
			BattlePort = ((IPEndPoint)battle.LocalEndpoint).Port;
			new Thread(() => Accept(manager, false)) { IsBackground = true, Name = "BattleManager" }.Start();
			new Thread(() => Accept(battle, true)) { IsBackground = true, Name = "BattleServer" }.Start();
			searchTimer = new Timer(o => { lock (channels) MatchSearching(); }, null, 250, 250);
			Log(string.Format("[BattleServer] manager on {0}:{1}, battle on {0}:{2}", IP, ManagerPort, BattlePort));
		}

		public void Stop()
		{
			searchTimer.Dispose();
			manager.Stop();
			battle.Stop();
			lock (channels)
			{
				foreach (Connection c in connections)
					c.Tcp.Close();
				connections.Clear();
			}
		}

		/// <summary>The channels by id, for looking in.</summary>
		public Channel GetChannel(int id)
		{
			lock (channels)
			{
				Channel channel;
				return channels.TryGetValue(id, out channel) ? channel : null;
			}
		}

		private void Accept(TcpListener listener, bool isBattlePort)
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
				tcp.NoDelay = true;
				Connection c = new Connection { Tcp = tcp, Stream = tcp.GetStream(), IsBattlePort = isBattlePort };
				lock (channels)
					connections.Add(c);
				new Thread(() => Serve(c)) { IsBackground = true, Name = "BattleClient" }.Start();
			}
		}

		private void Serve(Connection c)
		{
			try
			{
				byte[] header = new byte[10];
				while (Wire.ReadFully(c.Stream, header, header.Length))
				{
					Reader head = new Reader(header);
					int length = head.Int();
					short command = head.Short();
					head.UInt();
					if (length < header.Length)
						break;
					byte[] body = new byte[length - header.Length];
					if (!Wire.ReadFully(c.Stream, body, body.Length))
						break;
					lock (channels)
						Handle(c, command, body);
				}
			}
			catch (Exception e)
			{
				if (!(e is IOException) && !(e is ObjectDisposedException))
					Log("[BattleServer] " + e);
			}
			lock (channels)
			{
				connections.Remove(c);
				Closed(c);
			}
			c.Tcp.Close();
		}

		private void Handle(Connection c, short command, byte[] body)
		{
			Reader r = new Reader(body);
			if (command == EnterChannel)
			{
				if (c.IsBattlePort)
					EnterBattle(c, r.UInt(), r.Int());
				else
					Enter(c, r);
				return;
			}
			if (command == KeepAlive)
				return;

			Member me = c.Channel == null ? null : c.Channel.Members.Find(m => m.UserKey == c.UserKey);
			if (me == null)
			{
				SendError(c, ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_CHANNEL, "not in a channel");
				return;
			}
			Channel channel = c.Channel;
			// The sender's user key (the message type for SendMessage).
			r.UInt();
			switch (command)
			{
				case OutUser:
					Out(channel, me, r.UInt());
					break;
				case StartBattle:
					Start(channel, me);
					break;
				case StopBattle:
					if (channel.Members[0] != me)
						SendError(c, ERROR_BATTLESERVER_ONLY_MASTER, "only the master stops the search");
					else if (channel.State == ChannelState.Searching)
					{
						channel.State = ChannelState.Ready;
						ToAll(channel, false, StopBattle, w => { });
					}
					break;
				case InviteUser:
				{
					int isInvite = r.Int();
					string nick = r.String();
					channel.Invited.Remove(nick);
					if (isInvite == 1)
						channel.Invited.Add(nick);
					ToOthers(channel, me, false, InviteUser, w => { w.Int(isInvite); w.String(nick); });
					break;
				}
				case SendMessage:
				{
					// The message type came first (read above), then the sender's key.
					r.UInt();
					string nick = r.String();
					string message = r.String();
					ToAll(channel, c.IsBattlePort, SendMessage, w => { w.Int(RaidMessage); w.UInt(me.UserKey); w.String(nick); w.String(message); });
					break;
				}
				case PlayBattle:
					me.Played = true;
					if (channel.State == ChannelState.Started && channel.Members.All(m => m.Played))
						ToAll(channel, true, PlayBattle, w => { });
					break;
				case PlayBattleP2PPacket:
				{
					byte[] packet = Wire.Frame(PlayBattleP2PPacket, body, 0);
					foreach (Member m in channel.Members)
						if (m != me && m.Battle != null)
							Send(m.Battle, packet);
					break;
				}
				case FinishBattle:
					Finish(channel, me, r.Int());
					break;
				case SelectReward:
				{
					int slot = r.Int();
					ToAll(channel, true, SelectReward, w => { w.Int((int)me.UserKey); w.Int(slot); });
					break;
				}
				case ExitBattle:
					Leave(channel, me, true);
					break;
				case ReJoinBattle:
					ToOthers(channel, me, true, ReJoinBattle, w => w.UInt(me.UserKey));
					break;
				default:
					Log("[BattleServer] unknown command " + command);
					break;
			}
		}

		// BattleSender.EnterChannel: a new channel for channel id 0 (the user is its master),
		// otherwise the user joins the channel: the reply names the members before it, the
		// members hear JoinUser.
		private void Enter(Connection c, Reader r)
		{
			uint accountKey = r.UInt();
			uint userKey = r.UInt();
			string sessionKey = r.String();
			byte battleType = r.Byte();
			int dungeonID = r.Int();
			r.Byte();
			int channelID = r.Int();
			string nick = r.String();
			int gameDBServerID = r.Int();
			Member me = new Member { UserKey = userKey, NickName = nick, GameDBServerID = gameDBServerID, Manager = c };
			for (int i = 0; i < me.CharacterKeys.Length && r.Left >= 4; i++)
				me.CharacterKeys[i] = r.UInt();

			Account account = accounts.BySession(accountKey.ToString(), sessionKey);
			if (account == null || account.User.Key != userKey)
			{
				SendError(c, ERROR_BATTLESERVER_USER_AUTHORIZE, "session not authorized");
				return;
			}
			if (battleType != RaidBattle)
			{
				SendError(c, ERROR_BATTLESERVER_WRONG_BATTLE_TYPE, "battle type " + battleType);
				return;
			}

			Channel channel;
			if (channelID == 0)
			{
				channel = new Channel { ID = nextChannelID++, DungeonID = dungeonID };
				channels[channel.ID] = channel;
			}
			else if (!channels.TryGetValue(channelID, out channel))
			{
				SendError(c, ERROR_BATTLESERVER_CHANNEL_NOT_EXISTS, "no channel " + channelID);
				return;
			}
			else if (channel.Members.Count >= MaxChannelUsers)
			{
				SendError(c, ERROR_BATTLESERVER_CHANNEL_USER_FULL, "channel full");
				return;
			}
			else if (channel.State != ChannelState.Ready)
			{
				SendError(c, ERROR_BATTLESERVER_CHANNEL_STATE_USER_CANNOT_ADD, "channel already started");
				return;
			}

			List<Member> before = channel.Members.ToList();
			channel.Members.Add(me);
			channel.Invited.Remove(nick);
			c.UserKey = userKey;
			c.Channel = channel;
			Log(string.Format("[BattleServer] user {0} entered channel {1} ({2} users)", userKey, channel.ID, channel.Members.Count));
			Send(c, EnterChannel, w =>
			{
				w.Int(channel.ID);
				w.Int(channel.DungeonID);
				w.Byte(RaidBattle);
				w.Byte((byte)before.Count);
				foreach (Member m in before)
					WriteMember(w, m);
				w.Byte((byte)channel.Invited.Count);
				foreach (string invited in channel.Invited)
					w.String(invited);
			});
			ToOthers(channel, me, false, JoinUser, w => WriteMember(w, me));
		}

		/// <summary>A member as the receiver reads it: user key, nickname, game DB server, five character keys.</summary>
		private static void WriteMember(Writer w, Member m)
		{
			w.Int((int)m.UserKey);
			w.String(m.NickName);
			w.Int(m.GameDBServerID);
			foreach (uint key in m.CharacterKeys)
				w.Int((int)key);
		}

		// The second EnterChannel, on the battle port: the member's battle connection.
		private void EnterBattle(Connection c, uint userKey, int channelID)
		{
			Channel channel;
			Member me = channels.TryGetValue(channelID, out channel) ? channel.Members.Find(m => m.UserKey == userKey) : null;
			if (me == null || channel.State != ChannelState.Started)
			{
				SendError(c, ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_CHANNEL, "not in channel " + channelID);
				return;
			}
			me.Battle = c;
			c.UserKey = userKey;
			c.Channel = channel;
			Log(string.Format("[BattleServer] user {0} reached the battle of channel {1}", userKey, channelID));
		}

		// BattleSender.OutUser: a user leaves, or the master puts another out; everyone in the
		// channel hears it, the one put out too.
		private void Out(Channel channel, Member me, uint outUserKey)
		{
			Member target = channel.Members.Find(m => m.UserKey == outUserKey);
			if (target == null)
			{
				SendError(me.Manager, ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_CHANNEL, "no user " + outUserKey);
				return;
			}
			if (target != me && channel.Members[0] != me)
			{
				SendError(me.Manager, ERROR_BATTLESERVER_ONLY_MASTER, "only the master puts users out");
				return;
			}
			int outType = target == me ? OutNormal : OutBan;
			ToAll(channel, false, OutUser, w => { w.Int((int)target.UserKey); w.Int(outType); });
			Leave(channel, target, false);
		}

		// BattleSender.StartBattle: a full party starts at once; a smaller one searches (the
		// members hear a start without address) and is joined with others searching the same raid.
		private void Start(Channel channel, Member me)
		{
			if (channel.Members[0] != me)
			{
				SendError(me.Manager, ERROR_BATTLESERVER_ONLY_MASTER, "only the master starts");
				return;
			}
			if (channel.State != ChannelState.Ready)
			{
				SendError(me.Manager, ERROR_BATTLESERVER_CHANNEL_STATE_WRONG, "channel state " + channel.State);
				return;
			}
			if (channel.Members.Count >= MaxChannelUsers)
			{
				Begin(channel);
				return;
			}
			channel.State = ChannelState.Searching;
			channel.SearchStart = DateTime.Now;
			ToAll(channel, false, StartBattle, w => { w.Int(channel.ID); w.Byte(0); });
			MatchSearching();
		}

		/// <summary>
		/// Parties searching the same raid fill the oldest one up to a full party; a party that has
		/// searched SearchSeconds starts as it is.
		/// </summary>
		private void MatchSearching()
		{
			List<Channel> searching = channels.Values.Where(ch => ch.State == ChannelState.Searching).OrderBy(ch => ch.SearchStart).ToList();
			foreach (Channel first in searching)
			{
				if (first.State != ChannelState.Searching)
					continue;
				foreach (Channel other in searching)
				{
					if (other == first || other.State != ChannelState.Searching || other.DungeonID != first.DungeonID
						|| first.Members.Count + other.Members.Count > MaxChannelUsers)
						continue;
					foreach (Member m in other.Members)
					{
						first.Members.Add(m);
						if (m.Manager != null)
							m.Manager.Channel = first;
					}
					other.Members.Clear();
					other.State = ChannelState.Finished;
					channels.Remove(other.ID);
				}
				if (first.Members.Count >= MaxChannelUsers || (DateTime.Now - first.SearchStart).TotalSeconds >= SearchSeconds)
					Begin(first);
			}
		}

		/// <summary>Every member hears the start with the battle port's address and the whole party.</summary>
		private void Begin(Channel channel)
		{
			channel.State = ChannelState.Started;
			Log(string.Format("[BattleServer] channel {0} starts with {1} users", channel.ID, channel.Members.Count));
			ToAll(channel, false, StartBattle, w =>
			{
				w.Int(channel.ID);
				w.Byte(1);
				w.String(IP);
				w.Int(BattlePort);
				w.Byte((byte)channel.Members.Count);
				foreach (Member m in channel.Members)
					WriteMember(w, m);
			});
		}

		// BattleSender.FinishBattle: the first win is everyone's win; a lost party waits for the
		// others, and when every party has lost all hear the defeat.
		private void Finish(Channel channel, Member me, int result)
		{
			if (channel.State != ChannelState.Started)
				return;
			if (result == ResultWin)
			{
				channel.State = ChannelState.Finished;
				ToAll(channel, true, FinishBattle, w => w.Int(ResultWin));
				return;
			}
			me.Lost = true;
			if (channel.Members.All(m => m.Lost))
			{
				channel.State = ChannelState.Finished;
				ToAll(channel, true, FinishBattle, w => w.Int(ResultLose));
			}
		}

		/// <summary>Takes a member out of its channel; the channel goes when its last member does.</summary>
		private void Leave(Channel channel, Member m, bool tellBattle)
		{
			channel.Members.Remove(m);
			if (m.Manager != null && m.Manager.Channel == channel)
				m.Manager.Channel = null;
			if (m.Battle != null)
				m.Battle.Channel = null;
			if (tellBattle)
				ToAll(channel, true, ExitBattle, w => w.UInt(m.UserKey));
			if (channel.State == ChannelState.Started && channel.Members.Count > 0 && channel.Members.All(o => o.Lost))
				Finish(channel, channel.Members[0], ResultLose);
			if (channel.Members.Count == 0)
				channels.Remove(channel.ID);
		}

		/// <summary>
		/// A lost manager link before the start is leaving the channel; the members drop it on
		/// purpose once the battle starts. A lost battle link is leaving the battle.
		/// </summary>
		private void Closed(Connection c)
		{
			Channel channel = c.Channel;
			Member me = channel == null ? null : channel.Members.Find(m => m.UserKey == c.UserKey);
			if (me == null)
				return;
			if (c.IsBattlePort)
			{
				me.Battle = null;
				Leave(channel, me, true);
			}
			else if (channel.State == ChannelState.Ready || channel.State == ChannelState.Searching)
			{
				me.Manager = null;
				ToOthers(channel, me, false, OutUser, w => { w.Int((int)me.UserKey); w.Int(OutNormal); });
				Leave(channel, me, false);
			}
			else
				me.Manager = null;
		}

		private void ToAll(Channel channel, bool battlePort, short command, Action<Writer> write)
		{
			foreach (Member m in channel.Members.ToList())
				Send(battlePort ? m.Battle : m.Manager, command, write);
		}

		private void ToOthers(Channel channel, Member me, bool battlePort, short command, Action<Writer> write)
		{
			foreach (Member m in channel.Members.ToList())
				if (m != me)
					Send(battlePort ? m.Battle : m.Manager, command, write);
		}

		private void SendError(Connection c, int code, string message)
		{
			Log(string.Format("[BattleServer] error {0}: {1}", code, message));
			Send(c, Error, w => { w.Int(code); w.String(message); });
		}

		private void Send(Connection c, short command, Action<Writer> write)
		{
			if (c == null)
				return;
			Writer w = new Writer();
			write(w);
			Send(c, Wire.Frame(command, w.ToArray(), c.Sequence++));
		}

		private void Send(Connection c, byte[] packet)
		{
			try
			{
				c.Stream.Write(packet, 0, packet.Length);
			}
			catch (Exception e)
			{
				if (!(e is IOException) && !(e is ObjectDisposedException) && !(e is InvalidOperationException))
					throw;
			}
		}
	}
}
