/*
 * Runs the screen shown after a lost battle as a three-state machine that starts on enable and
 * stops on disable. Branch fills the screen from the current BattleInfo. It then goes to Automatic
 * when the auto-play service is available and working, or schedules the defeat popup and goes to
 * Idle. Automatic counts down five real-time seconds and exits the dungeon; if the exit reply
 * arrives while the state is still Automatic, the same dungeon is re-entered through QuickStart.
 * The click handlers switch to Idle before their server call, so an exit reply after a click only
 * broadcasts the exit instead of restarting.
 */
using AutomaticDef;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Option = AutomaticDef.Option;

public class UIBattleDefeat : FSM<UIBattleDefeat.State>
{
	/// <summary>
	/// Automatic is entered only from Branch; every other transition in this class goes to Idle.
	/// </summary>
	public enum State
	{
		Branch,
		Automatic,
		Idle
	}

	/// <summary>
	/// Set up in Refresh with a start value of 0 and the wave-clear gold as its target.
	/// </summary>
	public XSUIIncrementNumberLabel labelGold;

	/// <summary>
	/// Shows the continue price that is read from the server properties.
	/// </summary>
	public UILabel labelContinue;

	public XSUIState portrait;

	public UILabel labelDefeat;

	public XSUIState resultState;

	public XSUIList listGetItem;

	private void Awake()
	{
		base.Awake();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void OnEnable()
	{
		// Restarting the machine on each enable rebuilds the screen every time it is shown.
		this.StartFSM();
	}

	private void OnDisable()
	{
		// Stopping coroutines first cancels a pending OnShowDefeatPopup delay, so the popup cannot
		// appear after the screen is hidden.
		base.StopAllCoroutines();
		this.EndFSM();
	}

	private IEnumerator OnState_Branch()
	{
		this.Refresh();
		// The popup runs as its own coroutine so that its 1.8-second delay does not hold up the
		// change to Idle.
		if (Service.isAvailable && Service.isWorking)
		{
			this.ChangeState(UIBattleDefeat.State.Automatic, false);
		}
		else
		{
			base.StartCoroutine(this.OnShowDefeatPopup(1.8f));
			this.ChangeState(UIBattleDefeat.State.Idle, false);
		}
		while (base.IsNotChangedState)
		{
			yield return null;
		}
		yield break;
	}

	private IEnumerator OnState_Automatic()
	{
		// Stops automatic play once a repeat limit is set and reached; for example, repeat 3 with
		// current 3 goes to Idle, while repeat 0 never triggers this branch.
		if (Option.instance.wave.repeat > 0 && Option.instance.wave.current >= Option.instance.wave.repeat)
		{
			this.ChangeState(UIBattleDefeat.State.Idle, false);
		}
		else if ((Option.instance.wave.ignore & 1) > 0)
		{
			// Reached when the lowest bit of ignore is set, which also skips the automatic
			// restart.
			this.ChangeState(UIBattleDefeat.State.Idle, false);
		}
		else
		{
			UILabel label = base.GetControlComponent<UILabel>("labelAutomaticDesc", base.gameObject);
			// Real time since startup is used, so the countdown is measured in real rather than
			// scaled time.
			float realTimeStartUp = Time.realtimeSinceStartup;
			while (Time.realtimeSinceStartup - realTimeStartUp < 5f)
			{
				if (label != null)
				{
					// Whole seconds are shown by truncation: after 1.3 s, 5 - 1.3 = 3.7 becomes 3,
					// and the last second shows 0.
					label.text = string.Format(Localization.instance.Get("UI_LABEL_AUTOMATIC_WAIT_DESC"), (int)(5f - (Time.realtimeSinceStartup - realTimeStartUp)));
				}
				// Leaves at once if a click handler changed the state during the countdown, so the
				// dungeon is not exited a second time here.
				if (!base.IsNotChangedState)
				{
					yield break;
				}
				yield return null;
			}
			// The exit reply goes to OnNetworkCallback_ExitDungeon, which restarts through
			// QuickStart only if the state is still Automatic.
			this.OnCallExitDungeon();
			while (base.IsNotChangedState)
			{
				yield return null;
			}
		}
		yield break;
	}

	private IEnumerator OnState_Idle()
	{
		// Clears the countdown text so that no stale seconds remain visible.
		UILabel label = base.GetControlComponent<UILabel>("labelAutomaticDesc", base.gameObject);
		if (label != null)
		{
			label.text = string.Empty;
		}
		// Clears the wave's active flag on every entry to Idle, including when Automatic bailed
		// out because of the repeat or ignore checks.
		AutomaticDef.Option.instance.wave.active = false;
		while (base.IsNotChangedState)
		{
			yield return null;
		}
		yield break;
	}

	private IEnumerator OnShowDefeatPopup(float delay)
	{
		yield return new WaitForSeconds(delay);
		// The guide list is refreshed before its count is read. More than one entry shows the
		// guide prompt instead of the DefeatPopup object; a count of 0 or 1 shows the popup.
		Root.Instance.CommonUIManager.GetGuide().SetGuide();
		if (Root.Instance.CommonUIManager.GetGuide().currentGuideList.Count > 1)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_GO_GUIDE", "CANCEL", "GO_GUIDE", new MessageBox.buttonDelegate(this.OnMessageBoxCallback_GoGuide), string.Empty);
		}
		else
		{
			GameObject go = Root.Instance.CommonUIManager.GetControlGameObject("DefeatPopup", null);
			go.SetActive(true);
		}
		// The package popup is requested on both paths.
		Root.Instance.CommonUIManager.OnShowPackagePopup(EPackageShopPopupType.DefeatBattle);
	}

