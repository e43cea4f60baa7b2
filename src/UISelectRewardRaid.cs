/*
 * Runs the raid reward screen, where each player picks one chest before a countdown ends. OnEnable
 * resets the timer, reads its length and the extra-reward price from server properties, fills the
 * labels and subscribes OnRecvSelectReward to "OnSelectReward". Chest picks go to the battle
 * server in multi mode and come back through that listener; in single mode they are applied
 * directly. When the countdown ends, Update calls RaidService.finishRaid once. Its callback
 * applies the returned currencies, exp and items, opens the chests and starts a coroutine that
 * returns to the lobby after five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISelectRewardRaid : UIManager
{
#region SerializeField
	public UILabel labelUserExp;
#endregion SerializeField
#region Field
	/// <summary>
	/// Length of the countdown in seconds, loaded in OnEnable from server property
	/// "times"/"raidRewardSelect" and compared with currentTimeValue every frame.
	/// </summary>
	float delayTime = 0.0f;
	protected float currentTimeValue = 0.0f;
    /// <summary>
    /// Set once the countdown ends; after that Update returns early, so finishRaid is sent only
    /// once per enable, and chest picks and the extra purchase are ignored.
    /// </summary>
    protected bool isTimeOver = false;

    /// <summary>
    /// Raid Info
    /// </summary>
    protected RaidInfo raidInfo = null;

    /// <summary>
    /// 보상 추가
    /// </summary>
    protected int isBuyRewardExtra = 0;
#endregion Field

	/// <summary>
    /// UI
    /// </summary>
    public UILabel labelTimeValue = null;
    public UISprite imgClearRank = null;
    /// <summary>
    /// Chest slots indexed from zero; OnSelectChest maps a button whose parent is named "RewardN"
    /// to index N-1, and SelectedUserKey 0 marks a slot nobody has taken.
    /// </summary>
    public UIRaidReward[] rewards = null;
    public GameObject rewardExtra = null;
    public GameObject btnBuyExtraReward = null;
    public UILabel extraRewardDesc = null;
    /// <summary>
    /// Switched to its "Open" state in the finish callback to show the second reward from
    /// myRewardItemIDs.
    /// </summary>
    public XSUIState extraChestState = null;
	
#region Function
	void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void OnEnable()
	{
		// Reset on every enable so reopening the screen starts a fresh countdown and allows a new
		// finishRaid call.
		currentTimeValue = 0.0f;
		isTimeOver = false;
		delayTime = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "raidRewardSelect");
		labelTimeValue.text = string.Format(Localization.Localize("MSG_RAID_LIMITTIME"), delayTime.ToString("0"));
		if (GameDataManager.Instance != null)
		{
			raidInfo = GameDataManager.Instance.GetRaidInfo();
            
            GameObject tCheckBox = GetControlGameObject("Automatic", this.gameObject);
            if (tCheckBox != null)
            {
                // The automatic-challenge checkbox is shown only in multi mode, so the option can
                // only be changed from here in a multi raid.
                tCheckBox.SetActive(raidInfo.mode == RaidInfo.Mode.Multi);

                if (tCheckBox.activeSelf)
                {
                    var tCheckbox = this.GetControlComponent<UICheckbox>("btnAutomaticChallenge", tCheckBox);
                    if (tCheckbox != null)
                    {
                        // optionCanBeNone is saved and restored around the isChecked assignment,
                        // so loading the stored automatic option does not leave the checkbox's own
                        // setting changed.
                        var tOptionCanBeNone = tCheckbox.optionCanBeNone;
                        tCheckbox.optionCanBeNone = true;
                        tCheckbox.isChecked = AutomaticDef.Option.instance.raid.active;
                        tCheckbox.optionCanBeNone = tOptionCanBeNone;
                    }
                }
            }

			GameObject tUserExp = GetControlGameObject("UserExp", this.gameObject);
			if (tUserExp != null)
            {
                // The exp row is shown only when dungeon data exists for the raid's dungeonID; its
                // label shows that dungeon's stamina cost.
                var tDungeon = DataDungeon.GetByID((uint)raidInfo.dungeonID);
				tUserExp.SetActive(tDungeon != null);
				if (tUserExp.activeSelf)
				{
					if (labelUserExp != null)
					{
						labelUserExp.text = string.Format(Localization.instance.Get("MSG_RAID_GETEXP"), DataDungeon.GetByID((uint)raidInfo.dungeonID).GetCOST_STAMINA());
					}
				}
			}
						
		}

		// Paired with the RemoveListener in OnDisable, so each enable cycle holds exactly one
		// subscription.
		Messenger<uint, int>.AddListener("OnSelectReward", OnRecvSelectReward);
		
		// 1 means the player bought the extra reward; it is sent as the first argument of
		// finishRaid.
		isBuyRewardExtra = 0;
		extraRewardDesc.text = string.Format(Localization.Localize("MSG_BUY_EXTRAREWARD_DESC"), NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "raidPremiumItem"));
	}

    void OnDisable()
    {
        Messenger<uint, int>.RemoveListener("OnSelectReward", OnRecvSelectReward);
    }
	
	// Use this for initialization
	void Start()
	{
	   
	}

	// Update is called once per frame
	void Update()
	{
		if (isTimeOver)
        {
        	return;
        }
		/// Check time
		currentTimeValue += Time.deltaTime;
        // Example: with delayTime 10, frames keep adding deltaTime until the sum reaches 10, and
        // then this branch runs once.
        if (currentTimeValue >= delayTime)
		{		
        	isTimeOver = true;

            /// Check Completion
            {
                // A ClearRaid completion check is queued as the "checkCompletions" payload before
                // finishRaid is called in the same frame; duplicates are removed first.
                var tCompletions = CompletionHelper.checkCompletion(ECompletionType.ClearRaid, "0", 1);
                if (tCompletions != string.Empty)
                {
                    tCompletions = CompletionHelper.Distinct(tCompletions);

                    NetworkManager.Instance.AddPayload("checkCompletions", new object[] 
                    { 
                        tCompletions 
                    });
                }
            }
            
            var tPlayTime = (int)BattleSystem.Instance.BattlePlayTime;

	    	// Multi mode disconnects from the battle server and sends the party's user keys
	    	// without the local player; single mode sends an empty party string.
	    	if (raidInfo.mode == RaidInfo.Mode.Multi)
	    	{
				NetworkManager.BattleInterface.DisconnectFromBattleServer();
				NetworkManager.Instance.Call(new Action<Hashtable>(OnNetworkCallback_FinishRaid), "RaidService.finishRaid",
		            isBuyRewardExtra,
		            //party
		            GameDataManager.Instance.GetRaidInfo().GetPartyUserKeysWithoutMe(),
		            //charKeys
                    BattleInfo.GetCharactersKeyString(DataDungeon.GetByID((uint)GameDataManager.Instance.GetRaidInfo().dungeonID).GetCLEAR_EXP(), false),
					tPlayTime,    // battlePlayTime
                    TimeHelper.GetServerCurrentTime() ); //battleEndTick
	   		}
			else
			{
				NetworkManager.Instance.Call(new Action<Hashtable>(OnNetworkCallback_FinishRaid), "RaidService.finishRaid",
		            isBuyRewardExtra,
		            string.Empty,
		            //charKeys
                    BattleInfo.GetCharactersKeyString(DataDungeon.GetByID((uint)GameDataManager.Instance.GetRaidInfo().dungeonID).GetCLEAR_EXP(), false),
					tPlayTime,    // battlePlayTime
                    TimeHelper.GetServerCurrentTime() ); //battleEndTick
			}
		}

		// The label still updates in the frame the countdown ends; ToString("0") rounds, so 3.6
		// seconds left shows as "4".
		float remainDelayTime = delayTime - currentTimeValue;
		labelTimeValue.text = string.Format(Localization.Localize("MSG_RAID_LIMITTIME"), remainDelayTime.ToString("0"));
	}
	
	void OnClickBuyExtraReward(GameObject go)
	{
		if (isTimeOver)
        {
            return;
        }
		
		/// not enough Gem
        if (Root.Instance.UserInfo.Cash < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "raidPremiumItem"))
        {
        	MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", null, string.Empty);
            return;
        }
        
        // Only the flag is set here; the cash shown is later replaced by the value in the
        // finishRaid result. The button is hidden so it cannot be pressed again.
        isBuyRewardExtra = 1;

		btnBuyExtraReward.SetActive(false);
	}
    
    void OnSelectChest(GameObject go)
    {
        if (isTimeOver)
        {
            return;
        }

        // Example: a parent named "Reward3" gives slot 2; int.Parse throws a FormatException if
        // the rest of the name is not a number.
        int selectSlotNo = int.Parse(go.transform.parent.name.Replace("Reward", string.Empty)) - 1;
        // A slot already held by any user cannot be picked.
        if (rewards[selectSlotNo].SelectedUserKey > 0)
        {
            Debug.LogError("Already Selected Reward : " + rewards[selectSlotNo].SelectedUserKey);
            return;
        }

        // In multi mode nothing changes locally until the server echoes the pick through the
        // "OnSelectReward" message.
        if (raidInfo.mode == RaidInfo.Mode.Multi)
        {
        	NetworkManager.BattleInterface.SendSelectReward(selectSlotNo);
        }
        else // raid single
        {
        	OnRecvSelectReward( Root.Instance.UserInfo.Key, selectSlotNo);
        }
    }

    /// <summary>
    /// Clears any slot this user held before claiming the new one, so each user holds at most one
    /// slot and a later pick replaces an earlier one.
    /// </summary>
    private void OnRecvSelectReward(uint userKey, int slotNo)
    {
        foreach (var item in rewards)
        {
            if (item.SelectedUserKey == userKey)
            {
                item.SelectedUserKey = 0;// 재 선택
            }
        }

        rewards[slotNo].SelectedUserKey = (int)userKey;
    }

	#region NetworkCallback
	void OnNetworkCallback_FinishRaid(Hashtable result)
	{
		Debug.LogWarning("OnNetworkCallback_FinishRaid() ");
		if (BattleSystem.Instance != null)
		{
			BattleSystem.Instance.RestoreBattleTimeScale();
		}

		/// change dungeonRetry
        if (result["dungeonRetry"] != null)
        {
        	// The retry data is replaced only when the result contains it.
        	Root.Instance.UserInfo.DungeonRetry = (Hashtable)result["dungeonRetry"];
        }

        // reward
        ArrayList rewardItemInfos = (ArrayList)result["rewardItemInfos"];
		if (rewardItemInfos != null && rewardItemInfos.Count > 0)
        {
        	int iRewardOrder = 0;
            
            // Each entry is "uid,rewardID,value"; entries with uid 0 are skipped, equipment and
            // material go into the inventory, and other reward types are not stored here.
            foreach (string rewardItem in rewardItemInfos)
            {
                string[] rewardDatas = rewardItem.Split(',');
                uint newItemUID = uint.Parse(rewardDatas[0]);
                if (newItemUID <= 0)
                {
                    continue;
                }
                uint rewordID = uint.Parse(rewardDatas[1]);
                EBattleRewardType battleType = GameHelper.GetBattleRewardTypeByID(rewordID);
                int value = int.Parse(rewardDatas[2]);
                if (battleType == EBattleRewardType.Equipment)
                {
                    // item
                    Root.Instance.UserInfo.AddNewEquipItem(newItemUID, rewordID, value);
                }
                else if (battleType == EBattleRewardType.Material)
                {
                    // material
                    Root.Instance.UserInfo.AddNewMaterialItem(newItemUID, rewordID, value);
                }

                iRewardOrder = iRewardOrder + 1;
            }
            
        }
        
        /// Update User info
        /// 
        /// cash
        Root.Instance.UserInfo.SetCash((int)(System.Int64)result["cash"]);

        /// gold in total
        Root.Instance.UserInfo.SetGold((int)(System.Int64)result["gold"]);
        
        // Level is read before and after Exp is assigned so the level-up dialog gets both values.
        var lUserLevel = Root.Instance.UserInfo.Level;
        var lUserExpIncrement = (int)(System.Int64)result["userExp"] - Root.Instance.UserInfo.Exp;

        /// user exp
        Root.Instance.UserInfo.Exp = (int)(System.Int64)result["userExp"];

        var rUserLevel = Root.Instance.UserInfo.Level;
        // A positive addStamina is treated as a level-up. The dialog is shown unless automatic
        // raid is active without bit 2 set in ignore.
        if ((System.Int64)result["addStamina"] > 0)
		{
			Root.Instance.UserInfo.Stamina = Root.Instance.UserInfo.Stamina + (int)(System.Int64)result["addStamina"];
			if (!AutomaticDef.Option.instance.raid.active || (AutomaticDef.Option.instance.raid.ignore & 2) > 0)
			{
				Messenger<UILevelUpDialog.ELevelUp, int, int>.Broadcast("OnShowLevelUp", UILevelUpDialog.ELevelUp.User, lUserLevel, rUserLevel);
			}
		}

        /// invenParty
        /// 
        /// my Reward
        string[] myRewardItemInfoSet = ((string)result["myRewardItemIDs"]).Split(';');
        // myRewardItemIDs is "uid,value;uid,value": the first pair opens the player's chosen chest
        // and the second fills the extra chest, e.g. "101,1;205,3".
        string[] myRewardItemInfo1 = myRewardItemInfoSet[0].Split(',');
        uint myRewardUID1 = uint.Parse(myRewardItemInfo1[0]);
        int myRewardValue1 = int.Parse(myRewardItemInfo1[1]);
        string[] myRewardItemInfo2 = myRewardItemInfoSet[1].Split(',');
        uint myRewardUID2 = uint.Parse(myRewardItemInfo2[0]);
        int myRewardValue2 = int.Parse(myRewardItemInfo2[1]);

        /// party Reward
        ArrayList partyRewardItemIDs = (ArrayList)result["partyRewardItemIDs"];
        if (partyRewardItemIDs != null)
        {
            // Each party entry carries userKey and rewardItemIDs; only the first pair is used. A
            // member who never picked is given the first unclaimed slot.
            for (int i = 0; i < partyRewardItemIDs.Count; i++)
            {
                Hashtable partyRewardItemID = (Hashtable)partyRewardItemIDs[i];
                uint partyUserKey = uint.Parse((string)partyRewardItemID["userKey"]);
                string[] partyRewardItemInfoSet = ((string)partyRewardItemID["rewardItemIDs"]).Split(';');
                string[] partyRewardItemInfo1 = partyRewardItemInfoSet[0].Split(',');
                uint partyRewardUID1 = uint.Parse(partyRewardItemInfo1[0]);
                int partyRewardValue1 = int.Parse(partyRewardItemInfo1[1]);

                var partyReward = System.Array.Find(rewards, delegate(UIRaidReward element)
                {
                    return element.SelectedUserKey == partyUserKey;
                });
                if (partyReward == null)
                {
                    partyReward = System.Array.Find(rewards, delegate(UIRaidReward element)
                    {
                        return element.SelectedUserKey == 0;
                    });

                    partyReward.SelectedUserKey = (int)partyUserKey;
                }

                partyReward.OpenChest(partyRewardUID1, partyRewardValue1);
            }
        }

        // The local player gets the same treatment: their picked slot, or the first unclaimed one
        // if they never picked.
        var myReward = System.Array.Find(rewards, delegate(UIRaidReward element)
        {
            return element.SelectedUserKey == Root.Instance.UserInfo.Key;
        });

        if (myReward == null)
        {
            myReward = System.Array.Find(rewards, delegate(UIRaidReward element)
            {
                return element.SelectedUserKey == 0;
            });

            myReward.SelectedUserKey = (int)Root.Instance.UserInfo.Key;
        }

        myReward.OpenChest(myRewardUID1, myRewardValue1);

		// The extra chest is opened with the second pair whatever the value of isBuyRewardExtra.
		var extraChest = extraChestState.SetActive("Open");
        var itemFrame = extraChest.GetComponentInChildren<UIItemFrame>();
        itemFrame.Setup(myRewardUID2, myRewardValue2, UIItemFrame.EStateCurrent.Normal, false);
        labelTimeValue.gameObject.SetActive(false);
        btnBuyExtraReward.SetActive(false);
        FenvirioSDKManager.IncrementEvent(ECompletionType.ClearRaid, 1);

        

		// Whether addStamina is positive is passed on as the level-up flag that decides the next
		// automatic attempt.
		StartCoroutine(GotoLobbyScene((System.Int64)result["addStamina"] > 0));
        FenvirioSDKManager.PostingScoreToLeaderboard(EGoogleLeaderboardType.Gold, Root.Instance.UserInfo.Gold);
	}
	#endregion NetworkCallback
	
	IEnumerator GotoLobbyScene(bool isUserLevelUp)
	{
		// Keeps the opened chests visible for five seconds before the scene changes.
		yield return new WaitForSeconds(5.0f);
		
        RaidInfo.Mode raidModeInfo = GameDataManager.Instance.GetRaidInfo().mode;
        /// repetition battle
        if (UIMaterialNavigate.navigatedDungeonID != 0)
        {
        	// A non-zero navigatedDungeonID takes the repeat branch: windows are reserved for
        	// closing and RestoreSceneWindow is set.
        	if (raidModeInfo == RaidInfo.Mode.Multi)// Multi Raid
            {
          		if (AutomaticDef.Option.instance.raid.active)// Automatic Challenge
                {
          			// Automatic (SelectRaid)
          			UIWindowManager.Instance.AddReservedDisableUIWindow("SelectRaid");
          			// Example: after a level-up with ignore containing bit 2, attempt becomes
          			// false and the next automatic run does not start; otherwise it is true.
          			AutomaticDef.Option.instance.raid.attempt = !isUserLevelUp || (AutomaticDef.Option.instance.raid.ignore & 2) <= 0;
                }
            }
            else if (raidModeInfo == RaidInfo.Mode.Single) // Solo Raid
            {
            	// Automatic (SelectRaid, RaidEntry)
            	UIWindowManager.Instance.AddReservedDisableUIWindow("SelectRaid", 
	            													"Raid", //RaidEntry
			                                                        "SingleRaid");
            }
            
            UIWindowManager.Instance.RestoreSceneWindow = true;
        }
		else // first battle
        {
            if (raidModeInfo == RaidInfo.Mode.Multi) // Multi Raid
            {
          		UIWindowManager.Instance.AddReservedDisableUIWindow("SelectRaid");
          		if (AutomaticDef.Option.instance.raid.active)// Automatic Challenge
                {
          			AutomaticDef.Option.instance.raid.attempt = !isUserLevelUp || (AutomaticDef.Option.instance.raid.ignore & 2) <= 0;
                }
            	UIWindowManager.Instance.RestoreSceneWindow = true;
            }
            else if (raidModeInfo == RaidInfo.Mode.Single) // Solo Raid
            {
            	// A first solo raid returns to the lobby without restoring the previous windows.
            	UIWindowManager.Instance.RestoreSceneWindow = false;
            }
            
            
        }
		
		// A repeat of 0 never ends the automatic run here; otherwise it exits once current reaches
		// repeat.
		if (AutomaticDef.Option.instance.raid.repeat > 0 && AutomaticDef.Option.instance.raid.current >= AutomaticDef.Option.instance.raid.repeat)
		{
			AutomaticDef.Option.instance.raid.Exit();
		}

        //scene change
        SceneManager.Instance.ChangeScene("04.Lobby", true);
	}
	
	/// <summary>
	/// Handler for the automatic-challenge checkbox; it writes the shared option that
	/// GotoLobbyScene and the finish callback read.
	/// </summary>
	void OnCheckAutomaticChallenge(UICheckbox checkbox)
    {
        AutomaticDef.Option.instance.raid.active = checkbox.isChecked;
    }
#endregion Function
}
