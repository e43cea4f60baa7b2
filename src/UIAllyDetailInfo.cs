/*
 * Shows the detail panel for one ally held in AllyInfo. Each enable runs Refresh, which fills
 * child labels by their GameObject names and shows the Info group only for allied players; a
 * coroutine then sets the like icons one frame later. Click handlers toggle the like state in
 * GameDataManager, or send remove and present requests through NetworkManager whose callbacks
 * update user data and the ally list or show result messages. Character frame presses and long
 * taps are passed on as Messenger broadcasts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIAllyDetailInfo : UIManager
{
  /// <summary>
  /// Refresh reads this on every enable, so it needs to be assigned before the panel is activated.
  /// </summary>
  public AllyInfo AllyInfo { get; set; }

  public override void Awake()
  {
    base.Awake();
  }

  void OnEnable()
  {
    Refresh();
  }

  void OnDisable()
  {

  }

  void Update ()
  {

  }

  /// <summary>
  /// Waits one frame before reading the like state; after that only the matching like image is
  /// switched on and the other is switched off.
  /// </summary>
  IEnumerator callLikeOnOff()
  {
    yield return null;

    GameObject info = GetControlGameObject("Info");

    bool isLikeAlly = GameDataManager.Instance.IsLike(this.AllyInfo.Key, true);
    // Example: if the ally is liked, "imgLikeOn" is activated and "imgLikeOff" is deactivated; if
    // not, the reverse.
    GameObject like = GetControlGameObject("imgLike" + (isLikeAlly == false ? "Off" : "On"), info);
    like.SetActive(true);
    GetControlGameObject("imgLike" + (isLikeAlly == false ? "On" : "Off"), info).SetActive(false);
  }

  void Refresh()
  {
    RefreshLabels();

    GameObject info = GetControlGameObject("Info");
    
    // The like icons are set only in this branch, so for non-allies they keep whatever state they
    // had before.
    if (this.AllyInfo.State == EAllyStateType.Allied)
    {
      // 친구면 인포 보여주고
      info.SetActive(true);

      StartCoroutine("callLikeOnOff");
    } else {
      // 아니면 인포를 끈다.
      info.SetActive(false);
    }
  }

  void RefreshLabels()
  {
    GameObject titleGo = GetControlGameObject("IconArenaTitle");
    // Passing true includes inactive children, so labels under hidden groups such as Info still
    // get their text.
    UILabel[] labels = transform.GetComponentsInChildren<UILabel>(true);

    foreach (UILabel label in labels)
    {
      switch (label.gameObject.name)
      {
      case "labelAllyName":
        label.text = this.AllyInfo.Nickname;
        break;
      case "labelLastDungeon":
        {
          // An unknown dungeon ID leaves the label blank instead of keeping text from a previously
          // shown ally.
          var dataDungeon = DataDungeon.GetByID((uint)this.AllyInfo.LastDungeonID);
          if (dataDungeon != null)
          {
            label.text = dataDungeon.GetNAME();
          }
          else
          {
            label.text = string.Empty;
          }
        }
        break;
      case "labelTitle":
        // The NGUI color tag tints only the account key; "[-]" ends the color.
        label.text = string.Format("ID [63ff71]{0}[-]", this.AllyInfo.AccountKey);
        break;
      case "labelAllyTitle":
        label.text = string.Empty;
        break;
      case "labelCharacterLevel":
        {
          // The slot number comes from the parent's name, so "CharacterFrame2" gives slot 2; a
          // parent not named this way makes int.Parse throw.
          int slot = int.Parse(label.transform.parent.name.Replace("CharacterFrame", string.Empty));
          CharInfo charInfo = this.AllyInfo.GetDeck().GetCharInfo(slot);
          if (charInfo == null)
          {
            label.text = string.Empty;
          }
          else
          {
            label.text = "Lv." + charInfo.Level;
          }
        }
        break;
      case "labelLevel":
        label.text = string.Empty;
        break;
      case "labelLastDate":
      {
        // Puts the elapsed-time text first, then the localized words for "BEFORE" and "LOGIN",
        // separated by spaces.
        label.text = TimeHelper.GetDiffTimeFromCurrentTimeAndGetString(this.AllyInfo.LoginTime) + " " + Localization.instance.Get("BEFORE") + " " + Localization.instance.Get("LOGIN");
      }
      break;
      case "labelProfile":
        label.text = this.AllyInfo.Profile;
        break;
      case "labelArenaTitle":
      {
        // titleGo is looked up once, before the loop; both it and this label are forced active on
        // every refresh.
        var fillSprite = titleGo.GetComponent<UIFilledSprite>();

        label.gameObject.SetActive(true);
        titleGo.SetActive(true);

        // Example: arenaTitle 7 gives sprite "Rank_07" and the key "ARENA_" plus the EArenaTitle
        // name for 7. Zero or below shows "Rank_00" and "-".
        if (this.AllyInfo.arenaTitle > 0)
        {
          label.text = Localization.instance.Get("ARENA_" + (EArenaTitle)this.AllyInfo.arenaTitle);
          fillSprite.spriteName = "Rank_" + this.AllyInfo.arenaTitle.ToString("D2");
        }
        else
        {
          fillSprite.spriteName = "Rank_00";
          label.text = "-";
        }
      }
      break;
      }
    }
  }
  
  void OnClickBack(GameObject go)
  {
    Debug.Log("UIAllyDetailInfo::OnClickBack()");

    // The shared ally list is rebuilt only while it is visible, so like changes made here show up
    // there; game data is saved either way.
    UIAllySelectList allySelectList = Root.Instance.CommonUIManager.GetControlGameObject("AllySelectList").GetComponent<UIAllySelectList>();
    if (allySelectList.gameObject.activeSelf)
    {
      allySelectList.BuildList();
    }

    GameDataManager.Instance.Save();
  }

  // 캐릭터 프레임 클릭
  void OnPressCharacterFrame(GameObject go)
  {
    // The effect is broadcast only once a long tap has started; both release handlers hide it
    // again.
    if (UICamera.currentTouch.longTapStarted)
    {
      Messenger<GameObject>.Broadcast("OnShowLongTapEffect", go, MessengerMode.DONT_REQUIRE_LISTENER);
    }
  }

  // 캐릭터 프레임 릴리즈
  void OnReleaseCharacterFrame(GameObject go)
  {
    Messenger.Broadcast("OnHideLongTapEffect", MessengerMode.DONT_REQUIRE_LISTENER);
  }

  // 캐릭터 프레임 롱탭
  void OnLongTapCharacterFrame(GameObject go)
  {
    // Uses the same name-to-slot rule as labelCharacterLevel; an empty slot broadcasts nothing.
    int slot = int.Parse(go.name.Replace("CharacterFrame", string.Empty));
    CharInfo charInfo = AllyInfo.GetDeck().GetCharInfo(slot);
    if (charInfo == null)
    {
      return;
    }

    Messenger<CharInfo, bool>.Broadcast("OnShowCharacterDetailInfo", charInfo, false);
  }

  // 캐릭터 프레임 롱탭 릴리즈
  void OnReleaseLongTapCharacterFrame(GameObject go)
  {
    Messenger.Broadcast("OnHideLongTapEffect", MessengerMode.DONT_REQUIRE_LISTENER);
  }

  void OnClickLike(GameObject go)
  {
    Debug.Log("UIAllyDetailInfo::OnClickLike()");

    GameObject info = GetControlGameObject("Info");

    // The stored like state and both icons change together, so the view matches without waiting
    // for callLikeOnOff.
    if (GameDataManager.Instance.IsLike(this.AllyInfo.Key, true))
    {
      GameDataManager.Instance.RemoveLike(this.AllyInfo.Key, true);
      GameObject on = GetControlGameObject("imgLikeOff", info);
      on.SetActive(true);
      GetControlGameObject("imgLikeOn", info).SetActive(false);
    }
    else
    {
      GameDataManager.Instance.AddLike(this.AllyInfo.Key, true);
      GameObject off = GetControlGameObject("imgLikeOn", info);
      off.SetActive(true);
      GetControlGameObject("imgLikeOff", info).SetActive(false);
    }
  }
  
  void OnClickAddAllyDelete(GameObject go)
  {
    // 라이크에 추가 중이면 단절 못함.
    if (GameDataManager.Instance.IsLike(this.AllyInfo.Key, true))
    {
      MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ALLY_LIKE_DONT_REMOVE", "CONFIRM");
      return;
    }

    // The reply's "removeAllyUserKey" decides which ally is removed locally in the callback.
    NetworkManager.Instance.Call(OnNetworkCallback_RemoveAlly, "AllyService.removeAlly", this.AllyInfo.Key, false);
  }

  void OnNetworkCallback_RemoveAlly(Hashtable data)
  {
    // The boxed value is unboxed as long before narrowing to uint; casting the boxed object
    // straight to uint would throw InvalidCastException.
    Root.Instance.UserInfo.RemoveAllyInfo((uint)(long)data["removeAllyUserKey"]);

    // Unlike OnClickBack, this always rebuilds the list, even when it is hidden.
    gameObject.SetActive(false);

    UIAllySelectList allySelectList = Root.Instance.CommonUIManager.GetControlGameObject("AllySelectList").GetComponent<UIAllySelectList>();
    allySelectList.BuildList();
  }

  void OnClickAddAllyPresent(GameObject go)
  {
    NetworkManager.Instance.Call(OnNetworkCallback_SendPresentToAlly, "MailService.sendPresentToAlly", this.AllyInfo.Key, 1, 3, string.Empty, string.Empty);
  }

  void OnClickAddAllyMessage(GameObject go)
  {
    Debug.Log("UIAllyDetailInfo::OnClickAddAllyMessage()");

    UIMessage addMessage = Root.Instance.CommonUIManager.GetControlGameObject("Message").GetComponent<UIMessage>();
    // With no UIMessage component on "Message", nothing opens.
    if (addMessage == null)
    {
      return;
    }

    addMessage.popupType = UIMessage.PopupType.send;
    addMessage.allyInfo = this.AllyInfo;
    
    addMessage.gameObject.SetActive(true);
  }

  void OnNetworkCallback_SendPresentToAlly(Hashtable data)
  {
    // Subtypes 1 to 3 only report success or failure. Subtype 4 also reports the remaining wait on
    // failure, and any other value shows nothing.
    int subType = int.Parse(data["subType"].ToString());
    switch (subType)
    {
    case 1:
    case 2:
    case 3:
      if(int.Parse(data["result"].ToString()) > 0)
      {
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_SEND_MAIL_SUCCEEDED", "CONFIRM");
      }
      else // 실패
      {
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_SEND_MAIL_FILED", "CONFIRM");
      }
      break;

    case 4:
      if(int.Parse(data["result"].ToString()) > 0)
      {
        MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_SEND_MAIL_SUCCEEDED", "CONFIRM");
      }
      else // 실패
      {
        string message = string.Empty;
        int remainTimeSec = int.Parse(data["remainTime"].ToString());
        // Only the largest nonzero unit is shown: 7500 gives 2 hours, 150 gives 2 minutes, and 45
        // gives 45 seconds.
        int hours = int.Parse(data["remainTime"].ToString()) / 3600;
        if (hours > 0)
        {
          message = string.Format(Localization.instance.Get("MSG_TIME_HOUR"), hours);
        }
        else
        {
          int minutes = remainTimeSec / 60;
          if (minutes > 0)
          {
            message = string.Format(Localization.instance.Get("MSG_TIME_MINUTE"), minutes);
          }
          else
          {
            message = string.Format(Localization.instance.Get("MSG_TIME_SECOND"), remainTimeSec % 60);
          }
        }

        message = string.Format(Localization.instance.Get("MSG_SEND_MAIL_REMAIN_TIME"), message);

        // The text is already localized, so the plain variant is used instead of the key-based
        // one.
        MessageBoxHelper.ShowMessageBox_OneButton(Localization.instance.Get("ALERT"), message, Localization.instance.Get("CONFIRM"));
      }
      break;
    }
  }
}
