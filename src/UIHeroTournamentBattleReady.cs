/*
 * Prepares a hero tournament match. Set shows the chosen opponent's three defense parties and
 * hides some of them according to the opponent's earlier rank. OnEnable rebuilds the player's
 * offense parties from a deck string kept in SettingPrefs and draws them. Picking a party either
 * makes it the selected one, broadcast as OnSelectPartyIndex, or, in the swap mode started by
 * OnClickChangeDeck, collects two picks for ChangeParty. ChangeParty swaps the two parties,
 * redraws them and writes the deck string back in the form LoadPartyInfosByDeckString reads.
 * OnClickChallenge sends all three parties' keys to the server, and its callback switches to the
 * battle scene.
 */
using UnityEngine;
using System;
using System.Collections;

public class UIHeroTournamentBattleReady : UIManager
{
    /// <summary>
    /// Party index that other views learn about through OnSelectPartyIndex; OnClickFormation opens
    /// the character picker for this party.
    /// </summary>
    protected int selectedPartyIndex = 0;

    public UITournamentPartySlot[] myPartyInfoSlots;
    public GameObject myParties;
    public UILabel labelMyNickname;
    public UILabel labelMyRank;

    public UITournamentPartySlot[] targetPartyInfoSlots;
	public GameObject targetParties;
    public UILabel labelTargetNickname;
    public UILabel labelTargetRank;

    public UISelectEnterCharacter SelectEnterCharacter;

    /// <summary>
    /// True from OnClickChangeDeck until the second pick in SelectParty or OnClickCancelChangeDeck;
    /// while true, SelectParty collects picks for a swap instead of selecting.
    /// </summary>
    private bool isPartyChangeMode = false;
    /// <summary>
    /// First party picked in swap mode, or -1 before any pick; only OnClickChangeDeck sets it back
    /// to -1.
    /// </summary>
    private int changePartyIndex = -1;

	public override void Awake()
	{
		base.Awake();
	}

    /// <summary>
    /// The lookup result is stored as the current target before the null check, so an unknown key
    /// still replaces the target; the display is updated only when an opponent is found.
    /// </summary>
    public void Set(int targetKey)
    {
        selectedPartyIndex = this.selectedPartyIndex;
        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo().GetEnemyInfo(targetKey);
        GameDataManager.Instance.GetTouramentInfo().SetCurrentTargetEnemyInfo(info);
        if (info != null)
        {
            // Three rank thresholds from the server settings, tested in order so the first
            // matching branch wins.
            ArrayList rankRange = NetworkManager.Instance.ServerProperty.GameExtraInfos<ArrayList>("etc", "heroTournamentRankingForHideDeck");
            if (info.beforeRank > 0)
            {
                // Worked example with thresholds 1, 3 and 10: a beforeRank of 1 hides all parties,
                // 2 or 3 hides parties 1 and 2, 4 to 10 hides party 2 only, and above 10 or a
                // beforeRank of 0 or less hides none. Blind flags are only set here, never
                // cleared.
                if (info.beforeRank == int.Parse(rankRange[0].ToString()))
                {
                    foreach (TournamentInfo.PartyInfo party in info.defensePartyInfos)
                    {
                        party.isBlind = true;
                    }
                }
                else if (info.beforeRank <= int.Parse(rankRange[1].ToString()))
                {
                    info.defensePartyInfos[1].isBlind = true;
                    info.defensePartyInfos[2].isBlind = true;
                }
                else if (info.beforeRank <= int.Parse(rankRange[2].ToString()))
                {
                    info.defensePartyInfos[2].isBlind = true;
                }
            }

            // Each of the three target slots gets its party, that party's blind flag and its
            // attack power from GetAttackPower(false).
            for (int i = 0; i < 3; ++i)
            {
                XSUIState state = GetControlComponent<XSUIState>("State", targetPartyInfoSlots[i].gameObject);
                targetPartyInfoSlots[i].Show(info.defensePartyInfos[i], info.defensePartyInfos[i].isBlind, info.defensePartyInfos[i].GetAttackPower(false));
            }

            labelTargetNickname.text = info.nickName;
            labelTargetRank.text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_RANK"), info.rank);
        }
    }

    /// <summary>
    /// The deck must be loaded into the offense parties before RefreshPartyInfo draws them; the
    /// listener lets other views request a redraw while this window is active, and OnDisable
    /// removes it.
    /// </summary>
    private void OnEnable()
    {
        LoadPartyInfosByDeckString();
        RefreshPartyInfo();

        Messenger.AddListener("RefreshPartyInfo", RefreshPartyInfo);
    }

    private void OnDisable()
    {
        Messenger.RemoveListener("RefreshPartyInfo", RefreshPartyInfo);
    }

	private void Start () 
    {
	}
	
	private void Update () 
    {
	}

