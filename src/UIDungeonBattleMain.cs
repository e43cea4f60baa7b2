/*
 * Runs the dungeon battle HUD by listening to Messenger events and moving battleState through its
 * named states. OnReadyDungeonBattleMain fills the HP totals and up to six skill slots, then shows
 * "01.Ready". OnReadyStartBattle waits frame by frame until BattleSystem allows the start and
 * shows "02.StartBattle". OnStartBattle broadcasts the start and shows "03.Play", and OnBattleEnd
 * shows "Victory" or "Defeat". Menu, speed-up and auto-play controls turn clicks into broadcasts
 * and GameDataManager settings, and the ally and enemy HP totals are refreshed every frame while a
 * BattleSystem exists.
 */
using UnityEngine;
using System.Collections;

public class UIDungeonBattleMain : UIManager
{
	protected DungeonInfo dungeonInfo;
		
	public UITotalHPSlider totalAllyHPSlider;
	public UITotalHPSlider totalEnemyHPSlider;
	
	public XSUIState battleState;
	public XSUIState skillState;

	/// <summary>
	/// Slots 0 to 4 take the current deck's characters and slot 5 the dungeon ally's main
	/// character, so the array needs at least six entries or the ready step throws
	/// IndexOutOfRangeException.
	/// </summary>
	public ActiveSkillItem[]	activeSkillItem;
	
	public UICheckbox		btnCheckSpeedUp;
	public UICheckbox		btnCheckAutoPlay;
	
	// Use this for initialization
	void Start () 
	{
	}

