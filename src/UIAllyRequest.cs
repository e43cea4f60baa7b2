/*
 * Shows one user's ally profile from AllyInfo and lets the viewer send an ally request, visit the
 * user or view the lead character. AllyInfo must be set before the object is enabled, because
 * OnEnable refreshes at once and reads it. Refresh fills the child labels by GameObject name,
 * shows the add button only for users with no ally relation, and draws the deck's first character.
 * Clicking add checks the local ally limit and then calls the server. The reply updates the shared
 * AllyInfo record, hides the window and opens a message box, and closing that box refreshes the
 * view again.
 */
using System.Collections;
using UnityEngine;

public class UIAllyRequest : UIManager {
    public AllyInfo AllyInfo { get; set; }

    public override void Awake() {
        base.Awake();
    }
	
	void OnEnable() {
        this.Refresh();
	}

	void OnDisable() {
	}

	void Update() {
	}

    void Refresh() {
        this.RefreshLabels();

        // Only the None state offers the add button; Allied, Request and any other state hide it.
        if (this.AllyInfo.State == EAllyStateType.None) {
            this.GetButton("AddAllyConfirm", null).SetActive(true);
        }
        else {
            this.GetButton("AddAllyConfirm", null).SetActive(false);
        }
        GameObject btnVisitUser = this.GetControlGameObject("btnVisitUser", this.gameObject);
        if (btnVisitUser != null)
        {
            // The visit button is shown only in the lobby scene and only when the viewer is not
            // already visiting someone.
            btnVisitUser.SetActive(SceneManager.Instance != null && SceneManager.Instance.IsLobby() && !Root.IsVisitUser);
        }
        // Slot 0 is the lead character. If it is empty, the frame keeps whatever it showed before.
        CharInfo charInfo = this.AllyInfo.GetDeck().GetCharInfo(0);
        if (charInfo != null) {
            GameObject charFrame = this.GetControlGameObject("CharacterFrame", this.gameObject);
            UIManagerHelper.SetCharacterFrameLow(charFrame, charInfo, true, false, false);
        }
    }

