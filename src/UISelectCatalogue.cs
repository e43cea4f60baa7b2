/*
 * Lets the user choose one reward from a package whose first reward is either a character
 * selection or an item selection. Set switches every state panel to the matching mode and fills
 * the list from the reward value. It also clears the preview and the selection. The click handlers
 * parse the clicked object's parent name in the same format as the reward entries, show a preview
 * and record selectedID. OnClickSelect broadcasts the stored mail key with that ID.
 */
using UnityEngine;


public class UISelectCatalogue : UIManager
{
	/// <summary>
	/// Each state is switched to "Character" or "Item" by Set, and its content's "Title" label, if
	/// present, gets the package name.
	/// </summary>
	public XSUIState[] states = null;
	
	public XSUIList listItem = null;
	
	public UIItemFrame itemFrame = null;
	public UICharacterFrameMid characterFrameMid = null;
	
	/// <summary>
	/// Zero means nothing is chosen yet, and OnClickSelect refuses to send in that case.
	/// </summary>
	protected uint selectedID = 0;
	
	public UILabel itemName = null;
	public UILabel itemDesc = null;
	
	/// <summary>
	/// Blocks a second broadcast for the same package until Set resets it.
	/// </summary>
	protected bool isSendPacket = false;
	
	protected string mailKey = string.Empty;
	
	public enum ECatalogueType
	{
		Character = 0,
		Item = 1,
	}
	
	public override void Awake ()
	{
		base.Awake();
	}
	
	public void Set(string key, uint id)
	{
		DataPackage _instance = DataPackage.GetByID(id);	
		if (_instance == null) return;
		
		string _state = string.Empty;
		
		// Only reward slot 0 decides the mode. Any other type logs an error and returns, leaving
		// the previous list, key and selection in place.
		if ((EGoodsType)_instance.GetREWARD_TYPE(0) == EGoodsType.SelectCharacter)
		{
			_state = "Character";
		}
		else if ((EGoodsType)_instance.GetREWARD_TYPE(0) == EGoodsType.SelectItem)
		{
			_state = "Item";
		}
		else
		{
			Debug.LogError("Not Matching RewardType :" + ((EGoodsType)_instance.GetREWARD_TYPE(0)).ToString());
			return;
		}
		
		foreach (XSUIState _s in states) 
		{	
			GameObject _content = _s.SetActive(_state);		
			if (GetLabel("Title", _content) != null) GetLabel("Title", _content).text = _instance.GetNAME();	
		}
		
		listItem.ClearItems();
		// In character mode the entries are actor IDs, such as "101;102". In item mode each entry
		// is "id,count", such as "5001,3;6002,1": the id decides equipment or material, and the
		// count is passed to the frame.
		string[] _rewardValue = _instance.GetREWARD_VALUE(0).Split(';');
		
		foreach (string _v in _rewardValue) 
		{
			XSUIState _state1 = listItem.AddItem(_v, null).GetComponent<XSUIState>();	
			
			if ((EGoodsType)_instance.GetREWARD_TYPE(0) == EGoodsType.SelectCharacter)
			{
				DataActor _actor = DataActor.GetByID( uint.Parse(_v) );
				if (_actor == null) 
				{
					Debug.LogError("NotExist DataActor :" + _v);
					// The continue skips the activation at the end of the loop, so an entry with
					// missing data stays as AddItem left it.
					continue;
				}
				
				UICharacterFrameLow _actorFrame = _state1.SetActive("CharacterFrameLow").GetComponent<UICharacterFrameLow>();
				_actorFrame.Setup(_actor.GetID(), _actor.GetLEVEL(), 0, 0, null, false);
			}
			else
			{
				string[] _element = _v.Split(',');
				EBattleRewardType _type =  GameHelper.GetBattleRewardTypeByID(uint.Parse(_element[0]));
				UIItemFrame _itemFrame = _state1.SetActive("ItemFrame").GetComponent<UIItemFrame>();
				
				// A reward type other than equipment or material gets the ItemFrame state without
				// Setup but is still activated.
				if (_type == EBattleRewardType.Equipment)
				{
					DataEquipment  _equipment = DataEquipment.GetByID(uint.Parse(_element[0]));
				    if (_equipment == null) 
					{
						Debug.LogError("NotExist DataEquipment :" + _element[0]);
						continue;
					}
					
					_itemFrame.Setup(_equipment, int.Parse(_element[1]));
				}
				else if (_type == EBattleRewardType.Material)
				{
					DataMaterial _material = DataMaterial.GetByID(uint.Parse(_element[0]));
					if (_material == null) 
					{
						Debug.LogError("NotExist DataMaterial :" + _element[0]);
						continue;
					}
					
					_itemFrame.Setup(_material, int.Parse(_element[1]));	
				}
			}

			_state1.gameObject.SetActive(true);
		}
		
		// Repositioning happens once, after every entry has been added and activated.
		listItem.OnReposition();
		
		characterFrameMid.Reset();
		itemFrame.Reset();
		
		itemName.text = string.Empty;
		itemDesc.text = string.Empty;
		
		// Storing the key and resetting the selection and send flag here makes every call to Set
		// start a fresh choice.
		mailKey = key;
		selectedID = 0;
		isSendPacket = false;
	}
	
	void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}
	
	void OnEnable()
	{
		
	}
	
	void OnDisable()
	{
		
	}
	
	void OnClickCharacter(GameObject go)
	{
		// The parent's name is parsed as a plain actor ID, matching the character-mode entry
		// format.
		selectedID = uint.Parse(go.transform.parent.name);
		characterFrameMid.SetCharacterID((int)selectedID);
		
		DataActor _dataActor = DataActor.GetByID(selectedID);
		itemName.text = _dataActor.GetNAME();
		itemDesc.text = _dataActor.GetDESC();
	}
	
	void OnClickItem(GameObject go)
	{
		// The id part becomes selectedID. The count part is used only for the preview frame.
		string[] _element = go.transform.parent.name.Split(',');
		
		selectedID = uint.Parse(_element[0]);
		EBattleRewardType _type =  GameHelper.GetBattleRewardTypeByID(uint.Parse(_element[0]));
		
		if (_type == EBattleRewardType.Equipment)
		{
			DataEquipment _dataItem = DataEquipment.GetByID(selectedID);
			
			itemFrame.Setup(_dataItem, int.Parse(_element[1]));		
			itemName.text = _dataItem.GetNAME();
			itemDesc.text = _dataItem.GetDESC();	
		}
		else if (_type == EBattleRewardType.Material)
		{
			DataMaterial _dataItem = DataMaterial.GetByID(selectedID);
			
			itemFrame.Setup(_dataItem, int.Parse(_element[1]));		
			itemName.text = _dataItem.GetNAME();
			itemDesc.text = _dataItem.GetDESC();
		}

	}
	
	void OnClickClose(GameObject go)
	{
		
	}
	
	void OnClickSelect(GameObject go)
	{
		// The else branch also runs after a successful send, so pressing again shows the selection
		// error box.
		if (!isSendPacket && selectedID > 0)
		{
			Messenger<string, uint>.Broadcast("OnConfirmCataloguePackageMail", mailKey, selectedID, MessengerMode.DONT_REQUIRE_LISTENER);
			isSendPacket = true;
		}
		else
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ERROR_SELECT_CHARACTER", "CONFIRM", null, string.Empty);	
		}
	}
}
