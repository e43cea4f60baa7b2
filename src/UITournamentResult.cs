/*
 * Tournament result screen. Set chooses the nation portrait, the win or defeat state, one of three
 * random messages with a matching voice file, and the rank-change text. The two click handlers
 * return to the lobby scene, one of them reserving the HeroTournament window to open there.
 */
using UnityEngine;

public class UITournamentResult : UIManager
{
	public XSUIState portrait;
	public UILabel labelMessage;
	public UILabel labelMyRank;
	public XSUIState resultState;

	// Use this for initialization
	void Awake () 
	{
		base.Awake();
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	void OnEnable()
	{
		// Refresh runs on every enable; the shown results come from Set.
		Refresh();
	}

	void OnDisable()
	{
	}

	public void Set(bool isWin, bool isError)
	{
		if (Root.Instance != null)
		{
			portrait.SetActive(((ENation)Root.Instance.UserInfo.SelectedNation).ToString());
		}

		if(isWin == false)
			resultState.SetActive("Defeat");
		else
			resultState.SetActive("Win");

		// Random.Range with int bounds excludes the upper bound, so randMsg is 0, 1 or 2. For 1
		// the message key ends in "1" and the sound file in "2.wav".
		int randMsg = Random.Range(0,3);
		string winLose = !isWin ? "_DEFEAT_" : "_WIN_";
		
		labelMessage.text = Localization.instance.Get("UI_LABEL" + winLose + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString() + randMsg.ToString());

		PlayCharacterSoundOnEnable playCharacterSoundOnEnable = labelMessage.GetComponent<PlayCharacterSoundOnEnable>();

		if(playCharacterSoundOnEnable != null)
		{
			string defVic = !isWin ? "Defeat" : "Victory";
			playCharacterSoundOnEnable.soundFileName = "UI/" + ((ENation)Root.Instance.UserInfo.SelectedNation).ToString() + "_" + defVic + (randMsg + 1).ToString() + ".wav";

			// Toggles the object off and on so it goes through enable again with the new sound
			// file name.
			playCharacterSoundOnEnable.gameObject.SetActive(false);
			playCharacterSoundOnEnable.gameObject.SetActive(true);
		}

		TournamentInfo tournamentInfo = GameDataManager.Instance.GetTouramentInfo();

		// Also stays "(-)" when the rank is unchanged and the difference is 0.
		string addString = "(-)";

		if(isError == false)
		{
			// A lower rank number is a better place: going from 4 to 3 gives -1, shown as a
			// rank-up of 1. When isError is set the change is shown as "(-)".
			int rankResult = tournamentInfo.rank - tournamentInfo.prevRank;

			if(rankResult < 0)
				addString = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_UP"), Mathf.Abs(rankResult));
			else if(rankResult > 0)
				addString = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_DOWN"), Mathf.Abs(rankResult));
		}

		// The previous and new ranks are shown even when isError is set; only the suffix changes.
		labelMyRank.text = string.Format(Localization.instance.Get("UI_LABEL_ARENA_RANK_CHANGE"), tournamentInfo.prevRank, tournamentInfo.rank) + addString;
	}

	void OnClickHome()
	{
		// Home goes straight to the lobby without restoring the previous window, unlike
		// OnClickTournament.
		UIWindowManager.Instance.RestoreSceneWindow = false;
		SceneManager.Instance.ChangeScene("04.Lobby", true);
	}

	void OnClickTournament()
	{
		UIWindowManager.Instance.RestoreSceneWindow = true;
		UIWindowManager.Instance.AddReservedEnableUIWindow("HeroTournament");
		SceneManager.Instance.ChangeScene("04.Lobby", true);
	}
}
