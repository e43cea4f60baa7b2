/*
 * Models an equipment item in the player's inventory. It reads its table row through its id,
 * builds parallel stat lists from that row plus any socketed jewels, and works out enchant level,
 * prices and attack power from EnchantExp and values the server supplies. Each action (upgrade,
 * craft, enchant, equip, sell, reassign stats) sends a named request through NetworkManager. A
 * private callback then makes the state changes: it updates this item or the user's inventory,
 * stores gold or cash, and broadcasts Messenger events for the UI. Equip stores its target
 * character and slot in fields that the confirmation and network callbacks read later.
 */
using System.Collections;
using System.Collections.Generic;

public class EquipItem : InvenItem
{
	/// <summary>
	/// Set to the current id at the start of the upgrade and craft callbacks. Only the
	/// equipped-upgrade callback then replaces id, so there it keeps the id from before the
	/// upgrade.
	/// </summary>
	public uint prev_id;

	/// <summary>
	/// Target character, recorded by Equip. The confirmation callback and the network callback both
	/// read it, so Equip must run first.
	/// </summary>
	private uint equipTargetCharacterkey;
	/// <summary>
	/// Becomes true after the first equip response. During the tutorial, Equip sends no further
	/// request once this is set, and nothing here resets it.
	/// </summary>
	private bool bSendEquip;

	/// <summary>
	/// Written by Enchant with the material string it sends to the server.
	/// </summary>
	private string enchantMaterials = string.Empty;

	/// <summary>
	/// Kept sorted by socket, with one jewel per socket, by SetJewel. Their stat pairs are appended
	/// after the item's own pairs in AssignStateValues.
	/// </summary>
	private List<JewelItem> jewels = new List<JewelItem>();
	
	/// <summary>
	/// Stays -1 until Equip stores a target slot.
	/// </summary>
	private int equipTargetSlotNo = -1;

	/// <summary>
	/// Assigning id 0 skips the stat rebuild, so StatTypes and StatValues stay null until a nonzero
	/// id is stored.
	/// </summary>
	public EquipItem()
	{
		id = 0;
		key = 0;
		characterKey = 0;
		SlotNo = -1;
		State = 0;
		EnchantExp = 0;
	}

	/// <summary>
	/// Stores key before id, and the id setter then builds the stats. No jewels exist yet at that
	/// point.
	/// </summary>
	public EquipItem(uint _key, uint _id, int _count = 1)
	{
		key = _key;
		id = _id;
		bundleCount = _count;
	}

	/// <summary>
	/// Copies the scalar fields, then re-adds each jewel by id and socket through SetJewel. The
	/// copy therefore gets new JewelItem objects tied to itself and rebuilds its stats after each
	/// jewel. bundleCount keeps its default of 0.
	/// </summary>
	public EquipItem(EquipItem other)
	{
		id = other.id;
		key = other.key;
		characterKey = other.characterKey;
		SlotNo = other.SlotNo;
		State = other.State;
		EnchantExp = other.EnchantExp;
		for(int i = 0, iend = other.jewels.Count; i < iend ; ++i)
		{
			SetJewel(other.jewels[i].id, other.jewels[i].socket);
		}
	}

	/// <summary>
	/// Looks the row up again on every access. The getters below call this repeatedly rather than
	/// keeping a copy.
	/// </summary>
	public DataEquipment data
	{
		get { return DataEquipment.GetByID(id); }
	}
	/// <summary>
	/// Storing any nonzero id rebuilds StatTypes and StatValues, so they follow the new table row
	/// after loads and upgrades.
	/// </summary>
	public override uint id
	{
		get { return base.id; }
		protected set { base.id = value;
			if (base.id > 0)
				AssignStateValues(); }
	}
	public override uint GetGRADE() { return data.GetGRADE(); }
	public override uint GetTYPE() { return data.GetTYPE(); }
	public override int GetLEVEL() { return data.GetLEVEL(); }
	public override string GetNAME() { return data.GetNAME(); }
	/// <summary>
	/// The grade color string serves as the format pattern, with the name as its only argument.
	/// </summary>
	public override string ColorName
	{
		get
		{
			DataEquipment equipData = data;
			return string.Format(GameHelper.GetEquipGradeColorToString((EEquipItemGrade)equipData.GetGRADE()), equipData.GetNAME());
		}
	}
	public uint characterKey { get; set; }
	public int State { get; set; }
	public int SlotNo { get; set; }
	public int EnchantExp { get; set; }

