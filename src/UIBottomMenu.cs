/*
 * Drives the lobby bottom menu bar: count badges (goNotice) and hint markers (goNavigation) over
 * the buttons, a click effect, and handlers for the shop, world selection and guild buttons.
 * OnEnable hides the guild button while a visitor is viewing a guild, refreshes both marker sets
 * and subscribes to three Messenger events. OnDisable removes those same listeners, so enabling
 * the menu again does not add a second handler. Both refreshes return at once for visiting users,
 * which leaves the markers as they were.
 */
using UnityEngine;

public class UIBottomMenu : UIManager
{
    /// <summary>
    /// Looked up by name in each OnEnable.
    /// </summary>
    protected GameObject effClick;
    /// <summary>
    /// Read by fixed index 0 to 6, so the array needs at least seven slots; 0, 3, 4 and 6 carry
    /// counts, while 1, 2 and 5 are always hidden.
    /// </summary>
    public GameObject[] goNotice;
    /// <summary>
    /// Indexed by the Type enum below, so it needs at least eight slots in that order.
    /// </summary>
    public GameObject[] goNavigation;

    /// <summary>
    /// Slot positions shared by goNavigation and, for the badges, goNotice.
    /// </summary>
    enum Type
    {
        Unit = 0,
        NationSkill = 1,
        Mission = 2,
        Ally = 3,
        MailBox = 4,
        Shop = 5,
        Inventory = 6,
        Guild = 7,
    }

    public override void Awake()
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
        effClick = GetControlGameObject("EffClick");

        GameObject guild = GetControlGameObject("btnGuild", gameObject);
        if(guild != null)
        {
            // The button is hidden only when all three hold: the player is visiting, the guild
            // window exists, and that window is in its ToVisit state.
            guild.SetActive(!(Root.IsVisitUser && UIGuild.instance != null && UIGuild.instance.CurrentState == UIGuild.State.ToVisit));
        }

        RefreshButtonMenuNotice();
        RefreshButtonMenuNavigation();

