/// <summary>
/// Material category. Values are explicit, so add new categories with the next free number after
/// EventMaterial (8).
/// </summary>
public enum EMaterialType
{
	None = 0,                               /// 해당 사항 없음
	Character = 1,                          /// 캐릭터
	Equipment = 2,                          /// 장비
	Skill = 3,                              /// 스킬
	CharacterPotion = 4,                    /// 캐릭터 경험치(물약)
	EquipmentPotion = 5,                    /// 장비 강화경험치(물약)
	DungeonTicket = 6,                      /// 던전 입장권       
	Antiquity = 7,                          /// 유물
	EventMaterial = 8,						/// 이벤트 재료
}
