/*
 * Fills the victory screen each time it is enabled and turns each of its buttons into an Exit
 * play-state broadcast. Refresh reads the current DungeonInfo and shows the nation portrait, one
 * of three random localized win lines, the clear exp and gold counts, and a reward list built from
 * the dungeon's items. Unlike the defeat screen it makes no server call on exit; Retry and Select
 * Battle only set UIWindowManager flags first.
 */
using UnityEngine;

public class UIDungeonResult : UIManager
{
	public UIResultDeckItem[]		resultDeckItem;
	
	public XSUIIncrementNumberLabel	labelExp;
	public XSUIIncrementNumberLabel	labelGold;
	public XSUIList					listReward;
	
	// 최종 승리 게임 연출
	public XSUIState				portrait;
	public UILabel					labelWin;
	
	private void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		Refresh();
	}

	/// <summary>
	/// slotNo must be a valid index into resultDeckItem; the slot is filled and then shown.
	/// </summary>
	public void SetResultDeckItem(int slotNo, CharInfo charInfo, int gainExp)
	{
		resultDeckItem[slotNo].SetResultDeckItem(charInfo, gainExp);
		resultDeckItem[slotNo].gameObject.SetActive(true);
	}
	
	void Refresh()
	{
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		if (dungeonInfo == null)
			return;

		portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		
		labelWin.text	= Localization.instance.Get("UI_LABEL_WIN_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString() + Random.Range(0, 3));

		// DeckInfo
		DeckInfo deckInfo	= Root.Instance.UserInfo.GetCurrentDeckInfo();
		int i = 0;
		// Only visibility is set here; slot contents come from SetResultDeckItem. A slot whose
		// deck position is empty is hidden even if SetResultDeckItem had shown it.
		foreach (UIResultDeckItem item in resultDeckItem) 
		{
			CharInfo charInfo = deckInfo.GetCharInfo(i);
			if (charInfo != null)
			{
				item.gameObject.SetActive(true);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
			++i;
		}

		// EXP, Gold
		labelExp.Setup(0, dungeonInfo.data.GetCLEAR_EXP(), 1.5f, "##");
		labelGold.Setup(0, dungeonInfo.Gold, 1.5f, "##");
		
		// Item, Character
		listReward.ClearItems();
		for (int i1 = 0; i1 < dungeonInfo.GetItemCount(); i1++)
		{
			// Each reward entry is keyed by its item ID as a string.
			GameObject	goItem		= listReward.AddItem(dungeonInfo.GetItem(i1).ID.ToString());
			XSUIState	state		= GetControlComponent<XSUIState>("State", goItem);
			
			// The reward type picks the sub-state: characters use the character frame, equipment
			// an item frame with count 0, and materials an item frame with their stored count. Any
			// other type leaves the state untouched, but the entry is still shown.
			EBattleRewardType	eType	= GameHelper.GetBattleRewardTypeByID(dungeonInfo.GetItem(i1).ID);
			if (eType == EBattleRewardType.Character)
			{
				GameObject	goChar			= state.SetActive("Character");
				UICharacterFrameLow	frame	= this.GetControlComponent<UICharacterFrameLow>("CharacterFrameLow", goChar);
				frame.Setup(dungeonInfo.GetItem(i1).ID, 1, 0, 0, null, false);
			}
			else if (eType == EBattleRewardType.Equipment)
			{
				GameObject	goItemFrame		= state.SetActive("Item");
				UIItemFrame	frame			= this.GetControlComponent<UIItemFrame>("ItemFrame", goItemFrame);
				frame.Setup(DataEquipment.GetByID(dungeonInfo.GetItem(i1).ID), 0, UIItemFrame.EStateCurrent.Normal, false);
			}
			else if (eType == EBattleRewardType.Material)
			{
				GameObject	goItemFrame		= state.SetActive("Item");
				UIItemFrame	frame			= this.GetControlComponent<UIItemFrame>("ItemFrame", goItemFrame);
				frame.Setup(DataMaterial.GetByID(dungeonInfo.GetItem(i1).ID), dungeonInfo.GetItem(i1).Count, UIItemFrame.EStateCurrent.Normal, false);
			}
			
			goItem.SetActive(true);
		}
		
		// Repositioned once, after all rewards are added.
		listReward.OnReposition();
	}
	
	void OnClickHome()
	{
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickRetry()
	{
		UIWindowManager.Instance.RestoreSceneWindow = true;
		
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickSelectBattle()
	{
		UIWindowManager.Instance.AddReservedEnableUIWindow(new string[] {"LobbyMain", "SelectWorld", "SelectBattleArea", "SelectDungeon"});
		
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
