/*
 * Manages the client's link to a battle manager and a battle server through one shared
 * BattleServer object. Start subscribes handlers to its events, Connect picks the manager or the
 * battle server depending on whether BattleServerIP is empty, and the connect callbacks advance a
 * private state value. Update pumps BattleServer, sends a keep-alive on a timer and drops the link
 * when reachability is lost or the socket reports closed. Incoming events are logged, sometimes
 * stored in raid data, and rebroadcast through Messenger under string names. OnStartBattle with a
 * nonzero port stores the battle server address and leaves the manager, so the next Connect goes
 * to the battle server.
 */
using UnityEngine;
using System.Collections.Generic;
using Protocol;

public class BattleNetworkInterface : BaseNetworkInterface
{
    /// <summary>
    /// Connection phase; the Send methods, SendKeepAlive and UpdateConnection treat only
    /// MANAGER_CONNECTED and BATTLE_CONNECTED as live, and every other value as not connected.
    /// </summary>
    enum State
    {
        NONE,
        TRY_CONNECT,
        MANAGER_CONNECTED,
        BATTLE_CONNECTED,
        CHANGE_CHANNEL,
        DISCONNECTED,
        DELAY_DISCONNECTED,
    }

    public BattleServer BattleServer { get; private set; }

    /// <summary>
    /// Also acts as the routing switch for Connect: empty means the manager. init empties it on
    /// every disconnect, so a reconnect after a drop goes back to the manager.
    /// </summary>
    public string BattleServerIP { get; set; }
    public int BattleServerPort { get; set; }
    /// <summary>
    /// Cleared only in Start, not by init, so the manager address survives disconnects and
    /// ConnectToManager can reuse it.
    /// </summary>
    public string BattleManagerIP { get; set; }
    public int BattleManagerPort { get; set; }
    public uint ChannelID { get; set; }

    const float KEEPALIVE_TIME = 30.0f;

    float updateConnectionPeriod = 0.5f;
    float lastUpdateConnectionTime = 0.0f;
    State state = State.NONE;
    /// <summary>
    /// Seconds between timed keep-alive sends in Update, measured against
    /// Time.realtimeSinceStartup, so game time scaling does not stretch it.
    /// </summary>
    float updateSendKeepAlivePeriod = 10.0f;
    float lastUpdateSendKeepAliveTime = 0.0f;
    /// <summary>
    /// Time of the last connect or received keep-alive; reset to zero on disconnect or socket
    /// error.
    /// </summary>
    float recvKeepAliveTime = 0.0f;
    /// <summary>
    /// Gate for SendKeepAlive, set only by OnConnectBattleServer and OnEnterChannel and cleared by
    /// init. On a manager connection no keep-alive goes out until a channel is entered.
    /// </summary>
    bool confirm = false;

    public bool IsConnectedToBattleServer()
    {
        return (state == State.BATTLE_CONNECTED);
    }

    public void Start()
    {
        // Start must run before Connect or any Send call, since those dereference BattleServer
        // without a null check. Handlers are added with += and not removed here, so a second Start
        // would register each one twice.
        BattleServer = NetworkManager.Instance.BattleServer;
        BattleServer.OnParseException += OnParseException;
        BattleServer.OnDisconnect += OnDisconnect;
        // Socket errors are raised by the socket object itself rather than by BattleServer.
        BattleServer.Socket.OnSocketError += OnSocketError;
        BattleServer.OnEnterChannel += OnEnterChannel;
        BattleServer.OnJoinUser += OnJoinUser;
        BattleServer.OnOutUser += OnOutUser;
        BattleServer.OnInviteUser += OnInviteUser;
        BattleServer.OnStartBattle += OnStartBattle;
        BattleServer.OnStopBattle += OnStopBattle;
        BattleServer.OnPlayBattle += OnPlayBattle;
        BattleServer.OnPlayBattleP2PPacket += OnPlayBattleP2PPacket;
        BattleServer.OnExitBattle += OnExitBattle;
        BattleServer.OnSelectReward += OnSelectReward;
        BattleServer.OnFinishBattle += OnFinishBattle;
        BattleServer.OnReJoinBattle += OnReJoinBattle;
        BattleServer.OnSendMessage += OnSendMessage;
        BattleServer.OnKeepAlive += OnKeepAlive;
        BattleServer.OnError += OnError;

        // init resets only the battle server address and confirm because disconnect handlers reuse
        // it and must keep the manager address; Start clears the manager address separately.
        init();
        BattleManagerIP = string.Empty;
        BattleManagerPort = 0;
    }