	/// <summary>
	/// Each total slider gets its side's summed max hp and current hp again every frame.
	/// </summary>
	void Update()
	{
		if (BattleSystem.Instance != null)
		{
			totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
			totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy), BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));
		}
	}

	private void OnEnable()
	{
		// Every listener added here is removed in OnDisable with the same name and handler, so a
		// disabled HUD receives none of these events.
		Messenger.AddListener("OnDungeonBattleStart", OnBattleStart);
		Messenger<bool>.AddListener("OnBattleEnd", OnBattleEnd);
		Messenger<uint>.AddListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.AddListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);		
		Messenger<bool>.AddListener("OnReadyDungeonBattleMain", OnReadyDungeonBattleMain);
		
		// SpeedUP
		if (btnCheckSpeedUp != null)
		{
			// Without VIP access the button is hidden and the stored speed-up flag is forced off,
			// so a saved true value cannot stay in effect.
			bool	bVisible	= GameHelper.CanUseContentByVIPLevel("SpeedUp");
			btnCheckSpeedUp.gameObject.SetActive(bVisible);
			if (bVisible)
			{
				btnCheckSpeedUp.isChecked = GameDataManager.Instance.IsSpeedUp();
			}
			else
			{
				GameDataManager.Instance.SetSpeedUp(false);
			}
		}

		// AutoPlay
		btnCheckAutoPlay.isChecked = GameDataManager.Instance.IsAutoPlay();
		
		// BGM
		Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	private void OnDisable()
	{
		Messenger.RemoveListener("OnDungeonBattleStart", OnBattleStart);
		Messenger<bool>.RemoveListener("OnBattleEnd", OnBattleEnd);
		Messenger<uint>.RemoveListener("OnPlaySkillUIEffect", OnPlaySkillUIEffect);
		Messenger.RemoveListener("OnDisableSkillUIEffect", OnDisableSkillUIEffect);
		Messenger<bool>.RemoveListener("OnReadyDungeonBattleMain", OnReadyDungeonBattleMain);
		
		Messenger<string>.Broadcast("StopSound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	private void OnEnableBattleSystem(GameObject go)
	{
		Messenger.Broadcast("OnEnableBattleSystem", MessengerMode.DONT_REQUIRE_LISTENER);
	}


	// Dungeon Battle Start
	private void OnReadyDungeonBattleMain(bool isBoss)
	{
		// HP
		totalAllyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Ally), 
								BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Ally));
		totalEnemyHPSlider.Setup(BattleSystem.Instance.GetBattleActorTotalMaxHp(EActorSide.Enemy),
								 BattleSystem.Instance.GetBattleActorTotalHp(EActorSide.Enemy));

		// SkillItem
		DeckInfo deckInfo		= Root.Instance.UserInfo.GetCurrentDeckInfo();
		// Only the first five deck positions are read, one per skill slot.
		for (int i = 0; i < 5; ++i)
		{		
			CharInfo	charInfo	= deckInfo.GetCharInfo(i);
			activeSkillItem[i].Setup(charInfo);
		}

		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		// Slot 5 keeps whatever it held when the dungeon has no ally info.
		if (dungeonInfo != null && dungeonInfo.AllyInfo != null)
		{
			activeSkillItem[5].Setup(dungeonInfo.AllyInfo.GetMainCharInfo());
		}
		
		// Calls the same handler the OnDungeonBattleStart message reaches, so the ready state
		// shows without waiting for that message.
		OnBattleStart();
	}

	void OnBattleStart()
	{
		battleState.SetActive("01.Ready");
	}
	
	void OnBattleEnd(bool isWin)
	{
		// Cleared before the result state is shown, on both the win and the loss path.
		BattleSystem.Instance.IsPlayableBattle	= false;
		
		if (isWin)
		{
			battleState.SetActive("Victory");
			Messenger<string>.Broadcast("PlaySound", "Victory", MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			battleState.SetActive("Defeat");
			Messenger<string>.Broadcast("PlaySound", "Defeat", MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnReturnDungeon()
	{
		battleState.SetActive("03.Play");
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Dungeon, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
	
	void OnPlaySkillUIEffect(uint id)
	{
		GameHelper.OnPlaySkillUIEffect(this, skillState, id);
	}

	void OnDisableSkillUIEffect()
	{
		skillState.SetActive("SkillOff");
	}
		
	void OnAllyMoveToPoint(GameObject go)
	{
		Messenger<float>.Broadcast("OnAllyMoveToBattlePoint", 0, MessengerMode.DONT_REQUIRE_LISTENER);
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

	// Battle Start
	void OnReadyStartBattle(UITweener tw)
	{
		// Runs the wait below as a coroutine so this tween callback returns at once.
		StartCoroutine(CheckStartBattle());
	}

	/// <summary>
	/// Polls CheckStartBattle once per frame with no time limit; while it returns false the state
	/// stays where it is. Subclasses may override the wait.
	/// </summary>
	protected virtual IEnumerator CheckStartBattle()
	{
		while(!BattleSystem.Instance.CheckStartBattle())
		{
			yield return null;
		}
		battleState.SetActive("02.StartBattle");
	}

	void OnStartBattle(GameObject go)
	{
		Messenger.Broadcast("OnStartBattle", MessengerMode.DONT_REQUIRE_LISTENER);
		battleState.SetActive("03.Play");
	}
	
	// Speed Up
	void OnCheckSpeedUp(UICheckbox check)
	{
		// Re-checks VIP access at click time; without it nothing is broadcast or saved.
		if (false == GameHelper.CanUseContentByVIPLevel("SpeedUp"))
		{
			return;
		}

		Messenger<bool>.Broadcast("OnChangeSpeedUp", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);
		
		GameDataManager.Instance.SetSpeedUp(check.isChecked);
	}

	// Auto Play
	void OnCheckAuto(UICheckbox check)
	{
		Messenger<bool>.Broadcast("OnChangeAutoPlay", check.isChecked, MessengerMode.DONT_REQUIRE_LISTENER);

		GameDataManager.Instance.SetAutoPlay(check.isChecked);
	}
	
	void OnClickMenu(GameObject go)
	{
		MessageBoxHelper.ShowMessageBoxKey_TwoButton("ALERT", "MSG_EXIT_DUNGEON",  
													 "NO", "YES", OnMessageBoxCallback_RetryRequestDungeon, string.Empty);

		// The battle is paused while the message box is open; its callback then resumes play or
		// exits.
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Pause, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
		
	void OnMessageBoxCallback_RetryRequestDungeon(int index, string data)
	{
		// Index 1 exits the dungeon; any other index resumes play.
		if (index == 1)
		{
			Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
		else
		{
			Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Play, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
		}
	}

	void OnClickChat(GameObject go)
	{
		Messenger.Broadcast("OnShowChatting", MessengerMode.DONT_REQUIRE_LISTENER);
	}

	void OnExitBattle(GameObject go)
	{
		// Exits without the confirmation that OnClickMenu asks for.
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
