/*
 * Runs the siege battle HUD. OnEnable subscribes its handlers to Messenger events and OnDisable
 * removes them. The handlers update the wave label, the ally and enemy HP sliders, and the score,
 * gold and item counters from the shared battleInfo and from BattleSystem. They move battleState
 * through the named states "01.Ready", "02.CameraWalk", "03.StartBattle" and "04.Play", then to
 * "Victory", "TimeOut" or "Defeat". Update counts currentLimitTime down while isElapsedLimitTime
 * is set, and reaching zero ends the battle as a loss. Boss portrait scripts started in
 * OnStartBattle or OnBattleEnd report back through ScriptEndEventFunction, which makes the battle
 * playable again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
public class UISiegeMain : UIManager
{
    /// <summary>
    /// Fetched from GameDataManager in OnEnable and again in OnReadyBattleMain. The wave labels,
    /// wave offsets and end-of-battle logic all read it.
    /// </summary>
    protected BattleInfo battleInfo;
	public XSUIIncrementNumberLabel labelScore;
	public XSUIIncrementNumberLabel labelGold;
	public XSUIIncrementNumberLabel labelItem;
	public UILabel labelBattleName;
    public UILabel labelWaveInfo;
    public UILabel labelDifficulty;
    public UILabel labelLimitTime;
	public UITotalHPSlider totalAllyHPSlider;
	public UITotalHPSlider totalEnemyHPSlider;
    public XSUIState battleState;
	public XSUIState skillState;
	public UICheckbox btnCheckSpeedUp;
	public UICheckbox btnCheckAutoPlay;
	
	protected bool isStartBattle = false;
    /// <summary>
    /// Seconds left in the wave. OnResetLimitTime loads it, Update lowers it and clamps it at zero,
    /// and OnBattleEnd reads it to tell a timeout from a defeat.
    /// </summary>
    private float currentLimitTime;
    /// <summary>
    /// Gates the countdown in Update. OnStartLimitTime sets it; OnStopLimitTime and the timeout
    /// branch clear it.
    /// </summary>
    private bool isElapsedLimitTime;
	
	public GameObject bossWarning;
	public GameObject goMenu;

	public ActiveSkillItem[] activeSkillItem;
	public UIPortraitScript portraitScript;

	public GameObject emptySkillTarget;
	
	void Start()
	{
        // Shows the full limit time before any countdown starts.
        OnResetLimitTime();
    }
	
	void Update()
	{
        // The countdown needs a limit label, so a HUD without labelLimitTime never times out here.
        if (isElapsedLimitTime && labelLimitTime != null)
        {
            currentLimitTime -= Time.deltaTime;
            if (currentLimitTime < 0f)
            {
                currentLimitTime = 0f;
            }

            // TimeSpan.Minutes is only the minutes part, so 75.4 seconds shows "01:15" and any
            // whole hours are dropped.
            TimeSpan ts = TimeSpan.FromSeconds(currentLimitTime);
            labelLimitTime.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);

            // Clearing the flag makes this branch run only once per timeout.
            if (currentLimitTime <= 0f)
            {
                labelLimitTime.text = "TimeOut";
                currentLimitTime = 0f;

                // currentLimitTime is zero at this point, so OnBattleEnd takes its TimeOut branch
                // and marks battleInfo.isTimeout.
                OnBattleEnd(false);
                isElapsedLimitTime = false;
                BattleSystem.Instance.IsPlayableBattle = false;
                BattleSystem.Instance.OnReadyBattleActors();
            }
        }
	}
	
	void OnEnable()
	{
		Messenger<uint>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
		
		Messenger.AddListener("OnStartLimitTime", OnStartLimitTime);
        Messenger.AddListener("OnStopLimitTime", OnStopLimitTime);
		Messenger.AddListener("OnResetLimitTime", OnResetLimitTime);
		
		Messenger.AddListener("OnContinueBattle", OnContinueBattle);
		
		Messenger<Camera, Vector3, uint, EBattleRewardType>.AddListener("OnSpawnDropItem", OnSpawnDropItem);
        Messenger<bool>.AddListener("OnBattleEnd", OnBattleEnd);
        Messenger.AddListener("OnMoveNextWave", OnMoveNextWave);
        Messenger.AddListener("OnReadyBattleMain", OnReadyBattleMain);
        Messenger.AddListener("OnRefreshHP", OnRefreshHP);
        Messenger.AddListener("OnShowBossWarning", OnShowBossWarning);
		
		Messenger.AddListener("OnClearWave", OnClearWave);
		Messenger<EquipSkill>.AddListener("OnEmptySkillTarget", OnEmptySkillTarget);
		
		isStartBattle = false;
		
		// Without VIP access the speed-up button is hidden and the stored speed-up setting is
		// forced off.
		if(btnCheckSpeedUp != null)
		{
			bool isEnable = GameHelper.CanUseContentByVIPLevel("SpeedUp");
			btnCheckSpeedUp.gameObject.SetActive(isEnable);
			
			if(isEnable)
				btnCheckSpeedUp.isChecked = GameDataManager.Instance.IsSpeedUp();
			else
				GameDataManager.Instance.SetSpeedUp(false);
		}

        // Loaded here so that wave and end handlers have battle data even before OnReadyBattleMain
        // runs.
        battleInfo = GameDataManager.Instance.GetBattleInfo();
		if(btnCheckAutoPlay != null)
		{
            btnCheckAutoPlay.isChecked = GameDataManager.Instance.IsAutoPlay();
            btnCheckAutoPlay.gameObject.SetActive(true);
			// Matches each unit's auto checkbox to the global auto-play state.
			RefreshUnitAutoUIs(btnCheckAutoPlay.isChecked);
        }

		//If(Local)
		if (Root.Instance != null && 
		    Root.Instance.IsLocal() == true)
		{
			// In local mode both buttons are shown regardless of the VIP check, but the speed-up
			// setting may already have been forced off above.
			if(btnCheckSpeedUp != null)
				btnCheckSpeedUp.gameObject.SetActive(true);
			
			if(btnCheckAutoPlay != null)
				btnCheckAutoPlay.gameObject.SetActive(true);
		}
		
		// The battle system gets the stored auto-play state even when btnCheckAutoPlay is null.
		BattleSystem.Instance.OnChangeAutoPlay(GameDataManager.Instance.IsAutoPlay());

		Messenger<GameObject>.Broadcast("OnEnableBattleMain", goMenu, MessengerMode.DONT_REQUIRE_LISTENER);
        Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);

		// Passing true includes inactive children, so hidden tables are repositioned too.
		UITable[] tableList = GetComponentsInChildren<UITable>(true);
		foreach(UITable table in tableList)
		{
			table.repositionNow = true;
		}
		
		if(portraitScript != null)
		{
			// ScriptEndEventFunction receives the end of the boss scripts started by OnStartBattle
			// and OnBattleEnd.
			portraitScript.callbackScriptEnd += ScriptEndEventFunction;
		}
	}
	
	void OnDisable()
	{
		// Mirrors the OnEnable subscriptions so a disabled HUD no longer reacts to battle events.
		Messenger<uint>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
		
		Messenger.RemoveListener("OnStartLimitTime", OnStartLimitTime);
		Messenger.RemoveListener("OnStopLimitTime", OnStopLimitTime);
		Messenger.RemoveListener("OnResetLimitTime", OnResetLimitTime);
		
		Messenger.RemoveListener("OnContinueBattle", OnContinueBattle);
		
		Messenger<Camera, Vector3, uint, EBattleRewardType>.RemoveListener("OnSpawnDropItem", OnSpawnDropItem);
		Messenger<bool>.RemoveListener("OnBattleEnd", OnBattleEnd);
		Messenger.RemoveListener("OnMoveNextWave", OnMoveNextWave);
        Messenger.RemoveListener("OnReadyBattleMain", OnReadyBattleMain);
        Messenger.RemoveListener("OnRefreshHP", OnRefreshHP);
        Messenger.RemoveListener("OnShowBossWarning", OnShowBossWarning);

        Messenger<string>.Broadcast("StopSound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);

		Messenger.RemoveListener("OnClearWave", OnClearWave);
		Messenger<EquipSkill>.RemoveListener("OnEmptySkillTarget", OnEmptySkillTarget);
	}
	
	void OnEmptySkillTarget(EquipSkill skill)
	{
		if(emptySkillTarget != null)
		{
			if(!emptySkillTarget.activeSelf)
				emptySkillTarget.SetActive(false);
			
			emptySkillTarget.SetActive(true);
		}
	}

	void OnMoveNextWave()
	{
        // For wave 2 of 3 this shows the localized "UI_LABEL_WAVE" text followed by "(2/3)".
        labelWaveInfo.text = Localization.instance.Get("UI_LABEL_WAVE") + "(" + battleInfo.CurrentWave.ToString() + "/" + battleInfo.TotalWave.ToString() + ")";
		// Resets the enemy bar to the totals of the new wave's enemies.
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), 
		                         BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
        battleState.SetActive("02.CameraWalk");
    }


    void OnReadyBattleMain()
    {
		{
			battleInfo = GameDataManager.Instance.GetBattleInfo();
			
			// Everything below dereferences battleInfo.
			if(battleInfo == null)
				return;
			if(labelScore != null)
			{
				// Counters start at "0" because the refresh methods parse the label text as their
				// starting number.
				labelScore.label.text = "0";
				// Plain assignment replaces any earlier callback on the Record instance with this
				// HUD's score refresh.
				GuildDef.Siege.Record.instance.refresh_AddDamage = OnRefreshSiegeScore;
			}
			if(labelGold != null)
			{
				labelGold.label.text = "0";
			}
			if(labelItem != null)
			{
				labelItem.label.text = "0";
			}
			
			if(labelDifficulty != null)
			{
	            labelDifficulty.gameObject.SetActive(false);
			}
			
	        labelBattleName.text = DataDungeon.GetByID(battleInfo.ID).GetNAME();
	        labelWaveInfo.text = Localization.instance.Get("UI_LABEL_WAVE") + "(" + battleInfo.CurrentWave.ToString() + "/" + battleInfo.TotalWave.ToString() + ")";
	           
	        totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), 
	                                BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), 
			                         BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

			//skill item setup
			DeckInfo deckInfo = GuildDef.Member.instance.siege.deck;
			// Skill item i is bound to deck slot i, so the array length decides how many slots are
			// read.
			for(int i = 0 ; i < activeSkillItem.Length ; ++i)
			{
				CharInfo charInfo = deckInfo.GetCharInfo(i);
				activeSkillItem[i].Setup(charInfo);
			}
			UIGrid grid = GetControlComponent<UIGrid>("ActiveSkillList");
			if(grid != null)
			{
				grid.Reposition();
			}
	        // OnRefreshHP repeats the slider setup done just above.
	        battleState.SetActive("01.Ready");
			
			OnRefreshHP();
		}
    }
	
	void OnRefreshHP()
	{
		if(BattleSystem.Instance != null)
		{
	        totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), 
	                                 BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), 
					                         BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
		}
	}

	void OnRefreshItemCount()
	{
		// Each counter starts from the number its label currently shows and targets the battle's
		// running totals. An empty label skips the update.
		if(labelItem != null && labelItem.label.text.Length > 0)
		{
			labelItem.Setup(int.Parse(labelItem.label.text), battleInfo.GetCurrentDropMonsterRewardCount(), 1.5f, "##");
		}
		if(labelGold != null && labelGold.label.text.Length > 0)
		{
			labelGold.Setup(int.Parse(labelGold.label.text), battleInfo.Gold, 1.5f, "##");
		}
	}

	private void OnRefreshSiegeScore()
	{
		if(labelScore != null && labelScore.label.text.Length > 0)
		{
			// Starts from the label's current value rounded half away from zero, so 12.5 becomes
			// 13, and targets the damage total in Record.
			labelScore.Setup((int)Math.Round(labelScore.currentValue, MidpointRounding.AwayFromZero), GuildDef.Siege.Record.instance.damage, 2f, "##,#");
		}
	}
	
	void OnStartLimitTime()
	{
        isElapsedLimitTime = true;
    }

    void OnStopLimitTime()
    {
        isElapsedLimitTime = false;
    }

    void OnResetLimitTime()
    {
        if (labelLimitTime == null)
        {
            return;
        }

        // A reset always goes back to the full limit from GameDataManager. For example, 90 seconds
        // shows "01:30".
        currentLimitTime = GameDataManager.Instance.GetWaveBattleLimitTime();
        TimeSpan ts = TimeSpan.FromSeconds(currentLimitTime);
        labelLimitTime.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
    }
	
	void OnShowBossWarning()
	{
		bossWarning.SetActive(true);
		// The time scale stays paused until OnHideBossWarning or OnContinueBattle restores it.
		BattleSystem.Instance.PauseTimeScale();
	}

	void OnHideBossWarning(GameObject go)
	{
        BattleSystem.Instance.RestoreBattleTimeScale();
    }
	
	void OnContinueBattle()
	{
		// Continuing gives a fresh full countdown, restarts it, restores the time scale and
		// resumes the battle music.
		OnResetLimitTime();
        OnStartLimitTime();
        BattleSystem.Instance.RestoreBattleTimeScale();
        Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
    }
	
	void OnBattleEnd(bool isWin)
	{
		// Resets the time scale before any result is shown.
		BattleSystem.Instance.SetDefaultTimeScale();

        if (isWin)
        {
            // The boss end script plays only on the last wave, and only when an ID greater than
            // zero exists for this dungeon.
            if (battleInfo.IsLastWave())
            {
                uint scriptID = GameHelper.GetShowBossEventScriptID(battleInfo.DataDungeon.GetID(), isStartScript: false);
                if (scriptID > 0)
                {
                    portraitScript.gameObject.SetActive(true);
                    portraitScript.Set(DataLocalization.GetEnumIDByID(scriptID), string.Empty);
                }
            }

            battleState.SetActive("Victory");
            Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);
        }
        else
        {
            // No time left means a timeout; otherwise it is a defeat. The result is stored in
            // battleInfo.isTimeout.
            if (currentLimitTime <= 0f)
            {
                battleInfo.isTimeout = true;
                battleState.SetActive("TimeOut");
            }
            else
            {
                battleInfo.isTimeout = false;
                battleState.SetActive("Defeat");
            }

            Messenger<string>.Broadcast("PlaySound", "Defeat", MessengerMode.DONT_REQUIRE_LISTENER);
        }

        // Every result stops the countdown.
        OnStopLimitTime();
    }
	
	void OnEnableBattleSystem(GameObject go)
	{
        Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnAllyMoveToPoint(GameObject go)
	{
		// The offset doubles per wave after the first. With an offset of 10, wave 1 gives 0 and
		// wave 3 gives 10*2*2 = 40.
		float movePoint = BattleSystem.Instance.GetBattlePointOffest() * ((int)battleInfo.CurrentWave - 1) * 2;
		Messenger<float>.Broadcast("OnAllyMoveToBattlePoint", movePoint, MessengerMode.DONT_REQUIRE_LISTENER);
	}
		
	void OnBuffAlly(GameObject go)
	{
        Messenger.Broadcast("OnBuffAlly", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnBuffEnemy(GameObject go)
    {
        Messenger.Broadcast("OnBuffEnemy", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnReleaseFocus(GameObject go)
	{
		BattleCamera battleCamera = BattleSystem.Instance.GetCameraController().GetBattleCamera();
		
		BattleSystem.BATTLE_BOUND bound = BattleSystem.Instance.battleBound;

		// Uses the same per-wave offset as OnAllyMoveToPoint: the value is doubled into the x
		// coordinate.
		float movePoint = BattleSystem.Instance.GetBattlePointOffest() * ((int)battleInfo.CurrentWave - 1);
		bound.center = new Vector3(movePoint * 2, bound.center.y * BattleSystem.Instance.scaleFactor, bound.center.z * BattleSystem.Instance.scaleFactor);

		Messenger<int>.Broadcast("OnActiveWaveEnemy", (int)battleInfo.CurrentWave);
	}
		
	void OnReadyStartBattle(UITweener tw)
	{
		isStartBattle = true;
		StartCoroutine(CheckStartBattle());
	}
	
	void OnReadyStartBattle(GameObject go)
	{
		isStartBattle = true;
		StartCoroutine(CheckStartBattle());
	}
	
	/// <summary>
	/// Polls once per frame until BattleSystem.CheckStartBattle returns true, then advances the
	/// state. It is virtual so subclasses can change the wait.
	/// </summary>
	protected virtual IEnumerator CheckStartBattle()
	{
		while(!BattleSystem.Instance.CheckStartBattle())
			yield return null;
		
		battleState.SetActive("03.StartBattle");
	}
	
	void OnStartBattle(GameObject go)
	{
		bool startWithEvent = false;
		// If a boss start script exists, the battle is made unplayable. The OnStartBattle
		// broadcast and the "04.Play" state then wait for ScriptEndEventFunction, although the
		// countdown below still starts.
		if (battleInfo.IsLastWave())
		{
			uint scriptID = GameHelper.GetShowBossEventScriptID(battleInfo.DataDungeon.GetID(), isStartScript: true);
			if (scriptID > 0)
			{
				portraitScript.gameObject.SetActive(true);
				portraitScript.Set(DataLocalization.GetEnumIDByID(scriptID), string.Empty);
				BattleSystem.Instance.IsPlayableBattle = false;
				startWithEvent = true;
			}
		}

		OnResetLimitTime();
		OnStartLimitTime();

		if (!startWithEvent)
		{
			Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
			battleState.SetActive("04.Play");
		}
    }
    
	void OnClearWave() 
	{

	}

	/// <summary>
	/// Any script end makes the battle playable again. Only IDs containing "START" begin play, and
	/// the state-name check stops a second OnStartBattle broadcast if "04.Play" is already active.
	/// </summary>
	public void ScriptEndEventFunction(string id)
	{
		BattleSystem.Instance.IsPlayableBattle = true;
		if (id.Contains("START"))
		{
			if (!battleState.GetActive().name.Equals("04.Play"))
			{
				Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
				battleState.SetActive("04.Play");
			}
	    }
	}
	
	void OnSpawnDropItem(Camera camera, Vector3 dropPos, uint id, EBattleRewardType type)
	{
		string path = "Eff_DropItem";
		
		// Gold drops use their own effect; every other reward type uses the item effect.
		if(type == EBattleRewardType.Gold)
			path = "Eff_DropGold";
		
		GameObject prefab = ResourceHelper.Load("Prefab/Effect/Play/" + path) as GameObject;
		
		if(prefab != null)
		{
			// Spawned from the "Battle" pool. The y coordinate is set to 0 and the name is reset
			// to the prefab's name.
			Transform dropItem = PathologicalGames.PoolManager.Pools["Battle"].Spawn(prefab.transform, Vector3.zero, Quaternion.identity);
			dropItem.position = new Vector3(dropPos.x, 0, dropPos.z);
			dropItem.localScale = Vector3.one;
			dropItem.name = prefab.name;
			
			DropBattleItem dropBattleItem = dropItem.GetComponent<DropBattleItem>();
			// The drop is given this HUD's object as its target, plus the battle camera and the
			// reward id.
			dropBattleItem.target = gameObject;
			dropBattleItem.battleCamera = camera;
			dropBattleItem.id = id;
			
			GameObjectHelper.ChangeLayersRecursively(dropItem.gameObject, "Touchable");
			
			dropItem.gameObject.SetActive(true);
		}
	}
	
	void OnPlaySkillUIEffect(uint id)
	{
		GameHelper.OnPlaySkillUIEffect(this, skillState, id);		
	}
	
	void OnDisableSkillUIEffect()
	{
	}
	
	void OnCheckSpeedUp(UICheckbox check)
	{
		// Broadcasts the change first and then stores it in GameDataManager.
		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}
	
	void OnCheckAuto(UICheckbox checkbox)
	{
		Messenger<bool>.Broadcast("OnChangeAutoPlay", checkbox.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetAutoPlay(checkbox.isChecked);

		RefreshUnitAutoUIs(checkbox.isChecked);
	}
	
	void OnClickUnitAuto(GameObject go)
	{
		// The clicked button's parent must carry an ActiveSkillItem for the toggle to find its
		// actor.
		Transform btn = go.transform;

		if(btn.parent != null)
		{
			ActiveSkillItem item = btn.parent.GetComponent<ActiveSkillItem>();
			
			if(item != null && BattleSystem.Instance != null)
			{
				BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(item.charInfo);
				
				if(actor != null)
				{
					// Flips only this actor's flag and makes its checkbox match.
					actor.autoReadySkill = !actor.autoReadySkill;

					UICheckbox check = go.GetComponent<UICheckbox>();
					if(check != null)
						check.isChecked = actor.autoReadySkill;

					// The global auto checkbox follows only when every non-summoned ally now
					// shares this flag. For example, if two allies are on and a third is switched
					// on, the global box becomes checked. Summoned allies are ignored.
					if(!actor.isSummonAlly)
					{
						bool diffState = false;
						for(int i = 0, maxi = BattleSystem.Instance.allyList.Count; i < maxi ; ++i)
						{
							BattleActor allyActor = BattleSystem.Instance.allyList[i];
							if(allyActor != null && !allyActor.isSummonAlly)
							{
								if(allyActor.autoReadySkill != actor.autoReadySkill)
								{
									diffState = true;
									break;
								}
							}
						}

						if(!diffState)
						{
							btnCheckAutoPlay.isChecked = actor.autoReadySkill;
						}
					}
				}
			}
		}
	}

	void OnClickChat(GameObject go)
	{
        Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	//for battle give up
	void OnClickMenu(GameObject go)
	{
		// The give-up dialog appears only while the battle is playable, and opening it broadcasts
		// the Pause play state.
		if (BattleSystem.Instance.IsPlayableBattle)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "UI_LABEL_GUILD_SIGEGBATTLE_GIVEUP_MSG", "NO", "YES", GuildDef.MessageBoxCallback.BattleGiveUp);
			Messenger<PlaySiege.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlaySiege.EPlayState.Pause, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnClickDropItem(GameObject go)
	{
		Debug.LogError(go.name);
	}

	/// <summary>
	/// Changes only the "btnUnitAuto" checkboxes under each skill item; it does not change actor
	/// flags.
	/// </summary>
	private void RefreshUnitAutoUIs(bool auto)
	{
		for(int i = 0, maxi = activeSkillItem.Length; i < maxi ; ++i)
		{
			if(activeSkillItem[i] != null)
			{
				UICheckbox check = GetControlComponent<UICheckbox>("btnUnitAuto", activeSkillItem[i].gameObject);
				if(check != null)
				{
					check.isChecked = auto;
				}
			}
		}
	}
}
