using System.Timers;

namespace Protocol
{
	// 클라이언트 - 서버 프로토콜
	// 패킷은 상속관계로 구성하고 변수들은 가능한 Json의 형태 이므로 상속을 하지 않는다. (별도 3rd Party Lib 사용 시 상속가능함.)
	// 패킷을 보낼 때 보낼 패킷 타입을 넣고 받을 때는 캐스팅하여 사용
	
	public enum Packet {
		/// <summary>
		/// Codes are sent as numbers, so existing values must stay fixed; 10 and 11 are unassigned.
		/// </summary>
		Authorize = 1,			// !< 사용자 인증 - 클라이언트 -> 서버
		EnterChannel = 2,		// !<	클라이언트 -> 서버
		ChangeChannel = 3,		// ! 클라이언트 -> 서버
		LeaveChannel = 4,		// ! 클라이언트 -> 서버
		SendMessage = 5,		// !<	클라이언트 -> 서버
		
		GetNextArenaRankUpdateDateTime = 6,	// ! 클라이언트 -> 서버
		GetOnlineAllies = 7,	// ! (Deprecated) 아레나 PvP 상대 가져오기
		
		InviteUser = 8,			// ! 유저 초대하기
		RejectUser = 9,			// ! 유저 초대거절하기
		
		JoinUser = 12,			// ! 배틀 소켓 서버 입장하기
		OutUser = 13,			// ! 배틀 소켓 서버 나가기
		StartBattle = 14,		// ! 배틀 시작 (마스터유저만 호출가능)
		StopBattle = 15,		// ! 배틀 시작 취소 (마스터유저만 호출가능)
		PlayBattle = 16,		// ! 배틀 플레이 시작
		/// <summary>
		/// Payload is relayed unchanged; its inner kind comes from BattleP2PPacketType.
		/// </summary>
		PlayBattleP2PPacket = 17,	// ! 배틀 P2P Packet 가공 없이 그대로 보낸다
		ExitBattle = 18,		// ! 배틀 나가기
		FinishBattle = 19,		// ! 배틀 종료 전송
		
		/// <summary>
		/// Same outcome as EnterChannel followed by JoinUser, with a chat server round trip allowed
		/// between them.
		/// </summary>
		ReJoinBattle = 20,		// ! 배틀 재입장.  EnterChannel->JoinUser 와 동일하지만 그 사이에 클라이언트 Chat 서버 갔다가 오는 로직이 필요했음.
		SelectReward = 21,		// ! 배틀 종료 후 리워드 고를 때 쓰임. 그래프 번호는 gPacket.choice에 세팅해서 전송.
		
		/// <summary>
		/// Sent by the server; the cause is read as an ErrorCode.
		/// </summary>
		Error = 50,				// ! 서버에서 에러난 경우
		KeepAlive = 51,			// ! 서버 - 클라이언트 연결유지 확인용
	};
	
	// Battle Packet

	public enum InviteRejectType {
		None = 0,		// 클라가 초대에 응해서 거절하지 않았음
		UserNotExists = 1,	// 초대받은 유저가 매칭 서버에 없음
		StaminaNotEnough = 2,	// 초대받은 유저 입장시 스테미나 부족하여 입장 실패
		CannotEnterDungeonByLimit = 3,	// 초대받은유저가  입장시 상태가 싱글 or 멀티 이고 + 이미 배틀배정된 상대가 있음
		ItemFull = 4,
	};

	/// <summary>
	/// Starts at 10 so these kinds cannot collide with low Packet codes when both are read as
	/// numbers.
	/// </summary>
	public enum BattleP2PPacketType {
		RaidUseSkill = 10,	// !<	서버 -> 클라이언트 (뿌려주기)
		RaidStatus = 11,	// !<	서버 -> 클라이언트 (뿌려주기)
		RaidKilledRaidMonster = 12,		// !<	서버 -> 클라이언트 (뿌려주기)
	};	
}
