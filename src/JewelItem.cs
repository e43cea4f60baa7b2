/*
 * Represents a jewel as an EquipItem that shows in the consume tab. Upgrade, enchant and equip
 * only log a message, and crafting defers to the base class. socketPair maps the jewel's data type
 * to the equipment type it fits. The three-argument constructor records the jewel's ID, the item
 * it sits in and its socket index.
 */
using UnityEngine;

using JewelDef;

//================================================
//	EquipItem(X)
//------------------------------------------------
public class JewelItem : EquipItem
{
	public JewelItem () { }
	public JewelItem (
			uint key,
			uint id,
			int count
		)
		:base( key, id, count )
	{ }

	/// <summary>
	/// Only id, parent and socket are set here; key and count keep whatever the base parameterless
	/// constructor leaves.
	/// </summary>
	public JewelItem ( uint id, EquipItem parent, int socket )
	{
		this.id = id;
		this.parent = parent;
		this.socket = socket;
	}
	
	
	public EquipItem parent { get; private set; }
	public int socket { get; private set; }

	#region InvenItem


	public override void Uprade()
	{
		Debug.Log( "jewel can not Uprade!" );
	}

	public override void Craft()
	{
		base.Craft ();
	}

	public override void Enchant( string materialsIDAndCount )
	{
		Debug.Log( "jewel can not Enchant!" );
	}


	public override void Equip( uint characterKey, int slotIndex )
	{
		Debug.Log( "jewel can not Equip!" );
	}


	public override UIItemInventory.Tab inventoryTab { get{ return UIItemInventory.Tab.Consume; } }
	public override bool isEquipment { get { return false; } }
	public override bool isJewel { get{ return true; } }


	#endregion	// InvenItem


	#region Equipment;

	/// <summary>
	/// Ruby maps to Weapon, Sapphire to Armor and Topaz to Accessory; any other type gives None.
	/// </summary>
	public EEquipItemType socketPair
	{
		get
		{
			EEquipItemType type = ( EEquipItemType )( int )data.GetTYPE();
			
			switch( type )
			{
				case EEquipItemType.Ruby:		return EEquipItemType.Weapon;
				case EEquipItemType.Sapphire:	return EEquipItemType.Armor;
				case EEquipItemType.Topaz:		return EEquipItemType.Accessory;
				default:						return EEquipItemType.None;
			}
		}
	}


		



	#endregion	// Equipment;

}
