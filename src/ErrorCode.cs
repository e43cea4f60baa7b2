/// <summary>
/// Server result codes grouped by range: 100s login, 200s and 300s data and game, 1300 MySQL, 1350
/// Redis, 1400 messaging, 1500 to 1510 session. Values are explicit and not in order, so check for
/// a collision before adding a code.
/// </summary>
public enum ErrorCode
{
	NONE											= 0,		///< 오류없음

	// 100 ~ 199 : Local Common Server
	ERROR_LOGIN_AUTHORIZATION						= 100,		///< SDK 로그인 인증 실패
	ERROR_LOGIN_CREATE_ACCOUNT_FAILED				= 102,		///< 새로운 계정 생성 실패
	ERROR_LOGIN_CREATE_USER_FAILED					= 103,		///< 새로운 유저 생성 실패
	ERROR_LOGIN_UNDER_INSPECTION					= 104,		///< 현재 점검중입니다	
	ERROR_LOGIN_BLOCK_USER							= 106,		///< 차단당한 계정입니다
	ERROR_LOGIN_INVALID_STORE_TYPE					= 107,		///< 잘못된 스토어 타입입니다
	ERROR_LOGIN_WITHDREW_ACCOUNT					= 108,		///< 탈퇴한 계정입니다
	ERROR_LOGIN_ALREADY_EXIST_NICKNAME				= 109,		///< 이미 존재하는 닉네임입니다.
	ERROR_LOGIN_CREATE_CHARACTER_FAILED				= 111,		///< 새로운 캐릭터 생성 실패
	ERROR_LOGIN_SUPPORT_BLOCK_USER					= 112,		///< 차단당한 계정입니다 (운영툴 차단)

	ERROR_DB_FOUND_NOT_USER							= 200,		///< 서버DB에서 존재하지 않는 유저 정보입니다.
	ERROR_DB_NOTICE_INSERT_FAILED                   = 201,      ///< 공지사항 등록 실패

	ERROR_NOT_FOUND_USER_BY_USERKEY					= 230,		///< UserKey로 찾을 수 없는 USER정보
	ERROR_NOT_FOUND_USER_BY_ACCOUNTKEY				= 231,		///< AccountKey로 찾을 수 없는 USER정보
	ERROR_NOT_FOUND_CHARACTER_BY_USERKEY			= 232,		///< UserKey로 찾을 수 없는 Character정보
	ERROR_NOT_FOUND_DECK_BY_USERKEY					= 233,		///< UserKey로 찾을 수 없는 Deck정보
	ERROR_NOT_FOUND_ACCOUNTKEY						= 234,		///< AccountKey로 찾을 수 없는 Account정보
	ERROR_NOT_FOUND_DUNGEON_DUNGEONKEY				= 235,		///< DungeonKey로 찾을 수 없는 Dungeon정보
	ERROR_NOT_FOUND_PURCHASE_CASHKEY				= 236,		///< CashKey로 찾을 수 없는 구매정보
	ERROR_NOT_FOUND_PURCHASE_GOLDKEY				= 237,		///< GoldKey로 찾을 수 없는 구매정보
	ERROR_NOT_FOUND_CHARACTER						= 238,		///< CharacterKey로 찾을 수 없는 Character정보
	ERROR_NOT_FOUND_CHARACTERS						= 239,		///< CharacterKeys로 찾을 수 없는 Character정보
	ERROR_NOT_FOUND_USEREXTENSION_BY_USERKEY		= 240,		///< UserKey로 찾을 수 없는 UserExtension정보
	ERROR_NOT_FOUND_ALLY_BY_USERKEY					= 241,		///< UserKey로 찾을 수 없는 Ally정보
	ERROR_NOT_FOUND_DECK							= 242,		///< DeckIndex로 찾을 수 없는 덱 정보
	ERROR_NOT_FOUND_FIND_USER						= 243,		///< UserKey(또는 NickName)으로 찾을 수 없는 회원 정보
    ERROR_NOT_FOUND_RECOMMANDED_MERCENARIES			= 244,		///< UserKey(또는 NickName)으로 추천용병을 찾을 수 없음
    ERROR_NOT_FOUND_ARENA_USERKEY					= 245,		///< UserKey로 찾을 수 없는 Arena정보
    ERROR_NOT_FOUND_GAMEUSER_USERKEY                = 246,      ///< UserKey로 찾을 수 없는 Arena정보
    ERROR_NOT_FOUND_GAMEUSER_NICKNAME               = 247,      ///< NickName로 찾을 수 없는 Arena정보
    ERROR_NOT_FOUND_GAMEUSER_ACCOUNTKEY             = 248,      ///< AccountKey로 찾을 수 없는 Arena정보
    /// <summary>
    /// This code and the two after it sit at 301 to 303, inside the range of the game codes further
    /// down.
    /// </summary>
    ERROR_NOT_FOUND_RAID_USERKEY					= 301,		///< Raid UserKey로 찾을 수 없는 Arena정보
	ERROR_NOT_FOUND_MATERIAL						= 302,		///< UserKey로 찾을 수 없는 Material 정보
	ERROR_UPSERT_MATERIAL							= 303,		///< 재료 Upsert 작업 실패

