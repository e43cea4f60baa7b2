/// <summary>
/// When a package popup is checked. Values are implicit; LoginAndEnterShop covers both Login and
/// EnterShop moments, so it is a separate value, not a combination.
/// </summary>
public enum EPackageShopPopupType
{
    None = 0,

    Login,                  // 로그인시
    EnterShop,              // 상점 입장시
    LoginAndEnterShop,      // 로그인시, 상점 입장시 모두 검사

    DefeatBattle,           // 전투 패배시

    SkilMaterial,           // 재료 획득처에서 스킬 재료 확인시
    CharacterMaterial,      // 재료 획득처에서 캐릭터 재료 확인시
    EquipmentMaterial,      // 재료 획득처에서 장비 재료 확인시

    EquipmentEnchant,       // 장비 인첸트 실패시
}
