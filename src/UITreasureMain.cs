/*
 * Drives the treasure battle screen: it listens for messenger events to show ready, start, play
 * and result states, fills both players' name and rank panels, and feeds the team HP bars each
 * frame. A countdown runs between OnStartBattle and the end or timeout, showing mm:ss, warning
 * once at 25 seconds and at zero broadcasting a Result state and stopping the battle. Speed-up and
 * auto-play toggles are saved in GameDataManager and broadcast, and per-unit auto buttons are kept
 * in step with the master auto checkbox.
 */
using UnityEngine;
using System;
using System.Collections;

public class UITreasureMain : UIManager
{
	[System.Serializable]
	public class UIReadyUserInfo
	{
		public GameObject newObj;
		
		public UILabel labelArenaTitleValue;
		public UILabel labelUserNickName;	
		public UISprite IconArenaTitle;
	}

	/// <summary>
	/// Stays null until OnReadyTreasureMain loads it, and Update does nothing while it is null, so
	/// HP bars and the countdown start only after that event.
	/// </summary>
	protected ArenaInfo arenaInfo;
	
	public UITotalHPSlider totalAllyHPSlider;
	public UITotalHPSlider totalEnemyHPSlider;
	
	/// <summary>
	/// Index 0 holds the local user and index 1 the current enemy, so each array needs at least two
	/// entries.
	/// </summary>
	public UIReadyUserInfo[] uiReadyTreasureInfo;
	public UIReadyUserInfo[] uiStartTreasureInfo;

	public XSUIState arenaState;
	public XSUIState skillState;
	
	public ActiveSkillItem[] activeSkillItem;

	public UILabel labelLimitTime;
	private float currentLimitTime;
	/// <summary>
	/// Set by OnStartLimitTime and cleared by OnStopLimitTime or by the timeout branch in Update;
	/// only while it is set does the countdown move.
	/// </summary>
	private bool isElapsedLimitTime;
	
	/// <summary>
	/// One-shot flag so the 25-second warning sound plays once per countdown; OnResetLimitTime
	/// clears it.
	/// </summary>
	protected bool playLast25SecAtPVP;
	
	public UICheckbox btnCheckSpeedUp;
	public UICheckbox btnCheckAutoPlay;

	private int arenaPoint;

	private void Start()
	{
		OnResetLimitTime();
	}

