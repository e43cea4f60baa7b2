/*
 * Shows one tournament party of five members in fixed frames, optionally hidden behind blind
 * overlays, with a total attack power label.
 */
using UnityEngine;

public class UITournamentPartySlot : MonoBehaviour {
	
    public UICharacterFrameLow[] uiCharacterFrame;
	public GameObject goInfo;
	public UILabel labelAttackPowerValue;
	
	[HideInInspector]
	public CharInfo[] charInfo = new CharInfo[5];
	
	[HideInInspector]
	public uint PartyUserKey { get; set; }
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnEnable()
	{
		
	}
	
	public void Show(TournamentInfo.PartyInfo info, bool isBlind = false, int attackPower = 0)
	{
		goInfo.SetActive(true);
		
		// A passed-in attack power of 0 means sum it from the members; any other value is shown as
		// given.
		bool sumAttackPower = (attackPower == 0);
				
		// Exactly five slots are filled, so uiCharacterFrame and info.charInfos need at least five
		// entries.
		for (int i=0; i<5; ++i)
		{
			Transform blind = GameObjectHelper.Search(uiCharacterFrame[i].transform, "Blind");
						
			// With no party, every slot is skipped and keeps its old frame and charInfo entry.
			if (info == null)
			{
				continue;
			}
			
			// Empty slot: the frame is cleared, and the overlay is shown only when blind.
			if (info.charInfos[i] == null || info.charInfos[i].ID <= 0)
			{
				if (blind != null)
				{
					blind.gameObject.SetActive(false);
					if (isBlind == true)
					{
						blind.gameObject.SetActive(true);	
					}
				}
				
				uiCharacterFrame[i].Reset();
				labelAttackPowerValue.text = "0";
			}
			else
			{
				if (isBlind == true)
				{
					// Blind hides identity, but the member still counts toward the sum; members of
					// 1000, 1200 and 800 sum to 3000, yet the label shows ? while blind.
					uiCharacterFrame[i].Reset();
					if (blind != null)
					{
						blind.gameObject.SetActive(true);
					}
				}
				else
				{
					uiCharacterFrame[i].Setup(info.charInfos[i].ID, info.charInfos[i].Level, info.charInfos[i].LvEnchant, info.charInfos[i].ultimate, null);
					if (blind != null)
					{
						blind.gameObject.SetActive(false);
					}
				}
				
				if (sumAttackPower)
				{
					attackPower += info.charInfos[i].GetAttackPower();
				}
			}
			
			// The entry is stored even when empty, so charInfo mirrors the party slot by slot.
			charInfo[i] = info.charInfos[i];
		}
		
		if (isBlind == false)
		{
			labelAttackPowerValue.text = attackPower.ToString();
		}
		else
		{
			labelAttackPowerValue.text = "?";
		}
	}
}