    void RefreshLabels() {
        // Looked up once before the loop. Only the labelArenaTitle case uses it.
        GameObject level = GetControlGameObject("IconArenaTitle", null);

        // Inactive labels are included, so hidden labels are filled too. Labels whose names match
        // no case are left untouched.
        UILabel[] labels = this.transform.GetComponentsInChildren<UILabel>(true);
        foreach (UILabel label in labels) {
            switch (label.gameObject.name) {
            case "labelAllyName": {
                    label.text = AllyInfo.Nickname;
                    break;
                }
            case "labelLastDungeon": {
                    DataDungeon dungeon = DataDungeon.GetByID((uint)AllyInfo.LastDungeonID);
                    if (null != dungeon)
                        label.text = dungeon.GetNAME();
                    else
                        label.text = string.Empty;
                    break;
                }
            case "labelTitle": {
                    // The key is "ARENA_" plus the enum member name. Unlike labelArenaTitle, this
                    // case does not special-case a zero title.
                    label.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)AllyInfo.arenaTitle).ToString());
                    break;
                }
            case "labelCharacterLevel": {
                    CharInfo charInfo = this.AllyInfo.GetDeck().GetCharInfo(0);
                    // As in Refresh, an empty lead slot in the ally's deck leaves the level blank.
                    label.text = (charInfo != null) ? "Lv." + charInfo.Level : string.Empty;
                    break;
                }
            case "labelLevel": {
                    label.text = "Lv." + this.AllyInfo.GetUserLevel().ToString();
                    break;
                }
            case "labelLastDate": {
                    // The time difference, then the localized BEFORE and LOGIN words, joined by
                    // single spaces.
                    label.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(AllyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");
                    break;
                }
            case "labelProfile": {
                    label.text = this.AllyInfo.Profile;
                    break;
                }

            case "labelFriended": {
                    if (this.AllyInfo.State == EAllyStateType.Allied) {
                        label.text = Localization.Localize("ALLY_ALREADY_ALLIED");
                    }
                    else if (this.AllyInfo.State == EAllyStateType.Request || this.AllyInfo.State == EAllyStateType.WaittingForAccept) {
                        label.text = Localization.Localize("ALLY_ALREADY_REQUESTED");
                    }
                    else {
                        label.text = string.Empty;
                    }
                    break;
                }
            case "labelArenaTitle":
                {
                    UIFilledSprite _sprite = level.GetComponent<UIFilledSprite>();
                    
                    
                    // Both are forced active, so a title of zero still shows the "-" text and the
                    // Rank_00 icon.
                    label.gameObject.SetActive(true);
                    level.SetActive(true);

                    // "D2" pads to two digits, so title 3 gives "Rank_03". Zero or negative titles
                    // fall to Rank_00.
                    if (this.AllyInfo.arenaTitle > 0)
                    {
                        label.text = Localization.instance.Get("ARENA_" + ((EArenaTitle)this.AllyInfo.arenaTitle).ToString());
                        _sprite.spriteName = "Rank_" + this.AllyInfo.arenaTitle.ToString("D2");
                    }
                    else
                    {
                        _sprite.spriteName = "Rank_00";
                        label.text = "-";
                    }
                    
                } break;
            }
        }
    }

    void OnClickBack(GameObject go) {
        Debug.Log("UIAllyRequest::OnClickBack()");
        // Asks the play state machine to exit. The broadcast does not fail if no one listens.
        Messenger<Play.EPlayState, string, string>.Broadcast("OnPlayChangeState", Play.EPlayState.Exit, string.Empty, string.Empty, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnLongTapCharacterFrame(GameObject go) {
        CharInfo charInfo = this.AllyInfo.GetDeck().GetCharInfo(0);
        // A long tap on an empty lead slot does nothing.
        if (charInfo == null) return;
        Messenger<CharInfo, bool>.Broadcast("OnShowCharacterDetailInfo", charInfo, false);
    }

    void OnClickAddAllyConfirm(GameObject go) {
        // When the ally list has reached MaxAllyCount, no request is sent. Closing the error box
        // only refreshes the view.
        if (Root.Instance.UserInfo.GetMyAllyList().Count >= Root.Instance.UserInfo.MaxAllyCount) {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "ERROR_GAME_ALLY_MAX_ALLY_COUNT", "CONFIRM",
                new MessageBox.buttonDelegate(OnMessageBoxCallback_ApplyAlly), string.Empty);
            return;
        }

        NetworkManager net = NetworkManager.Instance;

        // The request is keyed by AllyInfo.Key. The result arrives in OnNetworkCallback_ApplyAlly.
        net.Call(OnNetworkCallback_ApplyAlly, "AllyService.applyAlly", this.AllyInfo.Key);
    }

    void OnClickVisitUser(GameObject go) {
        Debug.Log("UIAllyRequest::OnClickVisitUser()");
        Messenger<uint>.Broadcast("OnVisitUser", this.AllyInfo.Key);
    }

    void OnNetworkCallback_ApplyAlly(Hashtable data) {
        // The key comes back as a string. A missing or non-numeric value makes uint.Parse throw
        // before the window is hidden.
        uint resultAllyKey = uint.Parse(data["allyKey"] as string);        
        // 실제 서버에 신청을 한 경우 (& 용병)
        if (0 != resultAllyKey) {
            // 용병상태를 친구로 변경
            if (this.AllyInfo.AllyInfoType != AllyInfo.AllyType.NORMAL)
                Root.Instance.UserInfo.AddAlly(this.AllyInfo);
            // A mercenary or a found user is first added to the local ally list, then the entry is
            // turned into a normal pending request with the server's key and current server time.
            this.AllyInfo.State = EAllyStateType.Request;
            this.AllyInfo.AllyKey = resultAllyKey;
            this.AllyInfo.AllyInfoType = AllyInfo.AllyType.NORMAL;  // 일반 친구로 변경
            this.AllyInfo.CreateTime = TimeHelper.GetServerCurrentTime();
        }

        // A zero key skips the record update, but the window still closes and the completion
        // message still appears.
        this.gameObject.SetActive(false);
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ALLY_COMPLETE_REQUEST", "CONFIRM",
            new MessageBox.buttonDelegate(OnMessageBoxCallback_ApplyAlly), string.Empty);
    }

    /// <summary>
    /// The button index is ignored. Both the limit error and the completion message end in the same
    /// Refresh.
    /// </summary>
    void OnMessageBoxCallback_ApplyAlly(int buttonIndex, string data) {
        this.Refresh();
    }
}
