/*
 * Network callbacks for entering an event dungeon from the dungeon event window. The characters'
 * info response leads to the enterDungeon request, and that request's response sets up the battle
 * and loads the battle scene. Both callbacks read the current dungeon from the static ui shared
 * through CallBackBase, which must be set before the first callback runs.
 */
using UnityEngine;
using System.Collections;

namespace HotTimeDef.DungeonDef
{
	class CallBackBase
	{
		static public UIDungeonEvent ui;

		protected CallBackBase()
		{
		}
	}
	
	class NetworkCallback : CallBackBase
	{
		//====================================================================================================
		// Do it
		//====================================================================================================
		public static void GetCharactersSimpleInfo(System.Collections.Hashtable data)
		{
			// The distinct buff keys ride along as a checkCompletions payload on the next call;
			// nothing is added when checkBuff returns an empty string.
			var keys = CompletionHelper.checkBuff();
			if (keys != string.Empty)
			{
				keys = CompletionHelper.Distinct(keys);
				NetworkManager.Instance.AddPayload("checkCompletions", keys);
			}
			
			Root.Instance.UserInfo.GetCurrentDeckInfo().SetCharactersSimpleInfo(data);
			
			string exeCheckSum = string.Empty;
			int eventType = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[] { "etc", "serverEvent" });
			// The checksum is computed only on builds whose user isn't LocalPC, and only when the
			// server event setting is 2 or 3; in every other case an empty string is sent.
			if (Root.Instance.buildSettings.buildUser.Contains("LocalPC") == false)
			{
				if (eventType == 3 || eventType == 2)
				{
					string exePath = Application.dataPath;
					
					byte[] data2Zip;
					
					using (System.IO.FileStream fs = new System.IO.FileStream(exePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
					{
						int size = (int)fs.Length;
						data2Zip = new byte[size];
						
						int read;
						int offset = 0;
						// Read may return fewer bytes than asked for, so the loop runs until it
						// returns 0.
						while ((read = fs.Read(data2Zip, offset, size - offset)) > 0)
							offset += read;
						
						System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
						byte[] retVal = md5.ComputeHash(data2Zip);
						
						System.Text.StringBuilder sb = new System.Text.StringBuilder();
						for (int i = 0; i < retVal.Length; i++)
						{
							// Each byte becomes two lowercase hex digits, so the 16-byte MD5 hash
							// becomes 32 characters.
							sb.Append(retVal[i].ToString("x2"));
						}
						
						exeCheckSum = sb.ToString();
					}
				}
			}
			
			
			// EnterDungeon handles the reply to this call.
			NetworkManager.Instance.Call(
				EnterDungeon
				, "DungeonService.enterDungeon"
				, ui.CurrentDungeonID
				, ui.CurrentEventKey
				, 0
				, 0
				, exeCheckSum
				);
		}

		public static void EnterDungeon(System.Collections.Hashtable data)
		{
		    GameDataManager.Instance.GetPlayRecordInfo().Reset();

            GameDataManager.Instance.SettingDropInfosByEnterDungeon(data);

			Root.Instance.UserInfo.Stamina = (int)(long)data["restStamina"];

			if(SettingPrefs.Instance.LocalPushAlarm == true)
				LocalPush.GetInstance().RechargedStaminaPushOn();
			
			Debug.Log("OnNetworkCallback_EnterDungeon()");
			
			// Battle info is filled in before the scene change so that the battle scene finds it
			// ready.
			GameDataManager.Instance.GetBattleInfo().Enter((uint)(long)data["dungeonID"], Root.Instance.UserInfo.GetCurrentDeckInfo(), null, ui.CurrentGameDungeonInfo);
			SceneManager.Instance.ChangeScene("10.PlayWaveBattle", true);
		}
	}
}