	ERROR_GAME_DECK_ADD								= 250,		///< Deck추가 실패
	ERROR_GAME_STATICDATA_NOT_FOUND_ID				= 251,		///< StaticData로 ID 찾을 수 없음
	ERROR_GAME_DECK_UPDATE_SLOT						= 252,		///< 덱 구성 변경 중 실패
	ERROR_GAME_CHARACTER_ADD						= 253,		///< 캐릭터 추가 실패
	ERROR_GAME_DUNGEON_ADD							= 254,		///< Dungeon추가 실패
	ERROR_GAME_STATICDATA_NOT_FOUND_IDS				= 255,		///< StaticData로 ID들 찾을 수 없음
	ERROR_GAME_NOTENOUGH_STAMINA					= 256,		///< 스테미너가 부족합니다
	ERROR_GAME_DUNGEON_LIMIT_USERLEVEL				= 257,		///< 입장 가능한 유저레벨보다 낮습니다
	ERROR_GAME_DUNGEON_LIMIT_DAYS					= 258,		///< 입장 가능한 요일이 아닙니다
	ERROR_GAME_STAMINA_ALREADY_FULL					= 259,		///< 스테미너가 최대치 입니다
	ERROR_GAME_NOTENOUGH_CASH						= 260,		///< 캐쉬가 부족합니다
	ERROR_GAME_NOTENOUGH_GOLD						= 261,		///< 골드가 부족합니다
	ERROR_GAME_MAXCHARACTERSLOT_ALREADY_FULL		= 262,		///< 더이상 캐릭터 슬롯을 확장할 수 없습니다.
	ERROR_GAME_MAXDECK_ALREADY_FULL					= 263,		///< 더이상 덱 슬롯을 확장할 수 없습니다.
	ERROR_GAME_ENCHANT_FAILED						= 264,		///< 강화 실패
	ERROR_GAME_MAXCOST_OVERFLOW						= 265,		///< 추가하려는 캐릭터의 코스트가 초과되었습니다.
	ERROR_GAME_CHARACTER_SELL						= 266,		///< 캐릭터 일괄 판매 실패

	ERROR_GAME_ALLY_APPLY							= 267,		///< 동맹 신청 실패
	ERROR_GAME_ALLY_MAX_ALLY_COUNT					= 268,		///< 더이상 동맹을 맺을 수 없습니다.
	ERROR_GAME_ALLY_TARGET_MAX_ALLY_COUNT			= 269,		///< 상대가 더이상 동맹을 맺을 수 없습니다.
	ERROR_GAME_ALLY_NOT_EXIST_TARGET				= 270,		///< 동맹 신청 중 상대방을 찾지 못했습니다.
	ERROR_GAME_ALLY_REMOVE_LIMIT					= 271,		///< 동맹해지 제한 시간 내에는 해지할 수 없습니다.
	ERROR_GAME_ALLY_ALREADY_EXIST_TARGET			= 272,		///< 요청을 보내려는 유저가 이미 동맹이 맺어짐
	ERROR_GAME_ALLY_MAX_APPLY_COUNT					= 273,		///< APPLY_MAX_COUNT 동맹신청 숫자를 넘김
	ERROR_GAME_ALLY_TARGET_MAX_APPLY_COUNT			= 274,		///< 동맹신청하려는 대상이 이미 APPLY_MAX_COUNT를 채움
	ERROR_GAME_YOURSELF_NOT_TARGET					= 275,		///< 자기자신에게 보낼 수 없음
	ERROR_GAME_ALLY_CANNOT_PLAYWITH					= 276,		///< 동맹을 맺지 않은 상태에서 플레이 불가능
	ERROR_GAME_NOT_EXIST_EQUIPITEM					= 277,		///< DB 내에 장비가 하나도 없음
	ERROR_GAME_MAIL_NOT_EXIST_RECV_USER				= 278,		///< 메일 수신자가 없음
	ERROR_GAME_MAIL_NOT_EXIST_MAINTYPE				= 279,		///< 메일 보상 메인타입이 없음
	ERROR_GAME_MAIL_NOT_EXIST_SUBTYPE				= 280,		///< 메일 보상 서브타입이 없음
	ERROR_NOT_FOUND_EQUIPITEMS_BY_USERKEY			= 281,		///< USER KEY로 장비를 찾지 못함
	ERROR_NOT_FOUND_EQUIPITEM						= 282,		///< 장비를 찾지 못함
	ERROR_GAME_EXCEED_EQUIPITEM_APPLY_VALUE			= 283,		///< 장비강화수치(기본값, 적용값)가 시스템 최대치를 초과함
		

