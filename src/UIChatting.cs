/*
 * Runs a three-tab chat window (channel, raid, guild), keeping a backing list of ChatData for each
 * tab beside the XSUIList control that displays it. Incoming messages enter through
 * AddChattingMessage, which picks the tab by message type, trims the oldest entry, stamps a
 * per-tab sequence number and passes the data to AddChatData to build the row. That number becomes
 * the row's object name, which is how OnClickID and OnClickMessage map a tapped row back to its
 * ChatData. Outgoing text goes through CheckMsg to the server chosen by the static chatType, which
 * the tab handlers set and OnEnable reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class UIChatting : UIManager
{
    private const int MAX_CHATTING_LINE = 300;

    /// <summary>
    /// Static, so numbering continues across every instance and every enable, and nothing here
    /// resets it; row names therefore stay unique within a tab. Each counter is pre-incremented, so
    /// the first message of a tab gets 1.
    /// </summary>
    private static uint channelChattingCount;
    private static uint raidChattingCount;
    private static uint guildChattingCount;

    /// <summary>
    /// Backing data for each tab, kept in the same order as the rows of the matching XSUIList so
    /// that a row's name can be looked up here.
    /// </summary>
    private List<ChatData> ChannelChattingList = new List<ChatData>();
    private List<ChatData> RaidChattingList = new List<ChatData>();
    private List<ChatData> GuildChattingList = new List<ChatData>();

    /// <summary>
    /// Static, so the last tab chosen survives the window being disabled and re-enabled.
    /// </summary>
    static EChatType chatType;

    /// <summary>
    /// Stays -1 until ChangeChannel stores a channel; OnEnable only rewrites the channel labels
    /// when this is above 0.
    /// </summary>
    static public int currentChannel = -1;

    public XSUIList channelChatList;
    public XSUIList raidChatList;
    public XSUIList guildChatList;

    public UIInput channelChatInput;
    public UIInput raidChatInput;
    public UIInput channelInput;
    public UIInput guildChatInput;

    public UIDraggablePanel draggablePanelChannel;
    public UIDraggablePanel draggablePanelRaid;
    public UIDraggablePanel draggablePanelGuild;

    public XSUIState uiState;

    public UILabel labelNotice;

    public struct ChatData
    {
        /// <summary>
        /// Sender's user key; 0 marks a system line, whose name label AddChatData hides.
        /// </summary>
        public uint key;
        public uint itemCode;
        /// <summary>
        /// Read as "rank|name": AddChatData shows the part after '|' and parses the part before it
        /// as the rank icon number.
        /// </summary>
        public string nick;
        public string message;
        /// <summary>
        /// Stays 0 until AddChattingMessage assigns the tab's next sequence number.
        /// </summary>
        public uint chattingCount;
        public Protocol.ChatMessageType type;
        /// <summary>
        /// When false, AddChatData skips the one-line broadcast for this message.
        /// </summary>
        public bool isShowOneLine;

        public bool isMyGachaMessage
        {
            get 
            {
                // True only for the local user's own gacha, combine, upgrade or gacha-item
                // announcements, and false while UserInfo is not loaded; AddChatData uses it to
                // keep these out of the one-line broadcast.
                return Root.Instance.UserInfo != null && key == Root.Instance.UserInfo.Key &&
                    (type == Protocol.ChatMessageType.GachaCharacter || type == Protocol.ChatMessageType.CombineCharacter ||
                    type == Protocol.ChatMessageType.UpgradeCharacter || type == Protocol.ChatMessageType.GachaItem);
            }
        }

        public ChatData(uint key = 0, uint itemCode = 0, string nick = "", string message = "", Protocol.ChatMessageType type = Protocol.ChatMessageType.Normal, bool isShowOneLine = true)
        {
            this.key = key;
            this.nick = nick;
            this.message = message;
            this.type = type;
            this.itemCode = itemCode;
            this.chattingCount = 0;
            this.isShowOneLine = isShowOneLine;
        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    private void OnEnable()
    {
        channelChatInput.text = string.Empty;
        raidChatInput.text = string.Empty;
        guildChatInput.text = string.Empty;
        channelInput.text = string.Empty;

        // Reopens the tab stored in chatType, falling back to the channel tab for any other value,
        // after emptying all four input fields.
        if(chatType == EChatType.Normal)
        {
            uiState.SetActive("ChannelChatting");
        }
        else if(chatType == EChatType.Raid)
        {
            uiState.SetActive("RaidChatting");
        }
        else if (chatType == EChatType.Guild)
        {
            uiState.SetActive("GuildChatting");
        }
        else
        {
            uiState.SetActive("ChannelChatting");
        }

        // Only the active tab's list is flagged to reposition; its callback runs after layout,
        // resetting the draggable panel and clamping it to its bounds so the view returns to its
        // start.
        if (channelChatList && uiState.GetActive().name.Equals("ChannelChatting"))
        {
            channelChatList.repositionOnLateUpdate = true;
            channelChatList.repositionCallback = delegate()
            {
                draggablePanelChannel.ResetPosition();
                draggablePanelChannel.RestrictWithinBounds(false);
            };
        }

        if (raidChatList && uiState.GetActive().name.Equals("RaidChatting"))
        {
            raidChatList.repositionOnLateUpdate = true;
            raidChatList.repositionCallback = delegate()
            {
                draggablePanelRaid.ResetPosition();
                draggablePanelRaid.RestrictWithinBounds(false);
            };
        }

        if (guildChatList && uiState.GetActive().name.Equals("GuildChatting"))
        {
            guildChatList.repositionOnLateUpdate = true;
            guildChatList.repositionCallback = delegate()
            {
                draggablePanelGuild.ResetPosition();
                draggablePanelGuild.RestrictWithinBounds(false);
            };
        }

        // The localized formats receive the stored channel, so channel 3 is written into both the
        // title label and the tab caption.
        if (currentChannel > 0)
        {
            UILabel label = transform.FindChild("State/ChannelChatting/labelChannel").GetComponent<UILabel>();
            label.text = string.Format(Localization.Localize("UI_LABEL_CHAT_TITLE"), currentChannel);

            label = transform.FindChild("Tab/btnChannel/ScaleFactor/labelName").GetComponent<UILabel>();
            label.text = string.Format(Localization.Localize("UI_LABEL_CHAT_CHANNEL"), currentChannel);
        }
    }

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    void ClearChatMessage()
    {
        // Only the backing lists are emptied; rows already in the XSUIList controls stay.
        ChannelChattingList.Clear();
        RaidChattingList.Clear();
        GuildChattingList.Clear();
    }

    void OnClickRaid(GameObject go)
    {
        // Each tab handler activates its state, flags its list for reposition and records the tab
        // in chatType, which decides where OnSendClick sends.
        uiState.SetActive("RaidChatting");

        raidChatList.repositionOnLateUpdate = true;
        raidChatList.repositionCallback = delegate()
        {
            draggablePanelRaid.ResetPosition();
            draggablePanelRaid.RestrictWithinBounds(false);
        };

        chatType = EChatType.Raid;
    }

    void OnClickGuild(GameObject go)
    {
        uiState.SetActive("GuildChatting");

        guildChatList.repositionOnLateUpdate = true;
        guildChatList.repositionCallback = delegate()
        {
            draggablePanelGuild.ResetPosition();
            draggablePanelGuild.RestrictWithinBounds(false);
        };

        chatType = EChatType.Guild;

        // The guild key is fetched again each time the guild tab opens; the reply arrives later,
        // so OnSendClick sees the previous GuildKey until then.
        NetworkManager.Instance.CallNoRetry((System.Collections.Hashtable result) =>
        {
            // The number arrives boxed as a long in the Hashtable, and unboxing needs the exact
            // type, so it is unboxed to long before narrowing to int.
            Root.Instance.UserInfo.GuildKey = (int)(long)result["guildKey"];
        }, "GuildService.getGuildKey");
    }

    void OnClickChannel(GameObject go)
    {
        uiState.SetActive("ChannelChatting");

        channelChatList.repositionOnLateUpdate = true;
        channelChatList.repositionCallback = delegate()
        {
            draggablePanelChannel.ResetPosition();
            draggablePanelChannel.RestrictWithinBounds(false);
        };

        chatType = EChatType.Normal;
    }

    void OnSubmitMessage(string inputString)
    {
        // 필터 사용해서 '욕'언어 거름.
        string text = Root.Instance.FilterChat(inputString);
        // OnSendClick checks the active tab's input field for emptiness, not this filtered string.
        OnSendClick(text);
    }

    void OnSubmitChannel(string inputString)
    {
        // Reads the channel field directly and clears it before validating, so a rejected entry
        // also empties the field.
        int channelNo = 0;
        bool res = int.TryParse(channelInput.text, out channelNo);
        channelInput.text = string.Empty;

        int maxChannelCount = NetworkManager.ChatInterface.MaxChannelCount;
        // Accepts only 1 to MaxChannelCount; with a maximum of 10, input of 0, 11 or letters shows
        // the error box and sends nothing.
        if (!res || channelNo < 1 || channelNo > maxChannelCount)
        {
            MessageBoxHelper.ShowMessageBox_OneButton(
                Localization.Localize("ALERT"),
                string.Format(Localization.Localize("ERROR_CHATSERVER_WRONG_CHANNELNO"), maxChannelCount),
                Localization.Localize("CONFIRM"),
                null);
            return;
        }

        // A false return is shown in the chat as a disconnection notice.
        bool ret = NetworkManager.ChatInterface.SendChangeChannel(channelNo);
        if (!ret)
            AddChattingNotice(Localization.Localize("ERROR_CHATSERVER_DISCONNECTED"), Protocol.ChatMessageType.Notice);
    }

    string CheckMsg(string msg)
    {
        string str = msg;
        // Strips trailing newline characters, then every typed backslash-n pair, so "hi", a
        // backslash-n pair, "there" and a final newline come back as "hithere".
        str = str.TrimEnd(new char[] { '\n' });
        string[] deleteToken = new string[] { "\\n" };
        for (int pos = 0; pos < deleteToken.Length; pos++)
        {
            str = str.Replace(deleteToken[pos], string.Empty);
        }
        
        return str;
    }

    void OnSendClick(string text)
    {
        UIInput input = null;
        // Uses the input field of the active tab, or the channel input for any other state, and
        // does nothing when that field is empty.
        if (uiState.GetActive().name.Equals("ChannelChatting"))
        {
            input = channelChatInput;
        }
        else if (uiState.GetActive().name.Equals("RaidChatting"))
        {
            input = raidChatInput;
        }
        else if (uiState.GetActive().name.Equals("GuildChatting"))
        {
            input = guildChatInput;
        }
        else
        {
            input = channelChatInput;
        }

        if (string.IsNullOrEmpty(input.text))
        {
            return;
        }

        string message = CheckMsg(text);
        // 닉네임 뺀 나머지

        string nick = "nick";
        if (Root.Instance != null)
        {
            nick = Root.Instance.UserInfo.Nickname;
        }

        bool ret = true;
        Protocol.ChatMessageType type = Protocol.ChatMessageType.Normal;
        // Channel chat goes to the chat server, raid chat to the battle server, and guild chat to
        // the chat server tagged as Guild. The type only decides which tab shows a failure notice:
        // RaidNotice lands in the raid tab and GuildNotice in the guild tab.
        if (chatType == EChatType.Normal)
        {
            ret = NetworkManager.ChatInterface.SendMessage(message);
        }
        else if (chatType == EChatType.Raid)
        {
            type = Protocol.ChatMessageType.RaidNotice;
            ret = NetworkManager.BattleInterface.SendMessage(message);
        }
        else if (chatType == EChatType.Guild)
        {
            type = Protocol.ChatMessageType.GuildNotice;
            // Without a guild the message is not sent and a notice goes to the guild tab; ret
            // stays true, so no disconnection notice follows.
            if (Root.Instance.UserInfo.GuildKey > 0)
                ret = NetworkManager.ChatInterface.SendMessage(message, Protocol.ChatMessageType.Guild);
            else
                AddChattingNotice(Localization.Localize("ERROR_MSG_GUILDCHAT_NOTJOIN_GUILD"), Protocol.ChatMessageType.GuildNotice);
        }
        else
        {
            ret = NetworkManager.ChatInterface.SendMessage(message);
        }

        if (!ret)
            AddChattingNotice(Localization.Localize(chatType == EChatType.Raid ? "ERROR_BATTLESERVER_DISCONNECTED" : "ERROR_CHATSERVER_DISCONNECTED"), type);
        // The input is cleared on every path that got past the empty check, including failed
        // sends.
        input.text = string.Empty;
    }

    public void AddChattingNotice(string message, Protocol.ChatMessageType type = Protocol.ChatMessageType.Notice)
    {
        // Notices carry key 0 and an empty nick, so AddChatData hides the name label, and the
        // empty nick fails to parse, giving the icon Rank_00.
        AddChattingMessage(new ChatData(0, 0, string.Empty, message, type, true));
    }

    public void AddChattingGachaCharacter(uint key, uint itemCode, string nickName)
    {
    }

    public void ChangeChannel(int channelNo)
    {
        // Returns without changes when the channel list is not assigned. Otherwise it updates the
        // title and tab labels, posts an entry notice to the channel tab and records the channel
        // so OnEnable can restore the labels.
        if (channelChatList == null)
        {
            return;
        }

        UILabel label = transform.FindChild("State/ChannelChatting/labelChannel").GetComponent<UILabel>();
        label.text = string.Format(Localization.Localize("UI_LABEL_CHAT_TITLE"), channelNo);

        label = transform.FindChild("Tab/btnChannel/ScaleFactor/labelName").GetComponent<UILabel>();
        label.text = string.Format(Localization.Localize("UI_LABEL_CHAT_CHANNEL"), channelNo);

        AddChattingNotice(string.Format(Localization.Localize("MSG_CHAT_ENTERCHANNEL"), channelNo), Protocol.ChatMessageType.Notice);

        currentChannel = channelNo;
    }

    public void GetNextArenaRankUpdateDateTime()
    {
        NetworkManager.ChatInterface.SendGetNextArenaRankUpdateDateTime();
    }

    public void AddChattingMessage(ChatData data)
    {
        // Raid types go to the raid tab; player, gacha, combine and upgrade messages go to the
        // channel tab; guild types go to the guild tab. Any other type, such as Notice or
        // GachaItem, goes into no backing list and keeps chattingCount 0, though AddChatData still
        // shows it in the channel list.
        if (data.type == Protocol.ChatMessageType.Raid || data.type == Protocol.ChatMessageType.RaidNotice)
        {
            // Trimming starts once the control holds more than 30 rows: at 31 rows the oldest row
            // and the oldest data entry are dropped, and the new message brings the count back to
            // 31.
            if (raidChatList.GetItemCount() > 30)
            {
                RaidChattingList.RemoveAt(0);
                raidChatList.RemoveItem(0);
            }
            // Pre-increment gives the new row the tab's next number, for example 42 after 41;
            // AddChatData uses it as the row's name.
            data.chattingCount = ++raidChattingCount;
            RaidChattingList.Add(data);
        }
        else if (data.type == Protocol.ChatMessageType.Normal || data.type == Protocol.ChatMessageType.GachaCharacter || data.type == Protocol.ChatMessageType.CombineCharacter || data.type == Protocol.ChatMessageType.UpgradeCharacter)
        {
            if (channelChatList.GetItemCount() > 30)
            {
                ChannelChattingList.RemoveAt(0);
                channelChatList.RemoveItem(0);
            }
            data.chattingCount = ++channelChattingCount;
            ChannelChattingList.Add(data);
        }
        else if (data.type == Protocol.ChatMessageType.Guild || data.type == Protocol.ChatMessageType.GuildNotice)
        {
            if (guildChatList.GetItemCount() > 30)
            {
                GuildChattingList.RemoveAt(0);
                guildChatList.RemoveItem(0);
            }
            data.chattingCount = ++guildChattingCount;
            GuildChattingList.Add(data);
        }
        AddChatData(data);
    }

    public void AddNoticeChattingMessage(ChatData data)
    {
        // Shows only the message text in the separate notice label; the data is added to no tab.
        labelNotice.gameObject.SetActive(true);
        labelNotice.text = data.message;
    }

    public void RemoveAllChattingItem()
    {
        // Clears the backing lists only; rows already created in the XSUIList controls stay.
        ChannelChattingList.Clear();
        RaidChattingList.Clear();
        GuildChattingList.Clear();
    }

    void AddChatData(ChatData data)
    {
        // Notice types fall through to the channel list here, while RaidNotice and GuildNotice
        // go to the raid or guild list that also holds their data.
        XSUIList uiList = channelChatList;
        // Builds one row in the list chosen by type and fills its name, message and rank icon. It
        // then sizes the row's tap colliders, flags the active tab for reposition and broadcasts
        // the line for the one-line display.
        if (data.type == Protocol.ChatMessageType.Raid || data.type == Protocol.ChatMessageType.RaidNotice)
        {
            uiList = raidChatList;
        }
        else if (data.type == Protocol.ChatMessageType.Guild || data.type == Protocol.ChatMessageType.GuildNotice)
        {
            uiList = guildChatList;
        }

        int cnt = uiList.GetItemCount();
        // The row is named with its sequence number, which the click handlers compare against
        // chattingCount to find the data.
        GameObject item = uiList.AddItem(data.chattingCount.ToString(), gameObject);

        UIFilledSprite iconRank = GetControlComponent<UIFilledSprite>("IconRank", item);
        UILabel labelID = GetControlComponent<UILabel>("labelID", item);
        UILabel labelMessage = GetControlComponent<UILabel>("labelMessage", item);

        if (data.type == Protocol.ChatMessageType.Normal || data.type == Protocol.ChatMessageType.Raid || data.type == Protocol.ChatMessageType.Guild)
        {
            // Player text disables colour codes so users cannot inject markup; system types
            // keep them.
            labelMessage.supportEncoding = false;
        }
        else
        {
            labelMessage.supportEncoding = true;
        }

        // The nick is split on '|': "12|Tom" shows Tom with icon Rank_12, while a plain "Tom"
        // shows Tom and, failing to parse, gives Rank_00. D2 pads single digits, so rank 5 gives
        // Rank_05.
        string[] nicks = data.nick.Split('|');
        labelID.text = (nicks.Length > 1 ? nicks[1] : nicks[0]);
        labelMessage.text = data.message;

        iconRank.transform.gameObject.SetActive(true);
        int tmpRank = 0;
        if (!int.TryParse(nicks[0], out tmpRank))
        {
            tmpRank = 0;
        }

        int rank = tmpRank;
        iconRank.spriteName = "Rank_" + rank.ToString("D2");

        // A zero key marks a system line; the name label is scaled to zero so that it takes no
        // visible space.
        if(data.key == 0u)
        {
            labelID.transform.localScale = Vector3.zero;
        }
        else
        {
            // Player rows append a separator and size the name collider to the label's rendered
            // size, so the tap area matches the text.
            if(data.type == Protocol.ChatMessageType.Normal
                || data.type == Protocol.ChatMessageType.Raid || data.type == Protocol.ChatMessageType.Guild)
            {
                labelID.text += " : ";
                BoxCollider box = labelID.gameObject.GetComponent<BoxCollider>();
                box.size = new Vector3(labelID.relativeSize.x, labelID.relativeSize.y, 1f);
            }
            else
            {
                // Announcement types size both colliders: the message collider is 14 units
                // narrower than the text, a GachaItem message gets a zero-size collider, and the
                // name is prefixed with a yellow colour code.
                BoxCollider box = labelID.gameObject.GetComponent<BoxCollider>();
                box.size = new Vector3(labelID.relativeSize.x, labelID.relativeSize.y, 1f);
                box = labelMessage.gameObject.GetComponent<BoxCollider>();
                if(data.type != Protocol.ChatMessageType.GachaItem)
                {
                    box.size = new Vector3(labelMessage.relativeSize.x - 14, labelMessage.relativeSize.y, 1f);
                }
                else
                {
                    box.size = new Vector3(0f, 0f, 0f);
                }

                labelID.text = "[ffff00]" + labelID.text;
            }
        }

        // A new row changes the layout, so the active tab's list is flagged again to reposition
        // and reset its panel.
        if (uiState.GetActive() != null)
        {
            if (uiState.GetActive().name.Equals("ChannelChatting"))
            {
                channelChatList.repositionOnLateUpdate = true;
                channelChatList.repositionCallback = delegate()
                {
                    draggablePanelChannel.ResetPosition();
                    draggablePanelChannel.RestrictWithinBounds(false);
                };
            }
            else if (uiState.GetActive().name.Equals("RaidChatting"))
            {
                raidChatList.repositionOnLateUpdate = true;
                raidChatList.repositionCallback = delegate()
                {
                    draggablePanelRaid.ResetPosition();
                    draggablePanelRaid.RestrictWithinBounds(false);
                };
            }
            else if (uiState.GetActive().name.Equals("GuildChatting"))
            {
                guildChatList.repositionOnLateUpdate = true;
                guildChatList.repositionCallback = delegate()
                {
                    draggablePanelGuild.ResetPosition();
                    draggablePanelGuild.RestrictWithinBounds(false);
                };
            }
        }

        // The broadcast text is the final name-label text plus the message, so it includes the " :
        // " separator or colour prefix added above.
        if(data.isShowOneLine && !data.isMyGachaMessage)
        {
            Messenger<int, string>.Broadcast("OnShowChattingOneLineMessage", rank, labelID.text + data.message);
        }
    }

    void OnClickID(GameObject obj)
    {
        int findIndex = 0;
        // The tapped collider's parent is the row, whose name is the sequence number. The guild
        // tab searches the guild list, the channel tab the channel list, and any other state the
        // raid list. When no number matches, findIndex stays 0 and the first entry is used.
        GameObject tmpItem = obj.transform.parent.gameObject;

        List<ChatData> list = uiState.GetActive().name.Equals("ChannelChatting") ? ChannelChattingList :
            (uiState.GetActive().name.Equals("GuildChatting") ? GuildChattingList : RaidChattingList);
        for (int i = 0; i < list.Count; i++)
        {
            ChatData temp = list[i];
            if (temp.chattingCount.ToString().Equals(tmpItem.name))
            {
                findIndex = i;
                break;
            }
        }

        uint key = list[findIndex].key;
        // Tapping one's own name does nothing.
        if (key == Root.Instance.UserInfo.Key)
            return;
        
        // A known ally opens the request popup at once; otherwise the user is looked up by key,
        // and OnNetworkCallback_FindAlly opens the popup when the reply arrives.
        AllyInfo ally = Root.Instance.UserInfo.GetAlly(key);
        if (ally == null)
        {
            NetworkManager.Instance.Call(OnNetworkCallback_FindAlly, "UserService.findUser", new object[] { (int)EFindUserType.UserKey, key});
        }
        else
        {
            UIAllyRequest uiALlyRequest = Root.Instance.CommonUIManager.GetControlGameObject("AllyRequest").GetComponent<UIAllyRequest>();
            uiALlyRequest.AllyInfo = ally;
            uiALlyRequest.gameObject.SetActive(true);
        }
    }

    void OnClickMessage(GameObject obj)
    {
        int findIndex = 0;
        // This uses the same row-to-data lookup as OnClickID, but any other state falls back to
        // the channel list; it then opens the character info for the entry's itemCode.
        GameObject tmpItem = obj.transform.parent.gameObject;

        List<ChatData> list = null;
        if(uiState.GetActive().name.Equals("ChannelChatting"))
        {
            list = ChannelChattingList;
        }
        else if(uiState.GetActive().name.Equals("RaidChatting"))
        {
            list = RaidChattingList;
        }
        else if(uiState.GetActive().name.Equals("GuildChatting"))
        {
            list = GuildChattingList;
        }
        else
        {
            list = ChannelChattingList;
        }

        for(int i = 0; i < list.Count; i++)
        {
            ChatData temp = list[i];
            if (temp.chattingCount.ToString().Equals(tmpItem.name))
            {
                findIndex = i;
                break;
            }
        }

        Root.Instance.CommonUIManager.OnShowCharacterSimpleInfo(list[findIndex].itemCode);
    }
    
    void OnNetworkCallback_FindAlly(System.Collections.Hashtable data)
    {
        // Builds an AllyInfo of type FIND from the lookup reply, opens the ally request popup with
        // it, then clears the ID label.
        AllyInfo ally = new AllyInfo(data, AllyInfo.AllyType.FIND);

        UIManager uiComm = Root.Instance.GetUIManager("CommonMenu");
        UIAllyRequest uiALlyRequest = Root.Instance.CommonUIManager.GetControlGameObject("AllyRequest").GetComponent<UIAllyRequest>();
        uiALlyRequest.AllyInfo = ally;
        uiALlyRequest.gameObject.SetActive(true);

        GetLabel("ID").text = string.Empty;
        // A found player in an ally relation is cached, so the next tap on them skips the server
        // lookup; a stranger stays out of the ally list until a request is sent (UIAllyRequest).
        if (ally.State != EAllyStateType.None)
            Root.Instance.UserInfo.AddAlly(ally);
    }
}
