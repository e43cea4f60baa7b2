/// <summary>
/// 로비 액터 타입
/// </summary>
public enum LobbyActorType
{
    /// <summary>
    /// Lobby actor role; None is the default and means no role.
    /// </summary>
    None,                       ///< 해당사항 없음
    CurrentDeckActor,           ///< 현재 설정된 덱에 있는 액터
    NotCurrentDeckActor,        ///< 현재 설정되지 않은 덱에 있는 액터
    SummonActor,                ///< 캐릭터 연출 액터
    EnchantTargetActor,         ///< 강화 캐릭터 액터
    EnchantMaterialActor        ///< 강화 재료 액터
}
