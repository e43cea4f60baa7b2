/*
 * Handles the button replies of the jewel socket warning boxes. On button 1, SocketWarning sends
 * an equipSocket request with the jewel ID carried in the box data. UnSocketWarning reads a gold
 * cost from the data and checks it before sending unEquipSocket. Replies go to
 * NetworkCallback.Socket and NetworkCallback.UnSocket, which read the same ui.currentEquipment and
 * ui.jewelSocketIndex, so those must still hold the selection when the reply arrives.
 */
using UnityEngine;



using JewelDef;

namespace JewelDef
{
	internal class MessageBoxCallback : CallBackBase
	{
		public MessageBoxCallback () {}


	// -----------------------------------------------------------------
		//	[11]소켓장착
		//	ItemService.equipSocket
		//	- 요청 : itemKey, socketItemID, socketIndex, socketCount
		//	- 응답 : itemKey, socketKey, gold
		static public void SocketWarning( int buttonIndex, string data )
		{
			// Any other button index, an unparsable ID or a null ui.currentEquipment leaves the
			// request unsent.
			if( buttonIndex == 1 )
			{
				uint jewelID;
				if( uint.TryParse( data, out jewelID ) )
				{
					EquipItem equip = ui.currentEquipment;
					if( equip != null )
					{
						uint equipKey = equip.key;
						int socket = equip.SlotNo;
						int index = ui.jewelSocketIndex;

						// Arguments go in this order: equipment key, jewel ID, the equipment's
						// SlotNo, then ui.jewelSocketIndex.
						NetworkManager.Instance.Call
						(
							NetworkCallback.Socket,
							"ItemService.equipSocket",
							new object[]{
								equipKey,
								jewelID,
								socket,
								index
							}
						);
					}
				}
			}
		}


		static public void UnSocketWarning( int buttonIndex, string data )
		{
			if( buttonIndex == 1 )
			{
				int gold = 0;
				if( int.TryParse( data, out gold ) )
				{
					// Compared with the locally cached gold; the server reply later overwrites
					// that value through SetGold.
					if( gold <= Root.Instance.UserInfo.Gold )
					{
						EquipItem equip = ui.currentEquipment;
						if( equip != null )
						{
							JewelItem jewel = ui.currentJewel;
							if( jewel != null )
							{
								NetworkManager.Instance.Call
								(
									NetworkCallback.UnSocket,
									"ItemService.unEquipSocket",
									new object[]{
										equip.key,
										jewel.socket
									}
								);
							}
						}
					}
					else
					{
						// When gold is short, the second button leads to
						// GameHelper.OnMessageBoxCallback_Recharge, which receives the string "3"
						// as its data.
						MessageBoxHelper.ShowMessageBoxKey_TwoButton(
							"CONFIRM"
							,"ERROR_GAME_NOTENOUGH_GOLD"
							,"CONFIRM"
							,"UI_LABEL_SHOP"
							,GameHelper.OnMessageBoxCallback_Recharge
							,3.ToString()
						);
					}
				}
			}
		}
	}
}
