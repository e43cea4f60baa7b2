/*
 * Fills one row of a mailbox list from a MailInfo, or an arena reward row from a SimpleInfo, with
 * a title, description, elapsed and remaining time, a get button and a list of reward icons.
 * RefreshMailItem keeps the mail in currentMailInfo and calls GetMailDesc for the text and
 * RefreshRewardItem for the icons. RefreshRewardItem adds one list entry per reward and hands each
 * to RefreshRewardItemValue, which activates the child state named after the goods type and fills
 * its label or frame. The press handler reads currentMailInfo or simplePackageID to choose which
 * item info to show, so one of the two setup methods must have run first.
 */
using UnityEngine;

public class UIMailBoxItem : MonoBehaviour {

	public XSUIState rewardState;
	public UILabel labelTitle;
	public UILabel labelDesc;
	public UILabel labelTime;
	public GameObject btnGet;
	public UILabel labelGet;
	public UISprite spriteBackground;
	public UILabel	labelAllyPoint;
	public XSUIList listRewardItem;
	public GameObject guideArrow;
	/// <summary>
	/// Set by RefreshMailItem and null before that; OnPressShowSimpleInfo treats null as an arena
	/// reward row.
	/// </summary>
	private MailInfo currentMailInfo;
	// The package of an arena reward row (SimpleSetup), which has no mail.
	private uint simplePackageID;
	

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	private void OnEnable()
	{
	}
	
