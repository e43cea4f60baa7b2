/*
 * Runs the arena battle screen. Between OnEnable and OnDisable it listens on the Messenger for
 * ready, start, end and skill-effect events, fills both players' name and title panels, and steps
 * arenaState through "01.Ready", "02.StartArena", "03.Play" and a result state. On each frame
 * while the battle is playable, Update refreshes the ally and enemy total-HP bars. Once
 * OnStartLimitTime has run, it also counts the limit time down, plays a warning sound at 25
 * seconds and ends the match as a loss at zero. The rank and arena point stored by OnArenaStart
 * are the baseline that OnArenaEnd compares with the current values to build the result text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIArenaMain : UIManager
{
	/// <summary>
	/// Null until OnReadyArenaMain fetches it. While it is null, Update returns at once, so the HP
	/// bars and the countdown stay frozen before the ready event.
	/// </summary>
	protected ArenaInfo arenaInfo;

	public UITotalHPSlider totalAllyHPSlider;
	public UITotalHPSlider totalEnemyHPSlider;

	[System.Serializable]
	public class UIReadyUserInfo
	{
		public GameObject newObj;
		public UILabel labelArenaTitleValue;
		public UILabel labelUserNickName;
		public UISprite IconArenaTitle;
	}

	/// <summary>
	/// Index 0 holds the local user and index 1 the opponent. OnArenaStart writes both, so each
	/// array needs at least two entries.
	/// </summary>
	public UIReadyUserInfo[] uiReadyArenaInfo;	
	public UIReadyUserInfo[] uiStartArenaInfo;

	[System.Serializable]
	public class UIResultInfo
	{
		public GameObject newObj;
		public UILabel labelRankingValue;
		public UILabel labelArenaPointValue;
	}

	/// <summary>
	/// Index 0 is the win panel and index 1 the loss panel. OnArenaEnd shows or hides both newObj
	/// together but writes text only into the panel that matches the outcome.
	/// </summary>
	public UIResultInfo[] uiResultInfo;

	/// <summary>
	/// SetActive returns the GameObject of the state it shows, and OnArenaEnd searches that object
	/// for an "Honor" child.
	/// </summary>
	public XSUIState arenaState;
	public XSUIState skillState;
	
	/// <summary>
	/// OnReadyArenaMain sets up exactly five entries, one per deck slot, so this array needs at
	/// least five.
	/// </summary>
	public ActiveSkillItem[] activeSkillItem;

	public UILabel labelLimitTime;
	/// <summary>
	/// Seconds left in the match, clamped at zero by Update.
	/// </summary>
	private float currentLimitTime;
	/// <summary>
	/// True only from OnStartLimitTime until OnStopLimitTime or the timeout branch in Update clears
	/// it.
	/// </summary>
	private bool isElapsedLimitTime;

	/// <summary>
	/// Makes the 25-second warning play once per countdown. OnResetLimitTime clears it.
	/// </summary>
	protected bool playLast25SecAtPVP;

	public UICheckbox btnCheckSpeedUp;
	
	void Start()
	{
		// Loads and shows the full limit time. The countdown itself does not begin until
		// OnStartLimitTime.
		OnResetLimitTime();

	}

	/// <summary>
	/// A baseline arenaPoint of 0 makes OnArenaEnd show "(-)" in place of the old rank and skip the
	/// rank-change text.
	/// </summary>
	private int arenaPoint;
	private int rank;

	void Update()
	{
		if (arenaInfo == null)
		{
			return;
		}

		if (BattleSystem.Instance.IsPlayableBattle == false)
		{
			return;
		}

		if (BattleSystem.Instance != null)
		{
			// Both bars get the max and current totals for their side on every frame, so they
			// follow heals and deaths without needing any event.
			totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
		}

		if (isElapsedLimitTime)
		{
			currentLimitTime -= Time.deltaTime;

			// The clamp keeps the label from going negative and lets the timeout check below fire
			// on the same frame.
			if (currentLimitTime < 0.0f)
			{
				currentLimitTime = 0.0f;
			}
				
			// Only the Minutes and Seconds parts are formatted, so 125.7 seconds shows as "02:05".
			// TimeSpan.Minutes does not include whole hours.
			System.TimeSpan t = System.TimeSpan.FromSeconds(currentLimitTime);
			string answer = string.Format("{0:D2}:{1:D2}", 
				                t.Minutes, 
				                t.Seconds);
			labelLimitTime.text = answer;

			// OnArenaEnd sees currentLimitTime at 0 and shows the "TimeOut" state instead of
			// "Defeat". Turning off IsPlayableBattle makes Update return early from the next frame
			// on.
			if (currentLimitTime <= 0.0f)
			{
				// Replaces the "00:00" written just above.
				labelLimitTime.text = "TimeOut";
				OnArenaEnd(false);
				isElapsedLimitTime = false;

				BattleSystem.Instance.IsPlayableBattle = false;
				BattleSystem.Instance.OnReadyBattleActors();
			}
			else if (currentLimitTime <= 25.0f && !playLast25SecAtPVP)
			{
				Messenger<string>.Broadcast("PlaySound", "Last25SecAtPVP", MessengerMode.DONT_REQUIRE_LISTENER);
				playLast25SecAtPVP = true;
			}
		}
	}

	/// <summary>
	/// Each subscription here has a matching removal in OnDisable.
	/// </summary>
	void OnEnable()
	{
		Messenger.AddListener("OnArenaStart", OnArenaStart);
		Messenger<bool>.AddListener("OnArenaEnd", OnArenaEnd);
		Messenger<uint>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
		Messenger.AddListener("OnReadyArenaMain", OnReadyArenaMain);

		Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
		
		if (btnCheckSpeedUp != null)
		{
			// When the VIP level does not allow speed-up, the checkbox is hidden and the stored
			// flag is forced off. Otherwise the checkbox shows the stored flag.
			bool isUse = GameHelper.CanUseContentByVIPLevel("SpeedUp");
			btnCheckSpeedUp.gameObject.SetActive(isUse);
			if (isUse)
			{
				btnCheckSpeedUp.isChecked = GameDataManager.Instance.IsSpeedUp();
			}
			else
			{
				GameDataManager.Instance.SetSpeedUp(false);
			}
		}
	}

	void OnDisable()
	{
		Messenger.RemoveListener("OnArenaStart", OnArenaStart);
		Messenger<bool>.RemoveListener("OnArenaEnd", OnArenaEnd);
		Messenger<uint>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
		Messenger.RemoveListener("OnReadyArenaMain", OnReadyArenaMain);

		Messenger<string>.Broadcast("StopSound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	/// <summary>
	/// Shows the full limit in the same mm:ss form Update uses, restores the battle time scale and
	/// re-arms the 25-second warning. It does not start the countdown.
	/// </summary>
	void OnResetLimitTime()
	{
		currentLimitTime = GameDataManager.Instance.GetWaveBattleLimitTime();
		System.TimeSpan t = System.TimeSpan.FromSeconds(currentLimitTime);
		string answer = string.Format("{0:D2}:{1:D2}", 
			t.Minutes, 
			t.Seconds);

		labelLimitTime.text = answer;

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
		Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	/// <summary>
	/// Caches arenaInfo, which unblocks Update, and primes the HP bars. It then binds the five
	/// current deck characters to the skill buttons, re-lays the skill grid and runs OnArenaStart
	/// directly.
	/// </summary>
	void OnReadyArenaMain()
	{
		arenaInfo = GameDataManager.Instance.GetArenaInfo();

		if (arenaInfo == null)
		{
			return;
		}

		totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

		DeckInfo dInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		for (int i = 0 ; i < 5 ; ++i)
		{
			CharInfo cInfo = dInfo.GetCharInfo(i);
			activeSkillItem[i].Setup(cInfo);
		}

		UIGrid activeSkillGrid = this.GetControlComponent<UIGrid>("ActiveSkillList");
		if(activeSkillGrid != null)
			activeSkillGrid.Reposition();

		this.OnArenaStart();

        Debug.LogError("OnReadyArenaMain!!!");

	}

	/// <summary>
	/// The title label uses the key "ARENA_" plus the EArenaTitle name of the title value. The icon
	/// is "Rank_" plus the title number padded to two digits, so title 3 gives "Rank_03".
	/// </summary>
	void OnArenaStart()
	{
		if (GameDataManager.Instance.GetArenaInfo().myUserInfo != null)
		{
			rank = GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList;
			arenaPoint = GameDataManager.Instance.GetArenaInfo().myUserInfo.arenaPoint;
			uiReadyArenaInfo[0].labelUserNickName.text = Root.Instance.UserInfo.Nickname;
			uiReadyArenaInfo[0].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + (EArenaTitle)(Root.Instance.UserInfo.ArenaTitle));
			uiReadyArenaInfo[0].IconArenaTitle.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString("00");

			uiStartArenaInfo[0].labelUserNickName.text = Root.Instance.UserInfo.Nickname;
			uiStartArenaInfo[0].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + (EArenaTitle)(Root.Instance.UserInfo.ArenaTitle));
			uiStartArenaInfo[0].IconArenaTitle.spriteName = "Rank_" + Root.Instance.UserInfo.ArenaTitle.ToString("00");

			uiReadyArenaInfo[1].labelUserNickName.text = GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.Nickname;
			uiReadyArenaInfo[1].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + (EArenaTitle)(GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.arenaTitle));
			uiReadyArenaInfo[1].IconArenaTitle.spriteName = "Rank_" + GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.arenaTitle.ToString("00");

			uiStartArenaInfo[1].labelUserNickName.text = GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.Nickname;
			uiStartArenaInfo[1].labelArenaTitleValue.text = Localization.instance.Get("ARENA_" + (EArenaTitle)(GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.arenaTitle));
			uiStartArenaInfo[1].IconArenaTitle.spriteName = "Rank_" + GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.arenaTitle.ToString("00");
		}

		// The ready state is shown even when myUserInfo is null. In that case the panels and the
		// baseline rank and points keep their earlier values.
		arenaState.SetActive("01.Ready");
	}

	/// <summary>
	/// Builds the result from whatever rank and points GameDataManager holds when it is called,
	/// measured against the baseline from OnArenaStart.
	/// </summary>
	void OnArenaEnd(bool isWin)
	{
		string rankChangeString = "(-)";

		// A lower ranking number counts as a rise. Going from rank 12 to 9 gives dRank -3, which
		// is shown with the RANK_UP text and 3.
		if (rank != GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList && arenaPoint != 0)
		{
			int dRank = GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList - rank;

			if (dRank < 0)
			{
				rankChangeString = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_UP"), Mathf.Abs(dRank));
			}
			else if (dRank > 0)
			{
				rankChangeString = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_DOWN"), Mathf.Abs(dRank));
			}
		}

		// Stays empty when the points did not change, so no suffix in brackets is added to the
		// point line.
		string arenaPointString = string.Empty;
		if (arenaPoint != GameDataManager.Instance.GetArenaInfo().myUserInfo.arenaPoint)
		{
			// A point delta of +15 is shown as "(+15)" after a win, a loss of 10 as "(-10)".
			arenaPointString = (GameDataManager.Instance.GetArenaInfo().myUserInfo.arenaPoint - arenaPoint).ToString();
		}
		
		// Friendship matches hide both result newObj and, further down, the honor reward.
		bool isFriendship = GameDataManager.Instance.GetArenaInfo().isFriendship;
		if (isFriendship)
		{
			uiResultInfo[0].newObj.SetActive(false);
			uiResultInfo[1].newObj.SetActive(false);
		}
		else
		{
			uiResultInfo[0].newObj.SetActive(true);
			uiResultInfo[1].newObj.SetActive(true);
		}

		GameObject go = null;
		if (isWin == true)
		{
			// Passes the old rank, or "(-)" when the baseline points were 0, and the new rank to
			// the localized format, then appends the rank-change text.
			uiResultInfo[0].labelRankingValue.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_CHANGE"), (arenaPoint != 0) ? rank.ToString() : "(-)", GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList) + rankChangeString;
			uiResultInfo[0].labelArenaPointValue.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_POINT"), arenaPoint, GameDataManager.Instance.GetArenaInfo().myUserInfo.arenaPoint) + ((arenaPointString == string.Empty) ? (string.Empty) : ("(+" + arenaPointString + ")"));
			go = arenaState.SetActive("Victory");
			Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			uiResultInfo[1].labelRankingValue.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_CHANGE"), (arenaPoint != 0) ? rank.ToString() : "(-)", GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList) + rankChangeString;
			uiResultInfo[1].labelArenaPointValue.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_POINT"), arenaPoint, GameDataManager.Instance.GetArenaInfo().myUserInfo.arenaPoint) + ((arenaPointString == string.Empty) ? (string.Empty) : ("(" + arenaPointString + ")"));

			// currentLimitTime is 0 only when the countdown ran out, which separates a timeout
			// loss from an ordinary loss.
			if (currentLimitTime <= 0.0f)
			{
				go = arenaState.SetActive("TimeOut");
			}
			else
			{
				go = arenaState.SetActive("Defeat");
			}
			Messenger<string>.Broadcast("PlaySound", "Defeat", MessengerMode.DONT_REQUIRE_LISTENER);
		}

		if (go != null)
		{
			// The honor reward is read from the server's extra info under "rewards", with one key
			// for a win and another for a loss. It is shown only when it is above zero and the
			// match is not a friendship match.
			GameObject honorObj = this.GetControlGameObject("Honor", go);
			if (honorObj != null)
			{
				int honor = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>(
					"rewards",
					isWin ? "arenaWinAllyPoint": "arenaLoseAllyPoint"
					);
				
				honorObj.SetActive(honor > 0 && isFriendship == false);
				if (honorObj.activeSelf)
				{
					UILabel valueLabel = this.GetControlComponent<UILabel>("labelValue", honorObj);
					if (valueLabel != null)
					{
						valueLabel.text = string.Format(Localization.instance.Get("UI_LABEL_GET_HONOR"), honor);
					}
				}
			}
		}

		// Stops the countdown so the timer freezes on a win or on a loss that arrives by message.
		OnStopLimitTime();
	}

	void OnReadyStartBattle()
	{
		StartCoroutine(CheckStartBattle());
	}

	/// <summary>
	/// Checks once per frame until BattleSystem reports it can start, then shows "02.StartArena". A
	/// subclass may override this check.
	/// </summary>
	protected virtual IEnumerator CheckStartBattle()
	{
		while (BattleSystem.Instance.CheckStartBattle() == false)
		{
			yield return null;
		}

		arenaState.SetActive("02.StartArena");
	}

	/// <summary>
	/// The countdown starts only here, after the start events have been broadcast and "03.Play" is
	/// shown.
	/// </summary>
	void OnStartBattle(GameObject go)
	{
		Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		Messenger.Broadcast("OnStartPlayArena", MessengerMode.DONT_REQUIRE_LISTENER);

		arenaState.SetActive("03.Play");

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
	
	void OnBuffNation(GameObject go)
	{
		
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
		// The broadcast goes out before the flag is stored. The stored flag is what OnEnable reads
		// back next time.
		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}
	
	void OnClickMenu(GameObject go)
	{
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EXIT_ARENA", "NO", "YES", OnMessageBoxCallback_RetryRequestArena, string.Empty);		
	}

	void OnMessageBoxCallback_RetryRequestArena(int index, string data)
	{
		// Index 1 moves the play state to Result with "2" as its first string. Every other index
		// returns to Play.
		if (index == 1)
		{
			Messenger<PlayArena.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayArena.EPlayState.Result, "2", string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			Messenger<PlayArena.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayArena.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnExitArena(GameObject go)
	{
		Messenger<PlayArena.EPlayState, string, string>.Broadcast("OnPlayChangeState", PlayArena.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
