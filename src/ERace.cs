// MonsterDictionary.htm 파일의  종족정보
public enum ERace
{
	/// <summary>
	/// Values below MaxCharRace (20) are character races; members after it are additional races.
	/// Keep the explicit numbers, since MaxCharRace marks a bound only while character races stay
	/// below 20.
	/// </summary>
	None				= 0,	/// 공통
	Human				= 1,	/// 인간
	Elf					= 2,	/// 엘프
	Dwarf				= 3,	/// 드워프
	Minotaur			= 4,	/// 미노타우르스
	Goblin				= 5,	/// 고블린
	Harpy				= 6,	/// 하피
	Fairy				= 7,	/// 페어리
	Gryphon				= 8,	/// 그리폰
	Ogre				= 9,	/// 오우거
	Vanga				= 10,	/// 반가
	Undead				= 11,	/// 언데드
	Orc					= 12,	/// 오크
	Lizardman			= 13,	/// 리자드맨
	Werewolf			= 14,	/// 울프맨
	Gnoll				= 15,	/// 놀
	Devil				= 16,	/// 데빌
	Gargoyle			= 17,	/// 가고일
	RaidMonster			= 18,	/// 레이드 전용 몬스터
	Vehicle				= 19,	/// 탈것
    MaxCharRace			= 20,	/// 여기까지 Chracter Race
    Gnome               = 21,   /// 놈
    Hobit               = 22,   /// 호빗
    Dragonkind          = 23,   /// 용족
    Siren               = 24,   /// 인어족
    Dragon              = 25,   /// 페르문드용 - 정상적인 용족은 Dragonkind
}
