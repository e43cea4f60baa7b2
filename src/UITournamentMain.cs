/*
 * Tournament battle HUD that reads TournamentInfo from GameDataManager and steps tournamentState
 * through the round's screens. Messenger listeners are added in OnEnable and removed in OnDisable.
 * OnReadyTournamentMain sets up the skill slots and calls OnTournamentStart, which fills both
 * player panels and shows "01.ReadyRoundN". OnReadyStartBattle waits for BattleSystem before
 * showing "02.StartTournament", and OnStartBattle shows "03.Play" and starts the countdown. While
 * the countdown runs, Update refreshes the HP sliders and decrements the limit time; on a win, a
 * loss or a timeout, OnTournamentEnd picks the result state and stops the timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UITournamentMain : UIManager
{
	/// <summary>
	/// Stays null until GameDataManager has tournament data, and both Update and
	/// OnReadyTournamentMain return early while it is null. It is read again in OnEnable as well as
	/// in Start.
	/// </summary>
	protected TournamentInfo			tournamentInfo;

	public UITotalHPSlider				totalAllyHPSlider;
	public UITotalHPSlider				totalEnemyHPSlider;
	/// <summary>
	/// Element 0 shows the local user and element 1 the current opponent. The same order holds for
	/// uiStartTournamentInfo.
	/// </summary>
	public UIReadyUserInfo[]			uiReadyTournamentInfo;
	public UIReadyUserInfo[]			uiStartTournamentInfo;
	public UIResultInfo[]				uiResultInfo;

	public XSUIState					tournamentState;
	public	XSUIState					skillState;

	/// <summary>
	/// Slots 0 to 4 are indexed directly by OnReadyTournamentMain and OnTournamentEnd, so this
	/// array needs at least five entries.
	/// </summary>
	public ActiveSkillItem[]			activeSkillItem;

	public UILabel						labelLimitTime;
	/// <summary>
	/// Seconds left in the battle, clamped at 0 by Update. OnTournamentEnd reads it to tell a
	/// timeout from an ordinary defeat.
	/// </summary>
	float 								currentLimitTime;
	/// <summary>
	/// Set by OnStartLimitTime and cleared by OnStopLimitTime or by the timeout branch in Update;
	/// the countdown runs only while it is true.
	/// </summary>
	bool								isElapsedLimitTime;
	/// <summary>
	/// One-shot guard so the 25-second warning sound plays once per battle; OnResetLimitTime rearms
	/// it.
	/// </summary>
	protected bool						playLast25SecAtPVP = false;

	public UICheckbox           		btnCheckSpeedUp;

	int 					rank;

	public UILabel[]	labelRound;
	public UILabel		labelRoundResult;

	int currentRound = 0;

	[Serializable]
	public class UIReadyUserInfo
	{
		public GameObject	newObj;

		public UILabel		labelArenaTitleValue;
		public UILabel		labelUserNickName;
		public UISprite		IconArenaTitle;		
	}
	[Serializable]
	public class UIResultInfo
	{
		public GameObject	newObj;

		public UILabel		labelRankingValue;
	}

	private void Start()
	{
		tournamentInfo = GameDataManager.Instance.GetTouramentInfo();

		// Loads and shows the full limit time before play begins; counting does not start until
		// OnStartBattle.
		OnResetLimitTime();
	}

	private void Update()
	{
		// 아직 토너멘트 정보를 받지 못했기 때문에 Update를 할 이유가 없다.
		if (tournamentInfo == null)
		{
			return;
		}
			
		if (!BattleSystem.Instance.IsPlayableBattle)
		{
			return;
		}

		if (BattleSystem.Instance != null)
		{
			// The HP sliders are refreshed every frame while the battle is playable, not only when
			// HP changes.
			totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
		}

		if (isElapsedLimitTime)
		{
			// The label truncates to whole seconds: with 89.6 s left, TimeSpan gives Minutes 1 and
			// Seconds 29, so it shows "01:29".
			currentLimitTime -= Time.deltaTime;

			if (currentLimitTime < 0.0f)
			{
				// The clamp keeps the label from showing a negative time and lets the check below
				// treat the zero as a timeout.
				currentLimitTime = 0.0f;
			}

			TimeSpan span = TimeSpan.FromSeconds(currentLimitTime);

			labelLimitTime.text = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);

			// Reports a loss through OnTournamentEnd, which sees currentLimitTime at 0 and shows
			// the TimeOut state. After that the countdown is stopped and the battle is halted.
			if (currentLimitTime <= 0.0f)
			{
				labelLimitTime.text = "TimeOut";
				OnTournamentEnd(false);
				isElapsedLimitTime = false;

				BattleSystem.Instance.IsPlayableBattle = false;
				BattleSystem.Instance.OnReadyBattleActors();
				
			} else if (currentLimitTime <= 25.0f && !playLast25SecAtPVP) {

                Messenger<string>.Broadcast("PlaySound", "Last25SecAtPVP", MessengerMode.DONT_REQUIRE_LISTENER);
				playLast25SecAtPVP = true;
		}
		
		}


	}

	private void OnEnable()
	{
		tournamentInfo = GameDataManager.Instance.GetTouramentInfo();

		// Each listener added here has a matching RemoveListener in OnDisable, so the two lists
		// must change together.
		Messenger.AddListener("OnTournamentStart", OnTournamentStart);
		Messenger<bool>.AddListener("OnTournamentEnd", OnTournamentEnd);

		Messenger<uint>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);

		Messenger.AddListener("OnReadyTournamentMain", OnReadyTournamentMain);

		Messenger.AddListener("OnHideTournamentResultUI", OnHideTournamentResultUI);

		Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);

		if (btnCheckSpeedUp != null)
		{
			// The checkbox appears only when the VIP level allows speed-up; otherwise the stored
			// setting is forced off.
			bool canUseSpeedup = GameHelper.CanUseContentByVIPLevel("SpeedUp");

			btnCheckSpeedUp.gameObject.SetActive(canUseSpeedup);
			
			if (canUseSpeedup)
			{
				btnCheckSpeedUp.isChecked = GameDataManager.Instance.IsSpeedUp();
			} else {
				GameDataManager.Instance.SetSpeedUp(false);
			}



		}

		// 라운드
		if (tournamentInfo == null)
		{
			return;
		}

		foreach (var element in labelRound)
		{
			// Round numbers are shown 1-based: a currentRound of 0 displays as round 1.
			element.text = string.Format(Localization.instance.Get("UI_LABEL_ROUND_VALUE"), (tournamentInfo.currentRound+1).ToString());
		}
		
		string text = string.Empty;

		// Losses are the rounds played minus those won. With currentRound 3 and roundWinCount 2
		// the label gets the win text for 2 followed by the lose text for 1; with neither it stays
		// empty.
		if (tournamentInfo.roundWinCount > 0)
		{
			text = string.Format(Localization.instance.Get("UI_LABEL_ROUND_WIN"), tournamentInfo.roundWinCount);
		}

		if ((tournamentInfo.currentRound - tournamentInfo.roundWinCount) > 0)
		{
			text += string.Format(Localization.instance.Get("UI_LABEL_ROUND_LOSE"), (tournamentInfo.currentRound - tournamentInfo.roundWinCount));
		}

		labelRoundResult.text = text;
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("OnTournamentStart", OnTournamentStart);
		Messenger<bool>.RemoveListener("OnTournamentEnd", OnTournamentEnd);

		Messenger<uint>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);

		Messenger.RemoveListener("OnReadyTournamentMain", OnReadyTournamentMain);

		Messenger.RemoveListener("OnHideTournamentResultUI", OnHideTournamentResultUI);

		Messenger<string>.Broadcast("StopSound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnResetLimitTime()
	{
		// Reloads the limit, redraws the label, restores the battle time scale and rearms the
		// 25-second warning; it does not start counting.
		currentLimitTime = GameDataManager.Instance.GetWaveBattleLimitTime();
		TimeSpan span = TimeSpan.FromSeconds(currentLimitTime);
		labelLimitTime.text = string.Format("{0:D2}:{1:D2}", span.Minutes, span.Seconds);

		if (BattleSystem.Instance != null)
		{
			BattleSystem.Instance.RestoreBattleTimeScale();
		}

		playLast25SecAtPVP = false; 
	}

	void OnStartLimitTime()
	{
		isElapsedLimitTime = true;
	}

	void OnStopLimitTime()
	{
		isElapsedLimitTime = false;
	}

	void OnEnableBattleSystem(GameObject go)
	{
		// BattleSystem을 활성화하는 것은 BattleSystem에서 처리한다.

		Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnHideTournamentResultUI()
	{
		tournamentState.gameObject.SetActive(false);
	}

	void OnReadyTournamentMain()
	{
		// 아직 토너멘트 정보를 받지 못했기 때문에 이벤트 처리를 할 필요가 없다.
		if (tournamentInfo == null)
		{
			return;
		}

		totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

		// Fills the five slots from the offense party of the current round. A slot whose
		// GetCharInfo returns null is hidden, so offensePartyInfos must have an entry at
		// currentRound.
		for (int i = 0; i < 5; ++i)
		{
			var charInfo = tournamentInfo.offensePartyInfos[tournamentInfo.currentRound].GetCharInfo(i);

			activeSkillItem[i].Setup(charInfo);
			activeSkillItem[i].gameObject.SetActive(charInfo != null);


		}

		if (gameObject.transform != null && gameObject.transform.parent != null)
		{
			// Looks up the "ActiveSkillList" grid under the parent and repositions it after slots
			// were shown or hidden.
			var parentControl = this.GetControlComponent<UIGrid>("ActiveSkillList", gameObject.transform.parent.gameObject);

			if (parentControl != null)
			{
				parentControl.Reposition();
			}
		}

		// Calls OnTournamentStart directly, so the ready panels are filled on this path as well as
		// on the "OnTournamentStart" event.
		OnTournamentStart();

		Debug.LogError("OnReadyTournamentMain!!!");
	}

	// 토너멘트 시작.
	void OnTournamentStart()
	{
		// 준비 ----------------------------------
		// Left 유저 정보
		uiReadyTournamentInfo[0].labelUserNickName.text = Root.Instance.UserInfo.Nickname;
		// The title text key is "ARENA_" plus the EArenaTitle name, and the icon is "Rank_" plus a
		// two-digit number, for example title 3 gives "Rank_03".
		uiReadyTournamentInfo[0].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)Root.Instance.UserInfo.ArenaTitle).ToString());
		uiReadyTournamentInfo[0].IconArenaTitle.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString("00");
		
		uiStartTournamentInfo[0].labelUserNickName.text = Root.Instance.UserInfo.Nickname;
		uiStartTournamentInfo[0].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)Root.Instance.UserInfo.ArenaTitle).ToString());
		uiStartTournamentInfo[0].IconArenaTitle.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString("00");

		// Right 유저 정보
		uiReadyTournamentInfo[1].labelUserNickName.text = tournamentInfo.GetCurrentTargetTournamentInfo().nickName;
		// The opponent's entries mirror the user's, read from GetCurrentTargetTournamentInfo.
		uiReadyTournamentInfo[1].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)tournamentInfo.GetCurrentTargetTournamentInfo().arenaTitle).ToString());
		uiReadyTournamentInfo[1].IconArenaTitle.spriteName = "Rank_" + tournamentInfo.GetCurrentTargetTournamentInfo().arenaTitle.ToString("00");
		
		uiStartTournamentInfo[1].labelUserNickName.text = tournamentInfo.GetCurrentTargetTournamentInfo().nickName;
		uiStartTournamentInfo[1].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)tournamentInfo.GetCurrentTargetTournamentInfo().arenaTitle).ToString());
		uiStartTournamentInfo[1].IconArenaTitle.spriteName = "Rank_" + tournamentInfo.GetCurrentTargetTournamentInfo().arenaTitle.ToString("00");

		// Picks the ready state for the 1-based round: currentRound 1 selects "01.ReadyRound2".
		tournamentState.SetActive("01.ReadyRound"+(tournamentInfo.currentRound+1).ToString());
	}

	// 토너멘트 끝.
	void OnTournamentEnd(bool isWin)
	{
		for (int i = 0; i < 5; ++i)
		{
			activeSkillItem[i].gameObject.SetActive(false);
		}

		if (isWin)
		{
			tournamentState.SetActive("Victory");

			Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			// A loss shows TimeOut only when the clock has reached 0; a loss reported earlier
			// shows Defeat.
			if (currentLimitTime <= 0.0f)
			{
				tournamentState.SetActive("TimeOut");
			}
			else
			{
				tournamentState.SetActive("Defeat");
			}

			Messenger<string>.Broadcast("PlaySound", "Defeat", MessengerMode.DONT_REQUIRE_LISTENER);
		}

		// The countdown stops for every outcome, so Update no longer decrements after the result
		// is shown.
		OnStopLimitTime();
	}

	void OnReadyStartBattle()
	{
        StartCoroutine(CheckStartBattle());
    }

    protected virtual IEnumerator CheckStartBattle()
    {
        // Polls once per frame until BattleSystem reports that the battle can start.
        while (!BattleSystem.Instance.CheckStartBattle())
            yield return null;

		tournamentState.SetActive("02.StartTournament");
    }

	void OnStartBattle(GameObject go)
	{
		Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);		
		Messenger.Broadcast("OnStartPlayTournament", MessengerMode.DONT_REQUIRE_LISTENER);
		
		tournamentState.SetActive("03.Play");
		
		// The limit timer starts only when play begins, after the ready and start screens.
		OnStartLimitTime();
	}

	void OnBuffAlly(GameObject go)
	{
		Messenger.Broadcast("OnBuffAlly", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnBuffEnemy(GameObject go)
	{
		Messenger.Broadcast("OnBuffEnemy", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	void OnPlaySkillUIEffect(uint id)
	{
		GameHelper.OnPlaySkillUIEffect(this, skillState, id);
	}
	
	void OnDisableSkillUIEffect()
	{
		skillState.SetActive("SkillOff");
	}

	void OnCheckSpeedUp(UICheckbox check)
	{
		// Broadcasts the new speed-up state to listeners, then stores it so OnEnable can restore
		// the checkbox.
		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}

	void OnClickMenu(GameObject go)
	{
		// The buttons are passed as NO then YES, which is why the callback treats index 1 as
		// confirming the exit.
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EXIT_TOURNAMENT", "NO", "YES", OnMessageBoxCallback_RetryRequestTournament, string.Empty);
	}

	void OnMessageBoxCallback_RetryRequestTournament(int index, string data)
	{
		if (index == 1) // Yes
		{
            Messenger<PlayTournament.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTournament.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else // No
		{
			// Declining the exit sends the Play state so the match resumes.
			Messenger<PlayTournament.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTournament.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
    }
	
	void OnTournamentWin(GameObject go)
	{
	}

	void OnTournamentDefeat(GameObject go)
	{
	}

	void OnTournamentTimeOut(GameObject go)
	{
		//	Time out 일 경우 Defeat로 처리함..
		Messenger<PlayTournament.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayTournament.EPlayState.Defeat, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
