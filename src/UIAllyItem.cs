using UnityEngine;

/// <summary>
/// Holds inspector references for one ally list entry; the class sets none of them itself, so
/// whatever fills the entry must assign them.
/// </summary>
public class UIAllyItem : MonoBehaviour
{
    public UICharacterFrameLow  characterFrame;
    public XSUIState uiState;
    public UILabel labelAllyName;
    public UILabel labelArenaTitle;
    public UILabel labelLastDate;
    public UISprite spriteArenaTitle;
    public GameObject btnSendAllyPoint;
    public UILabel labelSendAllyPoint;
    public UISprite spriteSendAllyPoint;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
