/*
 * Keeps the client linked to the chat service and turns its replies into game state and UI
 * broadcasts. Update pumps ChatServer, sends keep-alives every 10 seconds, and every half second
 * reconnects when the socket is down and the state is NONE or DISCONNECTED. With no chat server
 * address known, it connects to the manager first. The manager's OnAuthorize reply supplies the
 * address and closes that link, so the next check connects to the chat server and enters
 * ChannelNo. The State field decides which requests may be sent and what disconnects and errors do
 * to the stored address.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Protocol;
using System.Text.RegularExpressions;
using System.Globalization;

public class ChatNetworkInterface : BaseNetworkInterface
{
	private const float KEEPALIVE_TIME = 30f;
	private float lastUpdateConnectionTime;
	private float updateConnectionPeriod = 0.5f;

	private int channelNo;
	private float lastUpdateSendKeepAliveTime;
	private float updateSendKeepAlivePeriod = 10f;
	private float recvKeepAliveTime;
	
	/// <summary>
	/// TRY_CONNECT, CHANGE_CHANNEL and DELAY_DISCONNECTED all keep UpdateConnection from connecting
	/// until a disconnect callback sets DISCONNECTED.
	/// </summary>
	private enum State
	{
		NONE,
		TRY_CONNECT,
		MANAGER_CONNECTED,
		CHAT_CONNECTED,
		CHANGE_CHANNEL,
		DISCONNECTED,
		DELAY_DISCONNECTED
	}
	private State state;
		
	public ChatNetworkInterface()
	{
	}
	
    public ChatServer ChatServer
    {
        get;
		private set;
	}
	
	public string ChatServerIP
	{
		get;
		set;
	}
	
	public int ChatServerPort
	{
		get;
		set;
	}
	
	public string ChatManagerIP
	{
		get;
		set;
	}
	
	public int ChatManagerPort
	{
		get;
		set;
	}
	
	public int ChannelNo
	{
		get;
		set;
	}   	
	
	public int MaxChannelCount
	{
		get;
		set;
	}
	
	public bool IsHeroTournamentUpdating
	{
		get;
		set;
	}
	
	/// <summary>
	/// Must run before Update, because UpdateConnection reads ChatServer.Socket without a null
	/// check. Handlers are added with +=, so a second Start on the same ChatServer delivers each
	/// event twice. ConnectToManager does nothing until a caller assigns the ChatManagerIP cleared
	/// here.
	/// </summary>
	public void Start()
	{
		// 전투우 토너먼트 업데이트 Start 시에 초기화해준다.
		IsHeroTournamentUpdating = false;
		
		ChatServer = NetworkManager.Instance.ChatServer;
		ChatServer.OnParseException += OnParseException;
		ChatServer.OnDisconnect += OnDisconnect;
		ChatServer.Socket.OnSocketError += OnSocketError;
		ChatServer.OnAuthorize += OnAuthorize;
		ChatServer.OnEnterChannel += OnEnterChannel;
		ChatServer.OnChangeChannel += OnChangeChannel;
		ChatServer.OnGetNextArenaRankUpdateDateTime += OnGetNextArenaRankUpdateDateTime;
		ChatServer.OnKeepAlive += OnKeepAlive;
		ChatServer.OnSendMessage += OnSendMessage;
		ChatServer.OnGetOnlineAllies += OnGetOnlineAllies;
		ChatServer.OnInviteUser += OnInviteUser;
		ChatServer.OnRejectUser += OnRejectUser;
		ChatServer.OnError += OnError;
				
		initChatServer();
		
		ChatManagerIP = string.Empty;
		ChatManagerPort = 0;
		MaxChannelCount = 1000;
	}
	
	private void initChatServer()
	{
		ChatServerIP = string.Empty;
		ChatServerPort = 0;
	}
	
	/// <summary>
	/// Both timers start at 0 and compare against Time.realtimeSinceStartup. The first keep-alive
	/// attempt comes after 10 seconds of runtime and the first connection check after half a
	/// second. ChatServer.Update runs on every call, so queued packets go out on the next frame.
	/// </summary>
	public override void Update()
	{
		base.Update();
		
		if(ChatServer != null)
			ChatServer.Update();
		
		//@mark - send keep alive
		if(lastUpdateSendKeepAliveTime + updateSendKeepAlivePeriod < Time.realtimeSinceStartup)
		{
			lastUpdateSendKeepAliveTime = Time.realtimeSinceStartup;
			SendKeepAlive();
		}		

		//@mark - udpate connecting with chatserver
		if(lastUpdateConnectionTime + updateConnectionPeriod < Time.realtimeSinceStartup)
		{
			lastUpdateConnectionTime = Time.realtimeSinceStartup;
			UpdateConnection();
		}
	}
	
	/// <summary>
	/// While a connect is in flight (TRY_CONNECT), no second connect is started.
	/// </summary>
	private void UpdateConnection()
	{
		if(AvailableInternet() == false)
		{
			Debug.Log("AvailableInternet() is false");
			return;
		}
		
		if (ChatServer.Socket.IsConnected() == false)
		{
			if (state == State.NONE || state == State.DISCONNECTED)
			{
				Connect();
			}
		}
	}
	
	/// <summary>
	/// initChatServer empties ChatServerIP on Start, when a CHAT_CONNECTED link drops, and on error
	/// 101. Each of these routes the next connect through the manager.
	/// </summary>
	public void Connect()
	{
		// acountmanager에서 선택된 채팅서버가 없었다면
		if(ChatServerIP == string.Empty)
		{
			ConnectToManager();
		}
		else
		{
			ConnectToChatServer();
		}
	}
	
	/// <summary>
	/// OnConnect is assigned rather than added, so only the latest target's handler runs on the
	/// next successful connect.
	/// </summary>
	public void ConnectToManager()
	{
		if(Root.Instance.UserInfo == null || Root.Instance.UserInfo.Key == 0 || ChatManagerIP == string.Empty)
			return;
		
		ChatServer.OnConnect = OnConnectChatServerManager;
		state = State.TRY_CONNECT;
		ChatServer.Connect(ChatManagerIP, ChatManagerPort);
	}
	
	public void ConnectToChatServer()
	{
		if(Root.Instance.UserInfo == null || Root.Instance.UserInfo.Key == 0 || ChatServerIP == string.Empty)
			return;
		
		Debug.Log("ConnectToChatServer() : " + ChatServerIP + " , " + ChatServerPort);
		ChatServer.OnConnect = OnConnectChatServer;
		state = State.TRY_CONNECT;
		ChatServer.Connect(ChatServerIP, ChatServerPort);
	}
	
	public bool AvailableInternet()
	{
		if(Application.internetReachability != NetworkReachability.NotReachable)
			return true;
						
		return false;
	}
	
	/// <summary>
	/// Only a link that has reached the chat server counts. While only the manager is connected,
	/// every sender guarded by this returns false.
	/// </summary>
	public bool CanSendToChatServer()
	{
		if(state != State.CHAT_CONNECTED || AvailableInternet() == false)
		{
			return false;
		}
		
		return true;
	}

	//===============================
	//  events
	//===============================
	private void OnParseException(Exception exception)
	{
		Debug.LogError("OnParseException : " + exception.Message);
		Debug.LogError("OnParseException : " + exception.StackTrace);
	}
	
	/// <summary>
	/// Asks for a chat server for ChannelNo; the reply is handled by OnAuthorize.
	/// </summary>
	private void OnConnectChatServerManager()
	{
		recvKeepAliveTime = Time.realtimeSinceStartup;
		state = State.MANAGER_CONNECTED;
		
		ChatServer.Sender.Authorize(
			NetworkManager.Instance.ServerProperty.AccountKey,
			Root.Instance.UserInfo.Key, 
			NetworkManager.Instance.ServerProperty.SessionKey,
			ChannelNo);
	}
	
	/// <summary>
	/// The state becomes CHAT_CONNECTED before the server has accepted the channel. The outcome
	/// arrives in OnEnterChannel.
	/// </summary>
	private void OnConnectChatServer()
	{
		recvKeepAliveTime = Time.realtimeSinceStartup;
		state = State.CHAT_CONNECTED;

		ChatServer.Sender.EnterChannel(
			Root.Instance.UserInfo.Key,
			ChannelNo);
	}	
	
	/// <summary>
	/// The address is cleared only if a chat server link was up, which forces re-authorization. A
	/// disconnect in MANAGER_CONNECTED or CHANGE_CHANNEL keeps the address just set, so the next
	/// check connects straight to it. Any delayed disconnect still pending is cancelled.
	/// </summary>
	private void OnDisconnect()
	{
		if(state == State.CHAT_CONNECTED)
		{
			initChatServer();	
		}
		
		state = State.DISCONNECTED;	
		recvKeepAliveTime = 0;
		
		NetworkManager.Instance.CancelInvoke("OnChatDelayDisconnected");
	}

	/// <summary>
	/// ChatServer.OnComplete raises this and then OnDisconnect for the same failure, so both must
	/// leave identical state.
	/// </summary>
	private void OnSocketError(SocketError error)
	{
		if(state == State.CHAT_CONNECTED)
		{
			initChatServer();	
		}
		
		state = State.DISCONNECTED;	
		recvKeepAliveTime = 0;	
		
		NetworkManager.Instance.CancelInvoke("OnChatDelayDisconnected");
	}
		
	/// <summary>
	/// The state is still MANAGER_CONNECTED, so the OnDisconnect caused by ChatServer.Disconnect
	/// keeps the new address. Convert.ToDateTime throws FormatException on unreadable text, which
	/// skips the assignments after it. The server time is paired with the local time taken right
	/// after it.
	/// </summary>
	public bool OnAuthorize(int channelNo, string ip, int port, int maxChannelCount, string currentDateTime, string nextArenaRankUpdateDateTime, string nextHeroTournamentRankUpdateDateTime)
	{
		Debug.Log(
			string.Format("OnAuthorize channelNo({0}) maxChannelCount({5}) ip({1}) port({2}) now({4}) arenaRank({3}) heroTournamentRank({6})",
			channelNo,
			ip,
			port,
			nextArenaRankUpdateDateTime,
			currentDateTime,
			maxChannelCount,
			nextHeroTournamentRankUpdateDateTime
			));
		
		ChannelNo = channelNo;
		
		ChatServerIP = ip;
		ChatServerPort = port;
	
		// 인증이나 채널이동 중 채팅서버 연결 끊겨야 된다.
		ChatServer.Disconnect();

		MaxChannelCount = maxChannelCount;
		
		NetworkManager.Instance.ServerProperty.NextArenaRankUpdateDateTime = Convert.ToDateTime(nextArenaRankUpdateDateTime);
		NetworkManager.Instance.ServerProperty.NextHeroTournamentRankUpdateDateTime = Convert.ToDateTime(nextHeroTournamentRankUpdateDateTime);
		NetworkManager.Instance.ServerProperty.ChatServerTime = Convert.ToDateTime(currentDateTime);
		TimeHelper.localStartTimeForChatServer = System.DateTime.Now;

		return true;        
	}
	
	/// <summary>
	/// Forwards the server's result code under the same message name OnChangeChannel uses for a
	/// channel number.
	/// </summary>
	public bool OnEnterChannel(int result)
	{
		Debug.Log(string.Format("OnEnterChannel result:{0}", result));
		Messenger<int>.Broadcast("OnChangeChannel", result);
		return true;
	}
	
	private static string EncodeNonAsciiCharacters(string value)
	{
	    StringBuilder sb = new StringBuilder();
	    foreach (char c in value)
		{
	        if (c > 127)
			{
	            // This character is too big for ASCII
	            string encodedValue = "\\u" + ((int)c).ToString("x4");
	            sb.Append(encodedValue);
	        }
			else
			{
	            sb.Append(c);
	        }
	    }
	    return sb.ToString();
	}
	private static string DecodeEncodedNonAsciiCharacters(string value)
	{
	    return Regex.Replace(
	        value,
	        @"\\u(?<Value>[a-zA-Z0-9]{4})",
	        m => {
	            return ((char)int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)).ToString();
	        });
	}

	/// <summary>
	/// Nothing happens if rewardArenaTitle is missing. Both values arrive as strings, and int.Parse
	/// throws on non-numeric text. A completion hash is built only for a nonzero title.
	/// </summary>
	private void OnNetworkCallback_GetMyArenaReward(Hashtable result)
	{
		if (result.ContainsKey("rewardArenaTitle") == false)
		{
			return;
		}
		
		int rewardTitle = int.Parse((string)result["rewardArenaTitle"]);
		Root.Instance.UserInfo.ArenaTitle = rewardTitle;
		Root.Instance.UserInfo.ArenaRecord.totalMatchCount = int.Parse((string)result["totalMatchCount"]);
		
		string strCompletionHash = Root.Instance.UserInfo.ArenaTitle != 0 ? CompletionHelper.checkCompletion(ECompletionType.ArenaTitle, Root.Instance.UserInfo.ArenaTitle.ToString(), 1) : string.Empty;
		CompletionHelper.Send(strCompletionHash);
		
		if ( Root.Instance.UserInfo != null )
			Messenger.Broadcast("RefreshInfo", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	private void OnNetworkCallback_GetMyHeroTournamentReward(Hashtable result)
	{
	}
	
	/// <summary>
	/// Handles each keep-alive reply. It carries the arena rank reset flag, wheel counts, a game
	/// status JSON array and an events JSON array.
	/// </summary>
	public bool OnKeepAlive(int wheelOfDestinyTotalCount, int wheelOfDestinyCurrentCount, string eventsString, string gameStatusString, bool isUpdatingArenaRank)
	{
		Debug.Log(string.Format(
			"OnKeepAlive wheelOfDestinyTotalCount({0}) wheelOfDestinyCurrentCount({1}) events({2}) gameStatus({3}) isUpdatingArenaRank({4}) ",
			wheelOfDestinyTotalCount ,
			wheelOfDestinyCurrentCount,		
			eventsString,				
			gameStatusString,				
			isUpdatingArenaRank));
				
		Messenger<bool>.Broadcast("OnResetArenaRank", isUpdatingArenaRank, MessengerMode.DONT_REQUIRE_LISTENER);
		
		// Comparing the previous flag with the new one detects the end of a rank update. Only a
		// change from true to false requests the arena reward.
		bool beforeResetArenaRank = UIArena.GetIsResetArenaRank();
		UIArena.SetIsResetArenaRank(isUpdatingArenaRank);
		
		// 업데이트 완료 시점에 아레나 보상을 체크해준다.
		if(beforeResetArenaRank && !isUpdatingArenaRank)
		{
			NetworkManager.Instance.CallNoRetry(OnNetworkCallback_GetMyArenaReward, "ArenaService.getMyArenaReward");
		}
		
		// IsHeroTournamentUpdating trails the UI flag by one keep-alive. When the UI flag returns
		// to false while this was set, the reward is requested once and this is cleared.
		bool beforeResetHeroTournamentRank = UIHeroTournament.IsResetHeroTournamentRank;
		if(beforeResetHeroTournamentRank && !IsHeroTournamentUpdating)
		{
			IsHeroTournamentUpdating = true;			
		}
		else if(!beforeResetHeroTournamentRank && IsHeroTournamentUpdating)
		{
			IsHeroTournamentUpdating = false;	
			NetworkManager.Instance.CallNoRetry(OnNetworkCallback_GetMyHeroTournamentReward, "HeroTournamentService.getMyHeroTournamentReward");	
		}

		recvKeepAliveTime = Time.realtimeSinceStartup;
		
		Root.Instance.Destiny.Max = wheelOfDestinyTotalCount;
		Root.Instance.Destiny.Current = wheelOfDestinyCurrentCount;
		
		if(UIWheelOfDestiny.enable)
			Messenger.Broadcast("SyncWheelOfDestiny" , MessengerMode.DONT_REQUIRE_LISTENER);
		
		// Only the first array element is used, as the status object.
		if(gameStatusString.Length > 0)
		{
			ArrayList gameStatusList = MiniJSON.jsonDecode(gameStatusString) as ArrayList;
			Hashtable tableGameStatus = (Hashtable)gameStatusList[0];
			
			NetworkHelper.CheckGameStatus(tableGameStatus);			
		}
			
		if(eventsString.Length > 0)
		{
			// Non-ASCII text arrives escaped and is restored before JSON parsing.
			eventsString = DecodeEncodedNonAsciiCharacters(eventsString);
			
			ArrayList eventsList = MiniJSON.jsonDecode(eventsString) as ArrayList;
			
			for(int i = 0 ; i < eventsList.Count ; i++)
			{
				Hashtable events = (Hashtable)eventsList[i];
				
				var storeType = (string)events["storeType"];
				
				var language = (string)events["language"];
				
				// Each value is unboxed as long first, because a boxed long cannot be unboxed
				// directly to int.
				int mainType = (int)(long)events["mainType"];
				int subType = (int)(long)events["subType"];
				
				//@mark Notice
				if(mainType == 0)
				{
					var contents = (string)events["contents"];
					Messenger<UIChatting.ChatData>.Broadcast("OnAddNoticeMessage" , new UIChatting.ChatData(0, 0, string.Empty, contents, Protocol.ChatMessageType.Notice, false));
				}
				//@mark Completion
				else if(mainType == 1)
				{
					// An event whose eventKey already has a completion is skipped, so repeated
					// keep-alives add it only once. It is added only when its contents parse as a
					// JSON object.
					uint eventKey = (uint)(long)events["eventKey"];
					
					// acked.
					if(Root.Instance.UserInfo.GetCompletion(eventKey) != null)
					{
						continue;
					}
					
					var contents = (string)events["contents"];

					var contentsInHash = MiniJSON.jsonDecode(contents) as Hashtable;
					
					if(contentsInHash != null)
					{
						Root.Instance.UserInfo.AddCompletion(events);
					}
				}
				else if(mainType == 3)
				{
					// Same duplicate and contents checks as mainType 1, but stored through
					// AddCompletionByShop. Any other mainType is only logged.
					uint eventKey = (uint)(long)events["eventKey"];
					
					if(Root.Instance.UserInfo.GetCompletion(eventKey) != null)
					{
						continue;
					}
					
					var contents = (string)events["contents"];

					var contentsInHash = MiniJSON.jsonDecode(contents) as Hashtable;
					
					if(contentsInHash != null)
					{
						Root.Instance.UserInfo.AddCompletionByShop(events);
					}
				}
				
				Debug.Log(events);
			}	
			
			// Receives every decoded event, including the skipped ones.
			HotTime.Sync(eventsList);
		}
		return true;
	}
	
	public bool OnGetNextArenaRankUpdateDateTime(string nextArenaRankUpdateDateTime)
	{
		Debug.Log(string.Format("OnGetNextArenaRankUpdateDateTime ({0})", nextArenaRankUpdateDateTime));
		return true;			
	}
	
	/// <summary>
	/// Port 0, or the current address, means the channel is on this server, so only the UI is told.
	/// Otherwise CHANGE_CHANNEL stops OnDisconnect from clearing the new address, and the next
	/// check connects there and enters ChannelNo.
	/// </summary>
	public bool OnChangeChannel(int channelNo, string ip, int port)
	{
		Debug.Log(string.Format("OnChangeChannel channelNo:{0} ip:{1} port:{2}", channelNo, ip, port));
		
		ChannelNo = channelNo;
		
		//@mark - 같은 채팅서버
		if(port == 0 || (ChatServerIP.Equals(ip) && ChatServerPort == port))
		{
			Messenger<int>.Broadcast("OnChangeChannel", channelNo);
		}
		else//@mark - 채팅서버가 다를 때
		{
			state = State.CHANGE_CHANNEL;
			ChatServerIP = ip;
			ChatServerPort = port;
			
			ChatServer.Disconnect();
		}
        
		return true;        
	}
	
	public bool OnGetOnlineAllies(List<uint> onlineAllyKeys)
	{
		Debug.Log(string.Format("OnGetOnlineAllies onlineCount({0})" , onlineAllyKeys.Count));
		
		Messenger<List<uint>>.Broadcast("OnOnlineAllyKeys", onlineAllyKeys);
		return true;
	}
	
	/// <summary>
	/// Each field is overwritten even for dungeonID 0, which hides the invite popup instead of
	/// showing it.
	/// </summary>
	public bool OnInviteUser(uint inviteUserKey, string inviteUserNickname, int dungeonID, int battleChannelID)
	{
		Debug.Log(string.Format("OnInviteUser inviteUserKey({0}) inviteUserNickname({1}) dungeonID({2}) battleChannelID({3})", inviteUserKey, inviteUserNickname, dungeonID, battleChannelID));
		
		GameDataManager.Instance.GetRaidInfo().inviteChannelID = battleChannelID;
		GameDataManager.Instance.GetRaidInfo().inviteDungeonID = dungeonID;
		GameDataManager.Instance.GetRaidInfo().inviteNickName = inviteUserNickname;
		GameDataManager.Instance.GetRaidInfo().inviteUserKey = (int)inviteUserKey;
		
		if(dungeonID == 0)
		{
			Root.Instance.CommonUIManager.HideInviteUser();
		}
		else
		{
			Root.Instance.CommonUIManager.ShowInviteUser();
		}
		
		return true;
	}
	
	/// <summary>
	/// Also tells the battle interface to cancel the invite to the player who declined.
	/// </summary>
	public bool OnRejectUser(uint rejectUserKey, string rejectUserNickname, Protocol.InviteRejectType cause)
	{
		Debug.Log(string.Format("OnReJectUser rejectUserKey({0}) rejectUserNickname({1}) cause({2})", rejectUserKey, rejectUserNickname, cause));
		Messenger<string>.Broadcast("OnRejectUser", rejectUserNickname);
		
		NetworkManager.BattleInterface.SendInviteUser(Protocol.InviteType.CANCEL_INVITE, rejectUserNickname);
		
		return true;
	}
	
	/// <summary>
	/// An error on the manager (other than 107, which alerts and returns without changing state) or
	/// error 101 on the chat server keeps the link for 10 seconds in DELAY_DISCONNECTED, where no
	/// reconnect happens. CancelInvoke first leaves at most one delayed call pending. Any other
	/// error is shown in chat and disconnects at once.
	/// </summary>
	public bool OnError(int errorCode, string errorMessage)
	{
		Debug.Log(string.Format("OnError errorCode:{0}, errorMessage:{1}", errorCode, errorMessage));
		
		//managerserver에서 받은 오류라면 지연해서 연결을 끊는다.
		if(state == State.MANAGER_CONNECTED)
		{
			if( errorCode == 107 )
			{
				ErrorHandler.Alert_GoTitle( Localization.Localize("ERROR_SESSION_EXPIRED") );
				return true;	
			}
			
			state = State.DELAY_DISCONNECTED;
			NetworkManager.Instance.CancelInvoke("OnChatDelayDisconnected");
			NetworkManager.Instance.Invoke("OnChatDelayDisconnected", 10f);
			
			return true;
		}
		else if(state == State.CHAT_CONNECTED && errorCode == 101)
		{
			//@mark - 채팅서버와 연결이 끊겼다.
			ChannelNo = 0;
			state = State.DELAY_DISCONNECTED;
			NetworkManager.Instance.CancelInvoke("OnChatDelayDisconnected");
			NetworkManager.Instance.Invoke("OnChatDelayDisconnected", 10f);
			// With the address cleared, the later reconnect goes through the manager and asks for
			// channel 0.
			initChatServer();
			return true;
		}
		
		
		//@mark - 그 이외의 오류는 강제로 연결을 끊는다.
		Messenger<string>.Broadcast("OnAddChattingNotice", string.Format(Localization.Localize("ERROR_CHATSERVER_UNKNOWN"), errorMessage));
		
		ChatServer.Disconnect();
		
		return true;
	}
	
	/// <summary>
	/// Acts only if the state is still what OnError set, so a disconnect in between makes this a
	/// no-op. Setting DISCONNECTED first makes OnDisconnect keep ChatServerIP as it is.
	/// </summary>
	public void OnChatDelayDisconnected()
	{
		if(state == State.DELAY_DISCONNECTED)
		{
			state = State.DISCONNECTED;
			ChatServer.Disconnect();
		}
	}
	
	//@mark - 서버에 메시지 보내기 로컬에 보여주기는 처리 안했다 (서버에서 return packet - self true를 줘야 채팅창에 보이도록되어있다)
	public bool OnSendMessage(Protocol.ChatMessageType type, uint key, string nickName, string message)
	{
		// For types other than Normal, Guild and Notice, message carries an id that uint.Parse
		// requires to be numeric. The text is rebuilt from a localized format, with grade as {0}
		// and name as {1}.
		Debug.Log(string.Format("OnSendMessage type{3} key:{0} nickName{1} message:{2}", key, nickName, message, type));
		
		if(type == ChatMessageType.Normal)
		{
			Messenger<UIChatting.ChatData>.Broadcast("OnAddChattingMessage", new UIChatting.ChatData(key, 0, nickName, message, Protocol.ChatMessageType.Normal, true));
		}
		else if(type == ChatMessageType.Guild)
		{
			Messenger<UIChatting.ChatData>.Broadcast("OnAddChattingMessage", new UIChatting.ChatData(key, 0, nickName, message, Protocol.ChatMessageType.Guild, true));
		}
		else if(type == ChatMessageType.Notice)
		{
			Messenger<UIChatting.ChatData>.Broadcast("OnAddChattingMessage", new UIChatting.ChatData(0, 0, string.Empty, message, Protocol.ChatMessageType.Notice, true));
		}
		else
		{
			//@mark - 캐릭터나 장비 획득 메시지
			string itemName = String.Empty;
			
			string itemGrade = String.Empty;
			
			uint itemId = uint.Parse(message);
			
			string format = "MSG_CHAT_GACHA_CHARACTER";
			
			// Relies on the enum order placing the character types at or below UpgradeCharacter.
			// An unknown actor id drops the message.
			if(type <= ChatMessageType.UpgradeCharacter)
			{
				DataActor actor = DataActor.GetByID(itemId);
				if(actor == null)
				{
					// 이런데이터 있으면 클라랑 서버랑 싱크가 안 맞는 것이다. (가차서버가 오류..)
					return true;
				}
				
				if(type == ChatMessageType.GachaCharacter)
				{
					format = "MSG_CHAT_GACHA_CHARACTER";
				}
				else if(type == ChatMessageType.CombineCharacter)
				{
					format = "MSG_CHAT_COMBINE_CHARACTER";
				}
				else if(type == ChatMessageType.UpgradeCharacter)
				{
					format = "MSG_CHAT_UPGRADE_CHARACTER";
				}
				
				itemName = actor.GetNAME();
				
				itemGrade = ((EGrade)actor.GetGRADE()).ToString(); 
			}
			else if(type == ChatMessageType.GachaItem)
			{
				format = "MSG_CHAT_GACHA_ITEM";
				
				// Only equipment rewards fill in name and grade; other reward types format with
				// empty strings.
				if(GameHelper.GetBattleRewardTypeByID(itemId) == EBattleRewardType.Equipment)
				{
					DataEquipment eqiup = DataEquipment.GetByID(itemId);

					itemName = eqiup.GetNAME();
					itemGrade = GameHelper.GetEquipGradeToString( (EEquipItemGrade)eqiup.GetGRADE() );
					if( itemGrade[0] == '[' )
						itemGrade = itemGrade.Remove(0,8) + "[ffff00]";
				}
			}

			var stringSplit = nickName.Split('|');

			message = string.Format(Localization.Localize(format), itemGrade, itemName);
				
			Messenger<UIChatting.ChatData>.Broadcast("OnAddChattingMessage", new UIChatting.ChatData(key, itemId, nickName, message, type, true));
		}
		
		return true;
	}

	
	//@mark - send message
	public bool SendMessage(string message, Protocol.ChatMessageType type = Protocol.ChatMessageType.Normal)
	{
		// The name is sent as title|nickname: arena title 3 and nickname Hero give 3|Hero. A
		// visiting user sends the saved own info instead of the loaded one.
		if(CanSendToChatServer() == false)
			return false;

		var userInfo = Root.Instance.UserInfo;
		var nickName = Root.Instance.UserInfo.Nickname;
		var arenaTitle = Root.Instance.UserInfo.ArenaTitle;
		if (Root.IsVisitUser)
		{
			nickName = Root.Instance.UserInfo.SavedMyInfos.nickName;
			arenaTitle = Root.Instance.UserInfo.SavedMyInfos.arenaTitle;
		}
		
		ChatServer.Sender.SendMessage(
			userInfo.Key, 
			string.Format("{0}|{1}", arenaTitle, nickName),
			message,
			type);
		
        return true;
	}
		
	//@mark - send keepalive
	public bool SendKeepAlive()
	{
		// Sent to whichever server is connected, manager or chat, and only for a logged-in user.
		if(state != State.CHAT_CONNECTED && state != State.MANAGER_CONNECTED) 
			return false;
		
		if (Root.Instance.isLoginUser == false) 
			return false;

		ChatServer.Sender.KeepAlive(Root.Instance.UserInfo.Key);

		return true;
	}
	
	//@mark - send EnterChannel
	public bool SendEnterChannel(int channelNo)
	{
		// Unlike most senders here, this does not check CanSendToChatServer.
		ChatServer.Sender.EnterChannel(Root.Instance.UserInfo.Key, channelNo);
		
		return true;
	}
	
	//@mark - send change channel
	public bool SendChangeChannel(int channelNo)
	{
		// Asking for the current channel returns true without sending. A different channel's
		// answer arrives in OnChangeChannel.
		if(CanSendToChatServer() == false)
			return false;
		
		if(ChannelNo == channelNo)
		{
			return true;
		}
			
		ChatServer.Sender.ChangeChannel(Root.Instance.UserInfo.Key, channelNo);
		
		return true;
	}
	
	//@mark - send GetNextArenaRankUpdateDateTime
	public bool SendGetNextArenaRankUpdateDateTime()
	{
		// Sent without checking CanSendToChatServer; the reply is handled by
		// OnGetNextArenaRankUpdateDateTime.
		ChatServer.Sender.GetNextArenaRankUpdateDateTime(Root.Instance.UserInfo.Key);
		return true;	
	}
                        
	//@mark - send GetOnlineAllies
	public bool SendGetOnlineAllies(List<uint> allyKeys)
	{
		if(CanSendToChatServer() == false)
			return false;
		
		ChatServer.Sender.GetOnlineAllies(Root.Instance.UserInfo.Key, allyKeys);
		
		return true;
	}
	
	//@mark - send InviteUser
	public bool SendInviteUser(uint inviteUserKey, string inviteUserNickname, int dungeonID, int battleChannelID)
	{
		// dungeonID 0 means cancel. The battle interface gets CANCEL_INVITE (INVITE otherwise)
		// before the chat server is told.
		if(CanSendToChatServer() == false)
			return false;
		
		if(dungeonID == 0)
		{
			NetworkManager.BattleInterface.SendInviteUser(Protocol.InviteType.CANCEL_INVITE, inviteUserNickname);
		}
		else
		{
			NetworkManager.BattleInterface.SendInviteUser(Protocol.InviteType.INVITE, inviteUserNickname);
		}
					
		ChatServer.Sender.InviteUser(inviteUserKey, inviteUserNickname, dungeonID, battleChannelID);
 
		return true;
	}
	
	//@mark - send RejectUser
	public bool SendRejectUser(uint targetUserKey, Protocol.InviteRejectType cause)
	{
		if(CanSendToChatServer() == false)
			return false;
		
		ChatServer.Sender.RejectUser(targetUserKey, cause);
		
		return true;
	}
}
