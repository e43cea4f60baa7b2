/*
 * Base class for inventory items. It holds the table id, server key, client index and stack count,
 * plus a new-item flag whose changes adjust a static count shared by all items. Subclasses
 * override the table getters, classification flags, prices and action methods, whose base versions
 * return zero, false or empty values, or do nothing.
 */
using UnityEngine;
public class InvenItem
{
	//Properties
    uint _id;
	/// <summary>
	/// EquipItem overrides this and rebuilds its stats when a nonzero id is stored.
	/// </summary>
	public virtual uint id { get { return _id; } protected set { _id = value; } }
	public virtual uint GetGRADE() { return 0; }
	public virtual uint GetTYPE() { return 0; }
	public virtual int GetLEVEL() { return 0; }//item level
	public virtual string GetNAME() { return "invenItem"; }

	public virtual string ColorName { get { return string.Empty; } }
	public uint key { get; protected set; }//server key
	public int idx { get; set; }//client key

	protected bool cloneItem = false;

	public int bundleCount { get; set; }

	private bool newLabel = false;
	static public int newCount { get; set; }

	/// <summary>
	/// Only an actual change of the flag touches newCount. Passing false for changeStaticCount
	/// flips the flag without counting or broadcasting. newCount is never decremented below zero; a
	/// clear at zero logs an error instead.
	/// </summary>
	public void SetNewFlag(bool isNew, bool changeStaticCount = true)
	{
		if (newLabel != isNew)
		{
			newLabel = isNew;
			if (changeStaticCount)
			{
				if (isNew)
				{
					newCount += 1;
				}
				else
				{
					if(newCount > 0)
						newCount -= 1;
					else
						Debug.LogError("It is not New Character!");
				}
				Messenger.Broadcast("RefreshButtonMenuNotice", MessengerMode.DONT_REQUIRE_LISTENER);
			}
		}
	}

	public bool isNew { get { return newLabel; } }
	/// <summary>
	/// Unless overridden, it logs an error and returns Tab.Max.
	/// </summary>
	public virtual UIItemInventory.Tab inventoryTab { get { Debug.LogError("This Item is Invnalid! - id(" + id + ")"); return UIItemInventory.Tab.Max; } }
	public virtual bool isConsumable { get { return false; } }
	public virtual bool isEquipment { get { return false; } }
	public virtual bool isMaterial { get { return false; } }
	public virtual bool isJewel { get { return false; } }

	public virtual int priceOfSale { get { return 0; } }
	public virtual int priceOfEnchant { get { return 0; } }
	public virtual int priceOfUpgrade { get { return 0; } }

	//Methods
	public virtual bool equalTo(InvenItem other)
	{
		return false;
	}

	public virtual void ReassignStat() { }

	public virtual void Uprade() { }
	public virtual void Enchant(string materialsKeyAndCount) { }

	public virtual void Equip(uint characterKey, int slotIndex) { }

	public virtual void Consume(uint characterKey) { }

    public virtual void Sell() { }
    public virtual void Sell(int count){}

	public virtual void SetUI(UIItemFrame ui) {}
	public virtual void SetUI(UIItemDetailInfo ui) { }	
}