	/// <summary>
	/// Rebuilds the visible elements from the current BattleInfo and returns without changes when
	/// there is none.
	/// </summary>
	private void Refresh()
	{
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		if (battleInfo == null)
		{
			return;
		}
		if (Root.Instance != null)
		{
			this.portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		}
		this.resultState.SetActive((!battleInfo.isTimeout) ? "Defeat" : "TimeOut");
		// One random index from 0 to 2 picks both the defeat line and its sound file, and the file
		// number is one higher: num 1 uses the key ending in 1 and the file _Defeat2.wav.
		int num = UnityEngine.Random.Range(0, 3);
		this.labelDefeat.text = Localization.instance.Get("UI_LABEL_DEFEAT_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString() + num.ToString());
		PlayCharacterSoundOnEnable component = this.labelDefeat.GetComponent<PlayCharacterSoundOnEnable>();
		if (component != null)
		{
			component.soundFileName = string.Concat(new string[]
			{
				"UI/",
				((ENation)Root.Instance.UserInfo.SelectedNation).ToString(),
				"_Defeat",
				(num + 1).ToString(),
				".wav"
			});
			// Deactivating and then activating the object re-runs its enable handling once the new
			// file name is set.
			component.gameObject.SetActive(false);
			component.gameObject.SetActive(true);
		}
		// Old rows are removed so that repeated refreshes do not accumulate entries.
		this.listGetItem.ClearItems();
		for (int i = 0; i < battleInfo.GetCurrentDropMonsterRewardCount(); i++)
		{
			DropMonsterReward currentDropMonsterReward = battleInfo.GetCurrentDropMonsterReward(i);
			GameObject gameObject = this.listGetItem.AddItem(currentDropMonsterReward.itemID.ToString(), null);
			gameObject.SetActive(true);
			XSUIState componentInChildren = gameObject.GetComponentInChildren<XSUIState>();
			// Material and equipment share the Item layout and differ only in the data lookup.
			// Character uses its own layout with the bundle count blanked. Gold displays itemID as
			// the amount, so itemID 500 shows "+500".
			switch (currentDropMonsterReward.type)
			{
			case EBattleRewardType.Material:
			{
				GameObject gameObject2 = componentInChildren.SetActive("Item");
				UIItemFrame componentInChildren2 = gameObject2.GetComponentInChildren<UIItemFrame>();
				componentInChildren2.Setup(DataMaterial.GetByID(currentDropMonsterReward.itemID), (int)currentDropMonsterReward.count, UIItemFrame.EStateCurrent.Normal, true);
				break;
			}
			case EBattleRewardType.Equipment:
			{
				GameObject gameObject3 = componentInChildren.SetActive("Item");
				UIItemFrame componentInChildren3 = gameObject3.GetComponentInChildren<UIItemFrame>();
				componentInChildren3.Setup(DataEquipment.GetByID(currentDropMonsterReward.itemID), (int)currentDropMonsterReward.count, UIItemFrame.EStateCurrent.Normal, true);
				break;
			}
			case EBattleRewardType.Character:
			{
				GameObject gameObject4 = componentInChildren.SetActive("Character");
				UICharacterFrameLow componentInChildren4 = gameObject4.GetComponentInChildren<UICharacterFrameLow>();
				UIManagerHelper.SetCharacterFrameLowByID(componentInChildren4.gameObject, currentDropMonsterReward.itemID, true, true);
				UILabel label = this.GetLabel("BundleCount", gameObject4);
				label.text = string.Empty;
				break;
			}
			case EBattleRewardType.Gold:
			{
				GameObject gameObject5 = componentInChildren.SetActive("Gold");
				UILabel controlComponent = base.GetControlComponent<UILabel>("labelGold", gameObject5);
				controlComponent.text = "+" + currentDropMonsterReward.itemID.ToString();
				break;
			}
			}
		}
		// Repositions once, after all rows have been added.
		this.listGetItem.OnReposition();
		this.labelGold.Setup(0, battleInfo.WaveClearGold, 1.5f, "##");
		this.labelContinue.text = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
		{
			"prices",
			"continueDungeon"
		}).ToString();
		GameObject controlGameObject = base.GetControlGameObject("btnSelectBattle", base.gameObject);
		if (controlGameObject != null)
		{
			// The select-battle button is hidden for event dungeons.
			controlGameObject.SetActive(!HotTimeDungeon.isEventDungeon(battleInfo.DataDungeon.GetID()));
		}
	}

