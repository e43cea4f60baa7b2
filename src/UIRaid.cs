/*
 * Runs the raid lobby screen as a state machine that moves through INIT, READY, START,
 * TRY_CONNECT_BATTLE_SERVER and CLOSE. INIT connects to the battle server manager, which then
 * enters a channel. READY shows the party, pending invites and the boss, and can press challenge
 * on its own. START gathers character data for the battle. TRY_CONNECT_BATTLE_SERVER copies the
 * lobby into the shared raid info and connects, and CLOSE disconnects and hides the screen. Server
 * events arrive through Messenger listeners added in OnEnable and removed in OnDisable. Web calls
 * return through the OnNetworkCallback_ methods, which change state or redraw the slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIRaid : FSM<UIRaid.State>
{
    /// <summary>
    /// The order of these values matters: OnOutUser compares CurrentState &gt;= START, so START,
    /// TRY_CONNECT_BATTLE_SERVER and CLOSE all count as "battle under way".
    /// </summary>
    public enum State
    {
        INIT,
        READY,
        START,
        TRY_CONNECT_BATTLE_SERVER,
        CLOSE,
    }

    /// <summary>
    /// One party member: the user's keys, the characters in the deck and the nation skill levels
    /// filled from server replies.
    /// </summary>
    public class RaidPartyInfo
    {
        public int userKey;          
        public string nickName;      
        public int gameDBServerID;
        public CharInfo[] charInfos; 
        public bool online;          
        /// <summary>
        /// Starts empty, so GetNationSkillLevelByIndex returns -1 and GetNationSkillList returns
        /// nothing until NationSkill is assigned.
        /// </summary>
        private int[] nationSkillLevel = new int[0];

        public RaidPartyInfo( int userKey, string nickName, CharInfo[] charInfos, int gameDBServerID )
        {
            this.userKey = userKey;
            this.nickName = nickName;
            this.charInfos = charInfos;
            this.online = true;
            this.gameDBServerID = gameDBServerID;
        }
        /// <summary>
        /// Write-only. The array length comes from three server settings, and slot i is read from
        /// the key "skillNo(i+1)". A null value fills every slot with 0. A non-null table must hold
        /// every such key with an integer text.
        /// </summary>
        public Hashtable NationSkill
        {
            set
            {
                int minUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMinUserLevel");
                int maxUserLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillMaxUserLevel");
                int userLevelStep = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "nationSkillUserLevelStep");
                // Example: min 10, max 50 and step 10 give (50-10)/10+1 = 5 levels, read from
                // skillNo1 to skillNo5.
                int size = (maxUserLevel - minUserLevel) / userLevelStep + 1;
                nationSkillLevel = new int[size];

                for( int i=0; i<nationSkillLevel.Length; i++ )
                    nationSkillLevel[ i ] = value == null ? 0 : int.Parse( value[ "skillNo" + (i + 1).ToString() ].ToString() );
            }
        }
        /// <summary>
        /// Returns -1 for any index outside the array, including every index before NationSkill is
        /// set.
        /// </summary>
        public int GetNationSkillLevelByIndex( int idx )
        {
            if (idx <= -1 || idx >= nationSkillLevel.Length)
                return -1;

            return nationSkillLevel[ idx ];
        }
        /// <summary>
        /// Finds the position of the skill id in the SaintWest nation's skill list and returns the
        /// level at that same position. It returns -1 if the nation data is missing, the id is not
        /// listed or the position is past the level array.
        /// </summary>
        public int GetNationSkillLevelById( uint id )
        {
            DataNation nation = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());
            if( nation != null ){
                for( int i = 0; i < nation.GetSKILL_IDCount(); i++ ) {
                    DataSkill skill = nation.GetSKILL_ID(i);
                    if( skill != null && skill.GetID() == id )
                        return GetNationSkillLevelByIndex(i);
                }
            }
            return -1;
        }
        /// <summary>
        /// Skills of the SaintWest nation whose level at the same position is above 0. Positions
        /// past the level array are skipped, so with no levels set the list is empty.
        /// </summary>
        public List<DataSkill> GetNationSkillList()
        {
            DataNation nation = DataNation.GetByEnumID(ENation.SaintWest.ToString().ToUpper());
            List<DataSkill> skillList = new List<DataSkill>();
            if( nation != null )
            {
                for( int i = 0; i < nation.GetSKILL_IDCount(); i++ )
                {
                    DataSkill skill = nation.GetSKILL_ID(i);
                    if( skill != null && i < nationSkillLevel.Length && nationSkillLevel[ i ] > 0)
                        skillList.Add( skill );
                }
            }
            return skillList;
        }
    }
    public GameObject popupRewardRaid;

    public UILabel labelChallenge;
    public UILabel labelBossDesc;
    public UILabel labelBossName;
    /// <summary>
    /// Slot i shows listRaidPartyInfo[i], as drawn by RefreshPartyInfo. Invite handling only ever
    /// uses slots from index 1, so slot 0 always holds the first member or nothing.
    /// </summary>
    public UIRaidPartySlot[] partyInfoSlots;
    public UILabel labelCost;

    public UIInvitePopup popupInvite;
    public GameObject popupSearch;

    public GameObject goBossSlot;
    
    [HideInInspector]
    public DataActor actor;

    /// <summary>
    /// Set in OnState_INIT when the lobby opens from an invitation.
    /// OnNetworkCallback_GetRaidCharacterInfos reads it to add the local user after the other
    /// members have loaded, then clears it.
    /// </summary>
    private bool isInvite = false;

    [HideInInspector]
    public List<RaidPartyInfo> listRaidPartyInfo = new List<RaidPartyInfo>();
    [HideInInspector]
    public List<string> listInvitingUserNickName = new List<string>();
    
    /// <summary>
    /// Default dungeon; OnState_INIT replaces it with the invited dungeon when the lobby opens from
    /// an invite.
    /// </summary>
    public static int DungeonID = 820004;
    public static int ChannelID = 0;
    public static bool isMaster = false;
    /// <summary>
    /// Filled in OnStartBattle with the character keys of newly added members, as in "5,6;7", with
    /// members joined by ';' and characters by ','. OnNetworkCallback_GetCharactersSimpleInfo sends
    /// it on to RaidService.enterRaid.
    /// </summary>
    public static string CharacterKeys = string.Empty;
    /// <summary>
    /// Filled in OnStartBattle alongside CharacterKeys, as "userKey,gameDBServerID" per member
    /// joined by ';', for example "11,2;12,3".
    /// </summary>
    public static string UserKeys = string.Empty;
    public static bool automatic = false;
    public static bool automaticChallenge = false;

    /// <summary>
    /// Init runs before base.Awake, so the flags and the checkbox are reset before the state
    /// machine base class sets itself up.
    /// </summary>
    public override void Awake()
    {
        Debug.Log("UIRaid::Awake() : " + (Listener != null ? Listener.name : "null") );

        Init();
        base.Awake();
    }

    void Start()
    {
    }

    /// <summary>
    /// Rewrites the challenge label every frame, so it follows the party size without each join or
    /// leave having to update it.
    /// </summary>
    private void Update()
    {
        OnRefreshChallengeBtnLabel();
    }

    /// <summary>
    /// Clears the per-session flags and the invite list, and sets the auto-challenge checkbox from
    /// the saved option. OnState_INIT calls it again each time the lobby opens.
    /// </summary>
    void Init()
    {
        isInvite = false;
        ChannelID = 0;
        isMaster = false;
        listInvitingUserNickName.Clear();
        UICheckbox checkbox = GetControlComponent<UICheckbox>("btnAutomaticChallenge", gameObject);
        if( checkbox != null ) {
            // optionCanBeNone is turned on briefly so that assigning isChecked can also uncheck
            // the box. The previous setting is then put back.
            bool optionCanBeNone = checkbox.optionCanBeNone;
            checkbox.optionCanBeNone = true;
            checkbox.isChecked = AutomaticDef.Option.instance.raid.active;
            checkbox.optionCanBeNone = optionCanBeNone;
        }
    }

    /// <summary>
    /// Registers the server event handlers and restarts the state machine at INIT on every
    /// activation. OnDisable removes the same set of handlers, so the two lists must stay in step.
    /// </summary>
    void OnEnable()
    {
        Debug.Log("UIRaid::OnEnable()");

        Messenger<List<RaidPartyInfo>, int>.AddListener("OnEnterChannel", OnEnterChannel);
        Messenger<RaidPartyInfo>.AddListener("OnJoinUser", OnJoinUser);
        Messenger<int, EChannelOutType>.AddListener("OnOutUser", OnOutUser);
        Messenger<List<RaidPartyInfo>>.AddListener("OnStartBattle", OnStartBattle);
        Messenger.AddListener("OnStopBattle", OnStopBattle);
        Messenger<int, string>.AddListener("OnError", OnError);
        Messenger.AddListener("OnConnectBattleServerManager", OnConnectBattleServerManager);
        Messenger.AddListener("OnConnectBattleServer", OnConnectBattleServer);
        Messenger<List<uint>>.AddListener("OnOnlineAllyKeys", OnOnlineAllyKeys);
        Messenger.AddListener("OnDisconnect", OnDisconnect);
        Messenger<string>.AddListener("OnRejectUser", OnRejectUser);
        Messenger<uint, string>.AddListener("OnInviteUser", OnInviteUser);

        ChangeState( State.INIT, false );
        StartFSM();
    }

    void OnDisable()
    {
        Debug.Log("UIRaid::OnDisable()");

        Messenger<List<RaidPartyInfo>, int>.RemoveListener("OnEnterChannel", OnEnterChannel);
        Messenger<RaidPartyInfo>.RemoveListener("OnJoinUser", OnJoinUser);
        Messenger<int, EChannelOutType>.RemoveListener("OnOutUser", OnOutUser);
        Messenger<List<RaidPartyInfo>>.RemoveListener("OnStartBattle", OnStartBattle);
        Messenger.RemoveListener("OnStopBattle", OnStopBattle);
        Messenger<int, string>.RemoveListener("OnError", OnError);
        Messenger.RemoveListener("OnConnectBattleServerManager", OnConnectBattleServerManager);
        Messenger.RemoveListener("OnConnectBattleServer", OnConnectBattleServer);
        Messenger<List<uint>>.RemoveListener("OnOnlineAllyKeys", OnOnlineAllyKeys);
        Messenger.RemoveListener("OnDisconnect", OnDisconnect);
        Messenger<string>.RemoveListener("OnRejectUser", OnRejectUser);
        Messenger<uint, string>.RemoveListener("OnInviteUser", OnInviteUser);

        // Clears the pending automatic attempt, so OnState_READY on a later opening does not press
        // challenge because of an old flag.
        AutomaticDef.Option.instance.raid.attempt = false;
    }

    /// <summary>
    /// With fewer than 3 members the button reads as the auto-challenge label, otherwise as the
    /// normal challenge label. For example, 2 members show UI_LABEL_AUTO_CHALLENGE.
    /// </summary>
    void OnRefreshChallengeBtnLabel()
    {
        if( listRaidPartyInfo == null )
            return;
        if( labelChallenge == null )
            return;
        if( listRaidPartyInfo.Count < 3 )
            labelChallenge.text = Localization.instance.Get("UI_LABEL_AUTO_CHALLENGE");
        else labelChallenge.text = Localization.instance.Get("UI_LABEL_CHALLENGE");
    }

    /// <summary>
    /// Fires after ConnectToManager in OnState_INIT. It asks to enter ChannelID (0 unless set from
    /// an invite) for DungeonID, and the server answers with OnEnterChannel.
    /// </summary>
    void OnConnectBattleServerManager()
    {
        NetworkManager.BattleInterface.SendEnterChannel(ChannelID, EBattleServerType.Raid, DungeonID);
        RefreshBossInfo();
    }

    /// <summary>
    /// Fires after ConnectToBattleServer in OnState_TRY_CONNECT_BATTLE_SERVER. It closes the lobby,
    /// loads the raid play scene and enters the channel stored in the raid info during that state.
    /// </summary>
    void OnConnectBattleServer()
    {
        ChangeState(State.CLOSE);
        SceneManager.Instance.ChangeScene("10.PlayRaid", true );
        NetworkManager.BattleInterface.SendEnterChannel(GameDataManager.Instance.GetRaidInfo().channelID);
    }

    /// <summary>
    /// Also called from RefreshAll, so the matching popup always starts hidden.
    /// </summary>
    void OnStopBattle()
    {
        popupSearch.gameObject.SetActive(false);
    }

    /// <summary>
    /// From START onward only the loading indicator is hidden. In earlier states the alert's
    /// callback, OnMessageBoxCallback_Error, decides whether to close.
    /// </summary>
    void OnDisconnect()
    {
        Root.Instance.CommonUIManager.HideServerLoading();
        
        if (CurrentState == State.START || CurrentState == State.TRY_CONNECT_BATTLE_SERVER || CurrentState == State.CLOSE)
            return;
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_BATTLESERVER_DISCONNECT", "CONFIRM", OnMessageBoxCallback_Error);
    }

    /// <summary>
    /// An empty member list means the local user opened the channel and is master. In that case a
    /// retry re-sends invitations to every previous member except the local user.
    /// </summary>
    void OnEnterChannel(List<RaidPartyInfo> listRaidPartyInfo, int channelID)
    {
        if (listRaidPartyInfo.Count == 0)
        {
            isMaster = true;
            if( GameDataManager.Instance.GetRaidInfo().isRetry )
            {
                GameDataManager.Instance.GetRaidInfo().isRetry = false;
                GameDataManager.Instance.GetRaidInfo().listBeforeRaidPartyInfo.ForEach(partyInfo => {
                    if( partyInfo.userKey != Root.Instance.UserInfo.Key )
                    {
                        NetworkManager.ChatInterface.SendInviteUser((uint)partyInfo.userKey, partyInfo.nickName, DungeonID, channelID);
                        AddInviteSlot((uint)partyInfo.userKey, partyInfo.nickName);
                    }
                });
            }
        }
        else
            isMaster = false;

        ChannelID = channelID;

        // Replaces the list with the server's members. The local user is appended later through
        // AddRaidPartyInfo, so it lands after them.
        this.listRaidPartyInfo = listRaidPartyInfo;
        string characterKeys = string.Empty;
        string userKeys = string.Empty;
        // Builds the key strings for every member except the local user. Example: user 11 (server
        // 2, characters 5 and 6) and user 12 (server 3, character 7) give characterKeys "5,6;7"
        // and userKeys "11,2;12,3".
        listRaidPartyInfo.ForEach(partyInfo => {
            if (partyInfo.userKey != Root.Instance.UserInfo.Key)
            {
                string characterKeyStr = string.Empty;
                for (int i = 0; i < partyInfo.charInfos.Length; ++i)
                {
                    if (partyInfo.charInfos[i] != null)
                        characterKeyStr += (characterKeyStr == string.Empty) ? partyInfo.charInfos[i].Key.ToString() : "," + partyInfo.charInfos[i].Key.ToString();
                }
                characterKeys += (characterKeys == string.Empty) ? characterKeyStr : ";" + characterKeyStr;
				userKeys += (userKeys == string.Empty) ? partyInfo.userKey.ToString() + "," + partyInfo.gameDBServerID.ToString() : ";" + partyInfo.userKey.ToString() + "," + partyInfo.gameDBServerID.ToString();
            }
        });

        // characterKeys stays empty when no other member added a character key, and then the local
        // user is added at once. Otherwise the others' character data is fetched first, and
        // OnNetworkCallback_GetRaidCharacterInfos adds the local user where its conditions hold.
        if (characterKeys == string.Empty)
            AddRaidPartyInfo((int)Root.Instance.UserInfo.Key, Root.Instance.UserInfo.Nickname, Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos(), Root.Instance.UserInfo.GameDBServerID);
        else NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetRaidCharacterInfos, "RaidService.getRaidCharacterInfos", characterKeys, userKeys);
        ChangeState(State.READY);
    }

    /// <summary>
    /// The new member is appended at idx, the old count, which is the slot RefreshPartyInfo will
    /// draw it in. If its pending invite sits in another slot i, the two slots' invite displays are
    /// swapped. Example: members in slots 0 and 1, invites X in slot 2 and Y in slot 3; Y joins, so
    /// idx=2 and i=3, slot 2 shows Y and slot 3 shows X.
    /// </summary>
    public void OnJoinUser( RaidPartyInfo raidInfo )
    {
        int idx = listRaidPartyInfo.Count;
        listRaidPartyInfo.Add(raidInfo);

		if( listRaidPartyInfo.Count >= 4 )
		{
			Debug.LogError("RAID 1 sibal!!");
		}

        for (int i = 1; i < partyInfoSlots.Length; ++i)
        {
            if (partyInfoSlots[i].IsInviting() && partyInfoSlots[i].labelNickName.text.Equals(raidInfo.nickName))
            {
                if (idx != i)
                {
					// Saved before slot idx is overwritten, so its old invite can be moved into
					// slot i.
					uint partyUserKey = partyInfoSlots[idx].PartyUserKey;
					string partyNickName = partyInfoSlots[idx].labelNickName.text;
                    partyInfoSlots[idx].ShowInvite(partyInfoSlots[i].PartyUserKey, partyInfoSlots[i].labelNickName.text);
					// An empty name means slot idx held no invite, so slot i is simply cleared.
					if( partyNickName != string.Empty)
                        partyInfoSlots[i].ShowInvite(partyUserKey, partyNickName);
                    else partyInfoSlots[i].HideInvite();
                }
                else partyInfoSlots[i].HideInvite();
                break;
            }
        }

        string characterKeyStr = string.Empty;
        string userKeyStr = string.Empty;
        for (int i = 0; i < raidInfo.charInfos.Length; ++i)
        {
            if( raidInfo.charInfos[i] != null )
            characterKeyStr += (characterKeyStr == string.Empty) ? raidInfo.charInfos[i].Key.ToString() : "," + raidInfo.charInfos[i].Key.ToString();
        }
		userKeyStr = raidInfo.userKey.ToString() + "," + raidInfo.gameDBServerID.ToString();

        // userKeyStr is never empty, so the character request is sent even for a member with no
        // characters. The reply fills in the data and redraws the slots.
        if(characterKeyStr != string.Empty || userKeyStr != string.Empty)
            NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_GetRaidCharacterInfos, "RaidService.getRaidCharacterInfos", characterKeyStr, userKeyStr);
    }

	void OnInviteUser( uint userKey, string nickName )
	{
		AddInviteSlot(userKey, nickName);
	}

    /// <summary>
    /// Frees the slot and the reserved name of the user who declined. Only the master sees the
    /// alert.
    /// </summary>
    void OnRejectUser(string nickName)
    {
        for (int i = 1; i < partyInfoSlots.Length; ++i)
        {
            if (partyInfoSlots[i].IsInviting() && partyInfoSlots[i].labelNickName.text.Equals(nickName))
            {
                listInvitingUserNickName.Remove(nickName);
                partyInfoSlots[i].HideInvite();
                if( isMaster )
                    MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), string.Format(Localization.Localize("MSG_RAID_REJECT"), nickName), Localization.Localize("CONFIRM"));
                break;
            }
        }
    }

    /// <summary>
    /// A null list means matching is still searching, so only the search popup is shown. Otherwise
    /// members not already known are appended, and only their keys go into CharacterKeys and
    /// UserKeys. The chain then continues through getCharactersSimpleInfo and enterRaid.
    /// </summary>
    void OnStartBattle(List<RaidPartyInfo> listRaidPartyInfo)
    {
        if (listRaidPartyInfo == null)
        {
            popupSearch.gameObject.SetActive(true);
            return;
        }

        MessageBoxHelper.HideMessageBox();

        string characterKeys = string.Empty;
        string userKeys = string.Empty;

        Root.Instance.CommonUIManager.ShowServerLoding();

        listRaidPartyInfo.ForEach(info => {
            // The lambda's parameter shadows the field, so this.listRaidPartyInfo is the lobby
            // list and listRaidPartyInfo is the server's list.
            RaidPartyInfo myInfo = this.listRaidPartyInfo.Find(myPartyInfo => myPartyInfo.userKey == info.userKey);
            if (myInfo == null)
            {
                string characterKeyStr = string.Empty;
                for (int i = 0; i < info.charInfos.Length; ++i)
                {
                    if (info.charInfos[i] != null)
                        characterKeyStr += (characterKeyStr == string.Empty) ? info.charInfos[i].Key.ToString() : "," + info.charInfos[i].Key.ToString();
                }
                characterKeys += (characterKeys == string.Empty) ? characterKeyStr : ";" + characterKeyStr;
				userKeys += (userKeys == string.Empty) ? info.userKey.ToString() + "," + info.gameDBServerID.ToString() : ";" + info.userKey.ToString() + "," + info.gameDBServerID.ToString();
                this.listRaidPartyInfo.Add(info);
				if( listRaidPartyInfo.Count >= 4 )
				{
					Debug.LogError("RAID 2 sibal!!");
				}
            }
        });
        ChangeState(State.START);
        NetworkManager.Instance.Call(OnNetworkCallback_GetCharactersSimpleInfo, "CharacterService.getCharactersSimpleInfo", Root.Instance.UserInfo.GetCurrentDeckInfo().GetDeckCharacterKeys());
        
        CharacterKeys = characterKeys;
        UserKeys = userKeys;
    }

    /// <summary>
    /// When the local user leaves or is removed, an alert that depends on the reason is shown and
    /// the lobby closes. Other users leaving after START are ignored. Before START the leaver is
    /// removed and the slots are redrawn.
    /// </summary>
    public void OnOutUser(int userKey, EChannelOutType outType)
    {
        if( userKey == Root.Instance.UserInfo.Key )
        {
            if( outType == EChannelOutType.Ban )
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_RAID_BAN", "CONFIRM", null);
            }
            else if( outType == EChannelOutType.Error )
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_RAID_OUT_ERROR", "CONFIRM", null);
            }
            ChangeState(State.CLOSE);
        }
        else if ( CurrentState >= State.START )
            return;
        else
        {
            int idx = 0;
            // Iterates over a copy because entries are removed from the list inside the loop. idx
            // counts positions in the copy, which match slot indexes.
            new List<RaidPartyInfo>(listRaidPartyInfo).ForEach(partyInfo => {
                if (userKey == partyInfo.userKey)
                {
                    // Index 0 is the master. The return ends only this lambda call, so the loop
                    // still goes on over the remaining entries.
                    if (idx == 0)
                    {
                        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_RAID_OUT_MASTER", "CONFIRM", OnMessageBoxCallback_Error);
                        return;
                    }

                    if (listInvitingUserNickName.Contains(partyInfo.nickName))
                    {
                        listInvitingUserNickName.Remove(partyInfo.nickName);
                        partyInfoSlots[idx].HideInvite();
                    }
                    listRaidPartyInfo.Remove(partyInfo);
                    RefreshPartyInfo();
                }
                ++idx;
            });
        }
    }

    /// <summary>
    /// Reply to SendGetOnlineAllies from OnNetworkCallback_GetAllies. It ends the loading shown
    /// there and opens the invite popup with the online keys.
    /// </summary>
    void OnOnlineAllyKeys(List<uint> allyKeys)
    {
        Root.Instance.CommonUIManager.HideServerLoading();
        popupInvite.Show(allyKeys);
    }

    /// <summary>
    /// Localization returns the key unchanged when it has no text, so an unknown error code shows
    /// the server's message instead. Either way the code name is passed as data so that
    /// OnMessageBoxCallback_Error can decide whether to close.
    /// </summary>
    public void OnError(int errorCode, string errorMessgae)
    {
        string localizeKey = ((Protocol.ErrorCode)errorCode).ToString();
        if (Localization.Localize(localizeKey) == localizeKey)
        {
            MessageBoxHelper.ShowMessageBox_OneButton(Localization.Localize("ALERT"), errorMessgae, Localization.Localize("CONFIRM"), OnMessageBoxCallback_Error, localizeKey);
        }
        else
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", localizeKey, "CONFIRM", OnMessageBoxCallback_Error, localizeKey);
        }
        if (CurrentState == State.INIT)
            Root.Instance.CommonUIManager.HideServerLoading();
    }

    void OnMessageBoxCallback_Error(int buttonIndex, string data)
    {
        // Missing or unknown data is read as ERROR_BATTLESERVER_OUT_OF_CHANNEL. The screen closes
        // in INIT, or for codes that sort at or below ERROR_BATTLESERVER_USER_AUTHORIZE in the enum.
        Protocol.ErrorCode errorCode = (Protocol.ErrorCode)(int)EnumHelper.EnumValue(typeof(Protocol.ErrorCode), data, "ERROR_BATTLESERVER_OUT_OF_CHANNEL");
        if (CurrentState == State.INIT || errorCode <= Protocol.ErrorCode.ERROR_BATTLESERVER_USER_AUTHORIZE)
            ChangeState(State.CLOSE);
    }

    /// <summary>
    /// Cancels matching on the battle server.
    /// </summary>
    void OnMessageBoxCallback_Matching(int buttonIndex, string data)
    {
        NetworkManager.BattleInterface.SendStopBattle();
    }

    /// <summary>
    /// Closing the search popup also cancels matching on the server.
    /// </summary>
    void OnClickCloseSearchRaidParty(GameObject go)
    {
        popupSearch.gameObject.SetActive(false);
        NetworkManager.BattleInterface.SendStopBattle();
    }

    /// <summary>
    /// Checks only slots from index 1, since slot 0 always belongs to the first member.
    /// </summary>
    public bool IsEmptySlot()
    {
        for (int i = 1; i < partyInfoSlots.Length; ++i )
        {
            if (partyInfoSlots[i].IsEmpty())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Refuses the user's own nickname and any name already reserved by a pending invite or a
    /// member.
    /// </summary>
    public bool CanInviteUser(string name)
    {
        if (listInvitingUserNickName.Contains(name) || Root.Instance.UserInfo.Nickname == name)
            return false;
        return true;
    }

    /// <summary>
    /// Puts the invite in the first empty slot from index 1 and reserves the name. It does nothing
    /// if the name is already reserved or no slot is empty.
    /// </summary>
    public void AddInviteSlot(uint userKey, string name)
    {
        for (int i = 1; i < partyInfoSlots.Length; ++i)
        {
            if (partyInfoSlots[i].IsEmpty() && !listInvitingUserNickName.Contains(name))
            {
                listInvitingUserNickName.Add(name);
                partyInfoSlots[i].ShowInvite(userKey, name);
                break;
            }
        }
    }

    /// <summary>
    /// Adds a member at most once per userKey, then redraws the slots. Its nickname is reserved so
    /// it cannot be invited again. For the local user, its own equipment is applied to each
    /// non-null character.
    /// </summary>
    public void AddRaidPartyInfo(int userKey, string nickName, CharInfo[] info, int gameDBServerID)
    {
        RaidPartyInfo raidPartyInfo = listRaidPartyInfo.Find(x => x.userKey == userKey);
        if (raidPartyInfo != null)
            return;

        RaidPartyInfo raidInfo = new RaidPartyInfo(userKey, nickName, info, gameDBServerID);
        listRaidPartyInfo.Add(raidInfo);
        if( listRaidPartyInfo.Count >= 4 ){
            foreach( RaidPartyInfo rpi in listRaidPartyInfo )
            {
                Debug.LogError(rpi.nickName);
            }
        }
        RefreshPartyInfo();

        if( ! listInvitingUserNickName.Contains(nickName) )
            listInvitingUserNickName.Add(nickName);

        if (userKey == Root.Instance.UserInfo.Key)
        {
            foreach (CharInfo charInfo in info)
            {
                if (charInfo != null)
                    charInfo.SettingMyCharacterEquipItems();
            }
        }
    }

    /// <summary>
    /// If the inventory is full, an alert is shown, one frame passes and the lobby closes.
    /// Otherwise the session is reset, a pending invitation's channel and dungeon are taken once,
    /// and the manager connection starts.
    /// </summary>
    IEnumerator OnState_INIT()
    {
        if( !Root.Instance.UserInfo.isEnoughItemInventory() )
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM", null );
            yield return null;
            ChangeState(State.CLOSE);
        }
        else
        {
            Init();
            if (GameDataManager.Instance.GetRaidInfo().isInvite)
            {
                ChannelID = GameDataManager.Instance.GetRaidInfo().inviteChannelID;
                DungeonID = GameDataManager.Instance.GetRaidInfo().inviteDungeonID;
                GameDataManager.Instance.GetRaidInfo().isInvite = false;
                isInvite = true;
            }
            listInvitingUserNickName.Clear();

            RefreshAll();
            Root.Instance.CommonUIManager.ShowServerLoding();
            NetworkManager.BattleInterface.ConnectToManager();
            // Waits with the loading indicator up until another state is chosen, normally READY
            // from OnEnterChannel or CLOSE from an error.
            while (IsNotChangedState)
                yield return null;
            Root.Instance.CommonUIManager.HideServerLoading();
        }
    }

    /// <summary>
    /// Runs the automatic challenge only when the option is active and an attempt is pending.
    /// Otherwise it just waits for the next state.
    /// </summary>
    IEnumerator OnState_READY()
    {
        if( AutomaticDef.Option.instance.raid.active && AutomaticDef.Option.instance.raid.attempt ) {
            // to send state
            yield return null;

            // When the bit with value 4 of the ignore mask is clear, every queued mission popup is
            // destroyed by walking the list from head through next, and the list is then emptied.
            if( (AutomaticDef.Option.instance.raid.ignore & 4) <= 0 && UIMissionPopup.head != null ) {
                // for noti instance complite raid
                while( UIMissionPopup.head != null ) {
                    UIMissionPopup ui = UIMissionPopup.head.GetComponent<UIMissionPopup>();
                    UIMissionPopup.head = ui.next;
                    GameObject.Destroy(ui.gameObject);
                }
                UIMissionPopup.head = null;
                UIMissionPopup.tail = null;
            }
            // Waits until the scene loading panel is hidden, then a further 0.2 seconds, before
            // pressing challenge.
            while( Root.Instance.CommonUIManager.sceneLoading.gameObject.activeSelf )
                yield return null;
            yield return new WaitForSeconds(0.2f); // wait for or not loading compliate

            // for attempt raid battle
            if( AutomaticDef.Option.instance.raid.attempt ) {
                // Presses challenge only when no mission popup is visible. The attempt flag is
                // cleared in either case, so each request is tried only once.
                if( !(UIMissionPopup.head != null && UIMissionPopup.head.activeSelf) ) {
                    GameObject btn = GetControlGameObject("btnChallenge", gameObject);
                    if( btn != null ) {
                        OnClickChallenge(btn);
                    }
                }
                AutomaticDef.Option.instance.raid.attempt = false;
            }
        }
        while (IsNotChangedState)
            yield return null;
    }

    IEnumerator OnState_START()
    {
        while( IsNotChangedState )
            yield return null;
    }

    /// <summary>
    /// Copies the dungeon, the channel and the party into the shared raid info before connecting.
    /// The party is stored by reference, and it is also added to listBeforeRaidPartyInfo, which
    /// OnEnterChannel uses to re-invite on a retry. OnConnectBattleServer follows on success.
    /// </summary>
    IEnumerator OnState_TRY_CONNECT_BATTLE_SERVER()
    {
        GameDataManager.Instance.GetRaidInfo().Init();
        GameDataManager.Instance.GetRaidInfo().dungeonID = DungeonID;
        GameDataManager.Instance.GetRaidInfo().mode = RaidInfo.Mode.Multi;
        GameDataManager.Instance.GetRaidInfo().channelID = ChannelID;
        GameDataManager.Instance.GetRaidInfo().listRaidPartyInfo = listRaidPartyInfo;
        GameDataManager.Instance.GetRaidInfo().listBeforeRaidPartyInfo.AddRange(listRaidPartyInfo);
        NetworkManager.BattleInterface.ConnectToBattleServer();

        while (IsNotChangedState)
            yield return null;
    }

    /// <summary>
    /// Leaves the manager and deactivates the object, which runs OnDisable and removes the
    /// handlers. The machine then ends after one frame.
    /// </summary>
    IEnumerator OnState_CLOSE()
    {
        UnityEngine.Debug.Log( "OnState_CLOSE " );
        NetworkManager.BattleInterface.DisconnectFromManager();
        this.gameObject.SetActive(false);
        yield return null;
        EndFSM();
    }

    /// <summary>
    /// Redraws the whole lobby. Only drops of the Material reward type are listed in the reward
    /// popup.
    /// </summary>
    void RefreshAll()
    {
        OnStopBattle();
        RefreshPartyInfo();
        RefreshBossInfo();
        OnRefreshChallengeBtnLabel();
        XSUIList invenUIList = GetControlComponent<XSUIList>("listInventory", popupRewardRaid);
        invenUIList.ClearItems();
        List<uint> rewardItemList = GameDropHelper.GetDropItemByDungeonID((uint)DungeonID);
        foreach (uint id in rewardItemList)
        {
            EBattleRewardType battleRewardType = GameHelper.GetBattleRewardTypeByID(id);

            if (battleRewardType == EBattleRewardType.Material)
            { 
                GameObject go = invenUIList.AddItem(id.ToString());
                go.SetActive(true);

                XSUIState uiState = go.GetComponent<XSUIState>();
                GameObject goItem = uiState.SetActive("Item");
                UIItemFrame itemFrame = goItem.GetComponent<UIItemFrame>();
                itemFrame.Setup(id, 0, UIItemFrame.EStateCurrent.Normal, true);
                continue;
            }
        }
        invenUIList.OnReposition();
        Debug.LogError("RefreshAll");
    }

    /// <summary>
    /// Hides every slot and then draws member n in slot n. Members beyond the last slot are logged
    /// and skipped. A non-master with fewer than 3 members also shows invite slots, with user key
    /// 0, for invited names that are not yet on screen.
    /// </summary>
    void RefreshPartyInfo()
    {
        for (int i = 0; i < partyInfoSlots.Length; ++i)
            partyInfoSlots[i].Hide();

        int count = 0;

        listRaidPartyInfo.ForEach(partyInfo => {
            if (partyInfoSlots.Length <= count)
            {
                Debug.LogError(listRaidPartyInfo.Count + ", " + partyInfo.nickName + " partyInfoSlots.Length  : " + partyInfoSlots.Length + "count : " + count);
                return;
            }
            partyInfoSlots[count++].Show(partyInfo);
        });

        if (isMaster == false && listRaidPartyInfo.Count < 3)
        {
            GameDataManager.Instance.GetRaidInfo().listInvitedNickNames.ForEach(nickName => {
                bool isExistNickName = false;
                for (int i = 1; i < partyInfoSlots.Length; ++i)
                {
                    if (partyInfoSlots[i].labelNickName.text.Equals(nickName))
                    {
                        isExistNickName = true;
                        break;
                    }
                }

                if( !isExistNickName )
                    AddInviteSlot(0, nickName);
            });
        }
    }

    /// <summary>
    /// Sets a looping idle animation on the boss preview and picks its skin. The first of NONE,
    /// EASY, NORMAL and HARD found in the actor's enum id gives an index from 0 to 3. The first
    /// skin whose name contains that digit is then chosen; for example, an id containing HARD picks
    /// the first skin with "3" in its name.
    /// </summary>
    void InitializeAtLoadRaidMonster(DataActor data, GameObject go)
    {
        SkeletonAnimation animation = go.GetComponentInChildren<SkeletonAnimation>();
        if (animation != null)
        {
            animation.AnimationName = "IdleAlpha";
            animation.loop = true;

            #region [Initialize Skin] UI Character 의 Skin 같은 경우는 defautSkin의 이름을 따라간다고 보면 됨(defaultSkin 이름이 바뀌어 있는 경우도 있음 ^^;)
            if (animation.skeleton != null && animation.skeleton.Data != null)
            {
                List<Spine.Skin> listSkin = animation.skeleton.Data.Skins;
                if (listSkin != null)
                {
                    // 캐릭터들의 BGSK Monster는 NONE이라는 키값이 붙는다. 
                    string dataKey = DataActor.GetEnumIDByID(data.GetID());
                    string[] skinKeyArray = { "NONE", "EASY", "NORMAL", "HARD" };

                    for (int i = 0, icnt = skinKeyArray.Length; i < icnt; ++i)
                    {
                        if (dataKey.Contains(skinKeyArray[i]))
                        {
                            for (int k = 0, kcnt = listSkin.Count; k < kcnt; ++k)
                            {
                                if (listSkin[k].Name.Contains(i.ToString()))
                                {
                                    animation.initialSkinName = listSkin[k].Name;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            #endregion

            // Rebuilds the Spine skeleton so that the initialSkinName chosen above takes effect.
            animation.Reset();

            // Uses the scale of the child named after the prefab under "Scale" next to the boss
            // slot, and (0.2, 0.2, 1) when there is none.
            GameObject goScale = GetControlGameObject("Scale", goBossSlot.transform.parent.gameObject);
            string prefarbName = data.GetPREFAB_NAME();
            if( goScale != null )
                goScale = GetControlGameObject(prefarbName, goScale);
            go.transform.localScale = ((goScale != null) ? goScale.transform.localScale : new Vector3(0.2f, 0.2f, 1.0f));
        }
    }

    /// <summary>
    /// With no dungeon id or no dungeon data, the cost, the texts and the boss model are cleared.
    /// Otherwise they show the dungeon's stamina cost and its boss, loaded from an asset bundle or
    /// created directly.
    /// </summary>
    void RefreshBossInfo()
    {
        DataDungeon dungeonData;
        if( DungeonID == 0 || (dungeonData = DataDungeon.GetByID((uint)DungeonID)) == null )
        {
            labelCost.text = "0";
            labelBossDesc.text = string.Empty;
            labelBossName.text = string.Empty;
            GameObjectHelper.DestroyAllChild(goBossSlot);
            return;
        }

        labelCost.text = dungeonData.GetCOST_STAMINA().ToString();
        DataActor bossData = dungeonData.GetDUNGEON_BOSS_MONSTER_ID();

        if (bossData != null)
        {
            GameObjectHelper.DestroyAllChild(goBossSlot);
            actor = bossData;
            labelBossDesc.text = actor.GetDESC();
            labelBossName.text = actor.GetNAME();

            #region [Select Case] 에셋번들인지 아닌지 여부
            if(Root.Instance.buildSettings.useAssetBundle)
            {
                GameObject uiLoading = GetControlGameObject("Loading", goBossSlot.transform.parent.gameObject);
                if (uiLoading != null)
                {
                    uiLoading.SetActive(true);
                }

                // Path example: "Prefab/Character/<race name>/<prefab name>".
                string path =
                    "Prefab/Character/" +
                    ((ERace)(int)actor.GetRACE()).ToString() +
                    "/" +
                    actor.GetPREFAB_NAME();

                ResourceHelper.LoadAsync(
                    path,
                    typeof(GameObject),
                    (asset, data) =>
                {
                    if (asset != null && data != null)
                    {
                        // The request carries the actor id as data. A load that finishes after the
                        // boss has changed no longer matches the current actor and is dropped, so
                        // only the latest boss is instantiated.
                        if (actor != null && actor.GetID() == (uint)data)
						{
							GameObject go = UnityEngine.Object.Instantiate(asset) as GameObject;
                            if (go != null)
                            {
                                go.name = actor.GetPREFAB_NAME();
                                go.transform.parent = goBossSlot.transform;
                                go.transform.localScale = Vector3.one;
                                go.transform.localPosition = Vector3.zero;
                                go.transform.localRotation = Quaternion.identity;

                                GameObjectHelper.ChangeLayersRecursively(go, LayerMask.LayerToName(gameObject.layer));

                                InitializeAtLoadRaidMonster(actor, go);

                                if (uiLoading != null)
                                {
                                    uiLoading.SetActive(false);
                                }
                            }
                        }
                    }
                },
                    actor.GetID(),
                    gameObject);
            }
            else
            {
				GameObject boss = FactoryHelper.CreateCharacter(actor.GetID(), goBossSlot, false, false);
				if (boss != null)
				{
					GameObjectHelper.ChangeLayersRecursively(boss, LayerMask.LayerToName(gameObject.layer));
					InitializeAtLoadRaidMonster(actor, boss);
				}
			}
			#endregion
        }        
    }

    /// <summary>
    /// Only the master can start. It checks stamina against the dungeon cost and refuses while any
    /// invite is pending. The server then answers through OnStartBattle.
    /// </summary>
    void OnClickChallenge(GameObject obj)
    {
        if (!isMaster)
        {
            Debug.LogError("listRaidPartyInfo.Count : " + listRaidPartyInfo.Count);
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_BATTLESERVER_ONLY_MASTER", "CONFIRM");
            return;
        }

        DataDungeon dungeonData = DataDungeon.GetByID((uint)DungeonID);
        if (Root.Instance.UserInfo.Stamina < dungeonData.GetCOST_STAMINA())
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge);
            return;
        }

        for (int i = 1; i < partyInfoSlots.Length; ++i)
        {
            if (partyInfoSlots[i].IsInviting())
            {
                MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_START_RAID_INVITED", "CONFIRM");
                return;
            }
        }
        NetworkManager.BattleInterface.SendStartBattle();
        AutomaticDef.Option.instance.raid.attempt = false;
    }

    /// <summary>
    /// Same master and stamina checks as challenge, plus a free slot. It then loads the ally list,
    /// and OnNetworkCallback_GetAllies continues from there.
    /// </summary>
    void OnClickInvite(GameObject obj)
    {
        if (!isMaster)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_BATTLESERVER_ONLY_MASTER", "CONFIRM");
            return;
        }

        DataDungeon dungeonData = DataDungeon.GetByID((uint)DungeonID);
        if (Root.Instance.UserInfo.Stamina < dungeonData.GetCOST_STAMINA())
        {
            MessageBoxHelper.ShowMessageBoxKey_TwoButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge);
            return;
        }

        if (!IsEmptySlot())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_FULL", "CONFIRM");
            return;
        }
        NetworkManager.Instance.Call(OnNetworkCallback_GetAllies, "AllyService.getAlliesOnlyAlly");
    }

    /// <summary>
    /// Asks the server to remove the local user. OnOutUser with the user's own key then closes the
    /// lobby.
    /// </summary>
    void OnClickBack()
    {
        NetworkManager.BattleInterface.SendOutUser(Root.Instance.UserInfo.Key);
    }

    /// <summary>
    /// The slot index comes from the object name, for example "Party2" gives 2. Slot 0 and
    /// non-masters are ignored. The index is passed as text to the confirm callbacks.
    /// </summary>
    void OnClickPartySlot(GameObject go)
    {
        int idx = int.Parse(go.name.Replace("Party", string.Empty));

        if (idx == 0 || !isMaster)
            return;
        if (partyInfoSlots[idx].IsEmpty())
            return;
        if (partyInfoSlots[idx].IsInviting())
            MessageBoxHelper.ShowMessageBox_TwoButton(Localization.Localize("ALERT"), string.Format(Localization.Localize("MSG_INVITE_CANCEL"), partyInfoSlots[idx].labelNickName.text),
                Localization.Localize("NO"), Localization.Localize("YES"), OnMessageBoxCallback_CancelInvite, idx.ToString());
        else if (partyInfoSlots[idx].IsExistUser())
            MessageBoxHelper.ShowMessageBox_TwoButton(Localization.Localize("ALERT"), string.Format(Localization.Localize("MSG_OUTUSER"), partyInfoSlots[idx].labelNickName.text),
                Localization.Localize("NO"), Localization.Localize("YES"), OnMessageBoxCallback_OutUser, idx.ToString());
    }

    /// <summary>
    /// Button 1 is YES, since the buttons are given as NO then YES. The invitation is withdrawn by
    /// sending it again with dungeon 0, and the name and slot are freed.
    /// </summary>
    void OnMessageBoxCallback_CancelInvite(int buttonIndex, string data)
    {
        int idx = int.Parse(data);
        if (buttonIndex == 1)
        {
			NetworkManager.ChatInterface.SendInviteUser(partyInfoSlots[idx].PartyUserKey, partyInfoSlots[idx].labelNickName.text, 0, ChannelID);
            listInvitingUserNickName.Remove(partyInfoSlots[idx].labelNickName.text);
            partyInfoSlots[idx].HideInvite();
        }
    }

    /// <summary>
    /// Button 1 is YES: the server is asked to remove the user in that slot, and OnOutUser then
    /// updates the list.
    /// </summary>
    void OnMessageBoxCallback_OutUser(int buttonIndex, string data)
    {
        int idx = int.Parse(data);
        if (buttonIndex == 1)
            NetworkManager.BattleInterface.SendOutUser(partyInfoSlots[idx].PartyUserKey);
    }

    /// <summary>
    /// For each character in the reply, finds members with the same userKey, or whose nickname
    /// contains "**battleBot". It gives them that user's nation skills and updates the character
    /// with the matching key along with its equipment. equipItems must be present whenever a
    /// character matches.
    /// </summary>
    void SettingRaidPartyCharacterInfos(ArrayList characters, ArrayList equipItems, ArrayList nationSkills)
    {
        if (characters == null)
            return;

        for (int i = 0; i < characters.Count; ++i)
        {
            Hashtable character = (Hashtable)characters[i];
            uint characterID = uint.Parse((string)character["characterID"]);
            uint characterKey = uint.Parse((string)character["characterKey"]);
            uint userKey = uint.Parse((string)character["userKey"]);

            listRaidPartyInfo.ForEach(partyInfo =>
            {
                if (userKey == partyInfo.userKey || partyInfo.nickName.Contains("**battleBot"))
                {
                    if (nationSkills != null)
                    {
                        for (int j = 0; j < nationSkills.Count; j++)
                        {
                            Hashtable nationSkill = (Hashtable)nationSkills[j];
                            if (int.Parse((string)nationSkill["userKey"]) == userKey)
                                partyInfo.NationSkill = nationSkill;
                        }
                    }

                    for (int j = 0; j < partyInfo.charInfos.Length; ++j)
                    {
                        if (partyInfo.charInfos[j] == null || partyInfo.charInfos[j].Key != characterKey)
                            continue;

                        GameHelper.SetCharInfoByHashtable(partyInfo.charInfos[j], character);

                        for (int k = 0; k < equipItems.Count; ++k)
                        {
                            Hashtable equipItem = (Hashtable)equipItems[k];
                            if (uint.Parse((string)equipItem["characterKey"]) != characterKey)
                                continue;

                            partyInfo.charInfos[j].SetEquipItem(equipItem);
                        }
                        break;
                    }
                }
            });
        }
    }

    void OnClickViewReward( GameObject go )
    {
        popupRewardRaid.SetActive(!popupRewardRaid.activeSelf);
    }

    void OnCloseReward( GameObject go )
    {
        popupRewardRaid.SetActive( false );
    }

    void OnCheckAutomaticChallenge( UICheckbox checkbox ) {
        AutomaticDef.Option.instance.raid.active = checkbox.isChecked;
    }
    void OnClickAutomaticOption( GameObject go ) {
        UIWindowManager.Instance.OnShowUIWindow("AutomaticOption");
    }

    /// <summary>
    /// nationSkills arrives either as one table or as a list of tables, so it is wrapped into a
    /// list before use.
    /// </summary>
    void OnNetworkCallback_GetRaidCharacterInfos(Hashtable data)
    {
        ArrayList nationSkillArray = null;
        if( data["nationSkills"] is Hashtable )
        {
            nationSkillArray = new ArrayList();
            nationSkillArray.Add((Hashtable)data["nationSkills"]);
        }
        else nationSkillArray = (ArrayList)data["nationSkills"];
        SettingRaidPartyCharacterInfos((ArrayList)data["characters"], (ArrayList)data["equipItems"], nationSkillArray);
        // In INIT the local user is added and READY follows. Otherwise the local user is added
        // only when the lobby was opened by invitation, and the slots are redrawn.
        if( CurrentState == State.INIT )
        {
            AddRaidPartyInfo((int)Root.Instance.UserInfo.Key, Root.Instance.UserInfo.Nickname, Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos(), Root.Instance.UserInfo.GameDBServerID);
            ChangeState(State.READY);
        }
        else {
            if (isInvite)
            {
                AddRaidPartyInfo((int)Root.Instance.UserInfo.Key, Root.Instance.UserInfo.Nickname, Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfos(), Root.Instance.UserInfo.GameDBServerID);
                isInvite = false;
            }
            RefreshPartyInfo();
        }
    }

    /// <summary>
    /// Second step of starting: store the deck's simple info, then call enterRaid with the keys
    /// saved in OnStartBattle.
    /// </summary>
    void OnNetworkCallback_GetCharactersSimpleInfo(Hashtable data)
    {
        Root.Instance.UserInfo.GetCurrentDeckInfo().SetCharactersSimpleInfo(data);
        NetworkManager.Instance.CallWithoutProgressUI(OnNetworkCallback_EnterRaid, "RaidService.enterRaid", ChannelID, DungeonID, CharacterKeys, UserKeys);
    }

    /// <summary>
    /// Last step before the battle server: apply the party data and the remaining stamina, arm the
    /// stamina push when enabled, and refresh the top menu. Then move to TRY_CONNECT_BATTLE_SERVER.
    /// </summary>
    void OnNetworkCallback_EnterRaid(Hashtable data)
    {
        ArrayList nationSkillArray = null;
        if( data["nationSkills"] is Hashtable )
        {
            nationSkillArray = new ArrayList();
            nationSkillArray.Add((Hashtable)data["nationSkills"]);
        }
        else nationSkillArray = (ArrayList)data["nationSkills"];
    	SettingRaidPartyCharacterInfos((ArrayList)data["characters"], (ArrayList)data["equipItems"], nationSkillArray);
        // restStamina is read as a long and narrowed to int.
        Root.Instance.UserInfo.Stamina = (int)(long)data["restStamina"];

        // local push
        if(SettingPrefs.Instance.LocalPushAlarm)
            LocalPush.GetInstance().RechargedStaminaPushOn();

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        ChangeState(State.TRY_CONNECT_BATTLE_SERVER);
        Messenger.Broadcast("OnHideRaidInvite", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Reloads the ally list and keeps only allies that CanInviteUser allows. It then asks for
    /// their online status, and shows loading only if that request was sent, since OnOnlineAllyKeys
    /// hides it. With no allies the popup opens with null.
    /// </summary>
    void OnNetworkCallback_GetAllies(Hashtable result)
    {
        Root.Instance.UserInfo.ClearAllyInfo();
        Root.Instance.UserInfo.SettingAllies((ArrayList)result["allies"]);

        if (Root.Instance.UserInfo.GetMyAllyKeys().Count > 0)
        {
            Dictionary<uint, AllyInfo> myAllyListInfo = Root.Instance.UserInfo.GetMyAllyList();

            List<uint> listAllyKeys = new List<uint>();
            foreach (KeyValuePair<uint, AllyInfo> entry in myAllyListInfo)
            {
                if( CanInviteUser(entry.Value.Nickname) )
                    listAllyKeys.Add(entry.Key);
            }

            if (NetworkManager.ChatInterface.SendGetOnlineAllies(listAllyKeys))
                Root.Instance.CommonUIManager.ShowServerLoding();
        }
        else
        {
            popupInvite.Show(null);
        }
    }
}