    private void init()
    {
        BattleServerIP = string.Empty;
        BattleServerPort = 0;
        confirm = false;
    }

    public override void Update()
    {
        base.Update();

        if (BattleServer != null)
        {
            BattleServer.Update();
        }

        // Example: last send at 100.0 s with a 10 s period triggers the first Update after 110.0
        // s. The timestamp advances even when SendKeepAlive returns false because nothing is
        // connected.
        if (lastUpdateSendKeepAliveTime + updateSendKeepAlivePeriod < Time.realtimeSinceStartup)
        {
            lastUpdateSendKeepAliveTime = Time.realtimeSinceStartup;
            SendKeepAlive();
        }

        UpdateConnection();
    }

    void UpdateConnection()
    {
        // Lost reachability or a closed socket while in a connected state both go through
        // OnDisconnect, which is what moves state to DISCONNECTED; after that neither branch fires
        // again.
        if (AvailableInternet() == false)
        {
            Debug.Log("AvailableInternet() is false");
            if (state == State.BATTLE_CONNECTED || state == State.MANAGER_CONNECTED)
            {
                OnDisconnect();
            }
        }
        else
        {
            if (state == State.BATTLE_CONNECTED || state == State.MANAGER_CONNECTED)
            {
                if (BattleServer.Socket.IsConnected() == false)
                {
                    OnDisconnect();
                }
            }
        }
    }

    public void Connect()
    {
		// Example: right after Start the address is empty, so this goes to the manager; after
		// OnStartBattle stores an address with port 7000, it goes to the battle server.
		if (BattleServerIP == string.Empty)
		{
			ConnectToManager();
		}
		else
		{
			ConnectToBattleServer();
		}
    }

    public void ConnectToManager()
    {
        // Both connect methods return without touching state when there is no session key or no
        // address.
        if (NetworkManager.Instance.ServerProperty.HaveSessionKey == false)
        {
            return;
        }

        if (BattleManagerIP == string.Empty)
        {
            return;
        }

        Debug.Log("ConnectToManager() : " + BattleManagerIP + " , " + BattleManagerPort);
        // OnConnect is assigned, not added to, so the most recent connect call decides which
        // callback and which connected state follow.
        BattleServer.OnConnect = OnConnectBattleServerManager;
        // TRY_CONNECT blocks every Send and the connection checks in UpdateConnection until the
        // connect callback runs.
        state = State.TRY_CONNECT;
        BattleServer.Connect(BattleManagerIP, BattleManagerPort);
    }

    public void ConnectToBattleServer()
    {
        if (NetworkManager.Instance.ServerProperty.HaveSessionKey == false)
        {
            return;
        }

        if (BattleServerIP == string.Empty)
        {
            return;
        }

        Debug.Log("ConnectToBattleServer() : " + BattleServerIP + " , " + BattleServerPort);
        BattleServer.OnConnect = OnConnectBattleServer;
        state = State.TRY_CONNECT;
        BattleServer.Connect(BattleServerIP, BattleServerPort);
    }

    public void DisconnectFromManager()
    {
        // Does nothing unless the manager link is current; state is updated later by the
        // OnDisconnect handler, not here.
        if (state == State.MANAGER_CONNECTED)
        {
            BattleServer.Disconnect();
        }
    }

    public void DisconnectFromBattleServer()
    {
        // Same rule as DisconnectFromManager, for the battle server link.
        if (state == State.BATTLE_CONNECTED)
        {
            BattleServer.Disconnect();
        }
    }

    public bool AvailableInternet()
    {
        // Reachability only reports that a network route is available, not that the server can be
        // reached.
        if (Application.internetReachability != NetworkReachability.NotReachable)
            return true;
        return false;
    }

