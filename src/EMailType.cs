/// <summary>
/// Mail source. Values are implicit and in declaration order, so inserting a member renumbers
/// everything after it; add new sources only at the end.
/// </summary>
public enum EMailType
{
	Message = 0,            //일반 메시지 메일
	Present,                //포상
	Mission,
	Arena,
	WheelOfDestiny,
	Event,
	Attendance,             // 출석
	MasterSystem,           //스승제도
	SupportTool,            //SupportTool에서 보내진 메일
	Monthly,
	PartySystem,
    Tutorial,               //튜토리얼
	HeroEvent,              // HeroEvent
	PackageShop,            // 패키지샵
    Quest,                  // 퀘스트 시스템
	RewardServer,           // 보상 서버
	Recommendation,         // 추천
	GetRecommendation,      // 추천 보상
	GuildAttendance,        // 길드 출석보상
	HeroTournament,         // 히어로토너먼트
	ReturnAttendance,       // 복귀 출석
}
