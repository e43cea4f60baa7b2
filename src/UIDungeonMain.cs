/*
 * Drives the dungeon HUD: the dungeon and floor names, the gold, companion and item counters, six
 * character frames, and pooled notice popups. It caches the dungeon info once in Awake. While
 * enabled it listens for four Messenger events and removes the same four on disable. Menu,
 * speed-up and chat clicks are passed on as Messenger broadcasts.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;

public class UIDungeonMain : UIManager 
{
	// 현재 층 ID
	protected int floor;
	// 던전 제목
	public GameObject dungeonTitle;
	// 던전 이동 제목
	public GameObject subTitle;
	// 던전 명
	public UILabel dungeonName;
	// 층
	public UILabel floorName;

	public XSUIIncrementNumberLabel labelGold;
	public XSUIIncrementNumberLabel labelCompanion;
	public XSUIIncrementNumberLabel labelItem;
	// 알림 표시
	public GameObject dungeonMessage;
	// 액티브 스킬 List
	public UIDungeonSkillList dungeonSkillList;

	protected DungeonInfo dungeonInfo;
	public UIDungeonMainFrame[] dungeonMainFrame;
	
	private void Awake()
	{
		dungeonInfo = GameDataManager.Instance.GetDungeonInfo ();
	}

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
		Messenger.AddListener("OnShowDungeonTitle", OnShowDungeonTitle);
		Messenger<int>.AddListener("OnShowDungeonSubTitle", OnShowDungeonSubTitle);
		Messenger<string, DungeonSystem.EDungeonEffect, object>.AddListener("OnShowNoticeUI", OnShowNoticeUI);
		Messenger.AddListener("OnRefreshCharacterSlot", OnRefreshCharacterSlot);
		// Refreshes on every enable, so the HUD catches up on changes made while it was hidden.
		Refresh ();
	}
	
	void OnDisable()
	{
		Messenger.RemoveListener("OnShowDungeonTitle", OnShowDungeonTitle);
		Messenger<int>.RemoveListener("OnShowDungeonSubTitle", OnShowDungeonSubTitle);
		Messenger.RemoveListener("OnRefreshCharacterSlot", OnRefreshCharacterSlot);
		Messenger<string, DungeonSystem.EDungeonEffect, object>.RemoveListener("OnShowNoticeUI", OnShowNoticeUI);
	}

	void Refresh()
	{
		if (dungeonInfo == null)
		{
			return;
		}

		dungeonName.text = dungeonInfo.data.GetNAME();
		floorName.text = DungeonSystem.Instance.floorName[floor];

		labelGold.label.text = dungeonInfo.Gold.ToString();
		labelCompanion.label.text = dungeonInfo.GetCharacterCount().ToString();
		labelItem.label.text = dungeonInfo.GetItemCount().ToString();

		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();		
		// Slots 0-4 mirror the current deck and slot 5 the ally, so dungeonMainFrame needs at
		// least six entries.
		for(int i = 0 ; i < 5 ; ++i)
		{
			CharInfo charInfo = deckInfo.GetCharInfo(i);
			if (charInfo != null)
			{
				dungeonMainFrame[i].gameObject.SetActive(true);
				dungeonMainFrame[i].Setup(charInfo);
			}
			else
				dungeonMainFrame[i].gameObject.SetActive(false);
		}
		
		if (dungeonInfo.AllyInfo != null)
		{
			dungeonMainFrame[5].Setup(dungeonInfo.AllyInfo.GetMainCharInfo());
			dungeonMainFrame[5].gameObject.SetActive(true);
		}
		else
			dungeonMainFrame[5].gameObject.SetActive(false);
	}

	/// <summary>
	/// Updates only each frame's Dead/Normal state, not its setup; empty deck slots are left as
	/// they are.
	/// </summary>
	protected void OnRefreshCharacterSlot()
	{
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		for(int i = 0 ; i < 5 ; ++i)
		{
			CharInfo charInfo = deckInfo.GetCharInfo(i);
			if (charInfo != null)
			{
				if (charInfo.IsDie())
				{
					dungeonMainFrame[i].state.SetActive("Dead");
				}
				else
				{
					dungeonMainFrame[i].state.SetActive("Normal");
				}
			}

		}

		if (dungeonInfo.AllyInfo != null)
		{
			if (dungeonInfo.AllyInfo.GetMainCharInfo().IsDie())
			{
				dungeonMainFrame[5].state.SetActive("Dead");
			}
			else
			{
				dungeonMainFrame[5].state.SetActive("Normal");
			}
		}
	}

	void OnShowDungeonTitle()
	{
		DataDungeon data = DataDungeon.GetByID(dungeonInfo.ID);
		dungeonTitle.SetActive(true);
		UILabel label = GetControlGameObject("labelDungeonName", dungeonTitle).GetComponent<UILabel>(); 
		label.text = data.GetNAME();
	}

	void OnShowDungeonSubTitle(int floor)
	{
		subTitle.SetActive(true);
		UILabel label = GetControlGameObject("labelDungeonName", subTitle).GetComponent<UILabel>(); 
		if (DungeonSystem.Instance != null)
		{	
				label.text = DungeonSystem.Instance.floorName[floor];
				floorName.text = DungeonSystem.Instance.floorName[floor];
			this.floor = floor;
		}
	}

	protected void OnShowNoticeUI(string content, DungeonSystem.EDungeonEffect type, object value)
	{
		// Spawns a copy of the message template from the "PLAYGUI" pool and copies the template's
		// local transform onto it.
		Transform temp = PoolManager.Pools["PLAYGUI"].Spawn(dungeonMessage.transform);
		temp.localPosition = dungeonMessage.transform.localPosition;
		temp.localScale = dungeonMessage.transform.localScale;
		temp.localRotation = dungeonMessage.transform.localRotation;
		GetLabel("Notice", temp.gameObject).text = content;
		temp.gameObject.SetActive(true);

		UIFilledSprite frameSprite = temp.GetComponentInChildren<UIFilledSprite>();

		if(type == DungeonSystem.EDungeonEffect.GetCompanion)
		{
			frameSprite.spriteName = "Unit";

			// The count already includes the new companion, so the label gets count minus one and
			// the count.
			labelCompanion.Setup(dungeonInfo.GetCharacterCount() - 1, dungeonInfo.GetCharacterCount(), 1.5f, "##");
		}
		else if(type == DungeonSystem.EDungeonEffect.GetItem)
		{
			frameSprite.spriteName = "Item";
			labelItem.Setup(dungeonInfo.GetItemCount() - 1, dungeonInfo.GetItemCount(), 1.5f, "##");
		}
		else if(type == DungeonSystem.EDungeonEffect.GetGold)
		{
			frameSprite.spriteName = "Coin";

			// value holds the amount just gained: with Gold 500 and value 120 the label gets 380
			// and 500.
			int _old_gold = int.Parse(value.ToString());
			labelGold.Setup(dungeonInfo.Gold - _old_gold, dungeonInfo.Gold, 1.5f, "##");
		}
		else
		{
			frameSprite.spriteName = "Unit";
		}
	}

	void OnCheckSpeedUp(UICheckbox check)
	{
		// Without the VIP level nothing is broadcast or saved.
		if(!GameHelper.CanUseContentByVIPLevel("SpeedUp"))
		  return;

		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}
	
	void OnClickMenu(GameObject go)
	{
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EXIT_DUNGEON", "NO", "YES", OnMessageBoxCallback_RetryRequestDungeon, string.Empty);
	}
	
	protected void OnMessageBoxCallback_RetryRequestDungeon(int index, string data)
	{
		// Button index 1 exits the dungeon; any other index resumes play.
		if (index == 1)
		{
			// 던전 퇴장
			Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			// 던전 진행
			Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

    void OnClickChat(GameObject go)
    {
		Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
    }
}
