/*
 * Reads and writes the packets for raid channels and battles. BattleReceiver walks a receive
 * buffer one packet at a time, reads each known command's fields in a fixed order and passes them
 * to public delegate fields. BattleSender builds one packet per call and hands the bytes to its
 * Send delegate. Both classes start with no-op delegates, so the owner wires them up by assigning
 * fields, and nothing here opens a socket. The order of Read or Write calls in each block is that
 * command's wire layout, so reordering one changes the bytes on the wire.
 */
using System;
using ECommandType = Protocol.Packet;
using System.Collections.Generic;

namespace Protocol {

	/// <summary>
	/// Turns raw bytes into typed callbacks and does not keep any per-packet state between calls to
	/// Parse.
	/// </summary>
	public class BattleReceiver {

		/// <summary>
		/// The four delegates declared here are notification hooks: Parse calls them around every
		/// packet, whatever its command, and ignores nothing they return because they return void.
		/// </summary>
		public delegate void ParseExceptionHandler( System.Exception exception );
		public delegate void DelegateParseNotice( int command );
		public delegate void DelegateRecvCommand( int command );
		public delegate void DelegateRecvPacket( byte[] bytes );

		/// <summary>
		/// These callbacks return bool, but Parse discards every result, so returning false does
		/// not stop parsing or skip a packet.
		/// </summary>
		public delegate bool EnterChannel( int channelID, int dungeonID, EBattleServerType battleType, System.Collections.Generic.List<UIRaid.RaidPartyInfo> listRaidPartyInfo );
		public delegate bool JoinUser( UIRaid.RaidPartyInfo raidInfo );
		public delegate bool OutUser( int outUserKey, EChannelOutType outType );
		public delegate bool StartBattle( int channelID, string battleServerIP, int battleServerPort, System.Collections.Generic.List<UIRaid.RaidPartyInfo> listRaidPartyInfo );
		public delegate bool StopBattle();
		public delegate bool PlayBattle();
		public delegate bool PlayBattleP2PPacket( PacketReadStream stream );
		public delegate bool ExitBattle( uint exitUserKey );
		public delegate bool SelectReward( uint userKey, int selectSlotNo );
		public delegate bool FinishBattle( EBattleResultType battleResultType );
		public delegate bool ReJoinBattle( uint userKey );
		public delegate bool SendMessage( ChatMessageType type, uint userKey, string nickName, string message );
		public delegate bool InviteUser( int isInvite, string nickName );
		public delegate bool Error( int errorCode, string errorMessage );
		public delegate bool KeepAlive();

		/// <summary>
		/// Each default is a lambda that does nothing and returns true, so Parse can invoke any
		/// field without null checks even when the owner never assigned it.
		/// </summary>
		public EnterChannel OnEnterChannel = ( a, b, c, d ) => { return true; };
		public JoinUser OnJoinUser = ( a ) => { return true; };
		public OutUser OnOutUser = ( a, b ) => { return true; };
		public StartBattle OnStartBattle = ( a, b, c, d ) => { return true; };
		public StopBattle OnStopBattle = () => { return true; };
		public PlayBattle OnPlayBattle = () => { return true; };
		public PlayBattleP2PPacket OnPlayBattleP2PPacket = ( a ) => { return true; };
		public ExitBattle OnExitBattle = ( a ) => { return true; };
		public SelectReward OnSelectReward = ( a, b ) => { return true; };
		public FinishBattle OnFinishBattle = ( a ) => { return true; };
		public ReJoinBattle OnReJoinBattle = ( a ) => { return true; };
		public SendMessage OnSendMessage = ( a, b, c, d ) => { return true; };
		public InviteUser OnInviteUser = ( a, b ) => { return true; };
		public Error OnError = ( a, b ) => { return true; };
		public KeepAlive OnKeepAlive = () => { return true; };
		/// <summary>
		/// Receives exceptions thrown inside any command block, including exceptions raised by the
		/// assigned callbacks themselves, because each callback call sits inside that block's try.
		/// </summary>
		public ParseExceptionHandler OnParseException = ( a ) => { return; };
		public DelegateRecvPacket OnRecvPacket = (bytes) => { return; };
		public DelegateRecvCommand OnRecvCommand = (command) => { return; };
		public DelegateParseNotice OnParseBegin = (command) => { return; };
		public DelegateParseNotice OnParseEnd = (command) => { return; };

