using UnityEngine;

/// <summary>
/// Holds references to one ranking row's widgets; filled by UITournamentRank.
/// </summary>
public class UITournamentRankItem : MonoBehaviour 
{
	public UICharacterFrameLow characterFrame;

	public UILabel labelNickName;

	public UILabel labelRank;

	public UILabel labelTitle;

	void Start()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
