/*
 * Shows one raid reward slot: the selected player's name and lead character frame, and a chest
 * that opens to show the received item. Setting SelectedUserKey redraws the player part, and
 * enabling the object clears it through Reset.
 */
using UnityEngine;

public class UIRaidReward : MonoBehaviour
{
    public UILabel     labelUserName;
    public UISprite    imgReward;
    public XSUIState   chestState;
    public XSUIState   playerState;

    protected int      selectedUserKey = 0;
    public int SelectedUserKey
    {
        get { return selectedUserKey; }
        set
        {
            // The key is stored before it is checked. A key whose party or raid info is missing
            // therefore stays stored while the display keeps what it showed before.
            selectedUserKey = value;

            if (selectedUserKey > 0)
            {
                CharInfo charInfo = null;
                string nickName = string.Empty;

                // The local player's own key uses its nickname and slot 0 of the current deck. Any
                // other key uses that party's nickname and its first character.
                if (selectedUserKey != Root.Instance.UserInfo.Key)
                {
                    RaidInfo raidInfo = GameDataManager.Instance.GetRaidInfo();
                    if (raidInfo != null)
                    {
                        UIRaid.RaidPartyInfo partyInfo = raidInfo.GetRaidPartyInfo(selectedUserKey);
                        if (partyInfo == null)
                        {
                            Debug.LogError("Not Exist PartyInfo : " + selectedUserKey);
                            return;
                        }
                            
                        nickName = partyInfo.nickName;
                        charInfo = partyInfo.charInfos[0];
                    }
                    else
                    {
                        Debug.LogError("Not Exist RaidInfo : " + selectedUserKey);
                        return;
                    }
                }
                else
                {
                    nickName = Root.Instance.UserInfo.Nickname;
                    charInfo = Root.Instance.UserInfo.GetCurrentDeckInfo().GetCharInfo(0);
                }

                labelUserName.text = nickName;

                // The character frame is looked up inside the object that SetActive returns for
                // the Selected state.
                GameObject go = playerState.SetActive("Selected");
                UICharacterFrameLow frameLow = go.GetComponentInChildren<UICharacterFrameLow>();
                frameLow.Setup(charInfo.ID, charInfo.Level, charInfo.LvEnchant, charInfo.ultimate);
            }
            else
            {
                // A zero or negative key clears the name and shows the Empty state.
                Reset();
            }
        }
    }

    private void Reset()
    {
        labelUserName.text = string.Empty;
        playerState.SetActive("Empty");
    }

    void OnEnable()
    {
        Reset();
    }

    //receive item
    public void OpenChest(uint id, int count)
    {
        // Follows the same pattern for the chest: the item frame comes from the opened state's
        // object and shows the id and count.
        GameObject go = chestState.SetActive("Open");
        UIItemFrame frame = go.GetComponentInChildren<UIItemFrame>();
        frame.Setup(id, count);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
