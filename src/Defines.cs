/// <summary>
/// Values are -1 and 1, so a direction works as a sign.
/// </summary>
public enum EActorDirection
{
	Left = -1,
	Right = 1,
}
/// <summary>
/// MaxSide follows the last side, so it equals the side count, 2.
/// </summary>
public enum EActorSide
{
	Ally = 0,
	Enemy,
	MaxSide
}
/// <summary>
/// MaxState is 1, with None the only state before it.
/// </summary>
public enum EActorState
{
	None = 0,
	MaxState,
}
/// <summary>
/// Values are not contiguous: None is -1 and Allied jumps to 10.
/// </summary>
public enum EAllyStateType
{
    None = -1,  // 없는타입.
    Request = 0,  // 나에게 요청한 마스터들.
    WaittingForAccept = 1, // 수락 대기중인 마스터들.
    Allied = 10,    // 같은 동맹에 있는 마스터들.
}
/// <summary>
/// Members take implicit consecutive values, so inserting one shifts every later number; AS_Max is
/// 26, one past AS_SplashAtkArea.
/// </summary>
public enum EAppliableStat : int
{
    AS_None = 0,
    AS_MinDamage,
    AS_MaxDamage,
    AS_AverDamage,
    AS_MaxHp,
    AS_CHitChance,
    AS_CHitDamage,
    AS_Defence,
    AS_DodgeValue,
    AS_BlockChance,
    AS_BlockDefencePlusRate,
    AS_AtkCount,
    AS_AtkCooltime,
    AS_AtkSpeed,
    AS_MoveSpeed,
    AS_HitValue,
    AS_SkillCooltime,
    AS_KnockbackAtkChance,
    AS_StunAtkChance,
    AS_PlusHealRate,
    AS_StrongChance,
    AS_ComboAtkChance,
    AS_DamageReduceRate,
    AS_BlockDefenceRate,
    AS_AtkRange,
    AS_SplashAtkArea,
    AS_Max

};
public enum EArenaResultType
{
    None = 0,
    Win = 1,
    Lose = 2,
    Timeout = 3,
}
/// <summary>
/// Implicit values run from None 0 to Emperor 15; the member named Count is 8, not an entry count.
/// </summary>
public enum EArenaTitle
{
    None = 0,
    Novice,
    Soldier,
    Veteran,
    Knight,				// 기사
    Master,				// 마스터
    Baron,				// 남작
    Viscount,			// 자작
    Count,				// 백작
    Marquess,			// 후작.
    Duke,				// 공작
    Archduke,
    Lord,			// 대공.
    Monarch,			// 마이너 국왕
    King,				// 국왕
    Emperor,			// 황제
}
/// <summary>
/// All is an ordinary member with value 6, not a mask of the others.
/// </summary>
public enum EArmorType
{
    None = 0,
    Unarmed,
    Light,
    Medium,
    Heavy,
    Invincible,
    All,
}
public enum EAttackEventType : int
{
    Normal = 0,
    Knockback,
    Stun,
};  // 이상태이상 체크할 공격.
/// <summary>
/// All is an ordinary member with value 7, not a mask of the others.
/// </summary>
public enum EAttackType
{
    None = 0,
    Slash,
    Pierce,
    Strike,
    Range,
    Magic,
    Hero,
    All,
}
public enum EBattleAreaEventType
{
    Normal = 0,     // 이벤트 던전.
    Days,           // 요일던전.
    Special,        // 특수 던전.
    Guerrilla,      // 게릴라 이벤트 던전.
    Event,          // 상시 이벤트 던전.
}
/// <summary>
/// Max is 6, one past HeroTournament.
/// </summary>
public enum EBattleAreaType
{
	BattleWave = 0,		// Story_Battle_Normal
	SingleRaid,			// Story_Raid_Solo
	MultiRaid,			// Story_Raid_Multi
	ItemDungeon,		// Story_Item
	SpecialDungeon,		// Story_Special
	HeroTournament,		// HeroTournament.
	Max,				// Story_None
}
/// <summary>
/// Win and Lose share 1 and 2 with EArenaResultType, which adds Timeout 3.
/// </summary>
public enum EBattleResultType : int
{
    None = 0,
    Win = 1,
    Lose = 2,
};
public enum EBattleRewardType : int
{
    Gold = 0,		// 골드.
    Equipment,		// 장비.
    Character,		// 캐릭터.
    Material,		// 각성서, 강화돌.
};
public enum EBattleServerType
{
    None = 0,
    Raid,
    PVP,
}
public enum EBattleSystemType
{
    Normal = 0,     // 캐릭터 수동 조정 가능 및 회피등 액션 다 필요.
    Wave,           // 현재 공성과 같이 AI 전투.
    Arena,          // 벽이 있는 전투.
    Raid,           // 레이드
}
public enum EBattleTrigger
{
	BTR_None = 0,
	BTR_BattleStart,
	BTR_Attacked,
	BTR_Damaged,
	BTR_Dodged,
	BTR_Blocked,
	BTR_ReceiveSkill,
	BTR_Dead,
	BTR_Revival,
}
public enum EBattleTriggerTarget
{
	BTRT_None = 0,
	BTRT_Me,
	BTRT_Ally,
	BTRT_Enemy,
}
public enum EBlockActiveTrigger
{
    None = 0,
    OpenDoor = 1,
    CloseDoor = 2,
    LeftToRight = 3,
    RightToLeft = 4,
    Idle = 5,
    OpenBox = 6,
    GetCoin = 7,
    GetCoinHigh = 8,
    SelectCross = 9,
    GetCompanionLow = 10,
    GetCompanionMid = 11,
    GetCompanionHigh = 12,
    ApplySkill = 13,
    ApplyHeal = 14,
    ClearDungeon = 15,
    BattleClear = 16,
}
public enum EBlockEnableTrigger
{
	None = 0,
	Disable = 1,
	Movable = 2,
	Normal = 3,
    TouchDisable = 4,
    TouchEnable = 5,
}
/// <summary>
/// Unity stores serialized enum fields by number, so new entries go at the end, as Prop_Gate02 and
/// Prop_Gate03 do; None 0 and Prop_None 1 are distinct.
/// </summary>
[System.Serializable]
public enum EBlockProp
{
    None = 0,
    Prop_None,
    Prop_Switch01,
    Prop_Gate01,
    Prop_Portal01,
    Prop_DownStair01,
    Prop_UpStair01,
    Prop_Treasure01,
    Prop_Heal01,
    Prop_Clear01,
    Prop_Cross01,
    Prop_Coin01,
    Prop_Monster01,
    Prop_Skill01,
    Prop_Companion01,
	Castle_Gate,//문 
	Castle_Jail1,//감옥 창살
	Castle_Jail2,//감옥 안쪽 창살
	Castle_JailOpen1,//감옥 오픈 창살
	Castle_JailOpen2,//감옥 안쪽 오픈 창살
	Castle_MainBosStage,//보스 무대 
	Castle_RoadMainLT,//왼쪽 본통로 
	Castle_RoadMainRT,//오른쪽 본통로 
	Castle_RoadWallLT,//왼쪽 벽통로 
	Castle_RoadWallRT,//오른쪽 벽통로 
	Castle_RoomGateOpenLT,//왼쪽 방문 오픈 
	Castle_RoomGateOpenRT,//오른쪽 방문 오픈 
	Castle_RoomWallLTX4,//왼쪽 복도 막힌길 X4
	Castle_RoomWallLTX6,//왼쪽 복도 막힌길 X6
	Castle_RoomWallRTX4,//오른쪽 복도 막힌길 X4
	Castle_RoomWallRTX6,//오른쪽 복도 막힌길 X6
	Castle_StairRoom,//계단방
	Castle_WallCorner,//꺽인부분 
    Prop_Gate02,
    Prop_Gate03,
}
/// <summary>
/// Stored by number when serialized, so entries are only appended.
/// </summary>
[System.Serializable]
public enum EBlockShape
{
    Tile_None = 0,
    Tile_Stone01,
    Tile_Stone02,
    Tile_Stone03,
    Tile_Wood01,
    Tile_Wood02,
    Tile_GrassStone01,
    Tile_GrassStone02,
    Tile_GrassStone03,
}
/// <summary>
/// MaxState is 5, one past Disable.
/// </summary>
public enum EBlockState
{
	Active = 0,
	Inactive = 1,
	Show = 2,
	Hide = 3,
	Disable = 4,