	ERROR_GAME_ALREADY_CLREAR_DUNGEON				= 284,		///< 이미 클리어한 던전입니다. (재입장 불가)

	ERROR_GAME_ALREADY_ALLIED						= 285,		///< 사용자가 동맹관계여서 거절불가능
    /// <summary>
    /// Guild codes go on at 313 further down; 312 is placed here, away from its group.
    /// </summary>
    ERROR_GAME_NOT_FOUND_GUILD                      = 312,      ///< 찾을 수 없는 길드정보

	ERROR_GAME_NOT_EXIST_CHARACTERGACHAGRADE		= 290,		///< 해당 뽑기 타입을 찾지못함
	ERROR_GAME_GET_GACHACASHCHARACTER				= 291,		///< 해당 뽑기 리스트에서 캐릭터를 찾지못함
	ERROR_GAME_CHARACTER_BUY						= 292,		///< 캐릭터 구매 실패

	ERROR_GAME_NOTENOUGH_ALLYPOINT					= 293,		///< 동맹포인트 부족 에러

	ERROR_GAME_ALREADY_EXIST_NATION					= 294,		///< 이미 존재하는 국가입니다

	ERROR_GAME_NOTENOUGH_PSTAMINA					= 295,		///< 보핌 스테미너 부족 에러
	ERROR_GAME_PSTAMINA_ALREADY_FULL				= 296,		///< 보핌 스테미너가 최대치 입니다

    ERROR_GAME_DUNGEON_ENTER_TIME                   = 297,      ///< 현재 입장시간이 아닙니다

	ERROR_GAME_ARENA_ALLY_BATTLE_NOT_EXIST_INFO		= 298,		///< (결투장)전투에 필요한 덱캐릭정보 입수 실패
	ERROR_GAME_ARENA_DECK_UPDATE					= 299,		///< 결투장으로 넘어간 덱정보평가에서 실패(갯수,코스트 등)
	ERROR_GAME_RAID_ALREADY_CLEARED					= 300,		///< 이미 클리어한 레이드입니다.

	ERROR_NOT_FOUND_MAIL							= 304,		///< MailKey, ReceiveDate로 찾을 수 없는 Mail정보

	ERROR_GAME_NOTENOUGH_GEM						= 305,		///< 보석 값이 부족합니다.
	ERROR_GAME_NOTENOUGH_SKULLRING					= 306,		///< 해골반지 부족 에러

	ERROR_UPSERT_COMPLETION							= 307,		///< 도감 정보 Upsert 작업 실패

	ERROR_GAME_NOTENOUGH_DUNGEONTICKET				= 308,		///< 던전 입장권이 부족합니다.

	ERROR_GAME_NOTENOUGH_MATERIAL					= 309,		///< 재료값이 부족합니다.

	ERROR_GAME_GUERRIILLA_SHOP_NOT_OPENED			= 310,		///< 게릴라 이벤트 기간이 아니여서 상점을 열 수 없음.
    
	ERROR_GAME_ALLY_AREADY_ALLIED_NO_REFUSE			= 311,		///< 유저가 이미 다른 사용자와 동맹을 맺은 상태이므로 거절 불가
    
    ERROR_GAME_NOT_FOUND_GUILD_USERKEY              = 313,      ///< 찾을 수 없는 유저의 길드 정보
    
    ERROR_GAME_EXIST_GUILD_NAME                     = 314,      ///< 이미 존재 하는 길드이름
    
    ERROR_GAME_GUILD_SIGN_UP_MAX_APPLY_COUNT        = 315,      ///< 길드 가입 신청 횟수 초과 (최대 횟수: 3회)

