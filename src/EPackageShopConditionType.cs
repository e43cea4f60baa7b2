// 패키지샵 조건에 쓰이는 데이터 타입
public enum EPackageShopConditionType
{
    /// <summary>
    /// Player value a package condition reads.
    /// </summary>
    None = 0,

    UserLevel = 1,  
    VipLevel = 2,
    LastDungeonID = 3,
}