	MaxState,
}
public enum EBlockTrigger
{
	None = 0,
	Enable = 1,
	Hide = 2,
	Show = 3,
	Active = 4,
}
public enum EBlockTriggerType
{
	Tile = 0,
	Prop,
	/// <summary>
	/// Equals the trigger type count, 2.
	/// </summary>
	MaxTriggerTypeCount,
}
/// <summary>
/// Explicit values keep stored numbers fixed under reordering.
/// </summary>
[System.Serializable]
public enum EBlockType
{
	Random = 0,
	Switching = 1,
	Gate = 2,
	Portal = 3,
	Treasure = 4,
	Heal = 5,
	Clear = 6,
	Cross = 7,
	Monster = 8,
	Coin = 9,
	Companion = 10,
	Skill = 11,
	Start = 12,
	Prop = 13,
	Blank = 14,
}
public enum EChannelOutType{
	Normal = 0,
	Ban = 1, //추방(접속 불가능)
	OutMaster=2,//강제해체(다른 채널 선택 가능)
	/// <summary>
	/// Error is 10, leaving a gap after OutMaster 2.
	/// </summary>
	Error = 10,
}
/// <summary>
/// Implicit consecutive values; later clips such as Skill04 and Skill01_A are appended before Max,
/// which is 47.
/// </summary>
public enum ECharAnimation
{
	Idle = 0,
	Walk,
	Run,
	Attack1,
	Attack2,
	Attack3,
	Attack4,
	Attack5,
	Attack6,
	StunAtk,
	DashAtk,
	KnockbackAtk,
	DamageNormal,
	DamagePull,
	DamagePush,
	DamageUp,
	DamageMidUp,
	DamageDown,
	DownBounce,
	Dodge,
	Block,
	BlockBounce,
	Knockback,
	Standup,
	Stun,
	Win,
	Hello,
	Show,
	SitDown,
	CastStart,
	CastLoop,
	CastEnd,
	Skill01,
	Skill02,
	Skill03,
	ShowStart,
	ShowLoop,
	ShowJump,
	WinLoop,
	Hi,
	Dead,
	Heal1,
	AttackIdle,
	BackStep,
	Ready,
	Skill04,
	Skill01_A,
	Max,
}
/// <summary>
/// Each key has Up at an even value and Down at the next odd one, e.g. RateUp 22 and RateDown 23.
/// </summary>
public enum ECharacterListAlign
{
	RoleUp = 0,
	RoleDown,
	LevelUp,
	LevelDown,
	ElementUp,
	ElementDown,
	GradeUp,
	GradeDown,
	LikeUp,
	LikeDown,
	DefenceUp,
	DefenceDown,
	AttackTypeUp,
	AttackTypeDown,
	CostUp,
	CostDown,
	GetUp,
	GetDown,
	NationUp,
	NationDown,
	DamageUp,
	DamageDown,
	RateUp,
	RateDown,
}
public enum ECharacterSoundType
{
	Attack = 0,
	Damaged,
	Dead,
	Skill,
	Idle,
	Custom,
}
public enum ECharacterType
{
    None = 0,
    Normal,
    Enchant,
}
public enum EChatType
{
    Normal = 0,		// 일반채팅.
    Raid = 1,		// 레이드 채팅.
    Guild = 2,		// 길드 채팅.
};
public enum EClassType
{
    None = 0,
    Knight,
    Paladin,
    Warrior,
    Fighter,
    Gladiator,
    Berserker,
    Lancer,
    Archer,
    Gunner,
    Rogue,
    Sorcerer,
    Wizard,
    Cleric,
    Priest,
}
public enum ECollectionBookStateType
{
    None = 0,
    Master = 1,
}
public enum ECollectionBookType
{
    None = 0,
    Character = 1,      // 캐릭터 도감.
    EuqipItem = 2,      // 장비 도감.
}
/// <summary>
/// No explicit values, so CF_Equal is 0.
/// </summary>
public enum ECompareFunction
{
    CF_Equal,
    CF_NotEqual,
    CF_Less,
    CF_LessEqual,
    CF_Greater,
    CF_GreaterEqual,
    CF_Highest,
    CF_Lowest
};
public enum ECompletionCategory
{
    None = 0,
    Mission,        // 미션.
    Event,          // 이벤트.
    PartySystem,    // 파티시스템.
    Quest,          // 디일리 퀘스트.
    /// <summary>
    /// Max is 5, one past Quest.
    /// </summary>
    Max,
}
public enum ECompletionTermType
{
    Once = 0,   // 한번만.
    Daily,      // 데일리.
    Weekly,     // 위클리.
    Monthly,    // 먼쓸리.
} // end of enum ECompletionTermType
public enum ECompletionType
{
    None = 0,
    Login,				// 로그인.
    Attendance,			// 출석체크.
    ClearDungeon,		// 던전 스테이지 N회 클리어
    ClearRaid,			// 레이드에서 스테이지 N회 클리어.
    ClearDaysDungeon,	// 요일던전에서 스테이지 N회 클리어.
    ContinueCount,		// 스태이지 클리어(이어하기 횟수 제한) W(월드), ST(스테이지), S(서브스테이지) 
    Arena,				// 콜로세움에서 자기 랭킹을 N위로 올림.
    ArenaTitle,			// 콜로세움에서 칭호 N을 획득.
    CollectCharacter,	// N레어도 이상의 N종류의 기사 카드 획득.
    CollectCharacterByGrade,	// N레어도 이상의 카드를 N종류 획득.
    EnchantCharacter,			// N레어도 이상의 카드 N개 강화
    UpgradeCharacter,			// N레어도 이상의 카드를 X성까지 성급업.
    CombineCharacter,		    // N레어도 이상의 카드 N개 를 N레어도 카드로 변화.
    UltimateEnchantCharacter,	// N레어도 이상의 카드 N개 궁극 강화
    CollectItem,		// 장비 이외의 N 타입 아이템 N개 획득.
    CollectMaterial,	// N레어도 이상의 각성서 N개 획득.
    CollectEquipment,		// N레어도 이상의 장비 N개 획득.
    CollectEquipmentByGrade,	// N레어도 이상의 장비 N개 획득
    EnchantEquipment,			// N레어도 이상의 장비 N개 강화 
    UpgradeEquipment,			// N레어도 이상의 장비 N개 성급업
    SendPresent,				// N 종류의 친구에게 우정선물 N회 보내기
    UserLevel,			// 유저 레벨 N이상 달성
    VipLevel,			// 캐쉬 상점을 구매하여 VIP레벨 N이상 달성
    VipLevelBenefit,	// VIP레벨에서 N이상 캐쉬 이익을 획득.
    VipLevelAchieve,	// VIP로 N만큼 캐쉬 상품을 구매하여 상품 수령.
    BuyShop,			// 상품 N회 구매
    BuyGold,			// 골드 상품 N회 구매
    BuyGacha,			// 뽑기 N회 하기
    PurchaseFirst,		// 최초 구매
    PurchaseAdd,		// 추가 구매
    Tutorial,			// 튜툴리얼 퀘스트
    Review,				// 게임 리뷰
    InviteFriend,		// 친구 초대
    BuffDungeonUserExp,		// User경험치가 N% 상승
    BuffDungeonCharacterExp,	// Character경험치가 N% 상승
    BuffDungeonGold,			// 골드 획득 량이 N% 상승.
    BuffPurchaseAdd,		// 추가 골드 획득
    BuffBonusCharacterGacha,	// 카드 뽑기시 보너스 기회의 N% 확률이 N% 상승
    PartySystem,			// 파티시스템 퀘스트.
    UserEventGift,			// 이벤트 선물기간에 가입한 유저 보상.
    GoogleQuest,			// 구글 보상.
    EnterTreasureIsland,		// 보물섬 이벤트 
    VictoryTreasureIsland,		// 보물섬 승리하기
    DefeatTreasureIsland,		// 보물섬 패배하기
    BuffCharacterGachaRatioUp,	// 카드뽑기 등급 별 획득 확률 상승.
    EnterArena,			// 콜로세움 입장.
    VictoryArena,		// 콜로세움 승리.
    DefeatArena,		// 콜로세움 패배.
    BuffArenaPoint,		// 콜로세움 승점 상승.
    EnterHeroTournament,		// 용사의 도전 입장.
    VictoryHeroTournament,		// 용사의 도전 승리.
    DefeatHeroTournament,		// 용사의 도전 패배.
    EnterSiegeWarfare,			// 공성전 입장.
    BuffEventShop,		// 이벤트 샵 아이템 구매시 추가로 N% 구매 할 수 있음.
    VipCashBack,		// VIP 캐쉬 백
    BuffMonthly,		// 먼쓸리 버프
    BuffMonthlyPremium,		// Premium 먼쓸리 버프
    BuffTreasureIsland,		// 보물섬 보물 좀더 많이 얻기.
    EnterGuildRaid,		// 길드 레이드 입장.
}
public enum EConsumableItemType
{
	None = 0,
}
public enum EContentsByLastDungeon
{
    Treasure = 0,		// 보물섬 테마
    Arena = 1,			// 콜로세움 테마
    MultiRaidEasy = 2,	// Legacy, LeftHand 쉬움
    MultiRaidNormal = 3,	// Forest, Iron 보통
    MultiRaidHard = 4,	// Mountain, CoinDevil 어려움
    Daily = 5,			// 전문 던전 테마 명칭 안됨 일단 예시로 생성 임시로 주석 처리
    SaintWestSouthEasy = 6,		// 남서대륙 용사의 도전 구현 안됨
    PhedasNormal = 7,			// 용사의 도전 테마 명칭은 용사의 도전 보통
    SaintWestSouthNormal = 8,	// 남서대륙 용사의 도전 구현 안됨
    PhedasHard = 9,			// 용사의 도전 테마 명칭은 용사의 도전 어려움
    SaintWestSouthHard = 10,		// 남서대륙 용사의 도전 구현 안됨
    SingleRaidEasy = 11,			// 레이드 솔로 쉬움 명칭 안됨 보스 이름역할
    SingleRaidNormal = 12,			// 레이드 솔로 보통
    SingleRaidHard = 13,			// 레이드 솔로 어려움
    SaintWestNorthEasy = 14,			// 북서대륙 용사의 도전
    MultiRaidSpiderQueenEasy = 15,		// 스파이더 퀸 쉬움
    SingleRaidSpiderQueenEasy = 16,			// 스파이더 퀸 쉬움
    MultiRaidSpiderQueenNormal = 17,			// 스파이더 퀸 보통
    SingleRaidSpiderQueenNoraml = 18,			// 스파이더 퀸 보통
    /// <summary>
    /// Max is 32, not one past the last entry 18, so it is not an entry count.
    /// </summary>
    Max = 32,
}
public enum EContentsByUserLevel
{
    NormalShop = 0,		// 통상 상점
    NationSkill_0 = 1,	// 서대륙 스킬 (라이트 아머)
    NationSkill_1 = 2,	// 남동대륙 스킬 (메딕) 
    NationSkill_2 = 3,	// 북동대륙 스킬 (헤비 아머)
    NationSkill_3 = 4,	// 남서대륙 스킬 (위저드)
    NationSkill_4 = 5,	// 중앙대륙 스킬 (미들 아머)
    NationSkill_5 = 6,	// 북서대륙 스킬 (드래곤)
    NationSkill_6 = 7,	// 실버 유니언 (길드) 스킬 (신성)
    NationSkill_7 = 8,	// 여신 스킬 (우파)
    NationSkill_8 = 9,	// 용사 스킬 (인빈서블)
    NationSkill_9 = 10,	// 마계 스킬 (데몬)
    NationSkill_10 = 11,	// 레전드 스킬
    NationSkill_11 = 12,	// 황금고양이 스킬
    NationSkill_12 = 13,	// 해적 스킬
    NationSkill_13 = 14,	// 수호자 스킬 (원시인?)
    NationSkill_14 = 15,	// 프론티어 스킬
    HeroTournament = 16,	// 용사의 도전
    /// <summary>
    /// Max is 32, not one past HeroTournament 16, so it is not an entry count.
    /// </summary>
    Max = 32,
}
