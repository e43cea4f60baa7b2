/*
 * Shows the player's deck against the current arena rival before a match and lets the player pay
 * to draw a new rival. The FSM base runs one coroutine per state. Both states only wait for a
 * change, and the Enter state stops Challenge from loading the scene twice. On enable it draws
 * both sides, the refresh price and honor points, then starts the FSM and listens for deck
 * changes; OnDisable removes the listener and ends the FSM. A rival refresh asks for confirmation
 * when it costs gold, calls the server, rewrites the shared arena data and redraws the rival
 * panel, hiding the refresh button until the rival tween finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class UIArenaWait : FSM<UIArenaWait.State>
{
    public enum State { Idle, Enter }

    /// <summary>
    /// Players with at most this many arena matches in total see the rival in reduced form, as
    /// applied in RefreshEnemy.
    /// </summary>
    private const int REVISION_MATCH_COUNT = 5;

    public UICharacterFrameMid[] ally;
    public UICharacterFrameMid[] enemy;

    public PlayTweenOnEnable twEnemy;
    public GameObject btnRefreshMatchUser;

    public UILabel nickAlly;
    public UILabel nickEnemy;
    public UILabel rankAlly;
    public UILabel rankEnemy;
    public UILabel deckPowerAlly;
    public UILabel deckPowerEnemy;

    public ArenaUserInfo myArenaInfo;
    public ArenaUserInfo matchUser;

    public UILabel refreshCostGold;

    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        RefreshAlly();
        RefreshEnemy();

        // This label is optional. The price comes from the server's extra info table, under the
        // same key that OnClickRefreshMatchUser charges.
        if (refreshCostGold != null)
            refreshCostGold.text = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "refreshArenaMatchUser").ToString();

        GameObject objHonor = GetControlGameObject("Honor", this.gameObject);
        if (objHonor != null)
        {
            // The honor block is shown only when a positive point bonus is stored. The same block
            // is redrawn after a rival refresh.
            objHonor.SetActive(GameDataManager.Instance.GetArenaInfo().addPoint > 0);
            if (objHonor.activeSelf)
            {
                UILabel labelHonor = GetControlComponent<UILabel>("labelValue", objHonor);
                if (labelHonor != null)
                    labelHonor.text = String.Format(Localization.instance.Get("UI_LABEL_ARENA_WAIT_DESC"), GameDataManager.Instance.GetArenaInfo().addPoint);
            }
        }

        // Started after the panels are drawn. OnDisable ends it, so each enable starts a fresh
        // run.
        StartFSM();

        // Paired with the removal in OnDisable, so a hidden panel does not keep redrawing the
        // player's deck.
        Messenger.AddListener("OnRefreshArenaDeckList", OnRefreshArenaDeckList);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("OnRefreshArenaDeckList", OnRefreshArenaDeckList);

        EndFSM();
    }

    IEnumerator OnState_Idle()
    {
        // Each state coroutine yields one frame at a time until the FSM moves to another state.
        while (IsNotChangedState)
        {
            yield return null;
        }
    }

    IEnumerator OnState_Enter()
    {
        while (IsNotChangedState)
        {
            yield return null;
        }
    }

    #region Event callback methods

    void OnRefreshArenaDeckList()
    {
        RefreshAlly();
    }

    void RefreshAlly()
    {
        DeckInfo deck = Root.Instance.UserInfo.GetCurrentDeckInfo();

        // Up to five deck slots are drawn, capped by the number of frames wired in. Frames for
        // empty deck slots are reset.
        for (int i = 0; i < 5; i++)
        {
            if (i < ally.Length)
            {
                CharInfo charInfo = deck.GetCharInfo(i);

                if (charInfo != null)
                {
                    ally[i].SetPlayerCharacterID((int)charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate, GameDataManager.Instance.IsLike(charInfo.Key, false), true);
                }
                else
                {
                    ally[i].Reset();
                }
            }
        }

        nickAlly.text = Root.Instance.UserInfo.Nickname;
        // Shows "-" when no arena info is stored or the ranking is 0.
        rankAlly.text = GameDataManager.Instance.GetArenaInfo().myUserInfo == null || GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList == 0 ? "-" : GameDataManager.Instance.GetArenaInfo().myUserInfo.rankingInList.ToString();
        deckPowerAlly.text = deck.GetAttackPower().ToString();
    }

    void RefreshEnemy()
    {
        // Before the first refresh there is no rival to show.
        if (GameDataManager.Instance.GetArenaInfo().enemyUserInfo == null) return;
        Debug.LogError("COUNT l " + Root.Instance.UserInfo.ArenaRecord.totalMatchCount);
        // For a player with 5 or fewer matches, the stored rival is rewritten in place. Its rank
        // and title are cleared, and each character becomes its root character at level 1, with
        // fixed skill and slot strings and no equipment. Because the shared arena data itself is
        // changed, anything that reads it afterwards sees the reduced rival.
        if (Root.Instance.UserInfo != null && Root.Instance.UserInfo.ArenaRecord.totalMatchCount <= REVISION_MATCH_COUNT)
        {
            GameDataManager.Instance.GetArenaInfo().enemyUserInfo.rankingInList = 0;
            GameDataManager.Instance.GetArenaInfo().enemyUserInfo.ally.arenaTitle = 0;
            for (int i = 0; i < 5; i++)
            {
                CharInfo charInfo = GameDataManager.Instance.GetArenaInfo().GetEnemyInfo(i);
                if (charInfo != null)
                {
                    charInfo.SkillLevel = "01000000";
                    charInfo.OpenEquipmentSlot = "000";
                    charInfo.ID = charInfo.CharacterData.GetROOT_CHARACTER().GetID();
                    charInfo.Level = 1;
                    charInfo.equipList.Clear();
                }
            }
        }
        // Total power is summed only over the characters present, and each character's power
        // includes the rival's nation skill bonus.
        int enemyAttackPower = 0;
        for (int i = 0; i < 5; i++)
        {
            if (i < enemy.Length)
            {
                CharInfo charInfo = GameDataManager.Instance.GetArenaInfo().enemyInfos[i];

                if (charInfo != null)
                {
                    enemy[i].SetPlayerCharacterID((int)charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate, false, true);
                    enemyAttackPower += charInfo.GetTotalAttackPower(GameDataManager.Instance.GetArenaInfo().GetEnemyNationSkillAttackPower());
                }
                else
                {
                    enemy[i].Reset();
                }
            }
        }

        ArenaUserInfo userInfo = GameDataManager.Instance.GetArenaInfo().enemyUserInfo;

        nickEnemy.text = userInfo.ally.Nickname;
        // Shows "-" for an unranked rival.
        rankEnemy.text = userInfo == null || userInfo.rankingInList == 0 ? "-" : userInfo.rankingInList.ToString();
        deckPowerEnemy.text = enemyAttackPower.ToString();
    }

    #endregion

    #region Button callback methods

    void OnClickChallenge(GameObject go)
    {
        // The first click switches to Enter, so later clicks do nothing and the scene is not
        // loaded a second time.
        if (CurrentState != State.Enter)
        {
            SceneManager.Instance.ChangeScene("10.PlayArena", true);
            ChangeState(State.Enter, false);
            Debug.Log("enter arean!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
        }
    }

    void OnClickRefreshMatchUser(GameObject go)
    {
        int cost = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("prices", "refreshArenaMatchUser");

        // A priced refresh asks first, passing the price as the dialog's data string; the callback
        // parses it back. A free refresh calls the server directly.
        if (cost > 0)
        {
            string result = string.Format(Localization.instance.Get("MSG_GOLD_COLOR"), string.Format(Localization.instance.Get("UI_LABEL_GOLD_VALUE"), cost));
            MessageBoxHelper.ShowMessageBox_TwoButton(Localization.instance.Get("ALERT"), string.Format(Localization.instance.Get("MSG_REFRESH_ARENATARGET"), result), Localization.instance.Get("NO"), Localization.instance.Get("YES"), OnMessageBoxCallback_RefreshMatchUser, cost.ToString());
        }
        else
        {
            // The button stays hidden until OnFinishTweenEnemy shows it again, which blocks a
            // second request while one is running.
            btnRefreshMatchUser.gameObject.SetActive(false);
            NetworkManager.Instance.Call(OnNetworkCallback_RefreshMatchUser, "ArenaService.refreshMatchUser", new object[0]);
        }
    }

    void OnMessageBoxCallback_RefreshMatchUser(int buttonIndex, string data)
    {
        // Index 1 is the second button, the one labelled YES.
        if (buttonIndex == 1)
        {
            int differenceGold = 0;

            if (int.TryParse(data, out differenceGold))
            {
                // The client checks gold only to choose between sending the request and offering
                // the shop dialog.
                if (differenceGold <= Root.Instance.UserInfo.Gold)
                {
                    btnRefreshMatchUser.gameObject.SetActive(false);
                    NetworkManager.Instance.Call(OnNetworkCallback_RefreshMatchUser, "ArenaService.refreshMatchUser", new object[0]);
                }
                else
                {
                    MessageBoxHelper.ShowMessageBoxKey_TwoButton(Localization.Localize("CONFIRM"), Localization.instance.Get("ERROR_GAME_NOTENOUGH_GOLD"), Localization.Localize("CONFIRM"), "UI_LABEL_SHOP", GameHelper.OnMessageBoxCallback_Recharge, string.Empty);
                }
            }
        }
    }

    void OnNetworkCallback_RefreshMatchUser(Hashtable result)
    {
        // The server returns numbers boxed as long. Unboxing to long first is required, because a
        // boxed long cannot be unboxed straight to int.
        Root.Instance.UserInfo.SetGold((int)(long)result["gold"]);
        Messenger.Broadcast("OnRefreshTopMenu", MessengerMode.DONT_REQUIRE_LISTENER);

        Hashtable enemyUser = (Hashtable)result["enemyUser"];
        ArenaUserInfo userInfo = new ArenaUserInfo(enemyUser, true);
        GameDataManager.Instance.GetArenaInfo().enemyKey = userInfo.ally.Key;
        GameDataManager.Instance.GetArenaInfo().enemyUserInfo = userInfo;
        GameDataManager.Instance.GetArenaInfo().isFriendship = false;
        GameDataManager.Instance.GetArenaInfo().myUserInfo = myArenaInfo == null ? new ArenaUserInfo(Root.Instance.UserInfo, 0) : myArenaInfo;
        // The honor bonus is the server's addPoint plus the configured victory points. For
        // example, 10 from the server and 20 configured gives 30.
        GameDataManager.Instance.GetArenaInfo().addPoint = (int)(long)result["addPoint"] + NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("etc", "victoryArenaPoint");
        ArrayList characterList = (ArrayList)result["characters"];

        // Walks every enemy frame rather than the server list, writing null past the list's end.
        // This way a previous rival's characters do not linger when the new rival has fewer.
        for (int i = 0; i < enemy.Length; i++)
        {
            if (i < characterList.Count)
            {
                Hashtable ht = (Hashtable)characterList[i];
                uint characterKey = uint.Parse((string)ht["characterKey"]);
                CharInfo charInfo = new CharInfo(characterKey, uint.Parse((string)ht["characterID"]));
                GameHelper.SetCharInfoByHashtable(charInfo, ht);

                GameDataManager.Instance.GetArenaInfo().SetEnemyInfo(charInfo, i);
            }
            else
            {
                GameDataManager.Instance.GetArenaInfo().SetEnemyInfo(null, i);
            }
        }

        ArrayList equipItems = (ArrayList)result["equipItems"];
        GameDataManager.Instance.GetArenaInfo().SetEnemyEquipItems(equipItems);
        GameDataManager.Instance.GetArenaInfo().NationSkill = (Hashtable)result["enemyUser"];
        // Set after enemyUserInfo is replaced, because the rank belongs on the new object.
        GameDataManager.Instance.GetArenaInfo().enemyUserInfo.rankingInList = (int)(long)result["rank"];
        // The tween is reset and its object is switched off and back on around the redraw, so it
        // is enabled again with the new rival already drawn.
        twEnemy.Reset();
        twEnemy.gameObject.SetActive(false);
        RefreshEnemy();
        twEnemy.gameObject.SetActive(true);

        GameObject objHonor = GetControlGameObject("Honor", this.gameObject);
        if (objHonor != null)
        {
            objHonor.SetActive(GameDataManager.Instance.GetArenaInfo().addPoint > 0);
            if (objHonor.activeSelf)
            {
                UILabel labelHonor = GetControlComponent<UILabel>("labelValue", objHonor);
                if (labelHonor != null)
                    labelHonor.text = String.Format(Localization.instance.Get("UI_LABEL_ARENA_WAIT_DESC"), GameDataManager.Instance.GetArenaInfo().addPoint);
            }
        }
    }

    void OnFinishTweenEnemy(UITweener tw)
    {
        // Shows the refresh button again; it was hidden when the refresh request was sent.
        btnRefreshMatchUser.gameObject.SetActive(true);
    }
    #endregion
}
