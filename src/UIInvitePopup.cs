/*
 * Shows a popup listing the online allies that the raid screen will still accept, and sends a raid
 * invite to the one the player checks. Show filters the given ally keys into listAllyInfo and then
 * activates the object, so the list is filled before OnEnable builds the scroll panel. The panel
 * calls RefreshAllyList for each visible line, which names every slot GameObject after its ally
 * key. The click and checkbox handlers read that key back from ancestor object names, so the
 * prefab nesting depth matters. OnCheckSelectAlly sets selectedAlly, and OnClickInvite consumes
 * it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIInvitePopup : MonoBehaviour
{

    public UIRaid uiRaid;

    List<KeyValuePair<uint, AllyInfo>> listAllyInfo = new List<KeyValuePair<uint, AllyInfo>>();
    public UILabel labelAllyCount;
    public XSUIList listAlly;
    public XSUIDraggablePanelInventory penalList;
    AllyInfo selectedAlly;

    protected bool initialized;
    #region MONO
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        BuildAllyList();
        // Shows the filtered invitable count against the user's ally limit, for example 3
        // invitable allies with a limit of 20 gives "3/20".
        this.labelAllyCount.text = listAllyInfo.Count.ToString() + "/" + Root.Instance.UserInfo.MaxAllyCount.ToString();
        // The selection is cleared on every opening, so Invite does nothing until a checkbox is
        // ticked again.
        selectedAlly = null;
    }

    void OnDisable()
    {

    }
    #endregion

	public UISearchPopup uiSearchPopup;

    public void Show(List<uint> onlineAllyKey)
    {
        // Cleared first so allies from a previous opening never carry over; a null key list leaves
        // the popup empty.
        listAllyInfo.Clear();
        if (onlineAllyKey != null)
        {
            onlineAllyKey.ForEach((key) =>
            {
                AllyInfo info = Root.Instance.UserInfo.GetAlly(key);
                // Keys with no ally record, and allies the raid rejects by nickname, are left out.
                if (info != null && uiRaid.CanInviteUser(info.Nickname))
                {
                    listAllyInfo.Add(new KeyValuePair<uint, AllyInfo>(key, info));
                }
            });
        }

        gameObject.SetActive(true);
    }

    void BuildAllyList()
    {
        if (listAllyInfo == null)
        {
            return;
        }
        // Passes the ally count and RefreshAllyList as the callback that fills each line of slots.
        penalList.BuildInventory(listAllyInfo.Count, RefreshAllyList, this.gameObject);
    }

    void RefreshAllyList(XSUIDraggablePanelInventory.Line line)
    {
        for (int i = 0; i < line.go.Length; ++i)
        {
            int idx = line.idx * line.go.Length + i;
            if (idx < listAllyInfo.Count)
            {
                line.go[i].SetActive(true);
                // The key stored as the name is what OnClickVisitUser and OnCheckSelectAlly parse
                // back.
                line.go[i].name = listAllyInfo[idx].Key.ToString();
                UISelectAllyItem item = line.go[i].GetComponent<UISelectAllyItem>();
                RefreshAllyItem(item, listAllyInfo[idx].Value);
            }
            else
            {
                line.go[i].SetActive(false);
            }
        }
    }

    void RefreshAllyItem(UISelectAllyItem item, AllyInfo allyInfo)
    {
        // The portrait uses the first character of the ally's deck.
        CharInfo charInfo = allyInfo.GetDeck().GetCharInfo(0);

        item.characterFrame.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);

        item.labelAllyName.text = allyInfo.Nickname;
        item.labelArenaTitle.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)allyInfo.arenaTitle).ToString());
        // The same arena title number picks both the localized name and a two-digit sprite, for
        // example 5 gives "Rank_05".
        item.spriteArenaTitle.spriteName = "Rank_" + allyInfo.arenaTitle.ToString("D2");

        item.labelLastDate.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(allyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");
        TimeSpan sinceLastWithPlayTime = TimeHelper.GetServerCurrentTime().Subtract(allyInfo.LastWithPlayTime);

        // optionCanBeNone is briefly allowed so the reused row can be forced unchecked, then set
        // back.
        item.btnSelectAlly.GetComponent<UICheckbox>().optionCanBeNone = true;
        item.btnSelectAlly.GetComponent<UICheckbox>().isChecked = false;
        item.btnSelectAlly.GetComponent<UICheckbox>().optionCanBeNone = false;

        Color color = Color.white;
        UIManager.SetColor(item.spriteSelectAlly, color);
    }
    void OnClickVisitUser(GameObject go)
    {
        Debug.Log("OnClickVisitUser : " + go.name);
        // The clicked button sits two levels below the slot object named with the ally key.
        uint key = uint.Parse(go.transform.parent.transform.parent.name);
        Messenger<uint>.Broadcast("OnVisitUser", key);
    }

    void OnClickInvite(GameObject go)
    {
        // A full raid closes the popup before any selection is checked.
        if (uiRaid.IsEmptySlot() == false)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_FULL", "CONFIRM", null, string.Empty);
            gameObject.SetActive(false);
            return;
        }
        if (selectedAlly == null)
        {
            return;
        }
        if (uiRaid.CanInviteUser(selectedAlly.Nickname) == false)
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_ALREADY", "CONFIRM", null, string.Empty);
            return;
        }

        NetworkManager.ChatInterface.SendInviteUser(selectedAlly.Key, selectedAlly.Nickname, UIRaid.DungeonID, UIRaid.ChannelID);
        // The slot is added locally right after the invite is sent, so later CanInviteUser checks
        // see this ally.
        uiRaid.AddInviteSlot(selectedAlly.Key, selectedAlly.Nickname);
        gameObject.SetActive(false);
    }

    void OnClickSearch(GameObject go)
    {
		if (uiRaid.IsEmptySlot() == false)
		{
			MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_INVITE_FULL", "CONFIRM", null, string.Empty);
			gameObject.SetActive(false);
			return;
		}
		// The search popup opens on top, and this popup stays active.
		uiSearchPopup.gameObject.SetActive(true);
    }

    void OnCheckSelectAlly(UICheckbox check)
    {
        if (check.isChecked)
        {
            // The checkbox sits three levels below the slot object named with the ally key.
            uint key = uint.Parse(check.gameObject.transform.parent.transform.parent.transform.parent.name);
            AllyInfo ally = Root.Instance.UserInfo.GetAlly(key);
            // Assigned even when null, so an unknown key also clears the earlier selection;
            // unchecking does not clear it.
            selectedAlly = ally;
            if (ally == null)
            {
                return;
            }
            TimeSpan sinceLastWithPlayTime = TimeHelper.GetServerCurrentTime().Subtract(ally.LastWithPlayTime);
            if (0d <= sinceLastWithPlayTime.TotalMinutes - NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("times", "sendAllyPointWithMessage"))
            {
                return;
            }
        }
    }
}
