using UnityEngine;

/// <summary>
/// Holds the widgets of one ranking row; filled by UIArenaRank.
/// </summary>
public class UIArenaRankItem : MonoBehaviour {
    public UICharacterFrameLow characterFrame;
    public UILabel labelNickName;
    public UILabel labelRank;
    public UILabel labelSocre;
    public UILabel labelTitle;


	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