	/// <summary>
	/// Checks cash against the server-set continue price, queues a completion report, moves to Idle
	/// and then asks the server to continue.
	/// </summary>
	private void OnClickContinue()
	{
		if (GameDataManager.Instance != null)
		{
			// The check uses <, so a balance exactly equal to the price is enough to continue.
			if (Root.Instance.UserInfo.Cash < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
			{
				"prices",
				"continueDungeon"
			}))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", null, string.Empty);
				return;
			}
			BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
			// The completion payload is queued before the continueDungeon call, and only when the
			// check returns a non-empty string, which is deduplicated first.
			string text = CompletionHelper.checkCompletion(ECompletionType.ContinueCount, "0", 1);
			if (text != string.Empty)
			{
				text = CompletionHelper.Distinct(text);
				NetworkManager.Instance.AddPayload("checkCompletions", new object[]
				{
					text
				});
			}
			// Switching to Idle here also ends an Automatic countdown that may still be running.
			this.ChangeState(UIBattleDefeat.State.Idle, false);
			NetworkManager.Instance.Call(delegate(Hashtable result)
			{
				this.OnNetworkCallback_ContinueDungeon(result);
			}, "DungeonService.continueDungeon", new object[0]);
		}
	}

	protected void OnCallExitDungeon()
	{
		if (GameDataManager.Instance != null)
		{
			BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
			// Play time is truncated to an int before it is sent.
			int playTime = (int)BattleSystem.Instance.BattlePlayTime;
			NetworkManager.Instance.Call(delegate(Hashtable result)
			{
				this.OnNetworkCallback_ExitDungeon(result);
			}, "DungeonService.exitDungeon", new object[]
			{
				BattleInfo.GetCharactersKeyString(battleInfo.WaveDefeatExp, true),
				0,
				0,
				battleInfo.ContinueCount,
				playTime
			});
		}
	}

	private void OnClickHome()
	{
		// When the dungeon was reached through navigation, reserves SelectDungeon and SelectAlly
		// to be disabled and turns on scene-window restoring.
		if (UIMaterialNavigate.navigatedDungeonID != 0u)
		{
			UIWindowManager.Instance.AddReservedDisableUIWindow(new string[]
			{
				"SelectDungeon",
				"SelectAlly"
			});
			UIWindowManager.Instance.RestoreSceneWindow = true;
		}
		// Idle is set before the exit call so that its reply broadcasts the exit rather than
		// calling QuickStart.
		this.ChangeState(UIBattleDefeat.State.Idle, false);
		this.OnCallExitDungeon();
	}

	private void OnClickRetry()
	{
		UIWindowManager.Instance.RestoreSceneWindow = true;
		this.ChangeState(UIBattleDefeat.State.Idle, false);
		this.OnCallExitDungeon();
	}

	private void OnClickSelectBattle()
	{
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		if (battleInfo == null)
		{
			return;
		}
		// The lobby, world and area windows are reserved to open only when the area's LIMIT_DAYS
		// is 0.
		if (battleInfo.DataDungeon.GetBATTLEAREA_ID().GetLIMIT_DAYS() == 0u)
		{
			UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]
			{
				"LobbyMain",
				"SelectWorld",
				"SelectBattleArea"
			});
		}
		this.ChangeState(UIBattleDefeat.State.Idle, false);
		this.OnCallExitDungeon();
	}

	/// <summary>
	/// Re-enters the same dungeon. Each failed check shows a message and returns before any server
	/// call, in this order: stamina, character slots, item slots, then either event validity and
	/// remaining count for event dungeons or the area's event type for other dungeons.
	/// </summary>
	private void QuickStart()
	{
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		// Stamina equal to the cost passes, since 5 - 5 = 0 is not below 0.
		if (Root.Instance.UserInfo.Stamina - battleInfo.DataDungeon.GetCOST_STAMINA() < 0)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_STAMINA", "CONFIRM", null, string.Empty);
			return;
		}
		if (!Root.Instance.UserInfo.isEnoughCharacterInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
			return;
		}
		if (!Root.Instance.UserInfo.isEnoughItemInventory())
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM", null, string.Empty);
			return;
		}
		GameDungeonInfo gameDungeonInfo = battleInfo.eventDungeon;
		if (gameDungeonInfo != null)
		{
			if (!gameDungeonInfo.isValid)
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ERROR_NOTEXIST_EVENT", "CONFIRM", null, string.Empty);
				return;
			}
			// Zero or fewer remaining entries blocks entry, and the message depends on the area's
			// event type.
			if (gameDungeonInfo.remainCount <= 0)
			{
				if (gameDungeonInfo.battleAreaData.GetEVENT_TYPE() == 2u)
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "UI_LABEL_DUNGEON_EVENT_Special_CLEAR_DESC", "CONFIRM", null, string.Empty);
				}
				else
				{
					MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_TODAY_ENTERCOUNT", "CONFIRM", null, string.Empty);
				}
				return;
			}
		}
		else
		{
			DataBattleArea bATTLEAREA_ID = battleInfo.DataDungeon.GetBATTLEAREA_ID();
			if (bATTLEAREA_ID != null && (bATTLEAREA_ID.GetEVENT_TYPE() == 2u || bATTLEAREA_ID.GetEVENT_TYPE() == 3u || bATTLEAREA_ID.GetEVENT_TYPE() == 4u))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_DUNGEON_ENTER_TIME", "CONFIRM", null, string.Empty);
				return;
			}
		}
		// Stays 0 when there is no event dungeon.
		uint eventKey = 0u;
		if (gameDungeonInfo != null)
		{
			eventKey = gameDungeonInfo.eventKey;
		}
		string text = CompletionHelper.checkBuff();
		if (text != string.Empty)
		{
			text = CompletionHelper.Distinct(text);
			NetworkManager.Instance.AddPayload("checkCompletions", new object[]
			{
				text
			});
		}
		int num = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(new object[]
		{
			"etc",
			"serverEvent"
		});
		string text2 = string.Empty;
		// The hash is computed only when the server value is 2 or 3 and the build user string
		// lacks "LocalPC"; otherwise an empty string is sent.
		if (!Root.Instance.buildSettings.buildUser.Contains("LocalPC") && (num == 3 || num == 2))
		{
			FileStream fileStream = new FileStream(Application.dataPath, FileMode.Open, FileAccess.Read);
			try
			{
				int num2 = (int)fileStream.Length;
				byte[] array = new byte[num2];
				int num3 = 0;
				int num4 = 0;
				// Read may return fewer bytes than requested, so reading continues at the offset
				// until it returns 0.
				while ((num4 = fileStream.Read(array, num3, num2 - num3)) > 0)
				{
					num3 += num4;
				}
				HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
				byte[] value = hashAlgorithm.ComputeHash(array);
				StringBuilder stringBuilder = new StringBuilder();
				for (int i = 0; i < value.Length; i++)
				{
					// "x2" gives two lowercase hex digits per byte, so the 16-byte MD5 result
					// becomes 32 characters.
					stringBuilder.Append(value[i].ToString("x2"));
				}
				text2 = stringBuilder.ToString();
			}
			finally
			{
				// The finally block closes the stream even if reading or hashing throws.
				fileStream.Close();
			}
		}
		// The ally key and the ally's main character key fall back to 0 when any link in the chain
		// is null.
		BattleInfo battleInfo2 = GameDataManager.Instance.GetBattleInfo();
		NetworkManager.Instance.Call(delegate(Hashtable result)
		{
			this.OnNetworkCallback_EnterDungeon(result);
		}, "DungeonService.enterDungeon", new object[]
		{
			battleInfo.DataDungeon.GetID(),
			eventKey,
			(battleInfo2 == null || battleInfo2.AllyInfo == null) ? 0u : battleInfo2.AllyInfo.Key,
			(battleInfo2 == null || battleInfo2.AllyInfo == null || battleInfo2.AllyInfo.GetMainCharInfo() == null) ? 0u : battleInfo2.AllyInfo.GetMainCharInfo().Key,
			text2
		});
	}

	/// <summary>
	/// Applies the entry reply, hides this screen, re-enters the same battle ID with the current
	/// deck and reloads the current scene.
	/// </summary>
	private void OnNetworkCallback_EnterDungeon(Hashtable result)
	{
		GameDataManager.Instance.GetPlayRecordInfo().Reset();
		GameDataManager.Instance.SettingDropInfosByEnterDungeon(result);
		// restStamina arrives boxed as a long, so it is unboxed to long before being narrowed to
		// int.
		Root.Instance.UserInfo.Stamina = (int)((long)result["restStamina"]);
		if (SettingPrefs.Instance.LocalPushAlarm)
		{
			LocalPush.GetInstance().RechargedStaminaPushOn();
		}
		base.gameObject.SetActive(false);
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		if (battleInfo != null)
		{
			AllyInfo allyInfo = battleInfo.AllyInfo;
			if (allyInfo != null && allyInfo.GetMainCharInfo() != null && Root.Instance.UserInfo.isCompleteTutorial)
			{
				// Ally data from the reply is applied only for non-Exos allies; Exos allies take
				// the user's own nation skill.
				if (allyInfo.isExosAlly)
				{
					allyInfo.NationSkill = Root.Instance.UserInfo.nationSkill;
				}
				else
				{
					Hashtable hashtable = (Hashtable)result["allyCharacter"];
					GameHelper.SetCharInfoByHashtable(allyInfo.GetMainCharInfo(), hashtable);
					ArrayList arrayList = (ArrayList)result["allyEquipItems"];
					for (int i = 0; i < arrayList.Count; i++)
					{
						Hashtable hashtable2 = (Hashtable)arrayList[i];
						// Only equipment entries whose userKey string parses to the ally's key are
						// applied.
						if (uint.Parse((string)hashtable2["userKey"]) == allyInfo.Key)
						{
							allyInfo.GetMainCharInfo().SetEquipItem(hashtable2);
						}
					}
					allyInfo.NationSkill = (Hashtable)result["allyNationSkills"];
				}
			}
			// The ID is read before Reset and passed to Enter, so the same dungeon is entered
			// again.
			uint iD = battleInfo.ID;
			battleInfo.Reset();
			battleInfo.Enter(iD, Root.Instance.UserInfo.GetCurrentDeckInfo(), allyInfo, battleInfo.eventDungeon);
			Application.LoadLevel(Application.loadedLevel);
		}
	}

	private void OnMessageBoxCallback_GoGuide(int buttonIndex, string data)
	{
		// Button index 0 does nothing; any other index exits the dungeon, with the same window
		// reservations as OnClickHome.
		if (buttonIndex != 0)
		{
			if (UIMaterialNavigate.navigatedDungeonID != 0u)
			{
				UIWindowManager.Instance.AddReservedDisableUIWindow(new string[]
				{
					"SelectDungeon",
					"SelectAlly"
				});
				UIWindowManager.Instance.RestoreSceneWindow = true;
			}
			this.OnCallExitDungeon();
		}
	}

	private void OnNetworkCallback_ContinueDungeon(Hashtable result)
	{
		// Cash also arrives boxed as a long and is narrowed to int.
		Root.Instance.UserInfo.SetCash((int)((long)result["cash"]));
		Messenger.Broadcast("OnContinueBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		base.gameObject.SetActive(false);
	}

	private void OnNetworkCallback_ExitDungeon(Hashtable result)
	{
		BattleInfo battleInfo = GameDataManager.Instance.GetBattleInfo();
		// The state at reply time decides between restarting through QuickStart and broadcasting
		// an exit of play.
		if (this.CurrentState == UIBattleDefeat.State.Automatic)
		{
			this.QuickStart();
		}
		else
		{
			Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}
}
