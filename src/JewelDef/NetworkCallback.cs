/*
 * Applies the server replies for placing and removing a jewel. Each handler checks the reply's
 * itemKey against ui.currentEquipment, updates the socket at ui.jewelSocketIndex and the stored
 * equip item, then redraws the consume tab and the equip slot through Messenger broadcasts. Socket
 * writes the returned socketID into the socket, while UnSocket writes 0 and also applies the
 * returned gold.
 */
using UnityEngine;


using System.Collections;

using JewelDef;


namespace JewelDef
{
	internal class NetworkCallback : CallBackBase
	{
		public NetworkCallback () {}


		// -----------------------------------------------------------------
	//	[11]소켓장착
	//	ItemService.equipSocket
	//	- 요청 : itemKey, socketItemID, socketIndex, socketCount
	//	- 응답 : itemKey, socketKey, gold
		static public void Socket( System.Collections.Hashtable data )
		{
			if( data[ "itemKey" ] != null )
			{
				uint itemKey = uint.Parse( data[ "itemKey" ].ToString() );

				EquipItem equip = ui.currentEquipment;
				if( equip != null )
				{
					// A reply for equipment other than the one now selected is ignored, so a late
					// reply cannot change another item's sockets.
					if( equip.key == itemKey )
					{
						uint socketID = uint.Parse( data[ "socketID" ].ToString() );
						equip.SetJewel( socketID, ui.jewelSocketIndex );

						// The value is cast to long before int because it arrives boxed as a long;
						// unboxing it straight to int would throw InvalidCastException.
						int socketCount = ( int )( long )data[ "socketCount" ];
						Root.Instance.UserInfo.UpsertEquipItem( uint.Parse( data[ "socketKey" ].ToString() ), socketID, socketCount );

						uint effectKey = 11;
						// The effect key value is passed on as it stands.
						ui.Validate( 0, effectKey );

						Messenger< UIItemInventory.Tab, bool >.Broadcast( "OnBuildInventory", UIItemInventory.Tab.Consume, true, MessengerMode.DONT_REQUIRE_LISTENER );
						
						Messenger< CharInfo >.Broadcast( "OnRefreshEquipSlot", ui.character, MessengerMode.DONT_REQUIRE_LISTENER );
					}
				}
			}	
		}
		


			// -----------------------------------------------------------------
		//	[12]소켓제거
		//	ItemService.unEquipSocket
		//	- 요청 : itemKey, socketIndex
		//	- 응답 : itemKey, socketKey, gold
		static public void UnSocket( System.Collections.Hashtable data )
		{
			if( data[ "itemKey" ] != null )
			{
				uint itemKey = uint.Parse( data[ "itemKey" ].ToString() );

				EquipItem equip = ui.currentEquipment;
				if( equip != null )
				{
					if( equip.key == itemKey )
					{
						uint socketID = uint.Parse( data[ "socketID" ].ToString() );
						// Writing 0 into the socket at ui.jewelSocketIndex empties it; the reply's
						// socketID is still used for the stored item below.
						equip.SetJewel( 0, ui.jewelSocketIndex );

						int socketCount = ( int )( long )data[ "socketCount" ];
						Root.Instance.UserInfo.UpsertEquipItem( uint.Parse( data[ "socketKey" ].ToString() ), socketID, socketCount );

						uint effectKey = 11;
						ui.Validate( 0, effectKey );
						
						Messenger< UIItemInventory.Tab, bool >.Broadcast( "OnBuildInventory", UIItemInventory.Tab.Consume, true, MessengerMode.DONT_REQUIRE_LISTENER );

						Messenger< CharInfo >.Broadcast( "OnRefreshEquipSlot", ui.character, MessengerMode.DONT_REQUIRE_LISTENER );
					}
				}


				// Gold is applied whenever itemKey is present, even when the selected equipment no
				// longer matches, and the top menu is then redrawn to show it.
				Root.Instance.UserInfo.SetGold( ( int )( long )data[ "gold" ] );
				Messenger.Broadcast( "OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER );
			}
		}
	}
}
