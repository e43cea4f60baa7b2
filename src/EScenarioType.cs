/// <summary>
/// Scenario kind grouped by character class.
/// </summary>
public enum EScenarioType
{
    None,
    MainHero,       // 메인 히어로
    SubHero,        // 서브 히어로
    Normal,         // 일반
    Boss,           // 보스
    Vehicle,        // 탈것
}
