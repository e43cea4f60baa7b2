/*
 * Decodes chat-server packets from a byte buffer and hands each decoded message to a replaceable
 * delegate. Parse walks the buffer one packet at a time: it fires the generic hooks (raw bytes,
 * command, parse begin), reads the fields for known command numbers, calls the matching typed
 * delegate, fires parse end and advances by the packet length. The constructor fills every
 * delegate with a no-op, so a caller assigns only the ones it needs. Parse ignores the typed
 * handlers' bool results.
 */
namespace Protocol {
public class ChatReceiver{

	#region Delegate
	/// <summary>
	/// Each delegate's parameters follow the order in which Parse reads that command's fields, with
	/// reserved fields left out.
	/// </summary>
	public delegate bool Authorize(int channelNo
									, string ip
									, int port
									, int maxChannelCount
									, string currentDateTime
									, string nextArenaRankUpdateDateTime
									, string nextHeroTournamentRankUpdateDateTime
									);
	public delegate bool EnterChannel(int result
									);
	public delegate bool ChangeChannel(int channelNo
									, string ip
									, int port
									);
	public delegate bool SendMessage(ChatMessageType type
									, uint userKey
									, string nickName
									, string message
									);
	public delegate bool Error(int errorCode
									, string errorMessage
									);
	public delegate bool KeepAlive(int wheelOfDestinyTotalCount
									, int wheelOfDestinyCurrentCount
									, string eventsString
									, string gameStatusString
									, bool isUpdatingArenaRank
									);
	public delegate bool GetNextArenaRankUpdateDateTime(string nextArenaRankUpdateDateTime
									);
	public delegate bool GetOnlineAllies(System.Collections.Generic.List<uint> onlineAllyKeys
									);
	public delegate bool InviteUser(uint inviteUserKey
																		, string inviteUserNickname
																		, int dungeonID
																		, int battleChannelID
																		);
	public delegate bool RejectUser(uint rejectUserKey
																		, string rejectUserNickname
																		, Protocol.InviteRejectType cause
																		);

	public delegate void ParseExceptionHandler(System.Exception exception);
	/// <summary>
	/// The raw-packet, command and parse begin/end hooks fire for every opened packet, known
	/// command or not.
	/// </summary>
	public delegate void DelegateRecvPacket(byte[] bytes);
	public delegate void DelegateRecvCommand(int command);
	public delegate void DelegateParseNotice(int command);
	#endregion

	public Authorize OnAuthorize { get; set; }
	public EnterChannel OnEnterChannel { get; set; }
	public ChangeChannel OnChangeChannel { get; set; }
	public SendMessage OnSendMessage { get; set; }
	public Error OnError { get; set; }
	public KeepAlive OnKeepAlive { get; set; }
	public GetNextArenaRankUpdateDateTime OnGetNextArenaRankUpdateDateTime { get; set; }
	public GetOnlineAllies OnGetOnlineAllies { get; set; }
	public InviteUser OnInviteUser { get; set; }
	public RejectUser OnRejectUser { get; set; }

 /// <summary>
 /// With these defaults, a ChatReceiver used as-is parses all input and discards it.
 /// </summary>
 public ChatReceiver()
	{
		OnAuthorize = (int channelNo, string ip, int port, int maxChannelCount, string currentDateTime, string nextArenaRankUpdateDateTime, string nextHeroTournamentRankUpdateDateTime) => 
		{
			return true;
		};

		OnEnterChannel = (int result) => 
		{
			return true;
		};

		OnChangeChannel = (int channelNo, string ip, int port) => 
		{
			return true;
		};

		OnSendMessage = (ChatMessageType type, uint userKey, string nickName, string message) => 
		{
			return true;
		};

		OnError = (int errorCode, string errorMessage) => 
		{
			return true;
		};

		OnKeepAlive = (int wheelOfDestinyTotalCount, int wheelOfDestinyCurrentCount, string eventsString, string gameStatusString, bool isUpdatingArenaRank) => 
		{
			return true;
		};

		OnGetNextArenaRankUpdateDateTime = (string nextArenaRankUpdateDateTime) => 
		{
			return true;
		};

		OnGetOnlineAllies = (System.Collections.Generic.List<uint> onlineAllyKeys) => 
		{
			return true;
		};

		OnInviteUser = (uint inviteUserKey, string inviteUserNickname, int dungeonID, int battleChannelID) => 
		{
			return true;
		};

		OnRejectUser = (uint rejectUserKey, string rejectUserNickname, Protocol.InviteRejectType cause) => 
		{
			return true;
		};

		OnParseException = (System.Exception exception) => 
		{
		};

		OnRecvPacket = (byte[] bytes) => 
		{
		};

		OnRecvCommand = (int command) => 
		{
		};

		OnParseBegin = (int command) =>
		{
		};

		OnParseEnd	 = (int command) =>
		{
		};
	}

 public ParseExceptionHandler OnParseException { get; set; }
 public DelegateRecvPacket OnRecvPacket { get; set; }
 public DelegateRecvCommand OnRecvCommand { get; set; }
 public DelegateParseNotice OnParseBegin { get; set; }
 public DelegateParseNotice OnParseEnd { get; set; }

