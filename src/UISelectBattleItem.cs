/*
 * Shows one dungeon entry in the battle selection list. SetDungeonID picks a type panel from the
 * dungeon's data, spawns a portrait of the boss monster for boss dungeons, and sets the lock
 * state, the "new" marker and the best rating by comparing against the user's last dungeon ID. It
 * runs again on every enable with the stored ID, and UISelectDungeon also calls it when filling
 * its slots.
 */
using UnityEngine;


public class UISelectBattleItem : MonoBehaviour
{
	public enum STATE
	{
		Normal = 0,
		Lock = 1,
	}
	
	public enum TYPE
	{
		Normal = 0,
		Item = 1,
		Boss = 2,
	}
	
	public int ID = -1;
	
	public XSUIState state = null;
	public XSUIState type = null;
	public XSUIState bestRating = null;
	
	public GameObject goNew = null;
	
	protected bool initialized = false;
		
	void Start ()
	{
		
	}
	
	void OnEnable ()
	{
		// Re-applies the stored ID so the lock, new and rating display is current each time the
		// item is shown.
		SetDungeonID (( uint)ID);
	}
	
	public void SetDungeonID (uint ID)
	{
		DataDungeon _instance = DataDungeon.GetByID (ID);
		
		// An unknown ID returns before anything changes, including this.ID, so the item keeps its
		// previous dungeon.
		if (_instance == null)
			return;
		
		EDungeonType _type = (EDungeonType)_instance.GetTYPE ();
		
		if (_type == EDungeonType.BattleNormal) {
			type.SetActive ("Normal");
		} else if (_type == EDungeonType.BattleItem) {
			type.SetActive ("Item");	
		} else if (_type == EDungeonType.BattleBoss) {
			GameObject _goType = type.SetActive ("Boss");
			Transform _trsCharacterSlot = GameObjectHelper.Search (_goType.transform, "CharacterSlot");
			// Clearing the slot first keeps repeated calls from stacking several boss actors.
			GameObjectHelper.DestroyAllChild (_trsCharacterSlot.gameObject);
			
			GameObject _goCharacter = (GameObject)ResourceHelper.Load ("Prefab/UI/UIBlockActor");
			_goCharacter.transform.parent = _trsCharacterSlot;
			_goCharacter.GetComponent<UIBlockActor> ().SetBlockActor (_instance.GetDUNGEON_BOSS_MONSTER_ID ().GetID ());
			_goCharacter.transform.localScale = Vector3.one;
			_goCharacter.transform.localPosition = Vector3.zero;
			_goCharacter.transform.localRotation = new Quaternion (0.0f, 180.0f, 0.0f, 1.0f);
		}
		
		if (Root.Instance != null) {
			// Example with LastDungeonID 12: dungeon 13 is locked, dungeon 12 is unlocked and
			// marked new, and dungeon 11 is unlocked without the marker.
			if (Root.Instance.UserInfo.LastDungeonID < ID)
				state.SetActive ("Lock");
			else
				state.SetActive ("Normal");
			
			if (Root.Instance.UserInfo.LastDungeonID == ID)
				goNew.SetActive (true);
			else
				goNew.SetActive (false);
			
			bestRating.SetActive (Root.Instance.UserInfo.GetDungeonRating(GameHelper.GetNormalDungeonIndex(ID)).ToString());
		}
		
		// Set last, so only a resolved dungeon's ID is kept for OnEnable and for UISelectDungeon's
		// click handler.
		this.ID = (int)ID;
	}
}