    public bool CanSendToBattleServer()
    {
        // Stricter than the Send methods: a manager connection alone does not count here.
        if (state != State.BATTLE_CONNECTED || AvailableInternet() == false)
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// A parse failure is handled as fatal: the socket is closed, raid info is reset, the loading
    /// UI is hidden and a channel-destroyed error is broadcast with code -1.
    /// </summary>
    void OnParseException(System.Exception exception)
    {
        Debug.LogError("OnParseException : " + exception.Message);
        Debug.LogError("OnParseException : " + exception.StackTrace);

        BattleServer.Disconnect();
        GameDataManager.Instance.GetRaidInfo().Init();

        Root.Instance.CommonUIManager.HideServerLoading();

        Messenger<int, string>.Broadcast("OnError", -1, Localization.Localize("ERROR_BATTLESERVER_CHANNEL_DESTROY"), MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnConnectBattleServerManager()
    {
        Debug.Log(" OnConnectBattleServerManager");

        // Restarts the keep-alive clock, but confirm stays false, so keep-alives wait until
        // OnEnterChannel.
        recvKeepAliveTime = Time.realtimeSinceStartup;
        state = State.MANAGER_CONNECTED;
        Messenger.Broadcast("OnConnectBattleServerManager");
    }

    void OnConnectBattleServer()
    {
        Debug.Log(" OnConnectBattleServer");

        // Unlike the manager callback, this enables keep-alives immediately by setting confirm.
        recvKeepAliveTime = Time.realtimeSinceStartup;
        state = State.BATTLE_CONNECTED;
        Messenger.Broadcast("OnConnectBattleServer");

        confirm = true;
    }

    void OnDisconnect()
    {
        Debug.Log("Battle OnDisconnect : " + state);

        // The guard keeps a second notice of the same drop, from UpdateConnection or BattleServer,
        // from re-running init and rebroadcasting.
        if (state == State.DISCONNECTED)
            return;

        init();

        state = State.DISCONNECTED;
        recvKeepAliveTime = 0f;

        // The disconnect broadcast goes out only while the raid window is shown or the PlayRaid
        // scene object exists.
        if (UIWindowManager.Instance.IsShow("Raid") || GameObject.Find("[Scene] PlayRaid"))
        {
            Messenger.Broadcast("OnDisconnect", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Has no DISCONNECTED guard, so it resets and rebroadcasts even after OnDisconnect already
    /// ran.
    /// </summary>
    void OnSocketError(System.Net.Sockets.SocketError error)
    {
        Debug.LogError(string.Format("socket error: {0}", error.ToString()));

        init();

        state = State.DISCONNECTED;
        recvKeepAliveTime = 0f;

        if (UIWindowManager.Instance.IsShow("Raid") || GameObject.Find("[Scene] PlayRaid"))
        {
            Messenger.Broadcast("OnDisconnect", MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Stores the dungeon, broadcasts without DONT_REQUIRE_LISTENER, and sets confirm so
    /// keep-alives start on a manager connection.
    /// </summary>
    public bool OnEnterChannel(int channelID, int dungeonID, EBattleServerType battleType, List<UIRaid.RaidPartyInfo> listRaidPartyInfo)
    {
        Debug.Log(string.Format("OnEnterChannel channelID({0}) dungeonID({1}) battleType({2}) partyCount({3})", channelID, dungeonID, battleType, listRaidPartyInfo.Count));
        listRaidPartyInfo.ForEach(info =>
        {
            Debug.Log(string.Format("OnEnterChannel userKey({0}) nickName({1}) gameDBServerID({2})",
                info.userKey,
                info.nickName,
                info.gameDBServerID));
        });

        UIRaid.DungeonID = dungeonID;

        Messenger<List<UIRaid.RaidPartyInfo>, int>.Broadcast("OnEnterChannel", listRaidPartyInfo, channelID);

        confirm = true;

        return true;
    }

    public bool OnJoinUser(UIRaid.RaidPartyInfo raidInfo)
    {
        Debug.Log(string.Format("JoinUser userKey({0}) nickName({1}) GameDBServerID({2}) ",
            raidInfo.userKey,
            raidInfo.nickName,
            raidInfo.gameDBServerID));

        Messenger<UIRaid.RaidPartyInfo>.Broadcast("OnJoinUser", raidInfo, MessengerMode.DONT_REQUIRE_LISTENER);
        return true;
    }

    /// <summary>
    /// Broadcasts first, then marks the leaving user offline in raid info; an unknown key returns
    /// null and is skipped.
    /// </summary>
    public bool OnOutUser(int outUserKey, EChannelOutType outType)
    {
        Root.Instance.CommonUIManager.HideServerLoading();

        Debug.Log(string.Format("OnOutUser userKey({0}) outType({1})", outUserKey, outType));

        Messenger<int, EChannelOutType>.Broadcast("OnOutUser", outUserKey, outType, MessengerMode.DONT_REQUIRE_LISTENER);

        var raidPartyInfo = GameDataManager.Instance.GetRaidInfo().GetRaidPartyInfo(outUserKey);
        if (raidPartyInfo != null)
            raidPartyInfo.online = false;

        return true;
    }

    public bool OnStartBattle(int channelID, string battleServerIP, int battleServerPort, List<UIRaid.RaidPartyInfo> listRaidPartyInfo)
    {
        Debug.Log(string.Format("OnStartBattle channelID({0}) ip({1}) port({2}) ",
            channelID,
            battleServerIP,
            battleServerPort));

        // Moving to a different channel clears the master flag.
        if (UIRaid.ChannelID != channelID)
            UIRaid.isMaster = false;

        UIRaid.ChannelID = channelID;

        // Port 0 means no battle server address: only the channel is updated. A nonzero port
        // leaves the manager and stores the address for the next Connect; the broadcast happens in
        // both cases.
        if (battleServerPort != 0)
        {
            DisconnectFromManager();

            BattleServerIP = battleServerIP;
            BattleServerPort = battleServerPort;

            GameDataManager.Instance.GetRaidInfo().channelID = channelID;
        }

        Messenger<List<UIRaid.RaidPartyInfo>>.Broadcast("OnStartBattle", listRaidPartyInfo);

        return true;
    }

    public bool OnStopBattle()
    {
        Debug.Log(string.Format("OnStopBattle  "));

        Messenger.Broadcast("OnStopBattle");
        return true;
    }

    public bool OnPlayBattle()
    {
        Debug.Log(string.Format("OnPlayBattle  "));

        GameDataManager.Instance.GetRaidInfo().isPlay = true;
        Messenger.Broadcast("OnPlayBattle");
        return true;
    }

    public bool OnInviteUser(int isInvite, string inviteNickName)
    {
        Debug.Log(string.Format("OnInviteUser isInvite({0}) inviteUserNickname({1})",
            isInvite,
            inviteNickName));

        // Only the value 1 counts as an invite, passed on with a uint 0; any other value is
        // treated as a rejection.
        if (isInvite == 1)
            Messenger<uint, string>.Broadcast("OnInviteUser", 0, inviteNickName);
        else
            Messenger<string>.Broadcast("OnRejectUser", inviteNickName);

        return true;
    }

    public bool OnPlayBattleP2PPacket(PacketReadStream stream)
    {
        int userKey = 0;
        int packetType = 0;
        // Fields must be read in the order the sender wrote them: userKey and packetType first,
        // then the fields for that type.
        stream.Read(out userKey);
        stream.Read(out packetType);

        Debug.Log(string.Format("OnPlayBattleP2PPacket userKey({0}) BattleP2PPacketType({1})", userKey, (BattleP2PPacketType)packetType));

        // May be null when the user key is not in the local party; it is passed on as is.
        UIRaid.RaidPartyInfo info = GameDataManager.Instance.GetRaidInfo().GetRaidPartyInfo(userKey);

        if (packetType == (int)BattleP2PPacketType.RaidStatus)
        {
            List<int> listStatus = null;
            int bossHP = 0;
            int bossSequence = 0;

            // Wire order is status list, boss sequence, boss HP, and the broadcast keeps sequence
            // before HP.
            stream.Read(out listStatus);
            stream.Read(out bossSequence);
            stream.Read(out bossHP);

            Messenger<UIRaid.RaidPartyInfo, List<int>, int, int>.Broadcast("OnRecvPacketRaidStatus", info, listStatus, bossSequence, bossHP, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else if (packetType == (int)BattleP2PPacketType.RaidUseSkill)
        {
            int charKey = 0;
            int bossHP = 0;
            uint skillID = 0;

            // Wire order is charKey, bossHP, skillID.
            stream.Read(out charKey);
            stream.Read(out bossHP);
            stream.Read(out skillID);

            Messenger<UIRaid.RaidPartyInfo, int, int, uint>.Broadcast("OnRecvPacketRaidUseSkill", info, charKey, bossHP, skillID, MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else if (packetType == (int)BattleP2PPacketType.RaidKilledRaidMonster)
        {
            Messenger<UIRaid.RaidPartyInfo>.Broadcast("OnRecvPacketKilledRaidMonster", info, MessengerMode.DONT_REQUIRE_LISTENER);
        }

        // Unknown packet types consume only the two header fields and still return true.
        return true;
    }

    public bool OnExitBattle(uint exitUserKey)
    {
        Debug.Log(string.Format("OnExitBattle  "));
        return true;
    }

    public bool OnSelectReward(uint userKey, int slotNo)
    {
        Debug.Log(string.Format("OnSelectReward  {0} {1}", userKey, slotNo));
        Messenger<uint, int>.Broadcast("OnSelectReward", userKey, slotNo);
        return true;
    }

    public bool OnFinishBattle(EBattleResultType battleResultType)
    {
        Debug.Log(string.Format("OnFinishBattle  battleResultType({0})", battleResultType));
        Messenger<EBattleResultType>.Broadcast("OnFinishBattle", battleResultType);
        return true;
    }

    public bool OnReJoinBattle(uint userKey)
    {
        Debug.Log(string.Format("OnReJoinBattle  "));
        return true;
    }

    public bool OnKeepAlive()
    {
        // 커넥션 업데이트에서 하지 않고 여기서 갱신하게 함
        recvKeepAliveTime = Time.realtimeSinceStartup;

        Debug.Log(string.Format("OnKeepAlive"));

        SendKeepAlive();

        return true;
    }

    public bool OnSendMessage(ChatMessageType type, uint key, string nickName, string message)
    {
        Debug.Log(string.Format("OnSendMessage type{3} key:{0} nickName{1} message:{2}", key, nickName, message, type));

        // Only raid chat is forwarded to the chat UI; other types are logged and dropped.
        if (type == ChatMessageType.Raid)
        {
            Messenger<UIChatting.ChatData>.Broadcast("OnAddChattingMessage", new UIChatting.ChatData(key, 0, nickName, message, type, true));
        }

        return true;
    }

    public bool OnError(int errorCode, string errorMessage)
    {
        Debug.Log(string.Format("OnError errorCode:{0}, errorMessage:{1}", errorCode, errorMessage));
        Messenger<int, string>.Broadcast("OnError", errorCode, errorMessage, MessengerMode.DONT_REQUIRE_LISTENER);
        return true;
    }

    /// <summary>
    /// 딜레이 끊기기
    /// </summary>
    public void OnBattleDelayDisconnected()
    {
        // Acts only from DELAY_DISCONNECTED. Because state is already DISCONNECTED, a later
        // OnDisconnect call returns at its guard, so addresses and confirm stay set and no
        // broadcast goes out.
        if (state == State.DELAY_DISCONNECTED)
        {
            state = State.DISCONNECTED;
            BattleServer.Disconnect();
        }
    }

    public bool SendKeepAlive()
    {
        // Requires a live connection and confirm; either failing returns false without sending.
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        // confirm 무조건 True로 바꾸면 안됨 , 대역 확인은 별도로 체크 필요
        if (confirm == false)
            return false;

        BattleServer.Sender.KeepAlive(Root.Instance.UserInfo.Key);
        return true;
    }

    public bool SendOutUser(uint targetUserKey)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        // The loading UI shown here is hidden again by OnOutUser or OnParseException.
        Root.Instance.CommonUIManager.ShowServerLoding();

        BattleServer.Sender.OutUser(Root.Instance.UserInfo.Key, targetUserKey);
        return true;
    }

    public bool SendEnterChannel(int channelID, EBattleServerType battleType, int dungeonID)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        // Five deck slots, with an empty slot sent as key 0. Example: characters only in slots 0
        // to 2 give [k0, k1, k2, 0, 0].
        uint[] charKeyList = new uint[5];
        for (int i = 0; i < 5; ++i)
        {
            CharInfo charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(i);
            if (charInfo == null)
                charKeyList[i] = 0;
            else
                charKeyList[i] = charInfo.Key;
        }
        // Sends account, user and session keys, battle type narrowed to a byte, dungeon, a literal
        // 0, nickname, DB server id, the slot keys and the channel.
        BattleServer.Sender.EnterChannel(NetworkManager.Instance.ServerProperty.AccountKey, Root.Instance.UserInfo.Key, NetworkManager.Instance.ServerProperty.SessionKey, (byte)battleType, dungeonID, 0, Root.Instance.UserInfo.Nickname, Root.Instance.UserInfo.GameDBServerID, charKeyList, channelID);

        return true;
    }
    public bool SendEnterChannel(int channelID)
    {
        // This overload has no state check and returns true even when nothing is connected.
        BattleServer.Sender.EnterChannel(channelID);

        return true;
    }

    public bool SendStartBattle()
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.StartBattle();

        return true;
    }

    public bool SendInviteUser(int isInvite, string nickName)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.SendInviteUser(isInvite, nickName);

        return true;
    }

    public bool SendPlayBattle()
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.PlayBattle();

        return true;
    }

    public bool SendSelectReward(int slotNo)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.SelectReward(slotNo);

        return true;
    }

    public bool SendPlayBattleP2PPacket_Status(List<int> listStatus, int bossSequence, int bossHP)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        // Peer packets are skipped in solo play and return false, the same result as when
        // disconnected.
        if (GameDataManager.Instance.GetRaidInfo().IsSoloPlay())
            return false;

        BattleServer.Sender.PlayBattleP2PPacket_Status(listStatus, bossSequence, bossHP);

        return true;
    }

    public bool SendPlayBattleP2PPacket_KilledRaidMonster()
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        if (GameDataManager.Instance.GetRaidInfo().IsSoloPlay())
            return false;

        BattleServer.Sender.PlayBattleP2PPacket_KilledRaidMonster();

        return true;
    }

    public bool SendPlayBattleP2PPacket_UseSkill(int charKey, int bossHP, uint skillID)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        if (GameDataManager.Instance.GetRaidInfo().IsSoloPlay())
            return false;

        BattleServer.Sender.PlayBattleP2PPacket_UseSkill(charKey, bossHP, skillID);

        return true;
    }

    public bool SendExitBattle()
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.ExitBattle();
        return true;
    }

    public bool SendFinishBattle(EBattleResultType battleResult)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.FinishBattle(battleResult);
        return true;
    }

    public bool SendStopBattle()
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        BattleServer.Sender.StopBattle();
        return true;
    }

    public bool SendMessage(string message)
    {
        if (state != State.BATTLE_CONNECTED && state != State.MANAGER_CONNECTED)
            return false;

        string nickName = Root.Instance.UserInfo.Nickname;
        int arenaTitle = Root.Instance.UserInfo.ArenaTitle;

        // Visiting users send their saved nickname; the arena title comes from the same field
        // either way.
        if (Root.IsVisitUser)
        {
            nickName = Root.Instance.UserInfo.SavedMyInfos.nickName;
            arenaTitle = Root.Instance.UserInfo.ArenaTitle;
        }

        // Name field is packed as title and nickname joined by a pipe, e.g. title 3 and nickname
        // Hero give "3|Hero".
        BattleServer.Sender.SendMessage(Root.Instance.UserInfo.Key, string.Format("{0}|{1}", arenaTitle, nickName), message);
        return true;
    }
}