        Messenger.AddListener("RefreshButtonMenuNotice", RefreshButtonMenuNotice);
        Messenger.AddListener("RefreshButtonMenuNavigation", RefreshButtonMenuNavigation);
        Messenger<int>.AddListener("OnRefreshOption", OnRefreshOption);
    }

    void OnDisable()
    {
        Messenger.RemoveListener("RefreshButtonMenuNotice", RefreshButtonMenuNotice);
        Messenger.RemoveListener("RefreshButtonMenuNavigation", RefreshButtonMenuNavigation);
        Messenger<int>.RemoveListener("OnRefreshOption", OnRefreshOption);
    }

    void OnRefreshOption(int flag)
    {
        // Only a flag with the bit value 32 set triggers a navigation refresh; other bits are
        // ignored here.
        if((flag & 32) > 0)
        {
            RefreshButtonMenuNavigation();
        }
    }

    protected void OnShowClickEffect(Vector3 pos)
    {
        effClick.SetActive(false);
        if(effClick != null)
        {
            // Turning the effect off and then on again restarts it at the new spot; z keeps the
            // effect's own depth.
            effClick.transform.localPosition = new Vector3(pos.x, pos.y, effClick.transform.localPosition.z);
            effClick.SetActive(true);
        }
    }

    void OnCheckSummon(UICheckbox box)
    {
    }

    void OnClickBottomMenu(GameObject go)
    {
        Debug.Log("OnClickBottomMenu() " + go.name);
        // The button's local position is copied straight into the effect's local position.
        OnShowClickEffect(go.transform.localPosition);
    }

    void OnClickShop(GameObject go)
    {
        // 상점창 열기
        GameObject go_UIShop = UIWindowManager.Instance.GetUIWindow("Shop").gameObject;
        // The window is activated before SetShopStateByCurrent is called on it.
        go_UIShop.SetActive(true);
        go_UIShop.GetComponent<UIShop>().SetShopStateByCurrent();
    }

    void RefreshButtonMenuNotice()
    {
        if(Root.IsVisitUser)
            return;

        if(goNotice[0] != null)
        {
            // Example: a count of 3 shows the badge with "3"; a count of 0 hides it, although its
            // label is still set to "0".
            goNotice[0].SetActive(CharInfo.newLableCount > 0);
            GetLabel("Count", goNotice[0]).text = CharInfo.newLableCount.ToString();
        }
        if(goNotice[1] != null)
        {
            // Slots 1, 2 and 5 are always hidden with blank text.
            goNotice[1].SetActive(false);
            GetLabel("Count", goNotice[1]).text = string.Empty;
        }
        if(goNotice[2] != null)
        {
            goNotice[2].SetActive(false);
            GetLabel("Count", goNotice[2]).text = string.Empty;
        }
        if(goNotice[3] != null)
        {
            goNotice[3].SetActive(AllyInfo.newLableCount > 0);
            GetLabel("Count", goNotice[3]).text = AllyInfo.newLableCount.ToString();
        }
        if(goNotice[4] != null)
        {
            goNotice[4].SetActive(MailInfo.notConfirmCount > 0);
            GetLabel("Count", goNotice[4]).text = MailInfo.notConfirmCount.ToString();
        }

        if(goNotice[5] != null)
        {
            goNotice[5].SetActive(false);
            GetLabel("Count", goNotice[5]).text = string.Empty;
        }
        if(goNotice[6] != null)
        {
            goNotice[6].SetActive(InvenItem.newCount > 0);
            GetLabel("Count", goNotice[6]).text = InvenItem.newCount.ToString();
        }
    }

    void RefreshButtonMenuNavigation()
    {
        if(Root.IsVisitUser)
            return;

        if(goNavigation[(int)Type.Unit] != null)
        {
            // Each marker is hidden first and shown again only if its condition holds and
            // GameAlarm is false.
            goNavigation[(int)Type.Unit].SetActive(false);

            if(SettingPrefs.Instance.GameAlarm == false)
            {
                var li = Root.Instance.UserInfo.characterListRef;
                // The first deck character that can be upgraded turns the marker on, and the break
                // ends the scan.
                foreach(var e in li)
                {
                    if(Root.Instance.UserInfo.IsSettingDeck(e) && NavigateHelper.UpgradeIsPossibleCharacter(e))
                    {
                        goNavigation[(int)Type.Unit].SetActive(true);
                        break;
                    }
                }
            }
        }
                            
        if(goNavigation[(int)Type.NationSkill] != null)
        {
            goNavigation[(int)Type.NationSkill].SetActive(false);

            if(SettingPrefs.Instance.GameAlarm == false && NavigateHelper.UpgradeIsPossibleNationSkill())
            {
                goNavigation[(int)Type.NationSkill].SetActive(true);
            }
        }

        if(goNavigation[(int)Type.Mission] != null)
        {
            // Mission, Ally, MailBox and Shop markers are always hidden here.
            goNavigation[(int)Type.Mission].SetActive(false);
        }

        if(goNavigation[(int)Type.Ally] != null)
        {
            goNavigation[(int)Type.Ally].SetActive(false);
        }

        if(goNavigation[(int)Type.MailBox] != null)
        {
            goNavigation[(int)Type.MailBox].SetActive(false);
        }

        if(goNavigation[(int)Type.Shop] != null)
        {
            goNavigation[(int)Type.Shop].SetActive(false);
        }

        if(goNavigation[(int)Type.Inventory] != null)
        {
            goNavigation[(int)Type.Inventory].SetActive(false);

            if(SettingPrefs.Instance.GameAlarm == false)
            {
                var li = Root.Instance.UserInfo.characterListRef;
                foreach(var e in li)
                {
                    if(Root.Instance.UserInfo.IsSettingDeck(e) && NavigateHelper.UpgradeIsPossibleCharacterEquip(e))
                    {
                        goNavigation[(int)Type.Inventory].SetActive(true);
                        break;
                    }
                }
            }
        }

        if(goNavigation[(int)Type.Guild] != null)
        {
            // Unlike the other markers, this one checks UserInfo for null before reading
            // GuildAlert.
            goNavigation[(int)Type.Guild].SetActive(!SettingPrefs.Instance.GameAlarm && Root.Instance.UserInfo != null && Root.Instance.UserInfo.GuildAlert > 0);
        }
    }

    void OnClickSelectWorld(GameObject go)
    {
        // Character space is checked before item space; the first full inventory shows its message
        // and stops the world window from opening.
        if(!Root.Instance.UserInfo.isEnoughCharacterInventory())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_CHARACTER_SLOT_IS_FULL", "CONFIRM");
            return;
        }

        if(!Root.Instance.UserInfo.isEnoughItemInventory())
        {
            MessageBoxHelper.ShowMessageBoxKey_OneButton("ALERT", "MSG_ITEM_SLOT_IS_FULL", "CONFIRM");
            return;
        }

        UIWindowManager.Instance.OnShowUIWindow("SelectWorld");
    }

    void OnClickGuild(GameObject go)
    {
        if(Root.IsVisitUser)
        {
            // A visitor fetches the visited user's guild over the network instead of opening the
            // local Guild window.
            NetworkManager.Instance.Call(GuildDef.NetworkCallback.GetGuildByUserKey_Visit, "GuildService.getGuildByUserKey", new object[] { Root.VisitUserKey });
        }
        else
        {
            UIWindowManager.Instance.OnShowUIWindow("Guild");
        }
    }
}
