using UnityEngine;

/// <summary>
/// (서버에서 받아오는)유저의 레벨업을 위한 정보들의 클래스.
/// </summary>
public class UserLevelUp
{
	/// <summary>
	/// Plain data filled from the server response.
	/// </summary>
	public int Level;
	public int Exp;
	public int Cost;
	public int Stamina;
	public int AllyCount;
}