	private void Update()
	{
		if (arenaInfo == null)
			return;

		if (BattleSystem.Instance != null)
		{
			totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
		}

		// Example: 83.4 s left formats as minutes 1 and seconds 23, shown as "01:23"; the value is
		// clamped at zero so the label never shows a negative time.
		if (isElapsedLimitTime)
		{
			currentLimitTime -= Time.deltaTime;
			if (currentLimitTime < 0f)
				currentLimitTime = 0f;

			TimeSpan timeSpan = TimeSpan.FromSeconds(currentLimitTime);
			labelLimitTime.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);

			if (currentLimitTime <= 0f)
			{
				labelLimitTime.text = "TimeOut";

				Messenger<PlayTreasure.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTreasure.EPlayState.Result, 3.ToString(), string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
				// Clearing the flag here makes the timeout branch run only once instead of every
				// frame after zero.
				isElapsedLimitTime = false;

				// Marking the battle unplayable also makes OnClickMenu ignore the menu button from
				// then on.
				BattleSystem.Instance.IsPlayableBattle = false;
				BattleSystem.Instance.OnReadyBattleActors();
			}
			else
			{
				// Checked only in the not-yet-timed-out branch, so the warning can fire anywhere
				// between 25 s and just above zero.
				if (currentLimitTime <= 25.0f && !playLast25SecAtPVP)
				{
					Messenger<string>.Broadcast("PlaySound", "Last25SecAtPVP", MessengerMode.DONT_REQUIRE_LISTENER);
					playLast25SecAtPVP = true;
				}
			}
		}
	}

	private void OnClickChat(GameObject go)
	{
		Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	/// <summary>
	/// Each listener added here is removed in OnDisable with the same name and handler, so
	/// re-enabling the screen does not register a handler twice.
	/// </summary>
	private void OnEnable()
	{
		Messenger.AddListener("OnTreasureStart", OnTreasureStart);
		Messenger<bool>.AddListener("OnTreasureEnd", OnTreasureEnd);

		Messenger<uint>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);

		Messenger.AddListener("OnReadyTreasureMain", OnReadyTreasureMain);

		Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);

		// Without the VIP right the button is hidden and the stored speed-up is forced off; with
		// it, the button shows the stored choice.
		if (btnCheckSpeedUp != null)
		{
			bool cond = GameHelper.CanUseContentByVIPLevel("SpeedUp");
			btnCheckSpeedUp.gameObject.SetActive(cond);
			if (cond == true)
				btnCheckSpeedUp.isChecked = GameDataManager.Instance.IsSpeedUp();
			else
				GameDataManager.Instance.SetSpeedUp(false);
		}
		// The master auto checkbox, the per-unit auto buttons and the battle system are all set
		// from the one stored auto-play value.
		btnCheckAutoPlay.isChecked = GameDataManager.Instance.IsAutoPlay();
		btnCheckAutoPlay.gameObject.SetActive(true);
		RefreshUnitAutoUIs(btnCheckAutoPlay.isChecked);
		BattleSystem.Instance.OnChangeAutoPlay(GameDataManager.Instance.IsAutoPlay());
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("OnTreasureStart", OnTreasureStart);
		Messenger<bool>.RemoveListener("OnTreasureEnd", OnTreasureEnd);

		Messenger<uint>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);

		Messenger.RemoveListener("OnReadyTreasureMain", OnReadyTreasureMain);

		Messenger<string>.Broadcast("StopSound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	/// <summary>
	/// Called from Start: loads the wave limit, shows it before the countdown starts, restores the
	/// battle time scale if a battle exists, and re-arms the 25-second warning.
	/// </summary>
	private void OnResetLimitTime()
	{
		currentLimitTime = GameDataManager.Instance.GetWaveBattleLimitTime();

		TimeSpan timeSpan = TimeSpan.FromSeconds(currentLimitTime);
		labelLimitTime.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);

		if (BattleSystem.Instance != null)
			BattleSystem.Instance.RestoreBattleTimeScale();

		playLast25SecAtPVP = false;
	}

	private void OnStartLimitTime()
	{
		isElapsedLimitTime = true;
	}

	private void OnStopLimitTime()
	{
		isElapsedLimitTime = false;
	}


	private void OnEnableBattleSystem(GameObject go)
	{
		Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Loads the arena info that gates Update, fills HP bars and the five active-skill slots, lays
	/// out the skill grid, then shows the ready state through OnTreasureStart.
	/// </summary>
	private void OnReadyTreasureMain()
	{
		arenaInfo = GameDataManager.Instance.GetArenaInfo();
		if (arenaInfo == null)
			return;

		totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

		// Setup active skills
		for (int i = 0; i < 5; i++)
		{
			// Slots 0 to 4 are read by deck slot number, so activeSkillItem needs at least five
			// entries; an empty slot is set up with null.
			TreasureIslandInfo.MyCharacterInfo characterInfo = Root.Instance.UserInfo.TreasureIslandInfo.GetMyCharacterInfoInDeckBySlotNo(i);
			if (characterInfo == null)
			{
				activeSkillItem[i].Setup(null);
			}
			else
			{
				CharInfo charInfo = characterInfo.GetCharInfo();
				activeSkillItem[i].Setup(charInfo);
			}
		}

		UIGrid grid = GetControlComponent<UIGrid>("ActiveSkillList");
		if (grid != null)
			grid.Reposition();

		OnTreasureStart();
	}
	
	/// <summary>
	/// Both the ready and start panels get the same data; the rank sprite pads the title to two
	/// digits, e.g. title 7 gives "Rank_07", and the title label uses the localized key "ARENA_"
	/// plus the enum name.
	/// </summary>
	private void OnTreasureStart()
	{
		// 정보표시
		if (Root.Instance.UserInfo != null)
		{
			uiReadyTreasureInfo[0].labelUserNickName.text = Root.Instance.UserInfo.Nickname;
			uiReadyTreasureInfo[0].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)Root.Instance.UserInfo.ArenaTitle).ToString());
			uiReadyTreasureInfo[0].IconArenaTitle.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString("00");
			
			uiStartTreasureInfo[0].labelUserNickName.text = Root.Instance.UserInfo.Nickname;
			uiStartTreasureInfo[0].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)Root.Instance.UserInfo.ArenaTitle).ToString());
			uiStartTreasureInfo[0].IconArenaTitle.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString("00");

			TreasureIslandInfo.EnemyUserInfo dInfo = Root.Instance.UserInfo.TreasureIslandInfo.GetCurrentEnemyUserInfo();
			uiReadyTreasureInfo[1].labelUserNickName.text = dInfo.nickName;
			uiReadyTreasureInfo[1].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)dInfo.arenaTitle).ToString());
			uiReadyTreasureInfo[1].IconArenaTitle.spriteName = "Rank_" + dInfo.arenaTitle.ToString("00");

			uiStartTreasureInfo[1].labelUserNickName.text = dInfo.nickName;
			uiStartTreasureInfo[1].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)dInfo.arenaTitle).ToString());
			uiStartTreasureInfo[1].IconArenaTitle.spriteName = "Rank_" + dInfo.arenaTitle.ToString("00");
		}

		arenaState.SetActive("01.Ready");
	}

	/// <summary>
	/// Shows the win or loss state with its sound and halts the countdown, leaving the remaining
	/// time as it was.
	/// </summary>
	private void OnTreasureEnd(bool isWin)
	{
		if (isWin == true)
		{
			arenaState.SetActive("Victory");
			Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);		
		}
		else
		{
			arenaState.SetActive("Defeat");
			Messenger<string>.Broadcast("PlaySound", "Defeat", MessengerMode.DONT_REQUIRE_LISTENER);		
		}

		OnStopLimitTime();
	}
	
	private void OnReadyStartBattle()
	{
		StartCoroutine(CheckStartBattle());
	}

	/// <summary>
	/// Polls once per frame until the battle system reports it can start, then switches to the
	/// start state; subclasses may override the wait.
	/// </summary>
	protected virtual IEnumerator CheckStartBattle()
	{
		while(!BattleSystem.Instance.CheckStartBattle())
		{
			yield return null;
		}
		
		arenaState.SetActive("02.StartTreasure");
	}

	/// <summary>
	/// Announces the battle start, shows the play state and only then lets the countdown run.
	/// </summary>
	private void OnStartBattle(GameObject go)
	{
		Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnStartPlayTreasure", MessengerMode.DONT_REQUIRE_LISTENER);
		arenaState.SetActive("03.Play");

		OnStartLimitTime();
	}


	private void OnPlaySkillUIEffect(uint id)
	{
		GameHelper.OnPlaySkillUIEffect(this, skillState, id);
	}
	
	private void OnDisableSkillUIEffect()
	{
		skillState.SetActive("SkillOff");
	}

	private void OnBuffAlly(GameObject go)
	{
		Messenger.Broadcast("OnBuffAlly", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void OnBuffEnemy(GameObject go)
	{
		Messenger.Broadcast("OnBuffEnemy", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void OnBuffNation(GameObject go)
	{
	}

	/// <summary>
	/// Turning speed-up on without the VIP right returns before anything is saved or broadcast;
	/// turning it off always goes through.
	/// </summary>
	private void OnCheckSpeedUp(UICheckbox check)
	{
		if (check.isChecked && !GameHelper.CanUseContentByVIPLevel("SpeedUp"))
			return;

		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}

	private void OnCheckAuto(UICheckbox check)
	{
		Messenger<bool>.Broadcast("OnChangeAutoPlay", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetAutoPlay(check.isChecked);
		RefreshUnitAutoUIs(check.isChecked);
	}

	/// <summary>
	/// The clicked button's parent must carry the ActiveSkillItem; toggling flips that actor's auto
	/// skill flag and its checkbox to match.
	/// </summary>
	private void OnClickUnitAuto(GameObject go)
	{
		Transform unit = go.transform;
		if (unit.parent != null)
		{
			ActiveSkillItem skillItem = unit.parent.GetComponent<ActiveSkillItem>();
			if (skillItem != null && BattleSystem.Instance != null)
			{
				BattleActor actor = BattleSystem.Instance.GetActorByCharInfo(skillItem.charInfo);
				if (actor != null)
				{
					actor.autoReadySkill = !actor.autoReadySkill;

					UICheckbox checkbox = go.GetComponent<UICheckbox>();
					if (checkbox != null)
						checkbox.isChecked = actor.autoReadySkill;

					// Summoned allies are left out: when every non-summon ally now has the same
					// flag, the master auto checkbox takes that value, e.g. three allies all true
					// checks it, while one mismatch leaves it as it was.
					if (actor.isSummonAlly == false)
					{
						bool different = false;
						for (int i = 0, cnt = BattleSystem.Instance.allyList.Count; i < cnt; ++i)
						{
							BattleActor actorTemp = BattleSystem.Instance.allyList[i];
							if (actorTemp != null)
							{
								if (actorTemp.isSummonAlly == false)
								{
									if (actorTemp.autoReadySkill != actor.autoReadySkill)
									{
										different = true;
										break;
									}
								}
							}
						}

						if (different == false)
							btnCheckAutoPlay.isChecked = actor.autoReadySkill;
					}
				}
			}
		}
	}

	/// <summary>
	/// Only while the battle is playable: asks for confirmation and pauses play until the answer
	/// arrives.
	/// </summary>
	private void OnClickMenu(GameObject go)
	{
		if (BattleSystem.Instance.IsPlayableBattle)
		{
			MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EXIT_BATTLE", "NO", "YES", OnMessageBoxCallback_RetryRequestTreasure);
			Messenger<PlayTreasure.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTreasure.EPlayState.Pause, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	/// <summary>
	/// Index 1 broadcasts Exit; any other index resumes Play.
	/// </summary>
	private void OnMessageBoxCallback_RetryRequestTreasure(int index, string data)
	{
		if (index == 1)
		{
			Messenger<PlayTreasure.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTreasure.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			Messenger<PlayTreasure.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTreasure.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	private void OnExitTreasure(GameObject go)
	{
		Messenger<PlayTreasure.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTreasure.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Sets the "btnUnitAuto" checkbox under each non-null skill item to the master value, skipping
	/// items that lack one.
	/// </summary>
	private void RefreshUnitAutoUIs(bool auto)
	{
		for (int i = 0, cnt = this.activeSkillItem.Length; i < cnt; ++i)
		{
			if (activeSkillItem[i] != null)
			{
				UICheckbox checkbox = GetControlComponent<UICheckbox>("btnUnitAuto", activeSkillItem[i].gameObject);
				if (checkbox != null)
					checkbox.isChecked = auto;
			}
		}
	}
}