	/// <summary>
	/// Parallel lists: StatTypes[i] names the stat whose amount is StatValues[i].
	/// </summary>
	public List<uint> StatTypes { get; private set; }
	public List<float> StatValues { get; private set; }

	/// <summary>
	/// Rebuilds both lists in place. It first adds one pair per APPLY_STAT index that also has a
	/// MAX_APPLY_VALUE: with 3 stat types but 2 max values, only 2 pairs are added. It then adds
	/// each jewel's pairs in socket order. When the table row is missing, both lists end empty.
	/// </summary>
	private void AssignStateValues()
	{
		if (StatValues == null)
			StatValues = new List<float>();
		if (StatTypes == null)
			StatTypes = new List<uint>();
		
		// Clearing first makes each call replace the lists rather than append to them; SetJewel
		// calls this after every socket change.
		StatValues.Clear();
		StatTypes.Clear();
		DataEquipment datas = data;
		if (datas != null)
		{
			for (int i = 0, iend = datas.GetAPPLY_STATCount() ; i < iend ; ++i)
			{
				if (i < datas.GetMAX_APPLY_VALUECount())
				{
					float value = datas.GetMAX_APPLY_VALUE(i);
					StatValues.Add(value);
					uint value2 = datas.GetAPPLY_STAT(i);
					StatTypes.Add(value2);
				}
			}
			if (jewels != null)
			{
				for (int i = 0, iend = jewels.Count ; i < iend ; ++i)
				{
					for (int j = 0, jend = jewels[i].StatValues.Count ; j < jend ; ++j)
					{
						// A jewel pair is added only when both its value and its type exist at
						// index j.
						if (j < jewels[i].StatTypes.Count)
						{
							float value = jewels[i].StatValues[j];
							StatValues.Add(value);
							uint value2 = jewels[i].StatTypes[j];
							StatTypes.Add(value2);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// True when the id has an equipment row whose TYPE is from 6 to 8 inclusive. Ids with no row
	/// give false.
	/// </summary>
	public static bool isJewelClass(uint id)
	{
		DataEquipment data = DataEquipment.GetByID(id);
		if (data != null)
			return ((int)data.GetTYPE()) >= 6 && ((int)data.GetTYPE()) <= 8;
		return false;
	}

	/// <summary>
	/// Linear search by socket number; returns null for an empty socket.
	/// </summary>
	public JewelItem GetJewel(int socket)
	{
		for (int i = 0, iend = jewels.Count; i < iend; ++i)
		{
			if(jewels[i].socket == socket)
			{
				return jewels[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Replaces whatever is in the socket. The old jewel is removed first, and a new one is added
	/// only when id has a table row, so an id with no row just empties the socket. The list is then
	/// re-sorted by socket and the stats rebuilt.
	/// </summary>
	public void SetJewel(uint id, int socket)
	{
		for (int i = 0, iend = jewels.Count; i < iend; ++i)
		{
			if (jewels[i].socket == socket)
			{
				jewels.RemoveAt(i);
				break;
			}
		}
		if(DataEquipment.GetByID(id) != null)
			jewels.Add(new JewelItem(id, this, socket));
		jewels.Sort((JewelItem x, JewelItem y) => { return x.socket - y.socket; });

		AssignStateValues();
	}

	/// <summary>
	/// Matches position i against the table row's APPLY_STAT list, so jewel pairs, which sit beyond
	/// that count, are never returned. With applyEnchant the value grows by ceil(value *
	/// EnchantCount * equipItemEnchantAbilityUp / 100). For example, value 50, 3 enchants and a
	/// setting of 10 give 50 + ceil(15) = 65. Returns 0 when the stat is absent.
	/// </summary>
	public float GetStatValue(EAppliableStat type, bool applyEnchant = false)
	{
		for (int i = 0, iend = StatValues.Count ; i < iend ; ++i)
		{
			if (i < data.GetAPPLY_STATCount() && data.GetAPPLY_STAT(i) == (uint)type)
			{
				if (applyEnchant)
					return StatValues[i] + (float)System.Math.Ceiling(StatValues[i] * EnchantCount * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "equipItemEnchantAbilityUp") / 100f);
				return StatValues[i];
			}
		}
		return 0;
	}

	/// <summary>
	/// The base value scales linearly with item level, with the grade factor RG, and with (1 + A1 *
	/// EnchantCount). Grades not listed in the switch keep the default RG. Each jewel's attack
	/// power is added, and the sum is truncated toward zero.
	/// </summary>
	public int GetAttackPower()
	{
		const float MaxVal = 13000;
		const float MaxG = 0.166666698f;
		const float N1 = 0.0595238097f;
		const float A1 = 0.0399999991f;
		float RG = 0.699999988f;
		switch ((EEquipItemGrade)data.GetGRADE())
		{
			case EEquipItemGrade.Magic:
				RG = 0.800000012f;
				break;
			case EEquipItemGrade.Rare:
				RG = 0.899999976f;
				break;
			case EEquipItemGrade.Hero:
				RG = 0.949999988f;
				break;
			case EEquipItemGrade.Legend:
				RG = 1f;
				break;
		}
		float value = MaxG * (N1 * GetLEVEL() * RG * (1 + A1 * EnchantCount)) * MaxVal;
		for (int i = 0, iend = jewels.Count; i < iend; ++i)
		{
			value += jewels[i].GetAttackPower();
		}
		return (int)value;
	}

	/// <summary>
	/// The cap is level times the server value equipmentEnchantCountValue; with a value of 2, a
	/// level-10 item caps at 20.
	/// </summary>
	static public int s_maxEnchantCount(int level)
	{
		return (int)level * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "equipmentEnchantCountValue");
	}

	/// <summary>
	/// Integer division turns exp into completed steps. With need 100, exp 2050 and a cap of 20,
	/// the result is 20 &gt;= 20, so the item is at the cap.
	/// </summary>
	static public bool s_isMaxEnchant(int level, int enchantExp)
	{
        int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment");
		return (int)enchantExp / need >= s_maxEnchantCount(level);
	}

	/// <summary>
	/// Returns exp / need clamped to the cap: with need 100 and cap 20, exp 2550 gives 20 rather
	/// than 25.
	/// </summary>
	static public int s_enchant(int level, int enchantExp)
	{
        int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment");
		return (!s_isMaxEnchant(level, enchantExp)) ? (int)(enchantExp / need) : s_maxEnchantCount(level);
	}

	/// <summary>
	/// Gives an empty string below one full step, "+N" after that, and "+Max" once the cap is
	/// reached.
	/// </summary>
	static public string s_enchantString(int level, int enchantExp)
	{
        int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment");
		return (enchantExp / need) > 0 ?
			"+" + ((!s_isMaxEnchant(level, enchantExp)) ? (enchantExp / need).ToString() : "Max") : string.Empty;
	}

	/// <summary>
	/// Progress toward the next step, from the remainder. Need 100 and exp 250 give 0.5; at the cap
	/// it returns 1.
	/// </summary>
	static public float s_expRatio(int level, int enchantExp)
	{
        int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment");
		return (!s_isMaxEnchant(level, enchantExp)) ? (float)((int)enchantExp % need) / (float)need : 1;
	}

	/// <summary>
	/// The same ratio as a truncated whole percent, so 0.257 becomes "25%"; at the cap it returns
	/// "100%".
	/// </summary>
	static public string s_expRatioString(int level, int enchantExp)
	{
        int need = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment");
		return (!s_isMaxEnchant(level, enchantExp)) ? ((int)(s_expRatio(level, enchantExp) * 100)).ToString() + "%" : "100%";
	}

	/// <summary>
	/// Converts an enchant count back to exp at need per step, choosing by comparing level with the
	/// cap. With need 100 and cap 20, level 10 and count 3 give 300; when level is above the cap,
	/// the result is cap * need.
	/// </summary>
	static public int s_exp(int level, int enchantCount)
	{
        int max = s_maxEnchantCount(level);
        return level <= max ? enchantCount * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment") :
                              max * NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "needExpByEnchantEquipment");
	}

	public bool IsMaxEnchantCount { get { return s_isMaxEnchant(data.GetLEVEL(), EnchantExp); } }

    /// <summary>
    /// True only for grade 5 or higher at or above the server level limit EquipmentLimited; lower
    /// grades never count as capped here.
    /// </summary>
    public bool IsMaxUpgradeCount
    {
        get
        {
            int max = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("maxes", "EquipmentLimited");
            if ((int)data.GetGRADE() >= 5 && data.GetLEVEL() >= max)
			return true;
		    return false;
        }
    }
	/// <summary>
	/// These wrappers pass the table row's level and this item's EnchantExp to the static helpers.
	/// </summary>
	public int EnchantCount { get { return s_enchant(data.GetLEVEL(), EnchantExp); } }
	public string EnchantCountToString { get { return s_enchantString(data.GetLEVEL(), EnchantExp); } }
	public float currentExpRatio { get { return s_expRatio(data.GetLEVEL(), EnchantExp); } }
	public string currentExpRatioToString { get { return s_expRatioString(data.GetLEVEL(), EnchantExp); } }

	/// <summary>
	/// Requires the inventory to hold at least the needed count of every material in the upgrade
	/// group. It returns false when there is no group or any material is missing or short. An empty
	/// group gives true.
	/// </summary>
	public bool isUpgradable
	{
		get
		{
			DataMaterialGroup upgradeMat = data.GetUPGRADE_MATERIAL_GROUP();
			if (upgradeMat == null)
				return false;
			for (int i = 0, iend = upgradeMat.GetMATERIAL_IDCount() ; i < iend ; ++i)
			{
				DataMaterial mat;
				DataMaterial.GetDicDataMaterial().TryGetValue(GameHelper.GetIDByEnumID(upgradeMat.GetMATERIAL_ID(i)), out mat);
				MaterialItem invenMat = Root.Instance.UserInfo.GetMaterialItemByID(mat.GetID());
				if (invenMat != null)
				{
					if (invenMat.bundleCount < upgradeMat.GetMATERIAL_COUNT(i))
						return false;
				}
				else
					return false;
			}
			return true;
		}
	}
	#region CraftPath

	static public bool isAvailableCraft(DataEquipment data)
	{
		return false;
	}
	/// <summary>
	/// Walks the upgrade chain backwards. For each row whose upgrade target is id, it first
	/// recurses into that row's own predecessors and then adds the row, so ids come out oldest
	/// first. For the chain A -&gt; B -&gt; C, asking for C gives [A, B].
	/// </summary>
	static public List<uint> find_previous_step_equipments_id(uint id)
	{
		List<uint> retValues = new List<uint>();
		foreach (DataEquipment data in DataEquipment.GetDicDataEquipment().Values)
		{
			DataEquipment upgradeData = data.GetUPGRADE_ITEM_ID();
			if (upgradeData != null)
			{
				if (upgradeData.GetID() == id)
				{
					retValues.AddRange(find_previous_step_equipments_id(data.GetID()));
					retValues.Add(data.GetID());
				}
			}
		}
		return retValues;
	}

	/// <summary>
	/// Reverses the chain to nearest first and keeps only its first element. [A, B] becomes [B],
	/// the direct predecessor; a one-element list stays as it is.
	/// </summary>
	static public List<uint> find_craft_equipments_id(uint id)
	{
		List<uint> ret = find_previous_step_equipments_id(id);
		if(ret.Count > 0)
		{
			ret.Reverse();
			ret.RemoveRange(ret.Count <= 1 ? 0 : 1, ret.Count - 1);
		}
		return ret;
	}

	static public bool isCraftable(DataEquipment data)
	{
		// Grade 1 is the only grade excluded.
		if (data.GetGRADE() == 1) return false;
		return true;
	}
	#endregion

	public override UIItemInventory.Tab inventoryTab
	{
		get { return UIItemInventory.Tab.Equip; }
	}
	public override bool isEquipment
	{
		get { return true; }
	}
	public override bool isJewel
	{
		get { return false; }
	}
	/// <summary>
	/// Takes the base price from the server list enchantLevelValue at the item's level, scales it
	/// by 1 + EnchantCount * enchantGradeValue and truncates. For example, base 1000, factor 0.5
	/// and 3 enchants give 2500.
	/// </summary>
	public override int priceOfEnchant
	{
		get
		{
			ArrayList enchantPriceByLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[] { "prices", "equipment", "enchantLevelValue" });
            int v1 = int.Parse(enchantPriceByLevel[data.GetLEVEL()].ToString());
            float v2 = NetworkManager.Instance.ServerProperty.GameExtraInfos<float>(new object[] { "prices", "equipment", "enchantGradeValue" });
			return (int)(v1 * (1 + EnchantCount * v2));
		}
	}

	public override int priceOfUpgrade
	{
		get
		{
            // Picks the per-level list under prices/equipment/upgrade, keyed by the level as a
            // string, then takes the entry at the grade index.
            ArrayList upgradePriceByLevel = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>(new object[] { "prices", "equipment", "upgrade", data.GetLEVEL().ToString() });
            return int.Parse(upgradePriceByLevel[(int)data.GetGRADE()].ToString());
		}
	}

	/// <summary>
	/// Equality is by the client index idx among EquipItems, not by id or server key.
	/// </summary>
	public override bool equalTo(InvenItem other)
	{
		if (other == null || !(other is EquipItem))
			return false;

		return (idx == other.idx);
	}

    /// <summary>
    /// Every field arrives as a string. Assigning id rebuilds the stats, and each SetJewel rebuilds
    /// them again, so the final lists include both sockets. socketID1 goes to socket 0 and
    /// socketID2 to socket 1; an absent or zero id leaves that socket unchanged.
    /// </summary>
    public void SetEquipItem(Hashtable data)
    {
        key = uint.Parse((string)data["itemKey"]);
        id = uint.Parse((string)data["equipItemID"]);

        characterKey = uint.Parse((string)data["characterKey"]);
        SlotNo = int.Parse((string)data["slotNo"]);
        State = int.Parse((string)data["state"]);
        EnchantExp = int.Parse((string)data["enchantExp"]);

		if(data["socketID1"] != null && uint.Parse((string)data["socketID1"]) > 0)
			SetJewel(uint.Parse((string)data["socketID1"]), 0);
		if(data["socketID2"] != null && uint.Parse((string)data["socketID2"]) > 0)
			SetJewel(uint.Parse((string)data["socketID2"]), 1);
	}

	/// <summary>
	/// Resets to an unequipped item with no enchant exp in the given slot. Existing jewels are kept
	/// and included when the id setter rebuilds the stats.
	/// </summary>
	public void SetNewEquipItem(uint key, uint id, int slotNo)
	{
		this.id = id;
		this.key = key;
		DataEquipment data = DataEquipment.GetByID(id);
		this.characterKey = 0;
		this.SlotNo = slotNo;
		this.State = 0;
		this.EnchantExp = 0;
	}

	/// <summary>
	/// Overwrites StatValues in order from the comma-separated statValues and leaves StatTypes as
	/// they were. The server list is therefore read as matching the existing stat order.
	/// </summary>
	private void OnNetworkCallback_ReassignEquipItemStatValues(Hashtable result)
	{
        string[] s2 = ((string)result["statValues"]).Split(new char[] { ',' });
        for (int i = 0; i < s2.Length; i++)
        {
            StatValues[i] = (s2[i] != null) ? float.Parse(s2[i]) : 0f;
        }

		// The boxed value must be unboxed as long before it is narrowed to int.
		Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<EquipItem>.Broadcast("OnCompleteReassginStat", this, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	public override void ReassignStat()
	{
		// Nothing changes locally until the callback runs.
		NetworkManager.Instance.Call(OnNetworkCallback_ReassignEquipItemStatValues, "ItemService.reAssignEquipItemStatValues", key);
	}

    /// <summary>
    /// Upgrades in place. The new id replaces the old one and rebuilds the stats through the id
    /// setter, enchant exp comes from the server, and the new id is added to the book.
    /// </summary>
    private void OnNetworkCallback_UpgradeEquipItem(Hashtable result)
    {
		prev_id = id;
        id = uint.Parse(result["upgradeItemID"].ToString());
		EnchantExp = int.Parse(result["enchantExp"].ToString());

        Root.Instance.UserInfo.AddToBook(id, false);

        // The material list is ';'-separated "id,count" pairs. Each parsed pair is upserted under
        // key 0, and entries whose id or count fails to parse are skipped.
        string[] materials = result["resultMaterials"].ToString().Split(new char[] { ';' });
		foreach(string str3 in materials)
		{
			string[] s = str3.Split(new char[]{','});
			if (s.Length > 0)
			{
				uint mid = 0;
				if(uint.TryParse(s[0], out mid))
				{
					int mcount = 0;
					if(int.TryParse(s[1], out mcount))
					{
						Root.Instance.UserInfo.UpsertItem(0, mid, mcount);
					}
				}
			}
		}
		// Gold, like cash, arrives boxed as long.
		Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<EquipItem>.Broadcast("OnCompleteUpgrade", this, MessengerMode.DONT_REQUIRE_LISTENER);
        if (!Root.Instance.UserInfo.isCompleteTutorial)
        {
            Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "CompleteUpgradeEquip", MessengerMode.DONT_REQUIRE_LISTENER);
        }

    }

	/// <summary>
	/// Handles an upgrade whose result is a separate inventory stack. After the material upserts,
	/// the result stack becomes its current bundleCount plus one, or 1 when no stack exists yet.
	/// This item's id is left unchanged.
	/// </summary>
	private void OnNetworkCallback_UpgradeDontEquipItem(Hashtable result)
	{
		prev_id = id;
		string[] s3 = result["resultMaterials"].ToString().Split(new char[] { ';' });
		foreach(string str3 in s3)
		{
			string[] s = str3.Split(new char[]{','});
			if (s.Length > 0)
			{
				// This local id shadows the property, so the loop never changes the item's own id.
				uint id = 0;
				if(uint.TryParse(s[0], out id))
				{
					int count = 0;
					if(int.TryParse(s[1], out count))
					{
						Root.Instance.UserInfo.UpsertItem(0, id, count);
					}
				}
			}
		}

        uint upgradeItemKey = uint.Parse(result["upgradeItemKey"].ToString());
        uint upgradeItemId = uint.Parse(result["upgradeItemID"].ToString());

        EquipItem prevEquipItem = Root.Instance.UserInfo.GetDontEquipedItemByID(upgradeItemId);

        int bundleCount = 0;
		if (prevEquipItem != null)
		{
            bundleCount = prevEquipItem.bundleCount;
		}
        Root.Instance.UserInfo.UpsertItem(upgradeItemKey, upgradeItemId, bundleCount + 1);

		Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);

		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger<EquipItem>.Broadcast("OnCompleteUpgrade", this, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Sends the request only for an item in state 0 that is equipped (nonzero characterKey). In
	/// any other case it logs an error and sends nothing.
	/// </summary>
	public override void Uprade()
	{
		if (State != 0)
		{
            UnityEngine.Debug.LogError("this item state is changed");
			return;
		}
		if(characterKey != 0)
		{
			NetworkManager.Instance.Call(OnNetworkCallback_UpgradeEquipItem, "ItemService.upgradeEquipItem", key);
		}
		else
		{
            UnityEngine.Debug.LogError("this item is not equiped");
		}
	}

    /// <summary>
    /// Uses the same material and stack handling as the unequipped upgrade, but ends with
    /// OnCompleteMaterialCraft instead of OnCompleteUpgrade.
    /// </summary>
    private void OnNetworkCallback_CraftDontEquipItem(Hashtable result)
    {
		prev_id = id;
        string[] s3 = result["resultMaterials"].ToString().Split(new char[] { ';' });
		foreach(string str3 in s3)
		{
			string[] s = str3.Split(new char[]{','});
			if (s.Length > 0)
			{
				uint id = 0;
				if(uint.TryParse(s[0], out id))
				{
					int count = 0;
					if(int.TryParse(s[1], out count))
					{
						Root.Instance.UserInfo.UpsertItem(0, id, count);
					}
				}
			}
		}

        uint upgradeItemKey = uint.Parse(result["upgradeItemKey"].ToString());
        uint upgradeItemId = uint.Parse(result["upgradeItemID"].ToString());

        EquipItem prevEquipItem = Root.Instance.UserInfo.GetDontEquipedItemByID(upgradeItemId);

        int bundleCount = 0;
        if (prevEquipItem != null)
        {
            bundleCount = prevEquipItem.bundleCount;
        }
        Root.Instance.UserInfo.UpsertItem(upgradeItemKey, upgradeItemId, bundleCount + 1);

        Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);

        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnCompleteMaterialCraft", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public virtual void Craft()
    {
		// Sends this item's id, not its key.
		NetworkManager.Instance.Call(OnNetworkCallback_CraftDontEquipItem,
			                             "ItemService.upgradeMaterial", id);
    }

    /// <summary>
    /// EnchantCount is read before and after the new exp is stored, so the UI gets both step
    /// counts: exp 180 to 320 with need 100 goes from 1 to 3. The server's type field is cast to
    /// EEnchantSuccessType.
    /// </summary>
    private void OnNetworkCallback_EnchantEquip(Hashtable result)
    {
        string[] s3 = result["resultMaterials"].ToString().Split(new char[] { ';' });
		foreach(string str3 in s3)
		{
			string[] s = str3.Split(new char[]{','});
			if (s.Length > 0)
			{
				uint id = 0;
				if(uint.TryParse(s[0], out id))
				{
					int count = 0;
					if(int.TryParse(s[1], out count))
					{
						Root.Instance.UserInfo.UpsertItem(0, id, count);
					}
				}
			}
		}
        int prevEnchantCount = EnchantCount;
        EnchantExp = int.Parse(result["enchantExp"].ToString());
        int currentEnchantCount = EnchantCount;
        Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);
		Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<EEnchantSuccessType>.Broadcast("OnShowEquipEnchantResult", (EEnchantSuccessType)int.Parse(result["type"].ToString()), MessengerMode.DONT_REQUIRE_LISTENER);
        
        Messenger<DataEquipment, int, int>.Broadcast("OnShowEquipUpgradeSequenceForEnchant", data, prevEnchantCount, currentEnchantCount, MessengerMode.DONT_REQUIRE_LISTENER);
        if (!Root.Instance.UserInfo.isCompleteTutorial)
        {
            Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "CompleteEnchantEquip", MessengerMode.DONT_REQUIRE_LISTENER);
        }

        // Counts one enchant toward the completion tracker for each handled response.
        FenvirioSDKManager.IncrementEvent(ECompletionType.EnchantEquipment, 1);
    }

    /// <summary>
    /// Any completion string returned by the check is de-duplicated and added as the
    /// checkCompletions payload before the enchant call is made.
    /// </summary>
    public override void Enchant(string materialsIDAndCount)
    {
        string successComp = CompletionHelper.checkCompletion(ECompletionType.EnchantEquipment, "1", 1);
        if (successComp != string.Empty)
        {
            successComp = CompletionHelper.Distinct(successComp);
            NetworkManager.Instance.AddPayload("checkCompletions", successComp);
        }

        enchantMaterials = materialsIDAndCount;
		NetworkManager.Instance.Call(this.OnNetworkCallback_EnchantEquip, "ItemService.enchantEquipItem", key, materialsIDAndCount);
    }

    /// <summary>
    /// Replaces whatever is in the target slot. The old item is removed from the character, and a
    /// new equipped item is built from equipItemKey with this id and given the stored character and
    /// slot. This source stack then loses one. The old and new table rows are broadcast so the UI
    /// can compare them.
    /// </summary>
    private void OnNetworkCallback_EquipItem(Hashtable result)
    {
        CharInfo ci = Root.Instance.UserInfo.GetCharInfoByKey(equipTargetCharacterkey);
        EquipItem selectEquipItem = ci.GetEquipItemBySlotNo(equipTargetSlotNo);
        DataEquipment prevEquipData = null;
        if (selectEquipItem != null)
        {
            prevEquipData = selectEquipItem.data;
            Root.Instance.UserInfo.RemoveEquipItem(selectEquipItem.key, equipTargetCharacterkey);
        }

        uint key = uint.Parse(result["equipItemKey"].ToString());
        EquipItem newEquipItem = Root.Instance.UserInfo.AddNewEquipItemByEquiped(key, id, 0);

        if (newEquipItem != null)
        {
            newEquipItem.characterKey = equipTargetCharacterkey;
            newEquipItem.SlotNo = equipTargetSlotNo;
        }

        DataEquipment currentEquipData = data;

        EquipItem sourceItem = Root.Instance.UserInfo.GetEquipItem(this.key);
        if (sourceItem != null)
            sourceItem.bundleCount -= 1;

        Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", inventoryTab, true, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<CharInfo>.Broadcast("OnRefreshEquipSlot", ci, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("RefreshButtonMenuNavigation", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("RefreshCharSelectButtonNavigation", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnEquipTween", MessengerMode.DONT_REQUIRE_LISTENER);

        Messenger<DataEquipment, DataEquipment>.Broadcast("OnShowEquipUpgradeSequence", prevEquipData, currentEquipData, MessengerMode.DONT_REQUIRE_LISTENER);

        if (!Root.Instance.UserInfo.isCompleteTutorial)
        {
            Messenger<float, string>.Broadcast("OnMoveNextStepDelay", 0.1f, "CompleteEquip", MessengerMode.DONT_REQUIRE_LISTENER);
        }

		bSendEquip = true;
    }

    private void OnMessageBoxCallback_EquipItem(int buttonIndex, string data)
    {
        // Only index 1, which Equip labels YES by passing it second, sends the request; any other
        // button cancels.
        switch (buttonIndex)
        {
            case 1:
                NetworkManager.Instance.Call(OnNetworkCallback_EquipItem, "ItemService.equipItem",
                                             id, equipTargetCharacterkey, equipTargetSlotNo);
                break;
            default:
                break;
        }
    }

	/// <summary>
	/// During the tutorial the request goes out directly and only once, with no confirmation.
	/// Otherwise a confirmation box is shown, and its callback sends the request using the stored
	/// target.
	/// </summary>
	public override void Equip(uint characterKey, int slotIndex)
	{ 
		equipTargetCharacterkey = characterKey;
		equipTargetSlotNo = slotIndex;

        if (!Root.Instance.UserInfo.isCompleteTutorial)
		{
			if (!bSendEquip)
				NetworkManager.Instance.Call(OnNetworkCallback_EquipItem, "ItemService.equipItem",
			                             id, equipTargetCharacterkey, equipTargetSlotNo);
		}
		else
		{
			if(data.GetTYPE() == 3)
			{
				CharInfo ci = Root.Instance.UserInfo.GetCharInfoByKey(characterKey);
				if(ci != null)
				{
					// Type 3 items in slots 0-2 pair with slot+3, and higher slots pair with
					// slot-3. Two paired items with the same second stat type are not allowed.
					EquipItem ei = ci.GetEquipItemBySlotNo(slotIndex + (slotIndex < 3 ? 3 : -3));
					// For example, slot 1 checks slot 4 and slot 5 checks slot 2. Both items need
					// a second stat for the comparison to run.
					if(ei != null && ei.StatTypes.Count > 1 && this.StatTypes.Count > 1 && ei.StatTypes[1] == this.StatTypes[1])
					{
						MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_EQUIPITEM_EQUIP_EXEPTION_0", "CONFIRM");
						return;
					}
				}
			}
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EQUIPITEM_EQUIP", "NO", "YES", OnMessageBoxCallback_EquipItem);
		}
	}

    /// <summary>
    /// Sends no request; it only broadcasts OnShowEquipSell with this item.
    /// </summary>
    public override void Sell()
    {
        Messenger<EquipItem>.Broadcast("OnShowEquipSell", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Writes the server's remaining count back through UpsertEquipItem. When the local stack is at
    /// zero or below, it rebuilds the inventory and clears the selection or reselects this key,
    /// depending on that count. Otherwise it only refreshes the inventory view.
    /// </summary>
    private void OnNetworkCallback_SellEquipItem(Hashtable result)
    {
        Root.Instance.UserInfo.UpsertEquipItem(key, id, (int)(long)result["count"]);

        if (bundleCount <= 0)
        {
            Messenger<UIItemInventory.Tab, bool>.Broadcast("OnBuildInventory", inventoryTab, true, MessengerMode.DONT_REQUIRE_LISTENER);

            if ((int)(long)result["count"] <= 0)
            {
                Messenger<InvenItem>.Broadcast("OnSelectInvenItem", null, MessengerMode.DONT_REQUIRE_LISTENER);
            }
            else
            {
                Messenger<UIItemInventory.Tab, uint>.Broadcast("OnSelectInvenItemByKey", UIItemInventory.Tab.Equip, key, MessengerMode.DONT_REQUIRE_LISTENER);
            }
        }
        else
        {
            Messenger.Broadcast("OnRefreshInventory", MessengerMode.DONT_REQUIRE_LISTENER);
        }

        Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnResetEquipedDetailInfo", MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger.Broadcast("OnRefreshAllItemSlot", MessengerMode.DONT_REQUIRE_LISTENER);

        // Posts the new gold total to the gold leaderboard.
        FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
    }

    /// <summary>
    /// Ignores counts of zero or less. bundleCount is lowered before the request, so the callback
    /// sees the reduced stack: owning 3 and selling 3 leaves 0 and takes the rebuild branch.
    /// </summary>
    public override void Sell(int count)
    {
        if (count <= 0) return;

        bundleCount -= count;

        NetworkManager.Instance.Call(OnNetworkCallback_SellEquipItem,
                                     "ItemService.sellMaterial", id, count);
    }

    public override int priceOfSale
    {
        get { return GameHelper.GetSellItemPrice(id, EGoodsType.Gold); }
    }
    public override void SetUI(UIItemFrame ui)
    {
        ui.Setup(this, UIItemFrame.EStateCurrent.Normal, false);
    }

    public override void SetUI(UIItemDetailInfo ui)
    {
        ui.Setup(this, false);
    }
}
