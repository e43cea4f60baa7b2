/*
 * Shows the player's allies in a scrollable list and starts a friendship arena match against the
 * one the player picks. On enable it takes the user's sorted ally list and has the panel build one
 * slot per ally, filling each slot through RefreshAllyList. Picking an ally stores an
 * ArenaUserInfo built from that ally. Enter then makes two server calls in turn: the first loads
 * simple info for the player's deck characters, and the second enters the arena with the ally's
 * key. The last callback fills the shared arena data and loads the arena scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIArenaSelectAlly : UIManager
{
    public XSUIDraggablePanelInventory penalList;
    public ArenaUserInfo myAreanInfo;
    /// <summary>
    /// Null until an ally is picked. OnClickEnter checks it to refuse entry, and both network
    /// callbacks read its ally key.
    /// </summary>
    ArenaUserInfo allyArenaInfo;

    List<KeyValuePair<uint, AllyInfo>> listAllyInfo = new List<KeyValuePair<uint, AllyInfo>>();

    public override void Awake()
    {
        base.Awake();
    }
    void Start () {
    }
    void Update()
    {
    }
    void OnEnable()
    {
        // Read again on each enable, so the list reflects any change to the allies since the
        // window was last opened.
        listAllyInfo = Root.Instance.UserInfo.sortedAllyListByLastWithPlayTime;
        BuildAllyList();
    }
    void BuildAllyList()
    {
        if (listAllyInfo == null)
        {
            return;
        }

        penalList.BuildInventory(listAllyInfo.Count, RefreshAllyList, gameObject, null, null);
    }

    #region Event callback methods

    void RefreshAllyList(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i < line.go.Length; i++)
        {
            int index = line.idx * line.go.Length + i;

            if (index < listAllyInfo.Count)
            {
                line.go[i].SetActive(true);
                // The slot is named with the ally key. OnClickSelectAlly and OnClickVisitUser
                // parse that key back from the clicked button's grandparent.
                line.go[i].name = listAllyInfo[index].Key.ToString();

                UISelectAllyItem item = line.go[i].GetComponent<UISelectAllyItem>();
                RefreshAllyItem(item, listAllyInfo[index].Value);
            }
            else
                line.go[i].SetActive(false);
        }
    }
    void RefreshAllyItem(UISelectAllyItem item, AllyInfo allyInfo)
    {
        // Only the first character of the ally's deck is shown as the slot's portrait.
        CharInfo info = allyInfo.GetDeck().GetCharInfo(0);

        item.characterFrame.Setup(info.ID, info.Level, info.LvEnchant, info.ultimate, null, false);
        item.labelAllyName.text = allyInfo.Nickname;
        item.labelArenaTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)allyInfo.arenaTitle).ToString());
        // The title number is padded to two digits for the sprite name, so title 3 uses "Rank_03".
        item.spriteArenaTitle.spriteName = "Rank_" + allyInfo.arenaTitle.ToString("D2");
        item.labelLastDate.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(allyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");
    }

    #endregion

    #region Button callback methods

    void OnClickBack(GameObject go)
    {
        gameObject.SetActive(false);
    }

    void OnClickSelectAlly(GameObject go)
    {
        // Relies on the button sitting two levels under the slot object that RefreshAllyList
        // renamed.
        uint allyKey = uint.Parse(go.transform.parent.transform.parent.name);
        AllyInfo info = Root.Instance.UserInfo.GetAlly(allyKey);

        // Selecting again replaces the earlier choice. Nothing is sent to the server until Enter
        // is clicked.
        allyArenaInfo = new ArenaUserInfo(0, 0, info);
    }

    void OnClickEnter(GameObject go)
    {
        if (allyArenaInfo == null)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("CONFIRM", "MSG_ARENA_DO_NOT_SELECT_ALLY", "CONFIRM", null, string.Empty);
            return;
        }

        NetworkManager.Instance.Call(OnNetworkCallback_GetCharactersSimpleInfo, "CharacterService.getCharactersSimpleInfo",
            new object[] { Root.Instance.UserInfo.GetCurrentDeckInfo().GetDeckCharacterKeys() });
    }

    void OnClickVisitUser(GameObject go)
    {
        Debug.Log("OnClickVisitUser : " + go.name);
        uint key = uint.Parse(go.transform.parent.transform.parent.name);
        Messenger<uint>.Broadcast("OnVisitUser", key);
    }

    #endregion
    #region Network callback methods

    private void OnNetworkCallback_GetCharactersSimpleInfo(Hashtable result)
    {
        Root.Instance.UserInfo.GetCurrentDeckInfo().SetCharactersSimpleInfo(result);

        // Sent only after the deck info has been stored, so the arena request follows the player's
        // deck update.
        NetworkManager.Instance.Call(OnNetworkCallback_EnterArena, "ArenaService.enterArena", new object[] { allyArenaInfo.ally.Key, 1 });
    }

    void OnNetworkCallback_EnterArena(Hashtable result)
    {
        GameDataManager.Instance.GetArenaInfo().Reset();
        // Falls back to an ArenaUserInfo built from the current user when the field is null.
        GameDataManager.Instance.GetArenaInfo().myUserInfo = myAreanInfo == null ? new ArenaUserInfo(Root.Instance.UserInfo, 0) : myAreanInfo ;
        GameDataManager.Instance.GetArenaInfo().enemyKey = allyArenaInfo.ally.Key;
        GameDataManager.Instance.GetArenaInfo().enemyUserInfo = allyArenaInfo;
        // Marks the match as a friendship match. The rival refresh in UIArenaWait sets this to
        // false instead.
        GameDataManager.Instance.GetArenaInfo().isFriendship = true;

        ArrayList charactersList = (ArrayList)result["characters"];

        // Each character from the server goes into the enemy slot with the same index.
        for (int i = 0; i < charactersList.Count; i++)
        {
            Hashtable ht = (Hashtable)charactersList[i];
            uint characterKey = uint.Parse((string)ht["characterKey"]);
            CharInfo charInfo = new CharInfo(characterKey, uint.Parse((string)ht["characterID"]));
            GameHelper.SetCharInfoByHashtable(charInfo, ht);

            GameDataManager.Instance.GetArenaInfo().SetEnemyInfo(charInfo, i);
        }

        ArrayList equipItems = (ArrayList)result["equipItems"];
        GameDataManager.Instance.GetArenaInfo().SetEnemyEquipItems(equipItems);
        GameDataManager.Instance.GetArenaInfo().NationSkill = (Hashtable)result["enemyUser"];
        SceneManager.Instance.ChangeScene("10.PlayArena", true);
	}

    #endregion
}
