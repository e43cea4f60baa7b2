/*
 * Wraps a material or potion stack, reads its static data from DataMaterial by id, and runs the
 * server calls for crafting, using and selling it. The static helpers walk the DataMaterial table
 * backwards along upgrade links to find what a material is crafted from and whether the user can
 * afford it. Each request method stores what its reply handler needs, such as the target character
 * or the sell count, in a field before the call. Each handler writes the server's counts and gold
 * into UserInfo, then broadcasts Messenger events so the inventory, top menu and other screens
 * redraw.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class MaterialItem : InvenItem
{
	/// <summary>
	/// Set by Consume before the request and read by its reply handler to find the character whose
	/// exp changes.
	/// </summary>
	private uint targetConsumeCharacterKey;


	public MaterialItem ( uint _key, uint _id, int _bundleCount )
	{
		key = _key;
		id = _id;
		bundleCount = _bundleCount;
	}


	/// <summary>
	/// Looked up on each access rather than cached, so every getter below follows the current id.
	/// </summary>
	public DataMaterial data
	{
		get
		{
			return DataMaterial.GetByID( id );
		}
	}

	public override uint id
	{
		get
		{
			return base.id;
		}
		protected set
		{
			base.id = value;
		}
	}
	public override uint GetGRADE()
	{
		return data.GetGRADE();
	}
	public override uint GetTYPE()
	{
		return data.GetTYPE();
	}
	#region
	public override int GetLEVEL()
	{
		return data.GetLEVEL();
	}
	#endregion
	public override string GetNAME()
	{
		return data.GetNAME();
	}

	/// <summary>
	/// Returns every material that upgrades into data, directly or through a chain, with each one
	/// placed after its own predecessors. For a chain where A upgrades to B and B upgrades to C,
	/// asking for C finds B, recurses to get [A], then adds B, giving [A, B].
	/// </summary>
	public static List<DataMaterial> find_previous_step_materials( DataMaterial data )
	{
		List<DataMaterial> result = new List<DataMaterial>();

		foreach( DataMaterial d in DataMaterial.GetDicDataMaterial().Values )
		{
			DataMaterial upgrade = d.GetUPGRADE_ITEM_ID();
			if( upgrade != null )
			{
				if( upgrade.GetID() == data.GetID() )
				{
					result.AddRange( find_previous_step_materials( d ) );

					result.Add( d );
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Same walk as find_previous_step_materials but keyed by ID, so it returns IDs in the same
	/// order.
	/// </summary>
	public static List<uint> find_previous_step_materials_id( uint id )
	{
		List<uint>  result = new List<uint>();

		foreach( DataMaterial d in DataMaterial.GetDicDataMaterial().Values )
		{
			DataMaterial upgrade = d.GetUPGRADE_ITEM_ID();
			if( upgrade != null )
			{
				if( upgrade.GetID() == id )
				{
					result.AddRange( find_previous_step_materials_id( d.GetID() ) );

					result.Add( d.GetID() );
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Reversing moves the last-added entry, which is always a direct predecessor, to the front,
	/// and RemoveRange keeps only that entry: [A, B] becomes [B, A] and then [B]. With one entry,
	/// RemoveRange(0, 0) removes nothing, so the result holds at most one material.
	/// </summary>
	public static List<DataMaterial> find_craft_materials( DataMaterial data )
	{
		List<DataMaterial> result = find_previous_step_materials( data );

		if( result.Count > 0 )
		{
			result.Reverse();

			result.RemoveRange( result.Count <= 1 ? 0 : 1, result.Count - 1 );
		}

		return result;
	}

	/// <summary>
	/// ID version of find_craft_materials, with the same result of at most one entry.
	/// </summary>
	public static List<uint> find_craft_materials_id( uint id )
	{
		List<uint> result = find_previous_step_materials_id( id );

		if( result.Count > 0 )
		{
			result.Reverse();

			result.RemoveRange( result.Count <= 1 ? 0 : 1, result.Count - 1 );
		}

		return result;
	}
	/// <summary>
	/// Crafting needs a source material, at least the server's materialUpgradeNeedCount of each
	/// listed material in the user's stock, and enough gold for the price.
	/// </summary>
	public static bool isAvailableCraft( DataMaterial data )
	{
		List<DataMaterial> list = find_craft_materials( data );
		if( list.Count <= 0 )
		{
			return false;
		}


		int minimumCount = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(
			"etc",
			"materialUpgradeNeedCount"
		);
			
		int averagePrice = 0;
		for( int i = 0; i < list.Count; ++i )
		{
			MaterialItem materialItem = Root.Instance.UserInfo.GetMaterialItemByID( list[i].GetID() );
			
			if( materialItem == null || materialItem.bundleCount < minimumCount )
			{
				return false;
			}
			
			averagePrice += materialItem.priceOfUpgrade;
		}
		
		// The list holds at most one entry, so this average equals that item's priceOfUpgrade.
		averagePrice /= list.Count;

		return Root.Instance.UserInfo.Gold >= averagePrice;
	}

	/// <summary>
	/// Checks only that a source material exists, not stock or gold.
	/// </summary>
	public static bool isCraftable( DataMaterial data )
	{
		return data != null && find_craft_materials( data ).Count > 0;
	}

	#region InvenItem

	/// <summary>
	/// Both potion types go to the consume tab; everything else goes to Etc.
	/// </summary>
	public override UIItemInventory.Tab inventoryTab
	{
		get
		{
			return data.GetTYPE() == (uint)EMaterialType.CharacterPotion ||
			data.GetTYPE() == (uint)EMaterialType.EquipmentPotion
				? UIItemInventory.Tab.Consume : UIItemInventory.Tab.Etc;
		}
	}
	public override bool isConsumable { get { return GetTYPE() == ( uint )EMaterialType.CharacterPotion || GetTYPE() == ( uint )EMaterialType.EquipmentPotion; } }
	public override bool isMaterial { get { return true; } }

	public override int priceOfSale { get { return GameHelper.GetSellItemPrice( id , EGoodsType.Gold ); } }
	public override int priceOfEnchant { get { return 0; } }
	/// <summary>
	/// Equipment materials index the server's per-level list by grade, e.g. a level 2, grade 3
	/// material reads element 3 of prices/upgradeMaterial/equipment/2. Skill materials index a
	/// single list by grade, and all other types cost 0.
	/// </summary>
	public override int priceOfUpgrade
	{
		get
		{
			int price = 0;

			if ( this.data.GetTYPE() == (uint)EMaterialType.Equipment )
			{
				System.Collections.ArrayList arr_materialUpgradeEquipment = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>( "prices", "upgradeMaterial", "equipment", this.data.GetLEVEL().ToString() );
				price = int.Parse( arr_materialUpgradeEquipment[( int )this.data.GetGRADE()].ToString() );
			}
			else if ( this.data.GetTYPE() == (uint)EMaterialType.Skill )
			{
				System.Collections.ArrayList arr_materialUpgradeSkill = NetworkManager.Instance.ServerProperty.GameExtraInfos<System.Collections.ArrayList>( "prices", "upgradeMaterial", "skill" );
				price = int.Parse( arr_materialUpgradeSkill[( int )this.data.GetGRADE()].ToString() );
			}

			return price;
		}
	}


	/// <summary>
	/// Matches on idx alone, so two MaterialItems with the same idx are equal whatever their key or
	/// id.
	/// </summary>
	public override bool equalTo( InvenItem other )
	{
		if( other == null || !(other is MaterialItem) )
		{
			return false;
		}

		return this.idx == other.idx;
	}


	#region Uprade

	// -----------------------------------------------------------------
	//	[14]재료ITEM조합
	//	ItemService.upgradeMaterial
	//	- 요청 : upgradeItemIndex
	//	- 응답 : upgradeItemKey, upgradeItemID
	private void OnNetworkCallback_UpgradeMaterial( System.Collections.Hashtable result )
	{
		// The reply holds entries separated by ';', each with two numbers separated by ','; an
		// entry whose numbers fail to parse is skipped.
		string[] resultMaterials = result["resultMaterials"].ToString().Split( ';' );
		foreach( string m in resultMaterials )
		{
			string[] pair = m.Split( ',' );
			if( pair.Length > 0 )
			{
				uint idx = 0;
				if( uint.TryParse( pair[0], out idx ) )
				{
					int count = 0;
					if( int.TryParse( pair[1], out count ) )
					{
						Root.Instance.UserInfo.UpsertItem( 0, idx, count );
					}
				}
			}
		}

		uint upgradeItemKey = uint.Parse( result[ "upgradeItemKey" ].ToString() );
		uint upgradeItemID = uint.Parse( result[ "upgradeItemID" ].ToString() );
		// The crafted item's new count is the local bundle count plus one, or 1 if the user had
		// none.
		MaterialItem upgradeItem = Root.Instance.UserInfo.GetMaterialItemByID( upgradeItemID );
		int count2 = 0;
		if( upgradeItem != null )
		{
			count2 = upgradeItem.bundleCount;
		}
		Root.Instance.UserInfo.UpsertItem( upgradeItemKey, upgradeItemID, count2 + 1 );

		Root.Instance.UserInfo.SetGold( ( int )( long )result[ "gold" ] );
		Messenger.Broadcast( "OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER );
		Messenger.Broadcast("OnCompleteMaterialCraft",MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Only the item id is sent; OnNetworkCallback_UpgradeMaterial handles the reply.
	/// </summary>
	public override void Uprade()
	{
		NetworkManager.Instance.Call
		(
			OnNetworkCallback_UpgradeMaterial,
			"ItemService.upgradeMaterial",
			new object[]{
				id
			}
		);
	}

	#endregion	// Upgrade


	#region Consume

	// -----------------------------------------------------------------
//	[18]캐릭터POTION사용
//	ItemService.useCharacterPotion
//	- 요청 : characterKey, potionItemID
//	- 응답 : itemKey, remainCount, exp
	private void OnNetworkCallback_ConsumeMaterial( System.Collections.Hashtable result )
	{
		int remainCount = ( int )( long )result[ "remainCount" ];
		// The server's remainCount is stored first, and then the local bundle is reduced by one
		// for this use.
		Root.Instance.UserInfo.UpsertMaterialItem( key, id, remainCount );


		bundleCount -= 1;

		// When the character detail window is absent, the server count stands in as the client
		// count, so the check below passes.
		int clientCount = remainCount;
		UICharacterDetailInfo ui = UIWindowManager.Instance.GetUIWindowComponent<UICharacterDetailInfo>( "CharacterDetailInfo" );
		if( ui != null )
		{
			clientCount = ui.uiInventory.GetItemCount( inventoryTab, key );
		}

		// When the counts agree, an empty bundle is removed from the inventory and a non-empty one
		// is redrawn; when they differ, the tab is rebuilt from stored data.
		if( remainCount == clientCount )
		{
			if( bundleCount <= 0 )
			{
				Messenger< UIItemInventory.Tab, int >.Broadcast( "OnRemoveInvenItem", inventoryTab, idx, MessengerMode.DONT_REQUIRE_LISTENER );
			}
			else
			{
				Messenger.Broadcast( "OnRefreshInventory", MessengerMode.DONT_REQUIRE_LISTENER );
			}
		}
		else
		{
			Debug.LogError( "[ItemInventory] Invalid Consume Count!   server count : " + remainCount + "   local count : " + clientCount );
			Messenger< UIItemInventory.Tab, bool >.Broadcast( "OnBuildInventory", inventoryTab, true, MessengerMode.DONT_REQUIRE_LISTENER );
		}
		
		CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey( targetConsumeCharacterKey );
		// The new exp comes from the reply, applied to the character stored by Consume.
		charInfo.Exp = int.Parse( result[ "exp" ].ToString() );

		Messenger< MaterialItem >.Broadcast( "OnCompleteConsume", this, MessengerMode.DONT_REQUIRE_LISTENER );


		int isMaster = ( int )( long )result[ "isMaster" ];
		// An isMaster value of 1 marks the character as master and queues a reward popup with the
		// values given here.
		if( isMaster == 1 )
		{
			Root.Instance.UserInfo.SetCharacterMaster( charInfo.ID );
			CompletionHelper.AddCompletionPopup(
					Localization.instance.Get( "UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_TITLE" )
					,EGoodsType.Cash
					,10.ToString()
					,1.ToString()
					,Localization.instance.Get( "UI_LABEL_CHARACTER_MASTER_SYSTEM_REWARD_DESC" )
			);
			UIMissionPopup.TurnUp();
		}

		// During the tutorial, a step advance is scheduled after 0.1 seconds.
		if( !Root.Instance.UserInfo.isCompleteTutorial )
		{
			Messenger< float, string >.Broadcast( "OnMoveNextStepDelay", 0.1f, "CompleteConsume", MessengerMode.DONT_REQUIRE_LISTENER );
		}
	}

	public override void Consume( uint characterKey )
	{
		// Nothing is sent for an empty stack. The target character is stored before the call
		// because the reply handler reads it.
		if( bundleCount > 0 )
		{
			targetConsumeCharacterKey = characterKey;

			NetworkManager.Instance.Call
			(
				OnNetworkCallback_ConsumeMaterial,
				"ItemService.useCharacterPotion",
				new object[]{
					characterKey,
					id
				}
			);
		}
	}

	#endregion	// Consume


	#region Sell

	/// <summary>
	/// This overload only asks a listener to show the sell dialog; the request itself goes through
	/// Sell(int).
	/// </summary>
	public override void Sell()
	{
		Messenger< MaterialItem >.Broadcast( "OnShowMaterialSell", this, MessengerMode.DONT_REQUIRE_LISTENER );
	}


	// -----------------------------------------------------------------
//	[19]재료ITEM판매
//	ItemService.sellMaterial
//	- 요청 : materialItemID, count
//	- 응답 : gold, count
	int sellCount;
	/// <summary>
	/// Subtracts sellCount, which Sell(int) stored before the request, from the local bundle, and
	/// uses the server's count to decide what stays selected.
	/// </summary>
	private void OnNetworkCallback_SellMaterial( System.Collections.Hashtable result )
	{
		Root.Instance.UserInfo.UpsertMaterialItem( key, id, ( int )( long )result[ "count" ] );
		bundleCount -= sellCount;



		// Once the local bundle is used up, the tab is rebuilt. The item stays selected by key if
		// the server still reports some left; otherwise the selection is cleared.
		if( bundleCount <= 0 )
		{
			Messenger< UIItemInventory.Tab, bool >.Broadcast( "OnBuildInventory", inventoryTab, true, MessengerMode.DONT_REQUIRE_LISTENER );
			if( (int)(long)result[ "count" ] <= 0 )
			{
				Messenger< InvenItem >.Broadcast( "OnSelectInvenItem", null, MessengerMode.DONT_REQUIRE_LISTENER );
			}
			else
			{
				Messenger< UIItemInventory.Tab, uint >.Broadcast( "OnSelectInvenItemByKey", inventoryTab, key, MessengerMode.DONT_REQUIRE_LISTENER );
			}
		}
		else
		{
			Messenger.Broadcast( "OnRefreshInventory", MessengerMode.DONT_REQUIRE_LISTENER );
		}

		Root.Instance.UserInfo.SetGold( ( int )( long )result[ "gold" ] );
		Messenger.Broadcast( "OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER );
		Messenger.Broadcast( "OnResetMaterialDetailInfo", MessengerMode.DONT_REQUIRE_LISTENER );

		Messenger.Broadcast( "OnRefreshSkill", MessengerMode.DONT_REQUIRE_LISTENER );
		Messenger.Broadcast( "OnRefreshAllItemSlot", MessengerMode.DONT_REQUIRE_LISTENER );
		
		// The new gold total is posted to the gold leaderboard after it is stored.
		FenvirioSDKManager.PostingScoreToLeaderboard( EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold );
	}
	public override void Sell( int count )
	{
		// A count of zero or less sends nothing.
		if( count <= 0 )
		{
			return;
		}
		sellCount = count;
		NetworkManager.Instance.Call
		(
			OnNetworkCallback_SellMaterial,
			"ItemService.sellMaterial",
			new object[]{
				id,
				sellCount
			}
		);
	}


	#endregion	// Sell

	public override void SetUI( UIItemFrame ui )
	{
		ui.Setup( this, UIItemFrame.EStateCurrent.Normal );
	}
	public override void SetUI( UIItemDetailInfo ui )
	{
		ui.Setup( data, false );
	}

	#endregion	// InvenItem
}
