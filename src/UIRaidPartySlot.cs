/*
 * Shows one raid party slot, which can be empty, hold a pending invite or hold a party member with
 * their characters. The slot's state is kept in two objects: goInfo is active while a member is
 * shown and goWaiting is active while an invite is pending, so IsEmpty is true only when neither
 * is active. The Show overloads activate goInfo and fill the character frames, ShowInvite records
 * the invited user's key and nickname, and HideInvite and ClearInfo drop them again. Hide keeps
 * the nickname and key while an invite is still pending.
 */
using UnityEngine;

public class UIRaidPartySlot : MonoBehaviour
{
	public UILabel labelNickName;
	public UICharacterFrameLow[] uiCharacterFrame;
	public GameObject goWaiting;
	public GameObject goInfo;
	public UILabel watingTitle;

	[HideInInspector]
	public uint PartyUserKey { get; set; }
	
	/// <summary>
	/// Last character entries shown by the Tournament and single-raid Show overloads, refreshed
	/// slot by slot (null entries included); sized for five frames.
	/// </summary>
	public CharInfo[] charInfo = new CharInfo[5];
	
	void Start()
	{
	}
	
	void Update()
	{
	}

	/// <summary>
	/// Each time the slot is re-enabled, any pending invite, nickname and key are cleared, so no
	/// earlier user carries over.
	/// </summary>
	void OnEnable()
	{
		HideInvite();
	}
	
	public void ClearInfo()
	{
		if (labelNickName != null) labelNickName.text = string.Empty;
		PartyUserKey = 0;
	}

	public void Reset()
	{
		for (int i = 0; i < 5; i++)
		{
			if (uiCharacterFrame[i] != null) uiCharacterFrame[i].Reset();
		}
	}

	/// <summary>
	/// With a null info every frame is skipped, but goInfo is still activated and the invite state
	/// is still cleared. A null character entry resets its frame so no earlier character stays
	/// visible.
	/// </summary>
	public void Show(TournamentInfo.PartyInfo info)
	{
		goInfo.SetActive(true);
		
		for (int i = 0; i < 5; i++)
		{	
			if(info ==null)
				continue;
			if(info.charInfos[i] == null)
			{
				uiCharacterFrame[i].Reset();
			}
			else if(charInfo[i] == null)
			{
				uiCharacterFrame[i].Setup(info.charInfos[i].ID,
				                          info.charInfos[i].Level,
				                          info.charInfos[i].LvEnchant,
				                          info.charInfos[i].ultimate,
				                          null);
			}
			else
			{
				uiCharacterFrame[i].Setup(info.charInfos[i].ID,
				                          info.charInfos[i].Level,
				                          info.charInfos[i].LvEnchant,
				                          info.charInfos[i].ultimate,
				                          null);
			}
			
			charInfo[i] = info.charInfos[i];	//갱신
		}
		
		// Tournament slots hide the nickname label object. HideInvite below also sets PartyUserKey
		// back to 0.
		if (labelNickName != null) labelNickName.gameObject.SetActive(false);
		HideInvite();
	}

	public void Show(UISingleRaid.RaidPartyInfo info)
	{
		goInfo.SetActive(true);
		
		// Only the first four frames and charInfo entries are touched here; the fifth keeps
		// whatever it showed before.
		for (int i = 0; i < 4; i++)
		{
			if(info.charInfos[i] == null)
			{
				uiCharacterFrame[i].Reset();
			}
			else if(charInfo[i] == null)
			{
				uiCharacterFrame[i].Setup(info.charInfos[i].ID,
				                          info.charInfos[i].Level,
				                          info.charInfos[i].LvEnchant,
				                          info.charInfos[i].ultimate,
				                          null);
			}
			else
			{
				uiCharacterFrame[i].Setup(info.charInfos[i].ID,
				                          info.charInfos[i].Level,
				                          info.charInfos[i].LvEnchant,
				                          info.charInfos[i].ultimate,
				                          null);
			}

			charInfo[i] = info.charInfos[i];	//갱신
		}
		
		if (labelNickName != null) labelNickName.gameObject.SetActive(false);
		HideInvite();
	}

	public void Show(UIRaid.RaidPartyInfo info)
	{
		// HideInvite runs first because it clears the nickname and PartyUserKey; running it last
		// would wipe the values set at the end of this method.
		HideInvite();
		goInfo.SetActive(true);
		
		for (int i = 0; i < 5; i++)
		{
			if(info.charInfos[i] == null)
			{
				uiCharacterFrame[i].Reset();		// 슬롯에 이전 유저의 정보가 남지 않도록 초기화.
			}
			else
			{
				uiCharacterFrame[i].Setup(info.charInfos[i].ID,
				                          info.charInfos[i].Level,
				                          info.charInfos[i].LvEnchant,
				                          info.charInfos[i].ultimate,
				                          null);
				                          
			}
		}
		
		if (labelNickName != null) labelNickName.text = info.nickName;
		// The user key from the party info is cast to uint, the type that PartyUserKey and
		// ShowInvite use.
		PartyUserKey = (uint)info.userKey;
	}

	public void Hide()
	{
		// While an invite is pending, the nickname and key stay so the slot still identifies the
		// invited user.
		if (!IsInviting()) ClearInfo();
		goInfo.SetActive(false);
	}

	public void ShowInvite(uint userKey, string nickName)
	{		
		if (goWaiting != null) goWaiting.SetActive(true);
		if (labelNickName != null) labelNickName.text = nickName;
		PartyUserKey = userKey;
		// The nickname fills the placeholder in the localized inviting title.
		watingTitle.text = string.Format(Localization.Localize("UI_LABEL_INVITING"), nickName);
	}

	public void HideInvite()
	{
		ClearInfo();
		if (goWaiting != null) goWaiting.SetActive(false);
	}

	public bool IsInviting()
	{
		return (goWaiting.activeSelf == true);
	}

	public bool IsExistUser()
	{
		return (goInfo.activeSelf == true);
	}

	public bool IsEmpty()
	{
		if (IsInviting()) return false;
		if (IsExistUser()) return false;
		return true;
	}
}
