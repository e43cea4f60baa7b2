/*
 * Fills the defeat screen each time it is enabled and handles its buttons. Refresh reads the
 * current DungeonInfo and shows the player's nation portrait, one of three random localized defeat
 * lines, a slot per deck character, the gold, item and character counts, and the continue price
 * from the server properties. Continue checks cash and calls continueDungeon, whose reply updates
 * cash, broadcasts OnContinueBattle and hides this screen. Home, Retry and Select Battle all call
 * exitDungeon, whose reply broadcasts the Exit play state.
 */
using UnityEngine;
using System.Collections;

public class UIDungeonDefeat : UIManager
{
	public UIResultDeckItem[]		resultDeckItem;
	
	public XSUIIncrementNumberLabel	labelGold;
	public XSUIIncrementNumberLabel	labelItem;
	public XSUIIncrementNumberLabel	labelCharacter;

	public UILabel					labelContinue;
	
	public XSUIState				portrait;
	
	public UILabel					labelDefeat;
		
	private void Awake()
	{
		base.Awake();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnEnable()
	{
		Refresh();
	}
	
	void Refresh()
	{
		DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
		// With no DungeonInfo nothing on the screen is refreshed.
		if (dungeonInfo == null)
			return;
		
		if (Root.Instance != null)
		{
			portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());					
		}
		
		// Random.Range with int bounds excludes the maximum, so the key ends in 0, 1 or 2.
		labelDefeat.text	= Localization.instance.Get("UI_LABEL_DEFEAT_" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString() + Random.Range(0, 3));

		// DeckInfo
		DeckInfo deckInfo = Root.Instance.UserInfo.GetCurrentDeckInfo();
		// i walks the deck positions alongside resultDeckItem; a slot with no character is hidden,
		// and a shown slot gets 0 gained exp.
		int i = 0;
		foreach (UIResultDeckItem item in resultDeckItem) 
		{
			CharInfo charInfo = deckInfo.GetCharInfo(i);
			if (charInfo != null)
			{
				item.gameObject.SetActive(true);
				item.SetResultDeckItem(charInfo, 0);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
			++i;
		}
		
		labelGold.Setup(0, dungeonInfo.Gold, 1.5f, "##");
		labelItem.Setup(0, dungeonInfo.GetItemCount(), 1.5f, "##");
		labelCharacter.Setup(0, dungeonInfo.GetCharacterCount(), 1.5f, "##");
		labelContinue.text	= NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "continueDungeon").ToString();
	}

	void OnClickContinue()
	{
		if (GameDataManager.Instance != null)
		{
			// This uses <, so cash exactly equal to the price is enough to continue.
			if (Root.Instance.UserInfo.Cash < NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "continueDungeon"))
			{
				MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "ERROR_GAME_NOTENOUGH_CASH", "CONFIRM", null, string.Empty);
				return;
			}
			
			// An empty result means no completion to report; otherwise duplicates are removed
			// before it is added as payload, ahead of the continue call.
			string	completions	= CompletionHelper.checkCompletion(ECompletionType.ContinueCount, "0", 1);
			if (completions != string.Empty)
			{
				completions	= CompletionHelper.Distinct(completions);
				NetworkManager.Instance.AddPayload("checkCompletions", completions);
			}

			NetworkManager.Instance.Call(OnNetworkCallback_ContinueDungeon, "DungeonService.continueDungeon");
		}
	}
	
	protected void OnCallExistDungeon()
	{
		if (GameDataManager.Instance != null)
		{
			DungeonInfo dungeonInfo = GameDataManager.Instance.GetDungeonInfo();
			// Casting truncates the play time toward zero.
			int	battlePlayTime	= (int)BattleSystem.Instance.BattlePlayTime;
			
			NetworkManager.Instance.Call(OnNetworkCallback_ExitDungeon, "DungeonService.exitDungeon", 0, 0, 0, dungeonInfo.ContinueCount, battlePlayTime);
		}
	}
	
	void OnClickHome()
	{
		OnCallExistDungeon();
	}

	void OnClickRetry()
	{
		// Retry and Select Battle set their UIWindowManager flags before the shared exit call.
		UIWindowManager.Instance.RestoreSceneWindow = true;
								
		OnCallExistDungeon();
	}

	void OnClickSelectBattle()
	{
		UIWindowManager.Instance.AddReservedEnableUIWindow(new string[] {"LobbyMain", "SelectWorld", "SelectBattleArea", "SelectDungeon"});
		
		OnCallExistDungeon();
	}

	void OnNetworkCallback_ContinueDungeon(Hashtable result)
	{
		// The boxed value is unboxed as long first; unboxing it straight to int would throw
		// InvalidCastException.
		Root.Instance.UserInfo.SetCash((int)(long)result["cash"]);

		Messenger.Broadcast("OnContinueBattle", MessengerMode.DONT_REQUIRE_LISTENER);

		gameObject.SetActive(false);
	}

	void OnNetworkCallback_ExitDungeon(Hashtable result)
	{
		// OnPlay Exit
		Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
	}
}
