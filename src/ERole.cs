/// <summary>
/// Hero role; All (7) is a selector that covers every role.
/// </summary>
public enum ERole
{
    None        = 0,         // 없음
    Tanker      = 1,         // 탱커
    Dealer      = 2,         // 딜러
    Healer      = 3,         // 힐러
    Reinforce   = 4,         // 강화
    Upgrade     = 5,         // 성장
    Ultimate    = 6,         // 필살
    All         = 7,         // 전체
}