	/// <summary>
	/// Builds a colored text for one reward. For amount types, "value name" is placed into that
	/// type's color format string: for example, Gold with 500 gives MSG_GOLD_COLOR formatted with
	/// "500" followed by the localized gold name. For Character, Equipment and Material, value is a
	/// table ID and that entry's name is used. Gacha and Package types ignore value. Any type not
	/// in the switch returns an empty string.
	/// </summary>
	public string GetMailDesc(EGoodsType type, int value)
	{
		string result = string.Empty;

		switch(type)
		{
			case EGoodsType.Cash:
				string cash = string.Format("{0} {1}", value, Localization.instance.Get("MSG_CASH"));
				result = string.Format(Localization.instance.Get("MSG_CASH_COLOR"), cash);
				break;
			case EGoodsType.Gold:
				string gold = string.Format("{0} {1}", value, Localization.instance.Get("MSG_GOLD"));
				result = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), gold);
				break;
			case EGoodsType.SkullRing:
				string skullRing = string.Format("{0} {1}", value, Localization.instance.Get("MSG_SKULLRING"));
				result = string.Format(Localization.instance.Get("MSG_SKULLRING_COLOR"), skullRing);
				break;
			case EGoodsType.Trophy:
				string trophy = string.Format("{0} {1}", value, Localization.instance.Get("MSG_TROPHY"));
				result = string.Format(Localization.instance.Get("MSG_TROPHY_COLOR"), trophy);
				break;
			case EGoodsType.Silver:
				string silver = string.Format("{0} {1}", value, Localization.instance.Get("MSG_SILVER"));
				result = string.Format(Localization.instance.Get("MSG_SILVER_COLOR"), silver);
				break;
			case EGoodsType.Gem:
				string gem = string.Format("{0} {1}", value, Localization.instance.Get("MSG_GEM"));
				result = string.Format(Localization.instance.Get("MSG_GEM_COLOR"), gem);
				break;
			case EGoodsType.AllyPoint:
				string allyPoint = string.Format("{0} {1}", value, Localization.instance.Get("MSG_ALLYPOINT"));
				result = string.Format(Localization.instance.Get("MSG_ALLYPOINT_COLOR"), allyPoint);
				break;
			case EGoodsType.Stamina:
				string stamina = string.Format("{0} {1}", value, Localization.instance.Get("MSG_STEMINA"));
				result = string.Format(Localization.instance.Get("MSG_STAMINA_COLOR"), stamina);
				break;
			case EGoodsType.PStamina:
				string pstamina = string.Format("{0} {1}", value, Localization.instance.Get("MSG_PSTEMINA"));
				result = string.Format(Localization.instance.Get("MSG_PSTEMINA_COLOR"), pstamina);
				break;
			case EGoodsType.Character:
				DataActor actor = null;
				DataActor.GetDicDataActor().TryGetValue((uint)value, out actor);
				var characterName = actor.GetNAME();
				result = string.Format(Localization.instance.Get("MSG_CHARACTER_COLOR"), characterName);
				break;
			case EGoodsType.CharacterGacha:
				string characterGachaName = Localization.instance.Get("MSG_CHARACTER_GACHA");
				result = string.Format(Localization.instance.Get("MSG_CHARACTER_GACHA_COLOR"), characterGachaName);
				break;
			case EGoodsType.Equipment:
				DataEquipment equipment = null;
				DataEquipment.GetDicDataEquipment().TryGetValue((uint)value, out equipment);
				var equipmentName = equipment.GetNAME();
				result = string.Format(Localization.instance.Get("MSG_EQUIPMENT_COLOR"), equipmentName);
				break;
			case EGoodsType.EquipmentGacha:
				string equipmentGachaName = Localization.instance.Get("MSG_EQUIPMENT_GACHA");
				result = string.Format(Localization.instance.Get("MSG_EQUIPMENT_GACHA_COLOR"), equipmentGachaName);
				break;
			case EGoodsType.Material:
				DataMaterial material = null;
				DataMaterial.GetDicDataMaterial().TryGetValue((uint)value, out material);
				var materialName = material.GetNAME();
				result = string.Format(Localization.instance.Get("MSG_MATERIAL_COLOR"), materialName);
				break;
			case EGoodsType.MaterialGacha:
				string materialGachaName = Localization.instance.Get("MSG_MATERIAL_GACHA");
				result = string.Format(Localization.instance.Get("MSG_MATERIAL_GACHA_COLOR"), materialGachaName);
				break;
			case EGoodsType.ItemGacha:
				string itemGachaName = Localization.instance.Get("MSG_ITEM_GACHA");
				result = string.Format(Localization.instance.Get("MSG_ITEM_GACHA_COLOR"), itemGachaName);
				break;
			case EGoodsType.Package:
				string packageName = Localization.instance.Get("MSG_PACKAGE");
				result = string.Format(Localization.instance.Get("MSG_PACKAGE_COLOR"), packageName);
				break;			
		}
		
		return result;
	}

	public void RefreshMailItem(UIMailBox.Tab state, MailInfo info)
	{
		if (info == null)
		{
			return;
		}
		currentMailInfo = info;

		// The enum name selects the matching child of rewardState, so a subType of Gold activates
		// the state named "Gold".
		string stateGetResult = ((EGoodsType)info.subType).ToString();

		if (rewardState != null)
		{
			rewardState.SetActive(stateGetResult);
			
			RefreshRewardItem((EGoodsType)info.subType, info.value, info.count);

		}		
	
		var title = Localization.instance.Get(info.title);
		title = DatabaseHelper.OnLocalization(title);
		// [aaaaaa]...[-] is NGUI color markup that greys the word "from" between the title and the
		// sender.
		labelTitle.text = string.Format("'{0}' [aaaaaa]from[-] {1} ", title, info.sendUserNick);
		labelDesc.text = GetMailDesc((EGoodsType)info.subType, info.value);
		// The space separates the goods text from the localized message appended next.
		labelDesc.text += " ";

		var message = Localization.instance.Get(info.message);
		message = DatabaseHelper.OnLocalization(message);

		labelDesc.text += message;

		// 출석관련은 추가
		if(info.mainType == 6 || info.mainType == 20)
		{
			labelDesc.text += Localization.instance.Get("ATTENDANCE_MSG");
			
		}
		
		// Elapsed time since receiveDate, then either an infinite-validity text when validDays is
		// 0, or the time left until receiveDate plus validDays. For example, a mail received 3
		// days ago with validDays 7 has about 4 days left.
		labelTime.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(info.receiveDate) + " " + Localization.instance.Get("BEFORE");
		if(info.validDays == 0)
		{
			labelTime.text += Localization.instance.Get("MSG_MAIL_VALIDDAYS_INFINITE");
		}
		else
		{
			labelTime.text += string.Format(Localization.instance.Get("MSG_MAIL_VALIDDAYS_REMAIN_TIME"),
		                                TimeHelper.GetDiffTimeToCurrentTimeAnGetString(info.receiveDate.AddDays(info.validDays)));
		}
		// The button is shown when the confirm value is below 10 or the mail carries goods
		// (nonzero subType); only a mail with no goods and a confirm value of 10 or more hides it.
		btnGet.SetActive((int)info.confirm < 10 || info.subType != 0);

		// On the Message tab the button reads as delete; on every other tab it reads as get.
		if (state == UIMailBox.Tab.Message)
			labelGet.text = Localization.instance.Get("UI_LABEL_MESSAGE_DELETE");
		else
			labelGet.text = Localization.instance.Get("UI_LABEL_MESSAGE_GET");

		Color c = Color.white;
		// Mails already confirmed as messages get a grey background; all others stay white.
		if (info.confirm == EMailConfirmType.ConfirmMessage)
		{
				c = Color.grey;
		}
		UIManager.SetColor(spriteBackground, c);

		// Follows the last dungeon to its battle area and then to its region. The guide arrow is
		// shown only on the Gacha tab when that region ID is 600000.
		uint LASTDUNGEON_ID = (uint)Root.Instance.UserInfo.LastDungeonID;
		DataDungeon pDungeonData = DataDungeon.GetByID(LASTDUNGEON_ID);
		DataBattleArea pBattleAreaData = pDungeonData.GetBATTLEAREA_ID();		
		uint REGION_ID = pBattleAreaData.GetREGION_ID().GetID();
		if (state == UIMailBox.Tab.Gacha && REGION_ID == 600000)
		{
			guideArrow.SetActive(true);
		}
		else 
		{
			guideArrow.SetActive(false);
		}
	}
	
	/// <summary>
	/// Clears the list, then adds entries. A package adds one entry per reward, named by its index
	/// ("0", "1", ...). Any other type adds a single entry named after the type. If the package ID
	/// is not in the table, the list stays empty. OnReposition lays out whatever was added.
	/// </summary>
	public void RefreshRewardItem(EGoodsType type, int value, int count =0 )
	{
		listRewardItem.ClearItems();
		if (type == EGoodsType.Package)
		{
			DataPackage package = null;
			if (DataPackage.GetDicDataPackage().TryGetValue((uint)value, out package))
			{
				for(int i=0; i<package.GetREWARD_TYPECount(); i++)
				{
					var go = listRewardItem.AddItem(i.ToString(), gameObject);
					go.SetActive(true);
					// Reward type 20 also gets a character gacha icon built from its value.
					if(package.GetREWARD_TYPE(i) == 20)
						GameHelper.SetCharacterGachaIcon(go, package.GetREWARD_VALUE(i));

					// Values of reward type 12 hold "id,count". For example, "3001,5" passes
					// "3001" as the value and 5 as the count.
					if (package.GetREWARD_TYPE(i) == 12)
					{
						string[] reward = package.GetREWARD_VALUE(i).Split(',');
						RefreshRewardItemValue(go, (EGoodsType)package.GetREWARD_TYPE(i), reward[0], int.Parse(reward[1]));
					}
					else
					{
						RefreshRewardItemValue(go, (EGoodsType)package.GetREWARD_TYPE(i), package.GetREWARD_VALUE(i) );
					}
				}				
			}
		}
		else
		{
			var go = listRewardItem.AddItem(type.ToString(), gameObject);
			go.SetActive(true);
			// Only Material passes the mail's count; every other type uses the default count of 0.
			if (type == EGoodsType.Material)
			{
				RefreshRewardItemValue(go, type, value.ToString(), count);
			}
			else
			{
				RefreshRewardItemValue(go, type, value.ToString());
				if(type == EGoodsType.CharacterGacha)
					GameHelper.SetCharacterGachaIcon(go, value.ToString());
			}
		}

		listRewardItem.OnReposition();
	}

	/// <summary>
	/// Uses the first XSUIState under go (inactive children included) and activates its child named
	/// after the type; it returns if there is no such child. For goods types, the first label shows
	/// value as text. For Character, Equipment and Material, value becomes a uint ID and fills the
	/// first matching frame. Equipment always shows a count of 1, while Material shows count.
	/// </summary>
	public void RefreshRewardItemValue(GameObject go, EGoodsType type, string value, int count = 0)
	{
		XSUIState[] states = go.GetComponentsInChildren<XSUIState>(true);
		if (states.Length > 0)
		{
			GameObject root = states[0].SetActive(type.ToString());
			if (root == null)
				return;
			UILabel[] labels = root.GetComponentsInChildren<UILabel>(true);
			if (labels != null && labels.Length > 0)
			{
				if(GameHelper.IsGoods(type))
				{
					labels[0].text = value;
					labels[0].gameObject.SetActive(true);
				}
			}

			if(type == EGoodsType.Character)
			{
				UICharacterFrameLow[] itemFrames = root.GetComponentsInChildren<UICharacterFrameLow>(true);
				if (itemFrames.Length > 0)
				{
					uint id;
					// A numeric value such as "1001" is used directly; any other text is converted
					// through GameHelper.GetIDByEnumID.
					bool result = uint.TryParse(value, out id);
					if(!result)
						id = GameHelper.GetIDByEnumID(value);
					
					UIManagerHelper.SetCharacterFrameLowByID(itemFrames[0].gameObject, id, false, true);
				}
			}
			else if(type == EGoodsType.Equipment)
			{
				UIItemFrame[] itemFrames = root.GetComponentsInChildren<UIItemFrame>(true);
				if (itemFrames.Length > 0)
				{
					uint id;
					bool result = uint.TryParse(value, out id);
					if(!result)
						id = GameHelper.GetIDByEnumID(value);
					
					UIManagerHelper.SetItemFrame(itemFrames[0].gameObject, id, 1, true);
				}
			}
			else if(type == EGoodsType.Material)
			{
				UIItemFrame[] itemFrames = root.GetComponentsInChildren<UIItemFrame>(true);
				if (itemFrames.Length > 0)
				{
					uint id;
					bool result = uint.TryParse(value, out id);
					if(!result)
						id = GameHelper.GetIDByEnumID(value);
					
					UIManagerHelper.SetItemFrame(itemFrames[0].gameObject, id, count, true);
				}				
			}
		}		
	}
	
	/// <summary>
	/// Fills an arena reward row. The description is the arena-title label plus the text for
	/// "ARENA_" and the enum name. The time, ally point and button texts are cleared. The package
	/// ID is kept for OnPressShowSimpleInfo, and the row's icons are the package's rewards.
	/// </summary>
	public void SimpleSetup(SimpleInfo info)
	{
		labelTitle.text = info.title;
		labelDesc.text = Localization.Localize("UI_LABEL_ARENATITLE") + " : " + Localization.Localize("ARENA_" + info.arenaTitleValue.ToString());
		labelTime.text = string.Empty;
		labelAllyPoint.text = string.Empty;
		labelGet.text = string.Empty;
		simplePackageID = info.packageID;
		RefreshRewardItem(EGoodsType.Package, (int)info.packageID);
	}

	void OnClickGet(GameObject go)
	{
	}

	/// <summary>
	/// For a package row, the package comes from simplePackageID or from the mail's value. Other
	/// mails parse the pressed object's own name as an EGoodsType and pass the mail's value.
	/// </summary>
	void OnPressShowSimpleInfo(GameObject go)
	{
		// package item simple info; an arena reward row (SimpleSetup) has no mail and lists a package
		if (currentMailInfo == null || currentMailInfo.subType == 24)
		{
			// The pressed object's parent name is the reward index set in RefreshRewardItem (a
			// single reward's is its type's name, so it is read for a package only).
			int rewardIdx = int.Parse(go.transform.parent.name);
			DataPackage package = null;
			if (DataPackage.GetDicDataPackage().TryGetValue(currentMailInfo == null ? simplePackageID : (uint)currentMailInfo.value, out package))
			{
				// Only these four reward types open the info popup, and only when the reward value
				// parses as a uint; any other reward shows nothing.
				if(package.GetREWARD_TYPE(rewardIdx) == 20 ||
				   package.GetREWARD_TYPE(rewardIdx) == 21 ||
				   package.GetREWARD_TYPE(rewardIdx) == 23 ||
				   package.GetREWARD_TYPE(rewardIdx) == 22)
				{
					uint id;
					bool result = uint.TryParse(package.GetREWARD_VALUE(rewardIdx), out id);
					if(result)
					{
						Root.Instance.CommonUIManager.OnShowOtherItemSimpleInfo((EGoodsType)package.GetREWARD_TYPE(rewardIdx), (int)id);
					}
				}
			}			
		}
		// CharacterGacha, EquipmentGacha, MaterialGacha, ItemGacha , Cash ...
		else		
		{
			Root.Instance.CommonUIManager.OnShowOtherItemSimpleInfo((EGoodsType)System.Enum.Parse(typeof(EGoodsType), go.name), currentMailInfo.value);
		}
	}

	/// <summary>
	/// Hides the popup that OnPressShowSimpleInfo opened.
	/// </summary>
	void OnReleaseHideSimpleInfo()
	{
		Root.Instance.CommonUIManager.OnHideOtherItemSimpleInfo();
	}
	
	/// <summary>
	/// The input for SimpleSetup: row title, package whose rewards are listed, and arena title
	/// shown in the description.
	/// </summary>
	public class SimpleInfo
	{
		public string title;
		public uint packageID;
		public EArenaTitle arenaTitleValue;
	}
}
