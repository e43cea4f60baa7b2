/*
 * Shows one mission-completion popup at a time, with its title, description and reward list, and a
 * button that opens the mailbox at a tab chosen by reward type. Static head/tail fields track the
 * popups waiting to be shown: Push records them, TurnUp shows the head in the lobby, and each
 * popup's OnDisable activates its next popup, moves head to it, and destroys itself. Set fills the
 * popup either from plain strings or from a completion id looked up on the user. The mailbox
 * button either reserves windows and changes to the lobby scene, or opens the mailbox in place.
 */
using UnityEngine;
using System;
public class UIMissionPopup : MonoBehaviour
{
    /// <summary>
    /// Popup currently at the front of the queue; null when the queue is empty.
    /// </summary>
    public static GameObject head;
    public static GameObject tail;

    /// <summary>
    /// Popup to activate when this one is disabled.
    /// </summary>
    public GameObject next;

    public XSUIList listReward;
    public XSUIState rewardType;

    public UILabel labelTitle;
    public UILabel[] labelDesc;
    public UILabel labelSubDesc;
    public GameObject btnGoMailBox;
    public GameObject guideArrow;
    public GameObject btnBack;

    /// <summary>
    /// Blocks repeated mailbox clicks while the close tween runs; cleared each time the popup is
    /// enabled.
    /// </summary>
    protected bool playTween = false;

    protected CompletionInfo completionInfo = null;

    /// <summary>
    /// The first push sets both ends; later pushes only move tail, and next is not set here.
    /// </summary>
    public static void Push(GameObject go)
    {
        if (head == null)
        {
            head = go;
            tail = go;
        }
        else
        {
            tail = go;
        }
    }
    
    public static void TurnUp()
    {
        // Popups are only brought up in the lobby; elsewhere the head stays inactive.
        if (SceneManager.Instance.IsLobby() && head != null)
        {
            head.SetActive(true);
        }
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
        playTween = false;

        // The mailbox button is hidden while either tutorial is incomplete; a later Set call sets
        // it again from the reward count.
        if ((Root.Instance.UserInfo != null && !Root.Instance.UserInfo.isCompleteTutorial) ||
            (Root.Instance.tutorialUIManager != null && !Root.Instance.tutorialUIManager.isCompleteExtensionTutorial))
            btnGoMailBox.SetActive(false);
    }

    void OnDisable()
    {
        // The next popup is activated before this one is destroyed, so the chain keeps showing
        // popups until next is null.
        if (next != null)
        {
            next.SetActive(true);
            head = next;
        }
        else
        {
            head = null;
            tail = null;
        }
        Destroy(gameObject);
    }
    
    public void Set(string title, string desc)
    {
        labelTitle.text = title;
        // Every description label gets the same text.
        foreach(UILabel label in labelDesc)
        {
            label.text = desc;
        }
        
        listReward.ClearItems();
        rewardType.SetActive("Type2");

        // The reward comes from the server's "rewards"/"characterMaster" setting and is always
        // listed as cash.
        string dataStr = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("rewards","characterMaster").ToString();
        GameHelper.RefreshRewardList(listReward, EGoodsType.Cash, dataStr, gameObject);
        if (listReward.GetItemCount() > 0)
        {
            btnGoMailBox.SetActive(true);
        }
        else
        {
            btnGoMailBox.SetActive(false);
        }
    }

