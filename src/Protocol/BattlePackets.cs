/*
 * Defines numeric error codes and chat message types for the protocol.
 */
using System.Timers;

namespace Protocol
{
	/// <summary>
	/// Codes are grouped by numeric range: 0 means no error, the 100s belong to the chat server,
	/// the 200s and 250s to the battle server, and 1000 to the service.
	/// </summary>
	public enum ErrorCode {
		ERROR_NONE = 0,
		ERROR_CHATSERVER_CHANNEL_ALREADY_EXISTS = 100,
		ERROR_CHATSERVER_CHANNEL_NOT_EXISTS = 101,
		ERROR_CHATSERVER_CHANNELID_WRONG = 102,
		ERROR_CHATSERVER_CHANNEL_USER_FULL = 103,
		ERROR_CHATSERVER_USER_NOT_EXISTS_IN_CHANNEL = 104,
		ERROR_CHATSERVER_USER_HAS_NOT_CHANNEL = 105,
		ERROR_CHATSERVER_USER_NOT_EXISTS_IN_SERVER = 106,
		ERROR_CHATSERVER_USER_EXPIRED_SESSION = 107,
		
		ERROR_BATTLESERVER_CHANNEL_ALREADY_EXISTS = 200,
		ERROR_BATTLESERVER_CHANNEL_NOT_EXISTS = 201,
		ERROR_BATTLESERVER_CHANNELID_WRONG = 202,
		ERROR_BATTLESERVER_CHANNEL_USER_FULL = 203,
		ERROR_BATTLESERVER_USER_HAS_NOT_CHANNEL = 204,
		ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_SERVER = 205,
		ERROR_BATTLESERVER_USER_EXPIRED_SESSION = 206,
		ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_SERVERMANAGER = 207,
		ERROR_BATTLESERVER_CHANNEL_CANNOT_ENTER = 208,
		ERROR_BATTLESERVER_WRONG_BATTLE_TYPE = 209,
		ERROR_BATTLESERVER_CHANNEL_STATE_USER_CANNOT_ADD = 210,
		ERROR_BATTLESERVER_CHANNEL_DESTROY = 211,
		ERROR_BATTLESERVER_USER_AUTHORIZE = 212,

		/// <summary>
		/// A second battle-server block that starts at 250, apart from the 200–212 block.
		/// </summary>
		ERROR_BATTLESERVER_OUT_OF_CHANNEL = 250,
		ERROR_BATTLESERVER_USER_NOT_EXISTS_IN_CHANNEL = 251,
		ERROR_BATTLESERVER_CHANNEL_STATE_WRONG = 252,
		ERROR_BATTLESERVER_ONLY_MASTER = 253,
		
		ERROR_SERVER_SERVICE = 1000,
	};

	/// <summary>
	/// Values leave gaps between groups: general types run 0–5, raid types 10–11 and guild types
	/// 20–21, with each group's notice type one above its base.
	/// </summary>
	public enum ChatMessageType {
		Normal = 0,
		Notice = 1,
		GachaCharacter = 2,
		CombineCharacter = 3,
		UpgradeCharacter = 4,
		GachaItem = 5,

		Raid = 10,
		RaidNotice = 11,

		Guild = 20,
		GuildNotice = 21,
	};
}
