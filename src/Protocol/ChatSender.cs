/*
 * Builds chat-server request packets and hands them to a replaceable Send delegate. Each public
 * method opens a PacketWriteStream with its ChatCommand value and the next sequence from
 * GetPacketSequence, writes its fields in a fixed order, closes the packet and calls Send. Only
 * when Send returns true does it fire OnSendCommand, then OnSendPacket, and return true; on false
 * it just returns false. Several requests also read the language, user key, nickname, country or
 * guild data from Root.Instance at call time.
 */
namespace Protocol {
public class ChatSender {
	#region Delegate
	public delegate uint DelegateGetPacketSequence();
	public delegate bool DelegateSend(byte[] buffer);
	public delegate bool DelegateConfirmSendCommand(int command);
	public delegate void DelegateSendPacket(byte[] bytes);
	public delegate void DelegateSendCommand(int command);
	#endregion
	public DelegateGetPacketSequence GetPacketSequence { get; set; }
 public DelegateSend Send { get; set; }
 public DelegateConfirmSendCommand ConfirmSendCommand { get; set; }
 public DelegateSendPacket OnSendPacket { get; set; }
 public DelegateSendCommand OnSendCommand { get; set; }
 /// <summary>
 /// The default sequence is 0, and the default Send reports success without transmitting anything,
 /// so an unconfigured sender returns true from every request.
 /// </summary>
 public ChatSender()
	{
		GetPacketSequence = () =>
		{
			return 0;
		};
		Send = (byte[] buffer) =>
		{
			return true;
		};
		ConfirmSendCommand = (int command) =>
		{
			return true;
		};
		OnSendPacket = (byte[] bytes) => 
		{
		};
		OnSendCommand = (int command) =>
		{
		};
	}

	public bool SendMessage(uint userKey
								, string nickName
								, string message
								, ChatMessageType type = ChatMessageType.Normal
								)
	{
		PacketWriteStream stream = new PacketWriteStream();
		// GetPacketSequence is called once per packet, before any field is written.
		stream.PacketOpen((int)ChatCommand.SendMessage, GetPacketSequence());
			stream.Write((int)type);
			stream.Write(userKey);
			stream.Write(nickName);
			stream.Write(message);
			// Only guild messages carry the user's guild key, as a fifth field after the text.
			if(type == ChatMessageType.Guild){
				stream.Write(Root.Instance.UserInfo.GuildKey);
			}
		byte[] bytes = stream.PacketClose();

		// Notifications fire only after a successful Send: command first, then bytes.
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.SendMessage);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool Authorize(uint accountKey
								, uint userKey
								, string sessionKey
								, int channelNo)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.Authorize, GetPacketSequence());
			stream.Write(accountKey);
			stream.Write(userKey);
			stream.Write(sessionKey);
			stream.Write(channelNo);
			// The client language is appended from Root after channelNo rather than taken as a
			// parameter.
			stream.Write(Root.Instance.GetLanguage());
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.Authorize);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool EnterChannel(uint userKey
								, int channelNo)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.EnterChannel, GetPacketSequence());
			stream.Write(userKey);
			stream.Write(channelNo);
			stream.Write(Root.Instance.GetLanguage());
			// EnterChannel also sends the country code, its index and the store type's enum name
			// in lowercase.
			stream.Write(Root.Instance.UserInfo.CountryCode);
			stream.Write(Root.Instance.UserInfo.CountryCodeIndex);
			stream.Write(Root.Instance.buildSettings.storeType.ToString().ToLower());
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.EnterChannel);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool ChangeChannel(uint userKey
								, int channelNo)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.ChangeChannel, GetPacketSequence());
			stream.Write(userKey);
			stream.Write(channelNo);
			stream.Write(Root.Instance.GetLanguage());
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.ChangeChannel);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	/// <summary>
	/// LeaveChannel, KeepAlive and GetNextArenaRankUpdateDateTime each carry only the user key.
	/// </summary>
	public bool LeaveChannel(uint userKey)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.LeaveChannel, GetPacketSequence());
			stream.Write(userKey);
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.LeaveChannel);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool KeepAlive(uint userKey)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.KeepAlive, GetPacketSequence());
			stream.Write(userKey);
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.KeepAlive);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool GetNextArenaRankUpdateDateTime(uint userKey)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.GetNextArenaRankUpdateDateTime, GetPacketSequence());
			stream.Write(userKey);
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.GetNextArenaRankUpdateDateTime);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool GetOnlineAllies(uint userKey
														, System.Collections.Generic.List<uint> allyKeys
														)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.GetOnlineAllies, GetPacketSequence());
			stream.Write(userKey);
			// The whole ally key list is written after the requester's key.
			stream.Write(allyKeys);
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.GetOnlineAllies);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool InviteUser(uint inviteUserKey
												, string inviteNickName
												, int dungeonID
												, int battleChannelID
												)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.InviteUser, GetPacketSequence());
			// The sender's own key comes first, from Root, followed by the invitee's key and both
			// nicknames.
			stream.Write(Root.Instance.UserInfo.Key);
			stream.Write(inviteUserKey);
            // Visitor sessions send the nickname saved in SavedMyInfos instead of
            // UserInfo.Nickname.
            if (Root.IsVisitUser) {
                stream.Write(Root.Instance.UserInfo.SavedMyInfos.nickName);
            } else {
                stream.Write(Root.Instance.UserInfo.Nickname);
            }
			
			stream.Write(inviteNickName);
			stream.Write(dungeonID);
			stream.Write(battleChannelID);
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.InviteUser);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

	public bool RejectUser(uint targetUserKey
												, InviteRejectType cause
												)
	{
		PacketWriteStream stream = new PacketWriteStream();
		stream.PacketOpen((int)ChatCommand.RejectUser, GetPacketSequence());
			stream.Write(Root.Instance.UserInfo.Key);
			stream.Write(targetUserKey);
            if (Root.IsVisitUser) {
                stream.Write(Root.Instance.UserInfo.SavedMyInfos.nickName);
            } else {
                stream.Write(Root.Instance.UserInfo.Nickname);
            }
			stream.Write((int)cause);
		byte[] bytes = stream.PacketClose();
		if(Send(bytes))
		{
			OnSendCommand((int)ChatCommand.RejectUser);
			OnSendPacket(bytes);
			return true;
		}
		return false;
	}

}
}