    /// <summary>
    /// Parties are separated by ';' and keys by ','; party i's k-th key goes into slot k. A key
    /// that finds no owned character resets and removes whatever is in that slot, and null parties
    /// are skipped. An empty string leaves the parties unchanged, and uint.Parse throws on a
    /// non-numeric key.
    /// </summary>
    private void LoadPartyInfosByDeckString()
    {
        if (string.IsNullOrEmpty(SettingPrefs.Instance.HERO_TOUNAMENT_DECK))
            return;

        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();

        TournamentInfo.PartyInfo[] infos = info.offensePartyInfos;
        string[] deckList = SettingPrefs.Instance.HERO_TOUNAMENT_DECK.Split(';');
        for(int i=0; i < deckList.Length; ++i)
        {
            if (infos[i] == null)
                continue;

            string[] cKeyList = deckList[i].Split(',');
            for(int k=0; k < cKeyList.Length; ++k)
            {
                CharInfo charInfo = Root.Instance.UserInfo.GetCharInfoByKey(uint.Parse(cKeyList[k]));
                if(charInfo == null)
                {
                    if(infos[i].GetCharInfo(k) != null)
                    {
                        infos[i].GetCharInfo(k).OnReset();
                        infos[i].RemoveCharInfoBySlotNo(k);
                    }
                }
                else
                    infos[i].SetCharInfo(charInfo, k);
            }
        }
    }

    /// <summary>
    /// Show gets 0 for attack power, then the AttackPowerValue label is written from
    /// GetAttackPower(true); null parties show an empty slot.
    /// </summary>
    private void RefreshPartyInfo()
    {
        labelMyNickname.text = Root.Instance.UserInfo.Nickname;
        labelMyRank.text = string.Format(Localization.instance.Get("UI_LABEL_HEROTOURNAMENT_RANK"), GameDataManager.Instance.GetTouramentInfo().rank);

        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();

        TournamentInfo.PartyInfo[] parties = info.offensePartyInfos;
        for (int i = 0; i < myPartyInfoSlots.Length; i++)
        {
            if(parties[i] != null)
            {
                myPartyInfoSlots[i].Show(parties[i], false, 0);
                UILabel attackPower = GetLabel("AttackPowerValue", myPartyInfoSlots[i].gameObject);
                attackPower.text = parties[i].GetAttackPower(true).ToString();
           }
            else
            {
                myPartyInfoSlots[i].Show(null, false, 0);
            }
        }
    }

    /// <summary>
    /// Clears any earlier first pick and returns every slot to Normal with its checkbox unchecked.
    /// </summary>
    public void OnClickChangeDeck(GameObject go)
    {
        isPartyChangeMode = true;
        changePartyIndex = -1;
        ResetSelectParty(true);
    }

    /// <summary>
    /// With no first pick, reselecting the current party restores its highlight and rebroadcasts
    /// it, because swap mode is already off. With a first pick, that party becomes the selected
    /// one.
    /// </summary>
    public void OnClickCancelChangeDeck(GameObject go)
    {
        isPartyChangeMode = false;
        if (changePartyIndex < 0)
        {
            SelectParty(selectedPartyIndex);
        }
        else
        {
            selectedPartyIndex = changePartyIndex;
            Messenger<int>.Broadcast("OnSelectPartyIndex", selectedPartyIndex, MessengerMode.DONT_REQUIRE_LISTENER);
        }
    }

    /// <summary>
    /// Shows an alert if isEmptyOffenseParty reports an empty party. Otherwise the three parties'
    /// key strings are joined with ',' into one server argument.
    /// </summary>
    void OnClickChallenge(GameObject go)
    {
        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();
        if( info.isEmptyOffenseParty() )
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_HEROTOURNAMENT_EMPTY_CHALLENGE", "CONFIRM", null, string.Empty);
            return;
        }

