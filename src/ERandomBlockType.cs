/// <summary>
/// Serializable so Unity can store it; Monster is 0 and Blank is last.
/// </summary>
[System.Serializable]
public enum ERandomBlockType
{
	/// 몬스터
	Monster = 0,
	/// 회복
	Heal,
	/// 함정
	Trap,
	/// 코인
	Coin,
	/// 빈칸
	Blank
}