    public void Set(uint id)
    {
        CompletionInfo completion = Root.Instance.UserInfo.GetCompletion(id);
        if (completion == null)
        {
            UnityEngine.Debug.LogError("Not Exist ComletionInfo : " + id);
            // An unknown id logs an error and leaves the popup's labels and list as they were.
            return;
        }
        this.completionInfo = completion;

        labelTitle.text = DatabaseHelper.OnLocalization(Localization.instance.Get(completion.title));
        // The description as the mission list shows it (UIMissionItem): the table's DESC, or for an
        // event without a table row the text of its type with the reward value.
        string desc = (completion.dataCompletion != null) ? completion.dataCompletion.GetDESC() : string.Format(Localization.instance.Get(((ECompletionType)completion.type).ToString()), completion.rewardValue);
        foreach (UILabel label in labelDesc)
        {
            label.text = desc;
        }

        // VIP cash-back rewards use the per-VIP-level value from server settings rather than the
        // completion's own reward value.
        if (completion.type == (uint)ECompletionType.VipCashBack)
        {
            int rewardValue = NetworkManager.Instance.ServerProperty.GameExtraInfos<int>("rewards", "vipCashBackValue", Root.Instance.UserInfo.VipLevel.ToString());
            GameHelper.RefreshRewardList(listReward, completion.rewardType, rewardValue.ToString(), gameObject);
        }
        else
        {
            GameHelper.RefreshRewardList(listReward, completion.rewardType, completion.rewardValue, gameObject);
        }

        // Type2 hides the sub-description; Type1 is used only when the table row has a non-empty
        // SUB_DESC.
        if (completion.dataCompletion == null)
        {
            rewardType.SetActive("Type2");
        }
        else if (completion.dataCompletion.GetSUB_DESC() == null || string.IsNullOrEmpty(completion.dataCompletion.GetSUB_DESC()))
        {
            rewardType.SetActive("Type2");
        }
        else
        {
            labelSubDesc.text = completion.dataCompletion.GetSUB_DESC();
            rewardType.SetActive("Type1");
        }

        if (listReward.GetItemCount() > 0)
        {
            btnGoMailBox.SetActive(true);
        }
        else
        {
            btnGoMailBox.SetActive(false);
        }

        // For guide missions the arrow is shown and the close tween is disabled; OnClickGoMailBox
        // re-enables it before playing.
        if (CompletionHelper.CheckGuideCompletion(id))
        {
            guideArrow.SetActive(true);
            gameObject.GetComponent<UIButtonTween>().enabled = false; 
        }
        else
        {
            guideArrow.SetActive(false);
            gameObject.GetComponent<UIButtonTween>().enabled = true;
        }

    }

    void OnClickGoMailBox(GameObject go)
    {
        if (playTween) return;
        UIButtonTween tween = GetComponent<UIButtonTween>();
        if (!tween.enabled)
        {
            tween.enabled = true;
        }
        tween.Play(true);
        playTween = true;

        // Outside the lobby, the mailbox is reserved to open after the scene change, and the tab
        // choice below is skipped.
        if (! SceneManager.Instance.CurrentSceneName.Contains("04.Lobby"))
        {
            UIWindowManager.Instance.AddReservedEnableUIWindow(new string[]{"LobbyMain", "MailBox"});
            SceneManager.Instance.ChangeScene("04.Lobby", true);
        }
        else
        {
            // completionInfo is assigned only by Set(uint); a popup set by Set(title, desc) has none
            // and always lists cash.
            EGoodsType goodsType = (completionInfo == null) ? EGoodsType.Cash : completionInfo.rewardType;
            UIMailBox mail = null;
            if (! UIWindowManager.Instance.IsShow("MailBox"))
            {
                // The mailbox window is opened if it is hidden, or the existing one is reused.
                UIWindow win = UIWindowManager.Instance.OnShowUIWindow("MailBox",true);
                mail = win.GetComponent<UIMailBox>();
            }
            else
            {
                mail = UIWindowManager.Instance.GetUIWindow("MailBox").GetComponent<UIMailBox>();
            }

            // Currency rewards open the Present tab, stamina rewards open Recovery, and every
            // other type opens Gacha.
            if (goodsType == EGoodsType.Cash ||
                goodsType == EGoodsType.Gold ||
                goodsType == EGoodsType.SkullRing ||
                goodsType == EGoodsType.Gem ||
                goodsType == EGoodsType.Trophy ||
                goodsType == EGoodsType.Silver
                )
            {
                mail.SetMailState(UIMailBox.Tab.Present);
            }
            else if(goodsType == EGoodsType.PStamina ||
                goodsType == EGoodsType.Stamina)
            {
                mail.SetMailState(UIMailBox.Tab.Recovery);
            }
            else
            {
                mail.SetMailState(UIMailBox.Tab.Gacha);
            }
        }
    }
}
