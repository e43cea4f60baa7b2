/*
 * Runs the battle-screen HUD. While enabled it listens to named Messenger events, refreshes labels
 * and total-HP sliders from BattleSystem and the current BattleInfo, and moves the battleState
 * XSUIState through named stages: 01.Ready, 02.CameraWalk, 03.StartBattle, 04.Play and one of
 * Victory, Defeat or TimeOut. Update counts down the wave time limit, and reaching zero goes
 * through the same OnBattleEnd path as a loss reported by message. Handlers that take a GameObject
 * or UITweener are not subscribed here; they broadcast further messages to move allies, apply
 * buffs or start the fight. Speed-up and auto-play choices are stored in GameDataManager and
 * copied onto the per-unit auto checkboxes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;
using PathologicalGames;

public class UIBattleMain : UIManager
{
	/// <summary>
	/// Loaded in OnEnable and again in OnReadyBattleMain. Most handlers read wave numbers and
	/// rewards from it without a null check, so they depend on OnEnable having run first.
	/// </summary>
	protected BattleInfo battleInfo;

	public XSUIIncrementNumberLabel labelGold;
	public XSUIIncrementNumberLabel labelItem;
	public UILabel labelBattleName;
	public UILabel labelWaveInfo;
	public UILabel labelDifficulty;
	public UILabel labelSummonAllyInfo;
	public UILabel labelLimitTime;
	public UITotalHPSlider totalAllyHPSlider;
	public UITotalHPSlider totalEnemyHPSlider;

	public XSUIState battleState;
	public XSUIState skillState;

	public UICheckbox btnCheckSpeedUp;
	public UICheckbox btnCheckAutoPlay;
	public UISummonAlly summonAlly;

	/// <summary>
	/// Cleared on each enable and set by either OnReadyStartBattle overload.
	/// </summary>
	protected bool isStartBattle = false;

	/// <summary>
	/// Seconds left in the current wave. OnBattleEnd reads it to tell a timeout apart from an
	/// ordinary defeat.
	/// </summary>
	private float currentLimitTime = 0f;
	/// <summary>
	/// Gates the countdown in Update. It is toggled only by OnStartLimitTime and OnStopLimitTime.
	/// </summary>
	private bool isElapsedLimitTime = false;
	public GameObject bossWarning;
	public GameObject goMenu;
	public ActiveSkillItem[] activeSkillItem;
	public UIPortraitScript portraitScript;
	public GameObject emptySkillTarget;

	private void Start()
	{
		// Shows the full limit in the label before any countdown starts.
		OnResetLimitTime();
	}

	void Update()
	{
		if (isElapsedLimitTime && labelLimitTime != null)
		{
			// Time.deltaTime is scaled by Time.timeScale, so any time-scale change speeds up,
			// slows or freezes the countdown as well.
			currentLimitTime -= Time.deltaTime;
			if (currentLimitTime < 0f)
				currentLimitTime = 0f;

			TimeSpan time = TimeSpan.FromSeconds(currentLimitTime);
			// Only minutes and seconds are shown, truncated. For example, 125.7 s gives "02:05",
			// and 3700 s gives "01:40" because the hour is dropped.
			labelLimitTime.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);

			if (currentLimitTime <= 0f)
			{
				labelLimitTime.text = "TimeOut";
				currentLimitTime = 0f;
				// currentLimitTime is already 0 at this point, so OnBattleEnd picks the TimeOut
				// state rather than Defeat.
				OnBattleEnd(false);

				isElapsedLimitTime = false;

				// After the timeout the battle is marked unplayable and the actors are told to get
				// ready.
				BattleSystem.Instance.IsPlayableBattle = false;
				BattleSystem.Instance.OnReadyBattleActors();
			}
		}
	}

	void OnEnable()
	{
		// Each listener added here has a RemoveListener in OnDisable with the same name and type
		// arguments. A new subscription needs both.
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
		// Loaded before the speed-up check, which reads its ID.
		battleInfo = GameDataManager.Instance.GetBattleInfo();

		if (btnCheckSpeedUp != null)
		{
			var enabled = GameHelper.CanUseContentByVIPLevel("SpeedUp");

			// The rating index is the battle ID minus 800001, so ID 800003 reads index 2. A rating
			// of 3 or more shows the button even when the VIP check fails.
			int indx = (int)battleInfo.ID - 800001;
			if (Root.Instance.UserInfo != null)
			{
				var stars = Root.Instance.UserInfo.GetDungeonRating(indx);
				if (stars >= 3)
				{
					enabled = true;
				}
			}

			btnCheckSpeedUp.gameObject.SetActive(enabled);
			// When the button is hidden, the stored speed-up flag is forced off so an earlier
			// setting does not carry into this battle.
			if (enabled)
				btnCheckSpeedUp.isChecked = GameDataManager.Instance.IsSpeedUp();
			else
				GameDataManager.Instance.SetSpeedUp(false);
		}

		if (btnCheckAutoPlay != null)
		{
			btnCheckAutoPlay.isChecked = GameDataManager.Instance.IsAutoPlay();
			btnCheckAutoPlay.gameObject.SetActive(true);
			RefreshUnitAutoUIs(btnCheckAutoPlay.isChecked);
		}
		// BattleSystem gets the stored auto-play flag even when no auto checkbox is assigned.
		BattleSystem.Instance.OnChangeAutoPlay(GameDataManager.Instance.IsAutoPlay());

		// 로컬(쌍둥이모드) 에서는 버튼이 무조건 보여져야 함
		if (Root.Instance != null && Root.Instance.IsLocal())
		{
			if (btnCheckSpeedUp != null)
				btnCheckSpeedUp.gameObject.SetActive(true);
			if (btnCheckAutoPlay != null)
				btnCheckAutoPlay.gameObject.SetActive(true);
		}

		Messenger<GameObject>.Broadcast("OnEnableBattleMain", goMenu, MessengerMode.DONT_REQUIRE_LISTENER);

		Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);

		// Passing true includes inactive children, so every UITable under this HUD is queued for
		// repositioning.
		var array_table = transform.GetComponentsInChildren<UITable>(true);
		foreach (var ut in array_table)
		{
			ut.repositionNow = true;
		}

		// ScriptEndEventFunction is what resumes play after a portrait script finishes.
		if (portraitScript != null) portraitScript.callbackScriptEnd += ScriptEndEventFunction;

        {
            UILabel label = this.GetControlComponent<UILabel>("labelAutomaticDesc", gameObject);
            if (null != label)
            {
                if (AutomaticDef.Service.isWorking)
                {
                    // A positive repeat count shows "current of repeat" progress. Zero or less
                    // uses the unlimited text.
                    if (0 < AutomaticDef.Option.instance.wave.repeat)
                    {
                        label.text = string.Format(Localization.instance.Get("UI_LABEL_AUTOMATIC_BATTLE_LIMIT"), AutomaticDef.Option.instance.wave.current, AutomaticDef.Option.instance.wave.repeat);
                    }
                    else
                    {
                        label.text = Localization.instance.Get("UI_LABEL_AUTOMATIC_BATTLE_UNLIMIT");
                    }
                }
                else
                {
                    label.text = string.Empty;
                }
            }
        }
	}

	void OnDisable()
	{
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

	/// <summary>
	/// Turns on the empty-target indicator. The skill argument is not used.
	/// </summary>
	void OnEmptySkillTarget(EquipSkill skill)
	{
		if (emptySkillTarget != null)
		{
			if (emptySkillTarget.activeSelf == false)
				emptySkillTarget.SetActive(false);

			emptySkillTarget.SetActive(true);
		}
	}

	void OnMoveNextWave()
	{
		// The label reads the localized wave text followed by, for example, "(2/3)". Only the
		// enemy slider is reset, because the allies carry over between waves.
		labelWaveInfo.text = Localization.instance.Get("UI_LABEL_WAVE") + "("
		                          + battleInfo.CurrentWave.ToString() + "/" + battleInfo.TotalWave.ToString() + ")";
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy),
		                          BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

		battleState.SetActive("02.CameraWalk");
	}

	/// <summary>
	/// Full HUD reset at the start of a stage. If there is no battle info, it returns and leaves
	/// everything untouched.
	/// </summary>
	void OnReadyBattleMain()
	{
		battleInfo = GameDataManager.Instance.GetBattleInfo();
		if (battleInfo == null)
			return;

		// Counters restart at "0" because OnRefreshItemCount parses the current label text as the
		// starting value of its count-up.
		if (labelGold != null)
			labelGold.label.text = "0";

		if (labelItem != null)
			labelItem.label.text = "0";

		//배틀중엔 던젼참조 그대론데 난이도 표시 0일경우에만 나와야함
		if (labelDifficulty != null)
        {
			// Difficulty is shown only for areas with unlimited days and the Normal event type.
			// Every other combination hides it.
			DataBattleArea dDataBattleArea = battleInfo.DataDungeon.GetBATTLEAREA_ID();
			ELimitDays DayTyme = (ELimitDays)dDataBattleArea.GetLIMIT_DAYS();
			if (DayTyme == ELimitDays.Unlimit)
			{
				EBattleAreaEventType dEctBattleAreaEventType = (EBattleAreaEventType)dDataBattleArea.GetEVENT_TYPE();
				if (dEctBattleAreaEventType == EBattleAreaEventType.Normal)
				{
					labelDifficulty.gameObject.SetActive(true);
					// The difficulty enum name serves as the localization key.
					labelDifficulty.text = Localization.instance.Get(((ERegionDifficulty)DataDungeon.GetByID(battleInfo.ID).GetBATTLEAREA_ID().GetREGION_ID().GetDIFFICULTY()).ToString());
				}
				else
                {
					labelDifficulty.gameObject.SetActive(false);
				}
			}
			else
		    {
				labelDifficulty.gameObject.SetActive(false);
			}
		}

		labelBattleName.text = DataDungeon.GetByID(battleInfo.ID).GetNAME();
		labelWaveInfo.text = Localization.instance.Get("UI_LABEL_WAVE") + "("
		                          + battleInfo.CurrentWave.ToString() + "/" + battleInfo.TotalWave.ToString() + ")";
		totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally),
		                         BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy),
		                          BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

		var deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		// Slot i is filled from deck character i. The number of slots decides how many deck
		// indices are requested.
		for (int i = 0; i < activeSkillItem.Length; i++)
		{
			var charInfo = deckInfo.GetCharInfo(i);
			activeSkillItem[i].Setup(charInfo);
		}

		var grid = this.GetControlComponent<UIGrid>("ActiveSkillList", null);
		if (grid != null) grid.Reposition();

		// The summon-ally panel appears only when the battle carries ally info.
		if (summonAlly != null)
		{
			if (battleInfo.AllyInfo != null)
			{
				summonAlly.gameObject.SetActive(true);
				summonAlly.Setup(battleInfo.AllyInfo);
			}
			else
			{
				summonAlly.gameObject.SetActive(false);
			}
		}

		battleState.SetActive("01.Ready");
		// Calls OnRefreshHP to set both sliders again.
		OnRefreshHP();
	}

	private void OnRefreshHP()
	{
		if (BattleSystem.Instance != null)
		{
			totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally),
			                         BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy),
			                          BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
		}
	}

	/// <summary>
	/// Counts each label up from its shown value to the new total over 1.5 with format "##". Empty
	/// label text skips the update rather than parsing an empty string.
	/// </summary>
	private void OnRefreshItemCount()
	{
		if (labelItem != null && labelItem.label.text.Length > 0)
			labelItem.Setup(int.Parse(labelItem.label.text),
			                battleInfo.GetCurrentDropMonsterRewardCount(), 1.5f, "##");

		if (labelGold != null && labelGold.label.text.Length > 0)
			labelGold.Setup(int.Parse(labelGold.label.text),
			                battleInfo.Gold, 1.5f, "##");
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
		if (labelLimitTime == null) return;

		// Reloads the full wave limit. It leaves isElapsedLimitTime alone, so a running countdown
		// keeps running from the new value.
		currentLimitTime = GameDataManager.Instance.GetWaveBattleLimitTime();

		TimeSpan time = TimeSpan.FromSeconds(currentLimitTime);
		labelLimitTime.text = string.Format("{0:D2}:{1:D2}", time.Minutes, time.Seconds);
	}

	void OnShowBossWarning()
	{
		bossWarning.SetActive(true);
		// Pauses the battle while the warning shows. OnHideBossWarning restores the battle time
		// scale.
		BattleSystem.Instance.PauseTimeScale();
	}

	void OnHideBossWarning(GameObject go)
	{
		BattleSystem.Instance.RestoreBattleTimeScale();
	}

	/// <summary>
	/// Resuming grants a fresh full limit, restarts the countdown, restores the time scale and
	/// replays the battle music.
	/// </summary>
	void OnContinueBattle()
	{
		OnResetLimitTime();
		OnStartLimitTime();
		BattleSystem.Instance.RestoreBattleTimeScale();
		Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnBattleEnd(bool isWin)
	{
		// The default time scale is restored before any result state is shown.
		BattleSystem.Instance.SetDefaultTimeScale();

		if (isWin)
		{
			if (battleInfo.IsLastWave())
            {
                // The flags (false, false) ask for the end-of-boss script. A result of 0 means no
                // script, so the portrait stays hidden.
                uint nScriptID = GameHelper.GetShowBossEventScriptID(battleInfo.DataDungeon.GetID(), false, false);
                if(nScriptID > 0)
                {
                    portraitScript.gameObject.SetActive(true);
                    portraitScript.Set(DataLocalization.GetEnumIDByID(nScriptID), string.Empty);
                }
            }
			battleState.SetActive("Victory");

			Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			// A loss with time left, say 12 s, shows Defeat. Only an exhausted timer shows
			// TimeOut, and the choice is recorded in battleInfo.isTimeout.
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

		// The countdown stops for both outcomes.
		OnStopLimitTime();
	}

	void OnEnableBattleSystem(GameObject go)
	{
		Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnAllyMoveToPoint(GameObject go)
	{
		// Each wave moves twice the battle-point offset further along x. With an offset of 5, wave
		// 1 gives 0 and wave 3 gives 5 × 2 × 2 = 20.
		float offsetX = BattleSystem.Instance.GetBattlePointOffest() * ((int)battleInfo.CurrentWave - 1) * 2f;

		Messenger<float>.Broadcast("OnAllyMoveToBattlePoint", offsetX, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnBuffAlly(GameObject go)
	{
		Messenger.Broadcast("OnBuffAlly", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnBuffEnemy(GameObject go)
	{
		Messenger.Broadcast("OnBuffEnemy", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Only in automatic mode: bit i of the wave's auto mask sets both slot i's checkbox and its
	/// actor's autoReadySkill. For example, mask 5 (binary 101) turns on slots 0 and 2 and turns
	/// off slot 1.
	/// </summary>
	private void OnRefreshAutomaticalUIs(GameObject go)
	{
        if (AutomaticDef.Service.isWorking)
        {
            for (int i = 0, imax = activeSkillItem.Length; i < imax; ++i)
            {
                if (null != activeSkillItem[i])
                {
                    UICheckbox checkbox = this.GetControlComponent<UICheckbox>("btnUnitAuto", activeSkillItem[i].gameObject);
                    if (null != checkbox)
                    {
                        checkbox.isChecked = (0 < (AutomaticDef.Option.instance.wave.auto & (1 << i)));
                    }
                    BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(activeSkillItem[i].charInfo);
                    if (null != actor)
                    {
                        actor.autoReadySkill = (0 < (AutomaticDef.Option.instance.wave.auto & (1 << i)));
                    }
                }
            }
        }
	}

	void OnReleaseFocus(GameObject go)
	{
		BattleCamera battleCamera = BattleSystem.Instance.GetCameraController().GetBattleCamera();
        BattleSystem.BATTLE_BOUND battleBound = BattleSystem.Instance.battleBound;
		// Same wave offset as OnAllyMoveToPoint. The bound's x centre becomes twice it, and its y
		// and z are multiplied by scaleFactor.
		float offsetX = BattleSystem.Instance.GetBattlePointOffest() * ((int)battleInfo.CurrentWave - 1);

		battleBound.center = new Vector3(offsetX * 2, battleBound.center.y * BattleSystem.Instance.scaleFactor, battleBound.center.z * BattleSystem.Instance.scaleFactor);

		// The enemies of the current wave number are activated once the camera focus is released.
		Messenger<int>.Broadcast("OnActiveWaveEnemy", (int)battleInfo.CurrentWave);
	}

	void OnBuffNation(GameObject go)
	{

	}

	/// <summary>
	/// There are two overloads so that either a tween-finish callback or a GameObject callback can
	/// begin the start check.
	/// </summary>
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
	/// Polls once per frame until BattleSystem reports it can start, then moves to 03.StartBattle.
	/// </summary>
	protected virtual IEnumerator CheckStartBattle()
	{
		while (!BattleSystem.Instance.CheckStartBattle())
			yield return null;

		battleState.SetActive("03.StartBattle");
	}

	void OnStartBattle(GameObject go)
	{
        bool bShowBossEvent = false;
        // On the last wave, a boss start script (flags true, false) shows the portrait and marks
        // the battle unplayable. Entering 04.Play then waits for ScriptEndEventFunction.
        if (battleInfo.IsLastWave())
        {
            uint nScriptID = GameHelper.GetShowBossEventScriptID(battleInfo.DataDungeon.GetID(), true, false);
            if (nScriptID > 0)
            {
                portraitScript.gameObject.SetActive(true);
                portraitScript.Set(DataLocalization.GetEnumIDByID(nScriptID), string.Empty);
                BattleSystem.Instance.IsPlayableBattle = false;
                bShowBossEvent = true;
            }
        }
		// The limit timer is reset and started whether or not a script is shown.
		OnResetLimitTime();
		OnStartLimitTime();

        if(!bShowBossEvent)
		{	
			Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		
			battleState.SetActive("04.Play");
		}
	}

	void OnClearWave()
	{

	}

	public void ScriptEndEventFunction(string id)
	{
		// Playability is restored for every script id. Only ids containing "START" also start the
		// battle, and only if the state is not already 04.Play, so the start broadcast is not
		// repeated.
		BattleSystem.Instance.IsPlayableBattle = true;
		if (id.Contains("START") && battleState.GetActive().name.Equals("04.Play") == false)
		{
			Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
			battleState.SetActive("04.Play");
		}
	}

	void OnSpawnDropItem(Camera camera, Vector3 dropPos, uint id, EBattleRewardType type)
	{
		string prefab = "Eff_DropItem";
		// Gold drops use Eff_DropGold and every other reward type uses Eff_DropItem.
		if (type == EBattleRewardType.Gold)
			prefab = "Eff_DropGold";

		GameObject prefabDropItem = ResourceHelper.Load("Prefab/Effect/Play/" + prefab) as GameObject;

		if (prefabDropItem != null)
		{
			Transform instanceTransform = PoolManager.Pools["Battle"].Spawn(prefabDropItem.transform, Vector3.zero, Quaternion.identity);
			// The drop is placed at the source x/z with y set to 0.
			instanceTransform.position = new Vector3(dropPos.x, 0f, dropPos.z);
			instanceTransform.localScale = Vector3.one;
			instanceTransform.name = prefabDropItem.name;

			DropBattleItem dropItem = instanceTransform.GetComponent<DropBattleItem>();
			// The drop is pointed at this HUD object and the given camera. It is moved to the
			// Touchable layer before activation.
			dropItem.target = this.gameObject;
			dropItem.battleCamera = camera;
			dropItem.id = id;

			GameObjectHelper.ChangeLayersRecursively(instanceTransform.gameObject, "Touchable");

			instanceTransform.gameObject.SetActive(true);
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
		// Listeners hear the change before it is stored.
		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);

		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}

	/// <summary>
	/// Stores the global auto flag and sets every unit checkbox to match. Actor flags change only
	/// through the OnChangeAutoPlay broadcast.
	/// </summary>
	void OnCheckAuto(UICheckbox checkbox)
	{
		Messenger<bool>.Broadcast("OnChangeAutoPlay", checkbox.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);

		GameDataManager.Instance.SetAutoPlay(checkbox.isChecked);

		RefreshUnitAutoUIs(checkbox.isChecked);
	}

	/// <summary>
	/// The clicked button's parent must hold the ActiveSkillItem. Its charInfo finds the actor
	/// whose autoReadySkill is flipped.
	/// </summary>
	void OnClickUnitAuto(GameObject go)
	{
		Transform t = go.transform;
		if (t.parent != null)
		{
			var item = t.parent.GetComponent<ActiveSkillItem>();
			if (item != null && BattleSystem.Instance != null)
			{
				var actor = BattleSystem.Instance.GetActorByCharInfo(item.charInfo);
				if (actor != null)
				{
					actor.autoReadySkill = !actor.autoReadySkill;
					UICheckbox checkbox = go.GetComponent<UICheckbox>();
					if (checkbox != null)
					{
						checkbox.isChecked = actor.autoReadySkill;
					}

					// Summoned allies are ignored both when toggled and when compared. The global
					// checkbox follows only when every non-summon ally agrees. For example, with
					// two allies on and one off, switching the third on checks the global box.
					if (actor.isSummonAlly == false)
					{
						var hasDifferentAuto = false;
						for (int i = 0, cnt = BattleSystem.Instance.allyList.Count; i < cnt; ++i)
						{
							var ally = BattleSystem.Instance.allyList[i];
							if (ally != null && ally.isSummonAlly == false && ally.autoReadySkill != actor.autoReadySkill)
							{
								hasDifferentAuto = true;
								break;
							}
						}

						if (!hasDifferentAuto)
							btnCheckAutoPlay.isChecked = actor.autoReadySkill;
					}
				}
			}
		}
	}

	void OnClickChat(GameObject go)
	{
		Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnClickMenu(GameObject go)
	{
		// The menu opens only while the battle is playable, and the play state is paused while the
		// box is up.
		if (BattleSystem.Instance.IsPlayableBattle == true)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EXIT_BATTLE", "NO", "YES", OnMessageBoxCallback_RetryRequestBattle, string.Empty);
			Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Pause, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnMessageBoxCallback_RetryRequestBattle(int index, string data)
	{
		// Index 1 broadcasts Exit. Any other index resumes Play.
		if (index == 1)
		{
			Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			Messenger<PlayWave.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayWave.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnClickDropItem(GameObject go)
	{
		Debug.LogError(go.name);
	}

	/// <summary>
	/// Sets only the per-slot checkboxes, skipping null slots. Actor flags are left untouched.
	/// </summary>
	void RefreshUnitAutoUIs(bool auto)
	{
		for (int i = 0, imax = activeSkillItem.Length; i < imax; ++i)
		{
			if (null != activeSkillItem[i])
			{
				UICheckbox checkbox = this.GetControlComponent<UICheckbox>("btnUnitAuto", activeSkillItem[i].gameObject);
				if (null != checkbox)
				{
					checkbox.isChecked = auto;
				}
			}
		}
	}
}
