/*
 * Shows the dungeons of one battle area. SetDungeon fills the header labels from the area's data
 * and picks a layout named after the dungeon count. It fills that layout's slots through
 * UISelectBattleItem.SetDungeonID and loads the background of the area's last dungeon. When the
 * screen is enabled with no area set, the area comes from the current battle info. Clicking an
 * unlocked item stores its ID and opens the SelectAlly window with it.
 */
using UnityEngine;
using System.Collections.Generic;


public class UISelectDungeon : UIManager 
{
	private const int MAX_BATTLE_PATTERN = 5;
	
	/// <summary>
	/// Zero means no area is set, which makes OnEnable load the area from the current battle info.
	/// </summary>
	public uint battleAreaID = 0;
	public uint selelectDungeonID = 0;
	
	public XSUIState battlePattern = null;
	public Transform itemDungeonArrow;
	
	public GameObject battleGroundPosition = null;
	
	public XSUIState portrait = null;
	
	public UILabel labelName;
	public UILabel labelScript;
	public UILabel labelDesc;

	protected bool initialized = false;
	
	public override void Awake ()
	{
		base.Awake ();
	}
	
	void Start () 
	{
		initialized = true;
	}
	
	void OnEnable ()
	{
		 portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		
		// Once SetDungeon has stored an area, later enables keep it and skip reloading.
		if (battleAreaID == 0)
		{
			BattleInfo _battleInfo = GameDataManager.Instance.GetBattleInfo();
			
			SetDungeon(_battleInfo.DataDungeon.GetBATTLEAREA_ID().GetID());
			selelectDungeonID = _battleInfo.DataDungeon.GetID();
		}
	}
	
	void OnDisable ()
	{
		
	}
	
	/// <summary>
	/// Only re-activates the lobby and the world and area selection windows.
	/// </summary>
	void OnClickBack (GameObject go)
	{
		Root.Instance.GetUIManager("LobbyState").gameObject.SetActive(true);
		UIWindowManager.Instance.GetUIWindow("SelectWorld").gameObject.SetActive(true);
		UIWindowManager.Instance.GetUIWindow("SelectBattleArea").gameObject.SetActive(true);
	}
	
	public virtual bool SetDungeon (uint battleAreaID)
	{
		DataBattleArea _dataBattleArea = DataBattleArea.GetByID(battleAreaID);		
		if (_dataBattleArea == null)
		{
			Debug.LogError("Not Exist BattleArea" + battleAreaID);
			return false;
		}
		
		// Stored before the dungeon check, so an area without dungeons still becomes the current
		// area even though false is returned.
		this.battleAreaID = battleAreaID;
		
		// The area name is followed by its localized difficulty in brackets.
		labelName.text = _dataBattleArea.GetNAME() + "[" + Localization.instance.Get(((ERegionDifficulty)(int)_dataBattleArea.GetREGION_ID().GetDIFFICULTY()).ToString()) + "]";
		labelDesc.text = _dataBattleArea.GetDESC();
		labelScript.text = Localization.instance.Get("UI_LABEL_BATTLE_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		
		Dictionary<uint, DataDungeon> _dataDungeons = GameHelper.GetDungeonByBattleAreaID(battleAreaID);
		if (_dataDungeons.Count <= 0)
		{
			Debug.LogError("Not Exist Battle" + battleAreaID);
			return false;
		}	
		
		// For example, three dungeons activate "Battle3", whose slots "SelectBattleItem1" to
		// "SelectBattleItem3" are filled in the dictionary's iteration order.
		GameObject _goBattle = battlePattern.SetActive( "Battle" + _dataDungeons.Count );
		// The arrow shows only while a navigation target exists. It is re-parented under the
		// matching item, and if no item matches it stays where it was.
		itemDungeonArrow.gameObject.SetActive (UIMaterialNavigate.navigatedDungeonID != 0);
		
		int i = 0;
		foreach (DataDungeon _p in _dataDungeons.Values) 
		{
			UISelectBattleItem _UISelectBattleItem = GameObjectHelper.Search(_goBattle.transform, "SelectBattleItem" + (i+1)).GetComponent<UISelectBattleItem>();
			
			_UISelectBattleItem.SetDungeonID(_p.GetID());
			++i;
			
			if (_p.GetID() == UIMaterialNavigate.navigatedDungeonID)
			{
				itemDungeonArrow.parent = _UISelectBattleItem.transform;
			}
		}
		
		SpawnBackground(GameHelper.GetLastDungeonByBattleAreaID(this.battleAreaID).GetID());
		return true;
	}
	
	protected void SpawnBackground(uint dungeonID)
	{
		// Old background objects are removed first so only the new one remains under the position.
		GameObjectHelper.DestroyAllChild(battleGroundPosition);
	
		DataDungeon _dataDungeon = DataDungeon.GetByID(dungeonID);
		GameObject _background = (GameObject)ResourceHelper.Load("Prefab/Battle/BattleGround/" + _dataDungeon.GetBATTLEGROUND_PREFAB_NAME());
		_background.transform.parent = battleGroundPosition.transform;
		_background.SetActive(true);
	}

	void OnClickSelectBattleItem (GameObject go)
	{
		UISelectBattleItem _UISelectBattleItem = go.GetComponent<UISelectBattleItem>();
		
		// The lock is read from the item's state object, which SetDungeonID set from the user's
		// last dungeon ID.
		if (_UISelectBattleItem.state.GetActive().name.Equals("Lock"))
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_LOCK_DUNGEON", "CONFIRM", null, string.Empty);
			return;
		}
		
		// Kept in a field so OnEnable and later steps can refer to the chosen dungeon.
		selelectDungeonID = ( uint )_UISelectBattleItem.ID;
		
		UIWindow _window = UIWindowManager.Instance.OnShowUIWindow("SelectAlly");
		
		_window.GetComponent<UISelectAlly>().Set(selelectDungeonID);
	}
}