        NetworkManager.Instance.Call(OnNetworkCallback_PlayHeroTournament, "HeroTournamentService.playHeroTournament", info.offensePartyInfos[0].GetCharacterKeysString() + ',' + info.offensePartyInfos[1].GetCharacterKeysString() + ',' + info.offensePartyInfos[2].GetCharacterKeysString());
    }

    /// <summary>
    /// Opens the character picker in offense-deck mode for the selected party, then asks it to
    /// refresh.
    /// </summary>
    void OnClickFormation(GameObject go)
    {
        SelectEnterCharacter.gameObject.SetActive(true);
        SelectEnterCharacter.Set(UISelectEnterCharacter.PopupType.OffecseDeck, selectedPartyIndex);

        Messenger.Broadcast("OnRefreshSelectEnterCharacter", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// SelectParty passes false so that the checkbox that triggered the selection keeps its state.
    /// </summary>
    private void ResetSelectParty(bool resetCheckbox)
    {
        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();
	    TournamentInfo.PartyInfo[] parties = info.defensePartyInfos;
	    for(int i = 0; i < parties.Length; ++i)
	    {
            XSUIState state = GetControlComponent<XSUIState>("State", myPartyInfoSlots[i].gameObject);
			state.SetActive("Normal");

            if(resetCheckbox)
    	        UIManager.CheckOn(myPartyInfoSlots[i].gameObject.GetComponent<UICheckbox>(), false);
        }
    }

    private void SelectParty(int index)
    {
        ResetSelectParty(false);
        XSUIState state = GetControlComponent<XSUIState>("State", myPartyInfoSlots[index].gameObject);
        state.SetActive("Selected");

        // 덱 변경 중이 아니면 바로 선택해주는 작업을 수행
        if (!isPartyChangeMode)
        {
            selectedPartyIndex = index;
            Messenger<int>.Broadcast("OnSelectPartyIndex", selectedPartyIndex, MessengerMode.DONT_REQUIRE_LISTENER);            
        }
        // 덱 변경 중이면 버튼의 색상 변경 작업 수행
        else
        {
            // The deck buttons on the HeroTournament window's change-deck overlay are named Deck1
            // to Deck3, so index 0 maps to Deck1. The picked button's CollisionOn child is shown
            // and its State child is hidden.
            UIHeroTournament mgr = UIWindowManager.Instance.GetUIWindowComponent<UIHeroTournament>("HeroTournament");

            GameObject collisionOn = GetControlGameObject("CollisionOn", mgr.changeDeckMode);
            GetControlGameObject("Deck" + (index + 1).ToString(), collisionOn).SetActive(true);

            GameObject deckState = GetControlGameObject("State", mgr.changeDeckMode);
            GetControlGameObject("Deck" + (index + 1).ToString(), deckState).SetActive(false);

            // The first pick is only remembered. A second pick, for example 0 then 2, calls
            // ChangeParty(0, 2), selects party 2 and closes swap mode, even when ChangeParty
            // declines the swap. Picking the same party twice swaps it with itself and still
            // rewrites the deck string.
            if (changePartyIndex < 0)
            {
                changePartyIndex = index;
            }
            else
            {
                ChangeParty(changePartyIndex, index);

                selectedPartyIndex = index;
                Messenger<int>.Broadcast("OnSelectPartyIndex", selectedPartyIndex, MessengerMode.DONT_REQUIRE_LISTENER);
                isPartyChangeMode = false;
                mgr.changeDeckMode.SetActive(false);
            }
        }
    }

    /// <summary>
    /// After the swap, both parties get a new partyIndex so each matches its new array position.
    /// </summary>
    private void ChangeParty(int index1, int index2)
    {
        // 먼저 모든 덱에 덱원이 한명이상 있는지 검사
        bool bEmpty = false;
        // No swap happens while any offense party has no characters.
        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();
        foreach (TournamentInfo.PartyInfo pi in info.offensePartyInfos)
        {
            if (pi.GetCharCount() <= 0)
            {
                bEmpty = true;
                break;
            }
        }
        if (bEmpty == true)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_HEROTOURNAMENT_EMPTYDECK_COUNT", "CONFIRM", null, string.Empty);
            return;
        }

        // Swap
        TournamentInfo.PartyInfo temp = info.offensePartyInfos[index1];
        info.offensePartyInfos[index1] = info.offensePartyInfos[index2];
        info.offensePartyInfos[index1].partyIndex = index1;
        info.offensePartyInfos[index2] = temp;
        info.offensePartyInfos[index2].partyIndex = index2;
        RefreshPartyInfo();

        // Update Setting
        TournamentInfo.PartyInfo[] parties = info.offensePartyInfos;
        // Each party is written as exactly five slots, each holding a key or "0", joined by ','. A
        // ';' follows every party, and the last one is then removed. This gives, for example,
        // "12,7,0,0,0;3,0,0,0,0;5,9,4,0,0".
        string deckString = string.Empty;
        {
            foreach (TournamentInfo.PartyInfo party in parties)
            {
                for (int i = 0; i < 5; ++i)
                {
                    if (party.GetCharInfo(i) == null)
                        deckString += "0";
                    else
                        deckString += party.GetCharInfo(i).Key;

                    if (i < 4)
                        deckString += ",";
                }

                deckString += ";";
            }

            deckString = deckString.Remove(deckString.Length - 1);
            SettingPrefs.Instance.HERO_TOUNAMENT_DECK = deckString; 
        }
    }

    /// <summary>
    /// Party checkboxes are named "Party" plus an index, so "Party2" selects index 2; unchecking a
    /// box does nothing.
    /// </summary>
    private void OnSelectParty(UICheckbox check)
    {
        if (check.isChecked)
        {
            SelectParty(int.Parse(check.gameObject.name.Replace("Party", string.Empty)));
        }
    }

    /// <summary>
    /// Battle info is reset before the tournament battle scene loads.
    /// </summary>
    private void OnNetworkCallback_PlayHeroTournament(Hashtable result)
    {
        TournamentInfo info = GameDataManager.Instance.GetTouramentInfo();
        info.InitBattleInfo();

        SceneManager.Instance.ChangeScene("10.PlayTournament", true);
    }
}