    ERROR_GAME_DELETE_GUILD_NOT_ALONE_MEMBER        = 316,      ///< 해체하려는 길드의 인원이 1인 이상이여서 해체할 수 없음
    
    ERROR_GAME_GUILD_ALREADY_MAX_MEMBER             = 317,      ///< 이미 길드 인원이 최대인 경우
    
    ERROR_GAME_NOT_FOUND_GUILD_SIGN_UP_LIST         = 318,      ///< 찾을 수 없는 길드 가입 신청 목록
    
    ERROR_GAME_NOT_EXPIRED_TIME_DELEGATE_GUILD_MASTER = 319,    ///< 길드 마스터 위임이 가능한 시간이 아닌 경우.
    
    ERROR_GAME_DONT_RECIEVE_GUILD_ATTENDANCE_REWARD = 320,      ///< 받을 수 있는 길드 출석보상이 없음
    
    ERROR_GAME_NOT_FOUND_GUILD_BY_GUILD_NAME        = 321,      ///< 길드이름으로 길드정보 찾을 수 없는 경우 (Guild Cash 전용)
    
    ERROR_GAME_UPDATE_GUILDBOARD_FIALED             = 322,      ///< 길드 게시판 업데이트 실패 (Guild Cash 전용)

	ERROR_GAME_DELETE_GUILDBOARD_FIALED				= 323,		///< 길드 게시물 삭제 실패 (Guild Cash 전용)
    
	ERROR_GAME_NOT_FOUND_GUILD_MASTERUSERKEY        = 324,      ///< 찾을 수 없는 길드 마스터의 유저키

	ERROR_GAME_RECOMMENDATION_MAX_COUNT				= 325,		///< 추천을 보낼 수 있는 잔여 횟수가 없음 (24시간 이내 20회 추천 보낼 가능)

	ERROR_GAME_GET_RECOMMENDATION_MAX_COUNT			= 326,		///< 추천보상을 받을 수 있는 잔여 횟수가 없음 (하루에 1회 추천보상 받을 수 있음)

	ERROR_GAME_NOT_FOUND_CHARACTER_BOARD			= 327,		///< 자유게시판에서 지우려는 항목을 찾을 수 없음 (Guild Cash 전용)
	
	ERROR_GAME_CAN_NOT_LIKE_BOARD_MINE				= 328,		///< 내가 작성한 게시물에는 좋아요 할 수 없음 (Guild Cash 전용)

	ERROR_GAME_ALREADY_LIKE_BOARD					= 329,		///< 이미 좋아요하여 한번 더 할 수 없음 (Guild Cash 전용)
    
    ERROR_GAME_GUILD_ALREADY_DEACTIVATE             = 331,        ///< 이미 해체된 길드

	ERROR_GAME_DO_NOT_DEACTIVATE_GUILD_MASTER		= 332,		///< 길드 마스터가 다른 길드 멤버들이 있는데 바로 길드 해체할 때 

    /// <summary>
    /// 330 comes after 332 in the file; numbers, not placement, decide the value.
    /// </summary>
    ERROR_GAME_NOTENOUGH_GP                         = 330,      ///< GP 값 부족

    ERROR_GAME_NOTENOUGH_SILVER						= 333,      ///< 은화 부족

    ERROR_GAME_GUILD_ALREADY_SUBMASTER				= 334,		///< 이미 길드 서브 마스터인 경우

    ERROR_GAME_GUILD_MAX_SUBMASTER					= 335,		///< 길드 서브 마스터 수가 초과되어 임명할 수 없음

    ERROR_GAME_GUILD_CAN_NOT_BAN_SUBMASTER			= 336,		///< 길드에서 서브마스터를 추방하고 싶은 경우
    ERROR_GAME_GUILD_DO_NOT_HAVE_ENOUGH_PERMISSIONS	= 337,		///< 권한이 없음

    ERROR_GAME_HEROTOURNAMENT_NOT_FOUND_MATCHING_USER = 350,    ///< 매칭되는 히어로토너먼트 유저를 찾을 수 없음
    ERROR_GAME_HEROTOURNAMENT_CANNOT_PLAY_TIME      = 351,      ///< 히어로토너먼트 플레이할 수 있는 시간이 아님
    ERROR_GAME_HEROTOURNAMENT_CANNOT_FINISH_TIME    = 352,      ///< 히어로토너먼트 종료할 수 있는 시간이 아님
    ERROR_GAME_HEROTOURNAMENT_CHANGE_TARGET_USER_RANK   = 353,  ///< 히어로토너먼트 타겟 대상의 랭킹이 변경됨 (매칭 다시 시도)
    ERROR_GAME_HEROTOURNAMENT_NO_PLAY_COUNT         = 354,      ///< 히어로토너먼트 플레이 가능 횟수가 남아있지 않음
    ERROR_GAME_HEROTOURNAMENT_RETRY_COOL_TIME       = 355,      ///< 히어로토너먼트 다시 시도하기 쿨타임이 지나가지 않음
    