	/// <summary>
	/// Returns how many bytes were consumed from the start of bytes; only the first size bytes are
	/// examined. Example: size 100 holding packets of 40 and 35 bytes plus a 25-byte fragment moves
	/// offset to 40, then 75. If PacketOpen rejects the fragment, Parse returns 75 and those 25
	/// bytes are left for the caller.
	/// </summary>
	public int Parse(byte[] bytes, int size)
	{
		int offset = 0;

		while(size > offset)
		{
			// The stream gets the remaining length and the current offset into the same array.
			PacketReadStream stream = new PacketReadStream(bytes, (size - offset), offset);

			// A packet that cannot be opened ends the loop, and later bytes are not examined in
			// this call.
			if(!stream.PacketOpen())
			{
				break;
			}

			// These three hooks run outside any try, so an exception from them leaves Parse.
			OnRecvPacket(stream.GetBytes());
			OnRecvCommand(stream.Command);
			OnParseBegin(stream.Command);

			// Authorize
			if(stream.Command == 1) {
				// Each command reads its fields in wire order inside its own try. A read or
				// handler failure goes to OnParseException, and parsing still moves to the next
				// packet because offset advances afterwards.
				try{
					int channelNo;
					string ip;
					int port;
					int maxChannelCount;
					string currentDateTime;
					string nextArenaRankUpdateDateTime;
					byte reserved;
					string nextHeroTournamentRankUpdateDateTime;

					stream.Read(out channelNo);
					stream.Read(out ip);
					stream.Read(out port);
					stream.Read(out maxChannelCount);
					stream.Read(out currentDateTime);
					stream.Read(out nextArenaRankUpdateDateTime);
					// The reserved byte must be read to reach the field after it, but it is not
					// passed on.
					stream.Read(out reserved);
					stream.Read(out nextHeroTournamentRankUpdateDateTime);

					OnAuthorize(channelNo, ip, port, maxChannelCount, currentDateTime, nextArenaRankUpdateDateTime, nextHeroTournamentRankUpdateDateTime);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}

			// EnterChannel
			if(stream.Command == 2) {
				try{
					int result;
					stream.Read(out result);

					OnEnterChannel(result);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}

			// ChangeChannel
			if(stream.Command == 3) {
				try{
					int channelNo;
					string ip;
					int port;

					stream.Read(out channelNo);
					stream.Read(out ip);
					stream.Read(out port);

					OnChangeChannel(channelNo, ip, port);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}

			// SendMessage
			if(stream.Command == 5) {
				try{
					int type;
					uint userKey;
					string nickName;
					string message;

					stream.Read(out type);
					stream.Read(out userKey);
					stream.Read(out nickName);
					stream.Read(out message);

					// The int is cast without validation, so a value with no ChatMessageType
					// member passes through as is.
					OnSendMessage((ChatMessageType)type, userKey, nickName, message);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}

			// Error
			if(stream.Command == 50) {
				try{
					int errorCode;
					string errorMessage;

					stream.Read(out errorCode);
					stream.Read(out errorMessage);

					OnError(errorCode, errorMessage);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}
			// KeepAlive
			if(stream.Command == 51) {
				try{

					int wheelOfDestinyTotalCount;
					int wheelOfDestinyCurrentCount;
					string eventsString;
					string gameStatusString;
					byte isUpdatingArenaRank;

					stream.Read(out wheelOfDestinyTotalCount);
					stream.Read(out wheelOfDestinyCurrentCount);
					stream.Read(out eventsString);
					stream.Read(out gameStatusString);
					stream.Read(out isUpdatingArenaRank);

					// The flag travels as a byte, and any nonzero value becomes true.
					OnKeepAlive(wheelOfDestinyTotalCount, wheelOfDestinyCurrentCount, eventsString, gameStatusString, isUpdatingArenaRank != 0);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}
			// GetNextArenaRankUpdateDateTime
			if(stream.Command == 6) {
				try{

					string nextArenaRankUpdateDateTime;

					stream.Read(out nextArenaRankUpdateDateTime);

					OnGetNextArenaRankUpdateDateTime(nextArenaRankUpdateDateTime);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}
			// GetOnlineAllies
			if(stream.Command == 7) {
				try{

					System.Collections.Generic.List<uint> onlineAllyKeys;

					stream.Read(out onlineAllyKeys);

					OnGetOnlineAllies(onlineAllyKeys);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}
			// InviteUser
			if(stream.Command == 8) {
				try{

					uint inviteUserKey;
					string inviteUserNickname;
					int dungeonID;
					int battleChannelID;

					stream.Read(out inviteUserKey);
					stream.Read(out inviteUserNickname);
					stream.Read(out dungeonID);
					stream.Read(out battleChannelID);

					OnInviteUser(inviteUserKey, inviteUserNickname, dungeonID, battleChannelID);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}
			// RejectUser
			if(stream.Command == 9) {
				try{

					uint rejectUserKey;
					string rejectUserNickname;
					Protocol.InviteRejectType cause;

					stream.Read(out rejectUserKey);
					stream.Read(out rejectUserNickname);
					int _cause;
					stream.Read(out _cause);
					// cause travels as an int, matching ChatSender.RejectUser's (int)cause write,
					// and is cast back without a range check.
					cause = (Protocol.InviteRejectType) _cause;

					OnRejectUser(rejectUserKey, rejectUserNickname, cause);
				} catch (System.Exception e){
					OnParseException(e);
				}
			}
			// Also fires for unknown commands and for packets whose parse threw.
			OnParseEnd(stream.Command);
			offset += stream.Length;
		}
		return offset;
	}
}
}