		/// <summary>
		/// Returns how many bytes were consumed by packets that could be opened; a trailing partial
		/// packet stops the loop, and the caller can keep the bytes from the returned offset
		/// onward.
		/// </summary>
		public int Parse( byte[] bytes, int size ) {

			// Offset of the next unread packet in bytes, and also the running total that Parse
			// returns.
			int sum = 0;

			while( size > sum ) {

				// Views the buffer from offset sum with size-sum bytes left, so each iteration
				// starts where the previous packet ended.
				PacketReadStream stream = new PacketReadStream( bytes, ( size-sum ), sum );
				// When the remaining bytes cannot be opened as a packet, parsing stops here and
				// sum is not advanced past them.
				if( !stream.PacketOpen() ) {
					break;
				}

				// These three hooks run outside any try block, so an exception thrown by one of
				// them leaves Parse and is not routed to OnParseException.
				this.OnRecvPacket( stream.GetBytes() );
				this.OnRecvCommand( stream.Command );
				this.OnParseBegin( stream.Command );

				// The command checks are separate if statements rather than else-if, and a command
				// matching none of them still gets OnParseBegin, OnParseEnd and the offset
				// advance.
				if( stream.Command == ( int )ECommandType.EnterChannel ) {
					try {
						int channelID;
						int joinData;
						int joinCharacterKey;
						byte battleType;
						byte userNum;
						string nickname;
						int isInvite;
						List<UIRaid.RaidPartyInfo> listRaidPartyInfo = new List<UIRaid.RaidPartyInfo>();
						stream.Read( out channelID );
						stream.Read( out joinData );
						stream.Read( out battleType );
						stream.Read( out userNum );
						// Each member is read as key, nickname, invite flag, then exactly five
						// unit IDs; with userNum 2 that is two such records back to back.
						for( int i = 0; i < userNum; i++ ) {
							stream.Read( out joinCharacterKey );
							stream.Read( out nickname );
							stream.Read( out isInvite );

							// Always five slots, read in order; a zero unit ID leaves that slot
							// null, so IDs 101, 0, 0, 0, 0 give one CharInfo in slot 0 and four
							// nulls.
							var ar = new CharInfo[5];
							for( int j = 0; j < 5; j++ ) {
								int unitID;
								stream.Read( out unitID );
								if( unitID != 0 ) {
									ar [ j ] = new CharInfo( ( uint )unitID, 0 );
								}
							}

							listRaidPartyInfo.Add( new UIRaid.RaidPartyInfo( joinCharacterKey, nickname, ar, isInvite ) );
                            if (listRaidPartyInfo.Count >= 4)
                            {
                                UnityEngine.Debug.LogError("bATTLE 1 sibal!!");
                            }
						}

						// 초대친구 리스트 비우고 다시 받음
						GameDataManager.Instance.GetRaidInfo().listInvitedNickNames.Clear();
						// The shared invited list was already cleared above, so if reading these
						// names throws, the list is left holding only the names read so far.
						byte invited_num;
						stream.Read( out invited_num );
						for( int i = 0; i < invited_num; i++ ) {
							stream.Read( out nickname );
							GameDataManager.Instance.GetRaidInfo().listInvitedNickNames.Add( nickname );
						}

						// The joinData value goes into the delegate's dungeonID position, and
						// battleType is widened from its single byte into the enum without a range
						// check.
						this.OnEnterChannel(channelID, joinData, (EBattleServerType)battleType, listRaidPartyInfo);
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// JoinUser uses the same per-member layout as one entry of the EnterChannel party
				// list: key, nickname, invite flag, five unit IDs.
				if( stream.Command == ( int )ECommandType.JoinUser ) {
					try {
						int joinCharacterKey;
						stream.Read( out joinCharacterKey );
						int unitID;
						int isInvite;
						string nickname;
						stream.Read( out nickname );
						stream.Read( out isInvite );
						var ar = new CharInfo[5];
						for( int j = 0; j < 5; j++ ) {
							stream.Read( out unitID );
							if( unitID != 0 ) {
								ar [ j ] = new CharInfo( ( uint )unitID, 0 );
							}
						}

						this.OnJoinUser( new UIRaid.RaidPartyInfo( joinCharacterKey, nickname, ar, isInvite ) );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == ( int )ECommandType.OutUser ) {
					try {
						int outCharacterKey;
						int outType;
						stream.Read( out outCharacterKey );
						stream.Read( out outType );

						// The int is cast straight to EChannelOutType, so a value with no named
						// member still reaches the callback.
						this.OnOutUser( outCharacterKey, (EChannelOutType)outType );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// StartBattle carries the server address and party list only when the auto flag
				// byte equals 1; any other value leaves them unread.
				if( stream.Command == ( int )ECommandType.StartBattle ) {
					try {
						int channelID;
						int battleServerPort = 0;
						string battleServerIP = string.Empty;
						string nickname = string.Empty;
						stream.Read( out channelID );

						byte is_auto;
						stream.Read( out is_auto );

						// In the non-auto case the callback gets a null list, an empty IP string
						// and port 0, so StartBattle handlers must cope with a null party list.
						List<UIRaid.RaidPartyInfo> listRaidPartyInfo = null;
						if( is_auto == 1 ) {
							listRaidPartyInfo = new List<UIRaid.RaidPartyInfo>();
							stream.Read( out battleServerIP );
							stream.Read( out battleServerPort );

							byte userNum;
							stream.Read( out userNum );
							for( int i = 0; i < userNum; i++ ) {
								int characterKey;
								stream.Read( out characterKey );
								stream.Read( out nickname );
								int isInvite;
								stream.Read( out isInvite );
								var ar = new CharInfo[5];
								for( int j = 0; j < 5; j++ ) {
									int unitID;
									stream.Read( out unitID );
									if( unitID != 0 ) {
										ar [ j ] = new CharInfo( ( uint )unitID, 0 );
									}
								}
								listRaidPartyInfo.Add( new UIRaid.RaidPartyInfo( characterKey, nickname, ar, isInvite ) );
                                if (listRaidPartyInfo.Count >= 4)
                                {
                                    UnityEngine.Debug.LogError("bATTLE 2 sibal!!");
                                }
                            }
						}
						this.OnStartBattle(channelID, battleServerIP, battleServerPort, listRaidPartyInfo );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// StopBattle and PlayBattle read no payload; the offset still advances by the full
				// packet length afterwards.
				if( stream.Command == ( int )ECommandType.StopBattle ) {
					try {
						this.OnStopBattle();
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == ( int )ECommandType.PlayBattle ) {
					try {
						this.OnPlayBattle();
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// 배틀 게임플레이 패킷
				if( stream.Command == ( int )ECommandType.PlayBattleP2PPacket ) {
					try {
						// The stream itself is passed on, positioned after the header, and the
						// handler reads the game-play payload; the loop still advances by
						// stream.Length however much the handler read.
						this.OnPlayBattleP2PPacket( stream );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == (int)ECommandType.ExitBattle ) {
					try {
						uint exitUserKey;
						// Read directly as uint here, whereas SelectReward reads an int and casts
						// it.
						stream.Read( out exitUserKey );
						this.OnExitBattle( exitUserKey );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == (int)ECommandType.SelectReward ) {
					try {
						int selectUserKey;
						stream.Read( out selectUserKey );
						int slotNo;
						stream.Read( out slotNo );
						// The key is read as int and cast to uint, so a wire value of -1 arrives
						// as 4294967295.
						this.OnSelectReward( ( uint )selectUserKey, slotNo );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == ( int )ECommandType.FinishBattle ) {
					try {
						int battleResultType;
						stream.Read( out battleResultType );
						// Like the other enum casts in this method, any int is accepted without
						// checking it against the defined values.
						this.OnFinishBattle( ( EBattleResultType )battleResultType );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == ( int )ECommandType.ReJoinBattle ) {
					try {
						uint userKey;
						stream.Read( out userKey );
						// The rejoining user's key is read as uint and passed through unchanged.
						this.OnReJoinBattle( userKey );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// 에러
				if( stream.Command == ( int )ECommandType.Error ) {
					try {
						int errorCode;
						stream.Read( out errorCode );
						string errorMessage;
						// The code is read before the message; swapping these reads would misalign
						// every field that follows.
						stream.Read( out errorMessage );
						this.OnError( errorCode, errorMessage );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// 채팅 패킷
				if( stream.Command == ( int )ECommandType.SendMessage ) {
					try {
						int sendMessageType;
						stream.Read( out sendMessageType );
						uint userKey;
						stream.Read( out userKey );
						string nickName;
						stream.Read( out nickName );
						string message;
						stream.Read( out message );
						// The message type is an int cast to ChatMessageType without validation;
						// fields follow as type, user key, nickname, message.
						this.OnSendMessage( ( ChatMessageType )sendMessageType, userKey, nickName, message );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				if( stream.Command == ( int )ECommandType.InviteUser ) {
					try {
						int isInvite;
						stream.Read( out isInvite );
						string nick;
						stream.Read( out nick );
						// The invite flag stays a raw int and is passed as read, followed by the
						// nickname it applies to.
						this.OnInviteUser( isInvite, nick );
					}
					catch(Exception e) {
						this.OnParseException( e );
					}
				}

				// 유저가 3분 이상 움직임이 없을 경우 응답.
				if (stream.Command == (int)ECommandType.KeepAlive) {
					// KeepAlive carries no payload; the handler is only notified.
					try {
						this.OnKeepAlive();
					}
					catch (Exception e) {
						this.OnParseException(e);
					}
				}

				// Runs even when the command's block caught an exception, so Begin and End calls
				// stay paired for every opened packet.
				this.OnParseEnd(stream.Command);

				// Advances by the packet's length as reported by the stream, not by how many
				// fields were read, so an unread or short-read payload cannot desynchronise the
				// next packet.
				sum += stream.Length;
			}

			return sum;
		}
	}

	/// <summary>
	/// Each public method follows the same steps: open a packet with its command and a sequence
	/// number, write fields, close to bytes, call Send, and fire OnSendCommand then OnSendPacket
	/// only when Send returns true.
	/// </summary>
	public class BattleSender {

		public delegate uint DelegateGetPacketSequence();
		public delegate bool DelegateSend( byte[] buffer );
		public delegate bool DelegateConfirmSendCommand( int command );
		public delegate void DelegateSendPacket( byte[] bytes );
		public delegate void DelegateSendCommand( int command );

		/// <summary>
		/// The default sequence is always 0; the owner assigns a real source before sending.
		/// </summary>
		public DelegateGetPacketSequence GetPacketSequence = () => { return 0; };
		/// <summary>
		/// The default reports success without transmitting anything, so every send method returns
		/// true until Send is replaced.
		/// </summary>
		public DelegateSend Send = (a ) => { return true; };
		public DelegateConfirmSendCommand ConfirmSendCommand = (a ) => { return true; };
		public DelegateSendPacket OnSendPacket = (a) => { return; };
		public DelegateSendCommand OnSendCommand = (a) => { return; };

		/// <summary>
		/// 채널 입장
		/// </summary>
		/// <param name="accountKey">Account key.</param>
		/// <param name="userKey">User key.</param>
		/// <param name="characterKeys">Character keys.</param>
		public bool EnterChannel( uint accountKey, uint userKey, string sessionKey, byte battleType, int dungeonID, byte autoMatch, string nickName, int gameDBServerID, uint[] characterKeys, int channelID = 0 ) {
			// The fields are written in this order: account key, user key, session key, battle
			// type, dungeon ID, auto-match flag, channel ID, nickname, DB server ID, then
			// character keys.
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.EnterChannel, this.GetPacketSequence() );
			stream.Write( accountKey );
			stream.Write( userKey);
			stream.Write( sessionKey );
			stream.Write( battleType );
			stream.Write( dungeonID );
			stream.Write( autoMatch );
			// channelID is the last parameter, with a default of 0, but it is written seventh,
			// before the nickname, not at the end.
			stream.Write( channelID );
			stream.Write( nickName );
			stream.Write( gameDBServerID );

			// Keys are written back to back with no count in front of them; a null array throws
			// here, before anything is sent.
			for( int i = 0; i < characterKeys.Length; i++ ) {
				stream.Write( characterKeys[i] );
			}

			byte[] bytes = stream.PacketClose();
			// If Send fails, neither notification fires and the caller gets false; the same rule
			// holds in every method below.
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.EnterChannel );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 채널 입장 채널아이디 패킷
		/// </summary>
		/// <param name="channelID">Channel I.</param>
		public bool EnterChannel(int channelID) {
			// Uses the same EnterChannel command ID as the full overload but carries only the
			// current user's key and the channel ID.
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen((int)ECommandType.EnterChannel, this.GetPacketSequence());
			stream.Write(Root.Instance.UserInfo.Key);
			stream.Write(channelID);

			byte[] bytes = stream.PacketClose();
			if (this.Send(bytes) == true)
			{
				this.OnSendCommand((int)ECommandType.EnterChannel);
				this.OnSendPacket(bytes);
				return true;
			}

			return false;
		}

		/// <summary>
		/// 채널 나가기
		/// </summary>
		/// <param name="userKey">User key.</param>
		/// <param name="outUserKey">Out user key.</param>
		public bool OutUser( uint userKey, uint outUserKey ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.OutUser, this.GetPacketSequence() );
			// The requesting user's key comes first, then the key of the user being removed.
			stream.Write( userKey );
			stream.Write( outUserKey );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.OutUser );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 서버 연결
		/// </summary>
		public bool StartBattle() {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.StartBattle, this.GetPacketSequence() );
			// Like most methods here, this one takes the sender key from Root.Instance.UserInfo
			// rather than from a parameter.
			stream.Write( Root.Instance.UserInfo.Key );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.StartBattle );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 서버 해제.
		/// </summary>
		public bool StopBattle() {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.StopBattle, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.StopBattle );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 플레이 게임
		/// </summary>
		public bool PlayBattle() {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.PlayBattle, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.PlayBattle );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 게임플레이 패킷 : 캐릭터 상태 변경
		/// </summary>
		public bool PlayBattleP2PPacket_Status( List<int> listStatus, int bossSequence, int bossHP ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.PlayBattleP2PPacket, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );
			// Game-play packets share one command; the sub-type int written after the user key
			// tells them apart, so it must precede the payload.
			stream.Write( ( int )BattleP2PPacketType.RaidStatus );
			// The list encoding is up to PacketWriteStream; the boss sequence and HP follow it.
			stream.Write( listStatus );

			stream.Write( bossSequence );	//보스 시퀀스
			stream.Write( bossHP );	//보스 hp

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.PlayBattleP2PPacket );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 게임플레이 패킷 : 몬스터 처치 정보 전달
		/// </summary>
		public bool PlayBattleP2PPacket_KilledRaidMonster() {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.PlayBattleP2PPacket, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );
			// This sub-type has no payload beyond the user key and sub-type.
			stream.Write( ( int )BattleP2PPacketType.RaidKilledRaidMonster );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.PlayBattleP2PPacket );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 게임플레이 패킷 : 스킬 사용 정보
		/// </summary>
		public bool PlayBattleP2PPacket_UseSkill( int charKey, int bossHP, uint skillID ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.PlayBattleP2PPacket, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );
			stream.Write( ( int )BattleP2PPacketType.RaidUseSkill );
			// Writes the character key, then boss HP, then the skill ID.
			stream.Write(charKey);
			stream.Write(bossHP);
			stream.Write( skillID );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.PlayBattleP2PPacket );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 게임 완전 종료
		/// </summary>
		public bool ExitBattle() {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.ExitBattle, this.GetPacketSequence() );
			// Sends only the current user's key; the receiver side reads a single uint for
			// ExitBattle.
			stream.Write( Root.Instance.UserInfo.Key );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.ExitBattle );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 보상 선택
		/// </summary>
		public bool SelectReward( int slotNo ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.SelectReward, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );
			// The slot number follows the user key, matching the key-then-slot order that Parse
			// reads for SelectReward.
			stream.Write( slotNo );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.SelectReward );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 결과전송
		/// </summary>
		public bool FinishBattle( EBattleResultType battleResultType ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.FinishBattle, this.GetPacketSequence() );
			stream.Write( Root.Instance.UserInfo.Key );
			// The result enum is written as its int value.
			stream.Write( ( int )battleResultType );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.FinishBattle );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		/// <summary>
		/// 배틀 재입장
		/// </summary>
		public bool ReJoinBattle( uint userKey ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.ReJoinBattle, this.GetPacketSequence() );
			// Unlike the Root-based methods, the caller supplies the key.
			stream.Write( userKey );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.ReJoinBattle );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}


		//유저가 3분 이상 움직임이 없을 경우 응답
		public bool KeepAlive(uint userKey){
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.KeepAlive, this.GetPacketSequence() );
			// The key comes from the caller, and no other payload is written.
			stream.Write( userKey );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.KeepAlive );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}
		/// <summary>
		/// 채팅 패킷 샌드
		/// </summary>
		public bool SendMessage( uint userKey, string nickName, string message ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.SendMessage, this.GetPacketSequence() );
			// The message type is always Normal here, and the user key comes from the parameter
			// instead of Root.
			stream.Write( ( int )ChatMessageType.Normal );
			stream.Write( userKey );
			stream.Write( nickName );
			stream.Write( message );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.SendMessage );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

		// 레이드 내 유저 초대 패킷 샌드
		public bool SendInviteUser( int isInvite, string nickName ) {
			PacketWriteStream stream = new PacketWriteStream();
			stream.PacketOpen( ( int )ECommandType.InviteUser, this.GetPacketSequence() );
			// Writes the sender's own key first, then the invite flag and the target nickname.
			stream.Write( Root.Instance.UserInfo.Key );
			stream.Write( isInvite );
			stream.Write( nickName );

			byte[] bytes = stream.PacketClose();
			if( this.Send( bytes ) == true ) {
				this.OnSendCommand( ( int )ECommandType.InviteUser );
				this.OnSendPacket( bytes );
				return true;
			}

			return false;
		}

	}
}