    ERROR_GAME_NOTENOUGH_TROPHY						= 356,		///< 트로피 부족 에러

    ERROR_GAME_HEROTOURNAMENT_NOT_EXIST_ENEMY		= 357,		///< 히어로토너먼트 적군 정보를 찾을 수 없음

    ERROR_GAME_SHOPEVENT_FINISHED					= 370,      ///< 서버 설정보다 최신버전 --> 서버가 이벤트 종료상태
	
	// 371 ~ 399   : Game Server
	ERROR_GAME_JEWEL_SOCKET_MATCH					= 371,		/// 재화 보석 장착 가능 속성이 아님 (예) 루비만 가능한 슬롯에 사파이어 재화를 장착하려는 행위

	// 1300~ 1348  : Database server
	ERROR_SYSTEM_MYSQL_CONNECT_FAILED				= 1300,		///< MySQL 연결 실패
	ERROR_SYSTEM_MYSQL_QUERY_FAILED					= 1301,		///< MySQL 쿼리 실패

	// 1350 ~ 1399 : Redis server
	ERROR_SYSTEM_REDIS_CONNECT_FAILED				= 1350,		///< Redis 연결 실패
	ERROR_SYSTEM_REDIS_OBJECT_NULL					= 1351,		///< Redis 의 존재하지 않는 개체입니다.
	ERROR_SYSTEM_REDIS_SETGET_ERROR					= 1352,		///< Redis SetGet 오류

	// 1400 ~ 1450 : Message 오류
	ERROR_SYSTEM_NETWORK_FAILED						= 1401,		///< 네트워크 오류
	ERROR_SYSTEM_WRONG_PACKET_PARAMETER				= 1402,		///< 잘못된 패킷 파라메터
	ERROR_SYSTEM_WRONG_PACKET_API					= 1403,		///< 잘못된 패킷 APIIndex
	ERROR_SYSTEM_INVALID_SERVICE					= 1404,		///< 서비스가 잘못됨
	ERROR_SYSTEM_WRONG_SERVICE_ARGUMENT_COUNT		= 1405,		///< 서비스 인자갯수가 잘못됨
	ERROR_SYSTEM_SERVICE_FAILED						= 1406,		///< 서비스코드내에서 에러
	ERROR_SYSTEM_NEED_TO_PATCH						= 1407,		///< 패치 필요함

	ERROR_SYSTEM_DETECTED_SPEED_HACK				= 1408,		///< 시간 조작 감지
	ERROR_SYSTEM_DETECTED_APK_HACK					= 1409,		///< 꼼수 패치 감지

	ERROR_SYSTEM_TERMINATE_PURCHASE_COUNTRY			= 1410,		///< 결제 서비스 지역에 있지 않음
	ERROR_SYSTEM_TERMINATE_SERVICE_COUNTRY			= 1411,		///< 게임 서비스 지역에 있지 않음

	//	1500 ~ : 세션
	ERROR_SESSION_START								= 1500,		/// 세션 테그

	ERROR_SESSION_RELOGIN							= 1501,		///< 재로그인 필요
	ERROR_SESSION_INVALID							= 1502,		///< 잘못된 세션정보
	ERROR_SESSION_EXPIRED							= 1503,		///< 패킷 수신시간이 만료됨
	ERROR_SESSION_WRONG_SEQUENCE					= 1504,		///< 최종 응답한 시퀀스의 다음 시퀀스 호출 이전의 시퀀스값을 전달받음
	ERROR_SESSION_SAME_SEQUENCE						= 1505,		///< 같은 시퀀스 값임
	ERROR_SESSION_GLOBAL_EXPIRED					= 1506,		///< 로그인 가능 대기시간 기다리시기 바랍니다

	ERROR_SESSION_END								= 1510,		/// 세션 테그

	/// <summary>
	/// 10000 is outside every server range above.
	/// </summary>
	ERROR_GAME_DOWNLOAD_DUNGEON_FAILED				= 10000,	/// 던전 로드 실패

};
